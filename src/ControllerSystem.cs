using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;
using Renvevo;
using Renvevo.Utilities;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Holds two stacks: `states`, the screen history, and `navList`, the NavigationModulePopup
/// history. Most public methods are called by other menu scripts when a screen opens or closes, so
/// that the selection and the Back handler follow the screen.
/// </summary>
public class ControllerSystem : Renvevo.Singleton<ControllerSystem>
{
    /// <summary>
    /// Multiplier applied each frame to the HorizontalX axis in SlideInChestGain. With the default
    /// of 10, a stick held at 0.5 moves the chest-gain content 5 units left per frame, and a stick
    /// pushed left moves it right by the same amount.
    /// </summary>
    [SerializeField] private float speedSlideChestGain = 10;
    /// <summary>
    /// Each value names a screen or popup. ChangeState stores these in `states`, SetEvtSelect maps
    /// them to a default button, and Update and VerificationState branch on them. The names are
    /// also parsed from NavigationModulePopup.state strings in AddNewSituation, so renaming a value
    /// breaks any popup that refers to it by name.
    /// </summary>
    public enum State
    {
        Start,
        Connection,
        MainMenu,
        Settings,
        SettingsControls, 
        SettingsAudio, 
        SettingsLangue,
        SettingsAPropos,
        SettingsLogout,
        Shop,
        ShopChest,
        ShopChestGain,
        ShopChestComplement,
        ShopChestGoHard,
        Profil,
        ProfilLevel,
        ProfilAchievement,
        ProfilRanking,
        ProfilCusto,
        ProfilCustoPopupShop,
        MenuPlay,
        MenuPlayPopinLevel,
        MenuPlayPopinReport,
        MenuPlayPopinDownload,
        MenuPlayPopinDaily,
        MenuEdit,
        MenuEditPopinLevel,
        EditPopinShare,
        EditPopinDelete,
        EditPopinNew,
        BuySlotWithHardCurrency,
        MenuLearn,
        MenuLearnPanel,
        Edit,
        Play,
        Mission,
        PlayTest,
        PlayTestPublish,
        PlayTestScreenShot,
        PlayTestTypeTheName,
        PlayTestValidate,
        PopupPause,
        PopupMission,
        PopupGrade,
        PopupGradeHonor,
        PopupGainHonor,
        DailyRewardHonor,
        UnreachableServerPopup,
        AskQuitTuto,
        TutoShop,
        TutoEdit,
        AskLoginWebGL
    }
    /// <summary>
    /// Current screen; after ChangeState it equals the top of `states`. prevState holds the value
    /// from before the last change, and VerificationState reads it to unhook handlers tied to the
    /// screen being left.
    /// </summary>
    private State state;
    public State prevState;

    /// <summary>
    /// Stick neighbours of one edit-menu slot, held as indices into editObjects. DoEditMenuLevel
    /// builds one entry per slot and InsertNavEdit follows them.
    /// </summary>
    public class EditMenuLevel
    {
        public GameObject level;
        public int goUp; 
        public int goDown;
        public int goLeft;
        public int goRight;
    }
    public bool log;
    /// <summary>
    /// When true, Awake does not start the joystick polling coroutine, so hasController keeps its
    /// initial false value.
    /// </summary>
    private bool GTFOController;
    [Header("OBJ")]
    public GameObject objSettings;
    public GameObject objControls;
    public GameObject objShop;
    public GameObject objShopChest;
    public GameObject objShopChestGain;
    private GameObject objChestGainContent;
    public GameObject objShopChestComplement;
    public GameObject objShopChestGoHard;
    public GameObject objMenuProfil;
    private GameObject objMenuProfilLevel;
    private GameObject objMenuProfilAchievement;
    private GameObject objMenuProfilRanking;
    public GameObject objConfirmationLogout;
    public GameObject objPopinLevelInfo;
    public GameObject objPanelInfo;
    [HideInInspector] public GameObject objShopTuto;
    [Header("BTN")]
    public GameObject btnStart;
    public GameObject btnMenu;
    public GameObject btnSettings;
    public GameObject btnSettingsAudio;
    public GameObject btnSettingsLangue;
    public GameObject btnSettingsLogout;
    /// <summary>
    /// Used as a neutral selection: the menu-switch methods select it before ReloadEvtSys, and
    /// SettingsAPropos selects it because that page has no button of its own to land on.
    /// </summary>
    [HideInInspector] public GameObject btnVoid;
    public GameObject btnControls;
    public GameObject btnShopA;
    public GameObject btnShopB;
    public GameObject btnShopC;
    public GameObject btnShopChest;
    public GameObject btnShopChestGain;
    public GameObject btnShopChestComplement;
    public GameObject btnShopChestGoToHard;
    public GameObject btnShopClose;
    [HideInInspector] public GameObject btnBuySlotWithHard;
    [HideInInspector] public GameObject btnPlayMenu;
    [HideInInspector] public GameObject btnPlaymenuPopinlevel;
    public GameObject btnLearnMenuPanel;
    [HideInInspector] public GameObject btnEditmenuEmpty;
    [HideInInspector] public GameObject btnEditmenuBlocked;
    [HideInInspector] public GameObject btnEditmenuBuyable;
    [HideInInspector] public GameObject btnEditmenuCreated;
    [HideInInspector] public GameObject btnShopTuto;
    [HideInInspector] public GameObject btnChestTuto;
    GameObject btnEditPopinShare;
    GameObject btnPlayTestPublish;
    GameObject btnPlayTestScreenshot;
    GameObject btnPopinReport;
    GameObject btnPopinDaily;
    GameObject btnPopupPause;
    GameObject btnPopupAskConnectwebGL;
    GameObject btnBulleLevel;
    GameObject btnPopupGrade;
    GameObject btnPopupMission;
    GameObject btnMenuConnection;
    GameObject btnMenuInscription;
    /// <summary>
    /// Selection saved when the level or daily popin opens; QuitPopinLevel and QuitPopinDaily put
    /// it back.
    /// </summary>
    GameObject btnCurrent;
    [Header("ELSE")]
    EventSystem evtSys;
    /// <summary>
    /// Thumbnails collected by PlayLoad; InsertNavPlay links them and then clears the list, so it
    /// only holds the batch currently being loaded.
    /// </summary>
    List<GameObject> playObjects                            = new List<GameObject>();
    /// <summary>
    /// Play-menu tab buttons, in the order they were added; numSelectPlay indexes this list and the
    /// joystick buttons 4 and 5 cycle through it.
    /// </summary>
    List<GameObject> playLoadOnglets                        = new List<GameObject>();
    List<GameObject> editObjects                            = new List<GameObject>();
    /// <summary>
    /// Mission objects per island, filled by LearnLoad and emptied by LearnClear. InsertNavLearn
    /// and LearnLevel index the list that matches learnState.
    /// </summary>
    List<GameObject> adventureTuto                          = new List<GameObject>();
    List<GameObject> adventureBuild                         = new List<GameObject>();
    List<GameObject> adventureCode                          = new List<GameObject>();
    List<GameObject> adventureQwant                         = new List<GameObject>();
    /// <summary>
    /// The four island buttons, rebuilt by each LearnLoad call in the order tuto, build, code,
    /// zalvatix; numSelectLearnState steps through them.
    /// </summary>
    List<GameObject> learnLoadObject                        = new List<GameObject>();
    List<GameObject> categoryBtns                           = new List<GameObject>();
    public List<GameObject> contentIA                       = new List<GameObject>();
    public List<GameObject> contentTile                     = new List<GameObject>();
    public List<GameObject> contentObjects                  = new List<GameObject>();
    public List<GameObject> contentBonus                    = new List<GameObject>();
    public List<GameObject> tools                           = new List<GameObject>();
    /// <summary>
    /// Screen history. Awake seeds it with MainMenu, and ChangeState(bool) refuses to pop its last
    /// entry, so it is not emptied through the back path.
    /// </summary>
    List<State> states                                      = new List<State>();
    List<EditMenuLevel> editClasses                         = new List<EditMenuLevel>();
    /// <summary>
    /// Stack of popup navigation modules, kept in step with `states` by AddNewSituation and
    /// SubLastSituation.
    /// </summary>
    List<NavigationModulePopup> navList                     = new List<NavigationModulePopup>();

    MenuSettings menuSettings;
    MovePanel movePanel;
    GenericPopup genericPopup;
    MenuProfil menuProfil;
    PopinLevelInfo popinLevelInfo;
    PopupReport popupReport;
    GuiEditManager guiEditManager;
    GradeManagement gradeManagement;
    
    FinishLessonManager finishLessonManager;
    BuySlotWithHardCurrency buySlotWithHardCurrency;
    
    /// <summary>
    /// Latches for stick input: each is set when the stick crosses a threshold and cleared when the
    /// axis reads exactly 0, so a held stick moves the selection once per push instead of once per
    /// frame.
    /// </summary>
    bool enSelectionEdit = false;
    bool enSelectionAdventure = false;
    bool enSelectionLevelGrade = false;
    bool enSelectionGlobale = false;
    bool jeBougePas = true;
    public bool canScroll = false;
    [HideInInspector]public bool enLoadPlay = false;
    [HideInInspector]public bool enLoadLearn = false;
    [HideInInspector]public bool hasController = false;
    [HideInInspector]public bool isInTuto = false;
    [HideInInspector]public bool isInTutoShop = false;
    [HideInInspector]public bool isInTutoEdit = false;
    [HideInInspector]public bool isInReward = false;
    float timer = 2f;
    /// <summary>
    /// Height of the first play-menu thumbnail, measured in InsertNavPlay and passed to IfChanged
    /// as the step used by the scroll checks.
    /// </summary>
    [HideInInspector]float tailleThumbnail = 0f;
    GameObject prevSelectedPlay;
    GameObject selectedEdit;
    GameObject rectContent;
    ScrollRect scrollRect;
    RectTransform scrollTransform;
    Vector2 currentVelocity   = new Vector2(0,0);
    Vector2 targetSmooth      = new Vector2(25,25);
    float smoothTime         = 0.08f;
    /// <summary>
    /// Offset given to the selector rect in MoveSelector: offsetMax becomes (5,5) and offsetMin
    /// becomes (-5,-5), so the highlight extends 5 units past each edge of its parent.
    /// </summary>
    float value              = 5f;
    
    public bool canSelectEdit;
    /// <summary>
    /// numSelectEdit is the hovered slot index in editObjects. numSelectPlay is the active tab in
    /// playLoadOnglets. numSelectAdventure is the hovered mission in the current island list.
    /// numSelectLearnState is the island index in learnLoadObject.
    /// </summary>
    int numSelectEdit;
    int numSelectPlay = 0;
    int numSelectAdventure = 0;
    int numSelectLearnState = 0;
    int currentStage = -1;
    /// <summary>
    /// Last shop category sent to ShopManager (0 means none yet). IfShop compares against it so
    /// that ChangeCategory fires once per tab change, not every frame the tab stays selected.
    /// </summary>
    int stateShop = 0;
    /// <summary>
    /// Index of the last category clicked by CustomizationAutoClick; -1 means none.
    /// </summary>
    int stateCustomizationCategories = -1;
    LevelElement selectedLevelElement;
    MissionElement selectedMission;
    LearnMenuManager.IslandState learnState;

    public List<GameObject> signs = new List<GameObject>();
    private float SmoothTime = 0.1f;
    /// <summary>
    /// Target y for the scrolled content, written by ScrollDefault or ScrollPlayMenu. AnimateScroll
    /// eases toward it while shouldScroll is true.
    /// </summary>
    private float scrollPlayTargetPos;
    private bool shouldScroll;
    /// <summary>
    /// SmoothDamp velocity carried between AnimateScroll frames.
    /// </summary>
    float CurVelocity;

