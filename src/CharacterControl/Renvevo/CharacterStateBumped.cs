/*
 * Knockback state. On entry it drops gripping, turns off free movement and the game manager's
 * CanMove, re-enables gravity and starts a jump lock that lasts lockTime. When the lock ends, the
 * coroutine sends the character to Idle if grounded and to Falling otherwise. While the lock
 * holds, canGoTo refuses Idle and Wall. onExit restores movement and requests a speed reset before
 * handing control to SwitchState.
 */
using MoreMountains.CorgiEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CharacterControl.Renvevo {
    class CharacterStateBumped : CharacterControllerState {

        /// <summary>
        /// True while LockJump runs; canGoTo then blocks transitions to Idle and Wall.
        /// </summary>
        protected bool jumpLock;

        public float lockTime = 0.1f;

        private void Awake() {
            _identifier = (int) CharacterStates.Bumped;
        }

        public override void onInit() {
            base.onInit();
            jumpLock = false;
        }

        public override void onEnter( ICharacterControllerState fromState ) {
            // Ignores a second onEnter while the state is already entered.
            if ( isOpening )
                return;
            base.onEnter( fromState );
            // Stops any coroutine still running on this component before the new lock starts.
            StopAllCoroutines();
            // Discards any buffered jump press; with -1 the Grip state's check of Time.time minus
            // lastPressedJump below 0.5 can never pass.
            character.lastPressedJump = -1.0f;
            Bump();
            StartCoroutine( LockJump() );
        }

        private IEnumerator LockJump() {
            float count = 0f;
            jumpLock = true;
            // Adds frame time until lockTime is reached: with the default 0.1 at 60 fps that takes
            // about six frames.
            while ( count < lockTime ) {
                count += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            jumpLock = false;
            if ( character.IsGrounded() )
                character.SetCurrentState( CharacterStates.Idle, true );
            else
                character.SetCurrentState( CharacterStates.Falling, true );
        }

        protected void Bump() {
            character.BehaviorState.Gripping = false;
            character.BehaviorState.CanMoveFreely = false;
            global::Renvevo.Singleton<GameManager>.Instance.CanMove = false;
            character.Controller.ActivateGravity( true );
        }

        public override void onUpdate() {
        }

        public override void onFixedUpdate() {
        }

        public override void onExit( ICharacterControllerState toState ) {
            if ( isExiting )
                return;
            base.onExit( toState );
            StopAllCoroutines();
            jumpLock = false;
            character.BehaviorState.CanMoveFreely = true;
            global::Renvevo.Singleton<GameManager>.Instance.CanMove = true;
            // Requests a speed reset; the Fall state's AirControl applies no force while this flag
            // is set.
            character.BehaviorState.NeedsSpeedReset = true;
            character.SwitchState( toState );
        }

        public override void onClear() {
        }

        public override bool canGoTo( int id ) {
            // Walking, Falling, Dead and Frozen are always allowed; Idle needs ground and no jump
            // lock, and Wall needs no jump lock.
            return ( id == (int) CharacterStates.Idle && character.Controller.State.IsGrounded && !jumpLock ) || ( id == (int) CharacterStates.Walking ) || ( id == (int) CharacterStates.Falling ) || 
                   ( id == (int)CharacterStates.Wall && !jumpLock )   || ( id == (int)CharacterStates.Dead ) || ( id == (int)CharacterStates.Frozen );
        }
    }
}
