/*
 * A melee enemy built on EnemyBehavior. OneShotState plays the attack animation, particles and
 * sound on Attack, and starts the red hurt flash on Hit. On Special1 it spawns a damage circle in
 * front of the knight, with attackPower as its damage. EnterState starts the looping animations
 * and handles death, while CanEnterState decides which states may be entered at all. Attack, Hit
 * and the specials are refused there, so they only ever act as one-shots. Subclasses replace
 * attackPower and, for the shield knight, OneShotState.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	public class KnightBehavior : EnemyBehavior
    {
		[SerializeField]
		protected List<ParticleSystem> dieParticleSystems;
		[SerializeField]
		protected List<ParticleSystem> hitParticleSystems;
		[SerializeField]
		protected List<ParticleSystem> attackParticleSystems;
		[SerializeField]
		protected List<ParticleSystem> stepParticleSystems;

        // Overridable property --------------------------------------

        [SerializeField]
        public virtual int attackPower
        {
            // The getter always returns 2 and the setter discards any assignment, so only an
            // override can change the value used by Special1.
            get { return 2; }
            set { }
        }

		// Material flow ---------------

		public override bool OneShotState (State state)
		{
			base.OneShotState (state);

			// While dead with deadBlockOtherAnimation set, no one-shot plays and false is
			// returned.
			if (currentState == State.Die && deadBlockOtherAnimation) {
				return false;
			}

			switch (state) {
			case State.Attack:
				{
					PlayAnimation_Attack ();
					if (attackParticleSystems != null)
						DisplayParticles (attackParticleSystems);
					PlayAttackSfx ();
					return true;
				}
			case State.Hit:
				if (hitParticleSystems != null)
					DisplayParticles (hitParticleSystems);
				hitHurtRedFlashTimeRest = hitHurtRedFlashTime;
				return true;
			case State.Special1:
                // The centre is 2.1 units along transform.right, pushed to +right when
                // localScale.x is negative and to -right otherwise, with a 1.3 radius and
                // attackPower as damage.
                CreateDamagaArea(transform, 1.3f, transform.position + transform.right * 2.1f * (transform.localScale.x < 0 ? 1 : -1), attackPower, 11, 0.25f);
				return true;
			default:
				return false;
			}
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
					// Disabling every child Collider2D keeps the dead body from taking further
					// trigger contacts or collisions.
					foreach (Collider2D col in GetComponentsInChildren<Collider2D>())
						col.enabled = false;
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
			// Any state left false below is refused, including Attack, Hit, Special1, Special2 and
			// unlisted states.
			bool canEnter = false;

			switch (state) {
			case State.Attack:
				break;
			case State.Hit:
				break;
			case State.Jump:
				canEnter = true;
				break;
			case State.Die:
				canEnter = true;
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
