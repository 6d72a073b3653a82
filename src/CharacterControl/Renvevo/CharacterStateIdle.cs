/*
 * Grounded rest state that still runs full movement each update: a wall-cling check when not
 * grounded, horizontal and vertical movement, the falling check and the pushing check. Entry and
 * exit use the base flags, with guards against repeated calls.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;


namespace CharacterControl.Renvevo {
    internal class CharacterStateIdle : CharacterControllerState {
        private void Awake() {
            _identifier = (int)CharacterStates.Idle;
        }

        public override void onInit() {
            base.onInit();
        }

        public override void TriggerEvent( CharacterEvent pEvent ) {
            base.TriggerEvent( pEvent );
        }

        public override void onEnter( ICharacterControllerState fromState ) {
            if ( isOpening )
                return;
            base.onEnter( fromState );
        }

        public override void onUpdate() {
            // Idle can be active while not grounded, so a wall cling is still checked in that
            // case.
            if ( !character.controller.State.IsGrounded )
                character.WallClinging();

            HorizontalMovement();
            VerticalMovement();

            // Runs after movement so the fall check sees this frame's motion.
            character.Falling();

            character.CheckIfPushing();
        }

        public override void onFixedUpdate() {

        }

        public override void onExit( ICharacterControllerState toState ) {
            if ( isExiting )
                return;
            base.onExit( toState );
            character.SwitchState( toState );
        }

        public override void onClear() {
        }

        public override bool canGoTo( int id ) {
            // Jumping requires ground and Wall requires being off the ground; Running, Walking,
            // Falling, Dead, WallLanding, Frozen and the literal 19 are always accepted.
            return ( id == (int) CharacterStates.Running )
                || ( id == (int) CharacterStates.Jumping && character.controller.State.IsGrounded )
                || ( id == (int) CharacterStates.Walking )
                || ( id == (int) CharacterStates.Falling )
                || ( id == (int) CharacterStates.Wall && !character.controller.State.IsGrounded )
                || ( id == (int) CharacterStates.Dead )
                || ( id == (int) CharacterStates.WallLanding )
                || ( id == (int) CharacterStates.Frozen )
                || ( id == 19 );
        }
    }
}
