/*
 * Runs the level information popin. InitContent fills the name, star rating, vote count, preview,
 * success rate with a difficulty icon and the best time, and stores the data for analytics. Play
 * sends a launch event, hides the popin, removes the button listeners and starts the level.
 * Download first reloads the user's level list from the server, then looks for a free map slot and
 * requests the download. It reports the outcome through a shared GenericPopup and an analytics
 * event. Showing and hiding go through the Animator and the PlayMenu background, whose active
 * state marks the popin as open.
 */
using System.Collections.Generic;
using Renvevo;
using Renvevo.Api;
using Renvevo.Level;
using Renvevo.Utilities;
using I2.Loc;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.UI;

public class PopinLevelInfo : MonoBehaviour
{
    [SerializeField]
    Button playBtn;

    [SerializeField]
    Button favBtn;

    [SerializeField]
    Button reportBtn;

    [SerializeField]
    Button downloadBtn;

    [SerializeField]
    public Button closeBtn;

    [SerializeField]
    Text successNumber;

    [SerializeField]
    Text bestTime;

    [SerializeField]
    Text levelName;

    [SerializeField]
    GameObject starsContainer;

    public Text nbVoteText;

    [SerializeField]
    private Sprite starFill;

    [SerializeField]
    private Sprite starEmpty;

    [SerializeField]
    private Sprite heartFill;

    [SerializeField]
    private Sprite heartEmpty;

    [SerializeField]
    private Image difficultyPicto;

    [SerializeField]
    private Image preview;

    public GenericPopup genericPopup;

    /// <summary>
    /// The number of star images built in Awake, and the upper bound for the rating.
    /// </summary>
    private const int MAX_STARS = 5;
    private Image[] starList;
    private Animator animC;
    /// <summary>
    /// Taken from PlayMenu in InitContent and used for play, download and share. It stays 0 until
    /// InitContent runs.
    /// </summary>
    private int levelDataID;
    /// <summary>
    /// The map holds at most nine levels, in slots numbered from 1.
    /// </summary>
    private const int NbMaxLevelOnMap = 9;
    private PopinLevelInfoData popinData;
    private string ON_CLOSE_BOOL = "onClose";

    public struct PopinLevelInfoData
    {
        public string creatorName;
        public string levelName;
        public float numberOfStars;
        public int playsNumber;
        public float successNumber;
        public float bestTimeInS;
        public string bestTimePlayerName;
        public string creationDate;
        public float successRate;
        public Sprite screenshot;
        public int index;
        public int nbVote;
    }

