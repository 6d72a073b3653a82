/*
 * Runs a platformer character as a set of state objects kept in a dictionary keyed by integer
 * identifier. Input handlers, Unity callbacks and trigger events ask SetCurrentState for
 * transitions, and the active state receives per-frame updates, movement values and jump events.
 * Around that machine the class handles damage with timed hurt and invincibility coroutines,
 * screen shake and a hurt panel, and respawn with an appearance reset. It also runs a hook mode
 * that pulls the character to an anchor with gravity, collisions and several controls switched
 * off, and it keeps looping sound sources for pushing, climbing and sliding. Start must run
 * InitStates before Update or FixedUpdate touch the current state.
 */
using Assets.Scripts.CharacterControllerV1.character.state;
using CharacterControl.Renvevo;
using MoreMountains.Tools;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Anima2D;

namespace MoreMountains.CorgiEngine
{
    /// <summary>
    /// Registers itself as a CanTakeDamage target, so TakeDamage and GiveHealth here are what other
    /// code calls to change CurrentHealth.
    /// </summary>
    public class CharacterBehavior : MonoBehaviour, CanTakeDamage
    {
        /// <summary>
        /// Exposes the jump state identifier as a nested constant, so callers can refer to it
        /// without using CharacterStates directly.
        /// </summary>
        public static class CHAR_STATE { public const int JUMP = CharacterStates.Jumping; }
        public float HurtDuration = .3f;
        public float InvicibleDuration = .5f;
        [HideInInspector]
        public bool IsFlipping
        {
            get => isFlipping;
            // The setter writes the "IsFlipping" animator bool only when the value actually
            // changes, so assigning the same value again each frame costs nothing.
            set => UpdateAnimPropertyIfNeeded("IsFlipping", ref isFlipping, value);
        }

        public bool IsHurt { get; private set; }
        public bool IsInvicible { get; private set; }
        public int CurrentHealth { get; set; }
        /// <summary>
        /// Explicit interface implementation, so the protected InitialHealth field is readable only
        /// through a CanTakeDamage reference.
        /// </summary>
        int CanTakeDamage.InitialHealth
        {
            get => InitialHealth;
        }

        /// <summary>
        /// A physics volume the character has entered can override the parameters; until one does,
        /// or after ResetParameters, every read falls back to DefaultBehaviorParameters.
        /// </summary>
        public CharacterBehaviorParameters BehaviorParameters { get { return _overrideBehaviorParameters ?? DefaultBehaviorParameters; } }
        public CharacterBehaviorState BehaviorState { get; protected set; }

        public float OneWayPlatformsJumpCollisionOffDuration { get; protected set; }
        public float MovingPlatformsJumpCollisionOffDuration { get; protected set; }

        public CorgiController Controller
        {
            get { return controller; }
        }

