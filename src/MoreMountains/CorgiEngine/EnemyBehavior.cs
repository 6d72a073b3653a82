/*
 * Base enemy component built around a small state machine. SetState refuses a repeated state, a
 * locked death and anything CanEnterState rejects, and only then calls ExitState and EnterState.
 * Entering Die frees the Rigidbody2D constraints and disables the controller and every child
 * collider. Start caches the child renderer colours so Update can blend them toward red during a
 * hurt flash, and ResetBehavior puts them back. lookAt computes head and shoot-point angles that
 * LateUpdate reapplies. DieWithDelay waits for the death clip before deactivating, and
 * ResetByDisactivate reactivates the object and rebuilds its Animator.
 */
using System.Collections.Generic;
using System.Linq;
using Anima2D;
using Renvevo;
using UnityEngine;
using UnityEngine.PlayerLoop;

namespace MoreMountains.CorgiEngine
{
	public class EnemyBehavior : LevelObjectBehavior
	{
		public enum AttackType
		{
			Basic,
			/// <summary>
			/// Simple is an alias that shares Basic's underlying value.
			/// </summary>
			Simple = Basic,
			Frostball,
			Fireball,
			Cookie
		}
		/// <summary>
		/// Starts at Idle, the enum's zero value, so a first SetState(Idle) returns false.
		/// </summary>
		protected EnemyBehavior.State currentState;

		protected EnemyBehavior.AttackType currentAttackType;
		/// <summary>
		/// Awake overwrites this with the deathAnim clip length when a clip is assigned; zero or
		/// less makes DieWithDelay finish at once.
		/// </summary>
		[SerializeField] protected float destroyDelayAfterDeath = 0;
		
		public AnimationClip deathAnim;
		
		// damage 
		[SerializeField] protected bool deadBlockOtherAnimation = false;
		
		/// <summary>
		/// Length of one hurt flash in seconds; once hitHurtRedFlashTimeRest is above zero, Update
		/// counts it down and derives the red blend from it.
		/// </summary>
		protected float hitHurtRedFlashTime = 0.2f;
		protected float hitHurtRedFlashTimeRest = 0;
		protected List<SpriteRenderer> mySprites;
		/// <summary>
		/// Original colours, index-aligned with whichever of mySprites or mySpriteMeshs Start
		/// filled.
		/// </summary>
		protected List<Color> myRendererColors;
		protected List<SpriteMeshInstance> mySpriteMeshs;
		protected float hitHurtRedFlashFactor;
		/// <summary>
		/// Last blend factor written to the renderers; Update repaints only when the factor differs
		/// from it.
		/// </summary>
		protected float hitHurtRedFlashFactorLast;
		
		// LookAt
		protected bool activateLookAt = false;
		
		public GameObject boneHead;
		/// <summary>
		/// lookAt maps its 0 to 180 input linearly onto this range for the head bone's z rotation.
		/// </summary>
		public float lookAtAngleMin;
        public float lookAtAngleMax;
        /// <summary>
        /// Computed by lookAt and reapplied every LateUpdate while activateLookAt is set.
        /// </summary>
        private Vector3 vectorBoneHead;
        private Vector3 vectorShootPoint;
        public Transform projectileStartingTransform;

        // FX
        protected Coroutine coroutine;
        protected float zRotationHead = 10.0f;
        protected float zRotationProjectile = 10.0f;

        /// <summary>
        /// State that ResetAnimation plays; subclasses replace it with their own pose name in
        /// Start.
        /// </summary>
        protected string defaultAnimationState = "Idle";

        public Animator Animator
        {
	        get; private set;
        }

        /// <summary>
        /// Base enemies report false; subclasses override this to report whether self explosion is
        /// still available.
        /// </summary>
        public virtual bool selfExplosionEnable
        {
	        get { return false; }
        }
        
