/*
 * A short-lived circular trigger that damages whatever stays inside it. Init places it, sets the
 * CircleCollider2D radius and copies damage, knockback, lifetime and target flags. Update destroys
 * it once duration drops below zero, unless alwaysActive is set. OnTriggerStay2D skips the object
 * whose instance ID was given to AddIgnore. It damages and knocks back a non-invincible
 * Player-tagged CharacterBehavior when harmPlayer is set, and it damages any other CanTakeDamage
 * when harmEnemies is set.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;

/// <summary>
/// Event to deal damage to the player
/// Add to the trigger prefab to deal damage during touch
/// </summary>
public class TemporaryDamageArea : MonoBehaviour{

    // Extraordinary attack support
    [SerializeField]
    private bool harmEnemies;

    [SerializeField]
    public bool alwaysActive;

    [SerializeField]
    private int parentId;

    [SerializeField]
    private int damageToGive = 1;

    [SerializeField]
    private bool harmPlayer = true;

    [SerializeField]
    private float hitForce = 10f;

    /// <summary>
    /// Seconds of life left; Init overwrites it and Update counts it down.
    /// </summary>
    private float duration = 0.2f;

    /// <summary>
    /// Attack only once, prevent the player from taking damage continuously
    /// </summary>
    private bool hitOnceOnly = true;

    /// <summary>
    /// In the specified position, configure the attack strength
    /// </summary>
    public void Init(float radius, Vector3 pos, int damageToGive, float hitForce = 10f, float duration = 0.2f, bool harmPlayer = true, bool harmEnemies = false, bool hitOnceOnly = true)
    {
        transform.position = pos;

        CircleCollider2D circleCollider = GetComponent<CircleCollider2D>();
       
        circleCollider.radius = radius;
        this.damageToGive = damageToGive;
        this.hitForce = hitForce;
        this.duration = duration;
        this.harmPlayer = harmPlayer;
        this.harmEnemies = harmEnemies;
        this.hitOnceOnly = hitOnceOnly;
    }

    public void Update(){
        if (alwaysActive)
            return;


        duration -= Time.deltaTime;
        if(duration < 0)
        {
            // Destruction happens only once the remaining time is strictly negative.
            Object.Destroy(gameObject);
        }
    }

    public void AddIgnore(int parentID)
    {
        this.parentId = parentID;
    }

    public virtual void OnTriggerStay2D(Collider2D collider)
    {

        Health h = collider.GetComponentInParent<Health>();
        // Health is found with GetComponentInParent, so child colliders of the ignored object are
        // skipped too.
        if (h != null && parentId == (h.gameObject.GetInstanceID()))
            return;

        CanTakeDamage dcs = collider.GetComponentInChildren<CanTakeDamage>();

        // check for second parent
        if (dcs == null && collider.transform.parent != null)
        {
            dcs = collider.transform.parent.GetComponent<CanTakeDamage>();
        }

        CharacterBehavior cb = collider.GetComponent<CharacterBehavior>();
        // Counting as the player needs a CharacterBehavior on the collider's own object and the
        // Player tag.
        bool playerDetect = cb != null && (collider.CompareTag("Player"));

        if (harmPlayer && playerDetect && !cb.IsInvicible)
        {
            CorgiController cc = cb.GetComponent<CorgiController>();

            // Knockback points from the area's centre toward the player. For example, a player 3
            // right and 4 up gives (0.6, 0.8), which times the default hitForce of 10 is a force
            // of (6, 8).
            Vector2 dmgDir = (cb.transform.position - transform.position);
            dmgDir.Normalize();

            cb.TakeDamage(damageToGive, gameObject);
            // Horizontal movement values are cleared before the knockback force is applied.
            cb.horizontalMove = 0f;
            cb.normalizedHorizontalSpeed = 0f;
            cc.SetForce(new Vector2(dmgDir.x * hitForce, dmgDir.y * hitForce));

            // A duration of -1 makes the next Update destroy the area, unless alwaysActive makes
            // Update return early.
            if (hitOnceOnly)
                duration = -1;
        }


        // Every non-player collider enters here, and only those with a CanTakeDamage found take
        // damage.
        if (harmEnemies && !playerDetect)
        {
            if (dcs == null && collider.transform.parent != null)
            {
                CanTakeDamage dcs2 = collider.transform.parent.GetComponent<CanTakeDamage>();

                if (dcs2 != null)
                    dcs = dcs2;
            }


            if (dcs != null)
            {
                dcs.TakeDamage(damageToGive, gameObject);
            }


            return;
        }
        
    }
}
