using System.Collections;
using System.Collections.Generic;
using Renvevo;
using CharacterControl;
using CharacterControl.Renvevo;
using Interfaces;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// This is the class you'll want to add to any character that you want to be able to move around.
	/// It uses raycasts for collision detection.
	/// </summary>
    public class CorgiController : MonoBehaviour, IReinitializable
	{
		/// the current state of our character
		public CorgiControllerStateV1 State{ get; protected set; }
		/// the various parameters of our character, as declared in the inspector
		public CorgiControllerParametersV1 DefaultParameters;
        /// the various parameters of our character, as declared in the inspector
        public CorgiControllerParametersV1 Parameters
        {
            get
            {
                return _overrideParameters ?? DefaultParameters;
            }
        }
		/// the current speed of our character
		public Vector2 Speed{ get { return characterVelocity; } }
        /// the center of the collider, scaled by the character's scale
        public Vector3 ColliderCenter
        {
            get
            {
                return Vector3.Scale(transform.localScale, boxCollider.offset);
            }
        }
        /// the world position of the collider's center
        public Vector3 ColliderPosition
        {
            get
            {
                return transform.position + ColliderCenter;
            }
        }
        /// the size of the collider, scaled by the character's and the collider's scales
        public Vector3 ColliderSize
        {
            get
            {
                return Vector3.Scale(transform.localScale, Vector3.Scale(boxCollider.transform.localScale, boxCollider.size));
            }
        }
        /// the world position of the bottom of the collider
        public Vector3 BottomPosition
        {
            get
            {
                return new Vector3(ColliderPosition.x, ColliderPosition.y - ColliderSize.y / 2f, ColliderPosition.z);
            }
        }
        public float TouchingWallAngle;

	    private Vector2 previousClimbedWallSpeed;
        // other variable created only to handle wall and platform physics
        [Header("Collision Masks")]
		[Space(10)]
	    public LayerMask PlatformMask = 0;
	    public LayerMask MovingPlatformMask = 0;
	    public LayerMask OneWayPlatformMask = 0;
	    public LayerMask MovingOneWayPlatformMask = 0;

	    private const int BOTTOM_LEFT = 0;
	    private const int TOP_LEFT = 1;
	    private const int TOP_RIGHT = 3;
	    private const int BOTTOM_RIGHT = 2;
	    private int PLATFORM_LAYER;
        private const float REPOSITION_MARGIN = 0.03f;
        private const float WALL_REPOSITION_MARGIN = 0.2f;
        // Three raycasts created for the detection of the side
        private const int SIDE_RAYCAST = 0;
        private const int DOWN_RAYCAST = 1;
        private const int TOP_RAYCAST = 2;
        // Two raycasts created for CornerDetection
        private const int LEFT_RAYCAST = 3;
        private const int RIGHT_RAYCAST = 4;

        // Number of raycasts of different sides. Usually set to GetHorizontalRaycastsNumber() and GetVerticalRaycastsNumber() in awake
        public int overrideNumberOfHorizontalRays = -1;
        public int overrideNumberOfVerticalRays = -1;
        // slopes variables
        public float slopeMinAngle = 20f;
	    public float compressionDeath = 0.05f;
	    [Range(0.1f, 1f)]
		public float compressionCoefStart = 0.7f;
        public float slopeMaxAngle = 70f;
        public float CharacterFrictionSensibility = 1.0f;
        public float DefaultSurfaceFriction = 0.1f;
        public float maxFloorGuidingSpeedTowardsBottom = 15f;
        public float DelayBeforeGoingToIdleAfterPushing = .5f;
        public float speedLimitToActivateCollisionAnticipation = 20;
        public float timeSinceCeilingTouchedToPreventPlatformSnapping = .1f;
        public float maxAngleToAvoidCharacterShaking = 50f;
        public bool followGroundEdge;
        // stores the collider attached to the corgiController
        public BoxCollider2D boxCollider;
        public GameObject cookieStickedPart;
        // Variable which stores the speed of a moving ground
        protected Vector2 movingFloorSpeed = Vector2.zero;
	    protected bool _gravityActive = true;
        [HideInInspector] public Vector2 gravity;
        [HideInInspector] public float GravityScale;
        private int minSpeedAgainstGravity = 2;
        private int minAngleForWallRun = 60;
        [HideInInspector] public bool hasSeenPlayerOnce = false;
        private float rayOffset = 0.05f;
        private float raycastCoeffOnSlopes = 0.4f;
        private float downRaycastMargin = 0.6f;


        // variable to store all the objects touched last frame by the attached collider of a corgiController
        private List<Collider2D> collidingObjects = new List<Collider2D>();
        private float lastCharacterRotation;
        private float previousRotation;
        private float timeWhenStoppedMovingAfterPushing = -1f;
        // debug rays
        private bool drawRaycastsGizmos = true;
        [HideInInspector] public bool isGripSurface;

        // state blocking variable
        public bool isFrozen;
        protected bool collisionBelowDisabled = false;
        // variable to store object collider of chara
        protected Rect characterColliderRect;
        protected CorgiControllerParametersV1 _overrideParameters;
        protected Vector2 characterVelocity;
        // special factor to slow falling
        protected float _fallSlowFactor;
        // we'll use this to override default movement (from jump pads, etc)
        protected Vector2 _externalForce;
        // next position delta to apply
        protected Vector2 nextPositionDelta;
        protected const float _smallValue = 0.02f;
        protected Vector2 _originalColliderSize;
        protected Vector2 _originalColliderOffset;
        protected Transform _transform;
	    protected LayerMask _platformMaskSave;
        // store the velocity of the object climbed using the climb wall bonus
        public Vector2 ClimbedWallSpeed { get; private set; }
        // vector to store forces applyed to the movement of the corgiController
        public Vector2 ForcesApplied { get; protected set; }

        private float surfaceFriction;
        // state boolean to check if forces are applied
        private bool _stopHorizontalMovement = false;
        private bool _stopVerticalMovement = false;
        // variable which stop the platform snapping just after quitting a platform
        private float timerToPreventPlatformSnapping = 0;
        // List created to store initial Corner positions of the collider
        private List<Vector3> boxCorners;
        // list to store the rotated corners
        private List<Vector3> boxCornersRotated;
        // If not null, pushable colliding object currently being touched
        private Collider2D pushableCollidingObject;
        private Collider2D climbedObject;
        float pushingOrientation;
        // store if the controller is compressed to avoid multiple death calls
        private bool isCompressed;
        private float compressionTime;
        private int nbContinuousForcesActive;
        private bool continuousMovementForce;
        public bool GravityStatus { get { return _gravityActive; } }
        private LayerMask platformOnlyMask;
        private LayerMask noCollisionWithCharactersMask;
        private EnemyBehavior enemyBehavior;
        private CharacterBehavior characterBehavior;
        private Vector2 rotatedNextPositionDelta;
        [field: HideInInspector] public float GroundMedianAngle { get; private set; }
        void Awake()
        {
            Init();
            enemyBehavior = GetComponent<EnemyBehavior>();
            characterBehavior = GetComponent<CharacterBehavior>();
            PLATFORM_LAYER = LayerMask.NameToLayer("Platforms");
            if (overrideNumberOfHorizontalRays == -1)
            {
                overrideNumberOfHorizontalRays = GetHorizontalRaycastsNumber();
            }

            if (overrideNumberOfVerticalRays == -1)
            {
                overrideNumberOfVerticalRays = GetVerticalRaycastsNumber();
            }

            noCollisionWithCharactersMask = 1 << LayerMask.NameToLayer("NoCollisionWithCharacters");
        }

        public void Enable()
        {
            Init ();
            isFrozen=false;
            characterVelocity = Vector2.zero;
            _externalForce = Vector2.zero;
        }
        public void Init()
        {
            _transform = transform;
            SetCollider();
            collidingObjects = new List<Collider2D>();
            ignoredObjects = new List<Collider2D>(); // Allows to avoid trying to ignore collisions with the same object multiple times

            // we initialize our state class
            State = new CorgiControllerStateV1 ();
            State.Reset ();
            if (DefaultParameters != null)
            {
                GravityScale = DefaultParameters.gravityScale;
                gravity = _gravityActive ? Physics2D.gravity * GravityScale : Vector2.zero; // pour calcul du dot product
            }
            ActivateGravity(gravity.magnitude > 0);
        }

        #region AddSetForce
        /// <summary>
        /// Adds the specified force to the character only for this frame (hence the Time.deltatime multiplication).
        /// The character will maintain its velocity minus gravity applied. Basically, this allows for "one shot" external forces like jump pads
        /// </summary>
        /// <param name="force">Force.</param>       
        public virtual void AddForce(Vector2 force)
        {
            characterVelocity += force;
            _externalForce += force;
        }
        // add a velocity to chara without reset it after 1 frame
        public virtual void AddHorizontalForce(float x, bool isContinuousForce = false)
        {
            characterVelocity.x += x;
            _externalForce.x += x;
            if (isContinuousForce)
            {
                nbContinuousForcesActive++;
            }
        }
        public virtual void AddVerticalForce(float y, Space space = Space.Self)
        {
            if (space == Space.Self)
            {
                characterVelocity.y += y;
                _externalForce.y += y;
            }
            else
            {
                Quaternion referential = Quaternion.Euler(0f, 0f, -transform.rotation.eulerAngles.z);
                characterVelocity += (Vector2)(referential * (Vector2.up * y));
                _externalForce += (Vector2)(referential * (Vector2.up * y));
            }
        }
        /// <summary>
        /// use this function to set velocity of the current frame
        /// </summary>
        /// <param name="x"></param>
        /// <param name="isContinuousForce"></param>
        /// <param name="space"></param>
        public virtual void SetHorizontalForce(float x, bool isContinuousForce = false, Space space = Space.Self )
        {
            if (isContinuousForce)
            {
                SetContinuousMovementForce(x != 0);
            }
            if (_stopHorizontalMovement) { return; }
            float zAngle = GetCharacterRotationInDegrees();
            // A zero horizontal set while tilted beyond the wall-run angle is ignored, so wall-run
            // velocity is not cut.
            if (x == 0 && Mathf.Abs(zAngle) > minAngleForWallRun)
                return;
            if (space == Space.Self)
            {
                characterVelocity.x = x;
                _externalForce.x = x;
            }
            else
            {
                float memorizeYVelocity = characterVelocity.y;
                Quaternion referential = Quaternion.Euler(0f, 0f, -transform.rotation.eulerAngles.z);
                // World-space set replaces both vectors with the rotated value and adds back the
                // old vertical speed to the velocity only.
                _externalForce = characterVelocity = (Vector2)(referential * (Vector2.right * x));
                characterVelocity.y += memorizeYVelocity;
            }
        }

        public virtual void SetVerticalForce(float y, Space space = Space.Self)
        {
            if (space == Space.Self)
            {
                characterVelocity.y = y;
                _externalForce.y = y;
            }
            else
            {
                float memorizeXVelocity = characterVelocity.x;
                Quaternion referential = Quaternion.Euler(0f, 0f, -transform.rotation.eulerAngles.z);
                characterVelocity = _externalForce = (Vector2)(referential * (Vector2.up * y));
                characterVelocity.x += memorizeXVelocity;
            }
        }

        public virtual void SetForce(Vector2 force, Space space = Space.Self)
        {
            if (space == Space.Self)
            {
                characterVelocity = force;
                _externalForce = force;
            }
            else
            {
                Quaternion referential = Quaternion.Euler(0f, 0f, -transform.rotation.eulerAngles.z);
                characterVelocity = _externalForce = (Vector2)(referential * force);
            }
        }
        #endregion

        public void ResetSpeed()
        {
            characterVelocity = _externalForce = Vector2.zero;
            _stopHorizontalMovement = true;
            _stopVerticalMovement = true;
            nextPositionDelta = Vector2.zero;
        }

        public void StopHorizontalMove(float initialMoveForce)
        {
            if (nbContinuousForcesActive > 0)
            {
                nbContinuousForcesActive--;
            }

            // Never removes more than the current speed, so the sign cannot flip. Example: speed
            // 3, force 5, result 0.
            if (Mathf.Abs(characterVelocity.x) < initialMoveForce)
            {
                initialMoveForce = Mathf.Abs(characterVelocity.x);
            }
            characterVelocity.x -= characterVelocity.x > 0 ? initialMoveForce : -initialMoveForce;
        }

        public void SetContinuousMovementForce(bool activated)
        {
            if (activated)
            {
                if (!continuousMovementForce)
                {
                    nbContinuousForcesActive++;
                    continuousMovementForce = true;
                }
            }

            else
            {
                if (continuousMovementForce)
                {
                    continuousMovementForce = false;
                    nbContinuousForcesActive--;
                }
            }
        }




        /// <summary>
        /// Every frame, we apply character velocity 
        /// </summary>
        void Update()
        {
            if(isFrozen)
                return;

            if (!float.IsNaN(nextPositionDelta.x) && !float.IsNaN(nextPositionDelta.y))
                _transform.Translate(nextPositionDelta * Mathf.Min(Time.deltaTime / Time.fixedDeltaTime, 1f), Space.World);
        }
        /// <summary>
        /// At fixed intervals we compute collisions check, corrects velocity accordingly and moves the controller.
        /// </summary>
        private void FixedUpdate()
        {
            if (isFrozen)
                return;
            // improves simulated platform physics
            AntiSnapTimerUpdate();
            isCompressed = false;
            collidingObjects.Clear();
            if (pushableCollidingObject != null)
            {
                StopPushingCollidingObjectIfNecessary();
            }

            if (climbedObject != null && characterBehavior != null && !characterBehavior.BehaviorState.WallClimb)
            {
                climbedObject = null;
            }
            gravity = _gravityActive ? Physics2D.gravity * GravityScale : Vector2.zero;
            Debug.DrawRay(transform.position, transform.rotation * Speed, Color.green);
            if(climbedObject != null)
            {
                // While climbing, the previous frame's wall speed is removed from the world-space
                // velocity and the result is turned back into local space, so the wall's motion is
                // not counted twice when ClimbedWallSpeed is added below.
                characterVelocity = Quaternion.Euler(0f, 0f, - transform.rotation.eulerAngles.z) * ((Vector2)(transform.rotation * Speed) - previousClimbedWallSpeed);
            }

            // World-space step for this physics tick: local velocity rotated to world, plus floor
            // and climbed-wall speeds. CheckCollisions may shorten or zero parts of it.
            nextPositionDelta = ((Vector2)(transform.rotation * Speed) + movingFloorSpeed + ClimbedWallSpeed) * Time.deltaTime;
            // Collisions checking and deltaposition alteration
            CheckCollisions();
            // Screen limits (works only for back / side scroller, not for the time being)
            CheckScreenLimits();
            // velocity computed back from the position delta
            ComputeNewSpeed ();

            if (State.IsCollidingLeft || State.IsCollidingRight || State.IsCollidingBelow || State.IsCollidingAbove)
            {
                OnCorgiColliderHit();
            }

            // contains all variables which need characterVelocity to be computed for this frame to setup correctly
            ApplyGravityAndForceModifiers();
            ForcesApplied = characterVelocity;
            // force friction as surfaceFriction value itself won't lead to the needed findings
            ApplyFriction ();

            // When the floor moves along gravity slower than maxFloorGuidingSpeedTowardsBottom,
            // vertical velocity is zeroed so the character stays on the descending floor and does
            // not fall away from it.
            if (Vector2.Dot(movingFloorSpeed, gravity.normalized) > 0 && Vector2.Dot(movingFloorSpeed, gravity.normalized) < maxFloorGuidingSpeedTowardsBottom)
            {
                characterVelocity.y = 0;
            }

            // Horizontal external force is kept while a continuous force is counted; vertical
            // external force is always cleared each tick.
            if (nbContinuousForcesActive <= 0)
            {
                _externalForce.x = 0f; // clear externalForce vector2
            }

            _externalForce.y = 0f; // clear externalForce vector2

            HandleCompression();
        }

        /// <summary> Sets the collider on the corgiController for further use </summary>
        private void SetCollider()
	    {
	        if (boxCollider == null)
	        {
	            boxCollider = GetComponent<BoxCollider2D>();
	        }
	        if (boxCollider == null)
	        {
	            boxCollider = GetComponentInChildren<BoxCollider2D>();
	        }
	        if (boxCollider == null)
	        {
	            Debug.Log ("There is no Collider attached or enabled to this Controller");
	            Debug.Break ();
	            return;
	        }
	        _originalColliderSize = Vector2.Scale (boxCollider.transform.localScale, boxCollider.size);
	        _originalColliderOffset = Vector2.Scale (boxCollider.transform.localScale, boxCollider.offset);
	        InitColliderCorners ();
            if (_platformMaskSave.value==0)
                AddPlatformColliders ();
	    }

        /// <summary> Computes movement speed for the next frame </summary>
        private void ComputeNewSpeed ()
		{
            // Newspeed computation
			characterVelocity = Quaternion.Euler(0f, 0f, -transform.rotation.eulerAngles.z) * ((nextPositionDelta - movingFloorSpeed * Time.deltaTime) / Time.deltaTime);
            // if wallrun cancelled by velocity compensation then we reset the horizontal velocity
            if (_stopHorizontalMovement)
            {
                characterVelocity.x = 0f;
                _stopHorizontalMovement = false;
            }
            if (_stopVerticalMovement)
            {
                characterVelocity.y = 0f;
                _stopVerticalMovement = false;
            }
        }

        /// <summary>Controls the player position in relation to the camera position to update it itself and stay on screen </summary>
        private void CheckScreenLimits()
        {
            if(characterBehavior == null)
                return;

            Vector3 screenPos = Camera.main.WorldToScreenPoint(transform.position);
            // Clamping starts only after the player has once been inside the screen width.
            if (hasSeenPlayerOnce)
            {
                // Tolerance is 2% of screen width; the player is put back 0.1 pixel inside it.
                float xBorderTolerance = Screen.width / 100f * 2f;
                if (screenPos.x < xBorderTolerance)
                {
                    RepositionPlayerAtScreenLimit(screenPos, xBorderTolerance + .1f);
                }
                else if (screenPos.x > Screen.width - xBorderTolerance)
                {
                    RepositionPlayerAtScreenLimit(screenPos, Screen.width - xBorderTolerance - .1f);
                }
            }
            else if (screenPos.x >= 0 && screenPos.x <= Screen.width)
            {
                hasSeenPlayerOnce = true;
            }
        }

        /// <summary>Moves actual position to place the player on the screen border according to a given position and X pos</summary>
        /// <param name="screenPos"></param>
        /// <param name="xPos"></param>
        private void RepositionPlayerAtScreenLimit(Vector3 screenPos, float xPos)
        {
            screenPos.x = xPos;
            screenPos.y += nextPositionDelta.y;
            transform.position = Camera.main.ScreenToWorldPoint(screenPos);
            nextPositionDelta.x = 0f;
        }

        /// <summary> gravity affects the wall run mechanic, slowfall affects falling and slopes can influence speed on x axis </summary>
        private void ApplyGravityAndForceModifiers()
        {
            float zAngle = GetCharacterRotationInDegrees();
            // fix the non slope ground gravity issue
            if (this.State.IsGrounded && Mathf.Abs(zAngle - lastCharacterRotation) < 0.01f && !PhysicEvents.Instance.IsSwitchingGravity)
            {
                return;
            }
            lastCharacterRotation = zAngle;
            if (_gravityActive)
            {
                float characterGravityAngle = Vector2.Angle(-transform.up, gravity);
                // Wall running needs ground contact, horizontal speed under 2 and a tilt over 60
                // degrees from gravity.
                bool isWallRunning = this.State.IsGrounded && Mathf.Abs(characterVelocity.x) < minSpeedAgainstGravity && characterGravityAngle > minAngleForWallRun;
                if (!this.State.OnAMovingPlatform && isWallRunning || PhysicEvents.Instance.IsSwitchingGravity)
                {
                    FallWhenWallRunning(zAngle);
                }
                else
                {
                    if (Vector2.Angle(gravity, Vector2.down) == 0)
                    {
                        characterVelocity += gravity * Time.deltaTime;
                    }
                    else
                    {
                        characterVelocity += (Vector2)(Quaternion.Euler(0f, 0f, -zAngle) * gravity * Time.deltaTime);
                    }
                }
            }
            // falling slower ?
            if (_fallSlowFactor != 0)
            {
                characterVelocity.y *= _fallSlowFactor;
            }
            // we don't factorize this statement, as it's better to read this way
            if (this.State.IsGrounded)
            {
                // Slope speed curve input is the below slope angle with the sign of vertical
                // velocity, so going up or down a slope can use different factors.
                characterVelocity.x *= Parameters.SlopeAngleSpeedFactor.Evaluate(this.State.BelowSlopeAngle * Mathf.Sign(characterVelocity.y));
            }
            // On a moving platform velocity is not clamped, so platform speed can go past
            // MaxVelocity.
            if (!this.State.OnAMovingPlatform)
            {
                characterVelocity.x = Mathf.Clamp(characterVelocity.x, -Parameters.MaxVelocity.x, Parameters.MaxVelocity.x);
                characterVelocity.y = Mathf.Clamp(characterVelocity.y, -Parameters.MaxVelocity.y, Parameters.MaxVelocity.y);
            }
        }

        /// <summary> Applies friction to the character according to value of surfaceFriction. Reduces overtime the velocity of the player </summary>
        private void ApplyFriction()
        {
            if (nbContinuousForcesActive <= 0)
            {
                // Below 0.05 horizontal speed is zeroed so friction does not shrink it forever.
                if (Mathf.Abs(characterVelocity.x) < 0.05)
                {
                    characterVelocity.x = 0;
                }
                else
                {
                    float frictionFactor = surfaceFriction * CharacterFrictionSensibility;
                    // Friction factor is capped at 1 so velocity can reach zero but never changes
                    // sign.
                    if (frictionFactor > 1)
                    {
                        frictionFactor = 1;
                    }
                    characterVelocity.x = characterVelocity.x * (1 - frictionFactor);
                }
            }
        }

        /// <summary> Compute gravity that allows the character to wall run and fall </summary>
        private void FallWhenWallRunning(float zAngle)
        {
            characterVelocity += (Vector2)(Quaternion.Euler(0f, 0f, -zAngle) * gravity * Time.deltaTime);
            // Once the character is 85 degrees or more from gravity, it snaps upright and is moved
            // 0.2 off the wall, away from the tilt side.
            if (Mathf.Abs(Vector2.Angle(Physics2D.gravity, -transform.up)) >= 85f)
            {
                SetCharacterRotation(0, true);
                float repositionWhenSwitching = zAngle< 0f? WALL_REPOSITION_MARGIN : -WALL_REPOSITION_MARGIN;
                transform.position = new Vector3(transform.position.x + repositionWhenSwitching, transform.position.y, transform.position.z);
            }
        }

        /// <summary> Check if player is jumping or falling during a wallrun </summary>
        public void CheckIfJumpingAfterWallrun()
        {
            if (transform.rotation.eulerAngles.z != 0f)
            {
            }
        }

        /// <summary> Timer that prevents snapping moments during platform jumps </summary>
        private void AntiSnapTimerUpdate()
	    {
	        if (timerToPreventPlatformSnapping > 0)
	        {
	            timerToPreventPlatformSnapping -= Time.deltaTime;
	        }
	        if (timerToPreventPlatformSnapping < 0)
	        {
	            timerToPreventPlatformSnapping = 0;
	        }
	    }
        
        /// <summary> Computes all raycast collisions to the determinate which behavior should be applied for platform, walls, death, compresion, etc.</summary>
        private void CheckCollisions()
        {
            this.State.WasGroundedLastFrame = State.IsCollidingBelow;
            this.State.WasTouchingTheCeilingLastFrame = State.IsCollidingAbove;
            // Last frame's contact flags are saved before Reset, so below- and ceiling-state
            // checks in this tick can compare with them.
            this.State.Reset();
			// Only a character with no gravity, zero velocity and no CharacterBehavior skips all
			// ray checks.
			bool isConsideredStopped = !_gravityActive && characterVelocity == Vector2.zero && characterBehavior == null;
            // if corgicontroller has some velocity or has gravity activated, then we cast rays
            if (!isConsideredStopped)
			{
				GetRotatedBoxCorners();
				SetRaysParameters();
				CastRaysToTheSides(LEFT_RAYCAST);
				CastRaysToTheSides(RIGHT_RAYCAST);
				if (climbedObject != null)
				{
					SetClimbedWallSpeed();
				}
				else
				{
					previousClimbedWallSpeed = ClimbedWallSpeed;
					ClimbedWallSpeed = Vector2.zero;
				}

				CastRaysAbove();
				if (!collisionBelowDisabled)
					CastRaysBelow();

				// Comparing squared values avoids a square root: with the default 20, anticipation
				// rays run above a speed of 20 (sqrMagnitude > 400).
				if (characterVelocity.sqrMagnitude > speedLimitToActivateCollisionAnticipation * speedLimitToActivateCollisionAnticipation)
				{
					CastMovementRays();
				}
			}

			if (!this.State.WasGroundedLastFrame && this.State.IsCollidingBelow)
			{
				this.State.JustGotGrounded = true;
			}
        }

	    /// <summary> Starts countdown when a player is touching wall(s) and kills him if the collider is compressed too much for too long </summary>
	    private void HandleCompression()
        {
            if (isCompressed)
            {
                compressionTime += Time.deltaTime;
                if (compressionTime >= compressionDeath )
                {
                    if(GetComponent<Health>() != null)
                        GetComponent<Health>().TakeDamage(1000, gameObject, true);
                    else if (characterBehavior != null)
                        characterBehavior.TakeDamage(1000, gameObject, true);
                    compressionTime=0;
                }
            }
            else
            {
                compressionTime = 0f;
            }
        }

        #region collisions
        /// <summary>Casts a number of raycasts into the specified direction to handle all collisions</summary>
        /// <param name="direction">Direction.</param>
        private void CastRaysToTheSides(int direction)
        {
            Vector2 rotatedSpeed = transform.rotation * characterVelocity;
            rotatedSpeed = rotatedSpeed.normalized;
            float halfWidth = Mathf.Abs(boxCollider.size.x * boxCollider.transform.localScale.x * .5f);
            float raycastDistance = halfWidth;

            Vector2 horizontalRayOffset = transform.right * halfWidth;
            Vector2 firstHorizontalRayCast = (Vector2)boxCornersRotated[0] + horizontalRayOffset;
            Vector2 lastHorizontalRayCast = (Vector2)boxCornersRotated[1] + horizontalRayOffset;
            int normalizedDirection = direction == LEFT_RAYCAST ? -1 : 1;
            // Platform Mask support
            LayerMask platformMask = State.WasGroundedLastFrame ? PlatformMask : platformOnlyMask;
            // Two fewer rays than the side count are cast. Origins run from corner 0 to corner 1
            // moved by half the width, so both ends sit at the box's vertical center line.
            List<RaycastHit2D> hits = CastRays(firstHorizontalRayCast, lastHorizontalRayCast,
                overrideNumberOfHorizontalRays - 2, normalizedDirection * transform.right, raycastDistance, Color.cyan,
                platformMask);

            if (hits.Count > 0)
            {
                HandleSideCollision(hits, direction, normalizedDirection, halfWidth, lastHorizontalRayCast);
            }
            else
            {
                // Fix for enemy that are floating a little bit above ground
                Collider2D midObject = Physics2D.OverlapCircle(boxCollider.bounds.center, WALL_REPOSITION_MARGIN, platformOnlyMask);
                if (midObject)
                {
                    if (!midObject.attachedRigidbody || midObject.attachedRigidbody.gameObject.GetInstanceID() !=
                        gameObject.GetInstanceID())
                    {
                        isCompressed = true;
                    }
                }
            }
        }

        /// <summary>
        /// Casts rays below to check if player is standing on solid ground, a movement platform or a slope
        /// </summary>
        private void CastRaysBelow()
        {
            State.IsFalling = GetCharacterRotatedNextPositionDelta().y < -_smallValue;
            float halfLength = Mathf.Abs(boxCollider.size.y * boxCollider.transform.localScale.y * .5f);
            // normal for an overhang test of the bottom plaformCollider
            float raycastDistance = halfLength + downRaycastMargin;
            Vector2 verticalRayOffset = transform.up * halfLength;
            Vector2 firstVerticalRayCast = (Vector2)boxCornersRotated[BOTTOM_LEFT] + verticalRayOffset;
            Vector2 lastVerticalRayCast = (Vector2)boxCornersRotated[BOTTOM_RIGHT] + verticalRayOffset;
            // While rising, or shortly after touching a ceiling, one-way platforms are left out of
            // the down rays unless the character was grounded last frame, so jumping through them
            // does not snap onto them.
            LayerMask platformMask = (GetCharacterRotatedNextPositionDelta().y > 0 || timerToPreventPlatformSnapping > 0) && !State.WasGroundedLastFrame ? platformOnlyMask : PlatformMask;
            List<RaycastHit2D> hitsBelow = CastRays(firstVerticalRayCast, lastVerticalRayCast, overrideNumberOfVerticalRays, -transform.up, raycastDistance, Color.blue, platformMask);
            State.IsCollidingBelow = hitsBelow.Count > 0;

            // To avoid error log when exiting play mode.
            if (enemyBehavior && enemyBehavior.Animator.isActiveAndEnabled)
            {
                enemyBehavior.Animator.SetBool(enemyBehavior.GetDefaultTriggerNameOf(EnemyBehavior.State.Grounded), State.IsCollidingBelow);
            }
            
            if (hitsBelow.Count > 0)
                HandleBelowCollision(hitsBelow, halfLength);
            else
            {
                if (_gravityActive)
                {
                    // realigns to gravity if character is floating in the air
                    if (Vector2.Angle(Vector2.down, Physics2D.gravity) != 0)
                    {
                        SetCharacterRotation(Mathf.RoundToInt(Vector2.Angle(Vector2.down, Physics2D.gravity)), true);
                    }
                    else if (transform.rotation.eulerAngles.z != 0f)
                    {
                        SetCharacterRotation(0, true);
                    }
                }

                SetSurfaceFriction(null, -1);
            }
        }

        /// <summary>
        /// Casts rays above to check if player is whether pushing his head (compression or pain) against a ceiling or just jumping
        /// </summary>
        private void CastRaysAbove()
        {
            float halfLength = boxCollider.size.y * boxCollider.transform.localScale.y * .5f;
            float raycastDistance = Mathf.Abs(halfLength);
            Vector2 firstHorizontalRayCast = boxCornersRotated[BOTTOM_LEFT] + transform.up * halfLength;
            Vector2 lastHorizontalRayCast = boxCornersRotated[BOTTOM_RIGHT] + transform.up * halfLength;
            
            List<RaycastHit2D> hits = CastRays(firstHorizontalRayCast, lastHorizontalRayCast, overrideNumberOfVerticalRays, transform.up, raycastDistance, Color.green, platformOnlyMask, true);
            
            // if player is above a platform
            if (hits.Count > 0)
            {
                HandleAboveCollision(hits);
            }
        }

        /// <summary>
        /// Cast rays in the character expected movement direction to aoivd surchage and clipping
        /// </summary>
        private void CastMovementRays()
        {
            float halfWidth = Mathf.Abs(boxCollider.size.x * boxCollider.transform.localScale.x * .5f);
            Vector2 verticalRayOffset = transform.right * halfWidth;
            Vector2 firstVerticalRayCast = (Vector2)boxCornersRotated[BOTTOM_LEFT] + verticalRayOffset;
            Vector2 lastVerticalRayCast = (Vector2)boxCornersRotated[TOP_LEFT] + verticalRayOffset;
            LayerMask platformMask = State.WasGroundedLastFrame ? PlatformMask : platformOnlyMask;
            // can't use nextPositionDelta because it's sometimes altered to stop the character
            nextPositionDelta = Quaternion.Euler(0f, 0f, -transform.rotation.eulerAngles.z) * nextPositionDelta;
            // Components are compared signed, so this branch is taken whenever x < y, not by
            // magnitude.
            if (GetCharacterRotatedNextPositionDelta().x < GetCharacterRotatedNextPositionDelta().y)
            {
                if (GetCharacterRotatedNextPositionDelta().y > 0)
                {
                    platformMask = GetCharacterRotatedNextPositionDelta().y > 0 && !State.WasGroundedLastFrame ? platformOnlyMask : PlatformMask;
                }
                else
                {
                    platformMask = platformOnlyMask;
                }
            }

            nextPositionDelta = transform.rotation * nextPositionDelta;
            List<RaycastHit2D> hits = CastRays(firstVerticalRayCast, lastVerticalRayCast, 1, nextPositionDelta.normalized,  nextPositionDelta.magnitude, Color.magenta, platformMask);
            float minDist = nextPositionDelta.magnitude;
            if (hits.Count > 0)
            {
                for (int i = 0; i < hits.Count; i++)
                {
                    if (hits[i].distance < minDist)
                    {
                        minDist = hits[i].distance;
                    }
                }

                // Scales the step down to 80% of the distance to the nearest hit. Example: delta
                // length 2, nearest hit at 1, new length 2 * 1/2 * 0.8 = 0.8.
                nextPositionDelta *= minDist / nextPositionDelta.magnitude * .8f;
            }
        }
        #endregion
        #region handle collisions

        private void HandleSideCollision(List<RaycastHit2D> hits, int direction, int normalizedDirection, float halfWidth, Vector2 lastRaycast)
        {
            float medianDistance = 0;
            TouchingWallAngle = 0;
            CalculateMedianAngleAndDistanceOfRaycasts(hits, ref TouchingWallAngle, ref medianDistance, true);
            if (direction == LEFT_RAYCAST)
            {
                State.IsCollidingLeft = true;
            }
            else
            {
                State.IsCollidingRight = true;
            }

            State.SlopeAngleOK = false;
            
            // if collider is compress for a certain distance, then player should die
            if (medianDistance < halfWidth * compressionCoefStart)
            {
                isCompressed = true;
            }
            collidingObjects.Add(hits[0].collider);
	        
            if (characterBehavior != null && characterBehavior.BehaviorState.WallClimb)
            {
                // Only a wall whose center lies on the tested side is taken as the climbed object.
                if (Vector2.Dot(transform.right * normalizedDirection, hits[0].collider.transform.position - transform.position) > 0)
                {
                    climbedObject = hits[0].collider;
                }
            }

            if (pushableCollidingObject == null)
            {
                float objetOrientation = characterBehavior != null ? transform.localScale.x : -transform.localScale.x;
                // Only moving, non-kinematic platform-layer bodies hit on the side the character
                // faces become pushable. Facing uses localScale.x, with the sign flipped for
                // characters without CharacterBehavior.
                if (hits[0].collider.attachedRigidbody != null && hits[0].collider.gameObject.layer == PLATFORM_LAYER && characterVelocity != Vector2.zero
                    && ((objetOrientation < 0 && direction == LEFT_RAYCAST) || (objetOrientation > 0 && direction == RIGHT_RAYCAST)))
                { 
                    SetPushableCollidingObject(hits[0].collider);
                }
            }
            // During a wall jump the wall correction only runs if the local step points into the
            // wall, so jumping away is not cancelled.
            if (!State.IsWallJumping || ((Quaternion.Euler(0f, 0f, -transform.rotation.eulerAngles.z) * nextPositionDelta).x * normalizedDirection >= 0))
            {
                UpdateXPosition(medianDistance, halfWidth, normalizedDirection, hits[0], lastRaycast);
            }
        }

        /// <summary>
        /// Handle player falling onto platforms and Character rotation when falling onto slopes
        /// </summary>
        /// <param name="hits">Hits.</param>
        /// <param name="halfLength">Half length.</param>
        private void HandleBelowCollision(List<RaycastHit2D> hits, float halfLength)
        {
            State.IsFalling = false;
            // Grip surfaces are found by "Pipe" in the hit object's name, and they allow ground
            // alignment at any angle.
            isGripSurface = hits[0].transform.name.IndexOf("Pipe") > -1;
            float medianAngle = 0;
            float medianDistance = 0;
            CalculateMedianAngleAndDistanceOfRaycasts(hits, ref medianAngle, ref medianDistance);
            GroundMedianAngle = medianAngle;
            // Up to 50 degrees the character aligns to the ground. At 90 or more it snaps upright.
            // Between the two it is only placed on the surface without rotating.
            if (Mathf.Abs(medianAngle) <= 50 || isGripSurface)
            {
                if (characterBehavior != null && !characterBehavior.IsJumping())
                {
                    float gravityAngle = Vector2.Angle(Vector2.down, Physics2D.gravity);
                    float newRot = Mathf.RoundToInt(medianAngle + gravityAngle);
                    // While standing still, small angle changes under
                    // maxAngleToAvoidCharacterShaking keep the previous rotation, so noisy hit
                    // normals do not make the character shake.
                    if (newRot != previousRotation && characterVelocity.x == 0 && Mathf.Abs(newRot - previousRotation) < maxAngleToAvoidCharacterShaking)
                    {
                        SetCharacterRotation(previousRotation, false);
                    }
                    else
                    {
                        SetCharacterRotation(newRot, false);
                        previousRotation = newRot;
                    }
                }
                
                UpdateYPosition(medianDistance, halfLength);
            }
            else if (Mathf.Abs(medianAngle) >= 90)
            {
                SetCharacterRotation(0, true);
            }
            else
            {
                // if a certain angle is detected we aim to reposition the character on the standing plane
                UpdateYPosition(medianDistance, halfLength);
            }

            SetSurfaceFriction(hits[0].collider, medianAngle);
            collidingObjects.Add(hits[0].collider);
        }

        private void HandleAboveCollision(List<RaycastHit2D> hits)
        {
            if (State.IsGrounded)
            {
                // Iif character is on top of a floor, prevents to go through when going down a slope and touching a thin platform
                if (GetCharacterRotatedNextPositionDelta().y < 0)
                {
                    nextPositionDelta.y = 0;
                }
            }
            
            State.IsCollidingAbove = true;
            timerToPreventPlatformSnapping = timeSinceCeilingTouchedToPreventPlatformSnapping;
            if (!State.IsCollidingBelow)
            {
                // Only a fresh ceiling contact, or still moving up, cancels the upward step and
                // moves the character down by _smallValue. That keeps it out of the ceiling on
                // later ticks.
                if (!State.WasTouchingTheCeilingLastFrame || characterVelocity.y > 0)
                {
                    nextPositionDelta = Quaternion.Euler(0f, 0f, -transform.rotation.eulerAngles.z) *
                                        nextPositionDelta;
                    nextPositionDelta.y = 0;
                    nextPositionDelta = transform.rotation * nextPositionDelta;
                    transform.position += -transform.up * _smallValue;
                    _stopVerticalMovement = true;
                    if (characterBehavior != null)
                    {
                        characterBehavior.StopVelocityIfJumping();
                    }
                }
            }
            collidingObjects.Add(hits[0].collider);
        }
        #endregion
        #region generic raycasting system
        private List<Collider2D> ignoredObjects = new List<Collider2D>();

        /// <summary>Function to find out how many raycasts need to be casted on each side to the side on a corgi controller. The pattern of rays can be applied to all directions.</summary>
        /// <returns>The list of hits detected</returns>
        /// <param name="firstRaycast">First raycast.</param>
        /// <param name="lastRaycast">Last raycast.</param>
        /// <param name="NumberOfRaycasts">Number of raycasts.</param>
        /// <param name="RayDirection">Ray direction.</param>
        /// <param name="RayDistance">Ray distance.</param>
        private List<RaycastHit2D> CastRays(Vector2 firstRaycast, Vector2 lastRaycast, int numberOfRaycasts, Vector2 rayDirection, float rayDistance, Color color, LayerMask masks, bool sortByDist = false)
        {
            // The no-collision layer is added to the cast so those colliders can be found and
            // ignored once by the physics engine. They never appear in the returned hits.
            LayerMask allLayers = masks | noCollisionWithCharactersMask;
            List<RaycastHit2D> res = new List<RaycastHit2D>();

            // Cast rays to detect objects that the player collides with
            for (int i = 0; i < numberOfRaycasts; ++i)
            {
                // Find origin of the ray with interpolation
                float t = (i + 1) / ((float)numberOfRaycasts + 1f);
                Vector2 rayOrigin = Vector2.Lerp(firstRaycast, lastRaycast, t);
                RaycastHit2D hit = MoreMountains.Tools.MMDebug.RayCast(rayOrigin, rayDirection, rayDistance, allLayers, color, drawRaycastsGizmos);

                // Detect nothing in this case
                if (!hit)
                    continue;

                if (((1 << hit.collider.gameObject.layer) & noCollisionWithCharactersMask) != 0)
                {
                    if (!ignoredObjects.Contains(hit.collider))
                    {
                        Physics2D.IgnoreCollision(hit.collider, boxCollider);
                        ignoredObjects.Add(hit.collider);
                    }
                }
                else
                {
                    res.Add(hit);
                }

            }

            if (sortByDist)
                // Sorts raycasts by distance to set different parameters wether the trigger is close or not
                res.Sort((RaycastHit2D x, RaycastHit2D y) => { return x.distance.CompareTo(y.distance); });

            return res;
        }

        private void SetSurfaceFriction(Collider2D collider, float medianAngle = -1f)
        {
            if (collider != null)
            {
                PhysicController controller = collider.GetComponentInParent<PhysicController>();
                if (controller != null)
                {
                    // movingFloorSpeed xet yused to help the character on platform when jumping quickly and falling back on it
                    if (controller.substance.materialPhysic != null)
                    {
                        surfaceFriction = controller.substance.materialPhysic.friction;
                    }
                    // A frozen platform controller gives no floor speed, but its friction still
                    // applies.
                    if (!controller.controller.isFrozen)
                    {
                        if (controller.ActiveMode == PhysicController.PhysicMode.SIMULATED)
                        {
                            movingFloorSpeed = controller.controller.Speed;
                        }
                        else
                        {
                            movingFloorSpeed = controller.myRigidbody.velocity;
                        }
                    }
                    else
                    {
                        movingFloorSpeed = Vector2.zero;
                    }
                }
                else
                {
                    movingFloorSpeed = Vector2.zero;
                    surfaceFriction = DefaultSurfaceFriction;
                }

                // Over 10 degrees friction is quadrupled. On a friction value that was set earlier
                // and not reset, this repeats every tick the character stands there.
                if (Mathf.Abs(medianAngle) > 10)
                {
                    surfaceFriction *= 4;
                }
            }
            else
            {
                movingFloorSpeed = Vector2.zero;
                surfaceFriction = 0;
            }
        }

        private void SetClimbedWallSpeed()
        {
            previousClimbedWallSpeed = ClimbedWallSpeed;
            PhysicController controller = climbedObject.GetComponentInParent<PhysicController>();
            if (controller != null)
            {
                // movingFloorSpeed xet yused to help the character on platform when jumping quickly and falling back on it
                if (controller.ActiveMode == PhysicController.PhysicMode.SIMULATED)
                {
                    ClimbedWallSpeed = controller.controller.Speed;
                }
                else
                {
                    ClimbedWallSpeed = Vector2.zero;
                }
            }
        }

        private void SetRaycastLengthOnSlopes(ref float length)
        {
            float zAngle = transform.rotation.eulerAngles.z;
            // Euler z is 0 to 360, so a slope is matched in two ranges: default 20 to 70, or 290
            // to 340.
            if ((zAngle < slopeMaxAngle && zAngle > slopeMinAngle) || (zAngle < slopeMaxAngle + 270 && zAngle > slopeMinAngle + 270))
            {
                length = length * raycastCoeffOnSlopes;
            }
        }
        /// <summary>
        /// Defines the number of raycast needed on the side of the collider depending on how big is the collider
        /// </summary>
        private int GetHorizontalRaycastsNumber()
        {
            // One ray per whole unit of scaled height, at least 4. The side cast subtracts 2, so
            // the minimum there is 2 rays.
            return System.Math.Max((int) (boxCollider.size.y * boxCollider.transform.localScale.y), 4);
        }

        /// <summary>
        /// Defines the number of raycast needed on the top of the collider depending on how big is the collider
        /// </summary>
        private int GetVerticalRaycastsNumber()
        {
            return System.Math.Max((int) (boxCollider.size.x * boxCollider.transform.localScale.x), 2);
        }

        /// <summary>Calculate the angle of a collider based on a list of raycasts of a corgiController</summary>
        /// <param name="hits">Hits.</param>
        /// <param name="medianAngle">Median angle.</param>
        /// <param name="medianDistance">Median distance.</param>
        private void CalculateMedianAngleAndDistanceOfRaycasts(List<RaycastHit2D> hits, ref float medianAngle, ref float medianDistance, bool transformAngle = false)
        {
            // for each raycast
            float totalHits = hits.Count;
            float currentAngle;
            var referential = transformAngle ?  (Vector2)transform.up : -Physics2D.gravity.normalized;
            for (int i = 0; i < totalHits; i++)
            {
                // we determine the angle of a vector perpendicular to the normal of the touched platform
                float signedOrientation = Mathf.Sign(referential.x * hits[i].normal.y - referential.y * hits[i].normal.x);

                // Angle is unsigned from Vector2.Angle; the sign comes from the 2D cross product
                // above, so a surface tilted one way gives a positive angle and the other way a
                // negative one.
                currentAngle = Vector2.Angle(referential, hits[i].normal) * signedOrientation; // inverted sign from original line because contact normal is the opposite of the normal
                // Mixed-sign hits would cancel out in the average. The second hit flips the first
                // one's sign, and any later hit flips itself, so all summed angles share one sign.
                // Example: -10 then 12 sums as 10 + 12 = 22.
                if (i > 0 && !HasSameSign(currentAngle, medianAngle))
                {
                    if (i == 1) {
                        medianAngle = -medianAngle;
                    }
                    else
                    {
                        currentAngle = -currentAngle;
                    }
                }
                // we add it to calculate the mean of the angle of the surface touched by our raycasts
                medianAngle += currentAngle;
                medianDistance += hits[i].distance;
            }
            // Divides by hits.Count, so callers must pass a non-empty list. Both callers only call
            // this when hits.Count > 0.
            medianAngle /= totalHits;
            medianDistance /= totalHits;
        }
        #endregion

        public void SetCharacterRotation(float rotationAngle, bool instant = false)
        {
            // Angle 0 means upright relative to gravity, so it is swapped for the angle between
            // gravity and down.
            if (rotationAngle == 0) rotationAngle = Vector2.Angle(Physics2D.gravity, Vector2.down);
            Quaternion targetRotation = Quaternion.Euler(new Vector3(transform.rotation.x, transform.rotation.y, rotationAngle));
            transform.rotation = instant ? targetRotation :
                Quaternion.Slerp(transform.rotation, targetRotation, 1f - Mathf.Exp(-20f * Time.deltaTime));
        }
         /// <summary>Corrects player position on the x axis (mostly to reduce wall climbing) based on a distance</summary>
        /// <param name="medianDistance"></param>
        /// <param name="characterHalfWidth"></param>
        private void UpdateXPosition(float medianDistance, float characterHalfWidth, float direction, RaycastHit2D hit, Vector2 horizontalRayCastFromBottom)
        {
            float correctedDistance = medianDistance - characterHalfWidth;
            // if the distance will make me go on next frame, where the player is[anti-clipping]
            if (correctedDistance < -0.001f)
            {
                nextPositionDelta = Quaternion.Euler(0f, 0f, -transform.rotation.eulerAngles.z) * nextPositionDelta;
                nextPositionDelta.x = 0;
                nextPositionDelta = transform.rotation * nextPositionDelta;
                // A negative correctedDistance means overlap. Moving along right * direction by it
                // pushes the character back out of the wall.
                transform.position += transform.right * correctedDistance * direction;
                if (!State.IsPushing)
                {
                    _stopHorizontalMovement = true;
                }
            }
            // Reset all continuous forces as if the player is colliding on the opposite direction it stops moving
            nbContinuousForcesActive = 0;
            continuousMovementForce = false;

            /*
             * if player is airborne and our motion vector is pointed to a wall we just cancel x position
             */
            bool isWallRunning = !State.IsGrounded && !State.IsWallJumping
                                                   && !(Mathf.Abs(characterVelocity.x) == 0);

            if (isWallRunning)
            {
                _stopHorizontalMovement = true;
            }
        }
        /// <summary>
        /// Corrects player position on the y axis (mostly to reduce wall climbing) based on a distance
        /// </summary>
        /// <param name="medianDistance">The distance separating the character from the collider </param>
        /// <param name="characterHalfHeight"> Character's half collider size</param>
        private void UpdateYPosition(float medianDistance, float characterHalfHeight)
        {
            float correctedDistance = medianDistance - characterHalfHeight;
            if (_externalForce.y > 0f)
            {
                if (enemyBehavior)
                {
                    enemyBehavior.Animator.SetBool(enemyBehavior.GetDefaultTriggerNameOf(EnemyBehavior.State.Grounded),
                        State.IsCollidingBelow);
                }
            }
            else if (correctedDistance < -0.001f)
            {
                // if the distance will make me go on next frame, on top of a platform, we just stick the character to it
                nextPositionDelta = Quaternion.Euler(0f, 0f, -transform.rotation.eulerAngles.z) * nextPositionDelta;
                nextPositionDelta.y = 0;
                nextPositionDelta = transform.rotation * nextPositionDelta;
                // correctedDistance is negative here, so subtracting it moves the character up out
                // of the floor.
                transform.position -= transform.up * correctedDistance;
                _stopVerticalMovement = true;
            }
            else if (correctedDistance > 0.01f && correctedDistance < 0.5f && Mathf.Abs(GroundMedianAngle) < 5 && characterVelocity.y <= 0f)
            {
                nextPositionDelta = Quaternion.Euler(0f, 0f, -transform.rotation.eulerAngles.z) * nextPositionDelta;
                nextPositionDelta.y = 0;
                nextPositionDelta = transform.rotation * nextPositionDelta;
                transform.position -= transform.up * 0.05f;
                _stopVerticalMovement = true;
            }

            
        }

	    /// <summary>Returns the side  where a corgi controller is touching </summary>
	    /// <returns>The side.</returns>
	    /// <param name="heightRayCoef">Height ray coef.</param>
	    public int TestSide(float heightRayCoef = .5f, bool setClimbedObject = false)
	    {
	        int result = 0;
	        // Reaches half the collider width plus 0.2 and two ray offsets beyond the center.
	        // Example: width 1 gives 0.6 + 0.1 = 0.7.
	        float raycastDistance = (characterColliderRect.width + 0.4f) / 2f + rayOffset * 2f;

	        RaycastHit2D hit;
	        Vector2 raycastOrigin = characterColliderRect.center;
	        raycastOrigin.y += -characterColliderRect.height / 2 + characterColliderRect.height * heightRayCoef;
            if (transform.localScale.x > 0f)
            {
                hit = MoreMountains.Tools.MMDebug.RayCast(raycastOrigin, transform.right, raycastDistance, PlatformMask & ~OneWayPlatformMask & ~MovingOneWayPlatformMask, Color.red, drawRaycastsGizmos);
                if (hit)
                {
                    result = 1;
                }
            }
	        else
	        {
                hit = MoreMountains.Tools.MMDebug.RayCast(raycastOrigin, -transform.right, raycastDistance, PlatformMask & ~OneWayPlatformMask & ~MovingOneWayPlatformMask, Color.red, drawRaycastsGizmos);
                if (hit)
	            {
	                result = -1;
	            }
	        }
            // Only a hit whose collider center lies on the facing side becomes the climbed object.
            if (setClimbedObject && hit && Vector2.Dot(transform.right * result, hit.collider.transform.position - transform.position) > 0)
            {
                climbedObject = hit.collider;
            }
	        return result;
	    }

        #region Collider settings
        public virtual void SetRaysParameters()
        {
            characterColliderRect = new Rect(boxCollider.bounds.min.x, boxCollider.bounds.min.y, boxCollider.bounds.size.x, boxCollider.bounds.size.y);
        }

        /// <summary>
        /// Setup points of the the boxcollider passed in parameter in an array of vector3
        /// </summary>
        private void InitColliderCorners()
        {
            boxCorners = new List<Vector3>();
            boxCornersRotated = new List<Vector3>();
            Vector2 colliderSize = new Vector2(boxCollider.size.x * boxCollider.transform.localScale.x * .5f, boxCollider.size.y * boxCollider.transform.localScale.y * .5f);

            Vector3 bottomLeft = new Vector2(-colliderSize.x, -colliderSize.y);
            Vector3 topLeft = new Vector2(-colliderSize.x, colliderSize.y);
            Vector3 bottomRight = new Vector2(colliderSize.x, -colliderSize.y);
            Vector3 topRight = new Vector2(colliderSize.x, colliderSize.y);

            boxCorners.Add(bottomLeft);
            boxCorners.Add(topLeft);
            boxCorners.Add(bottomRight);
            boxCorners.Add(topRight);

            for (int i = 0; i < 4; i++)
            {
                boxCornersRotated.Add(boxCorners[i]);
            }
        }

        /// <summary> Get "virtual" BoxCornersCoordinatesRotated to improve precision for the character raycasts according to its transform rotation</summary>
        private void GetRotatedBoxCorners()
        {
            Vector3 boxColliderPosition = transform.TransformPoint(boxCollider.offset.x, boxCollider.offset.y, 0);
            for (int i = 0; i < boxCorners.Count; i++)
            {
                boxCornersRotated[i] = RotatePointAroundPivot(boxCorners[i], Vector3.zero, transform.eulerAngles);
                boxCornersRotated[i] = boxColliderPosition + boxCornersRotated[i];
            }
        }

        /// <summary> Get a point in world space after rotating a point in local space using rotation value parameter</summary>
        /// <returns>The around pivot.</returns>
        /// <param name="point">Point.</param>
        /// <param name="pivot">Pivot.</param>
        /// <param name="angles">Angles.</param>
        private Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles)
        {
            // for rotating a point
            Vector3 dir = point - pivot;
            dir = Quaternion.Euler(angles) * dir;
            point = dir + pivot;
            return point;
        }
        #endregion

        private static bool HasSameSign(float num1, float num2)
		{
			if (num1 == 0 || num2 == 0) return true;
			else return Mathf.Sign(num1) == Mathf.Sign(num2);
		}

        #region Collision settings

        /// <summary>
        /// Disables collisions with everything for the specified duration.
        /// </summary>
        /// <param name="duration">Duration.</param>
        public virtual IEnumerator DisableCollisions(float duration)
        {
            DisableAllCollisions();
            yield return new WaitForSeconds(duration);
            ResetCollisionMasks();
        }

        /// <summary>
        /// Disables collisions with one way platforms for the specified duration.
        /// </summary>
        /// <param name="duration">Duration.</param>
        public virtual IEnumerator DisableCollisionsWithOneWayPlatforms(float duration)
        {
            DisableCollisionsWithOneWayPlatforms();
            yield return new WaitForSeconds(duration);
            ResetCollisionMasks();
        }
        /// <summary>
        /// Disables only below collision for a short duration.
        /// </summary>
        /// <param name="duration">Duration.</param>
        public virtual IEnumerator DisableBelowCollision(float duration)
        {
            collisionBelowDisabled = true;
            yield return new WaitForSeconds(duration);
            collisionBelowDisabled = false;
        }
        /// <summary>
        /// Disables collisions with moving platforms for the specified duration.
        /// </summary>
        /// <param name="duration">Duration.</param>
        public virtual IEnumerator DisableCollisionsWithMovingPlatforms(float duration)
        {
            DisableCollisionsWithMovingPlatforms();
            yield return new WaitForSeconds(duration);
            ResetCollisionMasks();
        }

        public virtual void ResetCollisionMasks()
        {
            PlatformMask = _platformMaskSave;
            PlatformMask |= OneWayPlatformMask;
            PlatformMask |= MovingPlatformMask;
            PlatformMask |= MovingOneWayPlatformMask;
        }

        public virtual void DisableAllCollisions()
        {
            PlatformMask = 0;
        }

        public virtual void DisableCollisionsWithOneWayPlatforms()
        {
            // Layer bits are cleared, so layers that are already off stay off.
            PlatformMask = PlatformMask & ~OneWayPlatformMask;
            PlatformMask = PlatformMask & ~MovingOneWayPlatformMask;
        }

        public virtual void DisableCollisionsWithMovingPlatforms()
        {
            PlatformMask = PlatformMask & ~MovingPlatformMask;
            PlatformMask = PlatformMask & ~MovingOneWayPlatformMask;
        }
        #endregion

        #region Utilities functions
        public virtual void ResetParameters()
        {
            _overrideParameters = DefaultParameters;
        }

        public virtual void SlowFall(float factor)
        {
            _fallSlowFactor = factor;
        }

        public virtual void ActivateGravity(bool state)
        {
            _gravityActive = state;
        }

        /// <summary>
        /// Adds platform layers to collision masks.
        /// </summary>
        private void AddPlatformColliders()
        {
            // Keeps the inspector mask before the platform layers are added. SetCollider only
            // calls this while the saved value is still 0.
            _platformMaskSave = PlatformMask;
            PlatformMask |= OneWayPlatformMask;
            PlatformMask |= MovingPlatformMask;
            PlatformMask |= MovingOneWayPlatformMask;
            
            // Solid platforms only: one-way and moving one-way layers removed.
            platformOnlyMask = PlatformMask & ~OneWayPlatformMask & ~MovingOneWayPlatformMask;
        }

        /// <summary>
        /// Resizes the collider to the specified size.
        /// </summary>
        /// <param name="newSize">New size.</param>
        public virtual void ResizeCollider(Vector2 newSize)
	    {
	        // Half the height lost, so the bottom edge stays in place. Example: height 2 shrunk to
	        // 1 moves the offset down by 0.5.
	        float colliderResizeRatio = (_originalColliderSize.y - newSize.y) / 2;
			boxCollider.size = newSize;
			boxCollider.offset = (_originalColliderOffset.y - colliderResizeRatio) * Vector3.up;
	    }
        /// <summary>
        /// Sets back the character's scale to normal.
        /// </summary>
        public void ResetAppearence()
        {
            StopAllCoroutines();
            if (GetComponent<Renderer>() != null)
            {
                GetComponent<Renderer>().material.color = Color.white;
            }
            else if (GetComponentInChildren<Renderer>() != null)
            {
                GetComponentInChildren<Renderer>().material.color = Color.white;
            }
        }

        /// <summary>
        /// Resets the size of the collider to its original size.
        /// </summary>
        public virtual void ResetColliderSize()
        {
            boxCollider.size = _originalColliderSize;
            boxCollider.offset = _originalColliderOffset;
            SetRaysParameters();
        }

        /// <summary>
        /// Checks if the character can get back to its original size. Can be useful to check if a character should crouch or can stand up.
        /// <returns><c>true</c>, if back to original size was caned, <c>false</c> otherwise.</returns>
        /// </summary>
        public virtual bool CanGoBackToOriginalSize()
        {
            if (boxCollider.size == _originalColliderSize)
            {
                // if our collider is already at its original size we return true, we can get back to original size
                return true;
            }
            // we check that the head of the character is not below any platform when going back to original size
            float headCheckDistance = _originalColliderSize.y * transform.localScale.y;
            RaycastHit2D hit = MoreMountains.Tools.MMDebug.RayCast((Vector2)boxCollider.bounds.min + (Vector2)Vector3.up * _smallValue, Vector2.up, headCheckDistance, PlatformMask, Color.cyan, true);
            return !hit;
        }
