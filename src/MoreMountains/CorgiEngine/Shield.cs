using UnityEngine;
using Renvevo;

namespace MoreMountains.CorgiEngine
{
    /// <summary>
    /// Add this class to a trigger collider 2D: a character entering it gets a shield for a given duration, and the pickup disappears.
    /// </summary>
    public class Shield : MonoBehaviour, IPlayerRespawnListener, Interfaces.IReinitializable
    {
        public GameObject Effect;
        public float giveShieldDuration = 5;

        public virtual void OnTriggerEnter2D(Collider2D collider)
        {
            CorgiController controller = collider.GetComponent<CorgiController>();
            CharacterBehavior character = collider.GetComponent<CharacterBehavior>();

            if (controller == null || character == null)
            {
                return;
            }

            if (collider.GetComponent<CharacterBehavior>() == null)
            {
                return;
            }

            ShieldBehavior shield = collider.gameObject.GetComponent<ShieldBehavior>();
            if (shield == null)
            {
                // Added on the first pickup and reused afterwards. Init restarts the duration each
                // time.
                shield = collider.gameObject.AddComponent<ShieldBehavior>();
            }
            shield.Init(giveShieldDuration, true);
            if(Effect != null)
                Instantiate(Effect, transform.position, transform.rotation);

            // Requires an SFXObject on this object.
            SoundManager.Instance.PlaySound(GetComponent<SFXObject>().sfxActivated, transform.localPosition, false);
            // Deactivated rather than destroyed, so Enable can bring the pickup back.
            gameObject.SetActive(false);
        }

        //Called when our player respawns in this checkpoint
        public virtual void onPlayerRespawnInThisCheckpoint(CheckPoint checkpoint, CharacterBehavior player)
        {
        }

        public void Enable()
        {
            gameObject.SetActive(true);
        }
    }
}
