/*
 * Animates a popup panel and its background in and out. Showing activates the object, scales the
 * panel up from zero with iTween and fades the background CanvasGroup in. Hiding plays the close
 * sound, fades the background out, scales the panel to zero and deactivates the object after 0.2
 * s.
 */
using System.Collections;
using UnityEngine;
using Renvevo;
using MoreMountains.CorgiEngine;

public class OpenAndClosePopupManager : MonoBehaviour {
    
    public GameObject panel;
    public GameObject background;

    public void SetModeVisible()
    {
        // Activation comes first because Unity cannot start coroutines on an inactive object.
        gameObject.SetActive(true);
        panel.transform.localScale = Vector3.zero;
        iTween.ScaleTo(panel, iTween.Hash(new object[] { "x", 1, "y", 1, "z", 1, "time", 0.3, "delay", 0.2, "easetype", iTween.EaseType.easeOutBack }));
        StartCoroutine(FadeBG(true, background));
    }

    public void SetModeHide()
    {
        Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClose, transform.position);
        StartCoroutine(FadeBG(false, background));
        StartCoroutine(Disable());
    }

    IEnumerator Disable()
    {
        iTween.ScaleTo(panel, iTween.Hash(new object[] { "x", 0, "y", 0, "z", 0, "time", 0.2, "easetype", iTween.EaseType.easeInCubic }));
        yield return new WaitForSeconds(0.2f);
        this.gameObject.SetActive(false);
    }
    
    IEnumerator FadeBG(bool isOpening, GameObject fadeTarget)
    {
        float alpha = 0f;
        float timing = 0f;
        while (timing <= 1)
        {
            // Stepping by 3 * deltaTime makes the fade last about a third of a second. SmoothStep
            // clamps its input, so the last pass lands on exactly 1 or 0.
            timing += 3 * Time.deltaTime;
            if (isOpening)
            {
                alpha = Mathf.SmoothStep(0f, 1f, timing);
            }
            else
            {
                alpha = Mathf.SmoothStep(1f, 0f, timing);
            }
            fadeTarget.GetComponent<CanvasGroup>().alpha = alpha;
            yield return new WaitForSeconds(Time.deltaTime);
        }
    }
}