        protected override void Awake()
		{
			base.Awake();
			// Searched in children, so the Animator may sit on a child object; ResetByDisactivate
			// later replaces this component.
			Animator = GetComponentInChildren<Animator>();
			if (deathAnim)
			{
				destroyDelayAfterDeath = deathAnim.length;
			}
		}

		protected virtual void Update()
		{
			// Sprite meshes take precedence over plain sprites, matching the choice Start made
			// when caching colours.
			if (hitHurtRedFlashFactorLast != hitHurtRedFlashFactor)
			{
				hitHurtRedFlashFactorLast = hitHurtRedFlashFactor;
				if (mySpriteMeshs != null)
				{
					int mSCount = mySpriteMeshs.Count;
                    for (int i = 0; i < mSCount; i++)
                    {
						mySpriteMeshs[i].color = Color.Lerp(myRendererColors[i], Color.red, hitHurtRedFlashFactor);
                    }
				}
				else if (mySprites != null)
				{
                    int mSCount = mySprites.Count;
                    for (int i = 0; i < mSCount; i++)
                    {
                        mySprites[i].color = Color.Lerp(myRendererColors[i], Color.red, hitHurtRedFlashFactor);
                    }
                }
			}
			if (hitHurtRedFlashTimeRest > 0)
			{
				hitHurtRedFlashTimeRest -= Time.deltaTime;
				// Example with hitHurtRedFlashTime 0.2: the divisor is 0.1, so 0.15 s left gives
				// 1.5, wrapped to 0.5, and 0.05 s gives 0.5. The red therefore fades twice per
				// flash. A final negative value is clamped by Color.Lerp and shows the original
				// colour.
				float hitHurtRedFlashMaxTimer = hitHurtRedFlashTime * 0.5f;
				hitHurtRedFlashFactor = hitHurtRedFlashTimeRest / hitHurtRedFlashMaxTimer;
				if (hitHurtRedFlashFactor > 1)
				{
					hitHurtRedFlashFactor -= 1;
				}
			}
		}

        private void LateUpdate()
		{
			if (activateLookAt)
			{
				// Runs after the animator has updated, so these angles replace the animated
				// rotation of the head and the shoot point.
				boneHead.transform.localEulerAngles = vectorBoneHead;
                projectileStartingTransform.transform.localEulerAngles = vectorShootPoint;
            }
        }

        protected virtual void Start()
		{
			myRendererColors = new List<Color>();
			// Sprite meshes are preferred and plain SpriteRenderers are gathered only when there
			// are none, so Start sets just one of the two lists.
			SpriteMeshInstance[] smis = GetComponentsInChildren<SpriteMeshInstance>();
			if (smis.Length > 0)
			{
				mySpriteMeshs = smis.ToList();
				int mSCount = mySpriteMeshs.Count;
				for (int i = 0; i < mSCount; i++)
				{
					myRendererColors.Add(mySpriteMeshs[i].color);
				}
			}
			else
			{
				mySprites = GetComponentsInChildren<SpriteRenderer>().ToList();
				int mSCount = mySprites.Count;
				for (int i = 0; i < mSCount; i++)
				{
					myRendererColors.Add(mySprites[i].color);
				}
			}
		}
        
        /**
         * Head Rotation begin
         */
        public void lookAt(float angle)
        {
	        // Setting this flag makes LateUpdate keep applying the computed angles from now on.
	        activateLookAt = true;

            // Clamp to positive angle
            angle = Mathf.Clamp(angle,0,180);

            // Set as a class variable for usage in the FX animation
            zRotationProjectile = angle;

            // Calculate the angle to be applied to the head
            float angleFraction = angle / 180;
            // Example with min -30 and max 60: an input of 90 gives a fraction of 0.5 and a head z
            // of 15, while 0 gives -30 and 180 gives 60.
            zRotationHead = ((lookAtAngleMax - lookAtAngleMin) * angleFraction) + lookAtAngleMin;

            // Set the head's rotation to look at the player
            vectorBoneHead = new Vector3(boneHead.transform.localEulerAngles.x, boneHead.transform.localEulerAngles.y, zRotationHead);
            // The shoot point takes the clamped angle directly, not the head's scaled value.
            vectorShootPoint = new Vector3(projectileStartingTransform.transform.localEulerAngles.x, projectileStartingTransform.transform.localEulerAngles.y, zRotationProjectile);

        }
        
