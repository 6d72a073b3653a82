/*
 * Shows one level thumbnail. LoadFromLevelData sets the name and the default picture, then a
 * coroutine swaps in a sprite from PlayMenu's ImagePool when one is stored under the level id as a
 * string. CallbackDownloadImage adds a downloaded sprite to that pool under the same key.
 */
using Renvevo;
using Renvevo.Level;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DailyThumbnail : MonoBehaviour
{
    public LevelData LevelData { get; private set; }

    public Text levelName;
    public Image levelPicture;
    public GameObject Prize;
    public GameObject Stars;
    private int index;
    public Sprite defaultThumbnail;

    public void LoadFromLevelData(LevelData val_levelData)
    {
        levelPicture.sprite = defaultThumbnail;
        LevelData = val_levelData;
        levelName.text = val_levelData.name;

        StartCoroutine(LoadLevelPicture());
    }

    IEnumerator LoadLevelPicture()
    {
        //Load thumbnail image already downloaded
        if (Singleton<PlayMenu>.Instance.ImagePool.ContainsKey(LevelData.iD.ToString()))
        {
            levelPicture.sprite = Singleton<PlayMenu>.Instance.ImagePool[LevelData.iD.ToString()];
        }
        yield return null;
    }
    /// <summary>
    /// Stores the sprite in the pool for later thumbnails but does not assign it to this
    /// thumbnail's picture.
    /// </summary>
    public void CallbackDownloadImage(Sprite thumbnailImage)
    {
        if (levelPicture.sprite != null)
        {
            Singleton<PlayMenu>.Instance.ImagePool.Add(LevelData.iD.ToString(), thumbnailImage);
        }
    }
}