        public bool JumpAuthorized
        {
            get
            {
                // Both "anywhere" modes allow a jump at any time, CanJumpOnGround requires the
                // controller to report ground contact, and any other restriction value refuses the
                // jump.
                if ((BehaviorParameters.JumpRestrictions == CharacterBehaviorParameters.JumpBehavior.CanJumpAnywhere) ||
                    (BehaviorParameters.JumpRestrictions == CharacterBehaviorParameters.JumpBehavior.CanJumpAnywhereAnyNumberOfTimes))
                {
                    return true;
                }

                if (BehaviorParameters.JumpRestrictions == CharacterBehaviorParameters.JumpBehavior.CanJumpOnGround)
                {
                    return controller.State.IsGrounded;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Used in ClimbByMaintainingDirection as the lowest vertical axis value that still counts
        /// as holding toward the wall; with -0.2, a stick tilted slightly down still qualifies.
        /// </summary>
        public float ControlSenseOnClimb = -0.2f;
        private void InitStates()
        {
            // Each state first gets this behaviour as its context and is then registered, so
            // onInit inside AddState already has the context available.
            idle.SetContext(this);
            AddState(idle);

            jump.SetContext(this);
            AddState(jump);

            move.SetContext(this);
            AddState(move);

            death.SetContext(this);
            AddState(death);

            frozen.SetContext(this);
            AddState(frozen);

            wallGrip.SetContext(this);
            AddState(wallGrip);

            fall.SetContext(this);
            AddState(fall);

            bumped.SetContext(this);
            AddState(bumped);

            wallclimb.SetContext(this);
            AddState(wallclimb);

            pushing.SetContext(this);
            AddState(pushing);

            ladder.SetContext(this);
            AddState(ladder);

            // At start-up isHook is false, so this call returns at once; it only matters if a hook
            // was somehow set before the states were built.
            StopHook(true);
            hasIinitialized = true;
            // Replaces the pivot set in Awake with a separate object placed one frame of speed
            // ahead of the character; OnDestroy removes it along with the character.
            pivotPoint = new GameObject().transform;
            pivotPoint.transform.position = transform.position + new Vector3(controller.Speed.x, controller.Speed.y, 0);
            pivotPoint.gameObject.AddComponent((typeof(CameraPivotPoint)));
            pivotPoint.gameObject.GetComponent<CameraPivotPoint>().controller = this.controller;
            pivotPoint.gameObject.GetComponent<CameraPivotPoint>().cb = this;

            // The animator is looked up here, after the states are registered, and is handed to
            // both state holders so their flags can drive animation parameters.
            animator = GetComponentInChildren<Animator>();
            BehaviorState.SetAnimator(animator);
            controller.State.SetAnimator(animator);
            
            // For this user type, a never-ending coroutine starts that speeds up and shrinks the
            // character and spawns rockets and explosions around it.
            if (Renvevo.Main.UserData.userType == UserType.DEGEN) StartCoroutine(DeathWish());
        }

        /// <summary>
        /// A state whose identifier is already registered is logged and dropped, so the first
        /// registration wins and onInit runs only for states that were actually stored.
        /// </summary>
        void AddState(CharacterControl.Renvevo.ICharacterControllerState state)
        {
            if (_states.ContainsKey(state.Identifier))
            {
                Debug.LogError("[State]" + state.Identifier +
                               " already exists.");
                return;
            }
            _states.Add(state.Identifier, state);
            state.onInit();
        }

        public float lastPressedJump = -1;

        /// <summary>
        /// Pushing blocks both transitions. With |horizontalMove| above 0.1, Idle moves to Move; at
        /// or below it, any state is asked to go back to Idle. For example, 0.05 requests Idle, and
        /// 0.3 requests Move only while the character is idle.
        /// </summary>
        private void CheckMove()
        {
            if (!controller.State.IsPushing)
            {
                bool hasMove = Mathf.Abs(horizontalMove) > .1f;
                if (hasMove && _currentState.Identifier == (int)CharacterState.Idle)
                    SetCurrentState((int)CharacterState.Move);
                else if (!hasMove)
                    SetCurrentState((int)CharacterState.Idle);
            }

        }

        public int GetCurrentState()
        {
            if (_currentState == null)
                return -1;

            return _currentState._identifier;
        }

        /// <summary>
        /// A transition happens when no state is active yet, when it is forced, or when the
        /// target's CanEnter agrees, the target differs from the current state and the current
        /// state allows it. An identifier missing from the dictionary throws KeyNotFoundException
        /// as soon as it is looked up.
        /// </summary>
        public void SetCurrentState(int state_id, bool force = false)
        {
            if (_currentState == null || force ||
                _states[state_id].CanEnter() && _currentState.Identifier != state_id &&
                _currentState.canGoTo(state_id))
            {
                // With a state already active, this method does not assign _currentState itself;
                // it passes the target to onExit. SwitchState is the method here that makes the
                // assignment.
                if (_currentState != null)
                {
                    _currentState.onExit(_states[state_id]);
                }
                else
                {
                    // Only the very first transition, with no previous state, enters directly, and
                    // it calls onEnter without a previous state.
                    _currentState = _states[state_id];
                    _currentState.onEnter();
                }
            }
        }

        /// <summary>
        /// Restores colours and scale, returns to Idle, clears movement input and speed, and lets
        /// the game manager allow movement again, undoing what Kill switched off.
        /// </summary>
        public void OnRespawn()
        {
            ResetAppearence();
            SetCurrentState((int)CharacterState.Idle);
            StopInputs();
            controller.ResetSpeed();
            Renvevo.Singleton<GameManager>.Instance.CanMove = true;
        }

        /// <summary>
        /// Assigns the new state before calling its onEnter, so code inside onEnter that reads the
        /// current state already sees the new one, while the old one is passed in as an argument.
        /// </summary>
        public void SwitchState(CharacterControl.Renvevo.ICharacterControllerState toState)
        {
            CharacterControl.Renvevo.ICharacterControllerState before = _currentState;

            _currentState = toState;
            toState.onEnter(before);
        }

        public CharacterControl.Renvevo.ICharacterControllerState GetActualState()
        {
            return _currentState;
        }

        private CharacterControl.Renvevo.ICharacterControllerState _currentState;

        /// <summary>
        /// Non-zero only after DeathWish has saved the walk speed; ResetAppearence uses zero to
        /// mean there is nothing to restore.
        /// </summary>
        float originalWalkSpeed;
        private Dictionary<int, CharacterControl.Renvevo.ICharacterControllerState> _states =
            new Dictionary<int, CharacterControl.Renvevo.ICharacterControllerState>();

        private void EveryFrame()
        {
            if (BehaviorParameters.UseDefaultMecanim)
            {
                UpdateAnimator();
            }

            // Counts up after a flip and stops once it reaches maxFlippingTime; it is a plain
            // field, so any code that resets it to zero restarts the count.
            if (currentFlippingTime < maxFlippingTime)
            {
                currentFlippingTime += Time.deltaTime;
            }

            // While invincible, the gfx material is drawn at half alpha; once invincibility ends,
            // the colour is set back to opaque white, but only if it differs, which avoids a write
            // every frame.
            if (IsInvicible)
            {
                Color invicibleColor = _gfx.GetComponent<Renderer>().material.color;
                invicibleColor.a = 0.5f;
                _gfx.GetComponent<Renderer>().material.color = invicibleColor;
            }
            else if (_gfx.GetComponent<Renderer>().material.color != Color.white)
            {
                _gfx.GetComponent<Renderer>().material.color = Color.white;
            }

            // Runs after the animator and colour updates, and it requires a current state, so
            // Start must have entered Idle before the first Update.
            _currentState.onUpdate();
        }

        /// <summary>
        /// Updates the animator.
        /// </summary>
        private void UpdateAnimator()
        {
            if ((animator != null) && (animator.isActiveAndEnabled))
            {
                // The absolute value is sent, so the "Speed" parameter is the same for left and
                // right movement; for example, -0.7 becomes 0.7.
                animator.SetFloat("Speed", Mathf.Abs(normalizedHorizontalSpeed));
            }
        }

        /// <summary>
        /// Set by OnTriggerEnter2D from a physics volume; while it is non-null, BehaviorParameters
        /// returns it instead of the defaults.
        /// </summary>
        protected CharacterBehaviorParameters _overrideBehaviorParameters;
        public CharacterBehaviorParameters DefaultBehaviorParameters;
        public CharacterBehaviorPermissions Permissions;
        public float normalizedHorizontalSpeed;
        public float savedNormalizedHorizontalSpeed;

        [SerializeField] public CameraController sceneCamera;
        public CorgiController controller;
        [SerializeField] public Animator animator;
        [SerializeField] protected GameObject _gfx;
        public CharacterShoot shoot;
        public MeleeWeapon meleeWeapon;
        protected Color _initialColor;
        protected Vector3 _initialScale;
        protected int InitialHealth;
        protected float _jumpButtonPressTime;
        protected bool _jumpButtonPressed;
        protected bool _jumpButtonReleased;
        public bool hasIinitialized = false;

        /// <summary>
        /// The second part of the test is already covered by the first, so pushing alone decides;
        /// the identifier 19 is passed as a raw number.
        /// </summary>
        public void CheckIfPushing()
        {
            if (controller.State.IsPushing ||
                (controller.State.IsPushing && controller.State.IsGrounded))
            {
                SetCurrentState(19);
            }
        }


        /// <summary>
        /// The press time and the two jump events go out before any permission check, so the
        /// current state hears every press, even one that does not start a jump here.
        /// </summary>
        public virtual void JumpStart()
        {
            lastPressedJump = Time.time;
            _currentState.TriggerEvent(CharacterEvent.JUMP);
            // The press itself: a wall grip lands on the wall, a fall may still jump.
            _currentState.TriggerEvent(CharacterEvent.KEY_JUMP);
            // A jump is refused when jumping is disabled, when the restriction mode forbids it,
            // when something is above the character (unless hooked), or when the character is
            // already jumping or falling.
            if (!Permissions.JumpEnabled ||
                !JumpAuthorized ||
                (controller.State.IsCollidingAbove && !isHook) ||
                _currentState.Identifier == (int)CharacterState.Jump ||
                _currentState.Identifier == (int)CharacterState.Fall)
            {
                return;
            }

            // A hooked character always leaves the hook through JumpFromHook, skipping the
            // jump-count test below.
            if (isHook)
            {
                JumpFromHook();
                return;
            }

            // Ground contact, a remaining jump or the unlimited-jump mode each make the jump
            // possible. For example, in the air with NumberOfJumpsLeft at 0 in a limited mode,
            // CanJump becomes false and nothing happens.
            BehaviorState.CanJump =
                controller.State.IsGrounded
                || BehaviorState.NumberOfJumpsLeft > 0
                || BehaviorParameters.JumpRestrictions ==
                CharacterBehaviorParameters.JumpBehavior.CanJumpAnywhereAnyNumberOfTimes;

            if (!BehaviorState.CanJump)
                return;

            SetCurrentState((int)CharacterState.Jump);
            _jumpButtonPressTime = Time.time;
            _jumpButtonPressed = true;
            _jumpButtonReleased = false;
        }

        /// <summary>
        /// Collisions come back at once unless the hook's parent object has "Platform" and not
        /// "Bonus" in its name; in that case they return after 0.5 s so the character can rise
        /// clear of it.
        /// </summary>
        private void JumpFromHook()
        {
            bool alsoEnableCollision = true;
            if (hookTransform != null && hookTransform.parent.gameObject != null &&
                hookTransform.parent.gameObject.name.Contains("Platform") &&
                !hookTransform.parent.gameObject.name.Contains("Bonus"))
            {
                alsoEnableCollision = false;
            }
            StopHook(alsoEnableCollision);

            Controller.CheckIfJumpingAfterWallrun();
            // An upward speed of sqrt(5g) reaches a height of v²/2g = 2.5 units whatever the
            // gravity strength; for example, with g = 20 the speed is 10.
            Controller.SetVerticalForce(Mathf.Sqrt(5f * Controller.gravity.magnitude), Space.Self);

            BehaviorState.Jumping = true;
            BehaviorState.JustStartedJumping = true;

            BehaviorState.NumberOfJumpsLeft -= 1;

            BehaviorState.Gripping = false;
            BehaviorState.CanMoveFreely = true;

            Controller.ActivateGravity(true);
            SetCurrentState((int)CharacterState.Jump);
            // Started on the controller rather than on this behaviour, so it is not cancelled by a
            // StopAllCoroutines call here.
            controller.StartCoroutine(controller.DisableCollisions(.5f));
        }

        /// <summary>
        /// Resets lastPressedJump to -1, the same value it starts with, so a released button looks
        /// like one that was never pressed.
        /// </summary>
        public virtual void StopJump()
        {
            lastPressedJump = -1f;
            _currentState.TriggerEvent(CharacterEvent.JUMP_END);
            _jumpButtonPressed = false;
            _jumpButtonReleased = true;
        }

        public void StopJumpBoost()
        {
            jump.JumpBoosted = false;
        }

        public bool IsJumping()
        {
            return jump.IsJumping;
        }

        public void StopVelocityIfJumping()
        {
            if (jump.IsJumping)
            {
                jump.IsJumping = false;
            }
        }

        public virtual void WallClinging()
        {
            if (!Permissions.WallClingingEnabled || !BehaviorState.CanMoveFreely)
            {
                return;
            }

            // Clinging is considered only in the air, not in the first part of a jump, with a wall
            // within 0.5 units to the side, and with nothing above.
            if (!controller.State.IsGrounded &&
                !BehaviorState.JustStartedJumping &&
                controller.TestSide(.5f, false) != 0 && !controller.State.IsCollidingAbove)
            {
                //(the character is not flat on the ground and not grounded)
                // the character is colliding with a wall
                // and cling to wall is authorized
                float wallAngle = Mathf.Abs(controller.TouchingWallAngle);
                // Only near-vertical walls qualify; the bounds are exclusive, so 90 and 94 pass
                // while 85 and 80 do not.
                if (wallAngle > 85 && wallAngle < 95)
                {
                    BehaviorState.LastWallClimDirection = controller.TestSide(.5f, true);
                    SetCurrentState((int)CharacterState.Climb);
                }
            }
        }

        /// <summary>
        /// Turns off the layer-pair ignores set in TakeDamage after the delay; StartHook cancels
        /// pending runs and clears the same pairs itself.
        /// </summary>
        protected virtual IEnumerator ResetLayerCollision(float delay)
        {
            yield return new WaitForSeconds(delay);
            Physics2D.IgnoreLayerCollision(9, 12, false);
            Physics2D.IgnoreLayerCollision(9, 13, false);
        }

        /// <summary>
        /// Holds the idle variant numbers used for the random idle choice in Update; Awake fills it
        /// with 1, 2 and 3.
        /// </summary>
        private List<int> idleList = new List<int>();

        /// <summary>
        /// Called when the Character dies
        /// </summary>
        public virtual void Disable()
        {
            // Turns off this behaviour, the controller and the collider, so Update, FixedUpdate
            // and collision callbacks stop until they are enabled again; RespawnAt enables only
            // the collider.
            this.enabled = false;
            controller.enabled = false;
            GetComponent<Collider2D>().enabled = false;
        }



        public virtual void RespawnAt(Transform spawnPoint)
        {
            // Calls the parameterless Flip, which C# prefers over the overload with an optional
            // argument, so the current state performs the flip.
            if (!isFacingRight)
            {
                Flip();
            }

            Renvevo.Singleton<SoundManager>.Instance.PlaySound(playerSpawnSfx, transform.position);

            MMAnimator.UpdateAnimatorTrigger(animator, "respawn");
            // Aligns the character with the current gravity: normal downward gravity gives an
            // angle of 0, and upward gravity gives 180.
            controller.SetCharacterRotation(Vector2.Angle(Physics2D.gravity, Vector2.down));
            BehaviorState.IsDead = false;
            GetComponent<Collider2D>().enabled = true;

            ResetAppearence();
            controller.ResetCollisionMasks();
            transform.position = spawnPoint.position;
            // Health is refilled from the active parameters, which may be a physics volume's
            // override if the character is still inside one.
            CurrentHealth = BehaviorParameters.MaxHealth;

            respawnParticle.GetComponent<ParticleSystem>().Play();
            respawnParticle.GetComponentInChildren<ParticleSystem>().Play();
        }

        protected void ResetAppearence()
        {
            // In adventure mode the universe comes from the settings; otherwise it is taken from
            // the current level data.
            Universe universe = Settings.state == Settings.State.Adventure ? Settings.universe :
                (Universe)Settings.levelData.universe;

            // originalWalkSpeed is non-zero only after DeathWish has stored the original walk speed, so
            // this restores it.
            if (originalWalkSpeed != 0)
                DefaultBehaviorParameters.WalkSpeed = originalWalkSpeed;

            // Undoes the shrinking that DeathWish applies and any other scale change; the sign of
            // x is reset too, which RespawnAt relies on after its flip.
            gameObject.transform.localScale = Vector3.one;
            // Forest and castle characters are drawn with sprite meshes, so each one is tinted
            // white; any other universe uses the gfx object's renderer material.
            if (universe == Universe.forest)
            {
                foreach (SpriteMeshInstance s in _gfx.GetComponentsInChildren<SpriteMeshInstance>())
                {
                    s.color = Color.white;
                }
            }
            else if (universe == Universe.castle)
            {
                foreach (SpriteMeshInstance s in _gfx.GetComponentsInChildren<SpriteMeshInstance>())
                {
                    s.color = Color.white;
                }
            }
            else
            {
                _gfx.GetComponent<Renderer>().material.color = Color.white;
            }
        }

        public static bool dw = false;

        /// <summary>
        /// Starting both values equal means no flip timer is running at load; EveryFrame advances
        /// currentFlippingTime only while it is below the maximum.
        /// </summary>
        public float currentFlippingTime = 0.2f;
        public float maxFlippingTime = 0.2f;
        public virtual void TakeDamage(int damage, GameObject instigator, bool ignoreShield = false)
        {
            // An attached ShieldBehavior takes the hit and nothing else happens, unless the caller
            // passes ignoreShield.
            if (GetComponent<ShieldBehavior>() != null && !ignoreShield)
            {
                GetComponent<ShieldBehavior>().FeedBack(instigator);
                return;
            }
            // The hurt flags, input reset, shake and hurt panel start before the health check, so
            // even a hit on a character at zero health shows these reactions.
            BehaviorState.IsHit = true;
            StopInputs();
            StartCoroutine(SetHurtState());
            StartCoroutine(ScreenShake());
            StartCoroutine(hurtPanel());
            if (CurrentHealth <= 0) return;
            Renvevo.Singleton<SoundManager>.Instance.PlaySound(playerHitSfx, transform.position);
            if (HurtEffect != null)
            {
                GameObject hurtParticle = Resources.Load<GameObject>("Effects/HurtEffect");
                Instantiate(hurtParticle, transform.position, transform.rotation);
            }

            // For half a second, collisions between layer 9 and layers 12 and 13 are ignored;
            // ResetLayerCollision then turns them back on.
            Physics2D.IgnoreLayerCollision(9, 12, true);
            Physics2D.IgnoreLayerCollision(9, 13, true);
            StartCoroutine(ResetLayerCollision(.5f));

            if (GetComponent<Renderer>() != null)
            {
                Color hurtColor = new Color32(255, 20, 20, 255);
                Universe universe = Settings.state == Settings.State.Adventure ? Settings.universe :
               (Universe)Settings.levelData.universe;

                if (universe == Universe.forest)
                {
                    StartCoroutine(MMImage.FlickerAllSprite(_gfx, hurtColor, .05f, .5f, Color.white));
                }
                else if (universe == Universe.castle)
                {
                    StartCoroutine(MMImage.FlickerAllSprite(_gfx, hurtColor, .05f, .5f, Color.white));
                }
                else
                {
                    StartCoroutine(MMImage.Flicker(_gfx.GetComponent<Renderer>(), hurtColor, .05f, .5f, Color.white));
                }
            }

            // For example, 3 health minus 1 damage leaves 2; a hit of 3 or more brings it to 0 or
            // below and starts the player-kill coroutine.
            CurrentHealth -= damage;
            if (CurrentHealth <= 0)
            {
                StartCoroutine(Renvevo.Singleton<PlayerManager>.Instance.KillPlayer());
            }
        }

        /// <summary>
        /// Goes through the normal setters, so the current state gets zero input and CheckMove can
        /// move the character back to Idle.
        /// </summary>
        public void StopInputs()
        {
            SetHorizontalMove(0f);
            SetVerticalMove(0f);
        }

        public IEnumerator ScreenShake()
        {
            // The timer loses 2 per second, so from 0.3 the shake lasts about 0.15 s; each
            // unpaused frame adds a random offset of up to 0.15 units to the main camera's local
            // position.
            float shake = .3f;
            float shakeAmount = .15f;
            float decreaseFactor = 2;
            while (shake > 0)
            {
                if (!PopupPause.isPaused)
                    Camera.main.transform.localPosition += Random.insideUnitSphere * shakeAmount;
                shake -= Time.deltaTime * decreaseFactor;
                yield return true;
            }

            yield return true;
        }

        [Space(10)]
        [Header("Hurt effect")]
        public float speedAppear = 30;
        public IEnumerator hurtPanel()
        {
            float t = 0;
            float alpha = 0;
            Renvevo.Singleton<GUIManager>.Instance.panelHurt.SetActive(true);
            while (t < 1f)
            {
                // With speedAppear at 30 and 60 frames per second, t grows by 0.5 each frame, so
                // the fade-in and fade-out each take about two frames.
                t += speedAppear * Time.deltaTime;
                alpha = Mathf.SmoothStep(0, 1, t);
                Renvevo.Singleton<GUIManager>.Instance.panelHurt.GetComponent<CanvasGroup>().alpha = alpha;
                yield return true;

            }
            t = 0;
            while (t < 1f)
            {
                t += speedAppear * Time.deltaTime;
                alpha = Mathf.SmoothStep(1, 0, t);
                Renvevo.Singleton<GUIManager>.Instance.panelHurt.GetComponent<CanvasGroup>().alpha = alpha;
                yield return true;

            }

            Renvevo.Singleton<GUIManager>.Instance.panelHurt.SetActive(false);

        }

        /// <summary>
        /// The character is hurt for HurtDuration (0.3 s) and stays invincible for
        /// InvicibleDuration (0.5 s) after that, 0.8 s in all; NeedsSpeedReset is raised when the
        /// hurt phase ends.
        /// </summary>
        private IEnumerator SetHurtState()
        {
            IsHurt = true;
            IsInvicible = true;
            ignoreVerticalMovement = false;
            yield return new WaitForSeconds(HurtDuration);
            IsHurt = false;
            BehaviorState.IsHit = false;

            BehaviorState.NeedsSpeedReset = true;

            yield return new WaitForSeconds(InvicibleDuration);
            IsInvicible = false;
        }

        public virtual void GiveHealth(int health, GameObject instigator)
        {
            // Healing is capped at the maximum; for example, 2 health plus 5 with a maximum of 4
            // gives 4.
            CurrentHealth = Mathf.Min(CurrentHealth + health, BehaviorParameters.MaxHealth);
        }

        protected virtual void Flip()
        {
            _currentState.Flip(true);
        }

        /// <summary>
        /// The position is saved and put back around the scale flip, so mirroring the transform
        /// cannot move the character. Facing is then read from the sign of the new x scale.
        /// </summary>
        public void Flip(bool flipTime = true)
        {
            IsFlipping = false;
            var thisPosition = new Vector3(transform.position.x, transform.position.y, transform.position.z);
            transform.localScale
                = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
            isFacingRight = transform.localScale.x > 0;
            if (shoot != null)
            {
                shoot.Flip();
            }

            transform.position = thisPosition;
            if (!flipTime) return;

            // Flipping while clinging forces a Fall, skipping the current state's transition
            // rules, so the character lets go of the wall.
            if (BehaviorState.WallClinging)
            {
                SetCurrentState((int)CharacterState.Fall, true);
            }
        }

        public virtual IEnumerator FlipTime(float delay = 0.3F)
        {
            // Keeps the controller's flipping flag raised for the delay; it is a separate flag
            // from the IsFlipping animator property.
            controller.State.isFlipping = true;
            yield return new WaitForSeconds(delay);
            controller.State.isFlipping = false;
        }

        public virtual void FXPlayPushSound()
        {
            // Only one push sound exists at a time; it is parented to the character so it follows
            // it until CleanSfxPush destroys it.
            if (currentPlayingPush == null)
            {
                currentPlayingPush =
                    Renvevo.Singleton<SoundManager>.Instance.PlaySound(playerPushSfx, transform.position, true);

                currentPlayingPush.transform.SetParent(gameObject.transform);
            }
        }

        public virtual void CleanSfxPush()
        {
            if (currentPlayingPush != null)
            {
                Destroy(currentPlayingPush.gameObject);
                currentPlayingPush = null;
            }
        }
        public virtual void FXPlayClimbSound()
        {
            // Climb and slide sounds exclude each other: starting one destroys the other, and
            // CleanSfxWall removes both.
            if (currentPlayingSlide != null)
            {
                Destroy(currentPlayingSlide.gameObject);
                currentPlayingSlide = null;
            }

            if (currentPlayingClimb == null)
            {
                currentPlayingClimb =
                    Renvevo.Singleton<SoundManager>.Instance.PlaySound(playerClimbSfx, transform.position);

                currentPlayingClimb.transform.SetParent(gameObject.transform);
            }
        }

        public virtual void FXPlaySlideSound()
        {
            if (currentPlayingClimb != null)
            {
                Destroy(currentPlayingClimb.gameObject);
                currentPlayingClimb = null;
            }

            if (currentPlayingSlide == null)
            {
                currentPlayingSlide =
                    Renvevo.Singleton<SoundManager>.Instance.PlaySound(playerSlideSfx, transform.position, true);

                currentPlayingSlide.transform.SetParent(gameObject.transform);
            }
        }

        public virtual void CleanSfxWall()
        {
            if (currentPlayingClimb != null)
            {
                Destroy(currentPlayingClimb.gameObject);
                currentPlayingClimb = null;
            }

            if (currentPlayingSlide != null)
            {
                Destroy(currentPlayingSlide.gameObject);
                currentPlayingSlide = null;
            }
        }

        public virtual void ResetParameters()
        {
            _overrideBehaviorParameters = DefaultBehaviorParameters;
        }

        public void OnCollideLadder(GameObject ladder)
        {
            // The ladder is entered only when vertical input is at least the threshold in either
            // direction; for example, with 0.2, an input of 0.1 is ignored.
            if (Mathf.Abs(verticalMove) < BehaviorParameters.VerticalThreshold) return;

            SetCurrentState((int)CharacterState.Ladder);

            // Called on whatever state is current after the transition attempt, which is not
            // Ladder if SetCurrentState refused the change.
            _currentState.SetCollider(ladder);
        }

        public void OnLeaveLadder(GameObject g)
        {
            // Leaving a ladder collider while in any other state has no effect, so a stray exit
            // event cannot reset the state to Idle.
            if (_currentState.Identifier != (int)CharacterState.Ladder)
                return;
            _currentState.LeaveCollider(g);
            SetCurrentState((int)CharacterState.Idle);
        }

        public void OnTopOfLadder(GameObject g)
        {
            // From the top of a ladder, entry needs downward input of at least the threshold; for
            // example, with 0.2, an input of -0.5 enters and -0.1 does not.
            if (verticalMove > -BehaviorParameters.VerticalThreshold) return;

            SetCurrentState((int)CharacterState.Ladder);

            _currentState.SetCollider(g);
        }

        public void OnTriggerEnter2D(Collider2D collider)
        {
            CorgiControllerPhysicsVolume2D parameters =
                collider.gameObject.GetComponent<CorgiControllerPhysicsVolume2D>();

            // Triggers without a physics volume component are ignored; leaving a volume does not
            // clear the override here, only ResetParameters does.
            if (parameters == null) return;

            _overrideBehaviorParameters = parameters.BehaviorParameters;
        }

        /// <summary>
        /// True while the character hangs from a hook; JumpStart, UpdateHook and the
        /// collision-above check all branch on it.
        /// </summary>
        private bool isHook = false;
        [SerializeField] private Transform hookTransform;
        private void UpdateHook()
        {
            if (isHook)
            {
                // If the hook or its parent has gone or is inactive, the hook is released with
                // collisions restored after a delay.
                if (hookTransform != null && hookTransform.parent.gameObject != null &&
                    hookTransform.parent.gameObject.activeSelf)
                {
                    controller.SetHorizontalForce(0, false, Space.Self);
                    controller.SetVerticalForce(0, Space.Self);

                    // The target is the hook position plus its collider's local offset; the
                    // character moves toward it at 7 units per second (about 0.117 per frame at 60
                    // fps) and stops once within 0.1 units.
                    Vector3 dir = hookTransform.position - transform.position +
                                  (Vector3)hookTransform.GetComponent<Collider2D>().offset;
                    if (dir.magnitude > .1f)
                    {
                        dir = 7f * Time.deltaTime * dir.normalized;
                        transform.position = transform.position + dir;
                    }
                }
                else
                {
                    StopHook(false);
                }
            }
        }

        public void StartHook(Transform trans)
        {
            // A second hook is refused while hooked or while an old anchor is still stored, and a
            // grounded character cannot hook at all.
            if (isHook)
            {
                return;
            }


            if (hookTransform != null)
            {
                print("! hook while hookTransform != null");
                return;
            }

            if (controller.State.IsGrounded)
            {
                return;
            }

            isHook = true;
            StopJump();
            StopVelocityIfJumping();
            hookTransform = trans;

            // ignore collisions
            Collider2D col = GetComponent<Collider2D>();
            // Only solid colliders under the hook's parent are ignored; trigger colliders keep
            // firing so hook and platform triggers still work.
            foreach (Collider2D col2 in hookTransform.parent.GetComponentsInChildren<Collider2D>())
            {
                if (!col2.isTrigger)
                {
                    Physics2D.IgnoreCollision(col, col2, true);
                }
            }

            // ban controls
            Renvevo.Singleton<InputManager>.Instance.SetInGameControlBan(InputManager.InGameControlBan.Melee, true);
            Renvevo.Singleton<InputManager>.Instance.SetInGameControlBan(InputManager.InGameControlBan.MoveDown, true);
            Renvevo.Singleton<InputManager>.Instance.SetInGameControlBan(InputManager.InGameControlBan.MoveUp, true);
            Renvevo.Singleton<InputManager>.Instance.SetInGameControlBan(InputManager.InGameControlBan.MoveRight, true);
            Renvevo.Singleton<InputManager>.Instance.SetInGameControlBan(InputManager.InGameControlBan.MoveLeft, true);

            // physic
            controller.ActivateGravity(false);
            BehaviorState.Initialize();
            // This also cancels every pending coroutine on this behaviour, so what the hurt timers
            // and delayed collision resets would undo is undone here.
            StopAllCoroutines();
            Physics2D.IgnoreLayerCollision(9, 12, false);
            Physics2D.IgnoreLayerCollision(9, 13, false);
            IsHurt = false;
            IsInvicible = false;
            BehaviorState.IsHit = false;
            // Runs after the coroutines are stopped, so no pending delayed reset can turn
            // collisions back on while the character is hooked.
            controller.DisableAllCollisions();
        }

        /// <summary>
        /// Undoes StartHook in reverse: controls are unbanned, gravity returns, then the collision
        /// masks and the per-collider ignores come back either immediately or after 0.5 s.
        /// </summary>
        public void StopHook(bool immidiatelyEnableCollision)
        {
            if (!isHook)
                return;

            isHook = false;

            // can use other controls
            Renvevo.Singleton<InputManager>.Instance.SetInGameControlBan(InputManager.InGameControlBan.Melee, false);
            Renvevo.Singleton<InputManager>.Instance.SetInGameControlBan(InputManager.InGameControlBan.MoveDown, false);
            Renvevo.Singleton<InputManager>.Instance.SetInGameControlBan(InputManager.InGameControlBan.MoveUp, false);
            Renvevo.Singleton<InputManager>.Instance.SetInGameControlBan(InputManager.InGameControlBan.MoveRight, false);
            Renvevo.Singleton<InputManager>.Instance.SetInGameControlBan(InputManager.InGameControlBan.MoveLeft, false);

            controller.ActivateGravity(true);
            if (immidiatelyEnableCollision)
            {
                controller.ResetCollisionMasks();
            }
            else
            {
                StartCoroutine(EnableAllCollision(0.5f));
            }

            if (hookTransform != null)
            {
                // The anchor is told about the release before the reference is cleared, so a later
                // StartHook does not hit the stored-anchor guard.
                hookTransform.GetComponent<HookAttachment>().OnStopHook();
                Collider2D col = GetComponent<Collider2D>();
                foreach (Collider2D col2 in hookTransform.parent.GetComponentsInChildren<Collider2D>())
                {
                    if (!col2.isTrigger)
                    {
                        if (immidiatelyEnableCollision)
                        {
                            Physics2D.IgnoreCollision(col, col2, false);
                        }
                        else
                        {
                            print("EnableCollision1");
                            StartCoroutine(EnableCollision(col, col2, .5f));
                        }
                    }
                }

                hookTransform = null;
            }
        }

        /// <summary>
        /// Restores a single collider pair after the delay; StopHook starts one of these for each
        /// solid collider when it releases with a delay.
        /// </summary>
        public virtual IEnumerator EnableCollision(Collider2D col1, Collider2D col2, float t)
        {
            yield return new WaitForSeconds(t);
            Physics2D.IgnoreCollision(col1, col2, false);
        }

        public virtual IEnumerator EnableAllCollision(float t)
        {
            yield return new WaitForSeconds(t);
            controller.ResetCollisionMasks();
        }

        private void OnDestroy()
        {
            if (pivotPoint != null)
            {
                Destroy(pivotPoint.gameObject);
            }
        }

        /// <summary>
        /// Loops for as long as the behaviour runs. Each cycle raises walk speed by 20% and scales
        /// the character by 0.9, then spawns 4–6 rockets 10–14 units away aimed at the character,
        /// then 2–3 explosions 2–14 units away.
        /// </summary>
        IEnumerator DeathWish()
        {
            // The original walk speed is kept in originalWalkSpeed so ResetAppearence can restore it.
            originalWalkSpeed = DefaultBehaviorParameters.WalkSpeed;
            while (true)
            {
                // The increase builds up on the shared parameters object; ResetAppearence puts
                // back the speed saved above.
                DefaultBehaviorParameters.WalkSpeed *= 1.2f;
                gameObject.transform.localScale *= 0.9f;
                yield return new WaitForSeconds(1);
                // Random.Range with integers excludes its upper bound, so i is 3 to 5, and the
                // inclusive loop spawns i + 1 rockets.
                int i = Random.Range(3, 6);
                for (int j = 0; j <= i; j++)
                {
                    GameObject rocket = Instantiate(Renvevo.Singleton<PhysicEvents>.Instance.rocketPrefab);
                    Vector3 offset = Random.insideUnitCircle.normalized;
                    rocket.transform.position = transform.position + offset * Random.Range(10, 15);
                    Vector2 direction = transform.position - rocket.transform.position;
                    rocket.GetComponent<Projectile>().Initialize(null, direction, Vector2.zero);
                    rocket.GetComponent<Projectile>().Speed = Random.Range(0.2f, 2f);
                }

                yield return new WaitForSeconds(1);
                i = Random.Range(1, 3);
                for (int j = 0; j <= i; j++)
                {
                    GameObject explosion = Instantiate(Renvevo.Singleton<PhysicEvents>.Instance.explosionPrefab);
                    Vector3 offset = Random.insideUnitCircle.normalized;
                    explosion.transform.position = transform.position + offset * Random.Range(2, 15);
                }
            }
        }

        private void UpdateAnimPropertyIfNeeded<T>(string parameterName, ref T property, T value)
        {
            UpdateAnimPropertyIfNeeded(animator, parameterName, ref property, value);
        }

        /// <summary>
        /// The backing field is written only when the value differs, and it is written even without
        /// an active animator; only bool, int and float values reach the animator, and other types
        /// are just stored.
        /// </summary>
        public static void UpdateAnimPropertyIfNeeded<T>(Animator animator, string parameterName, ref T property, T value)
        {
            if (EqualityComparer<T>.Default.Equals(property, value))
            {
                return;
            }

            property = value;


            if ((animator != null) && (animator.isActiveAndEnabled))
            {
                if (typeof(T) == typeof(bool))
                {
                    animator.SetBool(parameterName, (bool)(object)value);
                }
                else if (typeof(T) == typeof(int))
                {
                    animator.SetInteger(parameterName, (int)(object)value);
                }
                else if (typeof(T) == typeof(float))
                {
                    animator.SetFloat(parameterName, (float)(object)value);
                }
            }
        }

        private bool isFlipping = false;

        public float horizontalMove;
        public float verticalMove;
        public float decelerateValue;
        public Vector2 nonSmoothMovementAddedForce = new Vector2();

        /// <summary>
        /// Set by ClimbByMaintainingDirection while the player keeps pushing into the wall; while
        /// it is true, SetVerticalMove ignores input so the climb keeps its upward value.
        /// </summary>
        private bool ignoreVerticalMovement = false;
        #region some
        private int lastIdle = 0;
        public float minCooldownBeforeRandIdle;
        public float maxCooldownBeforeRandIdle;
        /// <summary>
        /// The idle time needed before a random idle animation plays, redrawn between the minimum
        /// and maximum after each use.
        /// </summary>
        private float cooldownBeforeRandIdle;
        private float currentCooldown;
        #endregion

        protected virtual void Awake()
        {
            // A temporary pivot so the field is never null before InitStates replaces it with a
            // separate object in Start.
            pivotPoint = transform;
            BehaviorState = new CharacterBehaviorState();
            controller = GetComponent<CorgiController>();
            shoot = GetComponent<CharacterShoot>();
            _initialScale = transform.localScale;
            // Read before any physics volume can override, so this uses the default parameters'
            // maximum.
            CurrentHealth = BehaviorParameters.MaxHealth;
            OneWayPlatformsJumpCollisionOffDuration = 0.3f;
            MovingPlatformsJumpCollisionOffDuration = 0.05f;

            if (GetComponent<Renderer>() != null)
            {
                if (GetComponent<Renderer>().material.HasProperty("_Color"))
                {
                    _initialColor = GetComponent<Renderer>().material.color;
                }
                else
                {
                    // Red is the fallback when the material has no _Color property to read.
                    _initialColor = Color.red;
                }
            }

            cooldownBeforeRandIdle = Random.Range(minCooldownBeforeRandIdle, maxCooldownBeforeRandIdle);
            // Fills the random-idle pool with 1, 2 and 3; the value 0 is kept as lastIdle's "none
            // yet" marker.
            for (int i = 1; i < 4; i++)
            {
                idleList.Add(i);
            }
        }

        protected virtual void Start()
        {
            // States must exist before the first SetCurrentState, which enters Idle directly
            // because no state is current yet.
            InitStates();

            // we set the initial direction
            isFacingRight = transform.localScale.x > 0;

            // we initialize our state
            SetCurrentState((int)CharacterState.Idle);
            BehaviorState.Initialize();
            // Jump state is set after Initialize so the count from the parameters is not wiped by
            // it.
            BehaviorState.NumberOfJumpsLeft = BehaviorParameters.NumberOfJumps;
            BehaviorState.CanJump = true;

            // make sure our character has no collision with weapon or lethal object
            StartCoroutine(ResetLayerCollision(.5f));
            IsInvicible = false;
            if (Renvevo.Singleton<GUIManager>.Instance.panelHurt != null)
            {
                Renvevo.Singleton<GUIManager>.Instance.panelHurt.SetActive(false);
            }
        }

        public float accelerationDuration = 2;
        void Update()
        {
            EveryFrame();
            UpdateHook();
            // Landing returns to Idle unless a jump is in progress, and this happens after the
            // state's own onUpdate has run in EveryFrame.
            if (controller.State.JustGotGrounded && !BehaviorState.Jumping)
            {
                SetCurrentState((int)CharacterState.Idle);
            }

            if (_currentState.Identifier == (int)CharacterState.Idle)
            {
                currentCooldown += Time.deltaTime;
            }
            else
            {
                currentCooldown = 0;
            }
            // The idle timer runs only while idle. Once it passes the cooldown, a number between
            // the pool's first and last values is drawn, the previous pick is put back, and the
            // new pick is taken out.
            if (currentCooldown > cooldownBeforeRandIdle)
            {
                currentCooldown = 0;
                cooldownBeforeRandIdle = Random.Range(minCooldownBeforeRandIdle, maxCooldownBeforeRandIdle);
                BehaviorState.RandIdle = Random.Range(idleList[0], idleList[idleList.Count - 1]);
                if (lastIdle != 0)
                {
                    idleList.Add(lastIdle);
                }
                lastIdle = BehaviorState.RandIdle;
                idleList.Remove(lastIdle);
            }

            if (TutoEditManager.instance != null && TutoEditManager.instance.tutoEditActivated)
            {

                // In tutorial edit mode, once a non-guest player moves past x = 90, help is
                // launched, unless the manager has already marked help to be activated.
                if (gameObject.transform.position.x > 90 && !TutoEditManager.instance.haveToActivateHelp && !Renvevo.Main.playAsGuest)
                {
                    TutoEditManager.instance.launchHelp();
                }
            }

            if (TutoEditManager.instance != null && TutoEditManager.instance.tutoEditActivated)
            {
                // Dropping below y = 0 before the first edit step freezes the character and
                // switches the tutorial into edit mode.
                if (transform.position.y < 0 && TutoEditManager.instance.editTutoStep < 1 
                    && !Renvevo.Main.playAsGuest)
                {
                    SetFreezeState(true);
                    TutoEditManager.instance.activateEditMode();
                }
            }
        }
        /// <summary>
        /// Physics-rate work is passed to the current state, which must exist from Start on.
        /// </summary>
        void FixedUpdate()
        {
            _currentState.onFixedUpdate();
        }

        public virtual void Kill()
        {
            Handheld.Vibrate();
            Renvevo.Singleton<GameManager>.Instance.CanMove = false;

            // Entering Death goes through the normal transition checks, so the current state can
            // still refuse it.
            SetCurrentState((int)CharacterState.Death);
        }

        public bool IsGrounded()
        {
            return controller.State.IsGrounded;
        }

        public virtual void SetHorizontalMove(float speedDirection)
        {
            if (_currentState == null) return;

            // When gravity points up or sideways and the character is rotated past 90° or stands
            // on a grip surface, input is mirrored; for example, with a z rotation of 180,
            // pressing right moves the character left.
            bool travelingFromCeiling = Physics2D.gravity.y >= 0 && (Mathf.Abs(gameObject.transform.rotation.eulerAngles.z) > 90 || controller.isGripSurface);
            if (travelingFromCeiling)
            {
                speedDirection = -speedDirection;
            }

            // While on a wall, pushing toward the facing side becomes a climb instead of a
            // horizontal move.
            if (BehaviorState.WallClinging || BehaviorState.WallClimb)
            {
                if (isFacingRight)
                {
                    if (speedDirection > 0)
                    {
                        ClimbByMaintainingDirection();
                        return;
                    }
                }
                else
                {
                    if (speedDirection < 0)
                    {
                        ClimbByMaintainingDirection();
                        return;
                    }
                }
            }

            ignoreVerticalMovement = false;
            bool facingWall = ((controller.State.IsCollidingRight && speedDirection > 0) ||
                (controller.State.IsCollidingLeft && speedDirection < 0));
            // Standing on the ground and pressing into a wall sends zero to the state unless the
            // controller reports pushing, so the character does not grind against it.
            bool isGrounddedAgainstWall = controller.State.IsGrounded && facingWall;
            if (isGrounddedAgainstWall && !controller.State.IsPushing)
            {
                horizontalMove = _currentState.ApplyHorizontalMove(0f);
            }
            else
            {
                horizontalMove = _currentState.ApplyHorizontalMove(speedDirection);
            }
            CheckMove();
        }

        protected Vector3 _leftOne = new Vector3(-1f, 1f, 1f);
        /// <summary>
        /// Sends zero horizontal and full upward movement, then checks the raw axes. If the
        /// horizontal button is held, or the stick points up enough and at least 0.4 toward the
        /// facing side, later vertical input is ignored; for example, x = 0.5 and y = 0 while
        /// facing right.
        /// </summary>
        private void ClimbByMaintainingDirection()
        {
            horizontalMove = _currentState.ApplyHorizontalMove(0f);
            verticalMove = _currentState.ApplyVerticalMove(1f);
            float y = CnControls.CnInputManager.GetAxisRaw("Vertical");
            float x = CnControls.CnInputManager.GetAxisRaw("Horizontal");
            // Uses the same ceiling test as SetHorizontalMove, so the axes are mirrored in the
            // same situations.
            if (Physics2D.gravity.y >= 0 && (Mathf.Abs(gameObject.transform.rotation.eulerAngles.z) > 90 || controller.isGripSurface))
            {
                x = -x;
                y = -y;
            }
            if (Input.GetButton("Horizontal") || (y > ControlSenseOnClimb && ((x > .4f && isFacingRight) || (x < -.4f && !isFacingRight))))
            {
                ignoreVerticalMovement = true;
                return;
            }
            ignoreVerticalMovement = false;
        }

        public virtual void SetVerticalMove(float value)
        {
            if (_currentState == null || ignoreVerticalMovement) return;

            bool travelingFromCeiling = Physics2D.gravity.y >= 0 && (Mathf.Abs(gameObject.transform.rotation.eulerAngles.z) > 90 || controller.isGripSurface);
            if (travelingFromCeiling)
            {
                value = -value;
            }

            verticalMove = _currentState.ApplyVerticalMove(value);
            CheckMove();
        }

        /// <summary>
        /// Both directions are forced so that no state can refuse them; frozen characters also lose
        /// gravity, and the controller's frozen flag follows.
        /// </summary>
        public virtual void SetFreezeState(bool freeze)
        {
            if (freeze)
            {
                SetCurrentState((int)CharacterState.Frozen, true);
            }
            else
            {
                SetCurrentState((int)CharacterState.Idle, true);
                CheckMove();
            }
            controller.ActivateGravity(!freeze);
            controller.isFrozen = freeze;
        }

        public virtual void HorizontalMovement()
        {
            if (_currentState != null)
            {
                _currentState.HorizontalMovement();
            }
        }

        public virtual void VerticalMovement()
        {
            if (_currentState != null)
            {
                _currentState.VerticalMovement();
            }
        }

        public virtual void RecalculateRays()
        {
            controller.SetRaysParameters();
        }

        /// <summary>
        /// After fall.fallTime reaches startFallTime while airborne and moving down, a Fall is
        /// requested. The timer grows on every airborne call, and this method does not reset it.
        /// </summary>
        public virtual void Falling()
        {
            if (IsGrounded())
                return;

            if (fall.fallTime >= fall.startFallTime)
            {
                if (controller.Speed.y < 0 && !IsGrounded())
                {
                    SetCurrentState((int)CharacterState.Fall);
                }
            }

            fall.fallTime += Time.deltaTime;
        }

        #region SFX
        /// <summary>
        /// Live sound sources started by the FX methods; null means none is playing, and the
        /// clean-up methods destroy them and set them back to null.
        /// </summary>
        private AudioSource currentPlayingClimb = null;
        private AudioSource currentPlayingSlide = null;
        private AudioSource currentPlayingPush = null;
        [Space(10)]
        [Header("Sounds")]
        public AudioClip playerJumpSfx;
        public AudioClip playerHitSfx;
        public AudioClip playerDeathSfx;
        public AudioClip playerLandSfx;
        public AudioClip playerClimbSfx;
        public AudioClip playerSlideSfx;
        public AudioClip playerGripSfx;
        public AudioClip playerSpawnSfx;
        public AudioClip playerPushSfx;
        #endregion
        [Space(10)]
        [Header("Particle Effects")]
        public ParticleSystem TouchTheGroundEffect;
        public ParticleSystem HurtEffect;

        public GameObject respawnParticle;
        /// <summary>
        /// Points to the camera pivot object built in InitStates; OnDestroy destroys the object it
        /// refers to.
        /// </summary>
        public Transform pivotPoint;
        #region Behavior

        public AnimationCurve accelerationCurve;

        [Space(10)]
        [Header("States")]
        [SerializeField] private CharacterStateIdle idle;
        [SerializeField] private CharacterStateMove move;
        [SerializeField] private CharacterStateDead death;
        [SerializeField] private CharacterStateFrozen frozen;
        [SerializeField] private CharacterStateJump jump;
        [SerializeField] private CharacterStateLadder ladder;
        [SerializeField] private CharacterStateGrip wallGrip;
        [SerializeField] private CharacterStateFall fall;
        [SerializeField] private CharacterStateBumped bumped;
        [SerializeField] private CharacterStateWallClimb wallclimb;
        [SerializeField] private CharacterStatePush pushing;



        /// <summary>
        /// represents the direction the character is facing
        /// </summary>
        public bool isFacingRight = true;
        #endregion
    }
}
