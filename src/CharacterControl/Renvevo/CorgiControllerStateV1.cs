using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace CharacterControl.Renvevo {
    /// <summary>
    /// Collision and state flags for one controller. Flags with a backing field hand every
    /// assignment to the animator parameter named in their setter; the plain public fields are
    /// never sent to the animator.
    /// </summary>
    public class CorgiControllerStateV1 {
        bool isCollidingRight;

        /// <summary>
        ///  Does the controller collide with an obstacle to its right ?
        /// </summary>
        /// <value>True if the Controller is colliding to its right.</value>
        public bool IsCollidingRight {
            get {
                return isCollidingRight;
            }
            set {
                // Assign through the property, not the field: only the setter passes the new value
                // on to the "CollidingRight" animator parameter.
                UpdateAnimPropertyIfNeeded("CollidingRight", ref isCollidingRight, value);
            }
        }

        bool isCollidingLeft;

        /// <summary>
        /// Does the controller collide with an obstacle to its left ?
        /// </summary>
        /// <value>True if the Controller is colliding to its left.</value>
        public bool IsCollidingLeft {
            get {
                return isCollidingLeft;
            }
            set {
                UpdateAnimPropertyIfNeeded("CollidingLeft", ref isCollidingLeft, value);
            }
        }

        /// <summary>
        /// Does the test ray hit anything above?
        /// </summary>
        public bool IsCollidingAbove;

        bool isCollidingBelow;

        /// <summary>
        /// Does the controller collide with something on its bottom ?
        /// </summary>
        /// <value>True if the Controller is colliding below.</value>
        public bool IsCollidingBelow {
            get {
                return isCollidingBelow;
            }
            set {
                // The animator parameter is "Grounded", not "CollidingBelow", so IsGrounded and
                // this flag share one parameter.
                UpdateAnimPropertyIfNeeded("Grounded", ref isCollidingBelow, value);
            }
        }

        /// <summary>
        /// Is the controller colliding with anything on the X or Y axis ?
        /// </summary>
        /// <value>True if the Controller has collisions.</value>
        public bool HasCollisions {
            get {
                return IsCollidingRight || IsCollidingLeft || IsCollidingAbove || IsCollidingBelow;
            }
        }


        /// <summary>
        /// Is the character grounded ?
        /// </summary>
        /// <value><c>true</c> if this instance is grounded; otherwise, <c>false</c>.</value>
        public bool IsGrounded {
            // No separate grounded flag exists; this always mirrors IsCollidingBelow.
            get { return IsCollidingBelow; }
        }

        /// <summary>
        /// The angle of the platform the character is currently standing on, at the lateral of the character
        /// </summary>
        public float LateralSlopeAngle;

        /// <summary>
        /// The angle of the platform the character is currently standing on, at the center of the character
        /// </summary>
        public float BelowSlopeAngle;

        public bool SlopeAngleOK;

        /// <summary>
        /// True if the character is currently standing on a moving platform.
        /// </summary>
        public bool OnAMovingPlatform;

        /// <summary>
        /// True if the character is falling.
        /// </summary>
        public bool IsFalling;

        /// <summary>
        /// True if the character was grounded last frame.
        /// </summary>
        public bool WasGroundedLastFrame;

        /// <summary>
        /// True if the character was touching a ceiling last frame.
        /// </summary>
        public bool WasTouchingTheCeilingLastFrame;

        /// <summary>
        /// True if the controller has just become grounded this frame.
        /// </summary>
        public bool JustGotGrounded;

        /// <summary>
        /// True if the player is currently turning arround.
        /// </summary>
        public bool isFlipping;

        /// <summary>
        /// Whether or not the player is currently wall jumping
        /// </summary>
        public bool IsWallJumping;

        private bool isPushing;

        /// <summary>
        /// Is the player currently pushing a moving block.
        /// </summary>
        public bool IsPushing {
            get { return isPushing; }
            set {
                UpdateAnimPropertyIfNeeded("IsPushing", ref isPushing, value);
            }
        }

        private Animator animator;

        /// <summary>
        /// Sets the animator.
        /// </summary>
        /// <param name="animator">The player's animator controller</param>
        public void SetAnimator(Animator animator) {
            // The animated setters pass whatever animator is stored here, which is null until this
            // is called.
            this.animator = animator;
        }

        /// <summary>
        /// Resets the controller's collision states, sloped surface and flags.
        /// </summary>
        public virtual void Reset() {
            // IsCollidingBelow, IsPushing, BelowSlopeAngle, OnAMovingPlatform and the last-frame
            // flags survive a reset. Right and left go through their setters and so reach the
            // animator; IsCollidingAbove is a plain field and does not.
            JustGotGrounded = IsCollidingAbove = IsCollidingRight = IsCollidingLeft = SlopeAngleOK = false;
            IsFalling = false;
            LateralSlopeAngle = 0f;
        }

        /// <summary>
        /// Returns a summary of the collision states and the slope angle.
        /// </summary>
        public override string ToString() {
            // Only the lateral slope angle is reported; BelowSlopeAngle is left out.
            return string.Format(
                    "(controller: r:{0} l:{1} a:{2} b:{3} angle: {4}",
                    this.IsCollidingRight, this.IsCollidingLeft, this.IsCollidingAbove, this.IsCollidingBelow,
                    this.LateralSlopeAngle );
        }

        private void UpdateAnimPropertyIfNeeded<T>( string parameterName, ref T property, T value ) {
            CharacterBehavior.UpdateAnimPropertyIfNeeded( animator, parameterName, ref property, value );
        }
    }
}
