using UnityEngine;
using System;

namespace CharacterControl.Renvevo {
	/// <summary>
	/// A class used to store the controller's forces, gravity settings, raycast parameters and basic slope settings
	/// </summary>
	[Serializable]
	[RequireComponent(typeof (Collider2D))]
	public class CorgiControllerParametersV1 {
		// the maximum velocity at which the corgiEngine can move
		public Vector2 MaxVelocity = new Vector2(200,200);
		// the maximum angle the corgiEngine can climb (in degrees). You'll have to raise it if you're making a climber.
        [Range(0, 90)]
        public float MaximumSlopeAngle = 45;
		// gravity is reduced by this multiplier each frame, this is basic air friction
		[Range(0, 5)]
		public float gravityScale = 0.5f;
		// the speed at which the character get to MaxVelocity. Lower this value if you want your character to accelerate/slow down.
		public float SpeedAccelerationOnGround = 20f;
		// the speed at which the character get to MaxVelocity in the air. Lower this value if you want your character to accelerate/slow down.
		public float SpeedAccelerationInAir = 5f;

		/// <summary>
		/// Force and velocity defaults here are per-area overrides, applied together with the
		/// behaviour parameters of the same volume.
		/// </summary>
		[Space(10)]
		[Header("Physics2D Interaction [Experimental]")]
		// set to true if you want your CorgiEngine to interact with the Unity 2D physics system (experimental)
		public bool Physics2DInteraction = true;
		// the multiplier to apply to the force the engine exerts on Rigidbodies it collides with
		public float Physics2DPushForce = 2.0f;

		/// <summary>
		/// All keys are 1 by default, so slope angle has no effect on speed until the curve is
		/// edited.
		/// </summary>
		[Space(10)]
		// the curve to use to modify speed based on the slope being climbed
		public AnimationCurve SlopeAngleSpeedFactor = new AnimationCurve(new Keyframe(-90f,1f),new Keyframe(0f,1f),new Keyframe(90f,1f));
	}
}
