/*
 * Hurts a player character and knocks it back in every physics step it stays inside this object's
 * trigger, unless the character is invincible. The push points from this object's position to the
 * character's, normalized and then scaled by 10 on each axis, and the character's horizontal input
 * is zeroed first. If a BatBehavior sits on the same object, it also plays its attack sound.
 */
using UnityEngine;

namespace MoreMountains.CorgiEngine
{
    /// <summary>
    /// Damages and pushes back a player character staying in this object's trigger.
    /// </summary>
    public class GiveDamageToPlayer : MonoBehaviour
    {
        protected Vector2 lastPosition;
        protected Vector2 velocity;
        public int damageToGive = 1;
        private float damageForceX = 10f;
        private float damageForceY = 10f;

        public virtual void Update()
        {
            // The subtraction is previous minus current position, so velocity points opposite to
            // the motion; nothing in this class reads it.
            velocity = (lastPosition - (Vector2)transform.position) / Time.deltaTime;
            lastPosition = (Vector2)transform.position;
        }

        public virtual void OnTriggerStay2D(Collider2D collider)
        {
            CharacterBehavior character = collider.GetComponent<CharacterBehavior>();
            if (!collider.CompareTag("Player") || character == null)
            {
                return;
            }

            if (character.IsInvicible)
            {
                return;
            }

            CorgiController controller = character.GetComponent<CorgiController>();
            BatBehavior bat = gameObject.GetComponent<BatBehavior>();
            Vector2 direction = (Vector2)(character.transform.position - transform.position);
            direction.Normalize();

            if (bat != null)
            {
                bat.PlayAttackSfx();
            }

            character.TakeDamage(damageToGive, gameObject, false);
            character.horizontalMove = 0f;
            character.normalizedHorizontalSpeed = 0f;
            controller.SetForce(new Vector2(direction.x * damageForceX, direction.y * damageForceY), Space.World);
        }
    }
}
