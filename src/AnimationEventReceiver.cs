/*
 * Relays parameterless private callbacks, such as animation events that find methods by name, to
 * the EnemyBehavior set in the inspector. Most ask it for a one-shot state, while the death and
 * build callbacks reach further into the object hierarchy.
 */
using UnityEngine;
using Renvevo.Level;
using MoreMountains.CorgiEngine;

public class AnimationEventReceiver : MonoBehaviour
{
    [SerializeField]
    EnemyBehavior myAnimatedObjectBehavior;

    void OnStep()
    {
        if (myAnimatedObjectBehavior != null)
            myAnimatedObjectBehavior.OneShotState(EnemyBehavior.State.Step);
    }

    void OnAttackValid()
    {
        if (myAnimatedObjectBehavior != null)
            myAnimatedObjectBehavior.OneShotState(EnemyBehavior.State.Special1);
    }

    void OnDeathFx()
    {
        if (myAnimatedObjectBehavior != null)
            myAnimatedObjectBehavior.OneShotState(EnemyBehavior.State.dieEnd);
    }

    /// <summary>
    /// Destruction goes through the Health found two levels up the hierarchy when there is one; the
    /// behavior's GameObject is then deactivated whether or not that Health exists.
    /// </summary>
    void animDeathExplosion()
    {
        if (transform.parent != null && transform.parent.parent != null && transform.parent.parent.GetComponent<Health>() != null)
        {
            transform.parent.parent.GetComponent<Health>().AnimDestruction();
        }
        myAnimatedObjectBehavior.gameObject.SetActive(false);
    }

    /// <summary>
    /// The boss explosion is placed at the body transform of a Boss1Behavior two levels up, not at
    /// this object; for anything else the call only logs.
    /// </summary>
    void animDeathBossExplosion()
    {
        if (transform.parent != null && transform.parent.parent != null && transform.parent.parent.GetComponent<Boss1Behavior>() != null)
        {
            FxCreator.AddFX(gameObject, transform.parent.parent.GetComponent<Boss1Behavior>().bodyTransform.position, null, "ExplosionDeathBoss", true, 1.0f);
        }
        else
        {
            Debug.Log("This is not a boss");
        }
    }

    void PlatformBuilt()
    {
        // The cast yields null for any other EnemyBehavior subtype, so on other objects the event
        // does nothing.
        DislocatingPlatformBehavior currentAsDislocatingPlatform = myAnimatedObjectBehavior as DislocatingPlatformBehavior;
        if (currentAsDislocatingPlatform != null)
        {
            currentAsDislocatingPlatform.BuildPlatform();
        }
    }

    void SpikesBuilt()
    {
        // As with PlatformBuilt, the call is dropped unless the behavior is a
        // DislocatingSpikesBehavior.
        DislocatingSpikesBehavior currentAsDislocatingSpikes = myAnimatedObjectBehavior as DislocatingSpikesBehavior;
        if (currentAsDislocatingSpikes != null)
        {
            currentAsDislocatingSpikes.BuildSpikes();
        }
    }
}
