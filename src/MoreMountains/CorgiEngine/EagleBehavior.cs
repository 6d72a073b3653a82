/*
 * Allows Attack, Jump, Die, Idle and both move states, and refuses Hit, Special1, Special2, dieEnd
 * and any state not listed. JustBeforeDie spawns the ExplosionDeath effect at bodyTransform and
 * plays the disabled sound, or logs a warning when bodyTransform is unset.
 */
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	public class EagleBehavior : WizardBehavior
	{
		public Transform bodyTransform;
		
		protected override void Start()
		{
			base.Start();
			// Set after base.Start, so this pose replaces whatever the base chose for
			// ResetAnimation.
			defaultAnimationState = "Eagle_EditPose";
		}

		protected override bool CanEnterState(State state)
		{
			bool canEnter = false;
			switch (state)
			{
				case State.Attack:
					canEnter = true;
					break;
				case State.Hit:
					break;
				case State.Jump:
					canEnter = true;
					break;
				case State.Die:
					
					canEnter = true;
					Debug.Log("Have to die");
					// These effects fire while SetState is still checking Die, before ExitState
					// and EnterState run; SetState only reaches this check when the enemy is not
					// already in Die.
					if (gameObject.name == "GreedyBear(Clone)")
					{
						Debug.Log("Greedy Bear die");
						SoundManager.Instance.PlaySound(sfxObject.sfxDisabled, transform.localPosition);
						FxCreator.AddFX(this.gameObject, transform.position, null, "ExplosionDeath", true, 1.0f);
						cookieExplosion();
					}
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
				case State.dieEnd:
					break;
				
			}
			return canEnter;
		}

		protected override void JustBeforeDie()
		{
			if (bodyTransform)
			{
				Debug.Log("Create particle system before die");
				FxCreator.AddFX(this.gameObject, bodyTransform.position, null, "ExplosionDeath", true, 1.0f);
				SoundManager.Instance.PlaySound(GetComponent<SFXObject>().sfxDisabled, transform.localPosition);
			}
			else
			{
				Debug.LogWarning("HedgeBlob : bodyTransform missing to display death FX");
			}
		}

	}
}
