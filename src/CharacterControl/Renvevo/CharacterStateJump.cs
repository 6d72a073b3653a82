/*
 * Jump state with identifier 4. onEnter picks the launch by the previous state: from the climb
 * state it launches off the ladder, from 5 or after falling from a wall climb it makes a wall
 * jump, and otherwise it starts a phased jump. onFixedUpdate then steps that jump through
 * Accelerating, LongJumping (held while JumpBoosted stays true), Decelerating and None, setting
 * vertical force from the curves scaled to jumpMaxVelocity. A JUMP_END event clears JumpBoosted
 * and so ends the long phase. LockJump blocks transitions to 1 and 8 for jumpLockTime, and onExit
 * restores the jump count.
 */
using CharacterControl.Renvevo;
using MoreMountains.CorgiEngine;
using System.Collections;
using UnityEngine;

namespace CharacterControl.Renvevo
{
	internal class CharacterStateJump : CharacterControllerState
	{
		#region state
		protected bool jumpLock;
		public bool JumpBoosted;
		private enum JumpPhase
        {
			None = 0,
			Accelerating = 1,
			LongJumping = 2,
			Decelerating = 3
		}
		/// <summary>
		/// Curve values are used as the Lerp factor between 0 and jumpMaxVelocity, so a value of 1
		/// means full speed; values outside 0 to 1 are clamped.
		/// </summary>
		[Tooltip("this curve must finish at maxJumpVelocity")]
		public AnimationCurve jumpAccelerationCurve;
		[Tooltip("this curve must start at maxJumpVelocity and finish at velocity 0")]
		public AnimationCurve jumpDecelerationCurveUntilApex;
		private float jumpPhaseStartTime;
		public bool IsJumping;
		private JumpPhase currentJumpPhase;
		#endregion
		#region var

		[Space(5)]
		[Header("Jump specs")]
		[Tooltip("jump initial force / jump acceleration when the player keep jump pressed / duration of the acceleration")]
		public float jumpBoostPower = 2f;
		public float jumpBoostTime = 1f;
		public float jumpInitialForce = 2f;

		[Tooltip("side ejection force when wall jump")]
		public float ejectionHorizontalForce = 1;
		public float ejectionHorizontalWallJump = 1;
		public float ejectionWallJump = 30;

		[Space(5)]
		[Header("Jump timers")]
		[Tooltip("last chance for a jump / control lock after wall jump / lock state change after a jump")]
		public float lastChanceDelay = 0.3f;
		public float WallJumpTime = 0.2f;
		public float jumpLockTime = 0.1f;
		public float jumpMaxVelocity = 10f;
		public float jumpAccelerationDuration = 0.15f;
		public float jumpDecelerationDuration = 0.15f;
		public float maxLongJumpAdditionalDuration = 0.05f;
		#endregion
		#region Event

		private void Awake()
        {
			_identifier = 4;
		}

		public override void onInit()
		{
			base.onInit();
			character.Controller.State.IsWallJumping = false;
			jumpLock = false;
		}

		public override void onEnter(ICharacterControllerState fromState)
		{
			if (isOpening) { return; }
			base.onEnter(fromState);
			StopAllCoroutines();

			character.lastPressedJump = -1;

			switch (fromState.Identifier)
			{
				case STATE.Climb:
					JumpFromLadder();
					break;
				case 5:
					JumpFromWall();
					break;
				default:
					if (character.BehaviorState.JustFeltFromWallCimb)
					{
						JumpFromWall(true);
					}
					else
					{
						Jump();
						JumpBoosted = true;
					}
					break;
			}

			StartCoroutine(LockJump());
			// From here on, HorizontalMovement in onUpdate uses AirControl.
			doHorizontalMove = AirControl;
			MoreMountains.Tools.MMEventManager.TriggerEvent("Jump");
			global::Renvevo.Singleton<MoreMountains.CorgiEngine.SoundManager>.Instance.PlaySound(character.playerJumpSfx, character.transform.position);
		}

		protected void AirControl()
        {
			float decel;
			// Reversing against the current x speed doubles the change. For example, with speed.x
			// 4, input -1, airAcceleration 10 and deltaTime 0.02, decel is -0.4 and speed becomes
			// 3.6.
			if (Mathf.Sign(character.normalizedHorizontalSpeed) != Mathf.Sign(character.controller.Speed.x))
			{
				decel = character.normalizedHorizontalSpeed * character.BehaviorParameters.airAcceleration * Time.deltaTime * 2;
			}
			else
			{
				decel = character.normalizedHorizontalSpeed * character.BehaviorParameters.airAcceleration * Time.deltaTime;
			}
			
			float speed = character.Controller.Speed.x + decel;
			// The result is clamped to airSpeedMax in either direction, so 5.2 with a maximum of 5
			// becomes 5.
			if (Mathf.Abs(speed) > character.BehaviorParameters.airSpeedMax)
			{
				speed = character.BehaviorParameters.airSpeedMax * Mathf.Sign(speed);
			}
			character.controller.SetHorizontalForce(speed);
			
		}

