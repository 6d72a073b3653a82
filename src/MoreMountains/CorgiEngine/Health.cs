using Renvevo.Achievement;
using Renvevo.Api;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Health of a level object (enemy, crate, mine...). A shield absorbs hits unless told to
	/// ignore it. At zero health an enemy plays its death and disappears after it; any other
	/// object is deactivated at once.
	/// </summary>
	public class Health : MonoBehaviour, CanTakeDamage
	{
		[SerializeField] protected int initialHealth = 10;
		/// Spawned when the death animation ends (AnimDestruction).
		public GameObject DestroyEffect;

		public int InitialHealth => initialHealth;
		public int CurrentHealth { get; protected set; }

		protected virtual void Awake()
		{
			CurrentHealth = initialHealth;
		}

		public void SetInitialHealth(int health)
		{
			initialHealth = health;
			CurrentHealth = health;
		}

		public void ResetHealth()
		{
			CurrentHealth = initialHealth;
		}

		public virtual void TakeDamage(int damage, GameObject instigator, bool ignoreShield = false)
		{
			if (CurrentHealth <= 0)
			{
				return;
			}
			ShieldBehavior shield = GetComponent<ShieldBehavior>();
			if (shield != null && !ignoreShield)
			{
				shield.FeedBack(instigator);
				return;
			}

			CurrentHealth = Mathf.Max(0, CurrentHealth - damage);
			EnemyBehavior enemy = GetComponent<EnemyBehavior>();
			if (CurrentHealth > 0)
			{
				if (enemy != null)
				{
					enemy.OneShotState(EnemyBehavior.State.Hit);
				}
				return;
			}

			BlockManager blockManager = GetComponent<BlockManager>();
			if (blockManager != null)
			{
				blockManager.StopExecute(false);
			}
			if (enemy == null)
			{
				gameObject.SetActive(false);
				return;
			}
			// Counted like a collected coin: only in community play.
			if (Settings.state == Settings.State.Play)
			{
				AchievementManager am = Renvevo.Singleton<AchievementManager>.Instance;
				ApiConnection.UserStatIncrement(am.ConditionToStatName(_CONDITIONS.killEnemy), null);
				am.IncrementCounter(_CONDITIONS.killEnemy, 1);
			}
			enemy.SetState(EnemyBehavior.State.Die);
			enemy.DieWithDelay();
		}

		/// <summary>
		/// Called by the death animation's last event: the explosion.
		/// </summary>
		public void AnimDestruction()
		{
			if (DestroyEffect != null)
			{
				Instantiate(DestroyEffect, transform.position, transform.rotation);
			}
		}
	}
}
