using MoreMountains.CorgiEngine;
using UnityEngine;

/// <summary>
/// Gravity switch: its IA's SwitchGravity shows the switch through Trigger.
/// </summary>
public class Graviton : MonoBehaviour
{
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
