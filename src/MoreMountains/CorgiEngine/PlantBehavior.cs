/*
 * A stationary enemy that lobs projectiles. OneShotState plays the attack animation and particles
 * on Attack, fires five projectiles on Special1, and starts the red flash on Hit. ShootProjectile
 * aims each shot toward the facing side given by localScale.x, adds horizontal and upward force,
 * and spawns the prefab near projectileStartingTransform. It then passes the plant's own
 * CanTakeDamage to the projectile's AddIgnore. EnterState runs the animations and death particles,
 * while CanEnterState admits Attack, Jump, Idle and both move states.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	public class PlantBehavior : EnemyBehavior
    {
		[SerializeField]
		private List<ParticleSystem> dieParticleSystems;
		[SerializeField]
		private List<ParticleSystem> hitParticleSystems;
		[SerializeField]
		private List<ParticleSystem> attackParticleSystems;
		[SerializeField]
		private List<ParticleSystem> stepParticleSystems;

		[SerializeField]
		private GameObject prefab_Projectile;


		// Material flow ---------------

		public override bool OneShotState (State state)
		{
			if (currentState == State.Die && deadBlockOtherAnimation) {
				return false;
			}

			switch (state) {
			case State.Attack:
				PlayAnimation_Attack ();
				if (attackParticleSystems != null)
					DisplayParticles (attackParticleSystems);
				return true;
			case State.Special1:
				ShootAllProjectile ();
				return true;
			case State.Hit:
				if (hitParticleSystems != null)
					DisplayParticles (hitParticleSystems);
				hitHurtRedFlashTimeRest = hitHurtRedFlashTime;
				return true;
			default:
				return false;
			}
		}

		void ShootAllProjectile() {
			// With no prefab assigned, Special1 does nothing but still returns true.
			if (prefab_Projectile != null) {
				// Base forceX rises from 1.0 to 1.4 while base forceY falls from 2.2 to 0.6,
				// giving a spread from steep to flat arcs. Each shot also adds a random 0–0.6 to
				// forceX and 0–0.7 to forceY.
				ShootProjectile(1f+Random.Range(0f, 0.6f), 2.2f+Random.Range(0f, 0.7f));
				ShootProjectile(1.1f+Random.Range(0f, 0.6f), 1.8f+Random.Range(0f, 0.7f));
				ShootProjectile(1.2f+Random.Range(0f, 0.6f), 1.4f+Random.Range(0f, 0.7f));
				ShootProjectile(1.3f+Random.Range(0f, 0.6f), 1f+Random.Range(0f, 0.7f));
				ShootProjectile(1.4f+Random.Range(0f, 0.6f), 0.6f+Random.Range(0f, 0.7f));
			}
		}


		void ShootProjectile(float forceX, float forceY) {
			// Unit direction: -right when localScale.x is positive, +right otherwise.
			Vector2 vector = (transform.right * ((transform.localScale.x > 0) ? -1 : 1)).normalized;

			// The result is dir*(1+forceX) + up*forceY. For example, dir (1,0) with forceX 1.2 and
			// forceY 1.4 gives (2.2, 1.4).
			vector += vector * forceX + (new Vector2(0, 1)) * forceY;
			// The spawn point is offset by 0.3 of that vector, for example (0.66, 0.42) for (2.2,
			// 1.4).
			GameObject go = Instantiate(prefab_Projectile, (Vector3) vector * 0.3f + projectileStartingTransform.position, Quaternion.identity);
			Projectile projectile = go.GetComponent<Projectile>();
			// The third argument is the same direction scaled to length 2.
			projectile.Initialize(this.gameObject, vector, vector.normalized * 2f);
			projectile.AddIgnore(this.GetComponent<CanTakeDamage>());
		}

		protected override void ExitState (State state)
		{
		}

		protected override void EnterState (State state)
		{
			switch (state) {
			case State.Attack:
				break;
			case State.Hit:
				break;
			case State.Jump:
				break;
			case State.Die:
				{
					Animator.SetTrigger ("die");
					DisplayParticles (dieParticleSystems);
				}
				break;
			case State.Idle:
				PlayAnimation_Idle ();
				break;
                case State.MoveBackWard:
                    PlayAnimation_Backward();
				break;
			case State.MoveForward:
					PlayAnimation_MoveForward ();
				break;
			case State.Special1:
				break;
			case State.Special2:
				break;
			default:
				return;
			}
		}

		protected override bool CanEnterState (State state)
		{
			// Attack, Jump, Idle and both move states are accepted; Die, Hit, the specials and
			// unlisted states are refused.
			bool canEnter = false;

			switch (state) {
			case State.Attack:
				canEnter = true;
				break;
			case State.Hit:
				break;
			case State.Jump:
				canEnter = true;
				break;
			case State.Die:
				break;
			case State.Idle:
				canEnter = true;
				break;
			case State.MoveBackWard:
				canEnter = true;
				break;
			case State.MoveForward:
				canEnter = true;
				break;
			case State.Special1:
				break;
			case State.Special2:
				break;
			default:
				break;
			}
			return canEnter;
		}
	}
}
