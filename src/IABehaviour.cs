/*
 * Drives a level entity from block-program actions: moving, turning, jumping, hanging, throwing,
 * shooting, spawning objects and showing dialogs or emoticons. It works through sibling
 * components: DynamicBody, PhysicController, BlockManager and an optional EnemyBehavior. Start
 * caches those siblings and records the initial facing, and initIA (run again by Enable after the
 * first time) resets direction and start position from the current scale and transform. Move
 * applies a constant force and schedules a timed stop; each stop is tracked by issuing block and
 * axis, so a repeated command from the same block replaces its pending timer. Facing is the sign
 * of localScale.x, and _direction has to be kept in step with it whenever the facing is inverted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Interfaces;
using Renvevo.Utilities;
using Renvevo.Level;
using MoreMountains.CorgiEngine;
using I2.Loc;

/// <summary>
/// Component that turns block actions into movement, physics and effects on this GameObject; most
/// public methods are single actions that act on siblings cached in Start and initIA.
/// </summary>
public class IABehaviour : MonoBehaviour, IReinitializable
{
    #region attribute
    /// <summary>
    /// Projectile prefab loaded from Resources in initIA, chosen by whether the GameObject name
    /// contains "Rocket"; DoDefaultShoot instantiates it.
    /// </summary>
    private Projectile Projectile;
    /// <summary>
    /// Facing captured in Start before initIA runs; initIA compares the current facing against it
    /// to restore the starting orientation on reinitialization.
    /// </summary>
    [HideInInspector] public bool isStartingFliped;
    /// <summary>
    /// Facing is read from the sign of localScale.x: a negative x scale means flipped.
    /// InverseFacing is the only method here that changes it.
    /// </summary>
    public bool isFliped { get { return transform.localScale.x < 0f; } }
    public bool IsDead;
    /// <summary>
    /// Multiplier for the forces applied by Move and the value passed along to AddConstantForce;
    /// SetSpeed overwrites it, so it affects every later Move.
    /// </summary>
    public float Speed = 1f;
    /// <summary>
    /// CanSee compares seeingDistance squared against its distance argument, so that argument is a
    /// squared distance; seeingAngle is the largest angle in degrees allowed between the look
    /// direction and the front.
    /// </summary>
    public float seeingDistance = 12f, seeingAngle = 45f;
    /// <summary>
    /// Used only when there is no EnemyBehavior; if left unassigned, MoveObject fills it with the
    /// first Animator found in the children.
    /// </summary>
    public Animator animator;
    /// <summary>
    /// Objects cloned by InvokeObject. Created lazily by SetModeSpawnedObject, so it stays null
    /// until the first spawn; Enable destroys every entry.
    /// </summary>
    private List<GameObject> mySpawnedList;
    /// <summary>
    /// Assigned in initIA, so Move, Jump, SetSpeed and the other force methods depend on initIA
    /// having run.
    /// </summary>
    public DynamicBody _controller;
    /// <summary>
    /// Current movement or look direction as a vector. Move, TurnBack, TurnTo and initIA set it;
    /// CompareDistanceFromStartingPoint, IsLeaving and SetSpeed read it.
    /// </summary>
    protected Vector2 _direction;
    /// <summary>
    /// Reference point for the patrol checks in CompareDistanceFromStartingPoint and IsLeaving;
    /// initIA resets it, and so does a collision with a Default-layer object.
    /// </summary>
    protected Vector2 _startPosition = Vector2.zero;
    protected Health _health;
    /// <summary>
    /// Parent for projectiles created by DoDefaultShoot, taken from LevelManager.RootTemp in Start.
    /// </summary>
    private Transform transformParent;
    /// <summary>
    /// Non-null only while hanging: StartHang sets it and StopHang clears it. It lets Jump run when
    /// the body is not grounded.
    /// </summary>
    private Transform hangParentTransform;
    /// <summary>
    /// First non-trigger collider in the hierarchy, found lazily by GetMainCollider; IsGrounded and
    /// InvokeObject measure from it.
    /// </summary>
    private Collider2D myMainCollider;
    private BlockManager blockManager;
    private EnemyBehavior enemyBehavior;
    private PhysicController physicController;
    private int nbMovesInProgress;
    /// <summary>
    /// The single running rotation coroutine; SmoothTurnDegree, SmoothTurnTo and StopRotate stop it
    /// first, so two rotations never overlap.
    /// </summary>
    private Coroutine coroutine;
    /// <summary>
    /// Makes the first Enable call skip initIA, because Start already calls initIA.
    /// </summary>
    private bool firstTime = true;
    /// <summary>
    /// One entry for each timed stop still pending from Move; entries are removed when the timer
    /// fires, when it is replaced, or by CancelStopMoveCoroutines.
    /// </summary>
    private List<StopMoveCoroutine> stopMoveCoroutines = new List<StopMoveCoroutine>();
    public bool canBeHook;
    /// <summary>
    /// A pending timed stop: its id for self-removal, its handle for cancelling, the block that
    /// issued the move, and the axis (true for horizontal, false for vertical).
    /// </summary>
    struct StopMoveCoroutine
    {
        public int coroutineId;
        public Coroutine coroutine;
        public int idBlockParent;
        public bool orientation;
    }
    /// <summary>
    /// Counter that gives each stop coroutine its id; Move pre-increments it, so the first id is 1
    /// and ids never repeat within the object's lifetime.
    /// </summary>
    private int nbLaunchedCoroutines;
    #endregion

    /// <summary>
    /// Takes the first non-trigger collider in GetComponentsInChildren order, which includes this
    /// object's own colliders; if every collider is a trigger, myMainCollider stays null.
    /// </summary>
    private void GetMainCollider()
    {
        Collider2D[] cols = GetComponentsInChildren<Collider2D>();
        for (int i = 0; i < cols.Length; i++)
        {
            if (!cols[i].isTrigger)
            {
                myMainCollider = cols[i];
                break;
            }
        }
    }

    /// <summary>
    /// Reinitialization: destroys each object recorded by InvokeObject, then re-runs initIA on
    /// every call except the first.
    /// </summary>
    public void Enable()
    {
        // Guards against the list never having been created, which is the case when nothing was
        // ever spawned.
        if (mySpawnedList != null && mySpawnedList.Count > 0)
        {
            foreach (GameObject go in mySpawnedList)
            {
                Destroy(go);
            }
        }

        if(!firstTime) initIA();

        firstTime = false;
    }

    /// <summary>
    /// Initial setup. isStartingFliped is recorded before initIA runs, so on this first pass
    /// initIA's facing comparison is equal and nothing is flipped. A missing PlayerBounds is added;
    /// a missing PhysicController is only logged, and execution continues with a null reference.
    /// </summary>
    void Start()
    {
        isStartingFliped = isFliped;
        initIA();
        // Spawned projectiles are parented here rather than under this object, so they do not move
        // or flip along with it.
        transformParent = LevelManager.RootTemp;
        blockManager = GetComponent<BlockManager>();
        enemyBehavior = GetComponent<EnemyBehavior>();
        if(GetComponent<PlayerBounds>() == null)
            gameObject.AddComponent<PlayerBounds>();
        physicController = GetComponent<PhysicController>();
        if (physicController == null)
        {
            Debug.LogError("an object with IABehaviour must have a physicController" + gameObject.name);
        }
    }

    /// <summary>
    /// Resets runtime state. When the hierarchy has more than one SpriteRenderer, the block program
    /// is re-enabled and the second renderer is made opaque again, which undoes DisableObject. It
    /// also caches the body and health, takes the current position as the start point, and derives
    /// _direction from facing.
    /// </summary>
    public void initIA()
    {
        if (GetComponentsInChildren<SpriteRenderer>().Length > 1)
        {
            GetComponent<BlockManager>().enabled = true;
            // The second renderer (index 1) is treated as the visual one here, as in EnableObject,
            // DisableObject and SetLayer.
            Color c = GetComponentsInChildren<SpriteRenderer>()[1].color;
            c.a = 1f;
            GetComponentsInChildren<SpriteRenderer>()[1].color = c;
        }
        _controller = GetComponent<DynamicBody>();
        _health = GetComponent<Health>();
        _startPosition = transform.position;
        // Forward is right when flipped and left otherwise, matching Move's MoveForward.
        _direction = (isFliped) ? Vector2.right : -Vector2.right;
        // Restores the starting facing. Example: the object started unflipped (scale.x 1) and is
        // now flipped (-1). _direction is first set to right, then negated to left, and the scale
        // goes back to 1, so the object is unflipped and heading left as at start.
        if (isFliped != isStartingFliped)
        {
            _direction.x = -_direction.x;
            InverseFacing();
        }
        Projectile = Resources.Load<Projectile>((gameObject.name.Contains("Rocket")) ? "Weapons/cannonball" : "Weapons/MachineGunProjectileEnemy");
    }

    /// <summary>
    /// Stops the block program through StopExecute(false), returns all animators to their defaults,
    /// then deactivates the GameObject; the object stays in the scene, inactive.
    /// </summary>
    public void DestroyObject()
    {
        if (GetComponent<BlockManager>())
        {
            GetComponent<BlockManager>().StopExecute(false);
        }
        ResetAnimators();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Rebind resets each Animator in the hierarchy to its default bindings and state.
    /// </summary>
    void ResetAnimators()
    {
        Animator[] animators = GetComponentsInChildren<Animator>();
        for (int i = 0; i < animators.Length; i++)
        {
            animators[i].Rebind();
        }
    }

    /// <summary>
    /// Touching a Default-layer collider moves the patrol reference point to the current position,
    /// so later distance checks measure from here.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.gameObject.layer == LayerMask.NameToLayer("Default") || collision.collider.gameObject.layer == LayerMask.NameToLayer("Default"))
        {
            _startPosition = transform.position;
        }
    }

    /// <summary>
    /// Records a spawned clone so that Enable can destroy it on the next reinitialization.
    /// </summary>
    public void SetModeSpawnedObject(GameObject go)
    {
        if (mySpawnedList == null)
        {
            mySpawnedList = new List<GameObject>();
        }
        mySpawnedList.Add(go);
    }

    /// <summary>
    /// Starts a timed move. orientation is true for forward and backward and false for up and down.
    /// Any pending stop from the same block on the same axis is cancelled, and current forces on
    /// that axis are cleared. A force is then applied and a stop is scheduled. Moves on the other
    /// axis, or from other blocks, keep their own timers.
    /// </summary>
    public void Move(ExecuteActions.lastActionPhysique dir, float brickInstMoveSpeed, int idBlockParent)
    {
        bool orientation = (dir == ExecuteActions.lastActionPhysique.MoveForward || dir == ExecuteActions.lastActionPhysique.MoveBackward);
        StopPreviouslyLaunchedCoroutine(orientation, idBlockParent);
        StopMove(orientation);
        switch (dir)
        {
            case ExecuteActions.lastActionPhysique.MoveForward:
                // Forward is resolved from facing at call time: right when flipped, left
                // otherwise. Backward uses the negated vector.
                _direction = (isFliped) ? Vector2.right : Vector2.left;
                MoveObject(_direction * Speed, EnemyBehavior.State.MoveForward);
                break;
            case ExecuteActions.lastActionPhysique.MoveBackward:
                _direction = (isFliped) ? Vector2.right : Vector2.left;
                MoveObject(-_direction * Speed, EnemyBehavior.State.MoveBackWard);
                break;
            // Vertical moves reuse the horizontal animation states: up plays MoveForward and down
            // plays MoveBackWard.
            case ExecuteActions.lastActionPhysique.GoUp:
                _direction = Vector2.up;
                MoveObject(_direction * Speed, EnemyBehavior.State.MoveForward);
                break;
            case ExecuteActions.lastActionPhysique.GoDown:
                _direction = -Vector2.up;
                MoveObject(_direction * Speed, EnemyBehavior.State.MoveBackWard);
                break;
        }
        // Duration shrinks as brick speed grows. Example: timeBetweenTwoExcecutions 1 and
        // brickInstMoveSpeed 2 give 0.5 + 0.01 = 0.51 s. ExAct must hold at least one entry. A
        // speed of 0 gives an infinite float delay, so that timer never fires.
        float stopDelay = blockManager.ExAct[0].timeBetweenTwoExcecutions / brickInstMoveSpeed + 0.01f;//Add 10 ms for lantency
        int newCoroutineId = ++nbLaunchedCoroutines;
        Coroutine stopCoroutine = StartCoroutine(StopMoveAfterDelay(stopDelay, orientation, newCoroutineId));
        // Registered so that a later Move from the same block and axis, or
        // CancelStopMoveCoroutines, can stop this timer before it fires.
        stopMoveCoroutines.Add(new StopMoveCoroutine {
            coroutineId=newCoroutineId,
            coroutine=stopCoroutine,
            idBlockParent=idBlockParent,
            orientation=orientation
        });
    }

    /// <summary>
    /// Applies the constant force, then updates animation. An EnemyBehavior state takes priority;
    /// otherwise "isWalk" is set on the cached Animator. If none is cached, the first one found in
    /// the children is used and stored in the public field.
    /// </summary>
    private void MoveObject(Vector2 force, EnemyBehavior.State moveState)
    {
        _controller.AddConstantForce(force, ForceMode2D.Force, false, Speed);
        if (enemyBehavior)
        {
            enemyBehavior.SetState(moveState);
        }
        else if (animator != null)
        {
            animator.SetBool("isWalk", true);
        }
        else if ((animator = GetComponentInChildren<Animator>()) != null)
        {
            animator.SetBool("isWalk", true);
        }
    }

    /// <summary>
    /// Waits the delay in scaled time, stops the given axis, then removes its own entry. The entry
    /// is found by id because the coroutine cannot see the handle that StartCoroutine returned.
    /// </summary>
    private IEnumerator StopMoveAfterDelay(float delay, bool horizontal, int coroutineIndex)
    {
        yield return new WaitForSeconds(delay);
        StopMove(horizontal);
        for (int i = 0; i < stopMoveCoroutines.Count; i++)
        {
            if (stopMoveCoroutines[i].coroutineId == coroutineIndex)
            {
                // Remove compares the struct by value, so it drops the first entry whose fields
                // all match, which is the entry with this id.
                stopMoveCoroutines.Remove(stopMoveCoroutines[i]);
                break;
            }
        }

    }

    /// <summary>
    /// Cancels the pending stop issued by the same block on the same axis. Only the first matching
    /// entry is stopped and removed.
    /// </summary>
    private void StopPreviouslyLaunchedCoroutine(bool orientation, int idBlockParent)
    {
        int indexToDelete = -1;
        for (int i = 0; i < stopMoveCoroutines.Count; i++)
        {
            if(stopMoveCoroutines[i].idBlockParent==idBlockParent)
            {
                if(stopMoveCoroutines[i].orientation==orientation)
                {
                    StopCoroutine(stopMoveCoroutines[i].coroutine);
                    // IndexOf also compares by value and returns i here; the removal is done after
                    // the loop, once iteration has ended.
                    indexToDelete = stopMoveCoroutines.IndexOf(stopMoveCoroutines[i]);
                    break;
                }
            }
        }
        if(indexToDelete != -1)
        {
            stopMoveCoroutines.RemoveAt(indexToDelete);
        }
    }

    /// <summary>
    /// With a CorgiController, only the forces on the given axis are cleared, and Idle is set only
    /// once the controller's speed is zero, so motion on the other axis keeps its state. Without a
    /// CorgiController, every force is cleared and Idle is set.
    /// </summary>
    private void StopMove(bool horizontal)
    {
        CorgiController corgiController = GetComponent<CorgiController>();
        if (corgiController)
        {
            if(horizontal)
            {
                _controller.StopAllHorizontalForces();
            }
            else
            {
                _controller.StopAllVerticalForces();
            }
            if (corgiController.Speed == Vector2.zero && enemyBehavior)
            {
                enemyBehavior.SetState(EnemyBehavior.State.Idle);
            }
        }
        else
        {
            _controller.StopAllForces();
            if (enemyBehavior)
            {
                enemyBehavior.SetState(EnemyBehavior.State.Idle);
            }
        }
    }

    /// <summary>
    /// Full stop: Idle state and all forces cleared. Pending stop timers are not cancelled, so they
    /// still fire later and clear their axis again.
    /// </summary>
    public void StopMove()
    {
        if (enemyBehavior)
        {
            enemyBehavior.SetState(EnemyBehavior.State.Idle);
        }
        if (_controller != null)
        {
            _controller.StopAllForces();
        }
    }

    /// <summary>
    /// Cancels every pending stop timer. Jump and DoThrow call it so that no timer left by an
    /// earlier Move fires afterwards and clears forces.
    /// </summary>
    private void CancelStopMoveCoroutines()
    {
        foreach (StopMoveCoroutine stopMoveCoroutine in stopMoveCoroutines)
        {
            StopCoroutine(stopMoveCoroutine.coroutine);
        }
        stopMoveCoroutines.Clear();
    }

    /// <summary>
    /// True once the object has travelled at least x units past the start point in its facing
    /// direction while heading that way. Example: flipped, start x 3, x = 2 gives a threshold of 5,
    /// so x 5.2 with _direction right returns true. Any other _direction returns false.
    /// </summary>
    public bool CompareDistanceFromStartingPoint(int x)
    {
        if (isFliped)
        {
            float point = _startPosition.x + x;
            return (transform.position.x >= point && _direction == Vector2.right);
        }
        else
        {
            float point = _startPosition.x - x;
            return (transform.position.x <= point && _direction == Vector2.left);
        }
    }

    /// <summary>
    /// actualDir is the direction opposite to facing: left when flipped, right otherwise. The
    /// method reports whether the object has come back to or past the start point on that side.
    /// </summary>
    public bool IsLeaving()
    {
        Vector2 actualDir = (isFliped) ? Vector2.left : Vector2.right;

        // When heading anywhere other than actualDir, a vertical drift from the start of 0.05 or
        // more makes the result false.
        if (_direction != actualDir)
        { // si il a déjà tourné
            if (Mathf.Abs(transform.position.y - _startPosition.y) >= 0.05f)
            {
                return false;
            }
        }

        // Example: unflipped, so actualDir is right; start x 0 and position x 0.3 gives true.
        if (actualDir == Vector2.left)
        {
            if (transform.position.x <= _startPosition.x)
            {
                return true;
            }
        }

        if (actualDir == Vector2.right)
        {
            if (transform.position.x >= _startPosition.x)
            {
                return true;
            }
        }
        return false;
       
    }

    /// <summary>
    /// Hurts the player through GameManager.Player, passing this GameObject as the source and false
    /// as the last argument.
    /// </summary>
    public void DealDamage(int damage)
    {
        GameManager.Player.TakeDamage(damage, gameObject,false);
    }

    /// <summary>
    /// Reverses _direction and the scale together, so the direction stays in step with the facing,
    /// then sets the idle state.
    /// </summary>
    public void TurnBack()
    {
        _direction *= -1f;
        InverseFacing();
     

        if (enemyBehavior)
        {
            enemyBehavior.SetState(EnemyBehavior.State.Idle);
        }
    }

    /// <summary>
    /// Sets the z rotation to the given angle and points _direction opposite to it. Example: 0
    /// degrees gives (-1, 0), which is left and matches unflipped forward; 90 degrees gives
    /// approximately (0, -1).
    /// </summary>
    public void TurnTo(float degree)
    {
        float x = Mathf.Cos(degree * Mathf.Deg2Rad);
        float y = Mathf.Sin(degree * Mathf.Deg2Rad);
        _direction = new Vector2(-x, -y);

        transform.eulerAngles = new Vector3(0, 0, (degree));
    }

    /// <summary>
    /// Relative turn from the current angle. isDirection is false, so no wrap-around is applied:
    /// +270 sweeps the long way round instead of -90.
    /// </summary>
    public void SmoothTurnDegree(float degree)
    {
        if (coroutine != null) StopCoroutine(coroutine);
        float startRotation = GetCurrentRotation();
        coroutine = StartCoroutine(SmoothRotation(startRotation, startRotation + degree, false));
        if (enemyBehavior)
        {
            enemyBehavior.SetState(EnemyBehavior.State.Idle);
        }
    }

    /// <summary>
    /// Absolute turn towards the given angle. SmoothRotation folds the angles and skips the turn
    /// when it is already within 30 degrees.
    /// </summary>
    public void SmoothTurnTo(float degree)
    {
        if (coroutine != null) StopCoroutine(coroutine);
        Debug.Log("Smooth turn to direction");
        coroutine = StartCoroutine(SmoothRotation(GetCurrentRotation(), degree, true));
        if (enemyBehavior)
        {
            enemyBehavior.SetState(EnemyBehavior.State.Idle);
        }
    }

    /// <summary>
    /// Eases z rotation from startRotation to finalRotation through TurnTo, which also updates
    /// _direction on every frame.
    /// </summary>
    private IEnumerator SmoothRotation(float startRotation, float finalRotation, bool isDirection = false)
    {
        // si ca tourne plus de 360° pour aller plus vite
        if (isDirection)
        {
            Debug.Log(finalRotation);
            
            // Both angles are folded into the range -180 to 180. Example: start 350 becomes -10
            // and final 90 stays, so the sweep is 100 degrees instead of 260. A start of 350 and a
            // final of 10 (-10 to 10) differ by 20, so the coroutine ends without turning.
            if (finalRotation - 180 > 0)
            {
                finalRotation -= 360;
            }
            else if (finalRotation + 180 < 0)
            {
                finalRotation += 360;
            }

            if (startRotation - 180 > 0)
            {
                startRotation -= 360;
            }
            else if (startRotation + 180 < 0)
            {
                startRotation += 360;
            }
            Debug.Log(startRotation + " __ " + finalRotation);
            if (finalRotation - startRotation < 30 && finalRotation - startRotation > -30)
            {
                yield break;
            }
        }
        Debug.Log(startRotation + " __ " + finalRotation);

        // t grows by scaled deltaTime, so each sweep lasts about one second of game time whatever
        // the angle; SmoothStep eases the start and end. The first frame applies t = 0.
        float t = 0;
        while (t < 1f)
        {
            float smooth = Mathf.SmoothStep(startRotation, finalRotation, t);
            TurnTo(smooth);
            yield return null;
            t += Time.deltaTime;
        }
        // Snaps to the exact target, since the loop ends with t just under or over 1.
        TurnTo(finalRotation);
    }

    /// <summary>
    /// Halts any running rotation, leaving the object at its current intermediate angle.
    /// </summary>
    public void StopRotate()
    {
        if (coroutine != null) StopCoroutine(coroutine);
    }

    /// <summary>
    /// eulerAngles.z is already in the range 0 to 360, and PingPong over that range returns the
    /// value unchanged.
    /// </summary>
    public float GetCurrentRotation()
    {
        return Mathf.PingPong(transform.eulerAngles.z, 360);
    }

    /// <summary>
    /// Mirrors the object by negating the x scale, which toggles isFliped. _direction is left as it
    /// is; TurnBack and initIA flip it themselves.
    /// </summary>
    void InverseFacing()
    {
        transform.localScale = new Vector3(
        -transform.localScale.x,
        transform.localScale.y,
        transform.localScale.z);
    }

    // Only use in 180 scenario
    void CorrectUpsideDown()
    {
        // Acts only when the local z angle is in the range (90, 270].
        float z = Mathf.PingPong(transform.localEulerAngles.z, 360);
        if (z > 90 && z <= 270)
        { 
            InverseFacing();
            transform.localEulerAngles = new Vector3(
            -transform.localScale.x,
            transform.localScale.y,
            transform.localScale.z+180);
        }
    }

    /// <summary>
    /// Acts only in UNITY mode: switches to SIMULATED, stops movement and toggles gravity on. Does
    /// nothing in any other mode or without a PhysicController.
    /// </summary>
    public void Petrify()
    {
        if (physicController != null && physicController.ActiveMode == PhysicController.PhysicMode.UNITY)
        {
            physicController.ChangePhysicMode(PhysicController.PhysicMode.SIMULATED);
            physicController.StopMovement();
            physicController.ToggleGravity(true);
        }
    }

    /// <summary>
    /// Makes sure the PhysicController is in UNITY mode before enabling levitation; does nothing
    /// without a PhysicController.
    /// </summary>
    public void Levitate()
    {
        if (physicController != null)
        {
            if (physicController.ActiveMode == PhysicController.PhysicMode.SIMULATED)
                physicController.ChangePhysicMode(PhysicController.PhysicMode.UNITY);
            physicController.ToggleLevitation(true);
        }
    }

    /// <summary>
    /// Same mode switch as Levitate, then enables the gravity impact.
    /// </summary>
    public void Fall()
    {
        if (physicController != null)
        {
            if (physicController.ActiveMode == PhysicController.PhysicMode.SIMULATED)
                physicController.ChangePhysicMode(PhysicController.PhysicMode.UNITY);
            physicController.SetGravityImpact(true);
        }
    }

    /// <summary>
    /// Spawns the projectile at this position under the temporary root and initializes it with the
    /// controller's active collider object, the direction and the velocity argument. It then
    /// registers this object's CanTakeDamage through AddIgnore. Needs Start and initIA to have run.
    /// </summary>
    void DoDefaultShoot(Vector2 dir, Vector2 v)
    {
        var clone = Instantiate(Projectile, transform.position, Quaternion.identity);
        clone.transform.parent = transformParent;
        clone.Initialize(_controller.dynamicController.ActiveCollider.gameObject, dir, v);
        clone.AddIgnore(GetComponent<CanTakeDamage>());
    }

    /// <summary>
    /// Objects with a TogglableEntity delegate to it; the others restart their block chains.
    /// </summary>
    public void Activate()
    {
        TogglableEntity tg = GetComponent<TogglableEntity>();
        if (tg != null)
        {
            tg.Activate();
        }
        else
        {
            blockManager.InitBlockChains();
        }
    }

    /// <summary>
    /// Without a TogglableEntity, clears all forces, resets the EnemyBehavior if present, and stops
    /// block execution with true, where DestroyObject passes false.
    /// </summary>
    public void Desactivate()
    {
        TogglableEntity tg = GetComponent<TogglableEntity>();
        if (tg != null)
        {
            tg.Deactivate();
        }
        else
        {
            GetComponent<DynamicBody>().StopAllForces();
            EnemyBehavior behavior = GetComponent<EnemyBehavior>();
            if (behavior != null)
            {
                behavior.ResetByDisactivate();
            }
            blockManager.StopExecute(true);
        }
    }

    /// <summary>
    /// The attack type is set before the one-shot Attack state, so the state starts with Basic
    /// selected. Without an EnemyBehavior, only a message is printed.
    /// </summary>
    public void Attack() // IA ACTIONS
    {
        if (enemyBehavior)
        {
            enemyBehavior.changeAttackType(EnemyBehavior.AttackType.Basic);
            enemyBehavior.OneShotState(EnemyBehavior.State.Attack);
        }
        else
        {
            print("Attack GetComponent<EnemyBehavior>() == null");
        }
    }

    /// <summary>
    /// The explosion is placed at this object's position, not parented, and this object's
    /// PhysicController is added to the Impulsion's ignoredCollider list. The prefab must carry an
    /// Impulsion.
    /// </summary>
    public void CreateExplosion()
    {
        GameObject explosionGO = Instantiate(PhysicEvents.Instance.explosionPrefab);
        explosionGO.transform.position = transform.position;
        if (GetComponent<PhysicController>() != null)
        {
            explosionGO.GetComponent<Impulsion>().ignoredCollider.Add(GetComponent<PhysicController>());
        }
    }

    /// <summary>
    /// Shows a dialog for this object. The brick parent id comes from the BlockManager's instance.
    /// For non-local dialogs, the matching level object's thumbnail is used as the sprite. The text
    /// is translated when a term exists and used as given otherwise.
    /// </summary>
    public void DrawText(string text, float minDuration = 0, bool local = false)
    {
        var bM = GetComponent<BlockManager>();
        int id = bM.BrickInst.BrickParent_idBrickParent;
        Sprite sprite = null;
        if (!local)
        {
            LevelObject levelObject = LevelManager.LevelObjectCur.Find(x => x.idBrickParent == id);
            if (levelObject != null)
                sprite = levelObject.thumbnail;
        }
        var translation = LocalizationManager.GetTermTranslation(text);
        text = string.IsNullOrEmpty(translation) ? text : translation;
        // Passes 3 and Vector3.zero as fixed arguments, and passes the inverse of
        // GameManager.Instance.CanMove as the sixth argument.
        Renvevo.Singleton<LevelManager>.Instance.DrawDialog(text, 3, Vector3.zero, minDuration, sprite, !GameManager.Instance.CanMove, local, transform);
    }

    /// <summary>
    /// Maps 0 to Smile, 1 to Angry, 2 to Cry, 3 to Think and 4 to Scared; any other index shows
    /// nothing.
    /// </summary>
    public void Emoji(int emojiIndex)
    {
        if (emojiIndex == 0)
        {
            DisplayEmoticon(IAEmoticon.Smile);
        }

        if (emojiIndex == 1)
        {
            DisplayEmoticon(IAEmoticon.Angry);
        }

        if (emojiIndex == 2)
        {
            DisplayEmoticon(IAEmoticon.Cry);
        }

        if (emojiIndex == 3)
        {
            DisplayEmoticon(IAEmoticon.Think);
        }

        if (emojiIndex == 4)
        {
            DisplayEmoticon(IAEmoticon.Scared);
        }
    }

    /// <summary>
    /// Builds a child sprite one unit above the object's origin. The path is the lowercase enum
    /// name, so Smile loads "Emoticons/smile". As a child it also inherits this object's scale,
    /// including the mirroring. EmojiController is added last, after the sprite is set up.
    /// </summary>
    public void DisplayEmoticon(IAEmoticon emot)
    {
        GameObject go = new GameObject();
        go.name = "Emoticon";
        go.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Emoticons/" + emot.ToString().ToLower());
        go.GetComponent<SpriteRenderer>().sortingLayerName = "popup";
        go.transform.SetParent(transform);
        go.transform.localPosition = new Vector3(0, 1f, 0);
        go.transform.localScale = Vector3.one;
        go.AddComponent<EmojiController>();
    }

    /// <summary>
    /// Created as a child at local zero, so it follows this object; its owner is set to this
    /// object's PhysicController.
    /// </summary>
    public void CreateRepulsoMaxima()
    {
        GameObject repulseMaximaGo = Instantiate(PhysicEvents.Instance.repulsoMaximaPrefab, transform);
        repulseMaximaGo.transform.localPosition = Vector3.zero;
        repulseMaximaGo.GetComponent<RepulsoMaxima>().owner = GetComponent<PhysicController>();
    }

    /// <summary>
    /// Reuses an existing ShieldBehavior when there is one and calls Init(5f, true) on every call.
    /// </summary>
    public void CreateProtego()
    {
        ShieldBehavior testShield = gameObject.GetComponent<ShieldBehavior>();
        if (testShield == null)
        {
            testShield = gameObject.AddComponent<ShieldBehavior>();
        }
        testShield.Init(5f, true);
    }

    /// <summary>
    /// Placed at the current world position with no parent, so it stays where it was created;
    /// lifeTime is set to 3 and Owner to this PhysicController.
    /// </summary>
    public void CreateBlackHole()
    {
        GameObject blackHole = Instantiate(PhysicEvents.Instance.blackHolePrefab);
        blackHole.transform.position = transform.position;
        blackHole.GetComponent<BlackHole>().Owner = GetComponent<PhysicController>();
        blackHole.GetComponent<BlackHole>().lifeTime = 3;
    }

    /// <summary>
    /// Stores the new speed for later moves and gives an immediate horizontal impulse. Example: s 3
    /// with _direction left gives (-3, 0); s 0 gives no push.
    /// </summary>
    public void SetSpeed(int s)
    {
        Speed = s;
        _controller.AddForce(
            new Vector2(_direction.x * Speed, 0),
            ForceMode2D.Impulse,
            false,
            0.5f,
            Space.Self);
    }

    /// <summary>
    /// Line-of-sight test. distance is squared: seeingDistance 12 accepts values up to 144, and 100
    /// casts a ray 10 long. The ray starts at start's position along dir. It returns true for the
    /// first matching hit and false at the first hit that blocks.
    /// </summary>
    public bool CanSee(float distance, int objectID, Vector2 dir, GameObject start, string tag)
    {
        if (distance > seeingDistance* seeingDistance) return false; // check distance
        // Front is -transform.right, negated when flipped, so an unflipped, unrotated object looks
        // left, matching its forward movement.
        Vector2 front = -transform.right; //choose the direction
        if (isFliped) front *= -1f;
        if (Vector2.Angle(dir, front) > seeingAngle) return false; // check angle

        Vector2 pos = new Vector2(start.transform.position.x, start.transform.position.y);

        RaycastHit2D[] hits = Physics2D.RaycastAll(pos, dir, Mathf.Sqrt(distance));

        // Hits are handled in the order RaycastAll returns them. This object and NoCollision
        // colliders are skipped before any matching.
        foreach (RaycastHit2D hit in hits) // check vision
        {
            if (hit.collider == null) continue;

            if (hit.collider.gameObject == gameObject) continue;

            if (hit.collider.gameObject.layer == LayerMask.NameToLayer("NoCollision")) continue;

            // objectID -1 means match by tag on the collider or its parent; any other id means
            // match by the idBrickInstance of a BlockManager on the hit object or its parents.
            if (objectID == -1)
            {
                if (hit.collider.transform.parent != null)
                {
                    if (hit.collider.gameObject.CompareTag(tag) ||
                    hit.collider.transform.parent.gameObject.CompareTag(tag))
                    {
                        Debug.DrawRay(pos, dir, Color.green, 1);
                        return true;
                    }

                }

                if (hit.collider.gameObject.CompareTag(tag))
                {
                    Debug.DrawRay(pos, dir, Color.green, 1);
                    return true;
                }
            }
            else
            {
                Transform hitTransform = hit.transform;

                BlockManager hittedManager = hitTransform.GetComponent<BlockManager>();
                if (hittedManager == null) hittedManager = hitTransform.GetComponentInParent<BlockManager>();

                // An id match also requires the collider to have a parent transform.
                if (hittedManager != null && hit.collider.transform.parent != null)
                {
                    if (hittedManager.BrickInst.idBrickInstance == objectID)
                    {
                        Debug.DrawRay(pos, dir, Color.green, 1);
                        return true;
                    }
                }
            }

            // Non-matching colliders tagged "noShootable", and this object's own children, let the
            // ray continue; anything else blocks the view.
            if (hit.collider.gameObject.tag == "noShootable") continue;
            if (hit.transform.IsChildOf(transform)) continue;

            Debug.DrawRay(pos, dir, Color.red, 1);
            return false;
        }
        return false;
    }

    /// <summary>
    /// Jumps only when grounded or hanging. It cancels pending stop timers, plays the jump, leaves
    /// the hang (restoring gravity), clears forces if grounded, then applies an impulse of
    /// jumpPower along dir. Example: jumpPower 10 and dir (0, 2) give (0, 10), or (0, 5) for a
    /// PhysicBody. A zero dir gives no impulse.
    /// </summary>
    public void Jump(float power, Vector2 dir)
    {
        if (!IsGrounded() && hangParentTransform == null)
            return;

        CancelStopMoveCoroutines();

        if (enemyBehavior)
        {
            enemyBehavior.OneShotState(EnemyBehavior.State.Jump);
            enemyBehavior.Animator.SetTrigger(enemyBehavior.GetDefaultTriggerNameOf(EnemyBehavior.State.Jump));
        }
        StopHang();
        // Grounded is checked again after StopHang; when hanging in the air, existing forces are
        // kept.
        if (IsGrounded())
        {
            _controller.StopAllForces();
        }
        // Requires a LevelObjectBehavior on this object for the jump power.
        float jumpForce = GetComponent<LevelObjectBehavior>().jumpPower;
        if (_controller is PhysicBody)
        {
           
            _controller.AddForce(
                dir.normalized * jumpForce / 2,
                ForceMode2D.Impulse,
                false,
                0.5f,
                Space.Self);
        }
        else
        {
       
            _controller.AddForce(
                dir.normalized * jumpForce,
                ForceMode2D.Impulse,
                false,
                0.5f,
                Space.Self);
        }
    }

    /// <summary>
    /// Strict comparison: with 3 health, LifeLessThan(3) is false and LifeLessThan(4) is true.
    /// </summary>
    public bool LifeLessThan(int h)
    {
        return _health.CurrentHealth < h;
    }

    /// <summary>
    /// Triggers this object's own Graviton if it has one, then switches gravity globally in every
    /// case.
    /// </summary>
    public void SwitchGravity()
    {
        Graviton g = GetComponent<Graviton>();
        if (g != null)
        {
            g.Trigger();
        }
        PhysicEvents.Instance.SwitchGravity();
    }

    public void ChangeGlobalGravity(int type, int direction)
    {
        PhysicEvents.Instance.ChangeGlobalGravity(type, direction);
    }

    /// <summary>
    /// Cancels this object's pending stop timers and clears the target's forces, then applies an
    /// impulse of the given force at the given angle. Example: angle 45 and force 10 give about
    /// (7.07, 7.07). For a non-PhysicBody target, its z rotation is added, so a rotation of 90
    /// gives 135 degrees, about (-7.07, 7.07).
    /// </summary>
    void DoThrow(GameObject target, float force, float angle)
    {
        CancelStopMoveCoroutines();
        target.GetComponent<DynamicBody>().StopAllForces();
        float zRotation = target.transform.eulerAngles.z;
        if (target.GetComponent<PhysicBody>())
        {
            Vector2 throwForce = new Vector2((Mathf.Cos(angle * Mathf.Deg2Rad)) * force, (Mathf.Sin(angle * Mathf.Deg2Rad)) * force);
            target.GetComponent<DynamicBody>().AddForce(
                throwForce,
                ForceMode2D.Impulse,
                false,
                0.5f,
                Space.Self);
        }
        else
        {
            float angleAdjusted = zRotation + angle;
            Vector2 throwForce = new Vector2((Mathf.Cos(angleAdjusted * Mathf.Deg2Rad)) * force, (Mathf.Sin(angleAdjusted * Mathf.Deg2Rad)) * force);
            target.GetComponent<DynamicBody>().AddForce(
                throwForce,
                ForceMode2D.Impulse,
                false,
                0.5f,
                Space.Self);
        }
    }

    /// <summary>
    /// Filter 11 excludes pipes and ground, AI bricks and the fallback category, leaving only
    /// OBJECT-type bricks. With range 1 and only the closest kept, at most one result comes back.
    /// On success, forces stop and, for bricks with gravity 1, CorgiController gravity is turned
    /// off.
    /// </summary>
    public void StartHang()
    {
        print(gameObject.transform.gameObject.name+" StartHang");
        List<HoldLevelObjectInfo> gameObjects = GetNearbyGameObjects(11, 1, true);
        if(gameObjects.Count == 1)
        {
            print("Hang success on " + gameObjects[0].gameObject.name);
            _controller.StopAllForces();
            if (GetComponent<BlockManager>().BrickInst.gravity == 1)
            {
                GetComponent<CorgiController>().ActivateGravity(false);
            }
            hangParentTransform = gameObjects[0].gameObject.transform;
        }
    }

    /// <summary>
    /// Always clears the hang target; gravity is turned back on only for gravity-1 bricks that have
    /// a CorgiController.
    /// </summary>
    public void StopHang()
    {
        hangParentTransform = null;
        if(GetComponent<BlockManager>()!=null && GetComponent<BlockManager>().BrickInst.gravity == 1 && GetComponent<CorgiController>() != null)
        GetComponent<CorgiController>().ActivateGravity(true);
    }

    /// <summary>
    /// Clones objectToInvoke under this object's parent and places it either at the EnemyBehavior
    /// projectile transform or beside this object. It converts player-character clones into
    /// hazards, copies health and the block program, registers the clone for cleanup in Enable, and
    /// shows a portal effect.
    /// </summary>
    public void InvokeObject(GameObject objectToInvoke)
    {

        GameObject clone = Instantiate(objectToInvoke, transform.parent);
        Vector3 spawnPosition;

        BlockManager objectToInvokeManager = objectToInvoke.GetComponent<BlockManager>();
        BlockManager cloneManager = clone.GetComponent<BlockManager>();

        if (enemyBehavior == null || enemyBehavior.projectileStartingTransform == null)
        {
            // Default spawn point is 2 units right. A 1.6-long raycast from the main collider's
            // edge against layers 8 and 29 moves the spot to the left if blocked, and to 1 unit up
            // if both sides are blocked.
            Vector3 offsetCalc = new Vector3(2f, 0f, 0f);
            float distance = 1.6f;
            if(myMainCollider == null)
            {
                GetMainCollider();
            }
            float halfWidth = myMainCollider.bounds.size.x * transform.localScale.x * 0.5f;
            int layerMask = (1 << 8 | 1 << 29);
            RaycastHit2D hit = Physics2D.Raycast(myMainCollider.offset + (Vector2)transform.position + halfWidth * Vector2.right, Vector2.right, distance, layerMask);
            if (hit)
            {
                offsetCalc = new Vector3(-2f, 0f, 0f);
                RaycastHit2D hit2 = Physics2D.Raycast(myMainCollider.offset + (Vector2)transform.position + halfWidth * Vector2.left, Vector2.left, distance, layerMask);
                if (hit2)
                {
                    offsetCalc = new Vector3(0f, 1f, 0f);
                }
            }
            // The same random value is added to x and y, so the jitter lies on a diagonal: 0.3
            // shifts the spot by (+0.3, +0.3).
            offsetCalc += (Vector3.up + Vector3.right) * Random.Range(-0.5f, 0.5f);
            spawnPosition = transform.position + offsetCalc;
        }
        else
        {
            spawnPosition = enemyBehavior.projectileStartingTransform.transform.position;
        }

        clone.transform.position = spawnPosition;

        // The clone's gravity follows its PhysicController's isGravityImpacted flag, and defaults
        // to on when there is no PhysicController.
        if (clone.GetComponent<CorgiController>())
        {
            bool changeTo = true;
            if (clone.GetComponent<PhysicController>())
            {
                changeTo = clone.GetComponent<PhysicController>().isGravityImpacted;
            }
            clone.GetComponent<CorgiController>().ActivateGravity(changeTo);
        }

        // A player-character clone loses CharacterBehavior and PlayerBounds, gains 10 health and a
        // GiveDamageToPlayer worth 1, and has its collider set as a trigger.
        if (clone.GetComponent<CharacterBehavior>())
        {
            Destroy(clone.GetComponent<CharacterBehavior>());
            clone.AddComponent<Health>();
            clone.AddComponent<GiveDamageToPlayer>();
            clone.GetComponent<GiveDamageToPlayer>().damageToGive = 1;
            clone.GetComponent<Health>().SetInitialHealth(10);
            Destroy(clone.GetComponent<PlayerBounds>());

            clone.GetComponent<Collider2D>().isTrigger = true;
        }

        // When the clone holds more than one DynamicBody, the first one returned is destroyed.
        if (clone.GetComponents<DynamicBody>().Length > 1)
        {
            Destroy(clone.GetComponent<DynamicBody>());
        }

        SetModeSpawnedObject(clone);

        // Copies the source's InitialHealth, which overrides the 10 set above whenever both
        // objects have a Health.
        if (objectToInvoke.GetComponent<Health>() != null && clone.GetComponent<Health>() != null)
        {
            clone.GetComponent<Health>().SetInitialHealth(objectToInvoke.GetComponent<Health>().InitialHealth);
        }

        if (objectToInvokeManager != null && cloneManager != null)
        {
            cloneManager.Copy(objectToInvokeManager);
        }
        GameObject newPortal = Instantiate(Resources.Load<GameObject>("FX/Portal"));
        newPortal.transform.position = clone.transform.position;

        if (enemyBehavior)
        {
            enemyBehavior.OneShotState(EnemyBehavior.State.Special2);
        }
    }

    /// <summary>
    /// Sets the global time scale, which also stretches the stop timers and rotations here: at 0.5,
    /// a 0.51 s stop takes about 1.02 real seconds.
    /// </summary>
    public void SetTimeSpeed(float speed)
    {
        Time.timeScale = speed;
    }

    /// <summary>
    /// Uses the enum name as the sorting layer; with more than one renderer, the second is changed,
    /// otherwise the first.
    /// </summary>
    public void SetLayer(IALayer layer)
    {
        if (GetComponentsInChildren<SpriteRenderer>().Length > 1)
            GetComponentsInChildren<SpriteRenderer>()[1].sortingLayerName = (layer).ToString();
        else if (GetComponentsInChildren<SpriteRenderer>()[0] != null)
            GetComponentsInChildren<SpriteRenderer>()[0].sortingLayerName = (layer).ToString();
    }

    /// <summary>
    /// Only acts when there is more than one renderer: re-enables the block program, makes the
    /// second renderer opaque and plays the electricity effect.
    /// </summary>
    public void EnableObject()
    {
        if (GetComponentsInChildren<SpriteRenderer>().Length > 1)
        {
            GetComponent<BlockManager>().enabled = true;
            Color c = GetComponentsInChildren<SpriteRenderer>()[1].color;
            c.a = 1f;
            GetComponentsInChildren<SpriteRenderer>()[1].color = c;
            GameObject go = Instantiate(Resources.Load<GameObject>("FX/Electricity"));
            go.transform.position = transform.position;
        }
    }

    /// <summary>
    /// Counterpart of EnableObject: disables the block program, sets the second renderer to alpha
    /// 0.2 and plays the same effect.
    /// </summary>
    public void DisableObject()
    {
        if (GetComponentsInChildren<SpriteRenderer>().Length > 1)
        {
            GetComponent<BlockManager>().enabled = false;
            Color c = GetComponentsInChildren<SpriteRenderer>()[1].color;
            c.a = 0.2f;
            GetComponentsInChildren<SpriteRenderer>()[1].color = c;
            GameObject go = Instantiate(Resources.Load<GameObject>("FX/Electricity"));
            go.transform.position = transform.position;
        }
    }

    /// <summary>
    /// Same pattern as Attack, with the Frostball attack type.
    /// </summary>
    public void frostball()
    {
        if (enemyBehavior)
        {
            enemyBehavior.changeAttackType(EnemyBehavior.AttackType.Frostball);
            enemyBehavior.OneShotState(EnemyBehavior.State.Attack);
        }
        else
        {
            print("frostball GetComponent<EnemyBehavior>() == null");
        }
    }

    /// <summary>
    /// Same pattern as Attack, with the Fireball attack type.
    /// </summary>
    public void fireball()
    {
        if (enemyBehavior)
        {
            enemyBehavior.changeAttackType(EnemyBehavior.AttackType.Fireball);
            enemyBehavior.OneShotState(EnemyBehavior.State.Attack);
        }
        else
        {
            print("fireball GetComponent<EnemyBehavior>() == null");
        }
    }

    public void poisonBall()
    {
    }

    public void stunball()
    {
    }

    /// <summary>
    /// Same pattern as Attack, with the Cookie attack type.
    /// </summary>
    public void explosiveCookie()
    {
        if (enemyBehavior)
        {
            enemyBehavior.changeAttackType(EnemyBehavior.AttackType.Cookie);
            enemyBehavior.OneShotState(EnemyBehavior.State.Attack);
        }
        else
        {
            print("cookie GetComponent<EnemyBehavior>() == null");
        }
    }

    /// <summary>
    /// Forwards the angle to EnemyBehavior.lookAt; without an EnemyBehavior, only a message is
    /// printed.
    /// </summary>
    public void lookAtAngle(int i)
    {
        if (enemyBehavior)
        {
            enemyBehavior.lookAt(i);
        }
        else
        {
            print("fireball GetComponent<EnemyBehavior>() == null");
        }
    }

    /// <summary>
    /// Forwards the target to EnemyBehavior.lookAtTarget; without an EnemyBehavior, only a message
    /// is printed.
    /// </summary>
    public void lookAtTarget(GameObject obj)
    {
        if (enemyBehavior)
        {
            enemyBehavior.lookAtTarget(obj);
        }
        else
        {
            print("fireball GetComponent<EnemyBehavior>() == null");
        }
    }

    /// <summary>
    /// Filter 8 only excludes pipes and ground, so OBJECT bricks, AI bricks and player-like bodies
    /// within 1.2 are all thrown. The hang ends before any throw, and nothing happens when no
    /// object is found.
    /// </summary>
    public void Throw(float force, float angle)
    {
        List<HoldLevelObjectInfo> gameObjects = GetNearbyGameObjects(8, 1.2f, false);
        if (gameObjects.Count > 0)
        {
            StopHang();
            foreach (HoldLevelObjectInfo held in gameObjects)
            {
                DoThrow(held.gameObject, force, angle);
            }
        }
    }

    /// <summary>
    /// One result of GetNearbyGameObjects: the object, the collider separation, and the closest
    /// point on that object's collider.
    /// </summary>
    [System.Serializable]
    class HoldLevelObjectInfo
    {
        public GameObject gameObject; public float distance; public Vector2 position;
        public HoldLevelObjectInfo(GameObject go, float d, Vector2 pos)
        {
            gameObject = go; distance = d; position = pos;
        }

        /// <summary>
        /// Linear scan by object reference, used to avoid adding the same object twice when it has
        /// several colliders.
        /// </summary>
        public static bool Contains(List<HoldLevelObjectInfo> results, GameObject go)
        {
            foreach (var result in results)
            {
                if (result.gameObject == go) return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Collects holdable objects near this one. Candidates from a radius-12 overlap are filtered by
    /// filterType, by a range on the surface separation, and by a downward-angle check. With
    /// OnlyMostClose, only the strictly closest accepted object is kept.
    /// </summary>
    private List<HoldLevelObjectInfo> GetNearbyGameObjects(int filterType = 0, float range = 1f, bool OnlyMostClose = false)
    {
        //filtertype
        //8 levelpipes and groundpiece
        //4 BrickAI ou levelobject
        //2 action blocs (in a normal filter type) (BrickObject with Rigidbody components)
        //1 players (all)
        bool pipeAndGroundAllow = filterType%16 < 8; //8 level pipe and ground piece
        // Each set bit excludes a category. Example: 11 (8+2+1) gives 11%16 = 11, not under 8, so
        // pipes are excluded; 11%8 = 3 allows objects; 11%4 = 3 excludes AI bricks; 11%2 = 1
        // excludes the fallback category.
        bool  allForceObjectsAllow = filterType%8 < 4; // object force
        bool BrickAIOrObjectAllow = filterType%4 < 2; // BrickAI or BrickObject
        bool backObjectAllow =  filterType%2 < 1;

        List<HoldLevelObjectInfo> results = new List<HoldLevelObjectInfo>();
        // Smallest separation accepted so far; it starts at MaxValue so the first match always
        // wins.
        float distance = float.MaxValue;

        List<Collider2D> cols = new List<Collider2D>();
        // All of this object's colliders are collected so its own hits can be skipped. myCol ends
        // up as the last non-trigger collider, unlike GetMainCollider, which takes the first.
        Collider2D[] colsScripts = GetComponentsInChildren<Collider2D>();
        Collider2D myCol = null;
        for (int i = 0; i < colsScripts.Length; i++)
        {
            cols.Add(colsScripts[i]);
            if(!colsScripts[i].isTrigger)
            {
                 myCol = colsScripts[i]; 
            }
        }
        // Only logs; the loop below still measures against myCol.
        if (myCol == null) { Debug.LogError("No collision collider of "+gameObject.name+" is found!"); }

        // The radius is fixed at 12, so a range above that cannot find anything farther away.
        Collider2D[] collider2Ds = Physics2D.OverlapCircleAll(transform.position, 12);
        foreach (Collider2D col in collider2Ds)
        {
            
            bool shouldContinue = false;
            foreach (Collider2D item in cols)
            {
                // Compares transforms, so any collider sharing a transform with one of this
                // object's colliders is skipped.
                if(col.transform == item.transform)
                {
                    shouldContinue = true;
                }
            }
            // Trigger colliders are ignored unless they belong to a LevelPipe.
            if (shouldContinue || (col.isTrigger && CheckComponentByCollider2D<LevelPipe>(col) == null)) continue;
           
            // Distance between the two collider surfaces; it is negative when they overlap, so
            // overlapping objects always pass the range test.
            float separation = col.Distance(myCol).distance;
            if (separation > range) continue;
            Vector2 PositionColCol = col.Distance(myCol).pointA;
            Vector2 diff = PositionColCol - (Vector2)transform.position;
            // Drops points more than 0.5 below whose slope is steeper than 0.5, about 26.6
            // degrees. Example: diff (0.4, -1) is dropped, while (3, -1) is kept because 1 < 1.5.
            if (diff.y < -0.5f && -diff.y > 0.5f * Mathf.Abs(diff.x)) continue;
            if (pipeAndGroundAllow)
            {
                LevelPipe levelPipe = CheckComponentByCollider2D<LevelPipe>(col);
                LevelGround levelGround = CheckComponentByCollider2D<LevelGround>(col);
                // With OnlyMostClose, the list is replaced only on a strictly smaller separation,
                // so it holds at most one entry; otherwise every match is appended.
                if (levelPipe != null && !HoldLevelObjectInfo.Contains(results, levelPipe.gameObject))
                {
                    print("range: " + range + " " + levelPipe.gameObject.name + ".x= " + levelPipe.gameObject.transform.position.x + " distance= " + separation);
                    if(OnlyMostClose)
                    {
                        if(separation < distance)
                        {
                            if (results.Count > 0) { results.Clear(); }
                            results.Add(new HoldLevelObjectInfo(levelPipe.gameObject, separation, PositionColCol));
                            distance = separation;
                        }
                    }
                    else
                    {
                        results.Add(new HoldLevelObjectInfo(levelPipe.gameObject, separation, PositionColCol));
                    }
                    continue;
                }
                if (levelGround != null && !HoldLevelObjectInfo.Contains(results, levelGround.gameObject))
                {
                    print("range: " + range + " " + levelGround.gameObject.name + ".x= " + levelGround.gameObject.transform.position.x + " distance= " + separation);
                    if (OnlyMostClose)
                    {
                        if (separation < distance)
                        {
                            if (results.Count > 0) { results.Clear(); }
                            results.Add(new HoldLevelObjectInfo(levelGround.gameObject, separation, PositionColCol));
                            distance = separation;
                        }
                    }
                    else
                    {
                        results.Add(new HoldLevelObjectInfo(levelGround.gameObject, separation, PositionColCol));
                    }
                    continue;
                }
            }
            DynamicBody brickBody = CheckComponentByCollider2D<DynamicBody>(col);
            BlockManager brickManager = CheckComponentByCollider2D<BlockManager>(col);
            // OBJECT-type bricks with a body are holdable unless they carry one of the seven
            // pickup or device components below.
            if (allForceObjectsAllow && brickBody != null && brickManager != null && brickManager.BrickInst.levelObject.type == BrickType.OBJECT)
            {
                Jumper jumper = CheckComponentByCollider2D<Jumper>(col);
                Teleporter teleporter = CheckComponentByCollider2D<Teleporter>(col);
                Coin coin = CheckComponentByCollider2D<Coin>(col);
                Stimpack stimpack = CheckComponentByCollider2D<Stimpack>(col);
                TimeModifier timeModifier = CheckComponentByCollider2D<TimeModifier>(col);
                WeaponUpgrade weaponUpgrade = CheckComponentByCollider2D<WeaponUpgrade>(col);
                Graviton graviton = CheckComponentByCollider2D<Graviton>(col);

                // A brick carrying any of these components matches none of the later branches
                // either, so it is skipped.
                if(jumper == null && teleporter == null && coin == null && stimpack == null && timeModifier == null && weaponUpgrade == null && graviton == null)
                {
                    if (!HoldLevelObjectInfo.Contains(results, brickBody.gameObject))
                    {
                        print("range: " + range + " " + brickBody.gameObject.name + ".x= " + brickBody.gameObject.transform.position.x + " distance= " + separation);
                        if (OnlyMostClose)
                        {
                            if (separation < distance)
                            {
                                if (results.Count > 0) { results.Clear(); }
                                results.Add(new HoldLevelObjectInfo(brickBody.gameObject, separation, PositionColCol));
                                distance = separation;
                            }
                        }
                        else
                        {
                            results.Add(new HoldLevelObjectInfo(brickBody.gameObject, separation, PositionColCol));
                        }
                    }
                    continue;
                }
            }
            // IA-type bricks are kept by the same closest-or-append rule.
            if (BrickAIOrObjectAllow && brickBody != null && brickManager != null && brickManager.BrickInst.levelObject.type == BrickType.IA)
            {
                if (!HoldLevelObjectInfo.Contains(results, brickBody.gameObject))
                {
                    print("range: " + range + " " + brickBody.gameObject.name + ".x= " + brickBody.gameObject.transform.position.x + " distance= " + separation);
                    if (OnlyMostClose)
                    {
                        if (separation < distance)
                        {
                            if (results.Count > 0) { results.Clear(); }
                            results.Add(new HoldLevelObjectInfo(brickBody.gameObject, separation, PositionColCol));
                            distance = separation;
                        }
                    }
                    else
                    {
                        results.Add(new HoldLevelObjectInfo(brickBody.gameObject, separation, PositionColCol));
                    }
                }
                continue;
            }
            // Fallback category: bodies without a BlockManager, and only those that carry a
            // PlayerBounds.
            if (backObjectAllow && brickBody != null && brickManager == null)
            {
                if (!HoldLevelObjectInfo.Contains(results, brickBody.gameObject) && CheckComponentByCollider2D<PlayerBounds>(col) != null)
                {
                        print("range: " + range + " " + brickBody.gameObject.name + ".x= " + brickBody.gameObject.transform.position.x + " distance= " + separation);
                    if (OnlyMostClose)
                    {
                        if (separation < distance)
                        {
                            if (results.Count > 0) { results.Clear(); }
                            results.Add(new HoldLevelObjectInfo(brickBody.gameObject, separation, PositionColCol));
                            distance = separation;
                        }
                    }
                    else
                    {
                        results.Add(new HoldLevelObjectInfo(brickBody.gameObject, separation, PositionColCol));
                    }
                }
                continue;
            }
        }
        return results;
    }

    /// <summary>
    /// Looks for T on the collider's object, then on its parent, then on its grandparent. The
    /// grandparent is searched only when the parent's name starts with "ColliderGFX"; the length
    /// test keeps Substring within bounds.
    /// </summary>
    private T CheckComponentByCollider2D<T>(Collider2D col)
    {
        T colScript = col.gameObject.GetComponent<T>();
        if(colScript == null && col.transform.parent != null)
        {
            colScript = col.transform.parent.gameObject.GetComponent<T>();
            if (colScript == null && col.transform.parent.parent != null && col.transform.parent.gameObject.name.Length > 10 && col.transform.parent.gameObject.name.Substring(0, 11) == "ColliderGFX")
            {
                colScript = col.transform.parent.parent.gameObject.GetComponent<T>();
            }
        }
        return colScript;
    }

    /// <summary>
    /// Casts two rays downward, 0.8 long, from points 0.4 above the main collider's bottom at plus
    /// and minus 60% of its half width. A hit on any of the five layers within 0.4 below the bottom
    /// counts. Example: height 2 places the starts 0.6 below the center, reaching 1.4 below it.
    /// </summary>
    public bool IsGrounded()
    {
        float secureBand = 0.4f;
        if(myMainCollider == null)
        {
            GetMainCollider();
        }
        float halfHeight = myMainCollider.bounds.size.y * transform.localScale.y * 0.5f;
        float halfWidth = myMainCollider.bounds.size.x * transform.localScale.x * 0.5f;
        Vector2 raycast2DStart1 = myMainCollider.offset + (Vector2)transform.position + halfWidth * 0.6f * Vector2.right + (halfHeight - secureBand) * Vector2.down;
        Vector2 raycast2DStart2 = myMainCollider.offset + (Vector2)transform.position - halfWidth * 0.6f * Vector2.right + (halfHeight - secureBand) * Vector2.down;
        int Default = 1 << 8;
        int Impassable = 1 << 11;
        int LevelImpassable = 1 << 15;
        int NOAIGeneratorPassage = 1 << 18;
        int HelpCircle = 1 << 20;
        int layerMask = (Default | Impassable | LevelImpassable | NOAIGeneratorPassage | HelpCircle);
        RaycastHit2D hit1 = Physics2D.Raycast(raycast2DStart1, Vector2.down, secureBand * 2, layerMask);
        RaycastHit2D hit2 = Physics2D.Raycast(raycast2DStart2, Vector2.down, secureBand * 2, layerMask);
        // One ray hit is enough, so standing on an edge with only one side over ground still
        // counts as grounded.
        return (hit1.collider != null || hit2.collider != null);
    }
}
