/*
 * Drives the app's sign-in, menu data loading and scene changes through a state machine whose
 * nested states forward their Initialize and Exit hooks to private methods of Main. Static entry
 * points store their arguments in static fields such as levelDataID, ratingValue and callback,
 * then switch the machine; the entered state sends an API request, and its callback stores the
 * reply, loads a scene or switches back to none. Most hooks pair a loader shown on entry with one
 * hidden on exit, and states that load a scene subscribe OnSceneLoaded, which returns the machine
 * to none once the new scene is active. Start routes to a shared-link guest play, a stored-token
 * sign-in or a menu. A sign-in ends in CallbackRenvevoLoadData, which fills UserData, level
 * objects, achievements, customization and prices, then starts a tutorial or a pending level.
 */
using System.Collections.Generic;
using Assets.AssetManagment;
using BestHTTP;
using Renvevo.Achievement;
using Renvevo.Api;
using Renvevo.Old;
using static Renvevo.Api.ApiConnection;
using Renvevo.Level;
using MaterialUI;
using MoreMountains.CorgiEngine;
using SA.Common.Pattern;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using System;
using I2.Loc;
using Facepunch.Steamworks;

namespace Renvevo
{
    /// <summary>
    /// Most members are static so the entry points can be called from any scene without a
    /// reference, but they all dereference sm, so a Main must have run Awake before any of them is
    /// used.
    /// </summary>
    public class Main : MonoBehaviour
    {
        /// <summary>
        /// Used as a one-shot reply: the loaders call it with true on success, and
        /// CallbackGetProfile calls it with null on failure, then clear the slot.
        /// </summary>
        public delegate void Callback(object data);
        // UserData.workshopState: 1 lifts the inventory limits, 2 offers the workshop pack.
        public enum WorkshopState { Disabled, Enabled, Offer }

        /// <summary>
        /// Replaced as a whole by the login callbacks and LogoutExit, but merged field by field by
        /// SetUserData, so a reference kept elsewhere can point to an older object after a login.
        /// </summary>
        public static UserData UserData { get; private set; }
        /// <summary>
        /// One list per array index, each passed to LevelObject.InitializeAll; set from entry 1 of
        /// the load-data reply and also from the element-reference reply.
        /// </summary>
        public static List<LevelObject>[] LevelObject { get; private set; }
        public static List<CustomizationObject> allCustomizationObjects { get; set; }
        /// <summary>
        /// Taken from entry 6 of the load-data reply.
        /// </summary>
        public static List<Api.ApiConnection.Ranks.Data> ranks { get; set; }

        /// <summary>
        /// With idLevelDoneOnWebGL, submitted as a mission finish by CallbackCreateLevelScore once
        /// the guest has signed in.
        /// </summary>
        public static int nbStarsFromWebGL = 0;
        public static float timeFromWebGL = 0;

        /// <summary>
        /// -1 means nothing is pending; any other value stops InitializeLast from reparsing the
        /// page address and, when under 1000, is submitted as a mission result after sign-in.
        /// </summary>
        public static int idLevelDoneOnWebGL = -1;
        /// <summary>
        /// Set from the shared link in InitializeLast and cleared by a successful token check; the
        /// load-data callbacks route to a level when it is true and to the tutorials or menu when
        /// it is false.
        /// </summary>
        public static bool playAsGuest = false;
        /// <summary>
        /// -1 means none; ids under 1000 start as missions and the rest as community levels.
        /// PlayInitialize resets it after one guest play.
        /// </summary>
        private static int idGameToPlay = -1;
        /// <summary>
        /// The userId from a shared link, forwarded to the play requests and cleared after one
        /// guest play.
        /// </summary>
        private static string idUserShowShared = null;

        /// <summary>
        /// The three values at entry 7 of the load-data reply, in this order.
        /// </summary>
        public static int hardCurrencyInSoft;
        public static int slotPriceInitial;
        public static int slotPriceCoef;

        /// <summary>
        /// Rebuilt on every Awake and static so the static entry points reach it.
        /// </summary>
        private static MainStateMachine sm;

        /// <summary>
        /// Held between Register or Login and the state that sends them; LoginInitialize nulls all
        /// three after UserLogin, while RegisterInitialize keeps them because the register reply
        /// chains into login with the same values.
        /// </summary>
        private static string email;
        private static string password;
        private static string userName;

        /// <summary>
        /// Argument slot shared by most states: set by a static entry point, read by the entered
        /// state's Initialize and zeroed there, except in PlaySucceed, CollectLoot and
        /// CreateGodMode, which leave it set.
        /// </summary>
        private static int levelDataID;
        /// <summary>
        /// Both sent with levelDataID by PlaySucceedInitialize.
        /// </summary>
        private static float levelTime;
        private static int levelScore;
        /// <summary>
        /// Sent with levelDataID by PublishInitialize.
        /// </summary>
        private static string levelDataName;

        /// <summary>
        /// Sent by the rate states and reset to 0 right after.
        /// </summary>
        private static int ratingValue;

        /// <summary>
        /// A single slot: a second LoadIsland, LoadMission or LoadProfile before the first reply
        /// replaces the earlier callback, which then never runs.
        /// </summary>
        private static Callback callback;

        /// <summary>
        /// Record which sign-in button entered the authentification state so
        /// AuthentificationInitialize picks Steam or mobile sign-in; the login callbacks clear
        /// them.
        /// </summary>
        private static bool steamBtnClicked;
        private static bool mobileBtnClicked;

        /// <summary>
        /// Page sizes for the community lists: page 1 asks for 27 previews and each later page for
        /// 24.
        /// </summary>
        private const int NB_LEVEL_FIRST_PAGE = 27;
        private const int NB_LEVEL_OTHER_PAGE = 24;

        /// <summary>
        /// Initialize runs in Awake so sm exists before any Start in the scene calls an entry
        /// point.
        /// </summary>
        void Awake()
        {
            Initialize();
        }

        void Start()
        {
            InitializeLast();
        }

        /// <summary>
        /// Disposing and nulling the client lets the next Steam button press build a fresh one
        /// through InitSteam.
        /// </summary>
        void OnDisable()
        {
            if (SteamClient != null)
            {
                SteamClient.Dispose();
                SteamClient = null;
            }
        }

        private void Initialize()
        {
            // The signed-in user outlives a return from a level to this scene (logging out resets it).
            if (UserData == null) UserData = new UserData();
            // A fresh machine starts in none, so a state left running before this scene loaded is
            // dropped without its exit.
            sm = new MainStateMachine(this);

            // Caching is turned off before Setup so requests go to the server instead of
            // BestHTTP's cache.
            HTTPManager.IsCachingDisabled = true;

            HTTPManager.Setup();

            // Every listed bundle and every skin is loaded before any state can ask for level or
            // customization assets.
            foreach (string assetBundle in RessourcesBank.assetBundleList)
            {
                RessourcesBank.LoadBundle(assetBundle);
            }

            AppearenceBank.LoadAllSkin();

            // FB.Init runs only while the SDK is uninitialised; when this scene is entered again,
            // only ActivateApp is called.
            if (!Facebook.Unity.FB.IsInitialized)
                Facebook.Unity.FB.Init(InitCallback, null);
            else
                Facebook.Unity.FB.ActivateApp();
        }

        /// <summary>
        /// Hooks deep links and game-service events, reads a shared level from the page address,
        /// then picks the first state.
        /// </summary>
        private void InitializeLast()
        {
            HTTPManager.MaxConnectionPerServer = 128;
            // A Branch session whose parameters carry a game id starts that level through
            // CallbackWithBranchUniversalObject.
            Branch.initSession(CallbackWithBranchUniversalObject);

            // These handlers finish the mobile sign-in that InitMobileConnection starts.
            UM_GameServiceManager.OnPlayerConnected += OnPlayerConnected;
            UM_GameServiceManager.OnPlayerDisconnected += OnPlayerDisconnected;

            string url = Application.absoluteURL;

            // Skipped while a guest-finished level is pending, so coming back to this scene does
            // not start the shared level again.
            if (url.Contains("gameId") && idLevelDoneOnWebGL == -1)
            {
                Uri myUri = new Uri(url);
                string idGame = null;
                string idUserShared = null;

                // The query keeps its leading '?', which the Replace strips from the first pair.
                // Example: ?gameId=1234&userId=ab yields [gameId, 1234] and [userId, ab]; a
                // repeated key keeps its last value.
                foreach (string paramKeyVal in myUri.Query.Split('&'))
                {
                    string[] pair = paramKeyVal.Replace("?", string.Empty).Split('=');

                    if (pair[0] == "gameId")
                    {
                        idGame = pair[1];
                    }

                    if (pair[0] == "userId")
                    {
                        idUserShared = pair[1];
                    }
                }

                // Ids of one character are ignored: gameId=7 is skipped while gameId=42 is kept.
                if (idGame != null && idGame.Length > 1)
                {
                    // Guest play is enabled only when the id parses as an integer; only then is
                    // the link's state kept.
                    playAsGuest = int.TryParse(idGame, out int id);
                    if (playAsGuest)
                    {
                        idGameToPlay = id;
                        idUserShowShared = idUserShared;
                        // Shown here because PlayAsGuestInitialize does not show the loader
                        // itself.
                        Loader.Enable();
                    }
                }
            }

            // Priority: a shared link first (followed until its level is done), then a stored
            // token, then the start menu.
            if (playAsGuest && idLevelDoneOnWebGL == -1)
            {
                // Loads game data without a token; CallbackRenvevoLoadData then routes to the
                // level held in idGameToPlay.
                sm.Switch(sm.playAsGuest);
            }
            else if (PlayerPrefs.HasKey("token"))
            {
                // AuthentificationInitialize finds the token and loads the user id with it.
                sm.Switch(sm.authentification);
            }
            else if (idLevelDoneOnWebGL != -1)
            {
                // A guest back from the shared level's sign-in button: the state that loaded this
                // scene belongs to the machine Awake replaced, so its exit (the sign-in screen)
                // runs here.
                MainSceneLoginExit();
            }
            else
            {
                MainSceneGuiManager.instance.goToStartMenu();
            }
        }

