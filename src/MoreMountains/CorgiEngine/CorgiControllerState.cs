using UnityEngine;

namespace MoreMountains.CorgiEngine
{	
	/// <summary>
	/// A class used to store various states of a CorgiController
	/// </summary>
	public class CorgiControllerState 
	{
		/// Is true if the CorgiController is colliding with something on the right of the object
        public bool IsCollidingRight 
        {
            set;
            get;
        }
        
        /// Is true if the CorgiController is colliding with something on the left of the object
        public bool IsCollidingLeft 
        {
            set;
            get;
        }
        
        /// Is true if the CorgiController is colliding with anything above the object
        public bool IsCollidingAbove 
        {
            set;
            get;
        }
        
        /// Is true if the CorgiController is colliding with anyhting below the object
        public bool IsCollidingBelow 
        {
            set;
            get;
        }
        
        /// Is true if the CorgiController detects any form of collision on any side of the object
        public bool HasCollisions 
        {
            get
            {
                // Derived only, with no setter. It is true when any of the four side flags is set,
                // so it reflects whatever the last collision pass wrote.
                return IsCollidingRight||IsCollidingLeft||IsCollidingAbove||IsCollidingBelow;
            }
        }

        /// The current lateral slope angle of the ground below the CorgiController's collider.
        public float LateralSlopeAngle
        {
            set;
            get;
        }

        /// The current angle of the ground below the CorgiController's collider.
        public float BelowSlopeAngle
        {
            set;
            get;
        }

        /// Is true if the slope below the CorgiController's collider is below the maximum slope angle
        public bool SlopeAngleOK
        {
            set;
            get;
        }

        /// Is true if the CorgiController detects a moving platform
        public bool OnAMovingPlatform
        {
            set;
            get;
        }

        ///Is true is the CorgiController is currently grounded
        public bool IsGrounded
        {
            get
            {
                // There is no separate grounded flag. Grounded means exactly IsCollidingBelow.
                return IsCollidingBelow;
            }
        }

        ///Is true is the CorgiController is currently falling
        public bool IsFalling
        {
            set;
            get;
        }

        /// Is true if the CorgiController was grounded during the previous frame's  calculations.
        public bool WasGroundedLastFrame
        {
            set;
            get;
        }

        /// Is true if the CorgiController was colliding with something above the object during the previous frame's calculations.
        public bool WasTouchingTheCeilingLastFrame
        {
            set;
            get;
        }

        /// Is true if the CorgiController just got grounded by falling on top of something. Only true during the frame this event occurs.
        public bool JustGotGrounded
        {
            set;
            get;
        }

		/// <summary>
		/// Resets the collision and slope states
		/// </summary>
		public virtual void Reset()
		{
			// IsCollidingBelow, BelowSlopeAngle, OnAMovingPlatform and both LastFrame flags are
			// not cleared here. IsGrounded therefore keeps its previous value after a Reset until
			// the caller sets IsCollidingBelow.
			JustGotGrounded = IsCollidingLeft = IsCollidingRight = IsCollidingAbove = SlopeAngleOK = false;
            IsFalling = false;
            LateralSlopeAngle = 0;
		}   

        /// <summary>
        /// Formats the controller state into a string
        /// </summary>
        /// <returns>The string.</returns>
		public override string ToString()
		{
            // Only the four side flags and LateralSlopeAngle are printed, with "angle" meaning the
            // lateral angle. BelowSlopeAngle is not shown.
            return string.Format("controller: r:{0} l:{1} a:{2} b:{3} angle:{4}",
				IsCollidingRight,
				IsCollidingLeft,
				IsCollidingAbove,
				IsCollidingBelow,
                LateralSlopeAngle);
		}
	}
}
