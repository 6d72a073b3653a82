/*
 * Lists community levels in pages, under sorting tabs and a week, month or year filter. Tab
 * buttons, paging and the dropdown all go through SortBy, which restyles the tabs, stores the
 * choice in the static currentSorting and starts Switch, which hides the thumbnails and asks Main
 * for the matching previews. ClassLevels takes a level list, rebuilds the thumbnails and plays
 * their opening animation, and the end of that animation resizes the scroll content. The
 * alreadyAnimated flag is set in Switch and cleared in ReInitializeScrollSize or OnEnable; while
 * it is set, sorting, paging and filter changes are blocked.
 */
using UnityEngine;
using Renvevo;
using System.Collections;
using System.Collections.Generic;
using Renvevo.Api;
using UnityEngine.UI;
using MoreMountains.CorgiEngine;
using Renvevo.Level;
using System;
using UnityEngine.EventSystems;
using I2.Loc;

public class PlayMenu : Singleton<PlayMenu>
{

  /// <summary>
  /// None is only a reset value: OnEnable sets it so that the following SortBy never sees the same
  /// sorting and skips the load.
  /// </summary>
  public enum Sorting
  {
    None,
    Date,
    Popularity,
    Difficulty,
    Featured,
    Bookmark,
    Search,
  }


  /// <summary>
  /// The dropdown lists these by position, not by value: index 0 is WEEK, 1 is MONTH and 2 is YEAR
  /// in ChangeFilter, WaitForListeners and DefineFilterText.
  /// </summary>
  public enum eFilter
  {
    WEEK = 7,
    MONTH = 31,
    YEAR = 365
  }


  public float animationDur = 0.3166667f;

  /// <summary>
  /// Both are static, so the last sorting and filter outlive this component being disabled, and
  /// OnEnable restores them.
  /// </summary>
  public static Sorting currentSorting;
  public static eFilter currentFilter = eFilter.MONTH;

  public List<PlayMenuThumbnail> Thumbnails { get; set; }

  public GameObject playMenuThumbnailPrefab;

  public GameObject pool;
  public Transform podium;
  public Transform otherLevels;
  public RectTransform RectContent;
  public ScrollRect scrollRect;

  public PopinLevelInfo levelInfo;
  public PopupDailyMissions dailyMissions;
  public PopupReport popupReport;
  public GameObject background;

  public Button btnNext;
  public Button btnPrevious;
  public Button btnHard;
  public Button btnFun;
  public Button btnNew;
  public Button btnFeatured;
  public Button btnBookmark;

  public GameObject signLB;
  public GameObject signRB;
  public Sprite thumbIdle;
  public Sprite thumbTaken;

  [Header("difficultyPicto")]
  [Space(3)]
  public Sprite pictoEasy;
  public Sprite pictoMedium;
  public Sprite pictoHard;
  public Sprite pictoUnknown;
  [Header("chestPicto")]
  [Space(3)]
  public Sprite pictoAvailable;
  public Sprite pictoOwned;
  public Sprite pictoFailed;
  [Header("PodiumSprite")]
  [Space(3)]
  public List<Sprite> podiumSprites;
  public Sprite defaultLevelSprite;
  [Header("DailyMissions")]
  [Space(3)]
  public Button btnDailyMissions;
  public Image iconeDailyMissions;
  public GameObject glowDailyMissions;
  [Header("Pagination")]
  [Space(3)]
  public Dropdown dropDown;
  public Text textPage;

  [Header("Header")]
  [Space(3)]
  public Button Reload;

  private int currentPage = 1;

  /// <summary>
  /// True from Switch until the thumbnails have opened; while it is set, SortBy, paging and the
  /// filter dropdown do nothing.
  /// </summary>
  private bool alreadyAnimated;

  public PlayMenu()
  {
    Thumbnails = new List<PlayMenuThumbnail>();
  }

  /// <summary>
  /// Setting the page also rewrites the label as the translated term followed directly by the
  /// number, so textPage must be assigned before the first change.
  /// </summary>
  public int CurrentPage
  {
    get
    {
      return currentPage;
    }
    set
    {
      currentPage = value;

      textPage.text = LocalizationManager.GetTermTranslation("Page") + currentPage.ToString();
    }
  }
  [HideInInspector] public LevelData levelData;

