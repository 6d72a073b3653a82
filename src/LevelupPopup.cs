/*
 * Level-up popup reached through a static instance set in Awake. It is shown and hidden by
 * enabling its Canvas. OnAttachToPopupManager moves the manager's levelUpPopup under the manager
 * at local zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelupPopup : MonoBehaviour
{
    public static LevelupPopup instance;

    public Text levelText;
    public Text softcurrencyText;
    public Text hardcurrencyText;

    public Text chestText;
    public Image chest;
    public GameObject chestGroup;
    public Sprite woodChestSprite;
    public Sprite ironChestSprite;
    public Sprite goldChestSprite;
    public Sprite legendaryChestSprite;

    void Awake()
    {
        instance = this;
    }

    public void OpenPopup()
    {
        // Only the Canvas is toggled, so the object and its scripts stay active while hidden.
        GetComponent<Canvas>().enabled = true;
    }

    public void ClosePopup()
    {
        GetComponent<Canvas>().enabled = false;
    }

	public void OnAttachToPopupManager()
	{
		PopupManager.instance.levelUpPopup.transform.SetParent(PopupManager.instance.transform);
		PopupManager.instance.levelUpPopup.transform.localPosition = Vector3.zero;
	}
}
