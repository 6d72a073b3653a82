/*
 * Freeze state: it sets movement input to zero on entry and on every update, and pauses the first
 * child Animator. canGoTo refuses every target. onExit restarts the animator, requests a speed
 * reset and hands off to SwitchState.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;

namespace CharacterControl.Renvevo {
    internal class CharacterStateFrozen : CharacterControllerState {

        private void Awake() {
            _identifier = (int)CharacterStates.Frozen;
        }

        public override void onInit() {
            base.onInit();
        }

        /// <summary>
        /// There is no isOpening guard and no call to base.onEnter, so the entry flags are not
        /// updated.
        /// </summary>
        public override void onEnter( ICharacterControllerState fromState ) {
            character.SetHorizontalMove( 0f );
            character.SetVerticalMove( 0f );
            // An animator speed of 0 holds the current frame; onExit sets it back to 1.
            character.GetComponentInChildren<Animator>().speed = 0.0f;
        }

        public override void onUpdate() {
            character.SetHorizontalMove( 0f );
            character.SetVerticalMove( 0f );
        }

        public override void onFixedUpdate() {
        }

        public override void onExit( ICharacterControllerState toState ) {
            character.GetComponentInChildren<Animator>().speed = 1f;
            // Asks the next state to reset speed, so motion from before the freeze does not carry
            // over.
            character.BehaviorState.NeedsSpeedReset = true;
            character.SwitchState( toState );
        }

        public override void onClear() {
           
        }

        public override bool canGoTo( int id ) { return false; }
    }
}
