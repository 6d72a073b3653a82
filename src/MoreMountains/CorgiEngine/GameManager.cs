using Renvevo;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Game state shared by the play session: the player PlayerManager spawned, whether the player
	/// may act, and the points collected.
	/// </summary>
	public class GameManager : Singleton<GameManager>
	{
		/// Set by PlayerManager.InitPlayer.
		public static CharacterBehavior Player;

		/// While false the InputManager sends no input to the player.
		public bool CanMove = true;

		public int Points { get; private set; }

		public void AddPoints(int pointsToAdd)
		{
			Points += pointsToAdd;
		}
	}
}