  /// <summary>
  /// Sprites keyed by the level id string, filled by the thumbnails' download callback and checked
  /// before a picture is downloaded.
  /// </summary>
  [HideInInspector] public Dictionary<string, Sprite> ImagePool = new Dictionary<string, Sprite>();
  [HideInInspector] public string searchedObject;
  void Start()
  {
    InitializeLast();
  }
  /// <summary>
  /// Hides the level info popin and hands it to the controller system.
  /// </summary>
  void InitializeLast()
  {
    if (levelInfo != null)
    {
      levelInfo.SetModeHide(false);
      ControllerSystem.Instance.objPopinLevelInfo = levelInfo.gameObject;
    }
    ManageBtnDailyMissions();
  }

  void ManageBtnDailyMissions()
  {
    // With no daily mission state, the glow is off and the icon is greyed.
    if (MenuManager.stateOnDailyMission == (int)eStateOnDailyMission.NONE)
    {
      glowDailyMissions.SetActive(false);
      iconeDailyMissions.color = Color.gray;
    }
    else
    {
      glowDailyMissions.SetActive(true);
      iconeDailyMissions.color = Color.white;
    }
  }

  /// <summary>
  /// Listeners are removed first so that setting the dropdown value below does not call
  /// ChangeFilter; the listener is added again only after the value is set.
  /// </summary>
  IEnumerator WaitForListeners(Sorting temp)
  {
    dropDown.onValueChanged.RemoveAllListeners();
    yield return new WaitForEndOfFrame();
    switch (currentFilter)
    {
      case eFilter.WEEK:
        dropDown.value = 0;
        break;
      case eFilter.MONTH:
        dropDown.value = 1;

        break;
      default:
      case eFilter.YEAR:
        dropDown.value = 2;
        break;
    }
    dropDown.onValueChanged.AddListener(delegate { ChangeFilter(); });
    SortBy(temp);
  }
  static bool firstLaunch;
  void OnEnable()
  {
    alreadyAnimated = false;
    DefineFilterText();
    // On the first enable in the session, the listener is added here and Featured is loaded; later
    // enables reset to page 1 and let WaitForListeners sync the dropdown and reload the last
    // sorting.
    if (!firstLaunch)
    {
      dropDown.onValueChanged.AddListener(delegate { ChangeFilter(); });
      SortBy(Sorting.Featured, false);
      firstLaunch = true;
    }
    else
    {
      Sorting temp;
      // A search is not restored: leaving in Search and coming back reopens Featured.
      if (currentSorting != Sorting.Search)
      {
        temp = currentSorting;
      }
      else
      {
        temp = Sorting.Featured;
      }
      // Clearing the sorting makes SortBy treat the restored one as new, so it reloads instead of
      // returning early.
      currentSorting = Sorting.None;
      CurrentPage = 1;
      StartCoroutine(WaitForListeners(temp));
    }
  }

  /// <summary>
  /// Needs at least three dropdown options. The caption, the dropdown's first child Text, is
  /// written directly so that it shows the current filter in the current language.
  /// </summary>
  public void DefineFilterText()
  {
    dropDown.options[0].text = ScriptLocalization.Get("Weekly");
    dropDown.options[1].text = ScriptLocalization.Get("Monthly");
    dropDown.options[2].text = ScriptLocalization.Get("Yearly");
    string tempF;
    switch (currentFilter)
    {

      case eFilter.WEEK:
        tempF = "Weekly";
        break;
      case eFilter.MONTH:
        tempF = "Monthly";

        break;
      default:
      case eFilter.YEAR:
        tempF = "Yearly";
        break;
    }
    dropDown.transform.GetChild(0).GetComponent<Text>().text = ScriptLocalization.Get(tempF);
  }

  public void GoNextPage()
  {
    // Paging keeps the same sorting, so forceRefresh is needed or SortBy would return early.
    if (!alreadyAnimated)
    {
      CurrentPage++;

      SortBy(currentSorting, true);
    }
  }