    /// <summary>
    /// Prefab for the selection highlight. Selector is the single instance MoveSelector creates
    /// from it on first use and then reparents onto each selected object.
    /// </summary>
    public GameObject SourceSelector;
    private GameObject Selector;
    private float curVelocity;
    private bool canMoveSelector;
    private RectTransform rectSelector;
    private GameObject PrevSelectedGameObject;
    private bool isChangingSelection;
    private Vector3 currentPosSelector;
    /// <summary>
    /// These flags record whether a handler is currently added to InputManager.Back or Escape, so
    /// VerificationState adds each handler at most once and removes only what it added.
    /// </summary>
    private bool activeBackToMainMenu;
    private bool activeEscapeToSettings;
    private bool activeBackToEditBubble;
    private bool activateBackToEditPopupBuyslot;
    /// <summary>
    /// Top and second entries of navList; currentNav's back button is the one hooked to
    /// InputManager.Back.
    /// </summary>
    private NavigationModulePopup currentNav;
    private NavigationModulePopup prevNav;

    [SerializeField]
    public float cameraZoomSpeed = 4f;
    [SerializeField]
    public float cameraMoveSpeed = 1.5f;

    /// <summary>
    /// The getter returns the cached EventSystem or, while the cache is null, EventSystem.current
    /// without storing it. The setter replaces the cache, which ReloadEvtSys uses to pick up the
    /// current EventSystem.
    /// </summary>
    public EventSystem EvtSys
    {
        get
        {
            return GetEventSys();
        }
        set { evtSys = value; }
    }

    /// <summary>
    /// Seeds the stack with MainMenu so the first ChangeState has a top entry to log or replace.
    /// UpdateSigns runs before any polling, so the pad signs start hidden because hasController
    /// starts false.
    /// </summary>
    protected override void Awake()
    {
        states.Add(State.MainMenu);
        UpdateSigns();
        if (!GTFOController) StartCoroutine(WaitTimeBeforeCheckControllerState());
    }

    /// <summary>
    /// Without a pad, clearing the selection leaves no button highlighted for mouse use. With a
    /// pad, VerificationState hooks the main-menu Escape handler and SetMain selects btnMenu.
    /// </summary>
    void Start()
    {
        state = State.MainMenu;
        if (!hasController)
            EvtSys.SetSelectedGameObject(null);
        else
        {
            VerificationState();
        }
    }

    /// <summary>
    /// Polls every `timer` seconds (2 by default) for as long as the coroutine's owner stays
    /// active; the loop has no exit.
    /// </summary>
    IEnumerator WaitTimeBeforeCheckControllerState()
    {
        while (true)
        {
            CheckControllerState();
            yield return new WaitForSeconds(timer);
        }
    }

    /// <summary>
    /// Swaps the cached EventSystem for EventSystem.current while carrying the current selection
    /// over, so a scene change in EventSystem does not drop what was selected.
    /// </summary>
    public void ReloadEvtSys()
    {
        GameObject previousSelected = null;
        if(EvtSys != null)
        {
            previousSelected = EvtSys.currentSelectedGameObject;
        }
        EvtSys = EventSystem.current.GetComponent<EventSystem>();
        EvtSys.SetSelectedGameObject(previousSelected);
    }

    /// <summary>
    /// With no argument and a pad connected, this clears the selection. Without a pad, the
    /// selection is left alone but the log line still reports it.
    /// </summary>
    public void SetEvtSys(GameObject g = null)
    {
        if (hasController) EvtSys.SetSelectedGameObject(g);
        Talk("Manually selected: " + EvtSys.currentSelectedGameObject);
    }

    /// <summary>
    /// Disconnected pads show up as empty names. The loop updates hasController from each name in
    /// turn and stops at the first non-empty one. For names ["", "Pad"], index 0 sets hasController
    /// false and index 1 sets it true and breaks. For an empty array nothing changes, so the last
    /// known state is kept. Each flip refreshes the signs.
    /// </summary>
    void CheckControllerState()
    {
        string[] names = Input.GetJoystickNames();
        if (names.Length > 0)
        {
            for (int i = 0; i < names.Length; i++)
            {
                var aux = !string.IsNullOrEmpty(names[i]);
                if (hasController != aux)
                {
                    hasController = aux;
                    UpdateSigns();
                }
                if (hasController) break;
            }
        }
    }

    /// <summary>
    /// Shows every non-null sign object while a pad is connected and hides them otherwise; a null
    /// list counts as empty.
    /// </summary>
    public void UpdateSigns()
    {
        var count = signs != null ? signs.Count : 0;
        for (int i = 0; i < count; i++)
        {
            if (signs[i] != null) signs[i].SetActive(hasController);
        }
    }

    /// <summary>
    /// Runs only while a pad is connected. CheckEvtSys moves the highlight after selection changes
    /// outside Edit, then one branch handles the pad input of the current state.
    /// </summary>
    void Update()
    {
        if (hasController)
        {
            if (state != State.Edit) CheckEvtSys();

            // In menu screens with nothing selected, the first stick push reselects the state's
            // default button through VerificationState. enSelectionGlobale stops this from
            // repeating until both axes return to exactly 0.
            if (state != State.Play && state != State.Edit && state != State.PlayTest && state != State.Mission && EvtSys.currentSelectedGameObject == null && !enSelectionGlobale)
            {
                if (Input.GetAxis("HorizontalX") != 0 || Input.GetAxis("VerticalY") != 0)
                {
                    enSelectionGlobale = true;
                    VerificationState();
                }
            }
            if (enSelectionGlobale && Input.GetAxis("HorizontalX") == 0 && Input.GetAxis("VerticalY") == 0)
            {
                enSelectionGlobale = false;
            }
            if (state == State.Shop)
            {
                IfShop();
            }
            else if (state == State.Edit)
            {
                IfEdit();
            }
            else if (state == State.ProfilCusto)
            {   
                // In the customization grid, the cell height of the GridLayoutGroup is the scroll
                // step, and the false flag selects ScrollDefault.
                if (Renvevo.Singleton<MenuCharacter>.Instance.scrollRect.transform.GetChild(0) != null)
                {
                    IfChanged(Renvevo.Singleton<MenuCharacter>.Instance.content.gameObject, Renvevo.Singleton<MenuCharacter>.Instance.scrollRect, Renvevo.Singleton<MenuCharacter>.Instance.content.GetComponent<GridLayoutGroup>().cellSize.y, false);
                    if (shouldScroll) AnimateScroll();
                }
            }
            else if (state == State.PopupGrade)
            {
                DeterminateStars();
            }
            else if (state == State.ShopChestGain)
            {   
                SlideInChestGain();
            }
            else if (isInTutoShop && state == State.MenuLearn && btnShopTuto!= null)
            {
                if (Input.GetKeyDown(KeyCode.JoystickButton3))
                    btnShopTuto.GetComponent<Button>().onClick.Invoke();
            }
            else if (!isInTuto && !isInTutoShop && !isInTutoEdit && (state == ControllerSystem.State.MainMenu || state == ControllerSystem.State.MenuLearn 
                     || state == ControllerSystem.State.MenuEdit || state == ControllerSystem.State.MenuPlay))
            {
                if(Input.GetKeyDown(KeyCode.JoystickButton2))
                    BtnProfil.instance.OpenProfil();
                if(Input.GetKeyDown(KeyCode.JoystickButton3))
                    BtnShop.instance.OpenShop(1);
                if(Input.GetKeyDown(KeyCode.JoystickButton7))
                    MainSceneGuiManager.instance.OnClickSettings();
                if (state == ControllerSystem.State.MenuEdit) InsertNavEdit();
                if (state == ControllerSystem.State.MenuLearn)
                {
                    InsertNavLearn();
                    // Buttons 4 and 5 step one island back or forward, clamped to 0 and
                    // learnLoadObject.Count - 1 with no wrap. enLoadLearn blocks further presses
                    // until GoAdventure clears it once the island's missions are in place.
                    if (Input.GetKeyDown(KeyCode.JoystickButton4) && !enLoadLearn)
                    {
                        if (numSelectLearnState > 0)
                        {
                            numSelectLearnState--;
                            enLoadLearn = true;
                            learnLoadObject[numSelectLearnState].GetComponent<Button>().onClick.Invoke();
                        }
                    }
                    if (Input.GetKeyDown(KeyCode.JoystickButton5) && !enLoadLearn)
                    {
                        if (numSelectLearnState < learnLoadObject.Count - 1)
                        {
                            numSelectLearnState++;
                            enLoadLearn = true;
                            learnLoadObject[numSelectLearnState].GetComponent<Button>().onClick.Invoke();
                        }
                    }
                }
                if (state == ControllerSystem.State.MenuPlay)
                {
                    // canScroll is false while a play popin is open or the tabs are reloading, so
                    // the list is not scrolled behind a popup.
                    if(canScroll) IfChanged(Renvevo.Singleton<PlayMenu>.Instance.RectContent.gameObject, Renvevo.Singleton<PlayMenu>.Instance.scrollRect, tailleThumbnail, true);
                    if (shouldScroll) AnimateScroll();
                    // Tabs wrap around: with three tabs, button 4 on tab 0 goes to tab 2, and
                    // button 5 on tab 2 goes to tab 0. enLoadPlay ignores presses until
                    // InsertNavPlay or QuitPopinDaily clears it.
                    if (Input.GetKeyDown(KeyCode.JoystickButton4) && !enLoadPlay)
                    {
                        if (numSelectPlay > 0)
                        {
                            numSelectPlay--;
                            TriggerPlayMenuOnglets(numSelectPlay);
                        }
                        else
                        {
                            numSelectPlay = playLoadOnglets.Count - 1;
                            TriggerPlayMenuOnglets(numSelectPlay);
                        }
                    }
                    if (Input.GetKeyDown(KeyCode.JoystickButton5) && !enLoadPlay)
                    {
                        if (numSelectPlay < playLoadOnglets.Count - 1)
                        {
                            numSelectPlay++;
                            TriggerPlayMenuOnglets(numSelectPlay);
                        }
                        else
                        {
                            numSelectPlay = 0;
                            TriggerPlayMenuOnglets(numSelectPlay);
                        }
                    }
                }
            }
            else if (isInTutoEdit)
            {
                InsertNavEdit();
            }
        }
    }

    /// <summary>
    /// enLoadPlay is set before the click so that any input arriving while the tab's content loads
    /// is ignored.
    /// </summary>
    private void TriggerPlayMenuOnglets(int index)
    {
        enLoadPlay = true;
        playLoadOnglets[index].GetComponent<Button>().onClick.Invoke();
    }

    public void SetMain()
    {
        if (hasController)
        {
            // The error is logged but the call still goes ahead, so the selection is cleared when
            // btnMenu is null.
            if (btnMenu == null) Debug.LogError("Controller system component of Controller navigation lost btnMenu ref");
            EvtSys.SetSelectedGameObject(btnMenu);
        }
    }

    /// <summary>
    /// Parks the selection on btnVoid, refreshes the EventSystem, then pushes MenuPlay when coming
    /// from MainMenu and otherwise replaces the top entry. Moving from MenuEdit to play therefore
    /// leaves [MainMenu, MenuPlay], and one Back returns to the main menu.
    /// </summary>
    public void SetPlayMenu()
    {
        if (hasController)
        {
            EvtSys.SetSelectedGameObject(btnVoid);
        }
        ReloadEvtSys();
        var fromMainMenu = false;
        if(state == State.MainMenu) fromMainMenu = true;
        ChangeState(State.MenuPlay, fromMainMenu);
    }

    public void SetEditMenu()
    {
        if (hasController)
        {
            EvtSys.SetSelectedGameObject(btnVoid);
        }
        ReloadEvtSys();
        var fromMainMenu = false;
        if(state == State.MainMenu) fromMainMenu = true;
        ChangeState(State.MenuEdit, fromMainMenu);
    }