        /// <summary>
        /// Called by FB.Init when it finishes; an SDK that still reports itself uninitialised is
        /// only logged.
        /// </summary>
        private void InitCallback()
        {
            if (Facebook.Unity.FB.IsInitialized)
            {
                Facebook.Unity.FB.ActivateApp();
            }
            else
            {
                Debug.Log("Failed to Initialize the Facebook SDK");
            }
        }

        /// <summary>
        /// Accepts both "gameId" and "gameid", checking the first spelling first. The value is cast
        /// to string and parsed as an integer, so a missing or non-numeric value throws and nothing
        /// is played.
        /// </summary>
        void CallbackWithBranchUniversalObject(Dictionary<string, object> parameters, string error)
        {
            if (error != null)
            {
                Debug.Log("Error : " + error);
            }
            else if (parameters != null && parameters.ContainsKey("gameId"))
            {
                idGameToPlay = int.Parse((string)parameters["gameId"]);

                Debug.Log("CallbackWithBranchUniversalObject gameId " + idGameToPlay);
                // Play stores the id and switches to play; idGameToPlay stays set, so
                // PlayInitialize takes its guest branch and sends the shared-level event.
                Main.Play(idGameToPlay);
            }
            else if (parameters != null && parameters.ContainsKey("gameid"))
            {
                idGameToPlay = int.Parse((string)parameters["gameid"]);

                Debug.Log("CallbackWithBranchUniversalObject gameid " + idGameToPlay);
                Main.Play(idGameToPlay);
            }
        }

        /// <summary>
        /// The Facepunch client runs its pending callbacks only when Update is called, so it is
        /// pumped every frame while an instance exists.
        /// </summary>
        void Update()
        {
            if (Client.Instance != null)
            {
                Client.Instance.Update();
            }
        }

        private void InitSteam()
        {
            // The platform name is passed to Config.ForUnity before the client is built.
            Config.ForUnity(Application.platform.ToString());

            SteamClient = new Client(690610);
            // An invalid client is disposed here; LoginWithSteam later checks IsValid and shows
            // the Steam error toast.
            if (!SteamClient.IsValid)
            {
                SteamClient.Dispose();
                return;
            }
        }

        /// <summary>
        /// Order matters: a stored token wins over a button press, so a user with a token is
        /// re-checked rather than signed in again. Automatic mobile sign-in also runs when neither
        /// the manual mobile logout flag nor the manual login flag is set, e.g. on a first launch
        /// where both read 0.
        /// </summary>
        private void AuthentificationInitialize()
        {
            Loader.Enable();

            if (PlayerPrefs.HasKey("token"))
            {
                LoadUserID();
            }
            else if (steamBtnClicked)
            {
                LoginWithSteam();
            }
            else if (mobileBtnClicked || (PlayerPrefs.GetInt("hasLoggedOutManuallyFromMobileConnection", 0) == 0 && PlayerPrefs.GetInt("manuallyLoggedIn", 0) == 0))
            {
                InitMobileConnection();
            }
            else
            {
                // No automatic route is left, so the connection menu is shown and the state ends,
                // which hides the loader through AuthentificationExit.
                MainSceneGuiManager.instance.goToConnectionMenu();

                sm.Switch(sm.none);
            }
        }

        private void AuthentificationExit()
        {
            Loader.Disable();
        }

        /// <summary>
        /// Registers with the fixed language code "fr" and the stored name, email and password;
        /// CallbackRegister then moves on to login.
        /// </summary>
        private void RegisterInitialize()
        {
            Loader.Enable();

            UserRegister("fr", userName, email, password, CallbackRegister);
        }

        private void RegisterExit()
        {
            Loader.Disable();
        }

        /// <summary>
        /// The credentials live in static fields only until UserLogin has been called with them.
        /// </summary>
        private void LoginInitialize()
        {
            Loader.Enable();

            UserLogin(email, password, CallbackLogin);

            email = null;
            password = null;
            userName = null;
        }

        /// <summary>
        /// The saved token is copied into UserData before the id request; the login callbacks save
        /// the token first, so this serves both fresh and stored sign-ins.
        /// </summary>
        private void LoadUserID()
        {
            UserData.token = PlayerPrefs.GetString("token");
            UserLoadID(CallbackAuthentification);
        }

        /// <summary>
        /// The menus change only when UserData already holds an id; otherwise only the loader is
        /// hidden.
        /// </summary>
        private void LoginExit()
        {
            if (!string.IsNullOrEmpty(UserData.iD))
            {
                MainSceneGuiManager.instance.closeConnectionMenu();
                MainSceneGuiManager.instance.goToMainMenu();
            }
            Loader.Disable();
        }

        /// <summary>
        /// Connect answers through OnPlayerConnected or OnPlayerDisconnected, subscribed in
        /// InitializeLast.
        /// </summary>
        private void InitMobileConnection()
        {
            Debug.Log("InitMobileConnection");
            UM_GameServiceManager.Instance.Connect();
        }

        private void OnPlayerConnected()
        {
            Debug.Log("Player Connected");
            LoginWithMobile();
        }

        /// <summary>
        /// Hides the loader and shows the connection menu but leaves the machine in its current
        /// state.
        /// </summary>
        private void OnPlayerDisconnected()
        {
            Debug.Log("Player Disconnected");
            Loader.Disable();
            Singleton<ToastManager>.Instance.ShowToast(LocalizationManager.GetTermTranslation("Auto-connection failed, please reconnect"), 2.0f);
            MainSceneGuiManager.instance.goToConnectionMenu();
        }

        /// <summary>
        /// The flag must be set before the switch, as AuthentificationInitialize reads it and takes
        /// mobile sign-in even after a manual logout.
        /// </summary>
        public void LoginWithMobileClicked()
        {
            mobileBtnClicked = true;
            sm.Switch(sm.authentification, true);
        }

        private void LoginWithMobile()
        {
            // Id and name are percent-escaped, e.g. a name "A B" is sent as "A%20B".
            string idPlayer = Uri.EscapeDataString(UM_GameServiceManager.Instance.player.PlayerId.ToString());
            string languageCode = LocalizationManager.CurrentLanguageCode;
            string playerName = Uri.EscapeDataString(UM_GameServiceManager.Instance.player.Name);

            MobileUserLogin(idPlayer, playerName, languageCode, MobileCallbackLogin);
        }

        private void MobileCallbackLogin(object userDataFromServer, int errorCode = -1)
        {
            // An errorCode of 1 counts as a failure even when data came back.
            if(userDataFromServer == null || errorCode == 1)
            {
                mobileBtnClicked = false;
                MainSceneGuiManager.instance.goToConnectionMenu();

                Singleton<ToastManager>.Instance.ShowToast(LocalizationManager.GetTermTranslation("Auto-connection failed, please reconnect"), 2.0f);

                sm.Switch(sm.none);
            }
            else
            {
                // The main menu is shown whether the user pressed the button or the automatic
                // sign-in followed the start screen.
                MainSceneGuiManager.instance.closeConnectionMenu();
                MainSceneGuiManager.instance.goToMainMenu();
                mobileBtnClicked = false;

                PlayerPrefs.SetInt("hasLoggedOutManuallyFromMobileConnection", 0);
                PlayerPrefs.SetInt("manuallyLoggedIn", 0);
                PlayerPrefs.Save();

                UserData = (UserData)userDataFromServer;

                AnalyticsCustom.initAnalyticsWithId();

                if(UserData.isJustRegister)
                    AnalyticsCustom.sendEvent("Onboarding", "Register", "Mobile");
                else
                    AnalyticsCustom.sendEvent("Onboarding", "Connection");

                // The token is stored before LoadUserID, which reads it back, so the id request
                // uses this session's token.
                PlayerPrefs.SetString("token", UserData.token);

                LoadUserID();
            }
        }

        /// <summary>
        /// Built on demand by the Steam button and disposed in OnDisable.
        /// </summary>
        public static Client SteamClient;
        public void LoginWithSteamClicked()
        {
            // The client is built before the switch so LoginWithSteam can use it at once; if it is
            // still invalid, LoginWithSteam shows an error and returns to none.
            if (SteamClient == null || !SteamClient.IsValid)
            {
                InitSteam();
            }

            steamBtnClicked = true;
            sm.Switch(sm.authentification, true);
        }

        private void LoginWithSteam()
        {
            if (SteamClient == null || !SteamClient.IsValid)
            {
                steamBtnClicked = false;
                Singleton<ToastManager>.Instance.ShowToast(LocalizationManager.GetTermTranslation("Error with Steam. Is it launched"), 2.0f);
                sm.Switch(sm.none);
                return;
            }

            // The session ticket's bytes become an uppercase hex string without dashes: bytes
            // 0x0A, 0xFF give "0A-FF", then "0AFF".
            string ticket = BitConverter.ToString(SteamClient.Auth.GetAuthSessionTicket().Data).Replace("-", string.Empty);
            string language = SteamClient.CurrentLanguage;
            // An empty language falls back to "EN".
            if (string.IsNullOrEmpty(language))
            {
                language = "EN";
            }

            SteamUserLogin(ticket, SteamClient.Username, language, SteamCallbackLogin);
        }

