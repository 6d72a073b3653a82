/*
 * Death state. On entry it stops the player bounds from acting above, plays the death sound,
 * disables collisions and the collider, and flags the character dead. It also triggers the dead
 * animation, screen shake and hurt panel, sets health to 0, resets parameters and applies
 * DeathForce. Only Idle and Frozen are accepted as next states.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;

namespace CharacterControl.Renvevo {
    internal class CharacterStateDead : CharacterControllerState {

        private void Awake() {
            _identifier = (int) CharacterStates.Dead;
        }

        /// <summary>
        /// Does not call base.onInit, so doHorizontalMove is not assigned in this state.
        /// </summary>
        public override void onInit() {
        }

        public override void onEnter( ICharacterControllerState fromState ) {
            // There is no isOpening guard here, so every call reruns the whole death sequence.
            base.onEnter( fromState );
            PlayerBounds bounds = GameManager.Player.gameObject.GetComponent<PlayerBounds>();
            bounds.Above = PlayerBounds.BoundsBehavior.Nothing;
            global::Renvevo.Singleton<SoundManager>.Instance.PlaySound( character.playerDeathSfx, character.transform.position );
            character.Controller.DisableAllCollisions();
            character.GetComponent<Collider2D>().enabled = false;
            character.BehaviorState.IsDead = true;
            MoreMountains.Tools.MMAnimator.UpdateAnimatorTrigger( character.animator, "dead" );
            StartCoroutine( character.ScreenShake() );
            StartCoroutine( character.hurtPanel() );
            character.CurrentHealth = 0;
            character.Controller.ResetParameters();
            character.ResetParameters();
            character.Controller.SetForce( character.BehaviorParameters.DeathForce );
        }

        public override void onUpdate() {
        }

        public override void onFixedUpdate() {
        }

        /// <summary>
        /// Hands off straight to SwitchState without calling base.onExit, so the entry and exit
        /// flags keep their values.
        /// </summary>
        public override void onExit( ICharacterControllerState toState ) {
            character.SwitchState( toState );
        }

        public override void onClear() {
        }

        public override bool canGoTo( int id ) { return id == (int) CharacterStates.Idle || id == (int)CharacterStates.Frozen; }
    }
}
