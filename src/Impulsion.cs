/*
 * Runs a timed point-effector explosion over the bodies that a ColliderInfo reports inside the
 * area. StartExplosion enables the effector and starts two coroutines: Explode, which toggles
 * graphics and collision ignoring for timeExplosion seconds and then shuts the effector off, and
 * ApplyDamageToEntity, which waits timeBeforeApplyDamage, then pushes and damages each body. While
 * the effector is on, FixedUpdate reshapes its force along explosionForce. ColliderInfo enter and
 * exit events keep collision ignoring in step for bodies that arrive or leave mid-blast.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Collider2D), typeof(PointEffector2D))]
public class Impulsion : MonoBehaviour
{
    [Space(5)]
    [Header("force")]
    [Space(5)]
    public AnimationCurve explosionForce;
    public float startForce;
    public float endForce;

    [Space(5)]
    [Header("Area")]
    [Space(5)]
    public Collider2D areaEffect;

    [Space(5)]
    [Header("Entity Affected")]
    [Space(5)]
    public bool disableCollisionOnAttract;
    public bool disableCollisionOnExpulse;

    [Space(5)]
    [Header("GFX")]
    [Space(5)]
    [Tooltip("This GFX will be active/disactive during the explosion duration, you can put particle, anim...")]
    public GameObject gfxEffect;

    [Space(5)]
    [Header("Time")]
    [Space(5)]
    public float timeExplosion = 0.2f;

    PointEffector2D effector;
    ColliderInfo colInfo;
    /// <summary>
    /// Seconds elapsed since the effector was enabled; reset to zero only when Explode finishes.
    /// </summary>
    float count;

    [Range(0, 99999)]
    public float damageBase = 10.0f;
    public bool decreaseDamageOverDistance = true;
    public float repulseForceOnDamaging = 15;
    public float timeBeforeApplyDamage = 0.2f;

    public List<PhysicController> ignoredCollider = new List<PhysicController>();
    
    public void Awake()
    {
        if (areaEffect == null)
        {
            areaEffect = GetComponent<Collider2D>();
        }

        effector = GetComponent<PointEffector2D>();
        colInfo = GetComponent<ColliderInfo>();
        if (colInfo == null)
        {
            // Reuses an existing ColliderInfo when one is present, so the listeners below attach
            // to whichever instance tracks the area.
            colInfo = gameObject.AddComponent<ColliderInfo>();
        }
        
        colInfo.onPhysicObjectEnter.AddListener(OnDynamicEnter);
        colInfo.onPhysicObjectExit.AddListener(OnDynamicExit);
        // Starts disabled so the effector applies no force until StartExplosion is called.
        effector.enabled = false;
    }

    public void StartExplosion()
    {
        // An enabled effector means a blast is already running, so a second call is ignored until
        // Explode disables it.
        if(effector.isActiveAndEnabled)
            return;
        
        effector.enabled = true;
        StartCoroutine(ApplyDamageToEntity());
        StartCoroutine(Explode());
    }

    IEnumerator ApplyDamageToEntity()
    {
        yield return new WaitForSeconds(timeBeforeApplyDamage);
        
        // The count is taken after the wait, so only bodies present at that moment are processed.
        int length = colInfo.entityAffectedList.Count;
        for (int i = 0; i < length; i++)
        {
            PhysicController entity = colInfo.entityAffectedList[i];
            if (entity == null) continue;
            bool canDamage = true;
            // Ignored bodies are still repulsed below; they are only skipped for damage.
            foreach (var ignored in ignoredCollider)
            {
                if (entity == ignored)
                {
                    canDamage = false;
                }
            }

            // repulse
            float distanceCoef = -1;
            Collider2D otherCollider = entity.ActiveCollider;
            // repulse to enemy;
            if (entity.ActiveMode == PhysicController.PhysicMode.SIMULATED)
            {
                if (distanceCoef == -1 && otherCollider != null)
                {
                    // Closeness ratio based on the area's width: with width 4 and centres 1 apart,
                    // (4 - 1) / 4 = 0.75. The value is computed once here and reused for damage.
                    distanceCoef = (areaEffect.bounds.size.x - (otherCollider.bounds.center - areaEffect.bounds.center).magnitude) / areaEffect.bounds.size.x;
                }
                if (distanceCoef > -1)
                {
                    var dir = (entity.transform.position - areaEffect.bounds.center).normalized;
                    entity.simulatedBody.AddForce(dir * repulseForceOnDamaging * distanceCoef, ForceMode2D.Force, true, 0.5f, Space.Self);
                }
            }
            // do damage
            if (!canDamage) continue;
            float damageTake = damageBase;
            if (decreaseDamageOverDistance)
            {
                // Recomputed here only when the entity was not simulated, since the repulse branch
                // already set it otherwise.
                if (distanceCoef == -1 && otherCollider != null)
                {
                    distanceCoef = (areaEffect.bounds.size.x - (otherCollider.bounds.center - areaEffect.bounds.center).magnitude) / areaEffect.bounds.size.x;
                }
                if (distanceCoef > -1)
                {
                    // With damageBase 10 and ratio 0.75 this gives 7.5; bodies farther than the
                    // area's width get a negative ratio and so take no damage.
                    damageTake = distanceCoef * damageBase;
                }
            }

            if (damageTake > 0)
                entity.TakeSimpleDamage(damageTake);
        }
    }
    private void FixedUpdate()
    {
        if(effector.isActiveAndEnabled)
        {
            // count / timeExplosion runs from 0 to 1 over the blast; the curve turns that into the
            // blend between startForce and endForce, and Mathf.Lerp clamps the blend to that
            // range.
            effector.forceMagnitude = Mathf.Lerp(startForce,endForce,explosionForce.Evaluate(count/timeExplosion));
            count += Time.fixedDeltaTime;
        }
    }

    void OnDynamicEnter(PhysicController collision)
    {
        // Enter events can fire at any time, but collision is only changed while a blast is
        // active.
        PhysicController script = collision.gameObject.GetComponent<PhysicController>();
        if (script != null)
        {
            if (effector.isActiveAndEnabled)
            {
                IgnoreCollisionWithAffectedEntity(true, collision);
            }
        }
    }

    void OnDynamicExit(PhysicController collision)
    {
        IgnoreCollisionWithAffectedEntity(false, collision);
    }

    void IgnoreCollisionWithAffectedEntity(bool shouldNotCollide, PhysicController concerned)
    {
        // All collision and gravity changes are skipped unless disableCollisionOnExpulse is set.
        if(!disableCollisionOnExpulse)
            return;
        
        foreach (var entity in colInfo.entityAffectedList)
        {
            if (entity == null) continue;
            // Gravity is switched off together with collision and restored when collision is
            // restored.
            entity.isGravityImpacted = !shouldNotCollide;
            Physics2D.IgnoreCollision(entity.ActiveCollider, concerned.ActiveCollider, shouldNotCollide);
        }
    }

    IEnumerator Explode()
    {
        if (gfxEffect != null)
        {
            gfxEffect.SetActive(true);
        }

        // Every pair of bodies already in the area stops colliding for the blast's duration.
        foreach (var entity in colInfo.entityAffectedList)
        {
            IgnoreCollisionWithAffectedEntity(true, entity);
        }
        
        yield return new WaitForSeconds(timeExplosion);
        
        foreach (var entity in colInfo.entityAffectedList)
        {
            IgnoreCollisionWithAffectedEntity(false, entity);
        }
        
        if (gfxEffect != null)
        {
            gfxEffect.SetActive(false);
        }
        
        // The effector is disabled last, after collisions are restored, so a new StartExplosion
        // cannot overlap the teardown.
        effector.enabled = false;
        count = 0;
    }

    private void OnDestroy()
    {
        if(colInfo==null)
            return;
        
        colInfo.onPhysicObjectEnter.RemoveListener(OnDynamicEnter);
        colInfo.onPhysicObjectExit.RemoveListener(OnDynamicExit);
    }
}
