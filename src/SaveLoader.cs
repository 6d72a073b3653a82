/*
 * Shows save feedback on a UI overlay: a loading circle while saving, then a check mark or an
 * error image with error text, fading out after a delay. iTween runs the fades and calls the alpha
 * setters below by name. A coroutine waits out the delay and the fade, then deactivates the
 * overlay. Instance looks in every loaded scene for a SaveLoader before creating a bare one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SaveLoader : MonoBehaviour
{
    protected static SaveLoader _instance;

    public CanvasGroup loader;
    public Image saveImage;
    public Sprite checkMark;
    public Sprite error;
    public Text errorText;

    public static SaveLoader Instance
    {
        get
        {
            if (_instance == null)
            {
                // Includes inactive objects, since the overlay deactivates itself after each
                // feedback.
                _instance = FindObjectOfTypeAll<SaveLoader>();
                if (_instance == null)
                {
                    GameObject go = new GameObject();
                    // A created instance has no loader, images or sprites assigned.
                    _instance = go.AddComponent<SaveLoader>();
                    Debug.Log("Create singleton " + _instance.GetType().Name);
                }
            }
            return _instance;
        }
    }

    public static T FindObjectOfTypeAll<T>()
    {
        // Returns the first match found by scanning loaded scenes, then their root objects, in
        // order. When nothing matches it returns default(T), which is null for classes.
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            Scene scene = SceneManager.GetSceneAt(i);
            if (scene.isLoaded)
            {
                foreach (GameObject parent in scene.GetRootGameObjects())
                {
                    T searched = parent.GetComponentInChildren<T>(true);
                    if (searched != null)
                    {
                        return searched;
                    }
                }
            }
        }
        return default(T);
    }

    /// <summary>
    /// Show feedback for saving, ex: bouncing circle, saving, then success/error feedback with delay
    /// </summary>
    public void ShowVisualFeedback(bool saved, float hideDelay)
    {
        FadeOutLoadingCircle();
        this.saveImage.sprite = saved ? checkMark : error;
        FadeInSaveImage(saved);
        // Activated before StartCoroutine, since Unity cannot start a coroutine on an inactive
        // object.
        this.gameObject.SetActive(true);
        StartCoroutine(HideSaveLoaderDelayed(hideDelay));
    }

    public void ToggleInProgressFeedback(bool show, float hideDelay = 0f)
    {
        if (show)
        {
            // Makes the circle fully visible and the result image transparent, so each new save
            // starts with only the circle showing, even right after an earlier fade.
            ResetAlpha();
            this.gameObject.SetActive(true);
            this.transform.Find("Circle Indicator").gameObject.SetActive(true);
        }
        else
        {
            // Hiding fades the circle now and deactivates everything after hideDelay plus the
            // half-second fade.
            FadeOutLoadingCircle();
            StartCoroutine(HideSaveLoaderDelayed(hideDelay));
        }
    }

    /// <summary>
    /// Display feedback involving just an image, success/error then hide it with delay
    /// </summary>
    public void ToggleSaveFeedback(bool success, float hideDelay)
    {
        this.saveImage.sprite = success ? checkMark : error;
        FadeInSaveImage(success);
        this.gameObject.SetActive(true);
        StartCoroutine(HideSaveLoaderDelayed(hideDelay));
    }

    private IEnumerator HideSaveLoaderDelayed(float delay)
    {
        yield return new WaitForSeconds(delay);
        float animDuration = .5f;
        // The wait below equals the half-second fade, so deactivation follows the end of the fade.
        FadeOutSaveLoader(0.5f);
        //Here should be a wait for the last tween, but I used unity code to end it because I didn't want to finish it early
        yield return new WaitForSeconds(animDuration);
        // The circle is turned off too, so the next show starts without it unless
        // ToggleInProgressFeedback turns it on again.
        transform.Find("Circle Indicator").gameObject.SetActive(false);
        this.gameObject.SetActive(false);
    }

    public void ResetAlpha()
    {
        this.loader.alpha = 1;
        Color c = this.saveImage.color;
        c.a = 0;
        saveImage.color = c;
    }

    private void FadeOutLoadingCircle()
    {
        ChangeAlpha("setAlpha", 1, 0, 0.5f);
    }

    private void FadeOutSaveLoader(float duration)
    {
        ChangeAlpha("setImageAlpha", 1, 0, 0.5f);
        ChangeAlpha("setTextAlpha", 1, 0, 0.5f);
    }

    private void FadeInSaveImage(bool saved)
    {
        ChangeAlpha("setImageAlpha", 0, 1, 0.5f);
        // The error text is shown and faded in only on failure.
        errorText.gameObject.SetActive(!saved);
        if (!saved)
        {
            ChangeAlpha("setTextAlpha", 0, 1, 0.5f);
        }
    }

    private void ChangeAlpha(string objectMethod, float alphaStart, float alphaEnd, float duration = .5f)
    {
        // iTween calls the method named by objectMethod on this GameObject with each linear value,
        // so renaming the setters breaks the fades without a compile error.
        iTween.ValueTo(gameObject, iTween.Hash("from", alphaStart, "to", alphaEnd, "time", duration, "easetype", "linear", "onupdate", objectMethod));
    }

    private void setAlpha(float newAlpha)
    {
        this.loader.alpha = newAlpha;
    }

    private void setTextAlpha(float newAlpha)
    {
        Color c = errorText.color;
        c.a = newAlpha;
        errorText.color = c;
    }

    private void setImageAlpha(float newAlpha)
    {
        Color c = saveImage.color;
        c.a = newAlpha;
        saveImage.color = c;
    }
}
