/*
 * Runs the ground-movement state, whose id is 2. Entering it spawns smoke at the character's feet
 * and resets movement speed to walk speed. Each update checks wall clinging while airborne and
 * applies horizontal movement unless a flip is in progress. It then applies vertical movement, the
 * fall check and the push check. canGoTo limits which state ids may follow.
 */
using UnityEngine;

namespace CharacterControl.Renvevo
{
    internal class CharacterStateMove : CharacterControllerState
    {
        public float decelerationAfterRun;
        public float decelerationTimeAfterRun;
        protected float decelerateValue;


        private void Awake()
        {
            _identifier = 2;
        }

        public override void onInit()
        {
            base.onInit();
        }

        public override void TriggerEvent(CharacterEvent pEvent)
        {
            base.TriggerEvent(pEvent);
        }

        public override void onEnter(ICharacterControllerState fromState)
        {
            // When isOpening is already set, entry stops here, so a repeated call does not spawn a
            // second smoke effect or reset the speed again.
            if (isOpening)
                return;

            base.onEnter(fromState);

            FxCreator.AddFX(gameObject, character.controller.BottomPosition, character.transform, "Starting Smoke");
            // Speed is reset to WalkSpeed on every entry, so a speed set by the previous state
            // does not carry into this one.
            character.BehaviorParameters.MovementSpeed = character.BehaviorParameters.WalkSpeed;

            if (!character.controller.State.isFlipping && character)
                character.HorizontalMovement();

            character.VerticalMovement();
        }


        public override void onUpdate()
        {
            // Wall clinging is only tested while airborne.
            if (!character.controller.State.IsGrounded)
                character.WallClinging();

            if (!character.controller.State.isFlipping)
                HorizontalMovement();

            VerticalMovement();

            character.Falling();
            character.CheckIfPushing();
        }


        public override void onFixedUpdate()
        {
        }


        public override void onExit(ICharacterControllerState toState)
        {
            if (isExiting)
                return;

            base.onExit(toState);

            if (_identifier == 2)
                character.SwitchState(toState);
        }

        public override void onClear()
        {

        }

        public override bool canGoTo(int id)
        {
            // Ids 1, 3, 6, 7, 9 and 19 are always allowed, 4 only on the ground, and 8 only in the
            // air; for example, a request for 4 in mid-air returns false.
            return (id == 1) ||
                (id == 4 && character.controller.State.IsGrounded) ||
                (id == 7) ||
                (id == 9) ||
                (id == 6) ||
                (id == 3) ||
                (id == 8 && character.controller.State.IsGrounded == false) ||
                (id == 19)
            ;
        }
    }
}
