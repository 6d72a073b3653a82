/*
 * Runs the main menu: scene changes, leaving the level editor or player, and the replies to
 * account creation and login. Awake registers the instance, sets the frame rate to 30, finds the
 * ManagerEnabler that the login success path needs, and restores the daily mission state. A
 * successful login hides the loader, refreshes the menus, shop and HUD, calls connectionCallback,
 * and then enables the managers that depend on the server. The loader stays on screen until both
 * isFamilyLoaded and isGameLoaded are true. quitBuilding picks one exit path based on the tutorial
 * state and on whether the user has a login token.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


using UnityEngine.SceneManagement;

using UnityEngine.UI;
using System;
using MaterialUI;
using Renvevo;
using Renvevo.Api;

using Renvevo.Old;
using I2.Loc;






public class MenuManager : MonoBehaviour
{


	/// <summary>
	/// Set in Awake to the MenuManager that woke most recently; goToScene and onFamilyCreated reach
	/// the loader through it.
	/// </summary>
	static public MenuManager Instance{get;private set;}

	public static bool launchedFromDailyMission = false;

	/// <summary>
	/// Awake overwrites this from PlayerPrefs only when the stored day number matches today;
	/// otherwise it keeps its static value.
	/// </summary>
	public static int stateOnDailyMission = 0;

	



	[Space(10)]
    [Header("Common")]
    public GameObject loader;

    
    public GameObject deconnectBtn;
    public GameObject connectBtn;
    
    //new_menu
    public GameObject    persoChoice;
    public MovePanel connectionPanel;
    /*Common end*/



	public const int MAIL_AlREADY_EXIST  =2;
    /// <summary>
    /// Error codes checked by onFamilyCreated. ERROR_INVALID_PASS below also equals 2, so a code
    /// only has meaning for the callback that receives it.
    /// </summary>
    public const int CONNECTION_IMPOSSIBLE  =3;
    /// <summary>
    /// onFamilyLoaded calls this with true and null after a successful load, once the map and
    /// connection menu have been set up.
    /// </summary>
    public ApiData.OnConfirmResult connectionCallback;



	/// <summary>
	/// Error codes that onFamilyLoaded shows as alerts; any other failing code is only logged.
	/// </summary>
	public const int ERROR_INVALID_PASS  =2;
    public const int ERROR_WRONG_EMAIL = 3;
	
    private ManagerEnabler managerEnabler;
    public AsyncOperation SceneLoaded;
    public static ScreenMainScene lastScreenBeforeGame = ScreenMainScene.NONE;


	void Awake()
	{
		Instance = this;
		MenuSettings.SetFrameRate(30, false);
        managerEnabler = GameObject.Find("StaticAcrossScenes/ServerDependantManager").GetComponent<ManagerEnabler>();

        // Only the day of the month is compared. For example, a state saved on the 5th is restored
        // on any date whose Day is 5.
        if (System.DateTime.Now.Day == PlayerPrefs.GetInt("dailyMissionDate"))
        {
            stateOnDailyMission = PlayerPrefs.GetInt("dailyMissionState");
        }
	}

	void Start()
	{
    
    }

    void CheckDailyMission()
	{
	}


	#region Scene Management
	public void goToScene(string s)
	{
        // While an earlier load is still running, the call does nothing, so repeated clicks cannot
        // stack scene loads; a finished operation no longer blocks.
        if (SceneLoaded != null && !SceneLoaded.isDone)
            return;
        if (Instance != null && Instance.loader != null)
        {
            Instance.loader.SetActive(true);
        }
        SceneLoaded = SceneManager.LoadSceneAsync(s, LoadSceneMode.Single);
	}

    

    public void quitBuilding()

    {
        // Always cleared first, whichever exit path is taken below.
        Settings.forcePlay = false;
        if (Settings.state == Settings.State.Tutorial)
        {
            TutoCreateManager.instance.AskQuitTuto();
        }
        else if (string.IsNullOrEmpty(Main.UserData.token))
        {
            Renvevo.Level.LevelGround.Instances.Clear();
            // Outside adventure mode, when the level is not being played and has no ground pieces,
            // the element is sent with null arguments before leaving.
            if (Settings.state != Settings.State.Adventure && Renvevo.Level.LevelManager.State != Renvevo.Level.LevelManager.LevelState.Play && Settings.levelData.ferr2DGroundData.Grounds.Count == 0)
                ApiConnection.ElementCreateUpdate(null, null);
            // With no token there is no session, so the main scene loads and goes straight to
            // login.
            Main.LoadMainSceneThenLogin();

        }
        else
        {
            // The adventure tutorial counts as running when its step is neither -1 nor past the
            // last mission.
            if (Settings.state == Settings.State.Adventure && Main.UserData.profile.adventureTutorialStep != -1 && Main.UserData.profile.adventureTutorialStep < TutoAdventureManager.nbMissions)
                Singleton<TutoAdventureManager>.Instance.AskQuitTuto();
            else if (TutoEditManager.instance.tutoEditActivated)
                TutoEditManager.instance.AskQuitTuto();
            else
            {
                Renvevo.Level.LevelGround.Instances.Clear();
                if (Settings.state != Settings.State.Adventure && Renvevo.Level.LevelManager.State != Renvevo.Level.LevelManager.LevelState.Play && Settings.levelData.ferr2DGroundData.Grounds.Count == 0)
                    ApiConnection.ElementCreateUpdate(null, null);
                // && binds before ||, so the main scene loads directly when the key exists with
                // value 0 or surveys are off. For example, with the key absent and surveys on, the
                // feedback alert appears; its Yes button sets the key to 1, opens the form and
                // loads the scene.
                if (PlayerPrefs.HasKey("hasFillUpSurvey") && PlayerPrefs.GetInt("hasFillUpSurvey") == 0 || !Settings.activateSurvey)
                    Main.LoadMainScene();
                else
                {
                    DialogManager.ShowAlert(LocalizationManager.GetTermTranslation("Ask for feedbacks"), new System.Action(() => { PlayerPrefs.SetInt("hasFillUpSurvey", 1); FeedbackManager.instance.goToTypeForm(); Main.LoadMainScene(); }), LocalizationManager.GetTermTranslation("Yes"), LocalizationManager.GetTermTranslation("Ask for feedbacks title"), MaterialIconHelper.GetIcon("save"), new System.Action(() => { Main.LoadMainScene(); }), LocalizationManager.GetTermTranslation("No"));
                }
            }
        }
    }


    public void quitApp()

    {
        Application.Quit();
    }


    public void onFamilyCreated(bool isSuccess, int errorCode)
    {
        // The loader is hidden whatever the outcome. A success needs no further work here.
        Instance.loader.SetActive(false);

        if (isSuccess)
        {
        }
        else
        {
            // CONNECTION_IMPOSSIBLE is only logged; every other failure code shows the same alert.
            if (errorCode == CONNECTION_IMPOSSIBLE)
            {
                Debug.Log("Problème");
            }
            else
            {
                Debug.Log("mail already exists");
                DialogManager.ShowAlert(LocalizationManager.GetTermTranslation("key_Cet email existe déjà"),  "Attention", (ImageData)null);
            }
                
        }
    }



    public void handleInitLoader()
    {
        // Both flags must be true. For example, onFamilyLoaded alone leaves the loader visible
        // while isGameLoaded is still false.
        if (isFamilyLoaded && isGameLoaded)
            loader.SetActive(false);
    }

    public void onFamilyLoaded(bool isSuccess, int error)
    {
        // Set even on failure, so a failed login still counts toward hiding the loader.
        isFamilyLoaded = true;
        handleInitLoader();
        if (isSuccess)
        {
            //========================LOAD ALL OTHER MENU ELEMENTS DATA ========================================
            AnalyticsCustom.initAnalyticsWithId();
            if (MainSceneGuiManager.instance != null) MainSceneGuiManager.instance.closeConnectionMenu();
            if (MapManager.instance != null)  MapManager.instance.allocateGames();
            //===============================================================================================
            if (connectionCallback != null) connectionCallback(true, null);
            if (ProfilManagement.instance != null) ProfilManagement.instance.SetHudFromFamily();
            if (ShopSecure.instance) ShopSecure.instance.Initialize();

            // Runs last, after the callback, HUD and shop setup.
            managerEnabler.Enable();
        }
        else if (error == ERROR_INVALID_PASS)
        {
            DialogManager.ShowAlert(LocalizationManager.GetTermTranslation("key_Le mot de passe est invalide"), "Attention", (ImageData)null);
        }
        else if (error == ERROR_WRONG_EMAIL)
        {
            DialogManager.ShowAlert(LocalizationManager.GetTermTranslation("key_Veuillez rentrer un email correct"), "Attention", (ImageData)null);
        }
        else
        {
            Debug.LogError("onFamilyLoaded: Other error");
        }
    }



    public bool isFamilyLoaded = false;
    public bool isGameLoaded = false;



    public void logIn()
    {
        connectionPanel.openPanel();
    }




	#endregion



	#region Loading Stuff
	/// <summary>
	/// Each switches the loader and then yields one frame, so it can be run with StartCoroutine or
	/// chained inside another coroutine.
	/// </summary>
	public IEnumerator LoaderEnable() { loader.SetActive(true); yield return null; }
	public IEnumerator LoaderDisable() { loader.SetActive(false); yield return null; }
	#endregion
}