    public void SetAdventureMenu()
    {
        if (hasController)
        {
            EvtSys.SetSelectedGameObject(btnVoid);
        }
        ReloadEvtSys();
        var fromMainMenu = false;
        if(state == State.MainMenu) fromMainMenu = true;
        ChangeState(State.MenuLearn, fromMainMenu);
    }

    /// <summary>
    /// Builds the tutorial stack in one go. Starting from [MainMenu], the replace leaves
    /// [MainMenu], then the two pushes give [MainMenu, MenuLearn, Mission]. isInTuto is set first
    /// so that VerificationState does not hook the main-menu Back and Escape handlers for
    /// MenuLearn.
    /// </summary>
    public void SetTuto()
    {
        isInTuto = true;
        ChangeState(State.MainMenu, false);
        ChangeState(State.MenuLearn, true);
        ChangeState(State.Mission, true);
    }

    /// <summary>
    /// Switches from the general tutorial to the shop tutorial, taking the fifth child (index 4) of
    /// objShopTuto as the button that joystick button 3 presses in Update.
    /// </summary>
    public void ReceptTutos()
    {
        if (btnChestTuto == null && state == State.MenuLearn)
        {
            btnShopTuto = objShopTuto.transform.GetChild(4).gameObject;
            isInTutoShop = true;
            isInTuto = false;
        }
    }

    /// <summary>
    /// Clears left, right and down links so the pad cannot leave the tutorial chest sideways or
    /// downward. It then sets the booster's Top canvas to sort above its Bot canvas, and ends the
    /// shop tutorial, which lets QuitShop close the shop in TutoShop.
    /// </summary>
    public void SetTutoChest(GameObject btn)
    {
        if (hasController)
        {
            EvtSys.SetSelectedGameObject(btn);
        }
        var buttonComponent = btn.GetComponent<Button>();
        var navigation = buttonComponent.navigation;
        navigation.selectOnLeft = null;
        navigation.selectOnRight = null;
        navigation.selectOnDown = null;
        buttonComponent.navigation = navigation;

        btn.transform.Find("ClassicBooster").Find("Bot").GetComponent<Canvas>().sortingOrder = 21;
        btn.transform.Find("ClassicBooster").Find("Top").GetComponent<Canvas>().sortingOrder = 25;        
        isInTutoShop = false;
    }

    /// <summary>
    /// Removes the main-menu Back handler so that Back cannot leave during the edit tutorial;
    /// Update then routes pad input to InsertNavEdit.
    /// </summary>
    public void SetTutoEdit()
    {
        isInTutoEdit = true;
        InputManager.Back -= MainSceneGuiManager.instance.goToMainMenu;
    }

    public void QuitTuto()
    {
        isInTuto = false;
    }

    /// <summary>
    /// Replaces the top entry, so closing the quit prompt goes back past the screen it was opened
    /// from.
    /// </summary>
    public void SetAskQuitTuto(GameObject g)
    {
        if (hasController)
        {
            EvtSys.SetSelectedGameObject(g);
        }
        ChangeState(State.AskQuitTuto, false);
    }
    /// <summary>
    /// Empties the island mission lists before entering a mission, so the next LearnLoad pass
    /// starts from empty lists.
    /// </summary>
    public void SetMission()
    {
        if (hasController)
        {
            EvtSys.SetSelectedGameObject(null);
        }
        LearnClear();
        ChangeState(State.Mission, true);
    }

    /// <summary>
    /// Public entry points for other scripts: the first pushes or replaces a state, the second pops
    /// one.
    /// </summary>
    public void SetState(State g, bool a = false)
    {
        ChangeState(g, a);
    }

    public void SetState(bool a)
    {
        ChangeState(a);
    }

    public void SetGame()
    {
        if (hasController)
        {
            EvtSys.SetSelectedGameObject(null);
        }
        ChangeState(State.Play, true);
    }

    /// <summary>
    /// Saves the selection for QuitPopinLevel and freezes play-menu scrolling. It hooks Back to the
    /// popin's close button; SetPopinReport and SetDownload later swap that handler out while their
    /// popups sit on top.
    /// </summary>
    public void SetPlayPopinLevel()
    {
        btnCurrent = EvtSys.currentSelectedGameObject;
        canScroll = false;
        ChangeState(State.MenuPlayPopinLevel, true);
        popinLevelInfo = objPopinLevelInfo.GetComponent<PopinLevelInfo>();
        InputManager.Back += popinLevelInfo.closeBtn.onClick.Invoke;
    }

    /// <summary>
    /// The report opens over the level popin. Back moves from the popin's close button to hiding
    /// the report, and QuitPopinReport restores it. The child path (1, 6) picks the report's
    /// default button, which SetEvtSelect selects.
    /// </summary>
    public void SetPopinReport(PopupReport target)
    {
        popupReport = target;
        btnPopinReport = target.transform.GetChild(1).GetChild(6).gameObject;
        ChangeState(State.MenuPlayPopinReport, true);
        InputManager.Back += popupReport.SetModeHide;
        InputManager.Back -= popinLevelInfo.closeBtn.onClick.Invoke;
    }

    /// <summary>
    /// Like SetPlayPopinLevel, but the default button is the popup's validate button and Back hides
    /// the daily popup.
    /// </summary>
    public void SetPopinDaily(PopupDailyMissions target)
    {
        btnCurrent = EvtSys.currentSelectedGameObject;
        canScroll = false;
        btnPopinDaily = target.btnValidate;
        ChangeState(State.MenuPlayPopinDaily, true);
        InputManager.Back += target.SetModeHide;
    }

    /// <summary>
    /// Also clears enLoadPlay, so that tab switching works again after the daily popup closes.
    /// </summary>
    public void QuitPopinDaily(PopupDailyMissions target)
    {
        if (hasController)
        {
            EvtSys.SetSelectedGameObject(btnCurrent);
        }
        canScroll = true;
        enLoadPlay = false;
        ChangeState(true);
        InputManager.Back -= target.SetModeHide;
    }

    /// <summary>
    /// Returns the selection to the level popin's default button and gives Back back to the popin's
    /// close button.
    /// </summary>
    public void QuitPopinReport()
    {
        if (hasController)
        {
            EvtSys.SetSelectedGameObject(btnPlaymenuPopinlevel);
        }
        ChangeState(true);
        InputManager.Back -= popupReport.SetModeHide;
        InputManager.Back += popinLevelInfo.closeBtn.onClick.Invoke;
        popupReport = null;
    }

    public void QuitPopinLevel()
    {
        if (hasController)
        {
            EvtSys.SetSelectedGameObject(btnCurrent);
        }
        canScroll = true;
        ChangeState(true);
        InputManager.Back -= popinLevelInfo.closeBtn.onClick.Invoke;
    }

    /// <summary>
    /// In the shop tutorial, no Back handler is added, so Back cannot leave the shop; otherwise
    /// Back runs QuitShop.
    /// </summary>
    public void SetShop()
    {
        if (isInTutoShop)
        {
            ChangeState(State.TutoShop, true);
        }
        else
        {
            InputManager.Back += QuitShop;
            ChangeState(State.Shop, true);
        }
    }

    /// <summary>
    /// genericPopup is set after ChangeState because BackToMainShop closes whatever genericPopup
    /// references at the time it runs.
    /// </summary>
    public void SetShopChest()
    {
        ChangeState(State.ShopChest,true);  
        genericPopup = objShopChest.GetComponent<GenericPopup>();
    }

    /// <summary>
    /// Replaces ShopChest with ShopChestGain, so one Back returns to the shop. Removing QuitShop
    /// before adding it keeps a single subscription when one already exists. The child path picks
    /// the content that SlideInChestGain moves.
    /// </summary>
    public void SetShopChestGain()
    {
        ChangeState(State.ShopChestGain, false);
        genericPopup = objShopChestGain.GetComponent<GenericPopup>();
        objChestGainContent = genericPopup.transform.GetChild(1).GetChild(2).GetChild(0).gameObject;
        InputManager.Back -= QuitShop;
        InputManager.Back += QuitShop;
    }

    /// <summary>
    /// Marks the chest gain as a daily reward so that BackToMainShop returns to the daily popup;
    /// the daily popup's Back handler is removed for the meantime.
    /// </summary>
    public void SetChestGainByDailyPrize(PopupDailyMissions target)
    {
        InputManager.Back -= target.SetModeHide;
        isInReward = true;
    }

    /// <summary>
    /// Moves only x, by axis times speedSlideChestGain per frame, without scaling by frame time.
    /// </summary>
    void SlideInChestGain()
    {
        objChestGainContent.transform.position = new Vector3(objChestGainContent.transform.position.x - Input.GetAxis("HorizontalX")*speedSlideChestGain, objChestGainContent.transform.position.y, objChestGainContent.transform.position.z);
    }

    public void SetShopComplement()
    {
        ChangeState(State.ShopChestComplement, false);
        genericPopup = objShopChestComplement.GetComponent<GenericPopup>();
    }

    public void SetShopGoToHard()
    {
        ChangeState(State.ShopChestGoHard, false);
        genericPopup = objShopChestGoHard.GetComponent<GenericPopup>();
    }

    /// <summary>
    /// Back handler for the shop and its chest popups. The main shop unhooks itself and presses the
    /// close button. TutoShop closes only after SetTutoChest has ended the shop tutorial. Chest
    /// popups return to the main shop, and any other state is just logged.
    /// </summary>
    public void QuitShop()
    {
        switch (state)
        {
            case State.Shop:
                InputManager.Back -= QuitShop;
                btnShopClose.GetComponent<Button>().onClick.Invoke();
                break;
            
            case State.TutoShop:
                if (!isInTutoShop)
                {
                    InputManager.Back -= QuitShop;
                    btnShopClose.GetComponent<Button>().onClick.Invoke();
                }
                break;
            
            case State.ShopChest:
                BackToMainShop();
                break;
            
            case State.ShopChestGain:
                BackToMainShop();
                break;
            
            case State.ShopChestComplement:
                BackToMainShop();
                break;
            
            case State.ShopChestGoHard:
                BackToMainShop();
                break;
            
            default:
                Talk("Can't handle "+state);
                break;
        }
    }

    /// <summary>
    /// Closes the popup held in genericPopup and allows chests to be opened again. After a daily
    /// reward, the top entry is replaced by MenuPlayPopinDaily; if that state is already lower in
    /// the stack, ChangeState cuts back to it. Otherwise one entry is popped.
    /// </summary>
    void BackToMainShop()
    {
        PopUpCameraManager.instance.closePopUp(genericPopup.gameObject);
        objShopChest.GetComponent<ChestPopup>().canOpenChest = true;
        if (isInReward)
        {
            ChangeState(State.MenuPlayPopinDaily, false);
            isInReward = false;
        }
        else ChangeState(true);
    }

    /// <summary>
    /// Acts only when the popup's data allows closing by clicking outside; profile states accept
    /// the click and do nothing.
    /// </summary>
    public void PopupClickOut()
    {
        if (genericPopup.data.closeWhenClickOut)
        {
            switch (state)
            {
                case State.Shop:
                    QuitShop();
                    break;

                case State.ShopChestGain:
                    QuitShop();
                    break;
                
                case State.EditPopinNew:
                    QuitPopup();
                    break;
                
                case State.EditPopinDelete:
                    QuitPopup();
                    break;
                
                case State.ProfilLevel:
                    break;
                
                case State.ProfilAchievement:
                    break;

                default:
                    Talk("Can't handle " + state);
                    break;
            }
        }
    }