        public void lookAtTarget(GameObject obj)
        {
			activateLookAt = true;
			
			// Vector2.Angle is unsigned and measured from straight down, so targets at mirrored
			// positions left and right produce the same rotation.
			Vector2 toObject =  obj.transform.position - boneHead.transform.position;
			var angleOfView = Vector2.Angle(Vector2.down, toObject);
			lookAt(angleOfView);
        }
		/**
		 * Head Rotation end
		 */
		
        public void DieWithDelay()
        {
			// The death sound plays first in every case, including an immediate death.
			SoundManager.Instance.PlaySound(sfxObject.sfxDeath, transform.position);
            // With no positive delay, JustBeforeDie is skipped entirely.
            if (destroyDelayAfterDeath <= 0)
			{
				Debug.Log("No delay");
				Die();
				return;
			}

			// JustBeforeDie runs 0.1 s in, when the death lasts longer than that.
			if (destroyDelayAfterDeath > 0.1f)
			{
				Invoke(nameof(JustBeforeDie), 0.1f);

			}
			// Example: a 0.8 s death clip schedules JustBeforeDie at 0.1 s and Die at 0.8 s, while
			// a 0.05 s clip schedules only Die.
			Invoke(nameof(Die), destroyDelayAfterDeath);
		}

		protected virtual void Die()
        {
            // Deactivates rather than destroys, so ResetByDisactivate can bring the object back.
            gameObject.SetActive(false);
        }

		protected virtual void JustBeforeDie()
		{
		}

		public void ResetByDisactivate()
        {
	        // Reactivation comes first, because Die may have left the object inactive.
	        gameObject.SetActive(true);
			RuntimeAnimatorController rac;
			// A fresh Animator with the same controller returns every parameter and state to its
			// default. The BlockManager's animator list drops the old component before it is
			// destroyed and gains the new one afterwards.
			GameObject animatorHolderObj = Animator.gameObject;
			BlockManager blockManager = GetComponent<BlockManager>();
			rac = Animator.runtimeAnimatorController;
			if (blockManager != null) { blockManager.animators.Remove(Animator); }
			DestroyImmediate(Animator);
			animatorHolderObj.AddComponent<Animator>().runtimeAnimatorController = rac;
			Animator = animatorHolderObj.GetComponent<Animator>();
			activateLookAt = false;
			// SetState(Idle) passes through the same filters and can be refused, for example under
			// the death lock, so currentState is then forced to Idle directly.
			SetState(State.Idle);
			currentState = State.Idle;
			ResetAnimation();
			if (blockManager != null) { blockManager.animators.Add(Animator); }
			if (blockManager != null && !blockManager.enabled)
			{
				blockManager.enabled = true;
			}
		}
		
		public override void ResetBehavior()
		{
			base.ResetBehavior();
			ResetByDisactivate();
			// Zeroing both factor fields and the remaining time stops Update from repainting or
			// counting, before the cached colours are restored.
			hitHurtRedFlashFactorLast = hitHurtRedFlashFactor = 0;
			hitHurtRedFlashTimeRest = 0;
			if (mySprites != null && myRendererColors != null)
			{
				int mSCount = mySprites.Count;
				for (int i = 0; i < mSCount; i++)
				{
					mySprites[i].color = myRendererColors[i];
				}
			}
			if (mySpriteMeshs != null && myRendererColors != null)
			{
				int mSCount = mySpriteMeshs.Count;
				for (int i = 0; i < mSCount; i++)
				{
					mySpriteMeshs[i].color = myRendererColors[i];
				}
			}
		}


		
		public void changeAttackType(AttackType type)
		{
			currentAttackType = type;
		}
		
