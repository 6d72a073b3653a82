using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	///  Add this script to a gameobject with a collider2D and it'll add a counter to the game's current health
	/// </summary>
	public class Stimpack : MonoBehaviour , IPlayerRespawnListener 
	{
		/// the amount of health to give when colliding with the stimpack
		public int HealthToGive;
		/// The gameobject to instantiate (optional) on collect
		public GameObject Effect;

		/// <summary>
		/// When the character touches us...
		/// </summary>
		public virtual void OnTriggerEnter2D(Collider2D collider)
		{
			CharacterBehavior characterBehavior = collider.GetComponent<CharacterBehavior>();

			// Only characters are healed; other colliders are ignored.
			if (characterBehavior == null)
			{
				return;
			}
			characterBehavior.GiveHealth(HealthToGive,this.gameObject);
			// The effect is parented to the character so it follows them rather than staying at
			// the pickup.
			if (Effect != null)
			{
				Instantiate (Effect, characterBehavior.transform.position, characterBehavior.transform.rotation, characterBehavior.transform);
			}
			Renvevo.Singleton<SoundManager>.Instance.PlaySound(this.GetComponent<SFXObject>().sfxActivated, transform.localPosition,false);
			// Hidden until the next respawn, so one pack heals only once until then.
			gameObject.SetActive (false);
		}

		// Reset is called when the player respawns at the last checkpoint.
		public virtual void onPlayerRespawnInThisCheckpoint(CheckPoint checkpoint, CharacterBehavior player)
		{
			gameObject.SetActive (true);
		}
	}
}
