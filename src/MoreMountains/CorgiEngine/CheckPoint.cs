using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// A respawn point. The player touching it makes it the point PlayerManager respawns the
	/// player at. PlayerManager.InitCheckpoints numbers the checkpoints from left to right.
	/// </summary>
	public class CheckPoint : MonoBehaviour
	{
		public int id;

		protected virtual void OnTriggerEnter2D(Collider2D collider)
		{
			CharacterBehavior player = collider.GetComponent<CharacterBehavior>();
			if (player != null && player == GameManager.Player)
			{
				Renvevo.Singleton<PlayerManager>.Instance.SetCurrentCheckpoint(this);
			}
		}
	}
}