    /// <summary>
    /// Stores the selection for QuitSettings. launchByPpPause is read after ChangeState, because
    /// prevState only then holds the screen settings was opened from; it is true when that screen
    /// was the pause popup.
    /// </summary>
    public void SetSettings(PopupPause a = null)
    {
        prevSelectedPlay = EvtSys.currentSelectedGameObject;
        ChangeState(State.Settings, true);
        menuSettings = objSettings.GetComponent<MenuSettings>();
        InputManager.Back += menuSettings.back;
        menuSettings.popupPause = a;
        if (prevState == State.PopupPause) MenuSettings.launchByPpPause = true;
        else MenuSettings.launchByPpPause = false;
    }

    public void SetSettingsAPropos()
    {
        ChangeState(State.SettingsAPropos, true);
    }

    public void SetSettingsAudio()
    {
        ChangeState(State.SettingsAudio, true);
    }

    public void SetSettingsLangue()
    {
        ChangeState(State.SettingsLangue, true);
    }

    public void SetSettingsLogout(GameObject a)
    {
        ChangeState(State.SettingsLogout, true);
        genericPopup = a.GetComponent<GenericPopup>();
    }

    public void SetControls()
    {
        ChangeState(State.SettingsControls, true);
        movePanel = objControls.GetComponent<MovePanel>();
    }

    /// <summary>
    /// Leaving the settings root restores the selection saved in SetSettings. Leaving a sub-page
    /// puts the selection back on btnSettings. The logout popup is closed before the pop, while
    /// state still says SettingsLogout.
    /// </summary>
    public void QuitSettings()
    {
        if (state == State.Settings)
        {
            InputManager.Back -= MenuSettings.instance.back;
            if (hasController)
            {
                EvtSys.SetSelectedGameObject(prevSelectedPlay);
            }
        }
        else if (hasController)
        {
            EvtSys.SetSelectedGameObject(btnSettings);
        }

        if (state == State.SettingsLogout)
        {
            genericPopup.CloseFromOutside();
        }
        ChangeState(true);
    }

    /// <summary>
    /// Saves the pressed button as the Connection state's default selection.
    /// </summary>
    public void StartConnection(Button a)
    {
        btnMenuConnection = a.gameObject;
        ChangeState(State.Connection, true);
    }

    /// <summary>
    /// Navigation is a struct, so each button's copy is edited and assigned back. Both branches
    /// make a vertical loop: steam, validate, then the third button, and back to steam. Login mode
    /// uses the subscribe button and selects it; the other mode uses the connection button and
    /// selects it. The selection is set even without a pad.
    /// </summary>
    public void SetConnection(bool isLogin, Button steam, Button validate, Button suscribe, Button connection)
    {
        var navigation = steam.navigation;
        if (isLogin)
        {
            navigation.selectOnDown = validate;
            steam.navigation = navigation;

            navigation = validate.navigation;
            navigation.selectOnUp = steam;
            navigation.selectOnDown = suscribe;
            validate.navigation = navigation;

            navigation = suscribe.navigation;
            navigation.selectOnUp = validate;
            navigation.selectOnDown = steam;
            suscribe.navigation = navigation;
            
            EvtSys.SetSelectedGameObject(suscribe.gameObject);
        }
        else
        {
            navigation.selectOnDown = validate;
            steam.navigation = navigation;

            navigation = validate.navigation;
            navigation.selectOnUp = steam;
            navigation.selectOnDown = connection;
            validate.navigation = navigation;

            navigation = connection.navigation;
            navigation.selectOnUp = validate;
            navigation.selectOnDown = steam;
            connection.navigation = navigation;
            
            EvtSys.SetSelectedGameObject(connection.gameObject);
        }
    }

    /// <summary>
    /// Restores a closed three-button loop: steam, validate, cancel, and back to steam in both
    /// directions.
    /// </summary>
    public void QuitConnection(Button steam, Button validate, Button cancel)
    {
        var navigation = steam.navigation;
        navigation.selectOnUp = cancel;
        navigation.selectOnDown = validate;
        steam.navigation = navigation;

        navigation = validate.navigation;
        navigation.selectOnUp = steam;
        navigation.selectOnDown = cancel;
        validate.navigation = navigation;

        navigation = cancel.navigation;
        navigation.selectOnUp = validate;
        navigation.selectOnDown = steam;
        cancel.navigation = navigation;
    }

    public void SetPopupPause(GameObject target)
    {
        btnPopupPause = target;
        ChangeState(State.PopupPause, true);
    }

    /// <summary>
    /// SetEvtSelect stores the current selection and selects the popup's close button; Back runs
    /// QuitPopup, which restores that selection.
    /// </summary>
    public void SetDelete(GameObject target)
    {
        genericPopup = target.GetComponent<GenericPopup>();
        ChangeState(State.EditPopinDelete, true);
        InputManager.Back += QuitPopup;
    }

    public void SetNew(GameObject target)
    {
        genericPopup = target.GetComponent<GenericPopup>();
        ChangeState(State.EditPopinNew, true);
        InputManager.Back += QuitPopup;
    }

    /// <summary>
    /// While the download popup is open, Back is moved from the level popin's close button to
    /// QuitPopup, which gives it back on exit. This relies on popinLevelInfo having been set by
    /// SetPlayPopinLevel.
    /// </summary>
    public void SetDownload(GenericPopup target)
    {
        genericPopup = target;
        ChangeState(State.MenuPlayPopinDownload, true);
        InputManager.Back -= popinLevelInfo.closeBtn.onClick.Invoke;
        InputManager.Back += QuitPopup;
    }

    public void SetUnreachableServeurPopup(GenericPopup target)
    {
        genericPopup = target;
        ChangeState(State.UnreachableServerPopup, true);
    }

    /// <summary>
    /// Restores the selection saved when the popup opened and unhooks itself. The download check
    /// runs before the pop, while state still names the popup. In the two customization states,
    /// only the Back handler is removed and the state and popup are left as they are.
    /// </summary>
    public void QuitPopup()
    {
        if (hasController)
        {
            EvtSys.SetSelectedGameObject(prevSelectedPlay);
        }
        InputManager.Back -= QuitPopup;
        if (state == State.MenuPlayPopinDownload)
        {
            InputManager.Back += popinLevelInfo.closeBtn.onClick.Invoke;
        }

        if (state != State.ProfilCusto && state != State.ProfilCustoPopupShop)
        {
            ChangeState(true);
            genericPopup.CloseFromOutside();
        }
    }

    /// <summary>
    /// Back closes the share panel through its MovePanel; QuitPanel removes that handler.
    /// </summary>
    public void SetShare(GameObject target)
    {
        btnEditPopinShare = target;
        ChangeState(State.EditPopinShare, true);
        movePanel = target.GetComponent<MovePanel>();
        InputManager.Back += movePanel.closePanel;
    }

    /// <summary>
    /// The child path (1, 4) picks the publish panel's default button.
    /// </summary>
    public void SetPublish(GameObject target)
    {
        btnPlayTestPublish = target.transform.GetChild(1).GetChild(4).gameObject;
        ChangeState(State.PlayTestPublish, true);
        movePanel = target.GetComponent<MovePanel>();
        InputManager.Back += movePanel.closePanel;
    }

    /// <summary>
    /// Replaces the publish state rather than pushing onto it, so one Back from validation goes
    /// past the publish step.
    /// </summary>
    public void SetValidatePublish(GameObject target)
    {
        ChangeState(State.PlayTestValidate, false);
        movePanel = target.GetComponent<MovePanel>();
        InputManager.Back += movePanel.closePanel;
    }

    public void SetScreenshot(GameObject target)
    {
        btnPlayTestScreenshot = target;
        ChangeState(State.PlayTestScreenShot, true);
    }

    /// <summary>
    /// Replaces the screenshot state with the name-entry state. VerificationState skips
    /// Common.MouseState for PlayTestScreenShot when coming from Edit.
    /// </summary>
    public void QuitScreenshot()
    {
        ChangeState(State.PlayTestTypeTheName, false);
    }

    /// <summary>
    /// Pops before unhooking. movePanel is the panel set by the last SetShare, SetPublish,
    /// SetValidatePublish or SetControls call.
    /// </summary>
    public void QuitPanel()
    { 
        ChangeState(true);
        if (movePanel != null) InputManager.Back -= movePanel.closePanel;
    }

    /// <summary>
    /// The panel button is stored on the first call and kept for later calls; Back closes the
    /// mission bubble.
    /// </summary>
    public void SetMissionPanel(GameObject a)
    {
        if (btnLearnMenuPanel == null)
        {
            btnLearnMenuPanel = a;
        }

        ChangeState(State.MenuLearnPanel, true);
        InputManager.Back += LearnMenuManager.Instance.closeBulleMission;
    }

    /// <summary>
    /// Clears the selection because the learn map is then navigated through mission hover, not
    /// through the EventSystem.
    /// </summary>
    public void QuitMissionPanel()
    {
        InputManager.Back -= LearnMenuManager.Instance.closeBulleMission;
        if (hasController)
        {
            EvtSys.SetSelectedGameObject(null);
        }

        ChangeState(true);
    }

    public void SetAskConnectMission(AskLoginPanel target)
    {
        btnPopupAskConnectwebGL = target.Button;
        ChangeState(State.AskLoginWebGL, true);
    }

    public void QuitAskConnectMission(AskLoginPanel target)
    {
        ChangeState(true);
    }

    /// <summary>
    /// Collects the edit-menu slots in order; DoEditMenuLevel indexes entries 0 to 8, so
    /// EnableEditMenu needs at least nine.
    /// </summary>
    public void EditLoad(GameObject target)
    {
        editObjects.Add(target);
    }

    public void EditClear()
    {
        editObjects.Clear();
    }

    /// <summary>
    /// Starts on slot 0: it builds the neighbour table and shows slot 0 as hovered through
    /// LevelElement's mouse callbacks, not through the EventSystem.
    /// </summary>
    public void EnableEditMenu()
    {
        if (hasController)
        {
            canSelectEdit = true;
            selectedEdit = editObjects[0];
            selectedLevelElement = selectedEdit.GetComponent<LevelElement>();
            DoEditMenuLevel(editObjects);
            selectedLevelElement.OnMouseEnter();
        }
    }

    /// <summary>
    /// Moves the hover between edit slots when the stick passes 0.7 and nothing is selected in the
    /// EventSystem. Vertical checks come first, then right, then left. Each branch reads the
    /// neighbour index before overwriting numSelectEdit; from slot 4, up leads to
    /// editClasses[4].goUp, which is 1.
    /// </summary>
    public void InsertNavEdit()
    {
        if (hasController)
        {
            if (Input.GetAxis("HorizontalX") < -0.7 || Input.GetAxis("HorizontalX") > 0.7 || Input.GetAxis("VerticalY") < -0.7 || Input.GetAxis("VerticalY") > 0.7)

            {
                if (!enSelectionEdit && EvtSys.currentSelectedGameObject == null)
                {
                    enSelectionEdit = true;
                    if (Input.GetAxis("VerticalY") > 0.7)
                    {
                        selectedLevelElement.OnMouseExit();
                        selectedEdit = editObjects[editClasses[numSelectEdit].goUp];
                        numSelectEdit = editClasses[numSelectEdit].goUp;
                        selectedLevelElement = selectedEdit.GetComponent<LevelElement>();
                        selectedLevelElement.OnMouseEnter();
                    }


                    else if (Input.GetAxis("VerticalY") < -0.7)
                    {
                        selectedLevelElement.OnMouseExit();
                        selectedEdit = editObjects[editClasses[numSelectEdit].goDown];
                        numSelectEdit = editClasses[numSelectEdit].goDown;
                        selectedLevelElement = selectedEdit.GetComponent<LevelElement>();
                        selectedLevelElement.OnMouseEnter();
                    }


                    else if (Input.GetAxis("HorizontalX") > 0.7)
                    {
                        selectedLevelElement.OnMouseExit();
                        selectedEdit = editObjects[editClasses[numSelectEdit].goRight];
                        numSelectEdit = editClasses[numSelectEdit].goRight;
                        selectedLevelElement = selectedEdit.GetComponent<LevelElement>();
                        selectedLevelElement.OnMouseEnter();
                    }


                    else if (Input.GetAxis("HorizontalX") < -0.7)
                    {
                        selectedLevelElement.OnMouseExit();
                        selectedEdit = editObjects[editClasses[numSelectEdit].goLeft];
                        numSelectEdit = editClasses[numSelectEdit].goLeft;
                        selectedLevelElement = selectedEdit.GetComponent<LevelElement>();
                        selectedLevelElement.OnMouseEnter();
                    }
                }
            }

            // The latch clears only when both axes read exactly 0, so the stick has to return to
            // centre before the next move.
            if (Input.GetAxis("HorizontalX") == 0 && Input.GetAxis("VerticalY") == 0)
            {
                if (enSelectionEdit)
                {
                    enSelectionEdit = false;
                }
            }

            // In the edit tutorial, Submit clicks the LevelElement on the EventSystem selection.
            // Otherwise, with nothing selected, it clicks the hovered slot.
            if (Input.GetButtonDown("Submit"))
            {
                if (state == State.TutoEdit)
                {
                    EvtSys.currentSelectedGameObject.GetComponent<LevelElement>().OnMouseDown();
                }
                else if (EvtSys.currentSelectedGameObject == null)
                {
                    selectedLevelElement.OnMouseDown();
                }
            }
        }
    }

