using System.Collections;
using MoreMountains.CorgiEngine;
using UnityEngine;

/// <summary>
/// Pickup that sets the game speed to timeScale for duration seconds of game time when the player
/// takes it.
/// </summary>
public class TimeModifier : MonoBehaviour
{
    public float timeScale = 0.5f;
    public float duration = 5f;

    void OnTriggerEnter2D(Collider2D collider)
    {
        CharacterBehavior player = collider.GetComponent<CharacterBehavior>();
        if (player == null)
            return;
        Time.timeScale = timeScale;
        // Run by the player, as this pickup is gone at once.
        player.StartCoroutine(RestoreTime(duration));
        gameObject.SetActive(false);
    }

    static IEnumerator RestoreTime(float delay)
    {
        yield return new WaitForSeconds(delay);
        Time.timeScale = 1f;
    }
}
