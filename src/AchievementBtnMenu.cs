/*
 * Opens the achievement panel under PopupManager when this button is clicked, after giving the
 * popup canvas a camera if it has none.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementBtnMenu : MonoBehaviour
{
    private GameObject achievementPanel;

    // Use this for initialization
    void Start ()
    {
        // Looked up once by hierarchy path, so the panel must exist at that path when Start runs.
        achievementPanel = GameObject.Find("StaticAcrossScenes/PopupManager/AchievementPanel");

        GetComponent<Button>().onClick.AddListener(() =>
        {
            CallbackAchievement();
        });

    }

    private void CallbackAchievement()
    {
        // Only fills an empty camera slot; a camera that is already assigned is kept.
        if (PopupManager.instance.GetComponent<Canvas>().worldCamera == null)
        {
            PopupManager.instance.GetComponent<Canvas>().worldCamera = Camera.main;
        }
        achievementPanel.SetActive(true);
    }
}
