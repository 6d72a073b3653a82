/*
 * Shows and hides a panel built from two children, "BG" and "Panel", found at wake time. Opening
 * activates both. Unless the game is paused, the panel scales in with a delayed open sound; while
 * paused it appears at full size and the sound plays at once. Closing notifies the controller
 * system, plays the close sound and deactivates only the children, so isOpen reads the panel's own
 * state.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Renvevo;
using MoreMountains.CorgiEngine;

public class MovePanel : MonoBehaviour
{
    private GameObject chooseGameBg;
    private GameObject chooseGamePanel;
    Coroutine coroutine;

    void Awake()
    {
        // Transform.Find needs these exact child names; if a child is missing, this line throws.
        chooseGameBg = transform.Find("BG").gameObject;
        chooseGamePanel = transform.Find("Panel").gameObject;
    }

    public void openPanel()
    {
        Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClick, transform.position);

        gameObject.SetActive(true);
        chooseGameBg.SetActive(true);
        chooseGamePanel.SetActive(true);

        if (!PopupPause.isPaused)
        {
            chooseGamePanel.transform.localScale = Vector3.zero;
            chooseGamePanel.transform.localPosition = Vector3.zero;
            iTween.ScaleTo(chooseGamePanel, iTween.Hash(new object[] { "x", 1, "y", 1, "z", 1, "time", 0.5, "delay", 0.5, "easetype", iTween.EaseType.easeOutBack }));

            // Stopping the pending sound coroutine keeps a quick reopen from playing the open
            // sound twice.
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }

            coroutine = StartCoroutine(WaitForPlayingSfx());
        }
        else
        {
            chooseGamePanel.transform.localScale = Vector3.one;
            Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxPopupOpen, transform.position);
        }

    }

    IEnumerator WaitForPlayingSfx()
    {
        yield return new WaitForSeconds(0.5f);
        Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxPopupOpen, transform.position);
    }

    public void closePanel()
    {
        Singleton<ControllerSystem>.Instance.QuitPanel();

        Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClose, transform.position);

        chooseGameBg.SetActive(false);
        chooseGamePanel.SetActive(false);
    }

    public bool isOpen()
    {
        return (chooseGamePanel.activeSelf);
    }
}
