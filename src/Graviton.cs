using MoreMountains.CorgiEngine;
using UnityEngine;

/// <summary>
/// Gravity switch: flips the gravity when the player touches it (or when its IA switches gravity),
/// showing it each time through Trigger.
/// </summary>
public class Graviton : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.GetComponent<CharacterBehavior>() == null)
            return;
        Trigger();
        PhysicEvents.Instance.SwitchGravity();
    }

    /// <summary>
    /// The switch's feedback: its "Trigger" animation and its activation sound.
    /// </summary>
    public void Trigger()
    {
        Animator animator = GetComponentInChildren<Animator>();
        if (animator != null)
            animator.SetTrigger("Trigger");
        SFXObject sfx = GetComponent<SFXObject>();
        if (sfx != null)
            Renvevo.Singleton<SoundManager>.Instance.PlaySound(sfx.sfxActivated, transform.position, false);
    }
}
