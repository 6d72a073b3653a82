using Renvevo;
using Renvevo.Level;
using MoreMountains.CorgiEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DamageArea : MonoBehaviour
{
    public float HitForce;
    public int DamageToGive = 1;
    public float MinWaitTimeBetweenTwoHits = 0.2f;

    //Contains the entities that have been hit recently
    private List<Collider2D> damagedEntities = new List<Collider2D>();

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    //Damages a player or an object that has health, once per hit interval
    private void OnTriggerStay2D(Collider2D collider)
    {
        // Skips edit mode, colliders still in their cooldown, colliders tagged Undamageable, and
        // anything that is neither the player nor has a Health in its parents.
        if (LevelManager.State == LevelManager.LevelState.Edit || damagedEntities.Contains(collider) ||
            collider.CompareTag("Undamageable") || (!collider.CompareTag("Player") && collider.GetComponentInParent<Health>() == null))
            return;

        DamageEntity(collider);
        // Listing the collider before the coroutine starts keeps OnTriggerStay2D from hitting it
        // again every physics step.
        damagedEntities.Add(collider);
        StartCoroutine(RemoveEntityFromList(collider));
    }

    //Adds force to damaged player
    void DamageEntity(Collider2D collider)
    {

        // Colliders without a PhysicController in their parents have no body to push, so their
        // Health takes the damage; otherwise the push goes to whichever body matches its active mode.
        PhysicController p = collider.GetComponentInParent<PhysicController>();
        if (p == null)
        {
            collider.GetComponentInParent<Health>().TakeDamage(DamageToGive, gameObject);
            return;
        }
        p.TakeDamage(DamageToGive);

        // Knockback points from the area's centre to the victim, e.g. victim at (3,0) and area at
        // (1,0) gives direction (1,0) scaled by HitForce.
        Vector2 dmgDirection = collider.transform.position - transform.position;
        dmgDirection.Normalize();

        if (p.ActiveMode == PhysicController.PhysicMode.UNITY)
            p.physicBody.SetForce(dmgDirection * HitForce, 0.5f);
        else
            p.simulatedBody.SetForce(dmgDirection * HitForce, 0.5f);
    }

    private IEnumerator RemoveEntityFromList(Collider2D collider)
    {
        yield return new WaitForSeconds(MinWaitTimeBetweenTwoHits);
        // The collider may have been destroyed during the wait, so it is only removed while still
        // alive.
        if (damagedEntities != null && collider != null)
        {
            damagedEntities.Remove(collider);
        }
    }
}
