/*
 * Exposes parameterless methods that each forward to the character's shoot or behavior component.
 * They fire and end firing, run a climb step that spawns a wall-grip effect here and plays the
 * climb sound, reset the random idle choice, and flip the character.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    public class EventPlayerAnim : MonoBehaviour
    {
        public CharacterShoot characterShoot;
        public MoreMountains.CorgiEngine.CharacterBehavior character;


        public void fireProjectile()
        {
            characterShoot.FireProjectile();
        }


        public void stopFiring()
        {
            characterShoot.endFiring();
        }


        public void climbUpStep()
        {
            global::FxCreator.AddFX(
                gameObject,
                this.transform.position,
                null,
                "Grip_Wall",
                true,
                1f
            );

            character.FXPlayClimbSound();
        }


        public void resetIdleRand()
        {
            character.BehaviorState.RandIdle = 0;
        }


        public void flip()
        {
            character.Flip(true);
        }
    }
}