        private void SteamCallbackLogin(object userDataFromServer, int errorCode = -1)
        {
            if (userDataFromServer == null)
            {
                steamBtnClicked = false;
                MainSceneGuiManager.instance.goToConnectionMenu();

                Singleton<ToastManager>.Instance.ShowToast(LocalizationManager.GetTermTranslation("Auto-connection failed, please reconnect"), 2.0f);
                MainSceneGuiManager.instance.goToConnectionMenu();
                sm.Switch(sm.none);
            }
            else
            {
                // Unlike the mobile path, the menus change only when the button started this
                // sign-in.
                if(steamBtnClicked)
                {
                    MainSceneGuiManager.instance.closeConnectionMenu();
                    MainSceneGuiManager.instance.goToMainMenu();
                    steamBtnClicked = false;
                }

                // Clears the Steam manual-logout flag and the manual-login flag;
                // AuthentificationInitialize reads only the mobile flag and the manual-login flag.
                PlayerPrefs.SetInt("hasLoggedOutManuallyFromSteamConnection", 0);
                PlayerPrefs.SetInt("manuallyLoggedIn", 0);
                PlayerPrefs.Save();

                UserData = (UserData)userDataFromServer;

                AnalyticsCustom.initAnalyticsWithId();

                if(UserData.isJustRegister)
                    AnalyticsCustom.sendEvent("Onboarding", "Register", "Steam");
                else
                    AnalyticsCustom.sendEvent("Onboarding", "Connection");

                PlayerPrefs.SetString("token", UserData.token);

                LoadUserID();
            }
        }

        /// <summary>
        /// Analytics is marked uninitialised so the next sign-in calls initAnalyticsWithId again.
        /// Switching to none right away runs LogoutExit without waiting for the server; the token
        /// is deleted only later, in CallbackLogout.
        /// </summary>
        private void LogoutInitialize()
        {
            UserLogout(CallbackLogout);
            AnalyticsCustom.isInit = false;
            sm.Switch(sm.none);
        }

        private void LogoutExit()
        {
            // The signed-out user starts from an empty UserData before the connection menu is
            // shown.
            UserData = new UserData();
            MainSceneGuiManager.instance.GoToMainMenuInstant();
            MainSceneGuiManager.instance.goToConnectionMenu();
        }

        private void CommunityPreviewDateInitialize()
        {
            Loader.Enable();

            // Date ordering asks for 24 previews even on page 1, where the other orderings ask for
            // 27.
            LevelLoadCommunityByDate((int)PlayMenu.currentFilter, PlayMenu.Instance.CurrentPage, NB_LEVEL_OTHER_PAGE, CallbackCommunityPreview);
        }

        private void CommunityPreviewDateExit()
        {
            Loader.Disable();
        }

        private void CommunityPreviewPopularityInitialize()
        {
            Loader.Enable();

            // CurrentPage 1 asks for 27 previews; CurrentPage 3, for example, asks for 24.
            LevelLoadCommunityByPopularity((int)PlayMenu.currentFilter, PlayMenu.Instance.CurrentPage, PlayMenu.Instance.CurrentPage == 1 ? NB_LEVEL_FIRST_PAGE : NB_LEVEL_OTHER_PAGE, CallbackCommunityPreview);
        }

        private void CommunityPreviewPopularityExit()
        {
            Loader.Disable();
        }

        private void CommunityPreviewDifficultyInitialize()
        {
            Loader.Enable();

            LevelLoadCommunityByDifficulty((int)PlayMenu.currentFilter, PlayMenu.Instance.CurrentPage, PlayMenu.Instance.CurrentPage == 1 ? NB_LEVEL_FIRST_PAGE : NB_LEVEL_OTHER_PAGE, CallbackCommunityPreview);
        }

        private void CommunityPreviewDifficultyExit()
        {
            Loader.Disable();
        }

        private void CommunityPreviewFeaturedInitialize()
        {
            Loader.Enable();

            // This ordering ignores PlayMenu.currentFilter and passes 365 in its place.
            LevelLoadCommunityByFeatured(365, PlayMenu.Instance.CurrentPage, PlayMenu.Instance.CurrentPage == 1 ? NB_LEVEL_FIRST_PAGE : NB_LEVEL_OTHER_PAGE, CallbackCommunityPreview);
        }

        private void CommunityPreviewFeaturedExit()
        {
            Loader.Disable();
        }

        private void CommunityPreviewBookmarkInitialize()
        {
            Loader.Enable();

            LevelLoadCommunityByBookmark((int)PlayMenu.currentFilter, PlayMenu.Instance.CurrentPage, PlayMenu.Instance.CurrentPage == 1 ? NB_LEVEL_FIRST_PAGE : NB_LEVEL_OTHER_PAGE, CallbackCommunityPreview);
        }

        private void CommunityPreviewBookmarkExit()
        {
            Loader.Disable();
        }

        private void CommunityPreviewSearchInitialize()
        {
            Loader.Enable();

            // Search passes no filter; PlayMenu's searchedObject carries the query.
            LevelLoadCommunityBySearch(PlayMenu.Instance.CurrentPage, PlayMenu.Instance.CurrentPage == 1 ? NB_LEVEL_FIRST_PAGE : NB_LEVEL_OTHER_PAGE, PlayMenu.Instance.searchedObject, CallbackCommunityPreview);
        }

        private void CommunityPreviewSearchExit()
        {
            Loader.Disable();
        }

        /// <summary>
        /// CallbackLoadAllLevelPreview stores the previews, calls the stored callback and returns
        /// to none, which runs IslandExit.
        /// </summary>
        private void IslandInitialize()
        {
            Loader.Enable();

            ProfilManagement.instance.SetHudFromFamily(true, false);
            LevelLoadAllPreview(CallbackLoadAllLevelPreview);
        }

        private void IslandExit()
        {
            // The level last played or edited is cleared when the island view closes.
            Settings.levelData = null;

            if(CreateMenuManager.instance != null)
            {
                CreateMenuManager.instance.AllocateGames();
            }

            Loader.Disable();

            // Shows the loader again and starts the edit tutorial for profiles in A/B group 1
            // whose edit step is below 10 and not -1.
            if (UserData.profile.editTutorialStep != -1 && UserData.profile.editTutorialStep < 10 && UserData.profile.ABTestingNumber == 1)
            {
                Loader.Enable();
                MenuManagerGlobal.instance.LaunchTuto();
            }
        }

        /// <summary>
        /// CallbackLoadAllMissionPreview fills the mission list, calls the stored callback and
        /// returns to none.
        /// </summary>
        private void MissionInitialize()
        {
            Loader.Enable();

            ProfilManagement.instance.SetHudFromFamily(true, false);
            LevelMissionLoadAllPreview(CallbackLoadAllMissionPreview);
        }

        private void MissionExit()
        {
            Loader.Disable();
        }

        /// <summary>
        /// OnSceneLoaded is subscribed before the request, so when CallbackLaunchLesson loads the
        /// game scene the machine returns to none and MissionLaunchExit unsubscribes.
        /// </summary>
        private void MissionLaunchInitialize()
        {
            Loader.Enable();

            Settings.state = Settings.State.Adventure;

            SceneManager.activeSceneChanged += OnSceneLoaded;
            LevelMissionLoad(levelDataID, CallbackLaunchLesson);
            // Zeroing is safe here because the int was already passed by value to the request.
            levelDataID = 0;
        }

        private void MissionLaunchExit()
        {
            SceneManager.activeSceneChanged -= OnSceneLoaded;
        }

        /// <summary>
        /// Loads the saved level; CallbackEdit stores it and loads the game scene, and
        /// OnSceneLoaded ends the state.
        /// </summary>
        private void EditInitialize()
        {
            Loader.Enable();
            Debug.Log("Initialize edit mode");

            Settings.state = Settings.State.Edit;

            SceneManager.activeSceneChanged += OnSceneLoaded;
            LevelLoad(levelDataID, CallbackEdit);
            levelDataID = 0;
        }

        private void EditExit()
        {
            SceneManager.activeSceneChanged -= OnSceneLoaded;
        }

        /// <summary>
        /// On the game scene's activation, OnSceneLoaded ends this state and PlayExit unsubscribes.
        /// </summary>
        private void PlayInitialize()
        {
            Loader.Enable();

            SceneManager.activeSceneChanged += OnSceneLoaded;

            // -1 is a normal signed-in play; any other value is a pending shared or deep-linked
            // level, played as guest once and then cleared.
            if (idGameToPlay == -1)
            {
                LevelPlay(levelDataID, idUserShowShared, CallbackPlay);
            }
            else
            {
                Dictionary<string, object> eventProperties = new Dictionary<string, object>();

                eventProperties.Add("idGameToPlay", idGameToPlay);

                AnalyticsCustom.sendEvent("Game", "PlaySharedLevel", string.Empty, -1, eventProperties);
                // levelDataID is sent, not idGameToPlay; they match when Play(idGameToPlay)
                // started this state.
                LevelPlayAsGuest(levelDataID, idUserShowShared, CallbackPlay);
                idGameToPlay = -1;
                idUserShowShared = null;
            }

            levelDataID = 0;
        }

        private void PlayExit()
        {
            SceneManager.activeSceneChanged -= OnSceneLoaded;
        }

        /// <summary>
        /// Uses the same CallbackRenvevoLoadData as a signed-in load, which routes by playAsGuest
        /// and idGameToPlay; the loader was already shown in InitializeLast.
        /// </summary>
        private void PlayAsGuestInitialize()
        {
            RenvevoLoadDataUnconnected(CallbackRenvevoLoadData);
        }

        private void PlayAsGuestExit()
        {
        }

        private void PlaySucceedInitialize()
        {
            Loader.Enable();

            // CallbackPlaySucceed updates the profile and statistics from the reply and returns to
            // none.
            LevelSucceed(levelDataID, levelScore, levelTime, CallbackPlaySucceed);
        }

        private void PlaySucceedExit()
        {
            Loader.Disable();
        }

        private void PlayRateInitialize()
        {
            Loader.Enable();

            // On success CallbackPlayRate loads the main scene; on failure it only returns to
            // none.
            LevelRate(levelDataID, ratingValue, CallbackPlayRate);
            levelDataID = 0;
            ratingValue = 0;
        }

        private void PlayRateExit()
        {
            Loader.Disable();
        }

