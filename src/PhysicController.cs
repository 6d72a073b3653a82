/*
 * Runs an object either under Unity rigidbody physics or under a CorgiController-driven simulated
 * mode, adding and toggling the helper components each mode needs. Awake picks the mode, fills in
 * missing components and colliders and calls TogglePhysicComponents; Start then pushes the
 * substance's physics material onto the rigidbody and colliders. FixedUpdate copies the current
 * velocity into a shared field and, in UNITY mode, applies air or levitation damping and refreshes
 * mass and gravity scale. Collisions feed damage: impacts derive it from the other controller's
 * mass and speed, reduced by the substance's solidity and resistance, and lasting contact with a
 * DynamicBody runs compression and contrition checks on a cooldown. The public toggles switch
 * mode, levitation, friction, gravity and interactivity at runtime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.CorgiEngine;
using Assets.Materials.physics;
using CharacterControl.Renvevo;

/// <summary>
/// Universal controller for all physics objects.
/// </summary>
public class PhysicController : MonoBehaviour
{
    /// <summary>
    /// SIMULATED is 1 and UNITY is 2; most methods branch on these two values.
    /// </summary>
    public enum PhysicMode { SIMULATED = 1, UNITY };

    /// <summary>
    /// Awake sets up components for this value, so change it at runtime only through
    /// ChangePhysicMode, which swaps components before assigning it.
    /// </summary>
    public PhysicMode ActiveMode = PhysicMode.UNITY;

    /// <summary>
    /// Set by TogglePhysicComponents to the active mode's collider; it stays null until Awake has
    /// run, so ToggleFriction, ContritionTest and IsTouching must run after Awake.
    /// </summary>
    [HideInInspector]
    public Collider2D ActiveCollider { get; private set; }

    /// <summary>
    /// Layer index looked up by name at the end of Awake; IsTouching uses it to pick the
    /// distance-based test. NameToLayer returns -1 when no such layer exists.
    /// </summary>
    private int NO_COLLISION_WITH_CHARACTERS_LAYER;

    /// <summary>
    /// Allow or disallow the possibility to swtich physic equipment and material.
    /// </summary>
    public bool CanSwitchToUnityPhysics;

    [Header("Presets")]
    [Space(5)]
    public Collider2D unityPhysicsCollider;
    /// <summary>
    /// Collider for SIMULATED mode; when the two presets differ, TogglePhysicComponents enables
    /// only the active one, except that a trigger here stays enabled in both modes.
    /// </summary>
    public Collider2D simulatedPhysicsCollider;

    [Space(15), Header("Global Physic"), Space(5), Range(1f, 10000f)]
    public int health = 100;
    [Range(0.1f, 10000)]
    public float mass = 1f;

    [Space(5), Header("Dev"), Space(5)]
    public bool logTracer;

    /// <summary>
    /// True while the red DrawDamage flash runs; it stops TakeDamage from starting overlapping
    /// flashes and tells OnDisable to restore the sprite color.
    /// </summary>
    protected bool damaged = false;

    [Space(5), Header("Material property"), Space(5), SerializeField]
    protected Substance _substance = new Substance();

    /// <summary>
    /// When false, collisions still track contacts but deal no impact, compression or contrition
    /// damage; DisableInteractivity sets it together with rigidbody kinematics.
    /// </summary>
    public bool isInteractive = true;

    /// <summary>
    /// Correspond to the corresponding objet physic material.
    /// </summary>
    [HideInInspector]
    public Substance substance
    {
        get { return _substance; }
        // Assigning through the property re-applies the material right away; it needs Awake to
        // have run, since SetAllPhysicValue uses myRigidbody.
        set
        {
            _substance = value;
            SetAllPhysicValue();
        }
    }

    /// <summary>
    /// False if this physic object is levitating around the scene.
    /// </summary>
    [Space(15), Header("Property Physic"), Space(5), SerializeField]
    public bool isGravityImpacted = true;

    /// <summary>
    /// Written to the rigidbody each FixedUpdate in UNITY mode while gravity impact is on;
    /// otherwise the rigidbody scale is forced to 0. A negative value reverses the pull.
    /// </summary>
    [Space(15), Header("Reaction Physic"), Space(5)]
    [Range(-1f, 10f)]
    public float gravityScale = 1f;

    /// <summary>
    /// Force component for UNITY mode; Awake and ChangePhysicMode add it when missing, and
    /// switching to SIMULATED destroys it.
    /// </summary>
    [HideInInspector]
    public PhysicBody physicBody;
    /// <summary>
    /// Counterpart for SIMULATED mode; added on entering that mode and destroyed when switching to
    /// UNITY.
    /// </summary>
    [HideInInspector]
    public SimulatedBody simulatedBody;
    [HideInInspector]
    public DynamicBody dynamicBody;
    /// <summary>
    /// Fetched in Awake and added there in UNITY mode if absent; SIMULATED mode makes it kinematic
    /// rather than removing it.
    /// </summary>
    [HideInInspector]
    public Rigidbody2D myRigidbody;

    /// <summary>
    /// Extra mass from scaling, recomputed every frame in Update.
    /// </summary>
    [HideInInspector]
    public float scaledMass;

    /// <summary>
    /// Whether gravity acts in UNITY mode; FixedUpdate turns it into the rigidbody gravity scale.
    /// SetGravityImpact changes it only when isGravityImpacted is true, while ToggleGravity and
    /// ChangePhysicMode write it directly.
    /// </summary>
    private bool currentGravityImpact;
    /// <summary>
    /// True if this objet is levitating in the scene.
    /// </summary>
    public bool IsLevitating { get; private set; }


    // SIMULATED
    [HideInInspector]
    public CanTakeDamage hp;
    /// <summary>
    /// Moves the object in SIMULATED mode; fetched in Awake or created by
    /// SetSimulatedPhysicController, and TogglePhysicComponents enables it only in that mode.
    /// </summary>
    [HideInInspector]
    public CorgiController controller;

    // COMMON
    [HideInInspector]
    public Vector2 velocity;

    /// <summary>
    /// Angle limit in degrees used by OnCollisionStay2D: the pushing force must point within 30° of
    /// the direction toward this object, and this object must be nearly still or moving more than
    /// 30° away from the force.
    /// </summary>
    private static float angleContritionAccept = 30;

    /// <summary>
    /// Seconds DelayContrition blocks further contrition and compression damage after either one
    /// hits.
    /// </summary>
    [HideInInspector]
    public float contritionDamageCD = 0.5f;
    /// <summary>
    /// Factor in CompressionTest: damage fires when the summed extents times this value exceed the
    /// distance between the two centers.
    /// </summary>
    [HideInInspector]
    public float contritionStep = 0.2f;
    /// <summary>
    /// Cleared by DelayContrition for the cooldown; OnDisable sets it back because
    /// StopAllCoroutines would otherwise leave it false for good.
    /// </summary>
    [HideInInspector]
    protected bool canTakeContritionDamage = true;

    /// <summary>
    /// Base awake method for all Physic Controllers.
    /// </summary>
    protected void Awake()
    {
        // Fetched first because both mode branches and TogglePhysicComponents use these
        // components.
        myRigidbody = GetComponent<Rigidbody2D>();
        controller = GetComponent<CorgiController>();
        // Copy of the Inspector flag; runtime gravity toggles change only this copy.
        currentGravityImpact = isGravityImpacted;

        if (ActiveMode == PhysicMode.UNITY)
        {
            if (unityPhysicsCollider == null)
            {
                // Only logged, so setup continues and ActiveCollider can end up null.
                Debug.LogError("you must provide a collider for UnityPhysics on the object prefab " + gameObject.name);
            }

            // Added only when not already referenced, so an assigned component is kept.
            if (physicBody == null)
            {
                physicBody = gameObject.AddComponent<PhysicBody>();
            }

            if (myRigidbody == null)
            {
                myRigidbody = gameObject.AddComponent<Rigidbody2D>();
            }

            // TogglePhysicComponents dereferences controller, so a CorgiController must already be
            // on the object here.
            TogglePhysicComponents(PhysicMode.UNITY);
        }
        else if (ActiveMode == PhysicMode.SIMULATED)
        {
            hp = GetComponent<CanTakeDamage>(); // used for playerblcoks only

            // Only when that component exists is health seeded from it; a Health component's
            // InitialHealth then takes precedence.
            if (hp != null)
            {
                health = hp.CurrentHealth;

                if (GetComponent<MoreMountains.CorgiEngine.Health>() != null)
                    health = GetComponent<MoreMountains.CorgiEngine.Health>().InitialHealth;
            }


            if (simulatedPhysicsCollider == null)
            {
                Debug.LogError("you must provide a collider for SimulatedPhysics on this object prefab " + gameObject.name);
            }

            if (unityPhysicsCollider == null)
            {
                // With one shared collider the presets are equal, so TogglePhysicComponents keeps
                // it enabled in both modes and a later switch to UNITY still has a collider.
                unityPhysicsCollider = simulatedPhysicsCollider;
            }

            // Must come before TogglePhysicComponents, which enables the controller.
            SetSimulatedPhysicController();

            if (simulatedBody == null)
            {
                simulatedBody = gameObject.AddComponent<SimulatedBody>();
            }

            TogglePhysicComponents(PhysicMode.SIMULATED);
        }

        NO_COLLISION_WITH_CHARACTERS_LAYER = LayerMask.NameToLayer("NoCollisionWithCharacters");
    }

    /// <summary>
    /// Destroys the current dynamicBody only when its type differs from T; a component of type T is
    /// added on every call, and the as-cast gives null if T is not a DynamicBody.
    /// </summary>
    private void SetDynamicBody<T>() where T : Component
    {
        if (dynamicBody != null && dynamicBody.GetType() != typeof(T))
        {
            Destroy(dynamicBody);
        }
        dynamicBody = gameObject.AddComponent<T>() as DynamicBody;
    }

    /// <summary>
    /// Function which set all the physic information on all type of physic controller.
    /// </summary>
    void Start()
    {
        // Runs after every Awake, so myRigidbody is set by then.
        SetAllPhysicValue();
    }

    void Update()
    {
        // Mass times the absolute area factor of the scale, minus mass itself. Example: mass 2 at
        // scale (2, 1.5) gives 2 * 3 - 2 = 4, so the rigidbody mass becomes 6; scale 1 gives 0,
        // and scales below 1 give a negative extra.
        scaledMass = mass * Mathf.Abs(transform.localScale.x * transform.localScale.y) - mass;
    }

    /// <summary>
    /// Apply friction and update velocity, mass and gravity scale for all type of controller.
    /// </summary>
    void FixedUpdate()
    {
        if (ActiveMode == PhysicMode.SIMULATED)
        {
            // In SIMULATED mode only the shared velocity is refreshed; no damping, mass or gravity
            // is applied here.
            velocity = controller.Speed;
        }
        else if (ActiveMode == PhysicMode.UNITY)
        {
            // Damping is skipped while physicBody reports a constant force.
            if (!physicBody.IsConstantForceApplied)
            {
                if (IsLevitating)
                {
                    // No damping during the ElevateLevitatingObject lift, so the short upward push
                    // can act; otherwise a levitating object keeps 90% of its velocity per step.
                    if (!isElevating)
                    {
                        myRigidbody.velocity *= PhysicEvents.LEVITATION_FRICTION;
                    }
                }
                else
                {
                    // The dot is exactly 0 for motion perpendicular to gravity and for zero
                    // velocity, since a normalized zero vector is zero; such motion is not
                    // air-damped.
                    bool movesAlongGravity = (Vector2.Dot(myRigidbody.velocity.normalized, Physics2D.gravity.normalized) == 0) ? false : true;
                    // Air friction applies only with no current contacts, that is while airborne
                    // and moving with some component along gravity.
                    if (collidingEntities.Count == 0  && movesAlongGravity)
                    {
                        myRigidbody.velocity *= PhysicEvents.AIR_FRICTION;
                    }
                }
            }

            // Refreshed every step because other controllers read it for impact damage and
            // contrition checks.
            velocity = myRigidbody.velocity;
            myRigidbody.mass = mass + scaledMass;
            // Gravity is zeroed, not scaled, while gravity impact is off, for example during
            // levitation.
            myRigidbody.gravityScale = currentGravityImpact ? gravityScale : 0;
        }
    }

    protected void OnDisable()
    {
        // Stopping coroutines can cut DrawDamage, ElevateLevitatingObject and DelayContrition
        // midway, so the sprite color and the flags they would have reset are restored here.
        StopAllCoroutines();
        if (damaged && damageRenderer != null) damageRenderer.color = damagePreset;
        damaged = false;
        canTakeContritionDamage = true;
        isElevating = false;
    }

    private SpriteRenderer damageRenderer;
    private Color damagePreset;

    /// <summary>
    /// Colliders currently in contact, free of duplicates; empty means airborne for air friction,
    /// and ToggleLevitation uses it to tell whether the object is resting on something.
    /// </summary>
    List<Collider2D> collidingEntities = new List<Collider2D>();

    void OnCollisionEnter2D(Collision2D coll)
    {
        if (!collidingEntities.Contains(coll.collider))
        {
            collidingEntities.Add(coll.collider);
        }

        // Contacts are tracked before this return so non-interactive objects still know when they
        // touch something.
        if (!isInteractive) return;

        // check if we collide with a block and not something else
        if (coll.gameObject.GetComponent<PhysicController>() != null)
        {
            // Another PhysicController supplies the mass and velocity that set the impact damage.
            TakeDamageFromImpact(coll, coll.gameObject.GetComponent<PhysicController>());
        }
        else
        {
            // Any other collider gives a base of 0, which deals damage only when (0 - solidity) *
            // resistanceCoef is positive.
            TakeDamageFromImpact(coll);
        }
    }

    void OnCollisionExit2D(Collision2D coll)
    {
        collidingEntities.Remove(coll.collider);
    }

    public void TakeSimpleDamage(float pDamage)
    {
        // Zero and negative amounts are dropped, such as RelativeDamage results for forces under
        // the substance's solidity with a positive coefficient.
        if (pDamage <= 0) return;
        TakeDamage(pDamage);
    }

    /// <summary>
    /// Generate damage informations and call take damage with his informations.
    /// </summary>
    /// <param name="coll"></param>
    /// <param name="other"></param>
    protected void TakeDamageFromImpact(Collision2D coll, PhysicController other = null)
    {
        // Only a PhysicController partner contributes base damage; anything else starts at 0.
        float damageReceived = other != null ? GetReceivedDamageFromOtherPhysic(other, coll) : 0;

        float damage = RelativeDamage(damageReceived);
        if (damage > 0)
            TakeDamage(damage);

        if (logTracer)
        {
            Debug.Log("pure : " + damageReceived + "  " + gameObject.name + "  velocity : " + coll.relativeVelocity.magnitude);

            Debug.Log("relative : " + damage + "  " + gameObject.name);
        }

        // In SIMULATED mode the CorgiController is pushed with 80% of the other object's velocity,
        // e.g. (10, 0) adds (8, 0); objects whose BlockManager has BrickInst.gravity equal to 2
        // get no push.
        if (ActiveMode == PhysicMode.SIMULATED && other != null)
        {
            if (GetComponent<BlockManager>() == null)
            {
                controller.AddForce(other.velocity * 0.8f);
            }
            else if (GetComponent<BlockManager>().BrickInst.gravity != 2)
            {
                controller.AddForce(other.velocity * 0.8f);
            }
        }
    }

    /// <summary>
    /// Send Damage for all type of physic controller.
    /// </summary>
    /// <param name="damage"></param>
    public void TakeDamage(float damage)
    {
        // SIMULATED: local health drops by the rounded amount (RoundToInt rounds 2.5 to 2), the
        // call below passes a fixed 1 whatever the damage, and no destruction happens here.
        if (ActiveMode == PhysicMode.SIMULATED)
        {
            health -= Mathf.RoundToInt(damage);
            if (hp != null)
                hp.TakeDamage(1, gameObject, false);
        }
        else if (ActiveMode == PhysicMode.UNITY)
        {
            // A Health component takes over entirely: it gets 1 per hit, and local health, the red
            // flash and destruction are skipped.
            if (GetComponent<Health>() != null)
            {
                GetComponent<Health>().TakeDamage(1, gameObject, false);
            }
            else
            {
                health -= Mathf.RoundToInt(damage);

                // One flash at a time; a hit during the 0.2 s flash still lowers health.
                if (!damaged)
                {
                    StartCoroutine(DrawDamage());
                }

                // Below 1 rather than equal to 0, so any rounded health of 0 or less destroys the
                // object.
                if (health < 1)
                {
                    OnHealthDown();
                }
            }
        }
    }

    /// <summary>
    /// Fonction to define when and how object take damage.
    /// </summary>
    /// <returns></returns>
    protected virtual IEnumerator DrawDamage()
    {
        // Set first so overlapping hits start no second flash; the renderer and original color are
        // stored so OnDisable can restore them if the coroutine is stopped.
        damaged = true;

        SpriteRenderer r = GetComponent<SpriteRenderer>();

        if (r == null)
        {
            r = GetComponentInChildren<SpriteRenderer>();
        }
        Color preset = r.color;
        damageRenderer = r;
        damagePreset = preset;
        r.color = Color.red;
        yield return new WaitForSeconds(0.2f);
        r.color = preset;
        damaged = false;
    }

    /// <summary>
    /// damage from other colliding object.
    /// </summary>
    /// <param name="collPhysic"></param>
    /// <param name="coll"></param>
    /// <returns></returns>
    protected float GetReceivedDamageFromOtherPhysic(PhysicController collPhysic, Collision2D coll)
    {
        // Both defined modes use the same formula; 0 comes back only for a value outside the enum.
        if (ActiveMode == PhysicMode.SIMULATED || ActiveMode == PhysicMode.UNITY)
        {
            // Momentum over 50: the other object at mass 10 moving at speed 5 gives 10 * 5 / 50 =
            // 1.
            return (collPhysic.mass * collPhysic.velocity.magnitude) / 50f;
        }

        return 0;
    }

    /// <summary>
    /// Resistance of this object to damage.
    /// </summary>
    /// <param name="damageBase"></param>
    /// <returns></returns>
    protected float RelativeDamage(float damageBase)
    {
        if (ActiveMode == PhysicMode.SIMULATED || ActiveMode == PhysicMode.UNITY)
        {
            // Solidity acts as a threshold and the rest is scaled: base 3, solidity 1, coefficient
            // 0.5 gives (3 - 1) * 0.5 = 1; a base below solidity turns negative and callers drop
            // it.
            return (damageBase - _substance.solidity) * _substance.resistanceCoef;
        }
        return 0;
    }

    /// <summary>
    /// activate or deactivate gravity on this object.
    /// </summary>
    /// <param name="b"></param>
    public void SetGravityImpact(bool b)
    {
        // Objects whose Inspector flag says no gravity never gain it here; every call clears
        // IsLevitating, which ToggleLevitation sets again right after calling this.
        if (isGravityImpacted) currentGravityImpact = b;
        if (IsLevitating) IsLevitating = false;
    }

    /// <summary>
    /// Set substance of this object from all type preset.
    /// </summary>
    /// <param name="substanceID"></param>
    public void SetSubstance(int substanceID)
    {
        // A null entry keeps the current substance but gives it a new instance of PhysicEvents'
        // default material.
        if (Substance.substanceList[substanceID] != null)
        {
            substance = Substance.substanceList[substanceID];
        }
        else
        {
            substance.materialPhysic = Instantiate(Renvevo.Singleton<PhysicEvents>.Instance.defaultMaterial);
        }
    }

    /// <summary>
    /// Switch the physic mode of this object, unity or simulated.
    /// </summary>
    /// <param name="PhysicModeToSwitch"></param>
    public void ChangePhysicMode(PhysicMode PhysicModeToSwitch)
    {
        if (PhysicModeToSwitch == PhysicMode.UNITY)
        {
            // The target mode's body component is ensured before TogglePhysicComponents hands it
            // to IABehaviour, and ActiveMode is assigned only at the end.
            Destroy(simulatedBody);

            if (physicBody == null)
            {
                physicBody = gameObject.AddComponent<PhysicBody>();
            }

            TogglePhysicComponents(PhysicMode.UNITY);

            // TogglePhysicComponents re-enables gravity only when the Inspector flag allows it;
            // this also resets the case where the flag is false but gravity was left on.
            if (currentGravityImpact != isGravityImpacted)
                currentGravityImpact = isGravityImpacted;
        }
        else if (PhysicModeToSwitch == PhysicMode.SIMULATED)
        {
            // The CorgiController must exist before TogglePhysicComponents enables it.
            SetSimulatedPhysicController();

            Destroy(physicBody);

            if (simulatedBody == null)
            {
                simulatedBody = gameObject.AddComponent<SimulatedBody>();
            }

            TogglePhysicComponents(PhysicMode.SIMULATED);
        }

        ActiveMode = PhysicModeToSwitch;
    }

    public void ToggleLevitation(bool levitate)
    {
        // Repeated calls with the same state return early, so forces are not stopped again.
        if (IsLevitating == levitate)
        {
            return;
        }

        if (ActiveMode == PhysicMode.UNITY)
        {
            // Read before forces stop and gravity changes: an object moving exactly sideways or
            // not at all while touching something counts as resting and gets the lift, whichever
            // way the toggle goes.
            bool perpendicularVelocity = Vector2.Dot(myRigidbody.velocity.normalized, Physics2D.gravity.normalized) == 0 && collidingEntities.Count != 0;

            physicBody.StopAllForces();

            // Levitating means no gravity, so gravity impact is set to the opposite of the
            // request.
            SetGravityImpact(!levitate);

            if (perpendicularVelocity)
            {
                StartCoroutine(ElevateLevitatingObject());
            }
        }
        else
        {
            simulatedBody.StopAllForces();
            // SIMULATED mode zeroes the CorgiController's gravity instead, restoring its default
            // scale when levitation ends.
            controller.GravityScale = levitate ? 0f : controller.DefaultParameters.gravityScale;
        }

        // Assigned last because SetGravityImpact above clears IsLevitating.
        IsLevitating = levitate;
    }

    public void ToggleFriction(bool disable)
    {
        if (disable == true)
        {
            // A new zero-friction material is created on each disabling call; re-enabling puts
            // back the substance's material.
            PhysicsMaterial2D newMat = new PhysicsMaterial2D();
            newMat.friction = 0;
            this.ActiveCollider.sharedMaterial = newMat;
        }
        else
        {
            this.ActiveCollider.sharedMaterial = substance.materialPhysic;
        }

        // Disabling and re-enabling the collider drops and rebuilds its contacts right after the
        // material change.
        ActiveCollider.enabled = false;
        ActiveCollider.enabled = true;
    }

    public void DisableColliders()
    {
        // Both presets may be the same collider; nothing here turns them back on, though a later
        // TogglePhysicComponents enables the active one.
        if (unityPhysicsCollider != null)
        {
            unityPhysicsCollider.enabled = false;
        }
        if (simulatedPhysicsCollider != null)
        {
            simulatedPhysicsCollider.enabled = false;
        }
    }

    public void ToggleGravity(bool disable)
    {
        if (ActiveMode == PhysicMode.SIMULATED)
        {
            // SIMULATED: only the CorgiController's gravity scale changes.
            controller.GravityScale = disable ? 0f : controller.DefaultParameters.gravityScale;
        }
        else if (ActiveMode == PhysicMode.UNITY)
        {
            // UNITY: the rigidbody follows through currentGravityImpact in FixedUpdate, and the
            // CorgiController's scale is set as well.
            currentGravityImpact = !disable;

            if (disable)
            {
                controller.GravityScale = 0f;
            }
            else
            {
                controller.GravityScale = controller.DefaultParameters.gravityScale;
            }
        }

        // Disabling gravity ends the levitation flag, so FixedUpdate stops applying levitation
        // damping.
        if (disable && IsLevitating)
        {
            IsLevitating = false;
        }
    }

    public void StopMovement()
    {
        // Zeroes rigidbody motion in either mode, then stops forces on whichever body components
        // still exist, since ChangePhysicMode destroys one of them.
        myRigidbody.velocity = Vector2.zero;
        myRigidbody.angularVelocity = 0f;
        if (simulatedBody != null) simulatedBody.StopAllForces();
        if (physicBody != null) physicBody.StopAllForces();
    }

    public void DisableInteractivity(bool state)
    {
        // Passing true freezes the object: no collision damage, a kinematic rigidbody and no
        // motion; false reverses the first two but leaves velocity at zero.
        this.isInteractive = !state;
        this.myRigidbody.isKinematic = state;
        this.myRigidbody.velocity = Vector2.zero;
        this.myRigidbody.angularVelocity = 0f;
    }

    public void ChangeScale(Vector2 newScale)
    {
        // Tweens the scale over 1 second with iTween; Update recomputes scaledMass every frame, so
        // mass follows the animation.
        iTween.ScaleTo(gameObject, (Vector3)newScale, 1);
    }

    public bool IsTouching(PhysicController otherObject)
    {
        // hard fix, because overall collider problems
        if (myRigidbody.isKinematic || otherObject.gameObject.layer == NO_COLLISION_WITH_CHARACTERS_LAYER)
        {
            // For a kinematic self or a partner on that layer, this object's CorgiController box
            // collider is measured against the other's active collider, counting gaps under 0.01
            // units as touching; otherwise Collider2D.IsTouching decides from contacts.
            return IsTouching(controller.boxCollider, otherObject.ActiveCollider, 0.01f);
        }

        return ActiveCollider.IsTouching(otherObject.ActiveCollider);
    }

    public void ResetLevitateState()
    {
        // Clears only the flags; gravity and running forces are left as they are.
        IsLevitating = false;
        isElevating = false;
    }

    /// <summary>
    /// base physic control for all type when his health is 0 or less.
    /// </summary>
    protected void OnHealthDown()
    {
        // Only UNITY mode destroys the object; SIMULATED objects are not removed here.
        if (ActiveMode == PhysicMode.UNITY)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Function to set Physics material to all colliders and rigidbody.
    /// </summary>
    private void SetAllPhysicValue()
    {
        // Requires the rigidbody to be set; a missing collider is skipped.
        myRigidbody.sharedMaterial = _substance.materialPhysic;
        // The same material asset is assigned to the rigidbody and both colliders; a missing
        // collider is skipped.
        if (unityPhysicsCollider != null) unityPhysicsCollider.sharedMaterial = _substance.materialPhysic;
        if (simulatedPhysicsCollider != null) simulatedPhysicsCollider.sharedMaterial = _substance.materialPhysic;
    }

    /// <summary>
    /// Configure physic components set on the object for one mode or another.
    /// </summary>
    /// <param name="physicMode"></param>
    private void TogglePhysicComponents(PhysicMode physicMode)
    {
        bool simulated = physicMode == PhysicMode.SIMULATED;

        // SIMULATED hands movement to the enabled CorgiController and makes the rigidbody
        // kinematic so Unity physics stops moving it; UNITY does the reverse.
        controller.enabled = simulated;
        myRigidbody.isKinematic = simulated;

        IABehaviour iaBehaviour = GetComponent<IABehaviour>();

        // IABehaviour is added when absent and pointed at the chosen mode's body component, so its
        // _controller follows every mode switch.
        if (iaBehaviour == null)
        {
            iaBehaviour = gameObject.AddComponent<IABehaviour>();
        }

        if (simulated)
        {
            // Seeded at once so readers before the next FixedUpdate see the new mode's velocity.
            velocity = controller.Speed;
            iaBehaviour._controller = simulatedBody;
            ActiveCollider = simulatedPhysicsCollider;
            // Restores the default gravity, clearing a zero left by levitation or ToggleGravity.
            controller.GravityScale = controller.DefaultParameters.gravityScale;
        }
        else
        {
            velocity = myRigidbody.velocity;
            iaBehaviour._controller = physicBody;
            ActiveCollider = unityPhysicsCollider;
            // Re-applies gravity impact from the Inspector flag; this also clears IsLevitating.
            SetGravityImpact(isGravityImpacted);
        }

        // Shared or missing presets: just make sure the active one is on. Example: with only a
        // simulated collider, Awake copies it into unityPhysicsCollider, the two are equal and it
        // stays enabled in both modes.
        if (unityPhysicsCollider == simulatedPhysicsCollider || unityPhysicsCollider == null || simulatedPhysicsCollider == null)
        {
            ActiveCollider.enabled = true;
        }
        else
        {
            // Distinct presets: only the active mode's collider is on, except that a trigger
            // simulated collider stays on in UNITY mode too.
            unityPhysicsCollider.enabled = !simulated;
            simulatedPhysicsCollider.enabled = simulated || simulatedPhysicsCollider.isTrigger;
        }
    }

    private void SetSimulatedPhysicController()
    {
        // A CorgiController is built only when none exists, with fresh default parameters and a
        // mask holding just the Platforms layer bit, e.g. layer index 8 gives 1 << 8 = 256.
        if (controller == null)
        {
            controller = gameObject.AddComponent<CorgiController>();

            controller.DefaultParameters = new CorgiControllerParametersV1();

            LayerMask mask = new LayerMask();
            mask = (1 << LayerMask.NameToLayer("Platforms"));

            controller.PlatformMask = mask;
        }
    }

    /// <summary>
    /// True while ElevateLevitatingObject lifts the object; FixedUpdate skips levitation damping
    /// meanwhile, and OnDisable and ResetLevitateState clear it.
    /// </summary>
    bool isElevating = false;

    private IEnumerator ElevateLevitatingObject()
    {
        isElevating = true;
        // Applies a force of length 2 opposite to gravity through physicBody with a 0.5 argument,
        // then after 0.5 s clears the flag and stops all forces.
        physicBody.SetForce(-Physics2D.gravity.normalized * 2, 0.5f, Space.World);

        yield return new WaitForSeconds(0.5f);
        isElevating = false;
        physicBody.StopAllForces();
    }

    private void OnCollisionStay2D(Collision2D collision)
    {
        // normally the bricks are collidings with friction
        if (canTakeContritionDamage == false || isInteractive == false) return;

        // Only partners with a DynamicBody are checked; its appliedForces holds what PhysicEvents
        // propagated to it this physics step.
        DynamicBody dynamicBody = collision.gameObject.GetComponent<DynamicBody>();

        if (dynamicBody != null)
        {
            // Compression is tested on every qualifying contact, before the direction checks, and
            // can start the cooldown by itself.
            CompressionTest(collision);

            // Points from the pushing body to this object.
            Vector2 directionCenter = transform.position - dynamicBody.transform.position;

            float angleForceToPosition = Vector2.Angle(dynamicBody.appliedForces, directionCenter.normalized);
            float angleForceToVelocity = Vector2.Angle(dynamicBody.appliedForces, velocity);

            // Example: a pusher on the left with force (10, 0) and this object to its right gives
            // 0°, within the limit; if this object moves at (0, 3), 90° from the force, it still
            // qualifies.
            if (angleForceToPosition < angleContritionAccept)
            {
                if (velocity.magnitude < 0.5f || angleForceToVelocity > angleContritionAccept)
                {
                    ContritionTest(dynamicBody.appliedForces);
                }
            }
        }
    }

    private void ContritionTest(Vector2 force)
    {
        // Ray length is just over half the box diagonal, so it reaches slightly past this
        // collider's edge; a 1.98 by 1.98 box gives (1, 1), about 1.41.
        float distance = new Vector2(ActiveCollider.bounds.size.x / 1.98f, ActiveCollider.bounds.size.y / 1.98f).magnitude;
        Debug.DrawRay(ActiveCollider.bounds.center, force.normalized * distance, Color.red, 0.5f);

        int previousLayer = ActiveCollider.gameObject.layer;
        // Layer 2 is Unity's built-in Ignore Raycast layer, which default raycasts skip, so the
        // ray ignores this object and only finds what lies beyond it.
        ActiveCollider.gameObject.layer = 2;

        RaycastHit2D hit = Physics2D.Raycast(ActiveCollider.bounds.center, force.normalized, distance);

        if (hit)
        {
            // Something blocks the far side, so the object is squeezed: damage is the push
            // magnitude reduced by RelativeDamage, and the cooldown starts.
            TakeSimpleDamage(RelativeDamage(force.magnitude));
            StartCoroutine(DelayContrition());
        }

        // Restored right after the single raycast, so the layer change never outlasts this call.
        ActiveCollider.gameObject.layer = previousLayer;
    }

    private IEnumerator DelayContrition()
    {
        // Blocks both contrition and compression damage for contritionDamageCD seconds.
        canTakeContritionDamage = false;
        yield return new WaitForSeconds(contritionDamageCD);
        canTakeContritionDamage = true;
    }

    private void OnDrawGizmos()
    {
        // Draws the active collider's center only while logTracer is on.
        if (!logTracer)
            return;

        Gizmos.color = Color.yellow;

        if (ActiveCollider != null)
        {
            Gizmos.DrawSphere(ActiveCollider.bounds.center, 0.25f);
        }
    }

    private void CompressionTest(Collision2D collision)
    {
        // In this object's callback, collider is the other object and otherCollider is this one;
        // each closest point lies on one's bounds toward the other's center.
        Vector3 closestpoint = collision.collider.bounds.ClosestPoint(collision.otherCollider.bounds.center);
        Vector3 closestpointbis = collision.otherCollider.bounds.ClosestPoint(collision.collider.bounds.center);

        Vector2 A = new Vector2(collision.collider.bounds.center.x, collision.collider.bounds.center.y);
        Vector2 B = new Vector2(collision.otherCollider.bounds.center.x, collision.otherCollider.bounds.center.y);
        Vector2 D1 = new Vector2(closestpoint.x, closestpoint.y);
        Vector2 D2 = new Vector2(closestpointbis.x, closestpointbis.y);

        // V0 and V1 run from each closest point back to its own center, giving each object's
        // extent along the line joining the centers; V2 is the center-to-center distance.
        Vector2 V0 = A - D1;
        Vector2 V1 = B - D2;
        Vector2 V2 = A - B;

        float sumOfColl = V0.magnitude + V1.magnitude;

        if (logTracer)
        {
            Debug.DrawLine(A, D1, Color.blue, 0.1f);
            Debug.DrawLine(B, D2, Color.blue, 0.1f);

            Debug.DrawLine(A, B, Color.red, 0.1f);
        }

        // Fires when the centers are close relative to the objects' size. Example: two unit boxes
        // side by side have extents 0.5 + 0.5 = 1 and center distance 1; with step 0.2 it fires
        // only once the centers are under 0.2 apart.
        if (sumOfColl * contritionStep > V2.magnitude)
        {
            // A fixed 5 damage, bypassing substance resistance, followed by the shared cooldown.
            TakeDamage(5);
            StartCoroutine(DelayContrition());
        }
    }

    private void OnMouseDown()
    {
    }

    public static bool IsTouching(Collider2D first, Collider2D other, float max = 0.01f)
    {
        // Distance is negative when the colliders overlap, so overlap counts as touching; an
        // invalid result counts as not touching.
        ColliderDistance2D dist = first.Distance(other);

        if (!dist.isValid) return false;

        return dist.distance < max;
    }
}
