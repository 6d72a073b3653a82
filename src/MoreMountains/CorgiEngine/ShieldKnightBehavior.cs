/*
 * A knight variant with attack power 1 and its own default pose. Just before death, if
 * armTransform is set, it plays the disabled sound and an explosion effect there. Its OneShotState
 * replaces the inherited one entirely. Hit also fires the Animator's hit trigger, Step is accepted
 * without any action, and Special1 spawns a damage circle closer to the body.
 */
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	public class ShieldKnightBehavior : KnightBehavior
    {
        public Transform armTransform;

        // Overridable property --------------------------------------

        public override int attackPower
        {
            // Always 1; assignments are discarded, so Special1 deals 1 here.
            get { return 1; }
            set { }
        }

        // Unity life cycle ------------------------------------------

        protected override void Start()
        {
            base.Start();

            // Assigned after base.Start returns, so this pose name is the one left in place.
            defaultAnimationState = "ShieldKnight_EditPose";
        }

        // Custom death FX

        protected override void JustBeforeDie()
        {
            // Without armTransform neither the sound nor the effect plays, and only a warning is
            // logged.
            if (armTransform)
            {
                SoundManager.Instance.PlaySound(GetComponent<SFXObject>().sfxDisabled, transform.localPosition);

                FxCreator.AddFX(gameObject, armTransform.position, null, "ExplosionDeath", true);
            }
            else
            {
                Debug.LogWarning("ShieldKnight : armTransform missing to display death FX");
            }
        }

        // Custom OneShot

        public override bool OneShotState (State state)
		{
			switch (state) {
			case State.Attack:
				{
					PlayAnimation_Attack ();
					if (attackParticleSystems != null)
						DisplayParticles (attackParticleSystems);
					PlayAttackSfx ();
					return true;
				}
			case State.Hit: {
					if (hitParticleSystems != null)
						DisplayParticles (hitParticleSystems);
					if (Animator != null)
                            Animator.SetTrigger (GetDefaultTriggerNameOf (State.Hit));
					hitHurtRedFlashTimeRest = hitHurtRedFlashTime;
					return true;
				}
                
                case State.Step: {
						return true;
				}

                    case State.Special1:

				// The circle sits 1.8 units out on the same facing side as KnightBehavior uses,
				// versus 2.1 there, and its last argument is 0.4 instead of 0.25.
				CreateDamagaArea(transform, 1.3f, transform.position + transform.right * 1.8f * (transform.localScale.x < 0 ? 1 : -1), attackPower, 11, 0.4f);
				return true;

			default:
				return false;
			}
		}
	}
}