        /// <summary>
        /// Rating and replay start together: Play switches to the play state before the rating
        /// reply arrives, which runs this state's exit, and PlayInitialize zeroes levelDataID after
        /// copying it.
        /// </summary>
        private void PlayRateNReplayInitialize()
        {
            Loader.Enable();

            LevelRate(levelDataID, ratingValue, CallBackPlayRateNReplay);
            Play(levelDataID);
            levelDataID = 0;
            ratingValue = 0;
        }

        private void PlayRateNReplayExit()
        {
            Loader.Disable();
        }

        /// <summary>
        /// A new level needs no server request: level variables are loaded and the game scene
        /// opened directly, with isLoading false, where the edit path sets it true with fetched
        /// levelData.
        /// </summary>
        private void CreateInitialize()
        {
            Loader.Enable();

            MenuManager.lastScreenBeforeGame = ScreenMainScene.CreateScreen;
            Settings.isLoading = false;
            Settings.state = Settings.State.Edit;

            SceneManager.activeSceneChanged += OnSceneLoaded;

            VariableManager.Instance.LoadLevelVariables();

            SceneManager.LoadSceneAsync("main");
        }

        private void CreateExit()
        {
            SceneManager.activeSceneChanged -= OnSceneLoaded;
        }

        /// <summary>
        /// Same request and callback as edit mode, only with Settings.state Tutorial; TutorialExit
        /// also hides the loader, which EditExit does not.
        /// </summary>
        private void TutorialInitialize()
        {
            Loader.Enable();

            Settings.state = Settings.State.Tutorial;

            SceneManager.activeSceneChanged += OnSceneLoaded;

            LevelLoad(levelDataID, CallbackEdit);
            levelDataID = 0;
        }

        private void TutorialExit()
        {
            SceneManager.activeSceneChanged -= OnSceneLoaded;
            Loader.Disable();
        }

        /// <summary>
        /// CallbackPublish uploads the thumbnail and tells the edit GUI; PublishExit clears its
        /// screenshot flag.
        /// </summary>
        private void PublishInitialize()
        {
            Loader.Enable();

            LevelPublish(levelDataID, levelDataName, CallbackPublish);
            levelDataID = 0;
        }

        private void PublishExit()
        {
            Loader.Disable();

            GuiEditManager.Instance.isInScreenshot = false;
        }

        /// <summary>
        /// On activation of "mainScene", OnSceneLoaded returns to none; MainSceneExit then
        /// unsubscribes, hides the loader and updates ControllerSystem.
        /// </summary>
        private void MainSceneInitialize()
        {
            Loader.Enable();

            Settings.state = Settings.State.None;

            MusicManager.Instance.ChangeMusic(MusicManager.eMusic.MAIN);
            SceneManager.activeSceneChanged += OnSceneLoaded;
            SceneManager.LoadSceneAsync("mainScene");
        }

        private void MainSceneExit()
        {
            SceneManager.activeSceneChanged -= OnSceneLoaded;

            Loader.Disable();

            ControllerSystem.Instance.ChangeState(true);
        }

        /// <summary>
        /// Loads the same scene as MainSceneInitialize; the difference lies in MainSceneLoginExit.
        /// </summary>
        private void MainSceneLoginInitialize()
        {
            Loader.Enable();

            Settings.state = Settings.State.None;

            MusicManager.Instance.ChangeMusic(MusicManager.eMusic.MAIN);
            SceneManager.activeSceneChanged += OnSceneLoaded;
            SceneManager.LoadSceneAsync("mainScene");
        }

        /// <summary>
        /// Clears the screen to return to and opens the connection menu instead.
        /// </summary>
        private void MainSceneLoginExit()
        {
            SceneManager.activeSceneChanged -= OnSceneLoaded;
            MenuManager.lastScreenBeforeGame = ScreenMainScene.NONE;
            MainSceneGuiManager.instance.goToConnectionMenu();

            Loader.Disable();
        }

        /// <summary>
        /// No loader is shown; CallbackGetProfile answers through the stored callback.
        /// </summary>
        private void LoadProfileInitialize()
        {
            UserLoadProfile(CallbackGetProfile);
        }

        private void LoadProfileExit()
        {
        }

        /// <summary>
        /// Sends levelDataID, which is left set; CallbackCollectLoot replaces the profile and plays
        /// the create menu's loot animation.
        /// </summary>
        private void CollectLootInitialize()
        {
            LevelCollectLoot(levelDataID, CallbackCollectLoot);
        }

        private void CollectLootExit()
        {
        }

        private void LoadCreationsInitialize()
        {
            UserGetAllCreations(CallbackLoadCreations);
        }

        private void LoadCreationsExit()
        {
        }

        /// <summary>
        /// levelDataID is left set after the request; CallbackGodModeCreate loads the game scene
        /// with the reply.
        /// </summary>
        private void CreateGodModeInitialize()
        {
            Loader.Enable();

            Settings.state = Settings.State.God;

            SceneManager.activeSceneChanged += OnSceneLoaded;
            LevelMissionCreate(levelDataID, CallbackGodModeCreate);
        }

        private void CreateGodModeExit()
        {
            SceneManager.activeSceneChanged -= OnSceneLoaded;
            Loader.Disable();
        }

        private void EditGodModeInitialize()
        {
            Loader.Enable();

            Settings.state = Settings.State.God;

            SceneManager.activeSceneChanged += OnSceneLoaded;
            LevelMissionLoad(levelDataID, CallbackEditGodMode);
            levelDataID = 0;
        }

        private void EditGodModeExit()
        {
            SceneManager.activeSceneChanged -= OnSceneLoaded;
            Loader.Disable();
        }

        /// <summary>
        /// CallbackRegister chains into login with these same stored values.
        /// </summary>
        public static void Register(string val_email, string val_password, string val_userName)
        {
            email = val_email;
            password = val_password;
            userName = val_userName;

            sm.Switch(sm.register);
        }

        /// <summary>
        /// LoginInitialize sends and then clears the stored credentials.
        /// </summary>
        public static void Login(string val_email, string val_password)
        {
            email = val_email;
            password = val_password;

            sm.Switch(sm.login);
        }

        public static void ReAuthentificate()
        {
            sm.Switch(sm.authentification);
        }

        public static void Logout()
        {
            sm.Switch(sm.logout);
        }

        public static void ResetMainScene()
        {
            sm.Switch(sm.none);
        }

        /// <summary>
        /// The callback is stored before the switch because the reply arrives later in
        /// CallbackLoadAllLevelPreview.
        /// </summary>
        public static void LoadIsland(Callback val_callback = null)
        {
            callback = val_callback;

            sm.Switch(sm.island);
        }

        public static void LoadMission(Callback val_callback = null)
        {
            callback = val_callback;

            sm.Switch(sm.missionMode);
        }

        /// <summary>
        /// Its signature matches activeSceneChanged, and it unsubscribes itself after switching to
        /// island, so each subscription fires once.
        /// </summary>
        public static void LoadIslandAfterSceneChanged(Scene val_scene, Scene val_scene2)
        {
            sm.Switch(sm.island);

            SceneManager.activeSceneChanged -= LoadIslandAfterSceneChanged;
        }

        public static void LoadCommunityPreviewDate()
        {
            sm.Switch(sm.communityPreviewDate);
        }

        public static void LoadCommunityPreviewPopularity()
        {
            sm.Switch(sm.communityPreviewPopularity);
        }

        public static void LoadCommunityPreviewDifficulty()
        {
            sm.Switch(sm.communityPreviewDifficulty);
        }

        public static void LoadCommunityPreviewFeatured()
        {
            sm.Switch(sm.communityPreviewFeatured);
        }

        public static void LoadCommunityPreviewBookmark()
        {
            sm.Switch(sm.communityPreviewBookmark);
        }

        public static void LoadCommunityPreviewSearch()
        {
            sm.Switch(sm.communityPreviewSearch);
        }

        /// <summary>
        /// Launches the mission and sets ControllerSystem to Play, which MissionLaunchMode does not
        /// do.
        /// </summary>
        public static void PlayMissionAsGuest(int val_levelDataID)
        {
            levelDataID = val_levelDataID;
            sm.Switch(sm.missionLaunchMode);
            ControllerSystem.Instance.ChangeState(ControllerSystem.State.Play);
        }

        /// <summary>
        /// ControllerSystem is set to Play right after the switch, while the level request is still
        /// pending.
        /// </summary>
        public static void Play(int val_levelDataID)
        {
            levelDataID = val_levelDataID;
            sm.Switch(sm.play);
            ControllerSystem.Instance.ChangeState(ControllerSystem.State.Play);
        }

        public static void PlaySucceed(int val_levelDataID, int val_levelScore, float val_levelTime)
        {
            levelDataID = val_levelDataID;
            levelScore = val_levelScore;
            levelTime = val_levelTime;

            sm.Switch(sm.playSucceed);
        }

        public static void Edit(int val_levelDataID)
        {
            levelDataID = val_levelDataID;

            sm.Switch(sm.edit);
        }

        public static void Tutorial(int val_levelDataID)
        {
            levelDataID = val_levelDataID;

            sm.Switch(sm.tutorial);
        }

        public static void Create()
        {
            sm.Switch(sm.create);
        }

        public static void Publish(int val_levelDataID, string val_name)
        {
            levelDataID = val_levelDataID;
            levelDataName = val_name;

            sm.Switch(sm.publish);
        }

        /// <summary>
        /// Any open prompt is closed before the scene change.
        /// </summary>
        public static void LoadMainScene()
        {
            DialogManager.DestroyPrompt();
            sm.Switch(sm.mainScene);
        }

        public static void LoadMainSceneThenLogin()
        {
            sm.Switch(sm.mainSceneLogin);
        }

        public static void PlayRate(int val_levelDataID, int val_value)
        {
            levelDataID = val_levelDataID;
            ratingValue = val_value;

            sm.Switch(sm.playRate);
        }

        public static void PlayRateNReplay(int val_levelDataID, int val_value)
        {
            levelDataID = val_levelDataID;
            ratingValue = val_value;

            sm.Switch(sm.playRateNReplay);
        }

