/*
 * A knight variant that keeps the inherited attack power of 2 and sets its own default pose after
 * base.Start. Just before death it adds a mob death effect at the sword, and at the body it plays
 * the disabled sound and an explosion effect. Each transform is checked on its own, and a missing
 * one only logs a warning.
 */
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
	public class SwordKnightBehavior : KnightBehavior
    {
        public Transform swordTransform;
        public Transform bodyTransform;
	

        // Unity life cycle ------------------------------------------

        protected override void Start()
        {
            base.Start();
			
            defaultAnimationState = "SwordKnight_EditPose";
        }

        // Custom death FX

        protected override void JustBeforeDie()
        {
            if (swordTransform)
            {
                FxCreator.AddFX(gameObject, swordTransform.position, null, "Death_Mobs", true, 0.8f);
            }
            else
            {
                Debug.LogWarning("SwordKnight : swordTransform missing to display death FX");
            }

            // The death sound is tied to bodyTransform, so it is silent when only the sword is
            // set.
            if (bodyTransform)
            {
                SoundManager.Instance.PlaySound(GetComponent<SFXObject>().sfxDisabled, transform.localPosition);

                FxCreator.AddFX(gameObject, bodyTransform.position, null, "ExplosionDeath", true);
            }
            else
            {
                Debug.LogWarning("SwordKnight : bodyTransform missing to display death FX");
            }
        }
    }
}