		/**
		 * Meant to be use for one momentairy state change.
		 */
		public virtual bool OneShotState(State state)
		{
			// Only Hit has an effect here, its hurt sound. The base returns false for every state,
			// and an override returns true when it handles the state.
			switch (state)
			{
				case State.Hit:
					SoundManager.Instance.PlaySound(sfxObject.sfxHurt, transform.position);
					break;
			}
			return false;
		}

		public virtual void PlayAttackSfx()
		{
			// Random.Range with int bounds excludes the upper bound, so any index from 0 to
			// Count-1 can be picked.
			if (sfxObject.sfxAttack.Count > 0)
			{
				SoundManager.Instance.PlaySpatializedSound(sfxObject.sfxAttack[Random.Range(0, sfxObject.sfxAttack.Count)], transform.localPosition, 25f, 25.1f, false);
			}
		}

		/// <summary>
		/// Called by SetState with the state being left; the base ignores every state.
		/// </summary>
		protected virtual void ExitState(State state)
		{
			switch (state)
			{
				case State.Attack:
					break;
				case State.Hit:
					break;
				case State.Jump:
					break;
				case State.Die:
					break;
				case State.Idle:
					break;
				case State.MoveBackWard:
					break;
				case State.MoveForward:
					break;
				case State.Special1:
					break;
				case State.Special2:
					break;
			}
		}
		/// <summary>
		/// Called by SetState after currentState has been updated; the base does nothing.
		/// </summary>
		protected virtual void EnterState(State state)
		{
			switch (state)
			{
				
			}
		}

		/// <summary>
		/// The base refuses every state, so SetState fails unless a subclass allows the target.
		/// </summary>
		protected virtual bool CanEnterState(State state)
		{
			return false;
		}
		
		public bool SetState(State state)
		{
			if (currentState == state)
			{
				return false;
			}

			// Once Die has been entered with the lock set, every later change is refused until
			// something clears deadBlockOtherAnimation.
			if (currentState == State.Die && deadBlockOtherAnimation)
			{
				return false;
			}

			if (!CanEnterState(state))
			{
				return false;
			}

			// The physics, controller and colliders are shut down before the state hooks run, so
			// EnterState(Die) sees them already disabled.
			if (state == State.Die)
			{
				deadBlockOtherAnimation = true;
				GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
				GetComponent<CorgiController>().enabled = false;
				GetComponent<DynamicBody>().StopAllForces();
				foreach (Collider2D col in GetComponentsInChildren<Collider2D>())
				{
					col.enabled = false;
				}
			}
			// ExitState receives the old state and EnterState the new one, always in that order.
			ExitState(this.currentState);
			currentState = state;
			EnterState(this.currentState);

			return true;
		}

		public static void CreateDamagaArea(Transform originOfDamage, float radius, Vector3 pos, int damageToGive, float hitForce = 10, float duration = 0.2f, bool harmPlayer = true, bool harmEnemies = false, bool hitOnceOnly = true, bool ignoreHost = true, bool getParent = true)
		{
			// The prefab is loaded from Resources on each call, and the instance is parented to
			// the origin's parent; getParent false detaches it afterwards.
			GameObject areaDamagePrefab = Resources.Load<GameObject>("Build/Prefab/LOGIC/AreaDamage");
			GameObject go = Instantiate(areaDamagePrefab, originOfDamage.parent);
			TemporaryDamageArea temporaryDamageArea = go.GetComponent<TemporaryDamageArea>();
			if (ignoreHost)
			{
				// When ignoreHost is set, the origin's instance ID is passed to AddIgnore before
				// Init runs.
				temporaryDamageArea.AddIgnore(originOfDamage.gameObject.GetInstanceID());
			}

			if (!getParent)
			{
				go.transform.parent = null;
			}

			temporaryDamageArea.Init(radius, pos, damageToGive, hitForce, duration, harmPlayer, harmEnemies, hitOnceOnly);
		}