        public static void LoadProfile(Callback val_callback = null)
        {
            callback = val_callback;

            sm.Switch(sm.loadProfile);
        }

        public static void CollectLoot(int val_levelDataID)
        {
            levelDataID = val_levelDataID;

            sm.Switch(sm.collectLoot);
        }

        public static void GetAllCreations()
        {
            sm.Switch(sm.loadCreations);
        }

        public static void CreateGodMode(int val_levelDataID)
        {
            levelDataID = val_levelDataID;

            sm.Switch(sm.createGodMode);
        }

        public static void EditGodMode(int val_levelDataID)
        {
            levelDataID = val_levelDataID;

            sm.Switch(sm.editGodMode);
        }

        public static void MissionLaunchMode(int val_levelDataID)
        {
            levelDataID = val_levelDataID;

            sm.Switch(sm.missionLaunchMode);
        }

        /// <summary>
        /// Answers the user-id request sent by LoadUserID.
        /// </summary>
        private void CallbackAuthentification(object userDataFromServer, int errorCode = -1)
        {
            // A failed token check drops back to the connection menu, and the switch ends the
            // authentification state.
            if (userDataFromServer == null)
            {
                MainSceneGuiManager.instance.goToConnectionMenu();
                Singleton<ToastManager>.Instance.ShowToast(LocalizationManager.GetTermTranslation("Auto-connection failed, please reconnect"), 2.0f);
                sm.Switch(sm.none);

                return;
            }

            // Only the id is taken from this response. The rest of the user arrives through
            // RenvevoLoadData.
            UserData.iD = ((UserData)userDataFromServer).iD;

            // A successful token check ends guest mode, so CallbackRenvevoLoadData takes the
            // signed-in branch.
            playAsGuest = false;
            AnalyticsCustom.initAnalyticsWithId();
            AnalyticsCustom.sendEvent("OnBoarding", "GameOpen");
            RenvevoLoadData(CallbackRenvevoLoadData);
        }

        private void CallbackRenvevoLoadData(object userDataFromServer, int errorCode = -1)
        {
            if (userDataFromServer == null)
            {
                MainSceneGuiManager.instance.goToConnectionMenu();
                sm.Switch(sm.none);
                return;
            }

            //Parse user data
            object[] data = (object[])userDataFromServer;
            SetUserData((UserData)data[0]);
            InitializeLevelObjects(data[1]);
            List<Api.ApiConnection.Ranks.Data> rankList = (List<Api.ApiConnection.Ranks.Data>)data[6];
            ranks = rankList;

            //////AB TESTING/////
            if (ABTestingManager.instance != null && !playAsGuest)
            {
                ABTestingManager.instance.setPlayerABTestingNumber();
            }

            // The "as" cast stores null when entry 4 is not an Achievement array.
            Singleton<AchievementManager>.Instance.achievement = data[4] as Achievement.Achievement[];
            Singleton<AchievementManager>.Instance.Initialize();

            SharingBoxManagement.instance.activateSharingBoxIfNeeded();

            // A null customization entry skips all customization setup, leaving the earlier lists
            // as they were.
            if (data[5] != null)
            {
                allCustomizationObjects = ((List<CustomizationObject>[])data[5])[0];
                AddDefaultCustomizationIfAbsent(allCustomizationObjects, false);
                UserData.equippedCustomizationObjects = ((List<CustomizationObject>[])data[5])[2];
                AddDefaultCustomizationIfAbsent(UserData.equippedCustomizationObjects, true);
                UserData.customizationObjects = ((List<CustomizationObject>[])data[5])[1];
                AddDefaultCustomizationIfAbsent(UserData.customizationObjects, false);

                // Found also while the menu's decor is hidden (a section reopened on return from a level).
                GameObject mainCat = MainSceneGuiManager.instance.DecorsMenu.transform.Find("MagicatsMainMenu").gameObject;
                CharacterCustomizationManager customizationManager = mainCat.GetComponentInChildren<CharacterCustomizationManager>(true);
                customizationManager.Initialize();
            }

            List<int> init = (List<int>)data[7];

            hardCurrencyInSoft = init[0];
            slotPriceInitial = init[1];
            slotPriceCoef = init[2];

            // The workshop offer pre-empts all routing below: no tutorial, guest mission score or
            // level starts, and the machine is not switched here.
            if (UserData.workshopState == 2)
            {
                MainSceneGuiManager.instance.showPopupWorkshopPack();
            }
            else
            {
                // Signed-in users with no pending id, or one up to 1000, take this branch; other
                // cases start a level, ids under 1000 as missions and the rest as community
                // levels. Example: a guest with id 42 gets PlayMissionAsGuest(42), and anyone with
                // 5000 gets Play(5000).
                if (!playAsGuest && (idGameToPlay == -1 || idGameToPlay <= 1000))
                {
                    // A mission a guest finished counts for the account now signed in (a community
                    // level has no mission score).
                    if (idLevelDoneOnWebGL != -1 && idLevelDoneOnWebGL < 1000)
                    {
                        LevelMissionLoad(idLevelDoneOnWebGL, CallbackCreateLevelScore);
                    }

                    ///Check if tuto ab testing active
                    Debug.Log("AB Testing number is : " + UserData.profile.ABTestingNumber);
                    Debug.Log("Step tuto is : " + UserData.profile.adventureTutorialStep);

                    // A/B group 1 with an adventure step below 5 and not -1: the missions load,
                    // then CallbackTutorialLoadMissionsPreviews launches the one for the next
                    // step.
                    if (UserData.profile.ABTestingNumber == 1 && UserData.profile.adventureTutorialStep != -1 && UserData.profile.adventureTutorialStep < 5)
                    {
                        ///Launch tuto AB testing
                        
                        Debug.Log("LOAD ADVENTURE TUTO");

                        Singleton<TutoAdventureManager>.Instance.Init();
                        Debug.LogWarning("LOAD DATA");
                        LoadMission(CallbackTutorialLoadMissionsPreviews);
                    }
                    else if(UserData.profile.ABTestingNumber == 2 && UserData.profile.adventureTutorialStep != -1 && UserData.profile.adventureTutorialStep < 2)
                    {
                        ///LAUNCH EDIT TUTO SECOND VERSION
                        Debug.Log("LOAD EDIT TUTO");
                        Loader.Enable();
                        if(UserData.profile.adventureTutorialStep == 0)
                        {
                            //FIRST STEP
                            TutoEditManager.instance.openFirstChest();
                        }
                        else
                        {
                            //SECOND STEP
                            TutoEditManager.instance.GetAllLevel();
                        }

                        TutoEditManager.instance.tutoEditActivated = true;
                    }
                    else
                    {
                        // No tutorial applies, so the flag is cleared and the machine returns to
                        // none, ending the authentification state.
                        TutoEditManager.instance.tutoEditActivated = false;
                        sm.Switch(sm.none);
                    }
                }
                else if (idGameToPlay < 1000)
                {
                    PlayMissionAsGuest(idGameToPlay);
                }
                else
                {
                    Play(idGameToPlay);
                }
            }
        }

        /// <summary>
        /// Runs once the mission has loaded and ignores the reply; it submits the guest's stars and
        /// time for idLevelDoneOnWebGL, with 0 as the last argument.
        /// </summary>
        void CallbackCreateLevelScore(object data, int errorCode = -1)
        {
            LevelMissionFinish(idLevelDoneOnWebGL, nbStarsFromWebGL, timeFromWebGL, 0);
        }

        /// <summary>
        /// Merges the server's user into the existing UserData field by field; fields not listed,
        /// such as iD and token, keep their values. A null user only logs.
        /// </summary>
        void SetUserData(UserData user)
        {
            if (user != null)
            {
                // The popup opens only when honor changed and the old value was not 0, so a first
                // load with honor 0 shows nothing; 120 to 150 opens it with 30.
                if (user.profile.honor != UserData.profile.honor && UserData.profile.honor != 0)
                {
                    PopupManager.instance.OpenGainHonorPopup(user.profile.honor - UserData.profile.honor);
                }

                UserData.username = user.username;
                UserData.profile = user.profile;
                UserData.god = user.god;
                UserData.userType = user.userType;
                UserData.workshopState = user.workshopState;
                UserData.inventory = user.inventory;
                UserData.elementPrefab = user.elementPrefab;
                UserData.statistics = user.statistics;
                UserData.playerAchievements = user.playerAchievements;

                ProfilManagement.instance.SetHudFromFamily(true, false);
            }
            Debug.Log("Set user data");
        }