    public void SetBulleLevelMode(GameObject target)
    {
        btnBulleLevel = target;
        ChangeState(State.MenuEditPopinLevel, true);
    }

    public void SetBuySlotWithHardCurrency(BuySlotWithHardCurrency targetPopup, GameObject target)
    {
        buySlotWithHardCurrency = targetPopup;
        btnBuySlotWithHard = target;
        ChangeState(State.BuySlotWithHardCurrency, true);
    }

    /// <summary>
    /// SetEvtSys with no argument clears the selection when a pad is connected, before the pop.
    /// </summary>
    public void QuitBuySlotWithHardCurrency()
    {
        Singleton<ControllerSystem>.Instance.SetEvtSys();
        ChangeState(true);
    }

    /// <summary>
    /// When the level is published, the share button sits between the others: new-level and edit go
    /// up to share, and delete goes down to share. Otherwise new-level and edit go up to delete,
    /// and delete goes down to edit.
    /// </summary>
    public void SetEditPublished(bool a, GameObject newLevel, GameObject edit, GameObject delete, GameObject share)
    {
        var buttonNewLevel = newLevel.GetComponent<Button>();
        var buttonEdit = edit.GetComponent<Button>();
        var buttonDelete = delete.GetComponent<Button>();

        var navigationNewLevel = buttonNewLevel.navigation;
        if (a)
        {
            var buttonShare = share.GetComponent<Button>();
            navigationNewLevel.selectOnUp = buttonShare;
            buttonNewLevel.navigation = navigationNewLevel;

            var navigationEdit = buttonEdit.navigation;
            navigationEdit.selectOnUp = buttonShare;
            buttonEdit.navigation = navigationEdit;

            var navigationDelete = buttonDelete.navigation;
            navigationDelete.selectOnDown = buttonShare;
            buttonDelete.navigation = navigationDelete;
        }
        else
        {
            navigationNewLevel.selectOnUp = buttonDelete;
            buttonNewLevel.navigation = navigationNewLevel;

            var navigationEdit = buttonEdit.navigation;
            navigationEdit.selectOnUp = buttonDelete;
            buttonEdit.navigation = navigationEdit;

            var navigationDelete = buttonDelete.navigation;
            navigationDelete.selectOnDown = buttonEdit;
            buttonDelete.navigation = navigationDelete;
        }
    }

    /// <summary>
    /// Each call rebuilds the four-island list in the order tuto, build, code, zalvatix, which
    /// numSelectLearnState follows, and appends the target to its island's mission list. An unknown
    /// island is logged and nothing is appended.
    /// </summary>
    public void LearnLoad(GameObject target, LearnMenuManager.IslandState state)
    {
        learnLoadObject.Clear();
        learnLoadObject.Add(LearnMenuManager.Instance.islandTuto.gameObject);
        learnLoadObject.Add(LearnMenuManager.Instance.islandBuild.gameObject);
        learnLoadObject.Add(LearnMenuManager.Instance.islandCode.gameObject);
        learnLoadObject.Add(LearnMenuManager.Instance.islandZalvatix.gameObject);
        if (state == LearnMenuManager.IslandState.tuto)
        {
            adventureTuto.Add(target);
        }
        else if (state == LearnMenuManager.IslandState.build)
        {
            adventureBuild.Add(target);
        }
        else if (state == LearnMenuManager.IslandState.code)
        {
            adventureCode.Add(target);
        }
        else if (state == LearnMenuManager.IslandState.zalvatix)
        {
            adventureQwant.Add(target);
        }
        else
        {
            Talk("Bad use of load");
            return;
        }
    }

    public void LearnClear()
    {
        adventureTuto.Clear();
        adventureBuild.Clear();
        adventureCode.Clear();
        adventureQwant.Clear();
    }

    /// <summary>
    /// Runs only when the tuto list has entries. It resets to mission 0 of the given island, hovers
    /// it and centres the camera on it through LearnLevel, then clears enLoadLearn so the bumpers
    /// work again. If no branch matches, the previous selectedMission stays.
    /// </summary>
    public void GoAdventure(LearnMenuManager.IslandState state)
    {
        if (adventureTuto.Count > 0)
        {
            learnState = state;
            numSelectAdventure = 0;
            if (state == LearnMenuManager.IslandState.tuto && adventureTuto[0] != null)
            {
                selectedMission = adventureTuto[numSelectAdventure].GetComponent<MissionElement>();
            }
            else if (state == LearnMenuManager.IslandState.build && adventureBuild[0] != null)
            {
                selectedMission = adventureBuild[numSelectAdventure].GetComponent<MissionElement>();
            }
            else if (state == LearnMenuManager.IslandState.code && adventureCode[0] != null)
            {
                selectedMission = adventureCode[numSelectAdventure].GetComponent<MissionElement>();
            }
            else if (state == LearnMenuManager.IslandState.zalvatix && adventureQwant[0] != null)
            {
                selectedMission = adventureQwant[numSelectAdventure].GetComponent<MissionElement>();
            }

            if (hasController)
            {
                EvtSys.SetSelectedGameObject(null);
                selectedMission.OnMouseEnter();
                LearnLevel(learnState);
            }
            enLoadLearn = false;
        }
    }

    /// <summary>
    /// Steps the hovered mission with the horizontal stick only. Left stops at 0, and right stops
    /// at the last index of the current island's list; with three missions, right does nothing at
    /// index 2. Submit clicks the hovered mission while nothing is selected in the EventSystem.
    /// </summary>
    public void InsertNavLearn()
    {
        if (hasController)
        {
            if (Input.GetAxis("HorizontalX") < -0.7 || Input.GetAxis("HorizontalX") > 0.7)

            {
                if (!enSelectionAdventure && EvtSys.currentSelectedGameObject == null)
                {
                    enSelectionAdventure = true;
                    if (Input.GetAxis("HorizontalX") < -0.7 && numSelectAdventure > 0)
                    {
                        selectedMission.OnMouseExit();
                        numSelectAdventure--;
                        LearnLevel(learnState);
                    }
                    else if (Input.GetAxis("HorizontalX") > 0.7)
                    {
                        if ((learnState == LearnMenuManager.IslandState.tuto && numSelectAdventure < adventureTuto.Count - 1) ||
                            (learnState == LearnMenuManager.IslandState.build && numSelectAdventure < adventureBuild.Count - 1) ||
                            (learnState == LearnMenuManager.IslandState.code && numSelectAdventure < adventureCode.Count - 1) ||
                            (learnState == LearnMenuManager.IslandState.zalvatix && numSelectAdventure < adventureQwant.Count - 1))
                        {
                            selectedMission.OnMouseExit();
                            numSelectAdventure++;
                            LearnLevel(learnState);
                        }
                    }
                }
            }

            if (Input.GetAxis("HorizontalX") == 0)
            {
                if (enSelectionAdventure)
                {
                    enSelectionAdventure = false;
                }
            }

            if (Input.GetButtonDown("Submit"))
            {
                if (EvtSys.currentSelectedGameObject == null)
                {
                    selectedMission.OnMouseDown();
                }
            }
        }
    }

    /// <summary>
    /// Reads the island from the learnState field, hovers the mission at numSelectAdventure and
    /// pans the camera sideways to it.
    /// </summary>
    void LearnLevel(LearnMenuManager.IslandState state)
    {
        if (learnState == LearnMenuManager.IslandState.tuto)
        {
            selectedMission = adventureTuto[numSelectAdventure].GetComponent<MissionElement>();
        }
        else if (learnState == LearnMenuManager.IslandState.build)
        {
            selectedMission = adventureBuild[numSelectAdventure].GetComponent<MissionElement>();
        }
        else if (learnState == LearnMenuManager.IslandState.code)
        {
            selectedMission = adventureCode[numSelectAdventure].GetComponent<MissionElement>();
        }
        else if (learnState == LearnMenuManager.IslandState.zalvatix)
        {
            selectedMission = adventureQwant[numSelectAdventure].GetComponent<MissionElement>();
        }
        selectedMission.OnMouseEnter();
        Camera.main.GetComponent<ProCamera2DPanAndZoom>().CenterCameraOnPosLateral(selectedMission.transform.position);
    }


    public void PlayLoad(GameObject target)
    {
        playObjects.Add(target);
    }

    /// <summary>
    /// activ marks the tab that is already open; if the third tab added has activ set,
    /// numSelectPlay becomes 2.
    /// </summary>
    public void PlayLoadOnglets(GameObject target, bool activ)
    {
        playLoadOnglets.Add(target);
        if (activ) numSelectPlay = playLoadOnglets.Count - 1;
    }

    /// <summary>
    /// Also stops play-menu scrolling until InsertNavPlay has linked the new thumbnails.
    /// </summary>
    public void PlayClearOnglets()
    {
        playLoadOnglets.Clear();
        canScroll = false;
    }