#endregion

        #region COLLISION HANDLING
        protected virtual void OnCorgiColliderHit()
        {
            ToggleCollisionWithCollidingObjects();
            if (pushableCollidingObject != null)
                 PushTouchingObject();
        }

        /// <summary> Switches off Corgi Controller colliders to avoid unwanted contacts with colliding objects </summary>
	    private void ToggleCollisionWithCollidingObjects()
        {
            foreach (Collider2D collider in collidingObjects)
            {
                Rigidbody2D cRigidbody = collider.attachedRigidbody;
                // if the colliding object is a rigidmbody
                if (cRigidbody == null || cRigidbody.isKinematic)
                    continue;
                // if the colliding object is a physic controller
                PhysicController physicC =
                    collider.gameObject.GetComponentInParent<PhysicController>();

                // Collision is only ignored with a resting, non-levitating physics object. Moving
                // bodies keep colliding.
                bool ignoreColliderState = cRigidbody.velocity == Vector2.zero && physicC != null && !physicC.IsLevitating;
                Physics2D.IgnoreCollision(boxCollider, collider, ignoreColliderState);
            }
        }
        #endregion

        private void SetPushableCollidingObject(Collider2D collidingObject)
        {
            // In the air a pushable object is dropped. The previous pushable object's controller
            // is then used to turn its friction back on.
            if (!State.IsGrounded)
            {
                collidingObject = null;
            }
            bool isCollidingObject = collidingObject != null;
            PhysicController cPhysicController;
            // either the collider or previous pushable object cannot be null
            // one will impose its PhysicController for the operation
            if (isCollidingObject)
            {
                cPhysicController = collidingObject.gameObject.GetComponentInParent<PhysicController>();
            }
            else if (pushableCollidingObject != null)
            {
                cPhysicController = pushableCollidingObject.gameObject.GetComponentInParent<PhysicController>();
            }
            else
            {
                return;
            }

            if (cPhysicController != null)
            {
                // Simulated objects are never registered as pushed.
                if (cPhysicController.ActiveMode == PhysicController.PhysicMode.SIMULATED)
                {
                    return;
                }
                cPhysicController.ToggleFriction(isCollidingObject);
            }
            else
            {
                isCollidingObject = false;
                collidingObject = null;
            }
            float chracterOrientation = characterBehavior != null ? transform.localScale.x : -transform.localScale.x;
            pushingOrientation = isCollidingObject ? chracterOrientation : 0;
            pushableCollidingObject = collidingObject;
            State.IsPushing = isCollidingObject;
        }

        private void PushTouchingObject()
        {
            Rigidbody2D pushableRB = pushableCollidingObject.attachedRigidbody;
            if (pushableRB == null || pushableRB.isKinematic)
            {
                return;
            }
            // Push direction is flipped whenever gravity is not straight down.
            int sign = Vector2.Angle(gravity, Vector2.down) == 0 ? 1 : -1;
            pushableRB.velocity = new Vector2(sign * characterVelocity.x, pushableRB.velocity.y);
        }

        private void StopPushingCollidingObjectIfNecessary()
        {
            // -1 means no stop time is recorded. After pushing, the character must stay still for
            // DelayBeforeGoingToIdleAfterPushing seconds before it stops pushing.
            if (timeWhenStoppedMovingAfterPushing != -1)
            {
                if (characterVelocity != Vector2.zero)
                {
                    timeWhenStoppedMovingAfterPushing = -1f;
                }
                else if (Time.time - timeWhenStoppedMovingAfterPushing > DelayBeforeGoingToIdleAfterPushing)
                {
                    SetPushableCollidingObject(null);
                    timeWhenStoppedMovingAfterPushing = -1f;
                    return;
                }
            }
            else
            {
                if (characterVelocity == Vector2.zero)
                {
                    timeWhenStoppedMovingAfterPushing = Time.time;
                }
            }
            float characterOrientation = characterBehavior != null ? transform.localScale.x : -transform.localScale.x;
            if (!PhysicController.IsTouching(boxCollider, pushableCollidingObject, WALL_REPOSITION_MARGIN) || characterOrientation != pushingOrientation)
            {
                SetPushableCollidingObject(null);
                timeWhenStoppedMovingAfterPushing = -1f;
            }
        }

        private float GetCharacterRotationInDegrees(bool onlyPositiveValue = false)
        {
            float zAngle = transform.rotation.eulerAngles.z;
            // Maps 0 to 360 onto -180 to 180 so magnitude checks work for both tilts. Example: 350
            // becomes -10.
            if (!onlyPositiveValue && zAngle > 180)
            {
                zAngle -= 360;
            }
            return zAngle;
        }

        #region "caching"
        private Vector2 lastRegisteredNextPositionDelta = Vector2.negativeInfinity;
        /// <summary>
        /// Get character velocity between previous frame, running time and character rotation.
        /// Method is partially cached for better performance.
        /// Implicit conversation to Vector3 is the same as Vector3.up, Vector3.down, Vector3.left or Vector3.right depending on case.
        /// </summary>
        private Vector2 GetCharacterRotatedNextPositionDelta()
        {
            // The cache is keyed on nextPositionDelta only, so a rotation change with an unchanged
            // delta returns the previous rotated value. Vector2.negativeInfinity is the starting
            // key, so the first call always computes.
            if (lastRegisteredNextPositionDelta == Vector2.negativeInfinity || lastRegisteredNextPositionDelta != nextPositionDelta )
            {
                lastRegisteredNextPositionDelta = nextPositionDelta;
                rotatedNextPositionDelta = Quaternion.Euler(0f, 0f, -transform.rotation.eulerAngles.z) *  nextPositionDelta;
            }
            return rotatedNextPositionDelta;
        }
        #endregion
    }
}
