/*
 * Scene-wide physics manager, reached as a singleton, that tracks every DynamicBody through their
 * static created and destroyed events and spreads each body's initial force to its contact
 * neighbours every physics step. Each FixedUpdate clears applied forces, propagates non-negligible
 * initial forces recursively with per-body mitigation, clears the initial forces, then lets each
 * body keep its forces going. It also owns global gravity: flipping it while updating the player's
 * and objects' above-bounds behaviour, or blending it to a new direction and strength over
 * gravitySlerpTime. Its friction constants are read by PhysicController's damping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.CorgiEngine;

/// <summary>
/// Controller to globaly manager gravity and all physic object set in scene.
/// </summary>
public class PhysicEvents : Renvevo.Singleton<PhysicEvents>
{
    public const float REFERENCE_DAMAGE = 50f;
    /// <summary>
    /// Multiplier per physics step for airborne objects: speed falls to about 45% after 80 steps,
    /// since 0.99^80 ≈ 0.45.
    /// </summary>
    public const float AIR_FRICTION = 0.99f;
    /// <summary>
    /// Multiplier per step for levitating objects: speed roughly halves in 7 steps, since 0.9^7 ≈
    /// 0.48.
    /// </summary>
    public const float LEVITATION_FRICTION = 0.9f;

    /// <summary>
    /// Cast from the int type passed to ChangeGlobalGravity; the strengths come from the fields
    /// below.
    /// </summary>
    public enum GravityType { Lunar = 0, Normal = 1, Strong = 2 };

    public const int DOWN_DIRECTION = 0;
    public const int RIGHT_DIRECTION = 1;
    public const int TOP_DIRECTION = 2;
    public const int LEFT_DIRECTION = 3;

    /// <summary>
    /// Gravity magnitudes for ChangeGlobalGravity; NORMAL_GRAVITY also defines the downward gravity
    /// that ResetGravity restores and IsGravityInDefaultOrientation checks.
    /// </summary>
    public float NORMAL_GRAVITY = 80f;
    public float LUNAR_GRAVITY = 10f;
    public float STRONG_GRAVITY = 120f;

    public GameObject explosionPrefab;
    public GameObject repulsoMaximaPrefab;
    public GameObject rocketPrefab;
    public GameObject blackHolePrefab;

    /// <summary>
    /// Maps the elapsed fraction of gravitySlerpTime, from 0 to 1, to the blend factor in
    /// SlerpGravity.
    /// </summary>
    public AnimationCurve slerpCurve;
    public PhysicsMaterial2D defaultMaterial;

    /// <summary>
    /// Magnitude at or below which a force counts as zero: weaker initial forces are skipped, and
    /// propagation stops once a transmitted force falls this low.
    /// </summary>
    public float mitigationZeroSmooth = 0.05f;

    public float gravitySlerpTime = 0.5f;

    /// <summary>
    /// Handle of the running SlerpGravity so StopGlobalGravityShift can cancel it.
    /// </summary>
    private Coroutine switchGravity;
    /// <summary>
    /// Set for 0.1 s by SwitchGravity, and cleared when SlerpGravity finishes.
    /// </summary>
    public bool IsSwitchingGravity { get; private set; }
    public float OriginalFixedDeltaTime { get; private set; }

    private List<DynamicBody> bodyList = new List<DynamicBody>();

    protected void Start()
    {
        // The events are static, so bodies created before this Start runs are not in the list.
        DynamicBody.OnDynamicBodyCreated += AddDynamicBodyToList;
        DynamicBody.OnDynamicBodyDestroyed += RemoveDynamicBodyFromList;

        OriginalFixedDeltaTime = Time.fixedDeltaTime;
    }

    private void OnDestroy()
    {
        // Unsubscribing keeps the static events from calling this destroyed instance.
        DynamicBody.OnDynamicBodyCreated -= AddDynamicBodyToList;
        DynamicBody.OnDynamicBodyDestroyed -= RemoveDynamicBodyFromList;
    }

    private void FixedUpdate()
    {
        // Per step: zero applied forces, propagate, then zero initial forces so a source force
        // lasts one step unless reapplied; KeepForcesGoing runs last on every body.
        ResetAllForces();

        CalculateForcePropagation();

        ResetAllSourcesForces();

        for (int i = 0; i < bodyList.Count; i++)
        {
            bodyList[i].KeepForcesGoing();
        }
    }

    private void CalculateForcePropagation()
    {
        foreach (DynamicBody body in bodyList)
        {
            if (body.initialForces.magnitude <= mitigationZeroSmooth)
                continue;

            // force initiale ne sert qu' la rcurance pour calculer les neighbours
            // normalContact :  nous simulons la normal a la surface de contact neighbours-DynamicBody
            RecurcivePropagation(body, body.initialForces, -body.initialForces);

            // Visited flags are cleared after each source so every source can reach every body;
            // forces from several sources add up in appliedForces.
            foreach (DynamicBody b in bodyList)
            {
                b.recurciveCheck = false;
            }
        }
    }

    private void RecurcivePropagation(DynamicBody body, Vector2 forceToPropagate, Vector2 normalContact)
    {
        // The body reduces what it passes on; the result is added to its own applied force and
        // becomes the input for its neighbours.
        Vector2 transmitForce = body.MitigateForceTransmission(forceToPropagate, normalContact);
        body.appliedForces += transmitForce;
        // Marking visited keeps cycles in the contact graph from recursing forever.
        body.recurciveCheck = true;

        if (transmitForce.magnitude <= mitigationZeroSmooth)
            return;

        // Neighbours are collected and marked before any recursion, so one body is reached at most
        // once per source even through several paths.
        List<Neighbour> nextToTransfer = new List<Neighbour>();

        foreach (KeyValuePair<int, Neighbour> pair in body.contactList)
        {
            if (!pair.Value.body.recurciveCheck)
            {
                nextToTransfer.Add(pair.Value);
                pair.Value.body.recurciveCheck = true;
            }
        }

        foreach (Neighbour neighbour in nextToTransfer)
        {
            // The neighbour's contactMedianePoint fills the normal-contact slot.
            RecurcivePropagation(neighbour.body, transmitForce, neighbour.contactMedianePoint);
        }
    }

    private void ResetAllForces()
    {
        foreach (DynamicBody body in bodyList)
        {
            body.appliedForces = Vector2.zero;
        }
    }

    private void ResetAllSourcesForces()
    {
        foreach (DynamicBody body in bodyList)
        {
            body.initialForces = Vector2.zero;
        }
    }

    /// <summary>
    /// Function which invert gravity for physic objects affected.
    /// </summary>
    public void SwitchGravity()
    {
        // Only the objects in objectInstance[2] of the level data are scanned; each one with
        // PlayerBounds gets the same rule as the player.
        int count = Settings.levelData.objectInstance[2].Count;

        GameManager.Player.StopVelocityIfJumping();
        // Flips gravity instantly; afterwards a positive y means gravity points up, and leaving
        // through the top kills.
        Physics2D.gravity *= -1f;

        GameManager.Player.GetComponent<PlayerBounds>().Above =
            Physics2D.gravity.y > 0f ? PlayerBounds.BoundsBehavior.Kill : PlayerBounds.BoundsBehavior.Nothing;

        for (int i = 0; i < count; i++)
        {
            PlayerBounds bounds = Settings.levelData.objectInstance[2][i].obj.GetComponent<PlayerBounds>();

            if (bounds != null)
            {
                bounds.Above =
                    Physics2D.gravity.y > 0f ? PlayerBounds.BoundsBehavior.Kill : PlayerBounds.BoundsBehavior.Nothing;
            }
        }

        // Stays set for 0.1 s until StopGravitySwitch clears it.
        IsSwitchingGravity = true;
        StartCoroutine(StopGravitySwitch());
    }

    private IEnumerator StopGravitySwitch()
    {
        yield return new WaitForSeconds(0.1f);
        IsSwitchingGravity = false;
    }

    public void ChangeGlobalGravity(int type, int direction)
    {
        // An unknown direction keeps the vector at zero and an unknown type keeps power at 0, so
        // the target gravity is zero in either case.
        Vector2 directionConvert = Vector2.zero;

        switch (direction)
        {
            case DOWN_DIRECTION:
                {
                    directionConvert = Vector2.up;
                    break;
                }

            case RIGHT_DIRECTION:
                {
                    directionConvert = Vector2.right;
                    break;
                }

            case TOP_DIRECTION:
                {
                    directionConvert = Vector2.down;
                    break;
                }

            case LEFT_DIRECTION:
                {
                    directionConvert = Vector2.left;
                    break;
                }
        }

        float power = 0;

        switch ((GravityType)type)
        {
            case GravityType.Lunar:
                {
                    power = LUNAR_GRAVITY;
                    break;
                }

            case GravityType.Normal:
                {
                    power = NORMAL_GRAVITY;
                    break;
                }

            case GravityType.Strong:
                {
                    power = STRONG_GRAVITY;
                    break;
                }

        }

        // Blends from the current gravity to the target; the handle is kept for
        // StopGlobalGravityShift.
        switchGravity = StartCoroutine(SlerpGravity(Physics2D.gravity, directionConvert.normalized * power));
    }

    private IEnumerator SlerpGravity(Vector2 from, Vector2 to)
    {
        float count = 0;

        while (count < gravitySlerpTime)
        {
            // Linear blend weighted by slerpCurve at the elapsed fraction; with gravitySlerpTime
            // 0.5, at 0.25 s the curve is sampled at 0.5.
            Physics2D.gravity = Vector2.Lerp(from, to, slerpCurve.Evaluate(count / gravitySlerpTime));

            count += Time.deltaTime;

            yield return null;
        }

        IsSwitchingGravity = false;
    }

    public void StopGlobalGravityShift()
    {
        // Cancels the blend if one was started, then snaps to the default downward gravity.
        if (switchGravity != null) StopCoroutine(switchGravity);
        ResetGravity();
    }

    private void ResetGravity()
    {
        Physics2D.gravity = new Vector2(0, -NORMAL_GRAVITY);
    }

    public bool IsGravityInDefaultOrientation()
    {
        // Exact float comparison, so only gravity of exactly (0, -NORMAL_GRAVITY), as ResetGravity
        // sets it, counts as default.
        return Physics2D.gravity.x == 0 && Physics2D.gravity.y == -NORMAL_GRAVITY;
    }

    private void AddDynamicBodyToList(DynamicBody dynamicBody)
    {
        // Called from DynamicBody's static creation event.
        bodyList.Add(dynamicBody);
    }

    private void RemoveDynamicBodyFromList(DynamicBody dynamicBody)
    {
        // Called from the destruction event, so destroyed bodies drop out of propagation.
        bodyList.Remove(dynamicBody);
    }
}
