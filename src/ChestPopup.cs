/*
 * Drives the chest purchase popup and the reporting of opened chests. OpenPopup picks a chest id
 * from the tutorial state or the hard flag, logs a click event and calls BuildPopup, which swaps
 * in the matching chest image, price, title, colour, reward panel and buy action. The buy action
 * asks ShopManager to open the chest. OpenCurrentChest is shaped as a server callback: it frees
 * ShopManager for the next call, describes the received contents for analytics and hands them,
 * with the chest type kept from OpenPopup, to the gain popup.
 */
using DarkTonic.MasterAudio;
using Renvevo;
using Renvevo.Shop;
using I2.Loc;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ChestPopup : ShopPopup
{
    #region Declarations

    [Header("Contents")]
    public Text gainText;
    public Text costText;
    public Image currencyImage;
    public Text NameChest;
    public GameObject ChestImage;
    public Button btnBuy;

    #region rewards
    public Color colorBasic;
    public Color colorLegendary;
    public GameObject classicReward;
    public GameObject legendaryReward;
    #endregion

    [Header("Currencies")]
    public Sprite softCurrencyImage;
    public Sprite hardCurrencyImage;

    [Header("ImageChest")]
    public GameObject chestSoftPrefab;
    public GameObject chestHardPrefab;

    [HideInInspector]
    public ShopPopup.ChestType chestType;

    [HideInInspector]
    public Chest currentChest;
    #endregion

    [HideInInspector]
    public void BuildPopup(int chestID)
    {
        // Listeners are cleared first so repeated builds do not stack several purchase actions on
        // one button.
        btnBuy.onClick.RemoveAllListeners();

        var theChest = Renvevo.Singleton<ShopManager>.Instance.GetChest(chestID);
        // The id is cast to the enum, so the switch only takes a branch when the id equals a
        // ChestType value.
        chestType = (ShopPopup.ChestType)chestID;

        //mise a jour des images et des texts
        for (int i = 0; i < ChestImage.transform.childCount; i++)
        {
            // Destroy takes effect at frame end, so the children stay in place while this index
            // loop walks them.
            Destroy(ChestImage.transform.GetChild(i).gameObject);
        }


        switch (chestType)
        {
            case ShopPopup.ChestType.TutoAdventure:
            case ShopPopup.ChestType.Classic:

                currencyImage.sprite = softCurrencyImage;
                var chestSoft = Instantiate(chestSoftPrefab);
                chestSoft.transform.SetParent(ChestImage.transform);
                chestSoft.transform.localScale = Vector3.one;
                // The zero offsets stretch the new chest image to fill its container.
                chestSoft.GetComponent<RectTransform>().localPosition = Vector3.zero;
                chestSoft.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                chestSoft.GetComponent<RectTransform>().offsetMin = Vector2.zero;

                costText.text = theChest.costSoftCurrency.ToString();
                NameChest.text = LocalizationManager.GetTermTranslation("LABEL_GET_CHEST_SOFT");


                //on ajoute la fonction de clic sur le bouton acheter
                btnBuy.onClick.AddListener(delegate
                {
                    // The tutorial chest shares the soft-currency path; the second argument tells
                    // ShopManager whether it is the tutorial one.
                    Singleton<ShopManager>.Instance.OpenChest(false, chestType == ChestType.TutoAdventure);

                });


                this.NameChest.color = this.colorBasic;

                this.classicReward.SetActive(true);
                this.legendaryReward.SetActive(false);

                break;

            case ShopPopup.ChestType.Legendary:

                currencyImage.sprite = hardCurrencyImage;
                var chestHard = Instantiate(chestHardPrefab);
                chestHard.transform.SetParent(ChestImage.transform);
                chestHard.transform.localScale = Vector3.one;
                chestHard.GetComponent<RectTransform>().localPosition = Vector3.zero;

                chestHard.GetComponent<RectTransform>().offsetMax = Vector2.zero;
                chestHard.GetComponent<RectTransform>().offsetMin = Vector2.zero;

                costText.text = theChest.costHardCurrency.ToString();
                NameChest.text = LocalizationManager.GetTermTranslation("LABEL_GET_CHEST_HARD");


                //on ajoute la fonction de clic sur le bouton acheter
                btnBuy.onClick.AddListener(delegate
                {
                    Singleton<ShopManager>.Instance.OpenChest(true, false);
                });

                this.NameChest.color = this.colorLegendary;

                this.classicReward.SetActive(false);
                this.legendaryReward.SetActive(true);

                break;
        }
    }
    /// <summary>
    /// Cleared on the first accepted OpenPopup call; while false, further calls do nothing.
    /// </summary>
    public bool canOpenChest = true;
	public void OpenPopup(bool isHard)
    {
        if (canOpenChest)
        {
			canOpenChest = false;
			Dictionary<string, object> eventParams = new Dictionary<string, object>();

			// check which chest to open
			Singleton<ControllerSystem>.Instance.SetShopChest();
			// The tutorial chest (id 8) takes priority over the hard flag when the shop tutorial
			// has not started and the learning island view is showing.
			if (Main.UserData.profile.shopTutorialStep == 0 && MainSceneGuiManager.instance != null && MainSceneGuiManager.instance.IlesLearn.activeSelf)
			{
				eventParams.Add("name", "CHEST SOFT");
				// The price logged for analytics is read from the same chest id that BuildPopup
				// will display.
				eventParams.Add("price", Singleton<ShopManager>.Instance.GetChest(8).costSoftCurrency);
				// BuildPopup sets chestType again from the id cast, so the ids 8, 4 and 1 used
				// here must match these enum values.
				chestType = ChestType.TutoAdventure;
				BuildPopup(8);
			}
			else if (isHard == true)
			{
				eventParams.Add("name", "CHEST HARD");
				eventParams.Add("price", Singleton<ShopManager>.Instance.GetChest(4).costHardCurrency);
				chestType = ChestType.Legendary;
				BuildPopup(4);
			}
			else
			{
				eventParams.Add("name", "CHEST SOFT");
				eventParams.Add("price", Singleton<ShopManager>.Instance.GetChest(1).costSoftCurrency);
				chestType = ChestType.Classic;
				BuildPopup(1);
			}

			AnalyticsCustom.sendEvent("Shop", "ElementClicked", string.Empty, -1, eventParams);
			PopUpCameraManager.instance.openPopUp(gameObject);
        }
        
		
	}

	/// <summary>
	/// The argument is an object plus error code so this can serve as an API callback; a non-null
	/// value must be a Chest.
	/// </summary>
	public void OpenCurrentChest(object pChest, int errorCode = -1)
	{
		// Reset before the null check, so a failed reply still allows a new server request.
		Singleton<ShopManager>.Instance.alreadyCallServer = false;
		if (pChest == null)
		{
			Debug.LogWarning("Chest is null");
			// The loader is hidden on both the failure and success paths.
			Loader.Disable();
			return;
		}
		currentChest = (Chest)pChest;

		string contenu = string.Empty;
		for (int i = 0; i < currentChest.elements.Count; i++)
		{
			// Flattens the nested level object collections and takes the first whose parent brick
			// id equals the element's info element id.
			var levelObject = Renvevo.Main.LevelObject.SelectMany(l => l).FirstOrDefault(x => x.idBrickParent == currentChest.elements[i].api_infoElement_idInfoElement);
			if (levelObject == null)
			{
				Debug.LogWarning("levelObject == null");
				continue;
			}
			if (currentChest.elements[i] == null)
			{
				Debug.LogWarning("currentChest.elements[" + i + "] == null");
				continue;
			}
			// Each entry reads "name : quantity"; a separator follows every element except the
			// last.
			contenu += levelObject.readableName + " : " + currentChest.elements[i].quantity;
			if (i < currentChest.elements.Count - 1) contenu += ", ";
		}

		string customization = string.Empty;
		for (int i = 0; i < currentChest.customizationObjects.Count; i++)
		{
			// Customizations are matched to the global catalogue by id and only their names are
			// reported.
			var customizationObject = Main.allCustomizationObjects.Find(x => x.id == currentChest.customizationObjects[i].id);
			if (customizationObject == null)
			{
				Debug.LogWarning("customizationObject == null");
				continue;
			}
			if (currentChest.customizationObjects[i] == null)
			{
				Debug.LogWarning("currentChest.customizationObjects[" + i + "] == null");
				continue;
			}
			customization += customizationObject.name;
			if (i < currentChest.customizationObjects.Count - 1) customization += ", ";
		}

		Dictionary<string, object> eventParams = new Dictionary<string, object>
		{
			{ "content", contenu },
			{ "customizations", customization },
			{ "nameChest", currentChest.keyName },
			{ "idChest", currentChest.ID },
			{ "hardCurrency", currentChest.hardCurrency },
			{ "softCurrency", currentChest.softCurrency }
		};
		AnalyticsCustom.sendEvent("Shop", "OpenChest", string.Empty, -1, eventParams);

		Loader.Disable();
        // Passes the chest type stored when the popup was opened, not one read from the received
        // chest.
        Singleton<ShopManager>.Instance.chestPopupGain.OpenPopup(currentChest.elements, currentChest.customizationObjects, chestType);

	}
}
