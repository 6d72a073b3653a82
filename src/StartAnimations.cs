/*
 * Waits a random delay between minTime and maxTime seconds after start, then plays the attached
 * Animation once. After that, Update does nothing more.
 */
using UnityEngine;
public class StartAnimations : MonoBehaviour
{
    public float maxTime = 2f;
    public float minTime;
    private float realTime;
    private float cooldown;
    private bool isPlaying;

    private void Start()
    {
        realTime = Random.Range(minTime, maxTime);
    }

    private void Update()
    {
        // The delay is counted in frame time. For example, a delay of 1.5 at 0.5 per frame plays
        // on the fourth frame.
        if (cooldown < realTime && !isPlaying) cooldown += Time.deltaTime;
        else if (!isPlaying)
        {
            isPlaying = true;
            GetComponent<Animation>().Play();
        }
    }
}
