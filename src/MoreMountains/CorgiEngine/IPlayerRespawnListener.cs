namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Told by PlayerManager when the player respawns in the part of the level it lies in.
	/// </summary>
	public interface IPlayerRespawnListener
	{
		void onPlayerRespawnInThisCheckpoint(CheckPoint checkpoint, CharacterBehavior player);
	}
}
