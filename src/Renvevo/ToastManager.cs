/*
 * Shows one toast message at a time. ShowToast stops any running toast and starts a coroutine that
 * picks the normal or error sprite and sets the text. The coroutine then fades in, waits the given
 * seconds, fades out and hides the toast. The coroutine handle is the only state, and it is
 * cleared when a toast finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Renvevo
{
    public class ToastManager : Singleton<ToastManager>
    {
        public GameObject Toast;
        public Text Text;
        public Image image;
        public Image imageError;
        private Coroutine toastCoroutine;

        public void ShowToast(string message, float duration = 2f , bool error = false )
        {

            if (toastCoroutine != null)
            {
                StopCoroutine(toastCoroutine);
            }


            // Arguments go in the coroutine's order, error before duration.
            toastCoroutine = StartCoroutine(ShowToastCoroutine(message ,error ,  duration));
           
        }

        private IEnumerator ShowToastCoroutine(string message, bool error = false, float duration = 2f)
        {
            var img = Toast.GetComponent<Image>();
            if (error)
            {
                img.sprite = imageError.sprite;
            }
            else
            {
                img.sprite = image.sprite;
            }
            
            Toast.SetActive(true);
            Text.text = message;
            // Rebuilds the layout right away so the toast is sized for the new text before it
            // fades in.
            LayoutRebuilder.ForceRebuildLayoutImmediate(Toast.GetComponent<RectTransform>());

            yield return StartCoroutine(FadeToast(true , error));

            yield return new WaitForSeconds(duration);

            yield return StartCoroutine(FadeToast(false , error));

            Toast.SetActive(false);
            toastCoroutine = null;
        }

        private IEnumerator FadeToast(bool fadeIn , bool error)
        {
            Color newImageColor = image.color;

            if (error) newImageColor = imageError.color;

            Color newTextColor = Text.color;

            // Each fade starts from fully transparent or fully opaque rather than from the current
            // alpha.
            newImageColor.a = newTextColor.a = fadeIn ? 0 : 1;

            if (error) imageError.color = newImageColor;
            else image.color = newImageColor;

            Text.color = newTextColor;

            // Alpha moves 0.02 each frame, so a full fade from 0 to 1 takes about 50 frames
            // whatever the frame rate.
            float stepValue = fadeIn ? 0.02f : -0.02f;

            do
            {
                yield return new WaitForEndOfFrame();

                newImageColor.a += stepValue;
                newTextColor.a += stepValue;

                if (error) imageError.color = newImageColor;
                else image.color = newImageColor;

                Text.color = newTextColor;
            }
            while (fadeIn ? newImageColor.a < 1f : newImageColor.a > 0f);
        }
    }
}
