using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Anything projectiles, melee hits and damage areas can hurt.
	/// </summary>
	public interface CanTakeDamage
	{
		int InitialHealth { get; }
		int CurrentHealth { get; }
		void TakeDamage(int damage, GameObject instigator, bool ignoreShield = false);
	}
}