  public void GoPreviousPage()
  {
    // There is no lower bound here; the page stays at 1 or more because CreateThumbnails disables
    // the Previous button on page 1.
    if (!alreadyAnimated)
    {
      CurrentPage--;
      SortBy(currentSorting, true);
    }
  }

  public void ChangeFilter()
  {
    // During a load, the dropdown is put back on the current filter so that it keeps showing what
    // is actually loaded.
    if (alreadyAnimated)
    {
      dropDown.value = (currentFilter == eFilter.WEEK) ? 0 : (currentFilter == eFilter.MONTH) ? 1 : 2;
      return;
    }
    // Values outside 0 to 2 keep the current filter but still reset the page and reload.
    switch (dropDown.value)
    {
      case 0:
        currentFilter = eFilter.WEEK;
        break;
      case 1:
        currentFilter = eFilter.MONTH;
        break;
      case 2:
        currentFilter = eFilter.YEAR;
        break;
    }

    CurrentPage = 1;
    SortBy(currentSorting, true);
  }

  /// <summary>
  /// Reinitialise les differents onglets par 0 lors de refresh.
  /// </summary>
  /// <param name="val_levelData">Val level data.</param>
  public void ReInitializeThumbnails(List<LevelData> val_levelData)
  {
    StartCoroutine(Switch());
  }

  IEnumerator AnimOpen()
  {
    // All thumbnails are hidden, then one frame later shown again with the onOpen animator flag
    // set; each one needs an Animator component.
    HideThumbnails();
    yield return new WaitForEndOfFrame();
    int count = Thumbnails.Count;
    for (int i = 0; i < count; i++)
    {
      Thumbnails[i].gameObject.SetActive(true);
      Thumbnails[i].gameObject.GetComponent<Animator>().SetBool("onOpen", true);
    }
    yield return new WaitForSeconds(animationDur);
    Debug.Log("AnimOpen end");
    // Both containers are rebuilt so that their heights are current when ReInitializeScrollSize
    // adds them up.
    LayoutRebuilder.ForceRebuildLayoutImmediate(podium.GetComponent<RectTransform>());
    LayoutRebuilder.ForceRebuildLayoutImmediate(otherLevels.GetComponent<RectTransform>());
    ReInitializeScrollSize();

    ControllerSystem.Instance.InsertNavPlay();
  }

