/*
 * Runs an in-game pause popup that the escape input toggles. Pausing saves the current time scale,
 * sets it to zero, stops player movement if it was allowed, and shows the popup's children.
 * Resume, restart and menu each hide the popup and hand control onward. SetVisibility is the one
 * place that sets isPaused, attaches or detaches the back input, rebuilds button navigation and
 * sets the cursor. The static flags canPause and isPaused gate Pause.
 */
using Renvevo;
using Renvevo.Level;
using Renvevo.Utilities;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PopupPause : Singleton<PopupPause>
{
    [HideInInspector]
    public static bool canPause;
    [HideInInspector]
    public static bool isPaused = false;
    public Button resumeBtn, menuBtn, restartBtn,reportBtn, optionBtn;

    [HideInInspector]
    public float _gameTimeScale;

    EventSystem evtSys;

    [HideInInspector]
    public bool isFrozen=false;


    protected override void Awake()
    {
        canPause = true;
        base.Awake();
        // Hiding here also sets isPaused to false and detaches OnResume from the back input.
        SetVisibility(false);

        resumeBtn.onClick.AddListener(OnResume);
        menuBtn.onClick.AddListener(OnMenu);
        restartBtn.onClick.AddListener(OnRestart);
        optionBtn.onClick.AddListener(OnOption);

        // Escape toggles the popup: Pause shows it when it is hidden and calls OnResume when it is
        // shown. OnDestroy removes this handler.
        InputManager.Escape += Pause;
    }

    private void Start()
    {
        Singleton<ControllerSystem>.Instance.ReloadEvtSys();
    }

    public void OnResume()
    {
        // While the settings panel is open, resume does nothing and the popup stays up beneath it.
        if (!PopupManager.instance.settings.activeSelf)
        {
            canPause = true;
            Singleton<MoreMountains.CorgiEngine.SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClick,
                transform.position);      
            Time.timeScale = _gameTimeScale;
            // For example, if CanMove was already false when Pause ran, isFrozen is true and
            // movement stays disabled.
            if (!isFrozen)
                StartCoroutine(DelayCanMove());

            SetVisibility(false);
            Singleton<ControllerSystem>.Instance.ChangeState(true);
            // Clears the report slider's pointer flag, so the slider checks again whether the
            // pointer is still over it once the popup is hidden.
            ButtonWSlider bsr = reportBtn.GetComponent<ButtonWSlider>();
            if (bsr != null) { Debug.Log(bsr.name);
                bsr.pointerOnButton = false;
                if (bsr.sliderUI != null) { 
                    bsr.sliderUI.CheckPointerOnSliderOrButton();
                }
            }
        }
    }

    void OnRestart()
    {
        Singleton<MoreMountains.CorgiEngine.SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClick, 
            transform.position);     
        // Restart always runs at normal speed, not at the saved scale.
        Time.timeScale = 1f;
        
        SetVisibility(false);
        Singleton<MoreMountains.CorgiEngine.PlayerManager>.Instance.ResetCheckpoint();
        Singleton<MoreMountains.CorgiEngine.PlayerManager>.Instance.SimpleLevelReset();

        LevelManager.levelTime = Time.time;
        Singleton<ControllerSystem>.Instance.ChangeState(ControllerSystem.State.PlayTest,false);
    }
    
    public void OnMenu()
    {
        
        // Stops escape from reopening the popup while the menu transition runs.
        canPause = false;
        Singleton<MoreMountains.CorgiEngine.SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClick,
            transform.position);     
        Time.timeScale = _gameTimeScale;


        PopUpCameraManager.instance.closePopUp(Singleton<ShopManager>.Instance.shop);
        SetVisibility(false);
        MenuManager.Instance.quitBuilding();
    }

    void OnOption()
    {
        Singleton<MoreMountains.CorgiEngine.SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClick,transform.position);
        MenuSettings.launchByPpPause = true;
        PopupManager.instance.settings.SetActive(true);
        MenuSettings.instance.mainMenu.transform.localScale = Vector3.one;
        Singleton<ControllerSystem>.Instance.SetSettings(this);
    }

    public void Pause()
    {
        // All three must hold: the settings panel is closed, pausing is allowed, and the loader is
        // not showing.
        if (!PopupManager.instance.settings.activeSelf && canPause && !Loader.IsVisible())
        {
            if (!isPaused)
            {
                Singleton<ControllerSystem>.Instance.SetPopupPause(resumeBtn.gameObject);
                // If the game ran at 0.5 before pausing, resuming returns it to 0.5, not 1.
                _gameTimeScale = Time.timeScale;        

                Time.timeScale = 0f;
                if (Singleton<MoreMountains.CorgiEngine.GameManager>.Instance.CanMove)
                {
                    Singleton<MoreMountains.CorgiEngine.GameManager>.Instance.CanMove = false;
                    isFrozen = false;
                }
                else
                {
                    isFrozen = true;
                }
                SetVisibility(true);
            }

            else
            {
                OnResume();
            }
        }
    }

    void SetVisibility(bool state)
    {
        Button resume = resumeBtn.GetComponent<Button>();
        Button restart = restartBtn.GetComponent<Button>();
        Button options = optionBtn.GetComponent<Button>();

        float childs = transform.childCount;
        isPaused = state;
        for (int i = 0; i < childs; i++)
        {
            transform.GetChild(i).gameObject.SetActive(state);
        }

        if(isPaused)
        {
            Common.noCursor = true; 
            // The back input resumes the game only while the popup is shown. Hiding removes the
            // handler again.
            InputManager.Back += OnResume;
        }
        else{
            Common.noCursor = false; 
            InputManager.Back -= OnResume;
        }
        // Navigation is a struct, so each assignment stores a snapshot of btnNav, and the same
        // variable is edited between assignments. In Play or PlayTest, resume goes down to
        // restart, restart goes up to resume and down to options, and options goes up to restart
        // and down to report. In other states, resume goes down to options, and options goes up to
        // resume and down to report. Resume keeps its existing up target.
        Navigation btnNav = resume.navigation;
        btnNav.mode = Navigation.Mode.Explicit;

        if (LevelManager.State == LevelManager.LevelState.Play || LevelManager.State == LevelManager.LevelState.PlayTest)
        {
            restartBtn.gameObject.SetActive(true);
            btnNav.selectOnDown = restartBtn;
            resume.navigation = btnNav;
            btnNav.selectOnUp = resumeBtn;
            btnNav.selectOnDown = optionBtn;
            restart.navigation = btnNav;
            btnNav.selectOnUp = restartBtn;
        }
        else
        {
            restartBtn.gameObject.SetActive(false);   
            btnNav.selectOnDown = optionBtn;
            resume.navigation = btnNav;
            btnNav.selectOnUp = resumeBtn;
        }
        btnNav.selectOnDown = reportBtn;
        options.navigation = btnNav;

        // The restart button may have just been shown or hidden, so the vertical groups are
        // rebuilt now to reflow at once.
        VerticalLayoutGroup[] childsComp = transform.GetComponentsInChildren<VerticalLayoutGroup>();

        foreach (VerticalLayoutGroup item in childsComp)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(item.GetComponent<RectTransform>());
        }
        // Pausing in Play, PlayTest or Adventure shows and unlocks the cursor. Unpausing hides and
        // locks it only in Play; other states leave the cursor as it is.
        if (LevelManager.State == LevelManager.LevelState.Play || LevelManager.State == LevelManager.LevelState.PlayTest || LevelManager.State==LevelManager.LevelState.Adventure)
        {
            if (isPaused )
            {
                Cursor.visible = isPaused;
                Cursor.lockState = isPaused ? CursorLockMode.None : CursorLockMode.Locked;
            }

            else if (LevelManager.State == LevelManager.LevelState.Play)
            {
                Cursor.visible = isPaused;
                Cursor.lockState = isPaused ? CursorLockMode.None : CursorLockMode.Locked;
            }
        }
    }

    void OnDestroy()
    {
        InputManager.Escape -= Pause;
    }
    public void clickSendMail()
    {
        FeedbackManager.instance.sendMail();
    }
    public void clickJoinDiscordl()
    {
        FeedbackManager.instance.goToDiscord();
    }
    public IEnumerator DelayCanMove()
    {
        // WaitForSeconds counts in scaled time, and OnResume restores the scale before starting
        // this coroutine.
        yield return new WaitForSeconds(.01f);
        Singleton<MoreMountains.CorgiEngine.GameManager>.Instance.CanMove = true;
    }
}