    /// <summary>
    /// Links thumbnails laid out left to right, then top to bottom. Left and right go to the
    /// previous and next item, across row ends. A drop in y starts a new row; `columns` takes the
    /// size of the row just finished, and up links to the item `columns` earlier, which gets a down
    /// link back.
    /// </summary>
    public void InsertNavPlay()
    {
        var columns         = 0;
        var savedColumns    = 0;
        var rows            = 0;
        var nbChild         = playObjects.Count;
        if(nbChild > 0)
        {
            for (int i = 0; i < nbChild; i++)
            {
                if(playObjects[i] != null)
                {
                    var tempBtn = playObjects[i].GetComponent<Button>();
                    var tempNav = tempBtn.navigation;
                    tempNav.mode = Navigation.Mode.Explicit;

                    if (hasController)
                    {
                        if (i > 0)
                        {
                            var prevIndex = i - 1;
                            var tempPlayBtn = playObjects[prevIndex].GetComponent<Button>();
                            tempNav.selectOnLeft = tempPlayBtn;

                            // With three items per row, item 3 sits lower than item 2, so columns
                            // becomes 3 and rows 1. Item 3 then links up to item 0 and item 0 down
                            // to item 3, and item 4 links up to item 1.
                            if(playObjects[i].transform.localPosition.y < playObjects[prevIndex].transform.localPosition.y) 
                            {
                                columns     = savedColumns;
                                savedColumns = 1;
                                rows += 1;
                            } 
                            else
                            {
                                savedColumns += 1;
                            }

                            if(rows > 0)
                            {
                                var upIndex = Mathf.Max(0, i-columns);
                                var tempBtn2 = playObjects[upIndex].GetComponent<Button>();
                                tempNav.selectOnUp = tempBtn2;
                                Navigation tempNavTempBtn2 = tempBtn2.navigation;
                                tempNavTempBtn2.selectOnDown = tempBtn;
                                tempBtn2.navigation = tempNavTempBtn2;
                            }
                        }
                        else
                        {
                            savedColumns += 1;
                            tailleThumbnail = playObjects[i].GetComponent<RectTransform>().rect.height;
                        }
                        if (i < playObjects.Count - 1)
                        {
                            var nextIndex = i + 1;
                            var tempBtn2 = playObjects[nextIndex].GetComponent<Button>();
                            tempNav.selectOnRight = tempBtn2;
                        }
                    }
                    tempBtn.navigation = tempNav;
                }
            }

            // Selecting the first thumbnail and storing it in prevSelectedPlay keeps IfChanged
            // from scrolling on this first selection.
            if (hasController && state == State.MenuPlay)
            {
                EvtSys.SetSelectedGameObject(playObjects[0]);
                MoveSelector(playObjects[0]);
                prevSelectedPlay = EvtSys.currentSelectedGameObject;
            }
            
        }
        // Re-enables scrolling, empties the batch and unblocks the tab buttons; the content is put
        // back at a fixed local position.
        canScroll = true;
        playObjects.Clear();
        enLoadPlay = false;
        Renvevo.Singleton<PlayMenu>.Instance.RectContent.transform.localPosition = new Vector2(0,282.5f);
    }

    /// <summary>
    /// Stores the content and viewport for the scroll helpers. A scroll target is computed only
    /// when the selection has changed between two non-null objects, and prevSelectedPlay is updated
    /// every frame.
    /// </summary>
    void IfChanged(GameObject content, ScrollRect scrollRectCurrent, float thumbnailHeight, bool forPlayMenu)
    {
        rectContent = content;
        scrollRect = scrollRectCurrent;
        scrollTransform = scrollRect.GetComponent<RectTransform>();
        if (prevSelectedPlay != EvtSys.currentSelectedGameObject && prevSelectedPlay != null && EvtSys.currentSelectedGameObject != null)
        {
            shouldScroll = true;
            if(forPlayMenu) ScrollPlayMenu(thumbnailHeight);
            else ScrollDefault(thumbnailHeight);
        }
        prevSelectedPlay = EvtSys.currentSelectedGameObject;
    }

    /// <summary>
    /// For a thumbnail height of 100, a button at y -250 (shifted to -200), content at y 0, a
    /// viewport from -300 to 300 and a bottom padding of 20: outsideTop is -190, which fits, and
    /// outsideBottom is -300, below -280. The difference is 20, so the target becomes 20. The
    /// 10-unit margin applies to the top check only.
    /// </summary>
    void ScrollDefault(float thumbnailHeight)
    {
        Vector2 targetBoutonPosition = EvtSys.currentSelectedGameObject.transform.localPosition;
        Vector2 contentPosition = rectContent.transform.localPosition;
        
        targetBoutonPosition = new Vector2(targetBoutonPosition.x, targetBoutonPosition.y + thumbnailHeight / 2);
        var outsideTop = targetBoutonPosition.y + contentPosition.y + 10f;
        var outsideBottom = targetBoutonPosition.y + contentPosition.y - thumbnailHeight;
        var paddingBottom = 0f;
        if (scrollTransform.GetComponentInChildren<GridLayoutGroup>() != null)
        {
            paddingBottom = scrollTransform.GetComponentInChildren<GridLayoutGroup>().padding.bottom;
        }
        if (outsideTop > scrollTransform.rect.max.y)
        {
            float difference = outsideTop - scrollTransform.rect.max.y;
            scrollPlayTargetPos = contentPosition.y - difference;
        }
        else if (outsideBottom < scrollTransform.rect.min.y + paddingBottom)
        {
            float difference =  (scrollTransform.rect.min.y + paddingBottom) - outsideBottom;
            scrollPlayTargetPos = contentPosition.y + difference;
        }
        else
        {
            shouldScroll = false;
        }
    }

    /// <summary>
    /// popupHolder is the content's first child; it has children while a popup is open inside the
    /// list. A button outside an open popup is shifted down half a thumbnail, with no popup it is
    /// shifted up half a thumbnail, and a button inside the popup is not shifted. No grid padding
    /// is applied here.
    /// </summary>
    void ScrollPlayMenu(float thumbnailHeight)
    {
        Transform popupHolder = rectContent.transform.GetChild(0);
        var isPopupOpen = popupHolder.transform.childCount > 0;
        Vector2 targetBoutonPosition = EvtSys.currentSelectedGameObject.transform.localPosition;
        Vector2 contentPosition = rectContent.transform.localPosition;
        
        if (EvtSys.currentSelectedGameObject.transform.parent != popupHolder && isPopupOpen)
        {
            targetBoutonPosition = new Vector2(targetBoutonPosition.x, targetBoutonPosition.y - thumbnailHeight / 2);
        }
        else if (!isPopupOpen)
        {
            targetBoutonPosition = new Vector2(targetBoutonPosition.x, targetBoutonPosition.y + thumbnailHeight / 2);
        }
        var outsideTop = targetBoutonPosition.y + contentPosition.y + 10f;
        var outsideBottom = targetBoutonPosition.y + contentPosition.y - thumbnailHeight;

        if (outsideTop > scrollTransform.rect.max.y)
        {
            float difference = outsideTop - scrollTransform.rect.max.y;
            scrollPlayTargetPos = contentPosition.y - difference;
        }
        else if (outsideBottom < scrollTransform.rect.min.y)
        {
            float difference = scrollTransform.rect.min.y - outsideBottom;
            scrollPlayTargetPos = contentPosition.y + difference;
        }
        else
        {
            shouldScroll = false;
        }
    }

    /// <summary>
    /// Stops once the content is within 1 unit of the target; otherwise it eases y with SmoothDamp
    /// over about 0.1 s using frame time, and x is left unchanged.
    /// </summary>
    void AnimateScroll()
    {
        var current = rectContent.transform.localPosition.y;
        if (current +1f > scrollPlayTargetPos && current - 1f < scrollPlayTargetPos)
        {
            shouldScroll = false;
        }
        else
        {
            var rectContentYPos = Mathf.SmoothDamp(current, scrollPlayTargetPos, ref CurVelocity, SmoothTime);
            rectContent.transform.localPosition = new Vector2(rectContent.transform.localPosition.x, rectContentYPos);
        }
    }

    /// <summary>
    /// Selecting one of the three shop tabs with the pad switches the category as soon as the tab
    /// is selected, without a click.
    /// </summary>
    void IfShop()
    {
        if (stateShop != 1 && EvtSys.currentSelectedGameObject == btnShopA)
        {
            Singleton<ShopManager>.Instance.ChangeCategory(1);
            stateShop = 1;
        }

        if (stateShop != 2 && EvtSys.currentSelectedGameObject == btnShopB)
        {
            Singleton<ShopManager>.Instance.ChangeCategory(2);
            stateShop = 2;
        }

        if (stateShop != 3 && EvtSys.currentSelectedGameObject == btnShopC)
        {
            Singleton<ShopManager>.Instance.ChangeCategory(3);
            stateShop = 3;
        }
    }