		#region Animation
		protected virtual void PlayAnimation_Idle()
		{
			// Idle is shown by clearing both walk bools rather than by firing a trigger.
			if (Animator != null && Animator.isActiveAndEnabled)
			{
				Animator.SetBool(GetDefaultTriggerNameOf(State.MoveForward), false);
				Animator.SetBool(GetDefaultTriggerNameOf(State.MoveBackWard), false);
			}
		}
		
		protected virtual void PlayAnimation_Attack()
		{
			if (Animator != null && Animator.isActiveAndEnabled)
			{
				Animator.SetTrigger(GetDefaultTriggerNameOf(State.Attack));
			}
		}
		
		protected virtual void PlayAnimation_MoveForward()
		{
			BlockManager blockManager = GetComponent<BlockManager>();
			if (Animator != null && Animator.isActiveAndEnabled)
			{
				// Walking plays only when there is no BlockManager or its moveSpeed is positive,
				// so a block with zero speed keeps its current pose.
				if (blockManager == null || blockManager.BrickInst.moveSpeed > 0)
				{
					Animator.SetBool(GetDefaultTriggerNameOf(State.MoveForward), true);
					Animator.SetBool(GetDefaultTriggerNameOf(State.MoveBackWard), false);
				}
			}
		}
		
		protected virtual void PlayAnimation_Backward()
		{
			BlockManager blockManager = GetComponent<BlockManager>();
			if (Animator != null && Animator.isActiveAndEnabled)
			{
				if (blockManager == null || blockManager.BrickInst.moveSpeed > 0)
				{
					Animator.SetBool(GetDefaultTriggerNameOf(State.MoveForward), false);
					Animator.SetBool(GetDefaultTriggerNameOf(State.MoveBackWard), true);
				}
			}
		}

		public string GetDefaultTriggerNameOf(State state)
		{
			// Step, dieEnd and any unlisted state leave this null.
			string parameterName = null;
			switch (state)
			{
				
				case State.Idle:
					parameterName = "idle";
					break;
				case State.Die:
					parameterName = "die";
					break;
				case State.Attack:
					parameterName = "attack";
					break;
				case State.Hit:
					parameterName = "hit";
					break;
				case State.MoveForward:
					parameterName = "isWalkingForward";
					break;
				case State.MoveBackWard:
					parameterName = "isWalkingBackward";
					break;
				case State.Jump:
					parameterName = "jump";
					break;
				case State.Special1:
					parameterName = "special1";
					break;
				case State.Special2:
					parameterName = "special2";
					break;
				case State.Grounded:
					parameterName = "grounded";
					break;
				case State.Step:
					break;
			}

			return parameterName;
		}
		#endregion

		#region FX
		protected void DisplayParticles(List<ParticleSystem> particles)
		{
			foreach(ParticleSystem particle in particles)
			{
				particle.Play();
			}
		}
		#endregion

		protected void ResetAnimation()
		{
			// grounded is set true, the default state is played and the animator is evaluated with
			// zero delta so the pose applies at once, then grounded is cleared.
			Animator.SetBool("grounded", true);
			PlayAnimation_Idle();
			if (Animator != null && Animator.isActiveAndEnabled)
			{
				Animator.Play(defaultAnimationState);
			}
			Animator.Update(0f);
			Animator.SetBool("grounded", false);
		}

		public enum State
		{
			Idle,
			Die,
			Attack,
			Hit,
			MoveForward,
			MoveBackWard,
			Jump,
			Special1, //usually use as self explosion or other
			Special2,
			//Animator Only:
			Step, //use hidden in animation calls
			dieEnd,
			Grounded
		}
	}
}
