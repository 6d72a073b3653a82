/*
 * Makes the wizard enemy a boss with a body transform that anchors its death explosion, and limits
 * which states it can enter.
 */
namespace MoreMountains.CorgiEngine
{
	using UnityEngine;

    using Renvevo.Level;
    using Renvevo;
    using UnityEngine.Serialization;

    public class Boss1Behavior : WizardBehavior
    {
        public Transform bodyTransform;

        protected override void Start()
        {
            base.Start();
            defaultAnimationState = "Boss_1_EditPose";
        }

        /// <summary>
        /// Attack, Jump, Die, Idle and both moves are accepted; Hit, Special1 and Special2 are
        /// refused.
        /// </summary>
        protected override bool CanEnterState(State state)
		{
			bool canEnter = false;
			switch(state)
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
				// dieEnd gives false, yet the check itself plays the disabled sound and spawns the
				// boss explosion, so each query for dieEnd triggers them again.
				case State.dieEnd:
                    Debug.Log("Boss is dying");
                    SoundManager.Instance.PlaySound(GetComponent<SFXObject>().sfxDisabled, transform.localPosition, false);

                    FxCreator.AddFX(this.gameObject, transform.position, null, "ExplosionDeathBoss", true, 4.0f);
				break;
			}
			return canEnter;
		}
	}
}
