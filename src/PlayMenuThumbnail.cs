/*
 * One entry of the level list. LoadFromlevelData fills the texts, grade and reward marks from a
 * level record and sets its picture, taken from PlayMenu's image cache when present and otherwise
 * downloaded, with the callback storing the sprite in that cache. Clicking the entry opens
 * PlayMenu's level info popin with data built from the record and stores the record as PlayMenu's
 * current level.
 */
using UnityEngine;
using UnityEngine.UI;
using Renvevo.Api;
using Renvevo.Level;
using Renvevo;
using UnityEngine.EventSystems;
using MoreMountains.CorgiEngine;
using System.Collections;
using I2.Loc;

public class PlayMenuThumbnail : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
  public LevelData LevelData { get; private set; }
  public Text levelName;
  public Text authorName;
  public GradeManager grade;
  public Image levelPicture;
  public Image difficultyPicto;
  public Image chestPicto;
  public Image checkedPicto;
  public Image container;
  public Sprite defaultThumbnail;

  private int index;

  private string imageDownloadUrl;

  void Awake()
  {
    Initialize();
    // The picture folder depends on Debug.isDebugBuild: development builds read the dev folder,
    // others the prod one.
    imageDownloadUrl = "https://storage.example/leveldata/thumbnails" + ((Debug.isDebugBuild) ? "_dev/" : "_prod/");
  }

  void Initialize()
  {
    // Registered once in Awake; LevelData and index are read at click time, so the popin shows the
    // record from the latest LoadFromlevelData.
    GetComponent<Button>().onClick.AddListener(() =>
     {
       Singleton<PlayMenu>.Instance.levelInfo.SetModeVisible();
       ControllerSystem.Instance.SetPlayPopinLevel();
       PopinLevelInfo.PopinLevelInfoData temp = new PopinLevelInfo.PopinLevelInfoData
       {
         bestTimeInS = LevelData.bestTime,
         bestTimePlayerName = LevelData.bestTimeAuthorName,
         successNumber = LevelData.playsSuccessCount,
         playsNumber = LevelData.playsCount,
         levelName = LevelData.name,
         numberOfStars = LevelData.popularity,
         creatorName = LevelData.authorName,
         creationDate = string.Empty + LevelData.createDate.ToShortDateString(),
         successRate = LevelData.difficulty,
         screenshot = levelPicture.sprite,
         index = index,
         nbVote = LevelData.score.nbVote
       };
       Singleton<PlayMenu>.Instance.levelData = LevelData;
       Singleton<PlayMenu>.Instance.levelInfo.InitContent(temp);
       Singleton<SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClick, transform.position);
     });

    transform.localScale = Vector3.one;
  }

  /// <summary>
  /// Fills the level popin the same way as a click, without the vote count, after hiding the
  /// loader.
  /// </summary>
  void CallbackLoadLevel(object dataFromServer, int errorCode = -1)
  {

    Loader.Disable();

    Singleton<PlayMenu>.Instance.levelInfo.SetModeVisible();
    ControllerSystem.Instance.SetPlayPopinLevel();
    PopinLevelInfo.PopinLevelInfoData temp = new PopinLevelInfo.PopinLevelInfoData
    {
      bestTimeInS = LevelData.bestTime,
      bestTimePlayerName = LevelData.bestTimeAuthorName,
      successNumber = LevelData.playsSuccessCount,
      playsNumber = LevelData.playsCount,
      levelName = LevelData.name,
      numberOfStars = LevelData.popularity,
      creatorName = LevelData.authorName,
      creationDate = string.Empty + LevelData.createDate.ToShortDateString(),
      successRate = LevelData.difficulty,
      screenshot = levelPicture.sprite,
      index = index
    };
    Singleton<PlayMenu>.Instance.levelData = LevelData;
    Singleton<PlayMenu>.Instance.levelInfo.InitContent(temp);
  }

  public void LoadFromlevelData(Renvevo.Level.LevelData val_levelData, int index)
  {
    this.index = index;
    // The default picture is set first so that it shows until the level's own picture arrives.
    levelPicture.sprite = defaultThumbnail;
    // Exactly one mark shows: the chest when the last reward date is before today, the check from
    // today on; a reward received yesterday shows the chest.
    chestPicto.gameObject.SetActive(val_levelData.score.lastRewardDate < System.DateTime.Today);
    checkedPicto.gameObject.SetActive(val_levelData.score.lastRewardDate >= System.DateTime.Today);
    LevelData = val_levelData;
    levelName.text = val_levelData.name;
    authorName.text = val_levelData.authorName;
    grade.changeGrade(val_levelData.popularity);
    StartCoroutine(LoadLevelPicture());
  }

  IEnumerator LoadLevelPicture()
  {
    System.String imageName = "thumbnail_" + LevelData.iD.ToString() + ".png";
    // The cache is keyed by the id alone, while the downloaded file is named thumbnail_ plus the
    // id plus .png.
    if (Singleton<PlayMenu>.Instance.ImagePool.ContainsKey(LevelData.iD.ToString()))
    {
      levelPicture.sprite = Singleton<PlayMenu>.Instance.ImagePool[LevelData.iD.ToString()];
    }
    else
    {
      Renvevo.Api.ApiConnection.LevelDownloadImage(imageDownloadUrl + imageName, levelPicture, this, null);
    }
    yield return null;
  }

  public void CallbackDownloadImage(Sprite thumbnailImage)
  {
    // The latest download of a level's picture is kept.
    if (levelPicture.sprite != null)
    {
      Singleton<PlayMenu>.Instance.ImagePool[LevelData.iD.ToString()] = thumbnailImage;
    }
  }

  public void OnPointerEnter(PointerEventData eventData)
  {

    // Highlighting is handed to the ButtonsManager on the same object.
    GetComponent<ButtonsManager>().overHighLight();
  }

  public void OnPointerExit(PointerEventData eventData)
  {
    GetComponent<ButtonsManager>().exitHighLight();
  }
}
