using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// The player's gun: its timings, effects, sounds and fire location, used by CharacterShoot.
	/// </summary>
	public class Weapon : MonoBehaviour
	{
		/// Seconds between two shots of a combo.
		public float FireRate = 0.3f;
		/// Seconds before the first shot of a new combo.
		public float cooldownAfterCombo = 0.5f;
		/// Seconds between two running shots.
		public float cooldownAfterRunningShoot = 0.3f;
		public Transform ProjectileFireLocation;
		public Transform GunRotationCenter;
		public ParticleSystem GunFlames;
		public ParticleSystem GunShells;
		public AudioClip GunShootSfx;
		public AudioClip GunShootSfx2;
		public AudioClip GunShootSfxSuper;

		public void SetGunFlamesEmission(bool state)
		{
			SetEmission(GunFlames, state);
		}

		public void SetGunShellsEmission(bool state)
		{
			SetEmission(GunShells, state);
		}

		static void SetEmission(ParticleSystem particles, bool state)
		{
			if (particles != null)
			{
				ParticleSystem.EmissionModule emission = particles.emission;
				emission.enabled = state;
			}
		}
	}
}
