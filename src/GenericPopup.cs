/*
 * Shared popup behaviour. InitListener fills the title and text, wires the close button once, and
 * opens the popup either as an iTween scale-in or through an Animator "onOpen" trigger. It then
 * creates a fresh result and start time. Close and onClose lead into CloseWithoutSFX, which strips
 * the listeners and removes the popup through PopupManager. On the scale path, or when no enabled
 * Animator exists, the result callback runs at once; otherwise it runs only when the close clip's
 * end event reaches OnEndCloseAnim. Subclasses fill result before calling the base close.
 */
using Assets.Scripts.GUI.Popup;
using Assets.Scripts.GUI.Popup.Struct;
using Renvevo;
using MoreMountains.CorgiEngine;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GenericPopup : MonoBehaviour
{
    [SerializeField]
    public Button close;

    [SerializeField]
    public Text title;

    [SerializeField]
    public Text field;

    [SerializeField]
    public GenericPopupData data;

    float startWatch;

    protected ResultPopup result;

    /// <summary>
    /// Keeps the close listeners from being added twice when the popup is reused.
    /// disableAllListener clears this flag together with the listeners.
    /// </summary>
    bool alreadyHaveListener = false;

    void Awake()
    {
        // Requires a Canvas on the same object. The Canvas renders against the main camera found
        // at wake time.
        GetComponent<Canvas>().worldCamera = Camera.main;
    }

    public virtual void InitListener(GenericPopupData pData, RuntimeAnimatorController anim)
    {
        Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClick, transform.position);
        data = pData;

        if (close != null && !alreadyHaveListener)
        {
            // The button keeps the data's onClose delegate as it is at this moment. A later
            // InitListener with new data does not replace it until disableAllListener has run.
            close.onClick.AddListener(this.data.onClose);
            close.onClick.AddListener(Singleton<ControllerSystem>.Instance.QuitPopup);
            alreadyHaveListener = true;
        }
        if (data.title != null && title != null)
        {
            this.title.text = data.title;
        }
        if (data.mainText != null && field != null)
        {
            field.text = data.mainText;
        }

		if (!data.hasSpecialAnim)
		{
			// The popup grows from zero to full size over 0.5 s after a 0.5 s delay.
			// WaitDisplaySfx holds the open sound for the same 0.5 s.
			if (pData.anim == PopinAnimType.SCALE)
			{
                transform.localScale = Vector3.zero;
                iTween.ScaleTo(gameObject, iTween.Hash(new object[] { "x", 1, "y", 1, "z", 1, "time", 0.5, "delay", 0.5, "easetype", iTween.EaseType.easeOutBack }));
                StartCoroutine(WaitDisplaySfx());
            }
			else if (anim != null)
			{
				// With time stopped the Animator is disabled. CloseWithoutSFX then removes the
				// popup and reports the result at once instead of waiting for a close clip.
				if (Time.timeScale == 0)
				{
					if (gameObject.GetComponent<Animator>() != null)
					{
						gameObject.GetComponent<Animator>().enabled = false;
					}
				}
				else
				{
					// An existing Animator keeps its own controller; only a newly added one
					// receives anim.
					if (gameObject.GetComponent<Animator>() == null)
					{
						gameObject.AddComponent<Animator>();
						gameObject.GetComponent<Animator>().runtimeAnimatorController = anim;
					}
					gameObject.GetComponent<Animator>().enabled = true;
					BindTriggerEvent();
					gameObject.GetComponent<Animator>().SetTrigger("onOpen");
				}
				Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxPopupOpen, transform.position);
			}
		}
       
        // Runs last, so result and the watch start are fresh for each opening.
        InitClassics();
    }

    IEnumerator WaitDisplaySfx()
    {
        yield return new WaitForSeconds(0.5f);
        Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxPopupOpen, transform.position);
    }

    private void BindTriggerEvent()
    {
        // Assumes the controller's second clip is the close animation. An event at its end calls
        // OnEndCloseAnim, which removes the popup. The clip is shared by every popup using this
        // controller, so the event is added only once.
        AnimationClip clip = gameObject.GetComponent<Animator>().runtimeAnimatorController.animationClips[1];
        if (System.Array.Exists(clip.events, e => e.functionName == "OnEndCloseAnim"))
        {
            return;
        }
        AnimationEvent evt = new AnimationEvent();
        evt.time = clip.length;
        evt.functionName = "OnEndCloseAnim";
        clip.AddEvent(evt);
    }

    public void CloseFromOutside()
    {
        Close(true);
    }

    protected virtual void InitClassics()
    {
        startWatch = Time.time;
        result = new ResultPopup();
    }

    protected virtual void disableAllListener()
    {
        if (close != null)
        {
            alreadyHaveListener = false;
            close.onClick.RemoveAllListeners();
        }
    }

    protected virtual void onClose()
    {
        Close(true);
    }

    public virtual void CloseWithoutSFX()
    {
        disableAllListener();

        // Special-animation popups are removed without any onResult call.
        if (!data.hasSpecialAnim)
        {
            // The scale path reports result right after removal and leaves isData and timeWatch
            // unset.
            if (data.anim == PopinAnimType.SCALE)
            {
                PopupManager.instance.ClosePopup(this);
                if (data.onResult != null)
                {
                    data.onResult(result);
                }
            }
            else
            {
                if (gameObject.GetComponent<Animator>() != null)
                {
                    gameObject.GetComponent<Animator>().SetTrigger("onClose");
                }
                result.isData = false;
                // timeWatch is seconds since InitClassics; opening at 12.0 and closing at 15.5
                // gives 3.5.
                result.timeWatch = Time.time - startWatch;
                // Without an enabled Animator no close animation runs, so the popup is removed here.
                if (gameObject.GetComponent<Animator>() == null || !gameObject.GetComponent<Animator>().enabled)
                {
                    PopupManager.instance.ClosePopup(this);
                    if (data.onResult != null)
                    {
                        data.onResult(result);
                    }
                }
            }
        }
        else
        {
            PopupManager.instance.ClosePopup(this);
        }

        // Closing the shop popup re-enables camera panning in the intro state and zooming
        // otherwise.
        if (this == Singleton<ShopManager>.Instance.shop)
        {
            if (Settings.state == Settings.StateAccueil.INTRO)
            {
                Camera.main.GetComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2DPanAndZoom>().AllowPan = true;
            }
            else
            {
                Camera.main.GetComponent<CameraBehaviour>().ZoomEnabled = true;
            }
        }

    }

    /// <summary>
    /// closeByButton is not read. The close sound plays, then the shared close path runs.
    /// </summary>
    public virtual void Close(bool closeByButton = false)
    {
        Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClose, transform.position);
        CloseWithoutSFX();
    }

    /// <summary>
    /// Called by the animation event that BindTriggerEvent places at the end of the close clip.
    /// </summary>
    protected virtual void OnEndCloseAnim()
    {
        this.gameObject.GetComponent<Animator>().StopPlayback();
        PopupManager.instance.ClosePopup(this);

        if (data.onResult != null)
        {
            data.onResult(result);
        }
    }
}