  void ThumbnailClose()
  {
    for (int i = Thumbnails.Count, j = 0; j < i; j++)
    {
      Thumbnails[j].gameObject.SetActive(false);
    }
  }
  IEnumerator AnimClose()
  {
    int count = Thumbnails.Count;
    for (int i = 0; i < count; i++)
    {
      if (!Thumbnails[i].gameObject.activeInHierarchy)
      {
        continue;
      }
      Thumbnails[i].gameObject.SetActive(false);
    }
    yield return new WaitForSeconds(animationDur);
    count = Thumbnails.Count;
    for (int i = 0; i < count; i++)
    {
      Thumbnails[i].gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// Gives the scroll content the combined height of podium and list by moving its bottom edge:
  /// with offsetMax.y at 0, a 300 podium and a 900 list, offsetMin.y becomes -1200. It also clears
  /// alreadyAnimated, ending the lock set in Switch.
  /// </summary>
  void ReInitializeScrollSize()
  {
    for (int i = Thumbnails.Count, j = 0; j < i; j++)
    {
      Thumbnails[j].transform.localScale = Vector3.one;
    }
    RectContent.offsetMin = new Vector2(RectContent.offsetMin.x, -(podium.GetComponent<RectTransform>().rect.height + otherLevels.GetComponent<RectTransform>().rect.height) + RectContent.offsetMax.y);

    alreadyAnimated = false;
  }

  /// <summary>
  /// Destroys the previous thumbnails first, so the list is empty and every kept level gets a new
  /// instance whose list index equals i. Only levels of the current universe are kept, and unless
  /// sorting by Date the first three go to the podium with podiumSprites 0 to 2. With five levels
  /// where only the second belongs to another universe, levels 1, 3 and 4 take the podium, level 5
  /// goes to the list, and they get indexes 0 to 3.
  /// </summary>
  void CreateThumbnails(List<LevelData> val_levelData)
  {
    int count = 0;
    int i = 0;

    DeleteThumbnails();


    // A null list leaves no thumbnails and leaves the paging buttons as they were.
    if (val_levelData == null)
    {
      return;
    }

    int levelCount = val_levelData.Count;
    // Next is offered only when the list held at least 24 levels, counted before the universe
    // filter.
    btnNext.interactable = (levelCount < 24) ? false : true;
    btnPrevious.interactable = (CurrentPage == 1) ? false : true;


    for (int j = 0; j < levelCount; j++)
    {
      if ((int)Settings.universe == val_levelData[j].universe)
      {
        PlayMenuThumbnail obj;

        if (j < Thumbnails.Count)
        {
          obj = Thumbnails[j];
        }
        else
        {
          obj = Instantiate(playMenuThumbnailPrefab).GetComponent<PlayMenuThumbnail>();

          Thumbnails.Add(obj);
        }

        // Every kept level is first appended to the list container in order; podium entries are
        // then moved out of it.
        obj.transform.SetParent(otherLevels, true);
        obj.transform.SetAsLastSibling();

        if (count < 3 && currentSorting != Sorting.Date)
        {
          
          obj.transform.SetParent(podium, true);
          obj.container.sprite = podiumSprites[count];
          count++;
        }
        else
        {
            obj.container.sprite = defaultLevelSprite;
        }

        obj.transform.localScale = Vector3.one;
        obj.gameObject.SetActive(true);
        obj.LoadFromlevelData(val_levelData[j],i);
        ControllerSystem.Instance.PlayLoad(obj.gameObject);

        Thumbnails[i].gameObject.SetActive(true);

        i++;
      }
    }
  }


  /// <summary>
  /// Sets the lock and the controller's loading flag, hides the thumbnails and starts the request
  /// for currentSorting. Date has no podium, so the list starts at the top; other sortings move it
  /// down 280 to leave room for the podium. None starts no request.
  /// </summary>
  IEnumerator Switch()
  {
    alreadyAnimated = true;
    ControllerSystem.Instance.enLoadPlay = true;

    ThumbnailClose();
    if (currentSorting == Sorting.Date)
    {
      otherLevels.GetComponent<RectTransform>().offsetMax = new Vector2(otherLevels.GetComponent<RectTransform>().offsetMax.x, 0);
    }
    else
    {
      otherLevels.GetComponent<RectTransform>().offsetMax = new Vector2(otherLevels.GetComponent<RectTransform>().offsetMax.x, -280f);
    }
    switch (currentSorting)
    {
      case Sorting.Featured:
        Main.LoadCommunityPreviewFeatured();
        break;
      case Sorting.Date:
        Main.LoadCommunityPreviewDate();
        break;
      case Sorting.Popularity:
        Main.LoadCommunityPreviewPopularity();
        break;
      case Sorting.Difficulty:
        Main.LoadCommunityPreviewDifficulty();
        break;
      case Sorting.Bookmark:
        Main.LoadCommunityPreviewBookmark();
        break;
      case Sorting.Search:
        Main.LoadCommunityPreviewSearch();
        break;
    }
    yield return null;
  }

  /// <summary>
  /// Calback a l'envoi d'un signalement du niveau
  /// quand la requete vers le server est terminé
  /// </summary>
  /// <param name="dataFromServer">Data from server.</param>
  static private void CallbackLevelReport(object dataFromServer, int errorCode = -1)
  {
    Loader.Disable();
    if (dataFromServer == null)
    {
      Debug.LogWarning("Report failed, tape Marcel");
    }

    Singleton<PlayMenu>._instance.popupReport.SetModeHide();
  }

  /// <summary>
  /// Refresh de la liste des niveaux.
  /// </summary>
  public void refreshList()
  {
    Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClick, transform.position);

    // Reloads without the lock or thumbnail reset of Switch. Only Date, Difficulty and Popularity
    // reload; Featured, whose reload button SortBy disables, and the other sortings do nothing.
    switch (currentSorting)
    {
      case Sorting.Featured:
        break;
      case Sorting.Date:
        Main.LoadCommunityPreviewDate();
        break;
      case Sorting.Difficulty:
        Main.LoadCommunityPreviewDifficulty();
        break;
      case Sorting.Popularity:
        Main.LoadCommunityPreviewPopularity();
        break;
    }
  }

  /// <summary>
  /// Initialisation du cla
  /// </summary>
  /// <param name="val_levelData">Val level data.</param>
  public void ClassLevels(List<LevelData> val_levelData)
  {
    CreateThumbnails(val_levelData);
    StartCoroutine(AnimOpen());
  }

  /// <summary>
  /// Method correspondant au boutton de difficulté.
  ///
  /// Exemple :
  /// <code>
  /// ClassByDifficulty(); => Réorganise les onglets avec les niveaux les plus difficiles.
  /// </code>
  ///
  /// </summary>
  public void ClassByDifficulty()
  {
    // The page is reset only when the tab changes; clicking the active tab reaches SortBy with the
    // same sorting and no force, so nothing reloads.
    if (currentSorting != Sorting.Difficulty)
    {
      CurrentPage = 1;
    }
    AnalyticsCustom.sendEvent("playMode", "FilterClicked", string.Empty, -1, new Dictionary<string, object>() { { "filtername", GetFilterName(Sorting.Difficulty) } });
    Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClick, transform.position);

    SortBy(Sorting.Difficulty);
  }

