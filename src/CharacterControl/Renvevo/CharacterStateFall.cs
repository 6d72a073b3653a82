/*
 * Airborne state. On entry it decides whether a late jump is allowed: coming from Running, Idle or
 * WallLanding opens a window of recoverJumpT seconds in which KEY_JUMP switches to Jumping, and
 * any other origin closes it. It replaces the horizontal routine with AirControl, which adds
 * acceleration to the current speed instead of setting the speed. Each update applies horizontal
 * input, checks for wall clinging and moves to Idle on landing. Exiting spawns the landing dust
 * and plays the landing sound.
 */
using MoreMountains.CorgiEngine;
using System.Collections;
using UnityEngine;

namespace CharacterControl.Renvevo {
    public class CharacterStateFall : CharacterControllerState {

        public float startFallTime;

        /// <summary>
        /// Set to 0 on entry; this class does not advance it.
        /// </summary>
        public float fallTime;

        /// <summary>
        /// Opened by EndRecoverJump for the late-jump window; gates both KEY_JUMP and transitions
        /// to Jumping.
        /// </summary>
        private bool canJump;

        public Vector2 glideFactor = new Vector2( 0.85f, 0.82f );

        public float recoverJumpT = 0.2f;

        private void Awake() {
            canJump = false;
            _identifier = (int) CharacterStates.Falling;
        }

        public override void onInit() {
            base.onInit();
        }

        public override void onEnter( ICharacterControllerState fromState ) {
            if ( isOpening )
                return;

            if (fromState.Identifier != (int)CharacterStates.Running &&
                fromState.Identifier != (int)CharacterStates.Idle && 
                fromState.Identifier != (int)CharacterStates.WallLanding)
                canJump = false;
            else {
                // Coming off WallLanding also sets JustFeltFromWallCimb, which EndRecoverJump
                // clears when the window closes.
                if (fromState.Identifier == (int)CharacterStates.WallLanding)
                    character.BehaviorState.JustFeltFromWallCimb = true;
                StartCoroutine(EndRecoverJump());
            }
                

            base.onEnter( fromState );
            fallTime = 0.0f;
            // Each state holds its own delegate, so this changes movement only while this state's
            // HorizontalMovement runs.
            doHorizontalMove = AirControl;
        }

        public override void onExit( ICharacterControllerState toState ) {
            if ( isExiting )
                return;
            base.onExit( toState );
            // we get the dust VFX and instantiate it at the controller's feet
            FxCreator.AddFX( this.gameObject, character.controller.BottomPosition, null, "Landing" );
            global::Renvevo.Singleton<SoundManager>.Instance.PlaySound( character.playerLandSfx, character.transform.position);
            character.SwitchState( toState );
        }


        public override void onUpdate() {
            // Horizontal input is ignored during a wall jump or while hurt.
            if ( !character.Controller.State.IsWallJumping && !character.IsHurt )
                HorizontalMovement();
            character.WallClinging();
            // Landing is detected here and requested as Idle; the landing effects are produced in
            // onExit.
            if ( character.IsGrounded() )
                character.SetCurrentState( CharacterStates.Idle, false );
        }

        public override void onFixedUpdate() {

        }

        protected void AirControl() {
            if ( character.BehaviorState.NeedsSpeedReset )
                return;
            // Example: normalized speed 1, airAcceleration 30 and a deltaTime of 0.02 add 0.6 to
            // the current x speed.
            float acceleration = character.normalizedHorizontalSpeed * character.BehaviorParameters.airAcceleration * Time.deltaTime;
            float x = character.Controller.Speed.x + acceleration;
            // The new speed is applied while it stays under airSpeedMax, or whenever the input
            // points against the current motion so the player can brake; otherwise the speed is
            // left unchanged.
            if ( Mathf.Abs( x ) < character.BehaviorParameters.airSpeedMax || Mathf.Sign( character.normalizedHorizontalSpeed ) != Mathf.Sign( character.controller.Speed.x ) ) {
                character.controller.SetHorizontalForce( x, false );
            }
        }

        /// <summary>
        /// Opens the late-jump window for recoverJumpT seconds (0.2 by default), then closes it and
        /// clears the wall-fall flag.
        /// </summary>
        private IEnumerator EndRecoverJump() {
            canJump = true;
            yield return new WaitForSeconds( recoverJumpT );
            canJump = false;
            character.BehaviorState.JustFeltFromWallCimb = false;
        }

        public override void TriggerEvent( CharacterEvent pEvent ) {
            switch ( pEvent ) {
                case CharacterEvent.KEY_JUMP:
                    if ( canJump )
                        character.SetCurrentState( CharacterStates.Jumping, false );
                    break;
            }
        }

        public override void onClear() {
        }

        public override bool canGoTo( int id ) {
            // Idle and Running need ground and Jumping needs the window to be open; Walking,
            // WallLanding, Wall, Dead and Frozen are always allowed.
            return ( id == (int) CharacterStates.Idle && character.IsGrounded() ) || ( id == (int)CharacterStates.Running && character.IsGrounded() ) || ( id == (int)CharacterStates.Jumping && canJump ) || ( id == (int)CharacterStates.Walking ) || ( id == (int)CharacterStates.WallLanding ) || ( id == (int)CharacterStates.Wall )
                || (id == (int)CharacterStates.Dead || id == (int)CharacterStates.Frozen) ;
        }

    }
}
