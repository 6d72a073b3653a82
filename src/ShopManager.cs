/*
 * Runs the shop popup as a singleton. OpenShop requests pay-bundle prices and the chest list from
 * the server, shows a category, opens the popup behind a loader and locks the camera; the chest
 * callback then fills the chest texts, and CloseShop releases the camera. Chests are bought
 * through OpenChest or OpenChestWithHard, which check the profile's currencies before calling the
 * server. Gem bundles go through Steam or the mobile store, and a Steam authorization is confirmed
 * with the server before ShowTransactionFeedback reloads the profile and reports to analytics.
 */
using UnityEngine;
using System.Collections.Generic;

using UI = UnityEngine.UI;
using MU = MoreMountains.CorgiEngine;

using Renvevo;
using Renvevo.Api;
using Renvevo.Shop;
using Renvevo.Utilities;

using I2.Loc;
using System;

public class ShopManager : Singleton<ShopManager>
{
	/// <summary>
	/// Values start at 1, so the integers passed to ChangeCategory map to chests 1, adventure 2 and
	/// gems 3.
	/// </summary>
	public enum eCategoryShop
	{
		ID_CHESTCATEGORY = 1,
		ID_ADVENTURECATEGORY,
		ID_GEMCATEGORY
	}

    //Shop Elements
    [System.Serializable]
    public struct ShopCategories
    {
        public GameObject Chest;
        public GameObject ChestIcone;
        public GameObject Adventure;
        public GameObject AdventureIcone;
        public GameObject Gems;
        public GameObject GemsIcone;
    }
    [System.Serializable]
    public struct ShopContent
    {
        public UI.Text TextGainSoftChest;
        public UI.Text TextGainHardChest;
        public UI.Text TextCostSoftChest;
        public UI.Text TextCostHardChest;
        public UI.Text TextChestSoft;
        public UI.Text TextChestHard;
    }
    public ShopContent Content;
    public ShopCategories Categories;

    /// <summary>
    /// These are idInfoChest values looked up through GetChest, and Initialize needs chests 1 and 4
    /// to be present in listChests.
    /// </summary>
    public const int ID_CHEST_SOFT = 1;
    public const int ID_CHEST_HARD = 4;
    public const int ID_CHEST_TUTO_ADVENTURE = 8;

    public const string SUCCESSFUL_TRANSACTION_URL = "/api/ApiPaymentPaypal/confirmTransaction";
    public const string CANCELLED_TRANSACTION_URL = "/api/ApiPaymentPaypal/cancelTransaction";

    public GameObject EmbeddedBrowser;

    public GameObject chestSoftPrefab;
    public GameObject restorePurchasesButton;
    [Header("Popups")]
    public GameObject shop;
    public ChestPopup chestPopup;
    public ChestPopupGain chestPopupGain;
    public GoToHardPopup goToHardPopup;
    public GenericPopup avertissementPopup;
    public GenericPopup BrowserPopup;
    public ComplementWithHardPopup complementWithHardPopup;

    public List<ChestReference> listChests;
    /// <summary>
    /// Set just before a chest request is sent. While it is true, OpenChest returns at once, so
    /// repeated clicks send only one request.
    /// </summary>
    public bool alreadyCallServer;

    [HideInInspector]
    public static bool isWorkshopPayment = false;

    /// <summary>
    /// Static so that StaticBuyHard and ShowTransactionFeedback can tag their analytics events with
    /// the source given to OpenShop.
    /// </summary>
    public static string clickSource;

    void Start()
    {
        // SteamPaymentAuthorized is attached only when a valid Steam client exists at Start.
        if(Main.SteamClient != null && Main.SteamClient.IsValid)
        {          
            Main.SteamClient.MicroTransactions.OnAuthorizationResponse += SteamPaymentAuthorized;
        }

        restorePurchasesButton.SetActive(false);
    }

