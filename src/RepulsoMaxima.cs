/*
 * Short-lived shield that pushes away every tracked body except its owner and flips the direction
 * of projectiles that touch it. A ColliderInfo added in Awake supplies the tracked bodies and the
 * enter and exit events that record each body's entry velocity. FixedUpdate applies the push every
 * physics step; after shieldTime, Reject throws bodies back against their entry velocity and
 * destroys the shield.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.CorgiEngine;

public class RepulsoMaxima : MonoBehaviour
{
    ColliderInfo colliderInfo;
    /// <summary>
    /// Entry velocity of each body, kept at the same index as enteredEntities.
    /// </summary>
    List<Vector2> forceEnter = new List<Vector2>();
    /// <summary>
    /// Bodies in the order their entry velocities were recorded in forceEnter.
    /// </summary>
    List<PhysicController> enteredEntities = new List<PhysicController>();
    [HideInInspector]
    public PhysicController owner;
    public float shieldTime = 1f;
    public float repulseBaseForce = 5f;
    
    void Awake()
    {
        colliderInfo = gameObject.AddComponent<ColliderInfo>();
        colliderInfo.onPhysicObjectEnter.AddListener(OnPhysicObjectEnter);
        colliderInfo.onPhysicObjectExit.AddListener(OnPhysicObjectExit);
    }
    private void OnEnable()
    {
        // Runs again on each enable, so a reused object restarts its countdown.
        StartCoroutine(Reject());
    }

    void OnPhysicObjectEnter(PhysicController entity)
    {
        forceEnter.Add(entity.velocity);
        enteredEntities.Add(entity);
    }

    void OnPhysicObjectExit(PhysicController entity)
    {
        // Removes the entry velocity recorded for this body, keeping the lists in the same order.
        int index = enteredEntities.IndexOf(entity);
        if (index >= 0)
        {
            enteredEntities.RemoveAt(index);
            forceEnter.RemoveAt(index);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        Projectile p = collision.GetComponent<Projectile>();
        if (p != null)
        {
            p.Direction = -p.Direction;
        }
    }

    void FixedUpdate()
    {
        for (int i = colliderInfo.entityAffectedList.Count - 1; i >= 0; i--)
        {
            PhysicController entity = colliderInfo.entityAffectedList[i];
            if (entity == owner || entity == null)
                continue;
            Vector2 dirRepulse = (entity.transform.position - transform.position).normalized;
            if (entity.ActiveMode == PhysicController.PhysicMode.UNITY)
            {
                entity.myRigidbody.velocity *= 0.5f;
                // The net result is a quarter of the old velocity plus the push: (8,0) becomes
                // (4,0), then (4,0) + (-2,0) + dir * repulseBaseForce.
                entity.myRigidbody.velocity += (-entity.myRigidbody.velocity * 0.5f) + dirRepulse * repulseBaseForce;
            }
            else
            {
                // Simulated bodies are pushed harder the faster they were moving on entry, plus
                // the constant base push.
                entity.simulatedBody.AddForce(dirRepulse * forceEnter[i].magnitude + dirRepulse * repulseBaseForce, ForceMode2D.Force, true, 0.5f, Space.Self); 
            }
        }
    }

    System.Collections.IEnumerator Reject()
    {
        yield return new WaitForSeconds(shieldTime);
        for (int i = colliderInfo.entityAffectedList.Count - 1; i >= 0 ; i--)
        {
            if (colliderInfo.entityAffectedList[i] == owner || colliderInfo.entityAffectedList[i] == null)
                continue;
            // Reverses each body's recorded entry velocity, sending it back the way it came.
            colliderInfo.entityAffectedList[i].myRigidbody.velocity = -forceEnter[i];
        }
        // The shield removes itself once the throw-back is applied.
        Destroy(gameObject);
    }
}
