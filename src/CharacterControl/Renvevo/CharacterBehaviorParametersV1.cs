using UnityEngine;
using System;

namespace CharacterControl.Renvevo
{
    /// <summary>
    /// A list of the behaviors this character can test for jump authorization
    /// CanJumpOnGround : is the character is grounded, it can jump, otherwise it can't (default)
    /// CanJumpAnywhere : every time the Jump() method gets called, the character will jump
    /// CantJump : the character can't jump, Jump() won't do anything.
    /// CanJumpAnywhereAnyNumberOfTimes : Like CanJumpAnywhere, but a new Jump can be performed in mid air
    /// </summary>
    [System.Serializable]
    public class CharacterBehaviorParametersV1
    {
        /// <summary>
        /// The order of the values sets their serialized numbers, so inserting or reordering
        /// changes saved choices.
        /// </summary>
        public enum JumpBehavior { CanJumpOnGround, CanJumpAnywhere, CantJump, CanJumpAnywhereAnyNumberOfTimes }
        public JumpBehavior JumpRestrictions;

        /// <summary>
        /// These values are serialized per area volume, so renaming a field loses the value stored
        /// in existing levels.
        /// </summary>
        [Header("Jumps")]
        // the initial jump force of the player
        public float JumpHeight = 3.025f;
        // amount of time spent in the air before being able ot jump again
        public float JumpMinimumAirTime = 0.1f;
        // number of jumps allowed
        public int NumberOfJumps = 3;
        // whether or not jump height is proportional to the button press duration
        public bool JumpIsProportionalToThePressTime = true;

        [Space(10)]
        [Header("Speed")]
        // the speed at which the character moves
        public float MovementSpeed = 8;
        // the speed at which we move when crouching
        public float CrouchSpeed = 4;
        // the speed at which the character walks
        public float WalkSpeed = 8;
        // the speed at which the character runs
        public float RunSpeed = 16;
        // the speed at which the character moves on ladders
        public float LadderSpeed = 2;

        [Space(10)]
        [Header("Dash")]
        // duration of the dash (in seconds)
        public float DashDuration = 0.15f;
        // speed of the dash
        public float DashForce = 5f;
        // how long before we can dash again
        public float DashCooldown = 2;

        /// <summary>
        /// The default pushes up-and-away with a negative vertical component, so its sign
        /// convention matters when editing.
        /// </summary>
        [Space(10)]
        [Header("Walljump")]
        // the force to apply when walljumping
        public Vector2 WallJumpForce = new Vector2(3.0f, -3.0f);
        // the slow factor to apply to the character when it's wall clinging
        public float WallClingingSlowFactor = 0.6f;

        [Space(10)]
        [Header("Dangling")]
        // the distances apart raycasts are used to check whether corgi is dangling to the edge of a platform
        public Vector3 DanglingRaycastOrigin = new Vector3(0.7f, -0.25f, 0.0f);
        // how far raycasts to check for dangling are cast
        public float DanglingRaycastLength = 2;

        [Space(10)]
        [Header("Crouching")]
        // the test collider size used when checking if we can stand up
        public Vector2 CrouchedBoxColliderSize = new Vector2(1f, 1f);

        /// <summary>
        /// Health values are integers; a zero MaxHealth would leave the character with no health at
        /// all.
        /// </summary>
        [Space(10)]
        [Header("Health")]
        // how much health the character has
        public int MaxHealth = 100;
        // the direction and force to launch the character once dead
        public Vector2 DeathForce = new Vector2(0f, 10f);

        /// <summary>
        /// A joystick or dpad vertical value must pass 0.4 in either direction to count as a
        /// selection change.
        /// </summary>
        [Header("Control")]
        // if this is true, the character will automatically move to middle of collider when on platform
        public bool SmoothMovement = true;
        // the vertical axis of the joystick or dpad required to change selection
        public float VerticalThreshold = 0.4f;

        [Header("Animation Type")]
        // whether or not to use default Mecanim for movement or custom enemy movement
        public bool UseDefaultMecanim = true;
    }
}
