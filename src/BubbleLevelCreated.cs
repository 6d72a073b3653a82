/*
 * Toggles a level bubble between its text and image detail views. Each click flips a visibility
 * flag, plays the show or hide animation and starts a coroutine that cross-fades the text and
 * image alphas by the same amount each frame. Reset snaps straight back to the hidden state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BubbleLevelCreated : MonoBehaviour {

    public Animation animBubble;
    public Text detailText;
    public Image detailImage;
    public float speed;

    private bool isVisible;


    #region Bubble Detail      
    // Détail Bubble Level Button ===================================================
    public void OnClickDetail()
    {
        isVisible = !isVisible;
        // Stopping the running fade first keeps two coroutines from pushing the same alphas in
        // opposite directions when clicks come quickly.
        StopAllCoroutines();
        if (isVisible)
        {
            animBubble.Play("DetailMenuBubbleLevelShow");
            StartCoroutine(FadeToSprite());
        }
        else
        {
            animBubble.Play("DetailMenuBubbleLevelHide");
            StartCoroutine(FadeToText());
        }
    }
    IEnumerator FadeToSprite()
    {
        // The alpha moves by deltaTime * speed each frame, so with speed 2 at 60 fps the image
        // goes from 0 to 1 in about 30 frames.
        while (detailImage.color.a < 1)
        {
            Color newColor = detailText.color;
            float addingvalue = Time.deltaTime * speed;
            newColor.a -= addingvalue;
            detailText.color = newColor;

            newColor = detailImage.color;
            newColor.a += addingvalue;
            detailImage.color = newColor;

            yield return null;
        }
    }
    IEnumerator FadeToText()
    {
        while (detailText.color.a < 1)
        {
            Color newColor = detailText.color;
            float addingvalue = Time.deltaTime * speed;
            newColor.a += addingvalue;
            detailText.color = newColor;

            newColor = detailImage.color;
            newColor.a -= addingvalue;
            detailImage.color = newColor;
            yield return null;
        }

    }
    /// <summary>
    /// This only acts while the detail view is shown. It plays the hide animation and sets the text
    /// fully opaque and the image to transparent white at once, with no fade.
    /// </summary>
    public void Reset()
    {
        if (isVisible)
        {
            Color textColor = detailText.color;
            isVisible = false;
            animBubble.Play("DetailMenuBubbleLevelHide");
            textColor.a = 1;
            detailText.color = textColor;
            textColor = Color.white;
            textColor.a = 0;
            detailImage.color = textColor;
        }
    }
    #endregion
}
