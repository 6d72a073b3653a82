using UnityEngine;

/// <summary>
/// Pulls the physic objects inside its trigger towards its centre, all but its owner, for lifeTime
/// seconds, then vanishes.
/// </summary>
public class BlackHole : MonoBehaviour
{
    [HideInInspector]
    public PhysicController Owner;
    public float lifeTime = 3f;
    public float attractionForce = 30f;

    ColliderInfo area;

    void Awake()
    {
        area = GetComponent<ColliderInfo>();
        if (area == null)
            area = gameObject.AddComponent<ColliderInfo>();
    }

    void Start()
    {
        Destroy(gameObject, lifeTime);
    }

    void FixedUpdate()
    {
        foreach (PhysicController entity in area.entityAffectedList)
        {
            if (entity == null || entity == Owner)
                continue;
            Vector2 pull = ((Vector2)(transform.position - entity.transform.position)).normalized * attractionForce;
            // A simulated body takes a force as a change of speed, so it gets this step's share.
            if (entity.ActiveMode == PhysicController.PhysicMode.UNITY)
                entity.physicBody.AddForce(pull, ForceMode2D.Force, false, 0f, Space.World);
            else
                entity.simulatedBody.AddForce(pull * Time.fixedDeltaTime, ForceMode2D.Force, false, 0f, Space.World);
        }
    }
}
