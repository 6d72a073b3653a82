/*
 * Fades an image in on mouse over and back to startAlpha on exit, and toggles optional vfx and
 * glow objects with it. Both handlers do nothing while a TutoCreateManager instance exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TranslucentButton : MonoBehaviour
{
    public float startAlpha;
    public float speed;
    public Image image;
    public GameObject vfx;
    public GameObject glow;

    IEnumerator DecreaseAlpha(float target)
    {
        Color newColor = image.color;
        while (image.color.a > target)
        {
            // Alpha drops by speed units per second, e.g. speed 2 takes 0.5 s from 1 to 0, and the
            // last frame can go past the target.
            newColor.a -= Time.deltaTime * speed;
            image.color = newColor;
            yield return null;
        }
    }

    IEnumerator IncreaseAlpha(float target)
    {
        Color newColor = image.color;
        while (image.color.a < target)
        {
            newColor.a += Time.deltaTime * speed;
            image.color = newColor;
            yield return null;
        }
    }

    void OnMouseEnter()
    {
        if(TutoCreateManager.instance == null)
        {
            // Stopping running fades first keeps an old fade from pulling against the new one.
            StopAllCoroutines();
            UpdateVFX(true);
            StartCoroutine(IncreaseAlpha(1f));
        }
    }

    void OnMouseExit()
    {
        if (TutoCreateManager.instance == null)
        {

            StopAllCoroutines();
            UpdateVFX(false);
            StartCoroutine(DecreaseAlpha(startAlpha));
        }
    }

    public void UpdateVFX(bool val)
    {
        if (vfx != null) vfx.SetActive(val);
        if (glow != null) glow.SetActive(val);
    }
}
