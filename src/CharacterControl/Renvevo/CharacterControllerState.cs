/*
 * Base class for one state of the character's state machine. Each subclass sets its identifier,
 * and the base keeps the owning CharacterBehavior, the collider it is touching and its entry and
 * exit flags. onEnter and onExit flip isOpening and isExiting, which most subclasses check so that
 * a repeated enter or exit is ignored. HorizontalMovement turns the character's horizontalMove
 * input into a normalized speed, flipping the model when the direction changes. It then calls the
 * doHorizontalMove delegate, which onInit points at GenericHorizontalMove and subclasses may
 * replace. SetContext must run before any movement method, since they all read character.
 */
using CharacterControl.Renvevo;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using System;
using UnityEngine;

namespace CharacterControl.Renvevo {
    public abstract class CharacterControllerState : MonoBehaviour, ICharacterControllerState {

        public CharacterBehavior character { get; set; }

        /// <summary>
        /// Set by SetCollider and cleared by LeaveCollider only when the collider being left is the
        /// one stored here.
        /// </summary>
        protected GameObject currentCollider;

        /// <summary>
        /// Numeric id of the state, assigned by each subclass in Awake from a CharacterStates
        /// value; other states compare fromState.Identifier against it.
        /// </summary>
        public int _identifier { get; set; }
        public bool isOpening { get; set; }
        public bool isExiting { get; set; }
        public int Identifier { get { return _identifier; } }

        /// <summary>
        /// Routine that HorizontalMovement invokes when the character is not hurt; it is assigned
        /// in onInit, so onInit must run before HorizontalMovement.
        /// </summary>
        protected Action doHorizontalMove;

        /// <summary>
        /// Answers whether a transition from this state to the state with the given identifier is
        /// allowed.
        /// </summary>
        public abstract bool canGoTo( int id );

        public abstract void onUpdate();
        public abstract void onFixedUpdate();
        public abstract void onClear();

        public virtual void SetCollider( GameObject g ) {
            currentCollider = g;
        }

        public virtual void TriggerEvent( CharacterEvent pEvent ) {

        }

        public virtual bool CanEnter() { return true; }

        /// <summary>
        /// Ignores exits from any collider other than the stored one, so leaving a second
        /// overlapped collider does not clear the first.
        /// </summary>
        public virtual void LeaveCollider( GameObject g ) {
            if ( g != currentCollider )
                return;
            currentCollider = null;
        }

        public virtual void SetContext( CharacterBehavior context ) {
            character = context;
        }

        public virtual void onInit() {
            doHorizontalMove = GenericHorizontalMove;
        }

        public virtual void onEnter( ICharacterControllerState fromState ) {
            // Marks the state as entered and clears isExiting, so the exit guards in subclasses
            // let the next onExit through.
            isOpening = true;
            isExiting = !isOpening;
        }

        public virtual void onExit( ICharacterControllerState toState ) {
            // Marks the state as exited and clears isOpening, so the next onEnter passes the
            // subclass guards.
            isExiting = true;
            isOpening = !isExiting;
        }

        public virtual float ApplyHorizontalMove( float value ) { return value; }

        public virtual float ApplyVerticalMove( float value ) { return value; }

        public virtual void HorizontalMovement() {

            // No speed is computed while free movement is off, as when the Bumped state clears
            // CanMoveFreely.
            if ( !character.BehaviorState.CanMoveFreely )
                return;

            // A dead zone of 0.1 treats small input as none: horizontalMove 0.05 gives speed 0,
            // while 0.6 gives 0.6 once any turn has finished.
            if ( character.horizontalMove > 0.1f ) {
                SetCharacterNormalizedHorizontalSpeed( true );
            }
            else if ( character.horizontalMove < -0.1f ) {
                SetCharacterNormalizedHorizontalSpeed( false );
            }
            else {
                character.normalizedHorizontalSpeed = 0;
            }

            // The normalized speed is still recorded while hurt, but no movement is applied.
            if ( !character.IsHurt )
                doHorizontalMove();            
        }

        /// <summary>
        /// Turning flips the model and restarts currentFlippingTime, and the speed stays 0 until it
        /// reaches maxFlippingTime, so reversing pauses the character briefly;
        /// savedNormalizedHorizontalSpeed gets the result of either branch.
        /// </summary>
        void SetCharacterNormalizedHorizontalSpeed( bool movingToTheRight ) {
            if ( character.isFacingRight != movingToTheRight ) {
                character.Flip();
                character.currentFlippingTime = 0.0f;
            }

            if ( character.currentFlippingTime >= character.maxFlippingTime )
                character.normalizedHorizontalSpeed = character.horizontalMove;
            else
                character.normalizedHorizontalSpeed = 0.0f;

            character.savedNormalizedHorizontalSpeed = character.normalizedHorizontalSpeed;
        }

        /// <summary>
        /// Ground movement eases from 0 toward the target speed along accelerationCurve, sampled at
        /// the input manager's accelerationTime divided by accelerationDuration. Example:
        /// normalized speed 1 and MovementSpeed 8, with a curve value of 0.5, gives a force of 4.
        /// Adventure levels of a non-default type skip it entirely.
        /// </summary>
        protected virtual void GenericHorizontalMove() {
            if (Settings.state == Settings.State.Adventure &&
                Settings.levelData.adventure.type != global::Renvevo.Level.LevelData.Adventure.AdventureType.Default)
                return;
            float movement;
            float targetSpeed = character.normalizedHorizontalSpeed * character.BehaviorParameters.MovementSpeed;
            float t = global::Renvevo.Singleton<InputManager>.Instance.accelerationTime / character.accelerationDuration;
            movement = Mathf.Lerp( 0, targetSpeed, character.accelerationCurve.Evaluate( t ) );

            // Zero movement switches off continuous movement force instead of setting a horizontal
            // force of 0.
            if ( movement != 0 ) {
                character.controller.SetHorizontalForce( movement );
            }
            else {
                character.controller.SetContinuousMovementForce( false );
            }
        }

        /// <summary>
        /// Use this to flip the direction in which your character model is facing
        /// </summary>
        public virtual void Flip(bool flipTime = true) {
            Vector3 previous_pos = new Vector3( character.transform.position.x, character.transform.position.y, character.transform.position.z);
            character.transform.localScale = new Vector3( -character.transform.localScale.x, character.transform.localScale.y, character.transform.localScale.z );
            // Facing comes from the sign of the scale after it is negated, so each call alternates
            // it.
            character.isFacingRight = character.transform.localScale.x > 0;
            if ( character.shoot != null )
                character.shoot.Flip();
            character.transform.position = previous_pos;
            // With flipTime false the wall check is skipped; otherwise a flip while wall clinging
            // forces the Falling state.
            if ( !flipTime )
                return;
            if ( character.BehaviorState.WallClinging )
                character.SetCurrentState( CharacterStates.Falling, true );

        }

        /// <summary>
        /// Empty hook that subclasses may override; Idle calls it every update.
        /// </summary>
        public virtual void VerticalMovement() { }

    }

}
