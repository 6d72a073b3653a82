using System.Collections;
using MoreMountains.CorgiEngine;
using UnityEngine;

/// <summary>
/// Hook point of an object (its parent): the player touching it in the air is pulled to it
/// (CharacterBehavior.StartHook). After a release it waits rehookDelay before catching again, so the
/// player can jump off while still touching it.
/// </summary>
public class HookAttachment : MonoBehaviour
{
    public float rehookDelay = 0.5f;

    bool armed = true;

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (!armed)
            return;
        IABehaviour ia = GetComponentInParent<IABehaviour>();
        if (ia != null && !ia.canBeHook)
            return;
        CharacterBehavior player = collider.GetComponent<CharacterBehavior>();
        if (player != null)
            player.StartHook(transform);
    }

    public void OnStopHook()
    {
        armed = false;
        StartCoroutine(Rearm());
    }

    IEnumerator Rearm()
    {
        yield return new WaitForSeconds(rehookDelay);
        armed = true;
    }
}
