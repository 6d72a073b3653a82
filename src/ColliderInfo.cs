using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Keeps the physic objects whose active collider is inside this object's trigger, in the order
/// they came in, and tells when one comes in or goes out.
/// </summary>
public class ColliderInfo : MonoBehaviour
{
    public UnityEvent<PhysicController> onPhysicObjectEnter = new UnityEvent<PhysicController>();
    public UnityEvent<PhysicController> onPhysicObjectExit = new UnityEvent<PhysicController>();
    public List<PhysicController> entityAffectedList = new List<PhysicController>();

    private void OnTriggerEnter2D(Collider2D collision)
    {
        PhysicController entity = collision.GetComponentInParent<PhysicController>();
        // An object with two colliders counts once, through the one it uses.
        if (entity == null || entity.ActiveCollider != collision || entityAffectedList.Contains(entity))
            return;
        entityAffectedList.Add(entity);
        onPhysicObjectEnter.Invoke(entity);
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        PhysicController entity = collision.GetComponentInParent<PhysicController>();
        if (entity == null || entity.ActiveCollider != collision || !entityAffectedList.Remove(entity))
            return;
        onPhysicObjectExit.Invoke(entity);
    }
}
