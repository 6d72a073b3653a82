using UnityEngine;
using Renvevo;
using Renvevo.Api;
using Renvevo.Achievement;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	///  Add this script to a gameobject with a collider2D and it'll add points to the game's current points and leave a corpse
	/// </summary>
	public class Coin : MonoBehaviour , IPlayerRespawnListener, Interfaces.IReinitializable
	{
		/// The gameobject to instantiate (optional) on collect
		public GameObject Effect;
		/// The amount of points to add to the current score when collected
		public int PointsToAdd = 1;
		
		/// <summary>
		/// Collects the coin when the character touches it
		/// </summary>
		public virtual void OnTriggerEnter2D (Collider2D collider)
		{	
			// Only a character collects the coin; other colliders pass through.
			if (collider.GetComponent<CharacterBehavior>()==null) {return;}
			// Quest and achievement counting happens only in the Play state, never in Adventure or
			// any other state.
			if (Settings.state != Settings.State.Adventure)
            {
				if (Settings.state == Settings.State.Play)
                {
					Quest.UpdateDailyQuestsIfNeeded("GET_X_COINS_IN_LEVELS", Quest.eGameMode.COMMUNITY_LEVEL, null);

					AchievementManager am = Renvevo.Singleton<AchievementManager>.Instance;
					_CONDITIONS k = _CONDITIONS.collectCollectibles;
					ApiConnection.UserStatIncrement(am.ConditionToStatName(k), null);
					am.IncrementCounter(k, 1);
				}
			}
			Renvevo.Singleton<GUIManager>.Instance.UpdateLumpzRemaining();
			Renvevo.Singleton<GameManager>.Instance.AddPoints (PointsToAdd);
			if (Effect != null) { Instantiate (Effect, transform.position, transform.rotation); }
			// Requires an SFXObject on the coin's own object.
			Renvevo.Singleton<SoundManager>.Instance.PlaySound(this.GetComponent<SFXObject>().sfxActivated, transform.localPosition,false);
			// Deactivating hides the coin and stops further triggers; the lines below still run in
			// this call.
			gameObject.SetActive (false);

			ProfilManagement.instance.AddScore(PointsToAdd);
			
		}

		// Reset is called when the player respawns at the last checkpoint.
		public virtual void onPlayerRespawnInThisCheckpoint(CheckPoint checkpoint, CharacterBehavior player)
		{
		}

		/// <summary>
		/// Respawn leaves collected coins off; only this call brings one back.
		/// </summary>
		public void Enable()
        {
			gameObject.SetActive(true);
        }
	}
}
