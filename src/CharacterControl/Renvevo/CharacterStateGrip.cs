/*
 * Wall-cling state. On entry it sets WallClinging, clears movement input, records which side the
 * wall is on and starts SmoothGrip, which raises the slowing factor over several frames. A jump
 * pressed less than 0.5 seconds before entering triggers Jumping at once. Each update slows
 * descent, returns to Idle on the ground or to Falling once no wall is detected, then applies
 * horizontal input. A jump press moves to WallLanding.
 */
using MoreMountains.CorgiEngine;
using System.Collections;
using UnityEngine;

namespace CharacterControl.Renvevo {
    public class CharacterStateGrip : CharacterControllerState {

        /// <summary>
        /// Side of the wall, taken from TestSide(0.5f) on entry.
        /// </summary>
        protected int dir;

        /// <summary>
        /// Factor passed to SlowFall; SmoothGrip raises it from 0.1 up to gripSlowFactor.
        /// </summary>
        protected float actualSlow;

        public float gripSlowFactor = 0.9f;

        [Range(1f, 3f)]
        public float gripSlowAccelerationFactor = 1.1f;

        private void Awake() {
            _identifier = (int) CharacterStates.Wall;
        }

        public override void onInit() {
            base.onInit();
        }

        public override void onEnter( ICharacterControllerState fromState ) {
            if ( isOpening )
                return;
            base.onEnter( fromState );

            character.BehaviorState.WallClinging = true;

            character.SetHorizontalMove( 0f );
            character.SetVerticalMove( 0f );
            StartCoroutine( SmoothGrip() );
            dir = character.controller.TestSide( 0.5f );
            // Buffered jump: if the last press came 0.3 seconds before entry, for example, the
            // state jumps immediately.
            if ( Time.time - character.lastPressedJump < 0.5f ) {
                character.SetCurrentState( CharacterStates.Jumping, false );
            }
        }

        public override void onUpdate() {
            // Slowing applies only while moving down, so upward motion along the wall is not
            // damped.
            if ( character.controller.Speed.y < 0f ) {
                character.BehaviorState.WallClinging = true;
                character.controller.SlowFall( actualSlow );
            }

            if ( character.controller.State.IsGrounded ) {
                character.SetCurrentState( CharacterStates.Idle, false );
                // Returning here keeps the falling check below from overriding the Idle request in
                // the same frame.
                return; // we don't need the rest of the checks
            }

            // fall down if don't touch a wall anymore
            if ( ( character.controller.TestSide(0.5f) == 0 ) && !character.controller.State.IsGrounded ) {
                character.SetCurrentState( CharacterStates.Falling, false );
            }

            HorizontalMovement();
        }

        public override void onFixedUpdate() {

        }

        public override void TriggerEvent( CharacterEvent pEvent ) {
            base.TriggerEvent( pEvent );
            switch ( pEvent ) {
                case CharacterEvent.KEY_JUMP:
                    character.SetCurrentState( CharacterStates.WallLanding, false );
                    break;
            }
        }

        public override void onExit( ICharacterControllerState toState ) {
            if ( isExiting )
                return;
            character.BehaviorState.WallClinging = false;
            // Sets the fall factor back to 1 instead of leaving the last grip value in place.
            character.controller.SlowFall( 1 );
            base.onExit( toState );
            StopAllCoroutines();
            doHorizontalMove = GenericHorizontalMove;
            character.SwitchState( toState );
        }

        /// <summary>
        /// Multiplies by gripSlowAccelerationFactor once per frame: with 1.1, starting from 0.1
        /// passes 0.9 after 24 frames (0.1 × 1.1^24 ≈ 0.985), then the factor is clamped to
        /// gripSlowFactor.
        /// </summary>
        IEnumerator SmoothGrip() {
            actualSlow = 0.1f;
            while ( actualSlow < gripSlowFactor ) {
                actualSlow *= gripSlowAccelerationFactor;
                yield return new WaitForEndOfFrame();
            }
            actualSlow = gripSlowFactor;
        }

        public override void onClear() {
        }

        public override bool canGoTo( int id ) {
            // Falling is allowed only once no wall is detected and Idle only on the ground;
            // WallLanding, Dead and Frozen are always allowed.
            return ( id == (int) CharacterStates.Idle &&
            character.controller.State.IsGrounded )
            || ( id == (int) CharacterStates.WallLanding )
            || ( id == (int)CharacterStates.Falling && character.controller.TestSide( 0.5f ) == 0)
            || ( id == (int)CharacterStates.Dead )
            || ( id == (int)CharacterStates.Frozen )    ;
        }
    }
}