    /// <summary>
    /// If the selected object is a customization category, the first entry in `categories` with the
    /// same customization type is clicked, skipping the index clicked last time, and that index is
    /// remembered. The if relies on Unity's Object-to-bool conversion, which is false when
    /// GetComponent finds nothing.
    /// </summary>
    public void CustomizationAutoClick(List<SkinPartCategory> categories)
    {
        var categoriesCount = categories.Count;
        if (hasController && EvtSys.currentSelectedGameObject != null)
        {
            SkinPartCategory category;
            if (category = EvtSys.currentSelectedGameObject.GetComponent<SkinPartCategory>())
            {
                var customizationType = category.customizationObject.type;

                for (int i = 0; i < categoriesCount; i++)
                {
                    if (stateCustomizationCategories != i &&
                        customizationType == categories[i].GetComponent<SkinPartCategory>().customizationObject.type)
                    {
                        categories[i].Click();
                        stateCustomizationCategories = i;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Keeps only the active buttons, in the order a, b, c, and chains them left and right with
    /// open ends. If b is inactive, a's right goes to c and c's left goes to a. The first active
    /// button is the popup's default selection; if none are active, the previous one is kept.
    /// </summary>
    public void SetPopupFinishMission(GameObject a, GameObject b, GameObject c)
    {
        if (hasController)
        {
            List<GameObject> p = new List<GameObject>();
            if (a.activeSelf) p.Add(a);
            if (b.activeSelf) p.Add(b);
            if (c.activeSelf) p.Add(c);
            
            for (var i = 0; i < p.Count; i++)
            {

                var tempBtn = p[i].GetComponent<Button>();
                var tempNav = tempBtn.navigation;
                tempNav.mode = Navigation.Mode.Explicit;

                if (i > 0)
                {
                    var tempBtn2 = p[i-1].GetComponent<Button>();
                    tempNav.selectOnLeft = tempBtn2;
                }
                else
                {
                    tempNav.selectOnLeft = null;
                }

                if (i < p.Count - 1)
                {
                    var tempBtn2 = p[i+1].GetComponent<Button>();
                    tempNav.selectOnRight = tempBtn2;
                }
                else
                {
                    tempNav.selectOnRight = null;
                }
                tempBtn.navigation = tempNav;
                
                btnPopupMission = p[0];
                Talk("" + p[0]);
            }
            p.Clear();
        }
        ChangeState(State.PopupMission, true);
    }

    /// <summary>
    /// The child path (2, 8, 0) picks the grade popup's default button.
    /// </summary>
    public void SetPopupFinishGame(GradeManagement target)
    {
        gradeManagement = target;
        btnPopupGrade = target.transform.GetChild(2).GetChild(8).GetChild(0).gameObject;
        ChangeState(State.PopupGrade, true);
    }

    /// <summary>
    /// Buttons 4 and 5 move the rating by one star, kept within 1 to 5. From 3, button 4 un-hovers
    /// star 3, hovers star 2 and clicks 2; from 5, button 5 does nothing.
    /// </summary>
    void DeterminateStars()
    {
        enSelectionLevelGrade = true;
        if (Input.GetKeyDown(KeyCode.JoystickButton4) && gradeManagement.currentRank > 1)
        {
            gradeManagement.stars.OnMouseExit(gradeManagement.currentRank);
            gradeManagement.stars.OnMouseEnter(gradeManagement.currentRank - 1);
            gradeManagement.OnClickStar(gradeManagement.currentRank - 1);
        }
        else if (Input.GetKeyDown(KeyCode.JoystickButton5) && gradeManagement.currentRank < 5)
        {
            gradeManagement.stars.OnMouseEnter(gradeManagement.currentRank + 1);
            gradeManagement.OnClickStar(gradeManagement.currentRank + 1);
        }
        if (Input.GetAxis("HorizontalX") == 0 && enSelectionLevelGrade == true) enSelectionLevelGrade = false;
    }

    /// <summary>
    /// Rebuilds the editor palette: it collects the four category buttons in the order IA, TILE,
    /// BONUS, DECO, links them vertically, then links and collects each content panel's children.
    /// </summary>
    public void EditLoad()
    {
        categoryBtns.Clear();
        contentIA.Clear();
        contentBonus.Clear();
        contentObjects.Clear();
        contentTile.Clear();
        guiEditManager = GuiEditManager.Instance;
        categoryBtns.Add(guiEditManager.btn_LD_IA);
        categoryBtns.Add(guiEditManager.btn_LD_TILE);
        categoryBtns.Add(guiEditManager.btn_LD_BONUS);
        categoryBtns.Add(guiEditManager.btn_LD_DECO);
        EditMenuLoad();
        Content(contentIA, guiEditManager.contentIA);
        Content(contentTile, guiEditManager.contentTile);
        Content(contentObjects, guiEditManager.contentObject);
        Content(contentBonus, guiEditManager.contentBonus);
    }

    /// <summary>
    /// Links the category buttons up and down with open ends. Setting Explicit mode turns off
    /// automatic navigation, so left and right keep whatever links the buttons already had.
    /// </summary>
    public void EditMenuLoad()
    {
        for (var i = 0; i < categoryBtns.Count; i++)
        {
            var tempNavBtn = categoryBtns[i].GetComponent<Button>();
            var tempNav = tempNavBtn.navigation;
            tempNav.mode = Navigation.Mode.Explicit;

            if (i > 0)
            {
                var tempPos = i - 1;
                var tempNavBtn2 = categoryBtns[tempPos].GetComponent<Button>();
                tempNav.selectOnUp = tempNavBtn2;
            }
            if (i < categoryBtns.Count - 1)
            {
                var tempPos = i + 1;
                var tempNavBtn2 = categoryBtns[tempPos].GetComponent<Button>();
                tempNav.selectOnDown = tempNavBtn2;
            }
            tempNavBtn.navigation = tempNav;
        }
    }

    /// <summary>
    /// Appends the panel's children to `targets` and links them left and right with open ends. Each
    /// click also gets a LetItGo listener; calling this again on the same panel adds another one.
    /// </summary>
    void Content(List<GameObject> targets, GameObject target)
    {
        for (int i = 0; i < target.transform.childCount; i++)
        {
            targets.Add(target.transform.GetChild(i).gameObject);
            var tempNavBtn = target.transform.GetChild(i).GetComponent<Button>();
            var tempNav = tempNavBtn.navigation;
            tempNav.mode = Navigation.Mode.Explicit;

            if (i > 0)
            {
                var tempPos = i - 1;
                var tempNavBtn2 = target.transform.GetChild(tempPos).GetComponent<Button>();
                tempNav.selectOnLeft = tempNavBtn2;
            }
            if (i < target.transform.childCount-1)
            {
                var tempPos = i + 1;
                var tempNavBtn2 = target.transform.GetChild(tempPos).GetComponent<Button>();
                tempNav.selectOnRight = tempNavBtn2;
            }
            tempNavBtn.navigation = tempNav;
            tempNavBtn.onClick.AddListener(LetItGo);
        }
    }

    /// <summary>
    /// Moves from a selected category button to the first item of its content. Index 2 leads to
    /// contentBonus and index 3 to contentObjects, matching the order in EditLoad, and the matching
    /// list needs at least one entry.
    /// </summary>
    void SelectContent()
    {
        if (EvtSys.currentSelectedGameObject == categoryBtns[0])
        {
            EvtSys.SetSelectedGameObject(contentIA[0]);
        }
        else if (EvtSys.currentSelectedGameObject == categoryBtns[1])
        {
            EvtSys.SetSelectedGameObject(contentTile[0]);
        }
        else if (EvtSys.currentSelectedGameObject == categoryBtns[2])
        {
            EvtSys.SetSelectedGameObject(contentBonus[0]);
        }
        else if (EvtSys.currentSelectedGameObject == categoryBtns[3])
        {
            EvtSys.SetSelectedGameObject(contentObjects[0]);
        }
    }

    public void ActivateToggleButtons()
    {

    }

    public void DeactivateToggleButtons()
    {

    }

    public void GiveUp()
    {
        if(hasController)
        {
            EvtSys.SetSelectedGameObject(null);
        }
    }

    /// <summary>
    /// Collects only the active tool buttons, in child order, and links them left and right with
    /// open ends. With a pad connected, the first one is selected, so at least one active tool is
    /// needed.
    /// </summary>
    void LoadTools()
    {
        tools.Clear();
        var tempTool = GuiEditManager.Instance.toolsPanel;
        for (int i = 0; i < tempTool.transform.childCount; i++)
        {
            if (tempTool.transform.GetChild(i).gameObject.activeSelf)
            {
                tools.Add(tempTool.transform.GetChild(i).gameObject);
            }
        }
        for (int i = 0; i < tools.Count; i++)
        {
            var tempNavBtn = tools[i].GetComponent<Button>();
            var tempNav = tempNavBtn.navigation;
            tempNav.mode = Navigation.Mode.Explicit;

            if (i > 0)
            {
                var tempPos = i - 1;
                var tempNavBtn2 = tools[tempPos].GetComponent<Button>();
                tempNav.selectOnLeft = tempNavBtn2;
            }
            if (i < tools.Count - 1)
            {
                var tempPos = i + 1;
                var tempNavBtn2 = tools[tempPos].GetComponent<Button>();
                tempNav.selectOnRight = tempNavBtn2;
            }
            tempNavBtn.navigation = tempNav;
        }
        if (hasController)
        {
            EvtSys.SetSelectedGameObject(tools[0]);
        }
    }

    void IfEdit()
    {

    }

    /// <summary>
    /// Listener added by Content to each palette button; a click sets Common.noCursor to false.
    /// </summary>
    void LetItGo()
    {
        Common.noCursor = false;
    }

    /// <summary>
    /// In every state except TutoEdit, a change of EventSystem selection moves the highlight onto
    /// the new object; a null selection hides it.
    /// </summary>
    void CheckEvtSys()
    {
        if(state != State.TutoEdit && PrevSelectedGameObject != EvtSys.currentSelectedGameObject)
        {
            isChangingSelection = true;
            Talk("changing selct from " + PrevSelectedGameObject + " to " + EvtSys.currentSelectedGameObject);
            PrevSelectedGameObject = EvtSys.currentSelectedGameObject;
            MoveSelector(EvtSys.currentSelectedGameObject);
        }
    }

    /// <summary>
    /// The first call with a non-null object creates the highlight under this object and then
    /// reparents it at the target's local origin. Later calls reparent it, reset scale and
    /// rotation, and set the ±value offsets. A null target hides the highlight. Without a prefab,
    /// the error is shown only when `log` is on.
    /// </summary>
    public void MoveSelector(GameObject g)
    {
        if (Selector == null && g != null)
        {
            if(SourceSelector != null){
                Selector = Instantiate(SourceSelector, Vector3.zero, Quaternion.identity, this.transform);
                Selector.transform.localScale = Vector3.one;
                Selector.transform.SetParent(g.transform);
                Selector.transform.localPosition = new Vector3();
                rectSelector = Selector.GetComponent<RectTransform>();
            }else{
                Shout("need to attach selector prefab to the controller system");
            }
        }
        else if (g != null)
        {
            Selector.SetActive(true);
            Selector.transform.SetParent(g.transform);
            Selector.transform.localScale = Vector3.one;
            Selector.transform.rotation = Quaternion.identity;
            rectSelector.offsetMax = new Vector2(value, value);
            rectSelector.offsetMin = new Vector2(value, value)  * -1f;
        }
        else if (Selector != null)
        {
            Selector.SetActive(false);
        }
    }

    /// <summary>
    /// Talk and Shout print only while `log` is true; their string arguments are still built at
    /// every call.
    /// </summary>
    void Talk(string s)
    {
        if (log)
        {
            Debug.Log(s);
        }
    }

    void Shout(string s)
    {
        if (log)
        {
            Debug.LogError(s);
        }
    }

    void AnimateSelector()
    {
        var tempMax = Vector2.SmoothDamp(rectSelector.offsetMax, targetSmooth, ref currentVelocity, smoothTime, Mathf.Infinity, Time.unscaledDeltaTime);
        var tempMin = Vector2.SmoothDamp(rectSelector.offsetMin, targetSmooth, ref currentVelocity, smoothTime, Mathf.Infinity, Time.unscaledDeltaTime);
        rectSelector.offsetMax = tempMax;
        rectSelector.offsetMin = tempMin * -1f;
    }

    /// <summary>
    /// Moves the Back handler from the current module's back button to the target's. The unhook
    /// runs before AddNewSituation replaces currentNav, and the Count check keeps currentNav from
    /// being read before the first module is added. On mobile platforms no default button is
    /// selected.
    /// </summary>
    public void SetNewSituation(NavigationModulePopup target, bool deeper)
    {
        if(navList.Count > 0 && currentNav.canBack)
        {
            InputManager.Back -= currentNav.backButton.GetComponent<Button>().onClick.Invoke;
            Talk("sub back to " + currentNav);
        }

        AddNewSituation(target, deeper);
        if (target.canBack)
        {
            InputManager.Back += target.backButton.GetComponent<Button>().onClick.Invoke;
            Talk("add back to " + target);
        }

        if (!Renvevo.Singleton<MobileHelper>.Instance.IsPlatformMobile())
        {
            EvtSys.SetSelectedGameObject(target.defaultSelectedButton);
        }
    }

    /// <summary>
    /// Unhooks the current module's Back handler, pops both stacks, hooks the new top module's back
    /// button and selects its default button. The selection is set even without a pad.
    /// </summary>
    public void SetBackToPrevSituation()
    {
        if(currentNav.canBack)
        {
            InputManager.Back -= currentNav.backButton.GetComponent<Button>().onClick.Invoke;
            Talk("sub back to " + currentNav);
        }
        
        SubLastSituation();
        if(navList.Count > 0 && currentNav.canBack)
        {
            InputManager.Back += currentNav.backButton.GetComponent<Button>().onClick.Invoke;
            Talk("add back to " + currentNav);
        }
        EvtSys.SetSelectedGameObject(currentNav.defaultSelectedButton);
    }

    /// <summary>
    /// Only removes the popup's Back handler; neither stack is changed.
    /// </summary>
    public void QuitPopupe(NavigationModulePopup target)
    {
        if(target.canBack)
        {
            InputManager.Back -= target.backButton.GetComponent<Button>().onClick.Invoke;
            Talk("sub back to " + target);
        }
    }

    EventSystem GetEventSys()
    {
        if (evtSys == null)
        {
            if (EventSystem.current != null)
            {
                return EventSystem.current.GetComponent<EventSystem>();
            }
            return null;
        }
        return evtSys;
    }

    /// <summary>
    /// into=true pushes; false replaces the top entry. From [MainMenu, MenuPlay,
    /// MenuPlayPopinLevel], pushing MenuPlay cuts back to [MainMenu] and then adds it, giving
    /// [MainMenu, MenuPlay]; no state appears twice. The log lines read states[Count - 1] even when
    /// `log` is off, so the stack must not be empty.
    /// </summary>
    public void ChangeState(State target, bool into = false)
    {
        if (into) Talk("FORWARD: " + states[states.Count - 1] + " to " + target);
        else
        {
            Talk("MIDDLE: " + states[states.Count - 1] + " to " + target);
            states.RemoveAt(states.Count - 1);
        }

        // The earlier copy of the target and every entry above it are dropped.
        if (states.Contains(target))
        {
            var tempInt = states.IndexOf(target);
            while (tempInt < states.Count)
            {
                Talk("delete " + states[tempInt]);
                states.RemoveAt(tempInt);
            }
        }
        states.Add(target);
        prevState = state;
        state = target;
        VerificationState();
    }

    /// <summary>
    /// Pops one entry. From [MainMenu, MenuPlay], state becomes MainMenu. With a single entry the
    /// stack and state stay as they are and an error is logged. VerificationState runs in both
    /// cases, and the bool argument is not read.
    /// </summary>
    public void ChangeState(bool back)
    {
        if (states.Count > 1)
        {
            prevState = state;
            Talk("BACK: " + states[states.Count - 1] + " to " + states[states.Count - 2]);
            states.RemoveAt(states.Count - 1);
            state = states[states.Count - 1];
        }
        else Shout(this + " : error in ChangeState. Can't back here.");
        VerificationState();
    }

    /// <summary>
    /// Selects the default button for the current state. Some popups first save the current
    /// selection in prevSelectedPlay for QuitPopup to restore. States without a case, or with an
    /// empty case such as MenuPlay, keep the selection as it is; in the play menu, InsertNavPlay
    /// picks it.
    /// </summary>
    void SetEvtSelect()
    {
        switch (state)
        {
            case State.MainMenu:
                SetMain();
                break;
            case State.Profil:
                break;
            
            case State.ProfilAchievement:
                break;
            
            case State.ProfilLevel:
                break;
            
            case State.ProfilRanking:
                break;
            
            case State.ProfilCusto:
                break;
            
            case State.ProfilCustoPopupShop:
                break;
            case State.Shop:
                EvtSys.SetSelectedGameObject(btnShopA);
                break;

            case State.ShopChest:
                EvtSys.SetSelectedGameObject(btnShopChest);
                break;

            case State.ShopChestGain:
                EvtSys.SetSelectedGameObject(btnShopChestGain);
                break;

            case State.ShopChestComplement:
                EvtSys.SetSelectedGameObject(btnShopChestComplement);
                break;

            case State.ShopChestGoHard:
                EvtSys.SetSelectedGameObject(btnShopChestGoToHard);
                break;

            case State.Settings:
                EvtSys.SetSelectedGameObject(btnSettings);
                break;
            
            case State.SettingsAPropos:
                EvtSys.SetSelectedGameObject(btnVoid);
                break;

            case State.SettingsAudio:
                EvtSys.SetSelectedGameObject(btnSettingsAudio);
                break;

            case State.SettingsControls:
                EvtSys.SetSelectedGameObject(btnControls);
                break;

            case State.SettingsLangue:
                EvtSys.SetSelectedGameObject(btnSettingsLangue);
                break;

            case State.SettingsLogout:
                EvtSys.SetSelectedGameObject(btnSettingsLogout);
                break;

            case State.MenuPlay:
                break;

            case State.MenuPlayPopinLevel:
                EvtSys.SetSelectedGameObject(btnPlaymenuPopinlevel);
                break;

            case State.MenuPlayPopinDownload:
                EvtSys.SetSelectedGameObject(genericPopup.close.gameObject);
                break;

            case State.MenuPlayPopinReport:
                EvtSys.SetSelectedGameObject(btnPopinReport);
                break;

            case State.MenuPlayPopinDaily:
                EvtSys.SetSelectedGameObject(btnPopinDaily);
                break;

            case State.MenuLearnPanel:
                EvtSys.SetSelectedGameObject(btnLearnMenuPanel);
                break;

            case State.MenuEditPopinLevel:
                EvtSys.SetSelectedGameObject(btnBulleLevel);
                break;

            case State.EditPopinShare:
                prevSelectedPlay = EvtSys.currentSelectedGameObject;
                EvtSys.SetSelectedGameObject(btnEditPopinShare);
                break;

            case State.EditPopinDelete:
                prevSelectedPlay = EvtSys.currentSelectedGameObject;
                EvtSys.SetSelectedGameObject(genericPopup.close.gameObject);
                break;

            case State.EditPopinNew:
                prevSelectedPlay = EvtSys.currentSelectedGameObject;
                EvtSys.SetSelectedGameObject(genericPopup.close.gameObject);
                break;
            
            case State.BuySlotWithHardCurrency:
                EvtSys.SetSelectedGameObject(btnBuySlotWithHard);
                break;

            case State.TutoEdit:
                EvtSys.SetSelectedGameObject(TutoCreateManager.instance.Copy);
                break;

            case State.PlayTestPublish:
                EvtSys.SetSelectedGameObject(btnPlayTestPublish);
                break;

            case State.PlayTestScreenShot:
                EvtSys.SetSelectedGameObject(btnPlayTestScreenshot);
                break;

            case State.PopupGrade:
                EvtSys.SetSelectedGameObject(btnPopupGrade);
                break;
            
            case State.PopupGradeHonor:
                
                break;
            
            case State.PopupGainHonor:
                
                break;

            case State.PopupMission:
                EvtSys.SetSelectedGameObject(btnPopupMission);
                break;

            case State.PopupPause:
                EvtSys.SetSelectedGameObject(btnPopupPause);
                break;

            case State.UnreachableServerPopup:
                prevSelectedPlay = EvtSys.currentSelectedGameObject;
                EvtSys.SetSelectedGameObject(genericPopup.close.gameObject);
                break;

            case State.Start:
                EvtSys.SetSelectedGameObject(btnStart);
                break;
            
            case State.Connection:
                EvtSys.SetSelectedGameObject(btnMenuConnection);
                break;

            case State.AskQuitTuto:
				
                break;
            
            case State.AskLoginWebGL:
                EvtSys.SetSelectedGameObject(btnPopupAskConnectwebGL);
                break;
        }
    }

    /// <summary>
    /// Runs only with a pad connected, so no Back/Escape handlers are added or removed without one.
    /// Handlers tied to prevState are removed before those for the new state are added, and the
    /// flags keep each subscription single. The three tutorial flags hold back the main-menu Back
    /// and Escape handlers.
    /// </summary>
    void VerificationState()
    {
        if (hasController)
        {
            if(prevState == State.MenuEditPopinLevel && activeBackToEditBubble)
            {
                activeBackToEditBubble = false;
                InputManager.Back -= CreateMenuManager.instance.closeBulleLevel;
            }

            if (state == State.MenuEditPopinLevel && !activeBackToEditBubble)
            {
                activeBackToEditBubble = true;
                InputManager.Back += CreateMenuManager.instance.closeBulleLevel;
            }
            
            if(prevState == State.BuySlotWithHardCurrency && activateBackToEditPopupBuyslot)
            {
                activateBackToEditPopupBuyslot = false;
                InputManager.Back -= buySlotWithHardCurrency.ClosePopup;
            }

            if (state == State.BuySlotWithHardCurrency && !activateBackToEditPopupBuyslot)
            {
                activateBackToEditPopupBuyslot = true;
                InputManager.Back += buySlotWithHardCurrency.ClosePopup;
            }
            // Leaving any of the three sub-menus removes both handlers; leaving MainMenu removes
            // only Escape, because MainMenu does not hook Back.
            if (prevState == State.MenuEdit || prevState == State.MenuLearn || prevState == State.MenuPlay)
            {
                if (activeBackToMainMenu)
                {
                    InputManager.Back -= MainSceneGuiManager.instance.goToMainMenu;
                    activeBackToMainMenu = false;
                }
                if (activeEscapeToSettings)
                {
                    InputManager.Escape -= MainSceneGuiManager.instance.OnClickSettings;
                    activeEscapeToSettings = false;
                }
            }
            if (prevState == State.MainMenu && activeEscapeToSettings)
            {
                InputManager.Escape -= MainSceneGuiManager.instance.OnClickSettings;
                activeEscapeToSettings = false;
            }
            if (state == State.MenuEdit || state == State.MenuLearn || state == State.MenuPlay)
            {
                if (!activeBackToMainMenu && !isInTuto && !isInTutoShop && !isInTutoEdit)
                {
                    InputManager.Back += MainSceneGuiManager.instance.goToMainMenu;
                    activeBackToMainMenu = true;
                }
                if (!activeEscapeToSettings && !isInTuto && !isInTutoShop && !isInTutoEdit)
                {
                    InputManager.Escape += MainSceneGuiManager.instance.OnClickSettings;
                    activeEscapeToSettings = true;
                }
            }
            if(state == State.MainMenu && !activeEscapeToSettings && !isInTuto && !isInTutoShop && !isInTutoEdit)
            {
                InputManager.Escape += MainSceneGuiManager.instance.OnClickSettings;
                activeEscapeToSettings = true;
            }
            
            // Leaving Edit resets the mouse state, except when going to the screenshot step.
            // Entering Edit, Play or PlayTest refreshes the EventSystem before the selection is
            // set.
            if(state != State.Edit && prevState == State.Edit && state != State.PlayTestScreenShot)
            {
                Common.MouseState();
            }
            else if(state == State.Edit || state == State.Play || state == State.PlayTest)
            {
                ReloadEvtSys();
            }
            SetEvtSelect();
            Talk("Selected button: "+ EvtSys.currentSelectedGameObject);
        }
    }

    public State GetState()
    {
        return state;
    }

    /// <summary>
    /// Builds a 3×3 grid that wraps on every side; arguments are up, down, right, left. Slot 4 goes
    /// up to 1, down to 7, right to 5 and left to 3. Slot 0 goes up to 6 and left to 2, wrapping to
    /// the bottom row and the right column.
    /// </summary>
    void DoEditMenuLevel(List<GameObject> target)
    {
        editClasses.Clear();
        AddEditMenuLevel(target[0], 6, 3, 1, 2);
        AddEditMenuLevel(target[1], 7, 4, 2, 0);
        AddEditMenuLevel(target[2], 8, 5, 0, 1);
        AddEditMenuLevel(target[3], 0, 6, 4, 5);
        AddEditMenuLevel(target[4], 1, 7, 5, 3);
        AddEditMenuLevel(target[5], 2, 8, 3, 4);
        AddEditMenuLevel(target[6], 3, 0, 7, 8);
        AddEditMenuLevel(target[7], 4, 1, 8, 6);
        AddEditMenuLevel(target[8], 5, 2, 6, 7);
    }

    /// <summary>
    /// The parameter order lists right before left, unlike the field order in EditMenuLevel.
    /// </summary>
    void AddEditMenuLevel(GameObject level, int up, int down, int right, int left)
    {
        EditMenuLevel menuLevel = new EditMenuLevel
        {
            level = level,
            goUp = up,
            goDown = down,
            goRight = right,
            goLeft = left
        };
        editClasses.Add(menuLevel);
    }

    /// <summary>
    /// deeper pushes the module's state and the module; otherwise both top entries are replaced.
    /// The module's state name goes through Enum.Parse, which throws for a name that is not a State
    /// value. A module already in the list is moved to the top by removing just that entry.
    /// </summary>
    void AddNewSituation(NavigationModulePopup target, bool deeper)
    {
        if (deeper)
        {
            if (navList.Count > 0) Talk("Forward: " + navList[navList.Count - 1] + " to " + target);
            else Talk("Forward from nothing to " + target);
            ChangeState((State)System.Enum.Parse(typeof(State),target.state), true);
        }
        else
        {
            if (navList.Count > 0)
            {
                Talk("Middle: " + navList[navList.Count - 1] + " to " + target);
                navList.RemoveAt(navList.Count-1);
            }
            else Shout("error in the replace system: there is no navigator to replace before " + target);
            ChangeState((State)System.Enum.Parse(typeof(State), target.state), false);
        }

        if (navList.Contains(target))
        {
            navList.RemoveAt(navList.IndexOf(target));
        }
        navList.Add(target);  

        currentNav = target;
        if (navList.Count > 1) prevNav = navList[navList.Count - 2];
    }

    /// <summary>
    /// Pops the top module and its state through ChangeState(false). When only one module is left,
    /// the error is logged and the module is still removed, and currentNav keeps pointing at it.
    /// </summary>
    void SubLastSituation()
    {
        if(navList.Count > 1) Talk("Go back: " + navList[navList.Count - 1] + " to " + navList[navList.Count - 2]);
        else Shout("error in the backSystem: there is no navigator to look for after " + navList[navList.Count - 1]);
        navList.RemoveAt(navList.Count-1);
        if(navList.Count > 0) currentNav = navList[navList.Count - 1];
        if(navList.Count > 1) prevNav = navList[navList.Count - 2];
        ChangeState(false);
    }
}