    public void ChangeCategory(int IDCategory)
    {
        ShopManager.eCategoryShop category = (ShopManager.eCategoryShop)IDCategory;

        // All three panels are hidden and their icons dimmed to half alpha first, so only the
        // chosen panel ends up visible at full alpha.
        Categories.Chest.SetActive(false);
        Categories.Adventure.SetActive(false);
        Categories.Gems.SetActive(false);
        ChangeImageChildrensAlpha(Categories.ChestIcone, 0.5f);
        ChangeImageChildrensAlpha(Categories.AdventureIcone, 0.5f);
        ChangeImageChildrensAlpha(Categories.GemsIcone, 0.5f);

        switch (category)
        {
            case ShopManager.eCategoryShop.ID_CHESTCATEGORY:
                DisplayCategory(Categories.Chest, "Chest", Categories.ChestIcone);
                break;
            case ShopManager.eCategoryShop.ID_ADVENTURECATEGORY:
                DisplayCategory(Categories.Adventure, "Adenture", Categories.AdventureIcone);
                break;
            case ShopManager.eCategoryShop.ID_GEMCATEGORY:
                DisplayCategory(Categories.Gems, "Diamond", Categories.GemsIcone);
                break;
            // An unknown id falls back to the chest panel but, unlike the named cases, sends no
            // analytics event.
            default:
                Debug.LogWarning("Mauvais ID de Catégorie, l'ID de catégorie par defaut à été choisi");
                Categories.Chest.SetActive(true);
                ChangeImageChildrensAlpha(Categories.ChestIcone, 1f);
                break;
        }

		// The click sound plays on every call, including the one made by OpenShop.
		Singleton<MU.SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClick, transform.position);
    }

    private void DisplayCategory(GameObject category, string categoryName, GameObject categoryIcon)
    {
        category.SetActive(true);
        ChangeImageChildrensAlpha(categoryIcon, 1f);

        AnalyticsCustom.sendEvent("Shop", "SelectCategory", string.Empty, -1, new Dictionary<string, object>()
        {
            { "section", categoryName},
            { "source", clickSource }
        });
    }

    private void ChangeImageChildrensAlpha(GameObject go, float alpha)
    {
        // Color is a struct, so each image's color is copied, its alpha changed and the copy
        // assigned back. Alpha 0.5 dims an icon and 1 restores it.
        Color color;
        UI.Image[] Images = go.GetComponentsInChildren<UI.Image>();
        for (int i = 0; i < Images.Length; i++)
        {
            color = Images[i].color;
            color.a = alpha;
            go.GetComponentsInChildren<UI.Image>()[i].color = color;
        }
    }

    public void OpenShop(eCategoryShop categorie, string source = "unknown")
    {
        // Prices arrive later in GetPayBundleInfoCallback and the chest list in
        // CallBackLoadAllChests.
        ApiConnection.Payment.FindAllApiInfoPayBundle(Main.UserData.token, GetPayBundleInfoCallback);
        // Stored before ChangeCategory runs, so its SelectCategory event carries this source.
        clickSource = source;

        var param = new Dictionary<string, object>()
        {
            { "scene" , UnityEngine.SceneManagement.SceneManager.GetActiveScene().name },
            { "source" , clickSource },
            { "state" , Settings.state.ToString() },
        };
        AnalyticsCustom.sendEvent("Shop", "OpenShop", string.Empty, -1, param);
        ChangeCategory( (int)categorie );

        PopUpCameraManager.instance.openPopUp(shop.gameObject);
        Loader.Enable();

        ApiConnection.LoadAllChests(CallBackLoadAllChests);

        // In HOME state the main camera's panning is locked, and in other states the level
        // editor's zoom is locked; CloseShop reverses the same choice.
        if (Settings.state == Settings.State.HOME)
        {
            Camera.main.GetComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2DPanAndZoom>().AllowPan = false;
        }else
        {
            Renvevo.Level.LevelEditor.CameraEditInternal.ZoomEnabled = false;
        }
    }

    public void CloseShop()
    {  
        PopUpCameraManager.instance.closePopUp(shop.gameObject);
        // Closing hands input back to the controller system and clears the UI selection.
        Singleton<ControllerSystem>.Instance.ChangeState(true);
        Singleton<ControllerSystem>.Instance.EvtSys.SetSelectedGameObject(null);

        if (Settings.state == Settings.State.HOME)
        {  
            Camera.main.GetComponent<Com.LuisPedroFonseca.ProCamera2D.ProCamera2DPanAndZoom>().AllowPan = true;
        }else
        {
            Renvevo.Level.LevelEditor.CameraEditInternal.ZoomEnabled = true;
        }
    }

    public void CallBackLoadAllChests(object pListChests, int errorCode = -1)
    {
        // The popup is shown and the loader hidden even when the response is null, which leaves
        // the previous chest list and texts unchanged.
        shop.SetActive(true);

        Loader.Disable();

		if(pListChests == null)
			return;
        
		// The response must be a ChestReference array, or the cast throws.
		ChestReference[] chestsTab = (ChestReference[])pListChests;
        listChests = new List<ChestReference>(chestsTab);


        Initialize();
        // The chest tutorial starts only when a TutoShop instance exists, and only after the texts
        // are filled.
        if (TutoShop.instance != null)
        {
            TutoShop.instance.LaunchTutoChest();
        }
    }

    public ChestReference GetChest(int IDChest)
    {
        // List.Find returns null when no chest has the id.
        ChestReference chest = listChests.Find(x => x.idInfoChest == IDChest);
        return chest;
    }

    private void Initialize()
    {
        Content.TextCostHardChest.text = GetChest(ID_CHEST_HARD).costHardCurrency.ToString();
        Content.TextCostSoftChest.text = GetChest(ID_CHEST_SOFT).costSoftCurrency.ToString();
        // The gain text is the chest's element count followed directly by the localized label.
        Content.TextGainHardChest.text = GetChest(ID_CHEST_HARD).elements.Count + LocalizationManager.GetTermTranslation("LABEL_ELEMENTS_CREATION");
        Content.TextGainSoftChest.text = GetChest(ID_CHEST_SOFT).elements.Count + LocalizationManager.GetTermTranslation("LABEL_ELEMENTS_CREATION");
    }

    public void OpenChest(bool isChestHard, bool isTuto = false)
    {
        if(alreadyCallServer)
            return;

        // The tutorial chest is requested with no currency check and no loader.
        if (isTuto && !alreadyCallServer)
        {
            alreadyCallServer = true;
            // OpenChest's second argument is the hard currency added to the payment: 0 for plain
            // purchases, while OpenChestWithHard passes its amount.
            ApiConnection.OpenChest(ID_CHEST_TUTO_ADVENTURE, 0, chestPopup.OpenCurrentChest);
        }
        else if(isChestHard)
        {
            // 4 and 1 in these checks are the same ids as ID_CHEST_HARD and ID_CHEST_SOFT.
            if (GetChest(4).costHardCurrency > Main.UserData.profile.hardCurrency)
            {
                // Without enough gems, the chest popup is replaced by the popup that leads to
                // buying gems, and controller navigation switches with it.
                PopUpCameraManager.instance.closePopUp(chestPopup.gameObject);
                PopUpCameraManager.instance.openPopUp(goToHardPopup.gameObject);
                ControllerSystem.Instance.SetShopGoToHard();
            }
            else
            {
                alreadyCallServer = true;
                Loader.Enable();
                ApiConnection.OpenChest(ID_CHEST_HARD, 0, chestPopup.OpenCurrentChest);
            }
        }
        else
        {
            if (GetChest(1).costSoftCurrency > Main.UserData.profile.softCurrency)
            {
                PopUpCameraManager.instance.closePopUp(chestPopup.gameObject); 
                // The complement popup is built with the gold shortfall, so a cost of 500 against
                // 320 gold gives 180.
                complementWithHardPopup.BuildPopup(GetChest(1).costSoftCurrency - Main.UserData.profile.softCurrency);
                PopUpCameraManager.instance.openPopUp(complementWithHardPopup.gameObject); 
                ControllerSystem.Instance.SetShopComplement();
            }
            else
            {
                alreadyCallServer = true;
                Loader.Enable();
                ApiConnection.OpenChest(ID_CHEST_SOFT, 0, chestPopup.OpenCurrentChest);
            }
        }
    }

    /// <summary>
    /// Opens the soft chest, paying the missing gold with hardCurrency gems when the player has them.
    /// </summary>
    public void OpenChestWithHard(int hardCurrency)
    {
        // If the requested gems exceed the balance, the go-to-hard popup replaces the complement
        // popup. Otherwise the soft chest is requested with those gems, without the
        // alreadyCallServer guard or the loader.
        if(hardCurrency > Main.UserData.profile.hardCurrency)
        {
            PopUpCameraManager.instance.closePopUp(complementWithHardPopup.gameObject);
            PopUpCameraManager.instance.openPopUp(goToHardPopup.gameObject);
            ControllerSystem.Instance.SetShopGoToHard();
        }
        else
        {
            ApiConnection.OpenChest(ID_CHEST_SOFT, hardCurrency, chestPopup.OpenCurrentChest);
        }
    }

    /// <summary>
    /// Kept for the ElementBought event in ShowTransactionFeedback, and stays -1 until a purchase
    /// is started.
    /// </summary>
    static int currentBundleId = -1;
    public void BuyHard(int bundleId)
    {
        StaticBuyHard(bundleId);
    }

    public static void StaticBuyHard(int bundleId)
    {
        currentBundleId = bundleId;

        var param = new Dictionary<string, object>()
        {
            { "name" , "hard currency" },
            { "bundleId" , bundleId.ToString() },
            { "source" , clickSource }
        };
        AnalyticsCustom.sendEvent("Shop", "ElementClicked", string.Empty, -1, param);

        // The language code is cut to its first two letters in upper case, so "fr-FR" becomes
        // "FR"; a null or empty code falls back to "EN".
        string countryCode = I2.Loc.LocalizationManager.CurrentLanguageCode;
        if(!string.IsNullOrEmpty(countryCode))
            countryCode = countryCode.Substring(0, 2).ToUpper();

        if (string.IsNullOrEmpty(countryCode))
            countryCode = "EN";
        
        // Steam takes priority over the mobile store when both apply.
        if(Main.SteamClient != null && Main.SteamClient.IsValid)
        {
            ApiConnection.Payment.CreateNewPayment(Main.UserData.token, bundleId.ToString(), "SteamPayment", countryCode);
        }
        else if (Singleton<MobileHelper>.Instance.IsPlatformMobile()) 
        {
            Singleton<MobileIAPManager>.Instance.BuyConsumable(bundleId);
        }
        else
        {
            Debug.Log("Not possible on unity editor");
            // Platforms with neither Steam nor a mobile store only get a toast.
            Singleton<ToastManager>.Instance.ShowToast("AVAILABLE SOON!", 2);
        }
    }

    private List<ApiConnection.Payment.Data> shopBundle;

    private void GetPayBundleInfoCallback(object dataFromServer, int errorCode = -1)
    {
		if(dataFromServer == null)
			return;
        
		// The list is stored so that UpdateBundleInfos can index it by child position.
		shopBundle = (List<ApiConnection.Payment.Data>)dataFromServer;
        UpdateBundleInfos();
    }

    void UpdateBundleInfos()
    {
        string price;
        // Only a USD code selects dollar values and symbol. Every other code shows euro values,
        // with the symbol appended after the number.
        string currencyCode = GetISOCurrencySymbol();
        string symbol;
        switch (currencyCode)
        {
            case "USD": symbol = "$"; break;
            default: symbol = "€"; break;
        }

        // The first six children of the gems panel are walked, and child i is paired with
        // shopBundle[i], so the child order must match the server's bundle order. A child named
        // Title is skipped along with its bundle entry.
        for (int i = 0; i < 6; i++)
        {
            if (Categories.Gems.transform.GetChild(i).name == "Title")
                continue;

            
            Transform bundle = Categories.Gems.transform.GetChild(i);

            if (!Singleton<MobileHelper>.Instance.IsPlatformMobile())
            {
                switch (currencyCode)
                {
                    case "USD": price = shopBundle[i].valueUSD + symbol; break;
                    default: price = shopBundle[i].valueEUR + symbol; break;
                }
            }
            else
            {
                // On mobile the store's localized price string is used, with bundle ids counted
                // from 1, so child 0 asks for bundle 1.
                price = Singleton<MobileIAPManager>.Instance.GetBundleLocalPriceString( i + 1);
            }
            // The total comes from the bundle's currency grant, while the base and bonus gems fill
            // the split labels.
            int nbTotalGems = shopBundle[i].currencyBundle.hardCurrency;
            SetGemsItemInfo(bundle, price, nbTotalGems, shopBundle[i].nbGems, shopBundle[i].nbBonusGems);
        }
    }

    private void SetGemsItemInfo(Transform bundle, string price, int nbTotalGems, int nbGems, int nbBonusGems)
    {
        bundle.Find("Background/Button/Text").gameObject.GetComponent<UI.Text>().text = price;
        bundle.Find("Background/HardGainGroup/HardCurrencyGain").gameObject.GetComponent<UI.Text>().text = "" + nbTotalGems;
        // The base and bonus labels may be absent from a bundle item, and missing ones are
        // skipped.
        Transform gemsText = bundle.Find("Background/HardGainGroup/Bonus/HardCurrencyGainTextWhite");
        if (gemsText != null)
        {
            gemsText.GetComponent<UI.Text>().text = "" + nbGems;
        }

        Transform bonusText = bundle.Find("Background/HardGainGroup/Bonus/HardCurrencyGainTextBonus");;
        if (bonusText != null)
        {
            bonusText.GetComponent<UI.Text>().text = "+ " + nbBonusGems;
        }
    }

    private string GetISOCurrencySymbol()
    {
        string symbol = PreciseLocale.GetCurrencyCode();
        return symbol;
    }


    void InitPaypalPaymentCallback(object userDataFromServer, int errorCode = -1)
    {
		if(userDataFromServer == null)
			return;
        
		// A non-null response opens the browser popin and activates the embedded browser.
		PopupManager.instance.OpenPersonalPopin(BrowserPopup.GetComponent<GenericPopup>());
        EmbeddedBrowser.SetActive(true);
    }

    void ConfirmPaymentCallback(object userDataFromServer, int errorCode = -1)
    {
		if(userDataFromServer == null)
			return;

        // Only a non-null confirmation produces feedback; a null one shows no toast and sends no
        // event.
        ShowTransactionFeedback(true);
    }

    void SteamPaymentAuthorized(bool authorized, int appId, ulong orderId)
    {
        if(authorized)
        { 
            // The Steam order id is sent to the server as text, and an unauthorized response is
            // only logged.
            ApiConnection.Payment.ConfirmSteamTransaction(Main.UserData.token, orderId.ToString(), ConfirmPaymentCallback);
        }

        Debug.Log("authorized:" + authorized + "appId" + appId + "orderId" + orderId);
    }

    void ShowTransactionFeedback(bool success)
    {
        if (success)
        {
            // Reloading the profile refreshes the displayed balances after the purchase.
            Main.LoadProfile(null);
            Singleton<ToastManager>.Instance.ShowToast("transaction successful!", 2);
            
            if(isWorkshopPayment)
            {
                WorkshopPromoPopup.instance.goBuyEpicChest();
            }
        }
        else
        {
            Singleton<ToastManager>.Instance.ShowToast("transaction cancelled or failed", 2);
        }

        // ElementBought is sent for both outcomes, carrying the bundle id from the last
        // StaticBuyHard call.
        var param = new Dictionary<string, object>()
        {
            { "bundleId" , currentBundleId },
            { "source" , clickSource },
            { "success" , success ? "true" : "false" }
        };
        AnalyticsCustom.sendEvent("Shop", "ElementBought", string.Empty, -1, param);
    }

    public static bool IsVisible()
    {
        // This is the shop object's own active flag, so it reads true even when a parent is
        // inactive.
        return Singleton<ShopManager>.Instance.shop.gameObject.activeSelf;
    }
}

public class ShopPopup : MonoBehaviour
{
    /// <summary>
    /// Classic, Legendary and TutoAdventure share the numbers of ShopManager's ID_CHEST_SOFT,
    /// ID_CHEST_HARD and ID_CHEST_TUTO_ADVENTURE.
    /// </summary>
    public enum ChestType
    {
        Classic = 1,
        Legendary = 4,
        TutoAdventure = 8,
        Tutorial = 426
    }
}