        /// <summary>
        /// Each of the four defaults, types 1 to 4 with ids -1 to -4, is added when no item has its
        /// name. In an equipped list it is also skipped when an item of its type is equipped, so an
        /// equipped custom hat keeps out the default hat. A new default list is built per call, so
        /// lists never share these objects.
        /// </summary>
        void AddDefaultCustomizationIfAbsent(List<CustomizationObject> customizationObjectsList, bool equipped)
        {
            List<CustomizationObject> defaultObject = new List<CustomizationObject>()
            {
                new CustomizationObject() { name = "default/fur_default", type = 1, quality = 1, cost = 0, id = -1 },
                new CustomizationObject() { name = "default/hat_default", type = 2, quality = 1, cost = 0, id = -2 },
                new CustomizationObject() { name = "default/clothes_default", type = 3, quality = 1, cost = 0, id = -3 },
                new CustomizationObject() { name = "default/stick_default", type = 4, quality = 1, cost = 0, id = -4 },
            };
            for (int i = 0, count = defaultObject.Count; i < count; ++i)
            {
                if (customizationObjectsList.FindIndex(x => x.name == defaultObject[i].name) == -1)
                {
                    if (!equipped || customizationObjectsList.FindIndex(x => x.type == defaultObject[i].type) == -1)
                    {
                        customizationObjectsList.Add(defaultObject[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Casts the reply entry and initialises each list in turn; an entry of another type makes
        /// the cast throw.
        /// </summary>
        void InitializeLevelObjects(object levelObjects)
        {
            LevelObject = (List<global::Renvevo.Level.LevelObject>[])levelObjects;
            for (int i = 0; i < LevelObject.Length; ++i)
            {
                global::Renvevo.Level.LevelObject.InitializeAll(LevelObject[i]);
            }
        }

        /// <summary>
        /// Success chains into login with the same stored email and password.
        /// </summary>
        private void CallbackRegister(object userDataFromServer, int errorCode = -1)
        {
            if (userDataFromServer == null)
            {
                sm.Switch(sm.none);
                return;
            }

            AnalyticsCustom.sendEvent("Onboarding", "Register", "mail");

            sm.Switch(sm.login);
        }

        /// <summary>
        /// Sets manuallyLoggedIn, which stops automatic mobile sign-in whenever no token is stored.
        /// It then saves the token and re-enters authentification, which finds it and loads the
        /// user id.
        /// </summary>
        private void CallbackLogin(object userDataFromServer, int errorCode = -1)
        {
            if (userDataFromServer == null)
            {
                ConnectionPanel.instance.ShowLoginError();
                sm.Switch(sm.none);
                return;
            }

            UserData = (UserData)userDataFromServer;
            AnalyticsCustom.initAnalyticsWithId();
            AnalyticsCustom.sendEvent("Onboarding", "Connection");

            PlayerPrefs.SetInt("manuallyLoggedIn", 1);

            PlayerPrefs.SetString("token", UserData.token);
            PlayerPrefs.Save();

            sm.Switch(sm.authentification);
        }

        /// <summary>
        /// Merges the profile, then loads element references; CallbackGetElementReferences and
        /// CallbackLoadAllSubstance continue the chain.
        /// </summary>
        private void CallbackGetProfileAfterAuthentification(object userDataFromServer)
        {
            UserData data = (UserData)userDataFromServer;
            Debug.Log("Get user profil");
            SetUserData(data);

            ElementReferenceLoadAll(CallbackGetElementReferences);
        }

        private void CallbackGetProfile(object userDataFromServer, int errorCode = -1)
        {
            if (userDataFromServer == null)
            {
                // Failure reports null to the stored callback and clears it before leaving the
                // state.
                if (callback != null)
                {
                    callback(null);
                    callback = null;
                }

                sm.Switch(sm.none);
                Debug.LogError("NO RESPONSE PROFIL");
                return;
            }

            UserData data = (UserData)userDataFromServer;

            //Before set updated profile, check if in tuto
            if ((UserData.profile.adventureTutorialStep == -1 && data.profile.adventureTutorialStep == -1) ||
                (UserData.profile.adventureTutorialStep == TutoAdventureManager.nbMissions && data.profile.adventureTutorialStep == TutoAdventureManager.nbMissions) ||
                (UserData.profile.adventureTutorialStep <= data.profile.adventureTutorialStep) ||
                (UserData.profile.editTutorialStep == -1 && data.profile.editTutorialStep == -1) ||
                (UserData.profile.editTutorialStep == 10 && data.profile.editTutorialStep == 10) ||
                (UserData.profile.editTutorialStep < data.profile.editTutorialStep) ||
                (UserData.profile.ABTestingNumber == 2 && UserData.profile.adventureTutorialStep != -1 && UserData.profile.adventureTutorialStep < 2)
                )
            {
                //TUTO ADVANCE
                SetUserData(data);
            }

            // Block prefabs and the HUD follow the reply even when the merge above was skipped.
            BlockPrefabsManager.Instance.BlockPrefabsList = data.codePrefab;
            ProfilManagement.instance.SetHudFromFamily(true, false);

            if (Old.MenuProfil.instance != null)
            {
                Old.MenuProfil.instance.Init();
            }

            if (callback != null)
            {
                callback(true);
                callback = null;
            }

            sm.Switch(sm.none);
        }

        /// <summary>
        /// Replaces the level objects with the reply, then loads substances, which ends in the
        /// routing of CallbackLoadAllSubstance.
        /// </summary>
        private void CallbackGetElementReferences(object levelObjectFromServer, int errorCode = -1)
        {
            LevelObject = (List<global::Renvevo.Level.LevelObject>[])levelObjectFromServer;
            for (int i = 0; i < LevelObject.Length; ++i)
            {
                global::Renvevo.Level.LevelObject.InitializeAll(LevelObject[i]);
            }

            SubstanceLoadAll(CallbackLoadAllSubstance);
        }

        /// <summary>
        /// Routes like the end of CallbackRenvevoLoadData but checks only the adventure step, not
        /// the A/B group.
        /// </summary>
        void CallbackLoadAllSubstance(object dataFromServer, int errorCode = -1)
        {
            if (!playAsGuest && (idGameToPlay == -1 || idGameToPlay <= 1000))
            {
                ///Check if tuto ab testing active
                if (UserData.profile.adventureTutorialStep != -1 && UserData.profile.adventureTutorialStep < 5)
                {
                    ///Launch tuto AB testing
                    if (GameObject.Find("TutoAdventureManager") == null)
                    {
                        GameObject tutoAdventureManager = Instantiate<GameObject>(Resources.Load<GameObject>("Prefab/TutoAdventureManager"));
                        tutoAdventureManager.transform.SetParent(PopupManager.instance.gameObject.transform);
                    }

                    Debug.LogWarning("SUBSTANCE");

                    LoadMission(CallbackTutorialLoadMissionsPreviews);
                }
                else
                {
                    Singleton<TutoAdventureManager>.Instance.gameObject.SetActive(false);
                    sm.Switch(sm.none);
                }
            }
            else if (idGameToPlay < 1000)
            {
                PlayMissionAsGuest(idGameToPlay);
            }
            else
            {
                Play(idGameToPlay);
            }
        }

        /// <summary>
        /// Called through the Callback slot with true once the mission previews are in
        /// LearnMenuManager.
        /// </summary>
        void CallbackTutorialLoadMissionsPreviews(object dataFromServer)
        {
            Debug.Log("Launch mission tuto");
            ControllerSystem.Instance.SetTuto();

            ///Search the level
            for(int i = 0; i < LearnMenuManager.Instance.missions.Count; i++)
            {
                // Looks for the island-0 mission whose mapIndex is the adventure step plus one:
                // step 2 launches the mission with mapIndex 3. The first match is launched; with
                // no match nothing starts.
                if(LearnMenuManager.Instance.missions[i].mapIndex == UserData.profile.adventureTutorialStep + 1 && LearnMenuManager.Instance.missions[i].adventure.islandIndex == 0)
                {
                    MissionLaunchMode(LearnMenuManager.Instance.missions[i].adventure.Lesson_idLesson);
                    return;
                }
            }
        }

        private void CallbackLoadAllLevelPreview(object dataListFromServer, int errorCode = -1)
        {
            // A null reply keeps the old level list, yet the callback below still receives true.
            if (dataListFromServer != null) UserData.levelData = (List<LevelData>)dataListFromServer;

            if (callback != null)
            {
                callback(true);
                callback = null;
            }

            sm.Switch(sm.none);
        }

        private void CallbackLoadAllMissionPreview(object dataListFromServer, int errorCode = -1)
        {
            Debug.Log("OKIDOKI missions loaded");

            Loader.Disable();

            List<LevelData> preview = (List<LevelData>)dataListFromServer;

            LearnMenuManager.Instance.missions = preview;

            // Inside a level, the Adventure state updates the finish panel's next button;
            // otherwise the learn menu is refreshed.
            if (Settings.state == Settings.State.Adventure)
            {
                GUIManager.Instance.finishLessonMgr.UpdateNextButton();
            }
            else if (LearnMenuManager.Instance != null)
            {
                LearnMenuManager.Instance.Refresh();
            }

            if (callback != null)
            {
                callback(true);
                callback = null;
            }

            // The shop tutorial starts when the adventure tutorial is finished (step equals
            // nbMissions) and the shop step is 0, and only in the scene named "MainScene".
            if (UserData.profile.shopTutorialStep == 0 && UserData.profile.adventureTutorialStep == TutoAdventureManager.nbMissions)
            {
                if (SceneManager.GetActiveScene().name.CompareTo("MainScene") == 0)
                {
                    Instantiate<GameObject>(Resources.Load<GameObject>("Prefab/TutoShop"));
                    TutoShop.instance.Init();
                    TutoShop.instance.LaunchTuto();
                }
            }

            sm.Switch(sm.none);
        }

        /// <summary>
        /// Passes the reply to PlayMenu.ClassLevels, then leaves the preview state, whose exit
        /// hides the loader.
        /// </summary>
        private void CallbackCommunityPreview(object dataListFromServer, int errorCode = -1)
        {
            PlayMenu.Instance.ClassLevels((List<LevelData>)dataListFromServer);

            sm.Switch(sm.none);
        }

        private void CallbackPlay(object dataFromServer, int errorCode = -1)
        {
            Debug.Log("CallbackPlay");

            // Any errorCode other than -1 is a failure: a toast is shown and the loader hidden,
            // and the state is not switched here.
            if (errorCode != -1)
            {
                Debug.Log("CallbackPlay ERROR " + errorCode);

                Singleton<ToastManager>.Instance.ShowToast(LocalizationManager.GetTermTranslation("ServerError"), 2.0f);
                Loader.Disable();
            }
            else
            {
                // Settings are filled before LoadSceneAsync so the game scene can read levelData
                // and the Play state.
                LevelData levelData = (LevelData)dataFromServer;

                MenuManager.lastScreenBeforeGame = ScreenMainScene.GameScreen;
                Settings.isLoading = false;
                Settings.levelData = levelData;
                Settings.state = Settings.State.Play;

                // Thumbnails are deleted only when leaving the menu scene.
                if (SceneManager.GetActiveScene().name == "MainScene")
                {
                    PlayMenu.Instance.DeleteThumbnails();
                }

                Dictionary<string, object> eventProperties = new Dictionary<string, object>();

                eventProperties.Add("idGameToPlay", levelData.iD);

                AnalyticsCustom.sendEvent("Game", "PlayLevel", string.Empty, -1, eventProperties);
                SceneManager.LoadSceneAsync("main");
            }
        }

        private void CallbackPlaySucceed(object dataFromServer, int errorCode = -1)
        {
            UserData data = (UserData)dataFromServer;
            // Old rank and honor are kept before the profile is replaced so the grade panel
            // receives both the old values and, through UserData, the new ones.
            int oldRank = UserData.profile.rank;
            int oldHonor = UserData.profile.honor;
            UserData.profile = data.profile;

            if (GUIManager.Instance.gradePanel.isOpen())
            {
                GradeManagement grade = GUIManager.Instance.gradePanel.GetComponent<GradeManagement>();
                grade.CallbackHonor(oldRank, oldHonor);

                // A positive reward enables the grade panel's reward, e.g. 50 sets maxCurrencies
                // to 50 and sends a RewardReceived event; 0 or less disables it.
                if (UserData.profile.softCurrencyReward > 0)
                {
                    int reward = UserData.profile.softCurrencyReward;

                    grade.canReward = true;
                    grade.maxCurrencies = reward;

                    AnalyticsCustom.sendEvent("Reward", "RewardReceived", string.Empty, -1, new Dictionary<string, object>
                    {
                        { "softCurrency", reward },
                        { "source", "playLevel"}
                    });
                }
                else
                {
                    grade.canReward = false;
                }
            }

            UserData.statistics = data.statistics;

            sm.Switch(sm.none);
        }

        private void CallbackPlayRate(object dataFromServer, int errorCode = -1)
        {
            if (dataFromServer == null)
            {
                sm.Switch(sm.none);
                return;
            }

            // A successful rating returns to the main scene.
            sm.Switch(sm.mainScene);
        }

        private void CallBackPlayRateNReplay(object dataFromServer, int errorCode = -1)
        {
            if (dataFromServer == null)
            {
                sm.Switch(sm.none);
                return;
            }

            // Success only hides the loader, since PlayRateNReplayInitialize has already started
            // the replay.
            Loader.Disable();
        }

        private void CallbackEdit(object dataFromServer, int errorCode = -1)
        {
            if (dataFromServer == null)
            {
                Debug.LogError("dataFromServer null");
                sm.Switch(sm.none);
                return;
            }

            Settings.levelData = (LevelData)dataFromServer;

            MenuManager.lastScreenBeforeGame = ScreenMainScene.CreateScreen;
            // Unlike CreateInitialize, isLoading is set true together with the fetched levelData.
            Settings.isLoading = true;

            VariableManager.Instance.LoadLevelVariables();

            SceneManager.LoadSceneAsync("main");
        }

        private void CallbackPublish(object dataFromServer, int errorCode = -1)
        {
            if (dataFromServer == null)
            {
                sm.Switch(sm.none);
                Debug.LogWarning("Publish failed");
                return;
            }

            // The thumbnail is stored as "thumbnail_<id>.png", e.g. level 812 gives
            // "thumbnail_812.png", in the dev folder for debug builds and the prod folder
            // otherwise; the local file name comes from the thumbnailFilename preference.
            string remoteFilename = "thumbnail_" + ((LevelData)dataFromServer).iD.ToString() + ".png";
            LevelUploadImage(PlayerPrefs.GetString("thumbnailFilename"), remoteFilename, Debug.isDebugBuild ? "thumbnails_dev" : "thumbnails_prod");

            GuiEditManager.Instance.onGamePublished();
            sm.Switch(sm.none);
        }

        private void CallbackCollectLoot(object userProfileFromServer, int errorCode = -1)
        {
            if (userProfileFromServer == null)
            {
                sm.Switch(sm.none);
                return;
            }

            // The reply here is only a profile, which replaces UserData.profile before the HUD and
            // loot animation use it.
            UserData.profile = (UserData.Profile)userProfileFromServer;
            ProfilManagement.instance.SetHudFromFamily(true, false);
            CreateMenuManager.instance.CollectLootAnim();

            sm.Switch(sm.none);
        }

        private void CallbackLoadCreations(object userProfileFromServer, int errorCode = -1)
        {
            if (userProfileFromServer == null)
            {
                sm.Switch(sm.none);
                return;
            }

            sm.Switch(sm.none);
        }

        /// <summary>
        /// God-mode creation returns to the start screen and, unlike CallbackEditGodMode, does not
        /// load level variables.
        /// </summary>
        private void CallbackGodModeCreate(object dataFromServer, int errorCode = -1)
        {
            if (dataFromServer == null)
            {
                Debug.LogError("dataFromServer null");
                sm.Switch(sm.none);
                return;
            }

            Settings.levelData = (LevelData)dataFromServer;

            MenuManager.lastScreenBeforeGame = ScreenMainScene.StartScreen;
            Settings.isLoading = true;

            SceneManager.LoadSceneAsync("main");
        }

        private void CallbackEditGodMode(object dataFromServer, int errorCode = -1)
        {
            if (dataFromServer == null)
            {
                Debug.LogError("dataFromServer null");
                sm.Switch(sm.none);
                return;
            }

            Settings.levelData = (LevelData)dataFromServer;

            MenuManager.lastScreenBeforeGame = ScreenMainScene.StartScreen;
            Settings.isLoading = true;
            VariableManager.Instance.LoadLevelVariables();

            SceneManager.LoadSceneAsync("main");
        }

        private void CallbackLaunchLesson(object dataFromServer, int errorCode = -1)
        {
            if (dataFromServer == null)
            {
                Debug.LogError("dataFromServer null");
                sm.Switch(sm.none);
                return;
            }

            Settings.levelData = (LevelData)dataFromServer;
            
            // The tutorial manager is built once and renamed so later Find calls see it, then
            // parented under the popup manager and stretched over it with anchors 0 to 1 and zero
            // size delta.
            if(GameObject.Find("TutoAdventureManager") == null)
            {
                GameObject tutoAdventureManager = Instantiate<GameObject>(Resources.Load<GameObject>("Prefab/TutoAdventureManager"));
                tutoAdventureManager.name = "TutoAdventureManager";
                RectTransform rect = tutoAdventureManager.GetComponent<RectTransform>();
                tutoAdventureManager.transform.SetParent(PopupManager.instance.gameObject.transform);

                tutoAdventureManager.transform.localScale = Vector3.one;
                tutoAdventureManager.transform.localPosition = Vector3.zero;

                rect.anchorMin = Vector2.zero;
                rect.anchorMax = Vector2.one;

                rect.anchoredPosition = Vector3.zero;
                rect.sizeDelta = Vector2.zero;
            }

            MenuManager.lastScreenBeforeGame = ScreenMainScene.LessonScreen;
            Settings.isLoading = true;

            SceneManager.LoadSceneAsync("main");
        }

        private void CallbackLogout(object dataFromServer, int errorCode = -1)
        {
            // The token is deleted only when the server answers; on a null reply it stays, so the
            // next launch signs in with it.
            if (dataFromServer == null)
            {
                Debug.LogError("dataFromServer null");
                sm.Switch(sm.none);
                return;
            }

            PlayerPrefs.DeleteKey("token");
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Shared by every scene-loading state: it finishes a pending logout from the settings
        /// menu, reloads level variables and returns to none, which runs the loading state's exit
        /// and unsubscribes this handler.
        /// </summary>
        private void OnSceneLoaded(Scene val_scene, Scene val_scene2)
        {
            if (MenuSettings.instance != null && MenuSettings.instance.isLogout)
            {
                MenuSettings.instance.OnLogOutSuite();
                MenuSettings.instance.isLogout = false;
            }

            VariableManager.Instance.LoadLevelVariables();
            sm.Switch(sm.none);
        }

        /// <summary>
        /// Holds one instance of each state, all built up front around the same Main and reused by
        /// every switch.
        /// </summary>
        public class MainStateMachine : StateMachine
        {
            public None none;
            public Authentification authentification;
            public Register register;
            public Login login;
            public Logout logout;
            public Island island;
            public CommunityPreviewDate communityPreviewDate;
            public CommunityPreviewPopularity communityPreviewPopularity;
            public CommunityPreviewDifficulty communityPreviewDifficulty;
            public CommunityPreviewFeatured communityPreviewFeatured;
            public CommunityPreviewBookmark communityPreviewBookmark;
            public CommunityPreviewSearch communityPreviewSearch;
            public Edit edit;
            public Play play;
            public PlayAsGuest playAsGuest;
            public PlaySucceed playSucceed;
            public PlayRate playRate;
            public PlayRateNReplay playRateNReplay;
            public Create create;
            public Publish publish;
            public Tutorial tutorial;
            public MainScene mainScene;
            public MainSceneLogin mainSceneLogin;
            public LoadProfile loadProfile;
            public CollectLoot collectLoot;
            public LoadCreations loadCreations;
            public CreateGodMode createGodMode;
            public EditGodMode editGodMode;
            public MissionMode missionMode;
            public MissionLaunchMode missionLaunchMode;

            public MainStateMachine(Main val_owner)
            {
                none = new None(val_owner);
                authentification = new Authentification(val_owner);
                register = new Register(val_owner);
                login = new Login(val_owner);
                logout = new Logout(val_owner);
                island = new Island(val_owner);
                communityPreviewDate = new CommunityPreviewDate(val_owner);
                communityPreviewPopularity = new CommunityPreviewPopularity(val_owner);
                communityPreviewDifficulty = new CommunityPreviewDifficulty(val_owner);
                communityPreviewFeatured = new CommunityPreviewFeatured(val_owner);
                communityPreviewBookmark = new CommunityPreviewBookmark(val_owner);
                communityPreviewSearch = new CommunityPreviewSearch(val_owner);
                edit = new Edit(val_owner);
                play = new Play(val_owner);
                playAsGuest = new PlayAsGuest(val_owner);
                playSucceed = new PlaySucceed(val_owner);
                playRate = new PlayRate(val_owner);
                playRateNReplay = new PlayRateNReplay(val_owner);
                create = new Create(val_owner);
                publish = new Publish(val_owner);
                tutorial = new Tutorial(val_owner);
                mainScene = new MainScene(val_owner);
                mainSceneLogin = new MainSceneLogin(val_owner);
                loadProfile = new LoadProfile(val_owner);
                collectLoot = new CollectLoot(val_owner);
                loadCreations = new LoadCreations(val_owner);
                createGodMode = new CreateGodMode(val_owner);
                editGodMode = new EditGodMode(val_owner);
                missionMode = new MissionMode(val_owner);
                missionLaunchMode = new MissionLaunchMode(val_owner);

                StateCur = none;
            }

            /// <summary>
            /// Overrides neither Initialize nor Exit, so it is the resting state the callbacks
            /// return to.
            /// </summary>
            public class None : State
            {
                public None(Main val_owner) { Owner = val_owner; }
                public Main Owner { get; private set; }
            }

            /// <summary>
            /// Each state below only forwards its Initialize and Exit to the Main methods with the
            /// matching stem.
            /// </summary>
            public class Authentification : State
            {
                public Authentification(Main val_owner) { Owner = val_owner; }
                public Main Owner { get; private set; }
                public override void Initialize() { Owner.AuthentificationInitialize(); }
                public override void Exit() { Owner.AuthentificationExit(); }
            }

            public class Register : State
            {
                public Register(Main val_owner) { Owner = val_owner; }
                public Main Owner { get; private set; }
                public override void Initialize() { Owner.RegisterInitialize(); }
                public override void Exit() { Owner.RegisterExit(); }
            }

            public class Login : State
            {
                public Login(Main val_owner) { Owner = val_owner; }
                public Main Owner { get; private set; }
                public override void Initialize() { Owner.LoginInitialize(); }
                public override void Exit() { Owner.LoginExit(); }
            }

            public class Logout : State
            {
                public Logout(Main val_owner) { Owner = val_owner; }
                public Main Owner { get; private set; }
                public override void Initialize() { Owner.LogoutInitialize(); }
                public override void Exit() { Owner.LogoutExit(); }
            }

            public class Island : State
            {
                public Island(Main val_owner) { Owner = val_owner; }
                public Main Owner { get; private set; }
                public override void Initialize() { Owner.IslandInitialize(); }
                public override void Exit() { Owner.IslandExit(); }
            }

            public class CommunityPreviewDate : State
            {
                public CommunityPreviewDate(Main val_owner) { Owner = val_owner; }
                public Main Owner { get; private set; }
                public override void Initialize() { Owner.CommunityPreviewDateInitialize(); }
                public override void Exit() { Owner.CommunityPreviewDateExit(); }
            }

            public class CommunityPreviewPopularity : State
            {
                public CommunityPreviewPopularity(Main val_owner) { Owner = val_owner; }
                public Main Owner { get; private set; }
                public override void Initialize() { Owner.CommunityPreviewPopularityInitialize(); }
                public override void Exit() { Owner.CommunityPreviewPopularityExit(); }
            }

            public class CommunityPreviewDifficulty : State
            {
                public CommunityPreviewDifficulty(Main val_owner) { Owner = val_owner; }
                public Main Owner { get; private set; }
                public override void Initialize() { Owner.CommunityPreviewDifficultyInitialize(); }
                public override void Exit() { Owner.CommunityPreviewDifficultyExit(); }
            }

            public class CommunityPreviewFeatured : State
            {
                public CommunityPreviewFeatured(Main val_owner) { Owner = val_owner; }
                public Main Owner { get; private set; }
                public override void Initialize() { Owner.CommunityPreviewFeaturedInitialize(); }
                public override void Exit() { Owner.CommunityPreviewFeaturedExit(); }
            }

            public class CommunityPreviewBookmark : State
            {
                public CommunityPreviewBookmark(Main val_owner) { Owner = val_owner; }
                public Main Owner { get; private set; }
                public override void Initialize() { Owner.CommunityPreviewBookmarkInitialize(); }
                public override void Exit() { Owner.CommunityPreviewBookmarkExit(); }
            }

            public class CommunityPreviewSearch : State
            {
                public CommunityPreviewSearch(Main val_owner) { Owner = val_owner; }
                public Main Owner { get; private set; }
                public override void Initialize() { Owner.CommunityPreviewSearchInitialize(); }
                public override void Exit() { Owner.CommunityPreviewSearchExit(); }
            }

            public class Edit : State
            {
                public Edit(Main val_owner) { Owner = val_owner; }
                public Main Owner { get; private set; }
                public override void Initialize() { Owner.EditInitialize(); }
                public override void Exit() { Owner.EditExit(); }
            }

            public class Play : State
            {
                public Play(Main val_owner) { Owner = val_owner; }
                public Main Owner { get; private set; }
                public override void Initialize() { Owner.PlayInitialize(); }
                public override void Exit() { Owner.PlayExit(); }
            }

            public class PlayAsGuest : State
            {
                public PlayAsGuest(Main val_owner) { Owner = val_owner; }
                public Main Owner { get; private set; }
                public override void Initialize() { Owner.PlayAsGuestInitialize(); }
                public override void Exit() { Owner.PlayAsGuestExit(); }
            }

            public class PlaySucceed : State
            {
                public PlaySucceed(Main val_owner) { Owner = val_owner; }
                public Main Owner { get; private set; }
                public override void Initialize() { Owner.PlaySucceedInitialize(); }
                public override void Exit() { Owner.PlaySucceedExit(); }
            }

            public class PlayRate : State
            {
                public PlayRate(Main val_owner) { Owner = val_owner; }
                public Main Owner { get; private set; }
                public override void Initialize() { Owner.PlayRateInitialize(); }
                public override void Exit() { Owner.PlayRateExit(); }
            }

            public class PlayRateNReplay : State
            {
                public PlayRateNReplay(Main val_owner) { Owner = val_owner; }
                public Main Owner { get; private set; }
                public override void Initialize() { Owner.PlayRateNReplayInitialize(); }
                public override void Exit() { Owner.PlayRateNReplayExit(); }
            }

            public class Create : State
            {
                public Create(Main val_owner) { Owner = val_owner; }
                public Main Owner { get; private set; }
                public override void Initialize() { Owner.CreateInitialize(); }
                public override void Exit() { Owner.CreateExit(); }
            }

            public class Publish : State
            {
                public Publish(Main val_owner) { Owner = val_owner; }
                public Main Owner { get; private set; }
                public override void Initialize() { Owner.PublishInitialize(); }
                public override void Exit() { Owner.PublishExit(); }
            }

            public class Tutorial : State
            {
                public Tutorial(Main val_owner) { Owner = val_owner; }
                public Main Owner { get; private set; }
                public override void Initialize() { Owner.TutorialInitialize(); }
                public override void Exit() { Owner.TutorialExit(); }
            }
            /// <summary>
            /// Its hooks load "mainScene" and, on exit, hide the loader and update
            /// ControllerSystem.
            /// </summary>
            public class MainScene : State
            {
                public MainScene(Main val_owner) { Owner = val_owner; }
                public Main Owner { get; private set; }
                public override void Initialize() { Owner.MainSceneInitialize(); }
                public override void Exit() { Owner.MainSceneExit(); }
            }

            public class MainSceneLogin : State
            {
                public MainSceneLogin(Main val_owner) { Owner = val_owner; }
                public Main Owner { get; private set; }
                public override void Initialize() { Owner.MainSceneLoginInitialize(); }
                public override void Exit() { Owner.MainSceneLoginExit(); }
            }

            public class LoadProfile : State
            {
                public LoadProfile(Main val_owner) { Owner = val_owner; }
                public Main Owner { get; private set; }
                public override void Initialize() { Owner.LoadProfileInitialize(); }
                public override void Exit() { Owner.LoadProfileExit(); }
            }

            public class CollectLoot : State
            {
                public CollectLoot(Main val_owner) { Owner = val_owner; }
                public Main Owner { get; private set; }
                public override void Initialize() { Owner.CollectLootInitialize(); }
                public override void Exit() { Owner.CollectLootExit(); }
            }

            public class LoadCreations : State
            {
                public LoadCreations(Main val_owner) { Owner = val_owner; }
                public Main Owner { get; private set; }
                public override void Initialize() { Owner.LoadCreationsInitialize(); }
                public override void Exit() { Owner.LoadCreationsExit(); }
            }

            public class CreateGodMode : State
            {
                public CreateGodMode(Main val_owner) { Owner = val_owner; }
                public Main Owner { get; private set; }
                public override void Initialize() { Owner.CreateGodModeInitialize(); }
                public override void Exit() { Owner.CreateGodModeExit(); }
            }

            public class EditGodMode : State
            {
                public EditGodMode(Main val_owner) { Owner = val_owner; }
                public Main Owner { get; private set; }
                public override void Initialize() { Owner.EditGodModeInitialize(); }
                public override void Exit() { Owner.EditGodModeExit(); }
            }

            /// <summary>
            /// Its hooks are MissionInitialize and MissionExit, whose names drop the Mode suffix.
            /// </summary>
            public class MissionMode : State
            {
                public MissionMode(Main val_owner) { Owner = val_owner; }
                public Main Owner { get; private set; }
                public override void Initialize() { Owner.MissionInitialize(); }
                public override void Exit() { Owner.MissionExit(); }
            }

            /// <summary>
            /// Its hooks are MissionLaunchInitialize and MissionLaunchExit, whose names drop the
            /// Mode suffix.
            /// </summary>
            public class MissionLaunchMode : State
            {
                public MissionLaunchMode(Main val_owner) { Owner = val_owner; }
                public Main Owner { get; private set; }
                public override void Initialize() { Owner.MissionLaunchInitialize(); }
                public override void Exit() { Owner.MissionLaunchExit(); }
            }
        }
    }
}
