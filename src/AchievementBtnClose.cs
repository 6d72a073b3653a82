/*
 * Binds this button's click to MenuManagerGlobal.GoBack, and binds it again each time the object
 * is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementBtnClose : MonoBehaviour
{
    MenuManagerGlobal menuManagerGlobal;

    void OnEnable()
    {
        menuManagerGlobal = GameObject.Find("MenuManagerGlobal").GetComponent<MenuManagerGlobal>();
        if (menuManagerGlobal == null)
            Debug.LogError("MenuManagerGlobal is not to be found");

        Button b = GetComponent<Button>();
        // Clearing first stops repeated enables from stacking duplicate GoBack listeners.
        b.onClick.RemoveAllListeners();

        b.onClick.AddListener(() =>
        {
            menuManagerGlobal.GoBack();
        });
    }
}