		#endregion
		#region Jump

		protected void JumpFromLadder()
        {
			character.controller.ResetSpeed();
			// Little sideways input gives a straight climb-off push; otherwise the character is
			// ejected sideways. For example, jumpInitialForce 2 and gravity magnitude 30 give an
			// upward force of sqrt(60), about 7.75.
			if (Mathf.Abs(character.horizontalMove) < character.BehaviorParameters.VerticalThreshold)
            {
				character.Controller.SetVerticalForce(jumpInitialForce);//ladder ascension speed after a jump
			}
			else
            {
				character.Controller.SetVerticalForce(Mathf.Sqrt(jumpInitialForce * character.controller.gravity.magnitude), Space.World);
				character.Controller.SetHorizontalForce(character.horizontalMove * ejectionHorizontalForce);
			}
			SetJumpSpec();
		}

		protected void JumpFromWall(bool useLastKnownSide = false)
        {
			StartCoroutine(WallJump());
			// Side is the negation of the remembered or tested wall direction; when that is 0, the
			// side opposite the current x speed is used instead.
			int side = useLastKnownSide ? -character.BehaviorState.LastWallClimDirection : -character.controller.TestSide(0.5f);

			if (side == 0)
            {
				side = character.Controller.Speed.x > 0 ? -1 : 1;
			}

			// With the defaults, sqrt(2 × 2 × 30) gives about 10.95.
			character.Controller.SetVerticalForce(Mathf.Sqrt(2f * jumpInitialForce * ejectionWallJump), Space.Self);
			character.Controller.SetHorizontalForce(side * ejectionHorizontalWallJump);

			// Turns the character to face the ejection side.
			if (((character.isFacingRight && side == -1) || (!character.isFacingRight && side == 1)))
			{
				character.Flip(true);
			}

			SetJumpSpec();

		}

		public override void TriggerEvent(CharacterEvent pEvent)
		{
			base.TriggerEvent(pEvent);
			if (pEvent == CharacterEvent.JUMP_END)
			{
				JumpBoosted = false;
				// The jump is only marked over here once the phase is None; otherwise JumpBoosted
				// going false just moves LongJumping on to Decelerating.
				if (currentJumpPhase == JumpPhase.None) IsJumping = false;
			}
		}
		#endregion

		#region Coroutine
		IEnumerator WallJump()
        {
			character.Controller.State.IsWallJumping = true;
			// While the flag is set, onUpdate skips horizontal input and canGoTo refuses id 9.
			yield return new WaitForSeconds(WallJumpTime);
			character.Controller.State.IsWallJumping = false;
		}

