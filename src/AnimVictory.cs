/*
 * Plays a one-shot victory effect: on start it hides five firework objects, then a single
 * coroutine moves the confetti object above the main camera and switches the fireworks on in three
 * timed waves.
 */
using System.Collections;
using UnityEngine;


public class AnimVictory : MonoBehaviour
{
    public GameObject confettis;
    public float decalageY;
    public GameObject blueFirework;
    public GameObject redFirework;
    public GameObject greenFirework;
    public GameObject yellowFirework;
    public GameObject hugeFirework;

    void Start()
    {
        blueFirework.SetActive(false);
        redFirework.SetActive(false);
        greenFirework.SetActive(false);
        yellowFirework.SetActive(false);
        hugeFirework.SetActive(false);

        StartCoroutine(animFireworks());
    }

    IEnumerator animFireworks()
    {
        // Resumes after the frame has rendered, so the camera position read below is the one left
        // by all of this frame's updates.
        yield return new WaitForEndOfFrame();
        confettis.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y + decalageY, 0);

        // The waves land about 0.3 s, 0.5 s and 0.7 s after that frame: red and yellow, then blue
        // and green, then the huge one.
        yield return new WaitForSeconds(0.3f);
        redFirework.SetActive(true);
        yellowFirework.SetActive(true);

        yield return new WaitForSeconds(0.2f);
        blueFirework.SetActive(true);
        greenFirework.SetActive(true);

        yield return new WaitForSeconds(0.2f);
        hugeFirework.SetActive(true);
    }
}
