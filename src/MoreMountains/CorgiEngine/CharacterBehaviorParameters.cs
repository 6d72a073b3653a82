using System;
using UnityEngine;

namespace MoreMountains.CorgiEngine
{	
	/// <summary>
	/// This class lists the 'ability' parameters of a character. It's a class that built in these parameters are stored and passed
	/// from behavior to behavior, so that they can access them. 
	/// </summary>
	[Serializable]
	public class CharacterBehaviorParameters
	{
		/// <summary>
		/// Left unset this is CanJumpOnGround, the first member of JumpBehavior, since enum fields
		/// default to zero.
		/// </summary>
		public JumpBehavior JumpRestrictions;
	    /// <summary>
	    /// Header and Space only group fields in the inspector; values saved on a character
	    /// override these defaults.
	    /// </summary>
	    [Header("Jumps")]
	    public int NumberOfJumps = 3;
	    public bool JumpIsProportionalToThePressTime = true;
	    [Header("Speed")]
	    [Space(10)]
	    public float MovementSpeed = 8f;
		public float CrouchSpeed = 4f;
		public float WalkSpeed = 8f;
		public float RunSpeed = 16f;
		public float LadderSpeed = 2f;
		public float GlideSpeed = 3f;
		public float airAcceleration = 2f;
		public float airSpeedMax = 8f;

		[Header("Dash")]
		[Space(10)]
		public float DashDuration = 0.15f;
		public float DashForce = 5f;
		public float DashCooldown = 2f;

        [Header("Walljump")]
		[Space(10)]
        public Vector2 WallJumpForce = new Vector2(3, -3);
        public float WallClingingSlowFactor = 0.6f;

		[Header("Dangling")]
		[Space(10)]
		public Vector3 DanglingRaycastOrigin = new Vector3 (0.7f, -0.25f, 0);
		public float DanglingRaycastLength = 2f;
	    
        [Header("Crouching")]
        [Space(10)]
        public Vector2 CrouchedBoxColliderSize = new Vector2(1f, 1f);

		[Header("Health")]
		[Space(10)]
		public int MaxHealth = 100;
		/// <summary>
		/// Defaults to (0, 10), a push with no horizontal part.
		/// </summary>
		public Vector2 DeathForce = new Vector2(0f, 10f);

	    [Header("Control")]
	    public bool SmoothMovement = true;
	    public float VerticalThreshold = 0.4f;

        /// the types of jumps this character is allowed to perform
        public enum JumpBehavior { CanJumpOnGround, CanJumpAnywhere, CantJump, CanJumpAnywhereAnyNumberOfTimes }

	    [Header("Animation Type")] 
	    public bool UseDefaultMecanim = true;
	}

}
