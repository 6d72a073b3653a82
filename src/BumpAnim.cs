/*
 * Pulses an object's x and y scale up to 1.25 and back down to 1, either once or repeatedly.
 * Play(false) starts one pulse coroutine if none is running and the object is active. Play(true)
 * sets a loop flag, and Update restarts the pulse whenever the previous one has finished. While
 * looping, further Play calls are ignored until Stop clears the flags and resets the scale to one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class BumpAnim : MonoBehaviour
{
    public float speed;

    private bool isLooping = false;
    private bool isPlaying = false;

    private Coroutine currentCoroutine;

    public void Play(bool loop)
    {
        if (isLooping)
        {
            return ;
        }

        isLooping = loop;
        if (!isLooping && currentCoroutine == null && gameObject.activeSelf)
        {
            currentCoroutine = StartCoroutine(PlayAnim());
        }
    }

    public void Stop()
    {
        isLooping = false;
        isPlaying = false;
        transform.localScale = Vector3.one;
        currentCoroutine = null;
    }

    private void Update()
    {
        // The isPlaying check keeps Update from starting a second pulse on every frame while one
        // is still running.
        if (isLooping && !isPlaying)
        {
            currentCoroutine = StartCoroutine(PlayAnim());
        }
    }

    private IEnumerator PlayAnim()
    {
        isPlaying = true;
        float step;


        // speed is scale units per second. With speed 0.75, the rise from 1 to 1.25 takes about a
        // third of a second and the fall takes the same. The z scale is never changed.
        while(transform.localScale.x < 1.25f)
        {
            step = Time.deltaTime * speed;
            transform.localScale = new Vector3(transform.localScale.x + step, transform.localScale.y + step, transform.localScale.z);
            yield return null;
        }

        while(transform.localScale.x > 1f)
        {
            step = Time.deltaTime * speed;
            transform.localScale = new Vector3(transform.localScale.x - step, transform.localScale.y - step, transform.localScale.z);
            yield return null;
        }

        isPlaying = false;
        currentCoroutine = null;
    }
}
