/*
 * Drives the main scene's menu screens. It shows and hides the canvases for the start, connection,
 * main, create, learn and play sections, and moves the controller navigation state along with each
 * screen. The create, learn and play click handlers guard against double entry with
 * alreadyInTransition. They then start a coroutine that runs openSection, waits until the
 * transition panel covers the screen, swaps the panels and loads data through Main. Start reopens
 * the section MenuManager recorded before a game, without the animation, and the class also keeps
 * the universe icon and HUD avatar in step with Settings.universe and rescales listed UI elements
 * on mobile.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using Renvevo;
using Renvevo.Level;
using I2.Loc;
using MoreMountains.CorgiEngine;

public class MainSceneGuiManager : MonoBehaviour
{
    #region Variables

    public Canvas DecorsMenu;
    public GameObject DecorsCreate;

    public Canvas MainMenu;
    public Canvas MenuConnection;
    public Canvas MenuJeu;
    public Canvas MenuAdventure;
    public GameObject btnBack;
    public GameObject softCurrencyContainer;
    public GameObject hardCurrencyContainer;

    public GameObject hud;

    public GameObject btnShop;

    public GameObject IlesLearn;

    public GameObject IlesCreate;
    public Camera mainCamera;

    public Image imageTransition;
    public Image imagePerso;
    public Canvas panelTransition;
    /// <summary>
    /// Circle and panel colors for the create, learn and play section transitions respectively.
    /// </summary>
    public Color red;
    public Color light_green;
    public Color strong_green;
    /// <summary>
    /// Positions from which each section's transition circle grows.
    /// </summary>
    public Transform btnCreate;
    public Transform btnLearn;
    public Transform btnPlay;

    public GameObject popupConfirmationLogOutPrefab;

    public Sprite corgiUniverseIcon;
    public Sprite forestUniverseIcon;
    public Sprite castleUniverseIcon;

    public Image iconUniverse;	

    /// <summary>
    /// Set in Awake, so other scripts can reach it from their Start; the last manager to wake
    /// overwrites it.
    /// </summary>
    public static MainSceneGuiManager instance;
    public InputField godModeInputField;
    public GameObject commandsOptionButton;
    public GameObject mobileCommandsOptionButton;

    /// <summary>
    /// Set by the create, learn and play click handlers and cleared near the end of the matching
    /// coroutine, so clicks during the animation start nothing.
    /// </summary>
    private bool alreadyInTransition;
    public GameObject panelMenu;
    public GameObject panelStart;

    [Space(20f)]
    [Header("Mobile UI rescaler")]
    [SerializeField] private MobileRescalableElement[] mobileRescalableElements;
    /// <summary>
    /// One inspector entry for MobileUiRescaleInit: each flag decides whether its matching value is
    /// applied; newScale sets x and y with z kept at 1, and newLocalPos sets the anchored position.
    /// </summary>
    [System.Serializable]
    public struct MobileRescalableElement
    {
        public string description;
        public GameObject gameObject;
        public bool shouldChangeSize;
        public bool shouldChangePos;
        public Vector2 newScale;
        public Vector2 newLocalPos;
    }
	
    #endregion

    #region Unity Methods

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // A God state left by launchGodMod is reset to None whenever this manager starts.
        if (Settings.state == Settings.State.God)
        {
            Settings.state = Settings.State.None;
        }

        // Any universe other than corgi or castle shows the forest icon.
        if (Settings.universe == Universe.corgi)
        {
            iconUniverse.sprite = corgiUniverseIcon;
        }
		else if (Settings.universe == Universe.castle)
		{
			iconUniverse.sprite = castleUniverseIcon;
        }			
        else
        {
            iconUniverse.sprite = forestUniverseIcon;
        }

        // Reopens the section the player left before entering a game, with no transition. Any
        // other value (NONE at start-up) falls through to the main menu.
        if (MenuManager.lastScreenBeforeGame == ScreenMainScene.CreateScreen)
        {
            StartCoroutine(cor_goToCreateMenu(btnCreate.transform.position, instant: true));
        }
        else if (MenuManager.lastScreenBeforeGame == ScreenMainScene.GameScreen)
        {
            StartCoroutine(cor_goToPlayMenu(btnPlay.transform.position, instant: true));
        }
        else if (MenuManager.lastScreenBeforeGame == ScreenMainScene.LessonScreen)
        {
            StartCoroutine(cor_goToLearnMenu(btnLearn.transform.position, instant: true));
        }
        else if (!panelStart.activeSelf)
        {
            // The main menu's navigation; the start screen keeps the Start state goToStartMenu set.
            NavigationModulePopup navModuleMenu = MainMenu.GetComponent<NavigationModulePopup>();
            if(navModuleMenu != null) navModuleMenu.LaunchDataToConSys(true);
        }

        // The cursor is shown and unlocked here only if it was hidden on entry.
        if(!Cursor.visible)
        {
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }

        // With instant true, the create and play coroutines have no yield and finish inside
        // StartCoroutine, and the learn one runs up to its final wait, so the section panels are
        // already switched by this point.
        InitializePlayerView();

        MobileUiRescaleInit();
    }

    #endregion

    #region GuiEvents
    public void OnClickSettings()
    {
        Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClick, this.transform.position);

        MenuSettings.launchByPpPause = false;

        PopupManager.instance.settings.SetActive(true);
        Singleton<ControllerSystem>.Instance.SetSettings();
        MenuSettings.instance.popInAnimation(MenuSettings.instance.mainMenu);

        // Panning on the main camera is turned off while settings is open; this method does not
        // turn it back on.
        Camera.main.GetComponent<ProCamera2DPanAndZoom>().AllowPan = false;
    }

    public void setMenuPersoImage()
    {
    }

    public void showPopupWorkshopPack()
    {
        PopupManager.instance.popupWorkshopPack.SetActive(true);
    }

    public void pressStart()
    {
        // The state goes to MainMenu first and then to Connection with the flag set, before the
        // start panel is hidden and authentication is retried.
        Singleton<ControllerSystem>.Instance.ChangeState(ControllerSystem.State.MainMenu);
        Singleton<ControllerSystem>.Instance.ChangeState(ControllerSystem.State.Connection, true);

        panelStart.SetActive(false);
        Renvevo.Main.ReAuthentificate();
    }

    public void goToStartMenu()
    {
        // Hides every section, the HUD and the menu panel, and disables the loader, leaving the
        // start panel as the visible screen.
        Singleton<ControllerSystem>.Instance.ChangeState(ControllerSystem.State.Start);

        PopupManager.instance.profil.SetActive(false);

        btnBack.SetActive(false);

        MenuJeu.gameObject.SetActive(false);
        MenuAdventure.gameObject.SetActive(false);
        DecorsCreate.SetActive(false);
        IlesLearn.gameObject.SetActive(false);
        IlesCreate.gameObject.SetActive(false);
        btnShop.SetActive(false);
        hud.SetActive(false);
        panelMenu.SetActive(false);

        Loader.Disable();
        panelStart.SetActive(true);
    }

    public void goToConnectionMenu()
    {
        // Unlike goToStartMenu, MainMenu itself is hidden and the connection canvas is left shown;
        // the controller's connection navigation starts from inscriptionBtn.
        Singleton<ControllerSystem>.Instance.ChangeState(ControllerSystem.State.MainMenu);

        PopupManager.instance.profil.SetActive(false);

        btnBack.SetActive(false);


        MenuJeu.gameObject.SetActive(false);
        MenuAdventure.gameObject.SetActive(false);
        DecorsCreate.SetActive(false);
        IlesLearn.gameObject.SetActive(false);
        IlesCreate.gameObject.SetActive(false);
        MainMenu.gameObject.SetActive(false);
        btnShop.SetActive(false);
        hud.SetActive(false);
        panelStart.SetActive(false);


        MenuConnection.gameObject.SetActive(true);


        Singleton<ControllerSystem>.Instance.StartConnection(MenuConnection.GetComponent<ConnectionPanel>().inscriptionBtn);
    }

    public void closeConnectionMenu()
    {
        // Reverses goToConnectionMenu: the menu panel, main menu and shop return, with MainMenu
        // drawn at sorting order 3, and the controller leaves connection navigation using the
        // three connection buttons.
        panelMenu.SetActive(true);
        MenuConnection.gameObject.SetActive(false);
        MainMenu.gameObject.SetActive(true);
        btnShop.SetActive(true);
        MainMenu.sortingOrder = 3;

        ConnectionPanel c = MenuConnection.GetComponent<ConnectionPanel>();
        Singleton<ControllerSystem>.Instance.QuitConnection(c.twitterBtn, c.inscriptionBtn, c.alreadyAccountBtn);
    }

    public void goToMainMenu()
    {
        // The create and learn info bubbles are hidden only when those managers exist; play
        // thumbnails are discarded before the fade starts.
        if(CreateMenuManager.instance != null)
            CreateMenuManager.instance.bulleLevel.SetActive(false);
        if (LearnMenuManager.Instance != null)
            LearnMenuManager.Instance.bulleMission.SetActive(false);
        Singleton<PlayMenu>.Instance.DeleteThumbnails(); 
        StartCoroutine(cor_goToMainMenu()); 
    }
    
    /// <summary>
    /// Fades a white panel in over 0.3 s and swaps to the main menu while it covers the screen. It
    /// then resets controller navigation, fades out over another 0.3 s and hides the panel, about
    /// 0.6 s in all. The fade starts from the CanvasGroup's current alpha, which openSection leaves
    /// at 0.
    /// </summary>
    public IEnumerator cor_goToMainMenu()
    {
        float timer = 0.3f;
  
        panelTransition.GetComponent<Image>().color = Color.white;
        panelTransition.gameObject.SetActive(true);

        StartCoroutine(scaleCanvasGroupAlpha(panelTransition.gameObject, 1f, timer));
        yield return new WaitForSeconds(timer);
        GoToMainMenuInstant();
        Singleton<ControllerSystem>.Instance.ChangeState(true);
        NavigationModulePopup navModuleMenu = MainMenu.GetComponent<NavigationModulePopup>();
        if (navModuleMenu != null) navModuleMenu.LaunchDataToConSys(true);
        StartCoroutine(scaleCanvasGroupAlpha(panelTransition.gameObject, 0f, timer));
        yield return new WaitForSeconds(timer);
        panelTransition.gameObject.SetActive(false);
    }

	/// <summary>
	/// Shows the main menu with no animation; the HUD and currency containers are left as they are.
	/// The player view is rebuilt before MainMenu is activated, at the same sorting order 3 that
	/// closeConnectionMenu uses.
	/// </summary>
	public void GoToMainMenuInstant()
	{
		PopupManager.instance.profil.SetActive(false);
		btnBack.SetActive(false);
        
		MenuConnection.gameObject.SetActive(false);
		MenuJeu.gameObject.SetActive(false);
		MenuAdventure.gameObject.SetActive(false);
		DecorsCreate.SetActive(false);
		IlesLearn.gameObject.SetActive(false);
		IlesCreate.gameObject.SetActive(false);
		btnShop.SetActive(true);

		DecorsMenu.gameObject.SetActive(true);
        InitializePlayerView();
        MainMenu.gameObject.SetActive(true);
		MainMenu.sortingOrder = 3;
	}

    public void goToCreateMenu(bool callFromEditMode = false)
    {
        if(!alreadyInTransition)
        {
			Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxCreateMenuClick, this.transform.position);
            alreadyInTransition = true;
            // callFromEditMode is only reported in the analytics event; the section loads the same
            // way either way.
            AnalyticsCustom.sendEvent("EditMode", "OpenEditSection", string.Empty, -1, new Dictionary<string, object>() {{"calledFromEditMode", callFromEditMode}} );
            Singleton<PlayMenu>.Instance.DeleteThumbnails();  
            LoadIsland();
        }
    }

    public void LoadIsland()
    {
        StartCoroutine(cor_goToCreateMenu(btnCreate.position));
    }

    /// <summary>
    /// With instant false, the circle starts at pos and the 0.5 s wait outlasts the 0.3 s the
    /// opaque panel takes to appear, so nothing visibly swaps. Create mode turns both camera
    /// components off and pins the camera at (0, 0, -10). The island is loaded through Main only
    /// after the panels are shown, and the lock is released right after.
    /// </summary>
    public IEnumerator cor_goToCreateMenu(Vector3 pos, bool instant = false)
    {
        if(!instant)
        {
            StartCoroutine(openSection(red, pos, 0.4f));
            yield return new WaitForSeconds(0.5f);
        }
        Singleton<ControllerSystem>.Instance.SetEditMenu();
        mainCamera.GetComponent<ProCamera2DPanAndZoom>().enabled = false;
        mainCamera.GetComponent<ProCamera2D>().enabled = false;

        mainCamera.transform.position = new Vector3(0, 0, -10f);

        DecorsMenu.gameObject.SetActive(false);
        MainMenu.gameObject.SetActive(false);
        PopupManager.instance.profil.SetActive(false);
        MenuJeu.gameObject.SetActive(false);
        MenuAdventure.gameObject.SetActive(false);
        IlesLearn.SetActive(false);
        DecorsCreate.SetActive(true);
        IlesCreate.gameObject.SetActive(true);

        btnBack.SetActive(true);

        softCurrencyContainer.SetActive(true);
        hardCurrencyContainer.SetActive(true);

        Main.LoadIsland();
        alreadyInTransition = false;

		Cursor.visible = true;
		Cursor.lockState = CursorLockMode.None;
    }

    public void goToLearnMenu(bool callFromEditMode = false)
	{
		if (!alreadyInTransition)
		{
			Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxAdventureMenuClick, this.transform.position);
			alreadyInTransition = true;
			AnalyticsCustom.sendEvent("AdventureMode", "OpenAdventureSection", string.Empty, -1, new Dictionary<string, object>() {{"calledFromEditMode", callFromEditMode}} );

			Singleton<PlayMenu>.Instance.DeleteThumbnails();

			// With callFromEditMode true no coroutine is started here; the lock is still set, and
			// only cor_goToLearnMenu clears it.
			if (!callFromEditMode)
			{
				StartCoroutine(cor_goToLearnMenu(btnLearn.position));
			}
		}
	}

    /// <summary>
    /// The profile load is requested before the transition. Unlike create mode, the camera is
    /// re-centred at (0, 0, -10) and then ProCamera2D and pan-and-zoom are enabled again. Missions
    /// load after a further 0.5 s wait, and the lock is released only after that, so an animated
    /// entry holds it for about 1 s.
    /// </summary>
    public IEnumerator cor_goToLearnMenu(Vector3 pos, bool instant = false)
    {
        Main.LoadProfile();
        if(!instant)
        {
            StartCoroutine(openSection(light_green, pos, 0.4f));
            yield return new WaitForSeconds(0.5f);
        }
        Singleton<ControllerSystem>.Instance.SetAdventureMenu();
        mainCamera.transform.position = new Vector3(0, 0, -10f);
        mainCamera.GetComponent<ProCamera2D>().enabled = true;
        mainCamera.GetComponent<ProCamera2DPanAndZoom>().enabled = true;
       
        DecorsMenu.gameObject.SetActive(false);
        MainMenu.gameObject.SetActive(false);
        PopupManager.instance.profil.SetActive(false);

        IlesCreate.gameObject.SetActive(false);
        MenuJeu.gameObject.SetActive(false);
        DecorsCreate.SetActive(true);
        IlesLearn.gameObject.SetActive(true);
        MenuAdventure.gameObject.SetActive(true);
        btnBack.SetActive(true);

        softCurrencyContainer.SetActive(true);
        hardCurrencyContainer.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        Main.LoadMission();
        alreadyInTransition = false;

		Cursor.visible = true;
		Cursor.lockState = CursorLockMode.None;
    }
    
    public void goToPlayMenu(bool callFromEditMode = false)
	{
        // Runs before the lock check, so a blocked click still requests the profile;
        // cor_goToPlayMenu requests it again.
        Main.LoadProfile();
		if (!alreadyInTransition)
		{
			Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxPlayMenuClick, this.transform.position);
			alreadyInTransition = true;
			AnalyticsCustom.sendEvent("PlayMode", "OpenPlaySection", string.Empty, -1, new Dictionary<string, object>() {{"calledFromEditMode", callFromEditMode}} );
            LoadPlayMenu();
		}
	}

	public void LoadPlayMenu()
	{
		StartCoroutine(cor_goToPlayMenu(btnPlay.position));
	}

    /// <summary>
    /// Waits 0.4 s instead of 0.5 s; the panel from openSection is opaque from 0.3 s, so the swap
    /// still happens behind it.
    /// </summary>
    public IEnumerator cor_goToPlayMenu(Vector3 pos, bool instant = false)
    {
        Main.LoadProfile();
        if(!instant)
        {
            StartCoroutine(openSection(strong_green, pos, 0.4f));
            yield return new WaitForSeconds(0.4f);
        }
        Singleton<ControllerSystem>.Instance.SetPlayMenu();

        DecorsMenu.gameObject.SetActive(false);
        MainMenu.gameObject.SetActive(false);
        PopupManager.instance.profil.SetActive(false);
        IlesCreate.gameObject.SetActive(false);
        IlesLearn.SetActive(false);
        MenuAdventure.gameObject.SetActive(false);
        DecorsCreate.SetActive(true);
        MenuJeu.gameObject.SetActive(true);

        btnBack.SetActive(true);

        softCurrencyContainer.SetActive(true);
        hardCurrencyContainer.SetActive(true);

        alreadyInTransition = false;

		Cursor.visible = true;
		Cursor.lockState = CursorLockMode.None;
        
        // The daily-mission flag is consumed once: its mode is shown and the flag is reset, so
        // later openings of the play menu skip this step.
        if (MenuManager.launchedFromDailyMission)
        {
            Singleton<PlayMenu>.Instance.dailyMissions.SetModeVisible();
            MenuManager.launchedFromDailyMission = false;
        }
    }

    #endregion

    #region Utilities
    /// <summary>
    /// Plays the section transition: a circle of color c grows from pos, from scale 0.1 to 40 over
    /// timer. At timer - 0.1 the full-screen panel turns opaque in the same color. 0.2 s later the
    /// circle is reset to scale 1 and hidden, and the panel fades out over timer * 2. With timer
    /// 0.4 the panel covers the screen from 0.3 s, the circle goes at 0.5 s and the fade ends at
    /// 1.3 s.
    /// </summary>
    public IEnumerator openSection(Color c, Vector3 pos, float timer)
    {
        // anim transition
        imageTransition.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        imageTransition.gameObject.SetActive(true);
        imageTransition.color = c;
        imageTransition.transform.position = pos;

        StartCoroutine(scaleTransition(new Vector3(40f, 40f, 40f), timer));
		
        yield return new WaitForSeconds(timer - 0.1f);

        panelTransition.GetComponent<Image>().color = c;
        panelTransition.GetComponent<CanvasGroup>().alpha = 1;
        panelTransition.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.2f);
        
		imageTransition.transform.localScale = Vector3.one;
        imageTransition.gameObject.SetActive(false);

        StartCoroutine(scaleCanvasGroupAlpha(panelTransition.gameObject, 0, timer * 2));
        yield return new WaitForSeconds(timer * 2);
        panelTransition.gameObject.SetActive(false);
        imageTransition.gameObject.SetActive(false);
    }

    public IEnumerator closeSection(bool setSectionStart = true)
    {
        yield return null;
    }

    /// <summary>
    /// Scales imageTransition from its current scale to targetScale over duration, lerping from
    /// target to original with t = time / originalTime falling from 1 toward 0. For example, from
    /// 0.1 to 40 over 0.4 s, after 0.1 s t is 0.75 and the scale is 40 + (0.1 - 40) * 0.75 =
    /// 10.075. Vector3.Lerp clamps t, so the last frame, where time drops below 0, lands exactly on
    /// the target. A duration of 0 or less skips the loop and leaves the scale unchanged.
    /// </summary>
    public IEnumerator scaleTransition(Vector3 targetScale, float duration)
    {
        var originalScale = imageTransition.transform.localScale;
        var time = duration;
        float originalTime = time;
		while(time > 0)
        {
            
            time -= Time.deltaTime;
			imageTransition.transform.localScale = Vector3.Lerp(targetScale, originalScale, time/originalTime);
            yield return null;
        }
    }

    /// <summary>
    /// Same time-driven lerp as scaleTransition, applied to the CanvasGroup alpha of g, which must
    /// have one. Being static, it runs on whichever MonoBehaviour starts it; Mathf.Lerp clamps t,
    /// so the final alpha equals target.
    /// </summary>
    public static IEnumerator scaleCanvasGroupAlpha(GameObject g, float target, float duration)
    {
        var originalAlpha = g.GetComponent<CanvasGroup>().alpha;
        var time = duration;
        float originalTime = time;
		while(time > 0)
        {
            time -= Time.deltaTime;
			g.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(target, originalAlpha, time/originalTime);
            yield return null;
        }
    }

    public void launchGodMod()
    {
        // Builds an empty level for the current universe, with the localized Untitled name and the
        // selected grid map, sets the God state and loads the main scene.
        Settings.levelData = new LevelData
        {
            universe = (int)Settings.universe,
            name = LocalizationManager.GetTermTranslation("Untitled"),
            mapIndex = Settings.gridElemSelected
        };

        Settings.state = Settings.State.God;
        SceneManager.LoadScene("main");
    }

    public void DisplayProfil()
    {
    }

    public void ThumbnailTextureRequestAbort()
    {
    }

    /// <summary>
    /// Keeps Settings.universe as it is for forest and castle and refreshes the icon to match; any
    /// other value is set to corgi.
    /// </summary>
    public void Btn_ModeSwitch()
    {
        if (Settings.universe == Universe.forest)
        {
            Settings.universe = Universe.forest;
            iconUniverse.sprite = forestUniverseIcon;
        }
        else if (Settings.universe == Universe.castle)
        {
            Settings.universe = Universe.castle;
            iconUniverse.sprite = castleUniverseIcon;
        }
        else
        {
            Settings.universe = Universe.corgi;
            iconUniverse.sprite = corgiUniverseIcon;
        }
    }

    public void SwitchUniverse()
    {
        // Cycles corgi to forest, forest to castle and castle to corgi; a value outside those
        // three becomes corgi. Only the HUD avatar is updated, not iconUniverse.
        Universe targetUniverse = Universe.corgi;

        if(Settings.universe == Universe.corgi)
        {
            targetUniverse = Universe.forest;
        }
        else if (Settings.universe == Universe.forest)
        {
            targetUniverse = Universe.castle;
        }
        else if (Settings.universe == Universe.castle)
        {
            targetUniverse = Universe.corgi;
        }

		Settings.universe = targetUniverse;

		print(Settings.universe);

        changeHudUnivers();

    }

    private void changeHudUnivers()
    {
        // Forest shows the AvatarHeadMagicats child and hides AvatarHeadCorgi; every other
        // universe shows the reverse.
        if (Settings.universe == Universe.forest)
        {
            hud.transform.Find("AvatarBackground").Find("AvatarHeadCorgi").gameObject.SetActive(false);
            hud.transform.Find("AvatarBackground").Find("AvatarHeadMagicats").gameObject.SetActive(true);
        }
        else
        {
            hud.transform.Find("AvatarBackground").Find("AvatarHeadCorgi").gameObject.SetActive(true);
            hud.transform.Find("AvatarBackground").Find("AvatarHeadMagicats").gameObject.SetActive(false);
        }

    }

    public void Btn_GodModeCreate()
    {
        // The field must hold an integer; int.Parse throws FormatException on empty or non-numeric
        // text.
        Main.CreateGodMode(int.Parse(godModeInputField.text));
    }

    public void Btn_GodModeEdit()
    {
        Main.EditGodMode(int.Parse(godModeInputField.text));
    }

    private void InitializePlayerView()
    {
        // The true argument includes inactive children, so the customization manager is found even
        // while it is hidden.
        DecorsMenu.gameObject.GetComponentInChildren<CharacterCustomizationManager>(true).Initialize();
    }

	private void MobileUiRescaleInit()
	{
        // Only on mobile. PopupManager's list is applied first and this one second, so an object
        // in both lists ends with this list's values.
        if (Singleton<MobileHelper>.Instance.IsPlatformMobile())
        {
            for (int i = 0; i < PopupManager.instance.mobileRescalableElements.Length; ++i)
            {
                RescaleObject(PopupManager.instance.mobileRescalableElements[i]);
            }

            for (int i = 0; i < this.mobileRescalableElements.Length; ++i)
            {
                RescaleObject(this.mobileRescalableElements[i]);
            }
        }
    }

    private void RescaleObject(MobileRescalableElement obj)
	{
        // The element's object must carry a RectTransform.
        RectTransform rect = obj.gameObject.GetComponent<RectTransform>();
        if(obj.shouldChangeSize)
        {
            rect.localScale = new Vector3(obj.newScale.x, obj.newScale.y, 1);
        }
        if(obj.shouldChangePos)
        {
            rect.anchoredPosition = obj.newLocalPos;
        }
	}

    #endregion
}