  /// <summary>
  /// Method correspondant au boutton de popularité.
  ///
  /// Exemple :
  /// <code>
  /// ClassByLoveRank(); => Réorganise les onglets avec les niveaux les plus populaire.
  /// </code>
  ///
  /// </summary>
  public void ClassByLoveRank()
  {
    if (currentSorting != Sorting.Popularity)
    {
      CurrentPage = 1;
    }
    AnalyticsCustom.sendEvent("playMode", "FilterClicked", string.Empty, -1, new Dictionary<string, object>() { { "filtername", GetFilterName(Sorting.Popularity) } });
    Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClick, transform.position);

    SortBy(Sorting.Popularity);
  }

  /// <summary>
  /// Method correspondant au boutton Nouveau.
  ///
  /// Exemple :
  /// <code>
  /// ClassByNewest(); => Réorganise les onglets avec les niveaux les plus recent.
  /// </code>
  /// </summary>
  public void ClassByNewest()
  {
    if (currentSorting != Sorting.Date)
    {
      CurrentPage = 1;
    }
    AnalyticsCustom.sendEvent("playMode", "FilterClicked", string.Empty, -1, new Dictionary<string, object>() { { "filtername", GetFilterName(Sorting.Date) } });
    Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClick, transform.position);

    SortBy(Sorting.Date);
  }

  public void ClassByFeatured()
  {
    if (currentSorting != Sorting.Featured)
    {
      CurrentPage = 1;
    }
    // GetFilterName has no name for this sorting, so the event carries an empty filtername.
    AnalyticsCustom.sendEvent("playMode", "FilterClicked", string.Empty, -1, new Dictionary<string, object>() { { "filtername", GetFilterName(Sorting.Featured) } });
    Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClick, transform.position);

    SortBy(Sorting.Featured);
  }

  public void ClassByBookmark()
  {
    if (currentSorting != Sorting.Bookmark)
    {
      CurrentPage = 1;
    }
    AnalyticsCustom.sendEvent("playMode", "FilterClicked", string.Empty, -1, new Dictionary<string, object>() { { "filtername", GetFilterName(Sorting.Bookmark) } });
    Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClick, transform.position);

    SortBy(Sorting.Bookmark);
  }

  public void ClassBySearch(InputField search)
  {
    searchedObject = search.text;

    // Empty text does nothing. Search is exempt from SortBy's same-sorting check, so repeating a
    // search always reloads.
    if (searchedObject != string.Empty)
    {
      CurrentPage = 1;
      AnalyticsCustom.sendEvent("playMode", "FilterClicked", string.Empty, -1, new Dictionary<string, object>() { { "filtername", GetFilterName(Sorting.Search) } });
      Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClick, transform.position);
      SortBy(Sorting.Search);
    }
  }

  public void ChangeSearch(string searchText)
  {
    searchedObject = searchText;
  }

  private void SortBy(Sorting type, bool forceRefresh = false)
  {
      // Skipped when the sorting is unchanged and not forced (Search excepted) or while a load is
      // running; a skip clears the controller's loading flag.
      if ((!forceRefresh && currentSorting == type && currentSorting != Sorting.Search) || alreadyAnimated)
      {
          ControllerSystem.Instance.enLoadPlay = false;
          return;
      } 


    Button selectedTab = null;

    switch (type)
    {
      case Sorting.Featured:
        selectedTab = btnFeatured;
        dropDown.interactable = false;
        Reload.interactable = false;
        break;
      case Sorting.Difficulty:
        selectedTab = btnHard;
        dropDown.interactable = true;
        Reload.interactable = true;
        break;
      case Sorting.Popularity:
        selectedTab = btnFun;
        dropDown.interactable = true;
        Reload.interactable = true;
        break;
      case Sorting.Date:
        selectedTab = btnNew;
        dropDown.interactable = true;
        Reload.interactable = true;
        break;
      case Sorting.Bookmark:
        selectedTab = btnBookmark;
        dropDown.interactable = true;
        Reload.interactable = true;
        break;
      // Search has no tab button, so selectedTab stays null and every tab is shown idle.
      case Sorting.Search:
        dropDown.interactable = true;
        Reload.interactable = true;
        break;
    }
    ControllerSystem.Instance.PlayClearOnglets();
    // The selected tab gets the taken sprite and the two signs; the others get the idle sprite.
    // Only interactable tabs, then the daily missions button, are registered with the controller.
    Button[] tabButtons = { btnFeatured, btnNew, btnFun, btnHard, btnBookmark };
    for (int i = 0; i < tabButtons.Length; i++)
    {
      ColorBlock cb = tabButtons[i].colors;
      Image tabImage = tabButtons[i].GetComponent<Image>();
      bool isSelected = tabButtons[i] == selectedTab;
      tabImage.sprite = (isSelected) ? thumbTaken : thumbIdle;
      if (isSelected)
      {
        signLB.transform.SetParent(tabButtons[i].gameObject.transform);
        signRB.transform.SetParent(tabButtons[i].gameObject.transform);
        signLB.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -10f);
        signRB.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -10f);
      }
        tabButtons[i].colors = cb;
      if (tabButtons[i].interactable)
      {
          ControllerSystem.Instance.PlayLoadOnglets(tabButtons[i].gameObject, tabButtons[i] == selectedTab);
      }

    }
    ControllerSystem.Instance.PlayLoadOnglets(btnDailyMissions.gameObject,false);
    // Stored before Switch because Switch reads currentSorting to choose the request.
    currentSorting = type;
    StartCoroutine(Switch());

  
  }

  /// <summary>
  /// Analytics name of a sorting; Featured, Bookmark, Search and None give an empty string.
  /// </summary>
  public string GetFilterName(Sorting sorting)
  {
    string r = string.Empty;
    switch (sorting)
    {
      case Sorting.Date:
        r = "newest";
        break;
      case Sorting.Popularity:
        r = "popularity";
        break;
      case Sorting.Difficulty:
        r = "difficulty";
        break;
    }
    return r;
  }


  /// <summary>
  /// Uses levelData, which is set when a thumbnail is clicked; the loader shown here is hidden
  /// again in CallbackLevelReport.
  /// </summary>
  public void ReportLevel(int reason, string commentary)
  {
    Loader.Enable();
    ApiConnection.LevelReport(levelData.iD, reason, commentary, CallbackLevelReport);
  }

  public void HideThumbnails()
  {
    for (int i = Thumbnails.Count, j = 0; j < i; j++)
    {
      Thumbnails[j].gameObject.SetActive(false);
    }
  }

  public void DeleteThumbnails()
  {
    for (int i = Thumbnails.Count, j = 0; j < i; j++)
    {
      Destroy(Thumbnails[j].gameObject);
    }

    Thumbnails.Clear();
  }

  public void HideThumbnailRange(int val_first, int val_last)
  {
    for (int i = val_first; i < val_last; i++)
    {
      Thumbnails[i].gameObject.SetActive(false);
    }
  }
}