    private void Awake()
    {
        animC = gameObject.GetComponent<Animator>();

        Singleton<ControllerSystem>.Instance.btnPlaymenuPopinlevel = playBtn.gameObject;
        // Each button plays a click on top of its own action. Closing by button therefore sounds
        // both the close sound and the click.
        closeBtn.onClick.AddListener(delegate
        {
            SetModeHide();
            Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClick, transform.position);
        });
        reportBtn.onClick.AddListener(delegate
        {
            onReport();
            Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClick, transform.position);
        });
        downloadBtn.onClick.AddListener(delegate
        {
            onDownLoad();
            Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClick, transform.position);
        });
        // Stars are created at runtime as horizontally filled images, so a fractional rating can
        // show part of a star.
        starList = new Image[MAX_STARS];
        for (int i = 0; i < MAX_STARS; i++)
        {
            GameObject starObj = new GameObject();
            Image starImg = starObj.AddComponent<Image>();

            starImg.type = Image.Type.Filled;
            starImg.fillMethod = Image.FillMethod.Horizontal;
            starObj.SetActive(true);
            starImg.preserveAspect = true;
            starImg.sprite = starEmpty;
            starObj.transform.SetParent(starsContainer.transform);
            starObj.transform.localScale = Vector3.one;

            starList.SetValue(starImg, i);
        }
    }
    public void SetModeHide(bool needSfx = true)
    {
        // The background's active flag doubles as the open state, so a second call while hidden
        // does nothing.
        if (Singleton<PlayMenu>.Instance.background.activeSelf)
        {
            Singleton<ControllerSystem>.Instance.QuitPopinLevel();

            if (needSfx)
            {
                Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClose, transform.position);
            }

            // Closing is driven by this Animator bool; SetModeVisible clears it before reopening.
            animC.SetBool(ON_CLOSE_BOOL, true);
            Singleton<PlayMenu>.Instance.background.SetActive(false);
        }
    }

    public void InitContent(PopinLevelInfoData data)
    {
        levelDataID = Singleton<PlayMenu>.Instance.levelData.iD;

        // For 83.456 s this gives minutes 1, seconds 23 and milliseconds about 456. That is shown
        // as 01:23:456, since {2:00} only pads to two digits.
        int minutes = Mathf.FloorToInt(data.bestTimeInS / 60);
        int seconds = Mathf.FloorToInt(data.bestTimeInS % 60);
        int mseconds = Mathf.RoundToInt((data.bestTimeInS * 1000) % 1000);

        // Any rating whose magnitude exceeds 5 becomes 5, including a negative one such as -7.
        if (Mathf.Abs(data.numberOfStars) > MAX_STARS)
        {
            data.numberOfStars = MAX_STARS;
        }

        popinData = data;

        // Removing the listener before adding it keeps repeated InitContent calls from stacking
        // LaunchLevel.
        playBtn.onClick.RemoveListener(LaunchLevel);
        playBtn.onClick.AddListener(LaunchLevel);

        levelName.text = data.levelName;

        for (int n = 0; n < MAX_STARS; n++)
        {
            Image curStar = (Image)starList.GetValue(n);
            // Stars up to index floor(rating) get the fill sprite with fillAmount rating - n,
            // which Image clamps to 0..1. For 3.4, stars 0 to 2 are full, star 3 is 40% filled and
            // star 4 is empty. For exactly 3.0, star 3 gets fillAmount 0.
            curStar.sprite = (n < Mathf.FloorToInt(data.numberOfStars) + 1) ? starFill : starEmpty;
            if (curStar.sprite == starFill)
                curStar.fillAmount = Mathf.Abs(data.numberOfStars - n);
            else
                curStar.fillAmount = 1f;
        }

        nbVoteText.text = "(" + data.nbVote + " votes)";
        preview.sprite = data.screenshot;

        if (data.playsNumber > 0)
        {
            // 12 successes out of 20 plays give 0.6, shown as 60% with the medium icon. A rate of
            // 0.8 or more shows the easy icon, and below 0.5 the hard icon.
            float rate = data.successNumber / data.playsNumber;
            successNumber.text = LocalizationManager.GetTermTranslation("SuccessRate") + " " + Mathf.RoundToInt(rate * 100) + "% \n(" + LocalizationManager.GetTermTranslation("Out of") + " " + data.playsNumber + " " + LocalizationManager.GetTermTranslation("plays") + ")";

            if (rate >= 0.8f)
            {
                difficultyPicto.sprite = Singleton<PlayMenu>.Instance.pictoEasy;
            }
            else if (rate >= 0.5f)
            {
                difficultyPicto.sprite = Singleton<PlayMenu>.Instance.pictoMedium;
            }
            else
            {
                difficultyPicto.sprite = Singleton<PlayMenu>.Instance.pictoHard;
            }
        }
        else
        {
            successNumber.text = LocalizationManager.GetTermTranslation("NoTry");
            difficultyPicto.sprite = Singleton<PlayMenu>.Instance.pictoUnknown;
        }

        // A zero or negative best time counts as no record.
        if (data.bestTimeInS <= 0)
        {
            bestTime.text = LocalizationManager.GetTermTranslation("NoRecord");
        }
        else
        {
            bestTime.text = string.Format("{0:00}:{1:00}:{2:00}\n" + LocalizationManager.GetTermTranslation("By") + " " + data.bestTimePlayerName
                , minutes
                , seconds
                , mseconds
                );
        }
    }

    private void LaunchLevel()
    {
        // The event is built from the popinData stored by InitContent, before the popin hides and
        // its listeners are removed.
        SendLaunchLevelEvent();

        SetModeHide();
        Singleton<ControllerSystem>.Instance.canScroll = false;

        // The play, close and report buttons lose every listener here, including the ones added in
        // Awake.
        RemoveListener();
        Main.Play(levelDataID);
    }

    private void SendLaunchLevelEvent()
    {
        Dictionary<string, object> infos = new Dictionary<string, object>
        {
            { "gameName", popinData.levelName },
            { "sectionName", Singleton<PlayMenu>.Instance.GetFilterName(PlayMenu.currentSorting) },
            { "rank", popinData.index },
            { "note", popinData.numberOfStars },
            { "creator", popinData.creatorName },
            { "isFeatured", string.Empty }
        };
        AnalyticsCustom.sendEvent("PlayMode", "GameLaunched", string.Empty, -1, infos);
    }

    private void SendDownloadEvent(bool success)
    {
        // Carries the same fields as the launch event plus success, under the same category and
        // action names.
        Dictionary<string, object> infos = new Dictionary<string, object>
        {
            { "success", success },
            { "gameName", popinData.levelName },
            { "sectionName", Singleton<PlayMenu>.Instance.GetFilterName(PlayMenu.currentSorting) },
            { "rank", popinData.index },
            { "note", popinData.numberOfStars },
            { "creator", popinData.creatorName },
            { "isFeatured", string.Empty }
        };
        AnalyticsCustom.sendEvent("PlayMode", "GameLaunched", string.Empty, -1, infos);
    }

    private void RemoveListener()
    {
        playBtn.onClick.RemoveAllListeners();
        closeBtn.onClick.RemoveAllListeners();
        reportBtn.onClick.RemoveAllListeners();
    }


    private void onDownLoad()
    {
        // The list is reloaded first, so the free-slot search works on the server's current
        // levels.
        ApiConnection.LevelLoadAllPreview(CallbackLoadAllLevelPreview);
    }

    private void CallbackLoadAllLevelPreview(object dataFromServer, int errorCode = -1)
    {
        if (dataFromServer == null)
        {
            SendDownloadEvent(false);
            return;
        }
        // Replaces the locally held level list with the server's list.
        Main.UserData.levelData = (List<LevelData>)dataFromServer;

        int posToDownloadOnMap = GetEmptyGridPosition();
        // GetEmptyGridPosition returns either -1 or a slot of 1 or more, so only -1 means there is
        // no room.
        if (posToDownloadOnMap > 0)
        {
            //выполнить запрос на загрузку 
            ApiConnection.LevelDownload(levelDataID, posToDownloadOnMap, CallbackDownload);
        }
        else
        {
            SendDownloadEvent(false);

            genericPopup.data.title = LocalizationManager.GetTermTranslation("Error");
            genericPopup.data.mainText = LocalizationManager.GetTermTranslation("Not enough space on map");
            PopupManager.instance.OpenPersonalPopin(genericPopup, false);
            Singleton<ControllerSystem>.Instance.SetDownload(genericPopup);
        }
    }

    private void CallbackDownload(object dataFromServer, int errorCode = -1)
    {
        // Success needs a returned level with a positive id. A null answer, or an id of 0 or less,
        // shows the error popup.
        if (dataFromServer != null && ((LevelData)dataFromServer).iD > 0)
        {
            SendDownloadEvent(true);

            genericPopup.data.title = LocalizationManager.GetTermTranslation("Success!");
            genericPopup.data.mainText = LocalizationManager.GetTermTranslation("This level has been downloaded to your map");
            PopupManager.instance.OpenPersonalPopin(genericPopup, false);
            Singleton<ControllerSystem>.Instance.SetDownload(genericPopup);
        }
        else
        {
            SendDownloadEvent(false);

            genericPopup.data.title = LocalizationManager.GetTermTranslation("Error");
            genericPopup.data.mainText = LocalizationManager.GetTermTranslation("Go to shop");
            PopupManager.instance.OpenPersonalPopin(genericPopup, false);
            Singleton<ControllerSystem>.Instance.SetDownload(genericPopup);
        }
    }

    /// <summary>
    /// Finds the lowest free map slot from the sorted mapIndex values. An index more than one above
    /// the last one seen marks a gap. Entries of -1 are skipped but still count toward the
    /// nine-level limit. For example, [1,2,4] gives 3, [1,2,3] gives 4, an empty list gives 1, and
    /// nine or more levels give -1.
    /// </summary>
    private int GetEmptyGridPosition()
    {
        int dwLoadedLevelCount = Main.UserData.levelData.Count;
        int[] indexes = new int[dwLoadedLevelCount];
        for (int i = 0; i < dwLoadedLevelCount; i++)
        {
            indexes[i] = Main.UserData.levelData[i].mapIndex;
        }

        System.Array.Sort(indexes);

        int emptyPotsition = -1;
        int dwTmpIndex = 0;

        if (dwLoadedLevelCount >= NbMaxLevelOnMap) return emptyPotsition;

        //сравниваем каждый элемент с предыдущим
        //если разница больше 1 , эеобходимо добавить элемент
        if (dwLoadedLevelCount < NbMaxLevelOnMap)
        {
            for (var x = 0; x < dwLoadedLevelCount; x++)
            {
                if (indexes[x] > dwTmpIndex + 1)
                {
                    emptyPotsition = dwTmpIndex + 1;
                    break;
                }
                else if (indexes[x] != -1)
                {
                    dwTmpIndex = indexes[x];
                }
            }
        }

        // When there is no gap, the slot after the highest index is used; [1..8] gives 9.
        if (emptyPotsition == -1 && dwTmpIndex < NbMaxLevelOnMap)
        {
            emptyPotsition = dwTmpIndex + 1;
        }

        return emptyPotsition;
    }

    public void ClosePopup(GenericPopup genericPopup)
    {
        // Close(true) plays the close sound before removing the popup.
        genericPopup.Close(true);
    }

    private void onReport()
    {
        Singleton<PlayMenu>.Instance.popupReport.SetModeVisible();
    }

    public void SetModeVisible()
    {
        Singleton<PlayMenu>.Instance.background.SetActive(true);

        // Clears the bool that SetModeHide sets, then fires the open trigger.
        animC.SetBool(ON_CLOSE_BOOL, false);
        animC.SetTrigger("onOpen");
    }
    public void shareLevel()
    {
        // Uses the level id stored by InitContent.
        string levelUrl = Tools.buildShareLink(levelDataID);
        PopupManager.instance.openShareLevelPopup("PlayMenuDetails", levelUrl);
    }
}