		IEnumerator LockJump()
        {
			float count = 0f;
			jumpLock = true;
			while (count < jumpLockTime)
			{
				count += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
			character.BehaviorState.JustStartedJumping = false;
			jumpLock = false;

		}

		/// <summary>
		/// For lastChanceDelay seconds, each frame with horizontal input above VerticalThreshold
		/// reapplies the sideways ladder ejection.
		/// </summary>
		IEnumerator lastChanceTimer()
        {
			float count = 0;
			while(count < lastChanceDelay)
            {
				if(Mathf.Abs(character.horizontalMove) > character.BehaviorParameters.VerticalThreshold)
                {
					character.Controller.SetVerticalForce(Mathf.Sqrt(jumpInitialForce * character.controller.gravity.magnitude), Space.Self);
					character.Controller.SetHorizontalForce(character.horizontalMove * ejectionHorizontalForce);
					yield return null;
				}
				count += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
		}
		#endregion
        #region SetValue
        protected void SetJumpSpec()
		{
			MoreMountains.Tools.MMAnimator.UpdateAnimatorTrigger(character.animator, "jump");
			character.BehaviorState.Jumping = true;
			character.BehaviorState.JustStartedJumping = true;
			// Each launch path calls this once, and onExit restores NumberOfJumpsLeft to
			// NumberOfJumps.
			character.BehaviorState.NumberOfJumpsLeft--;
			character.BehaviorState.Gripping = false;
			character.BehaviorState.CanMoveFreely = true;
			// Gravity is turned back on whichever state the jump came from.
			character.Controller.ActivateGravity(true);
		}

		#endregion

		#region Mobile Jump

		protected void Jump()
        {
			character.Controller.CheckIfJumpingAfterWallrun();
			// Rotation is reset when the ground median angle exceeds 5 either way.
			if (Mathf.Abs(character.Controller.GroundMedianAngle) > 5)
			{
				character.controller.SetCharacterRotation(0, true);
			}

			IsJumping = true;
			currentJumpPhase = JumpPhase.Accelerating;
			jumpPhaseStartTime = Time.time;

			SetJumpSpec();

			// The first frame uses the raw curve value at time 0, not the Lerp scaling that
			// SetJumpVelocity applies later.
			character.controller.SetVerticalForce(jumpAccelerationCurve.Evaluate(0f), Space.Self);

		}

		private void SetJumpVelocityDependingOnPhase()
		{
			switch (currentJumpPhase)
			{
				case JumpPhase.Accelerating:
					SetJumpVelocity(jumpAccelerationDuration, jumpAccelerationCurve);
					break;

				case JumpPhase.LongJumping:
					if (JumpBoosted == false)
					{
						jumpPhaseStartTime = Time.time;

						currentJumpPhase = JumpPhase.Decelerating;
						break;
					}
					SetJumpVelocity(maxLongJumpAdditionalDuration);
					break;

				case JumpPhase.Decelerating:
					// Deceleration force is only applied while GravityScale is not near zero.
					if (Mathf.Abs(character.Controller.GravityScale) > 0.01f)
						SetJumpVelocity(jumpDecelerationDuration, jumpDecelerationCurveUntilApex);
					break;

				case JumpPhase.None:
					IsJumping = false;
					JumpBoosted = false;
					break;
			}
		}

		private void SetJumpVelocity(float phaseDuration, AnimationCurve curve = null)
		{
			// Elapsed time is normalized to the phase length. For example, 0.075 s into a 0.15 s
			// phase gives 0.5, and a curve value of 0.7 there gives 7 with jumpMaxVelocity 10.
			var timeInPhase = ((Time.time - jumpPhaseStartTime) / phaseDuration);

			var phaseBasedMax = curve != null ? Mathf.Lerp(0, jumpMaxVelocity, curve.Evaluate(timeInPhase)) : jumpMaxVelocity;

			// The force for this step still uses the value computed before the phase advances;
			// after Decelerating the phase wraps to None, and the next fixed update clears
			// IsJumping.
			if (timeInPhase >= 1)
			{
				jumpPhaseStartTime = Time.time;
				currentJumpPhase++;
			}

			if (currentJumpPhase > JumpPhase.Decelerating)
			{
				currentJumpPhase = JumpPhase.None;
			}

			character.controller.SetVerticalForce(phaseBasedMax);
		}

		#endregion
		#region Update Method

		public override void onUpdate()
		{
			// The state change is requested here, but the rest of this update still runs.
			if (character.IsGrounded())
			{
				character.SetCurrentState(1);
			}
			if (!character.Controller.State.IsWallJumping && !character.IsHurt)
			{
				HorizontalMovement();
			}
			character.Falling();
			character.WallClinging();
		}

		public override void onFixedUpdate()
		{
			if (IsJumping)
			{
				SetJumpVelocityDependingOnPhase();
			}
		}

		#endregion

		#region Exit


		public override void onExit(ICharacterControllerState toState)
		{
			if (isExiting) { return; }
			base.onExit(toState);

			JumpBoosted = false;
			IsJumping = false;
			character.BehaviorState.JustStartedJumping = false;
			character.BehaviorState.NumberOfJumpsLeft = character.BehaviorParameters.NumberOfJumps;
			character.BehaviorState.Jumping = false;
			character.BehaviorState.DoubleJumping = false;
			character.Controller.State.IsWallJumping = false;

			character.SwitchState(toState);
		}

		public override void onClear()
		{

		}
		public override bool canGoTo(int id)
		{
			// Going to 1 requires being grounded and past jumpLock; 9 is refused while wall
			// jumping, 8 while locked; the climb state, 3, 5 and 6 are always allowed.
			return ((id == 1 && character.Controller.State.IsGrounded && !jumpLock)
				|| id == STATE.Climb
				|| (id == 9 && !character.Controller.State.IsWallJumping)
				|| (id == 8 && !jumpLock)
				|| (id == 6 || id == 5)
				|| id == 3);
		}

		#endregion
	} 
} 
