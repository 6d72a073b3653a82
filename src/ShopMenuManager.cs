/*
 * Builds and runs a shop screen that sells items in six sections, one panel per PanelType. Awake
 * makes the instance a singleton, puts translated titles into TitlesPanels and creates every
 * section panel. The Build methods then fill each panel's sellingContainer with one prefab per
 * data entry, and link each button to a popup or to PaymentManager. Build methods can only run
 * after Awake, because they read panels from listPanel. Two coroutines drive the currency HUD: one
 * counts the displayed amounts up over 60 frames and one scales the currency icons up and back.
 * ShowShop and HideShop open and close the screen, switch camera panning and set the scroll
 * position.
 */
using Renvevo;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using UnityEngine.UI;
using AWSCore.Account;
using AWS.CognitoIdentity;
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine.Events;
using System.Linq;
using System.Globalization;

public class ShopMenuManager : MonoBehaviour{


    /// <summary>
    /// Filled once by SetAllPanel with one SellPartPanel per PanelType value, so every enum value
    /// is a key. The Build methods and DestroyAllPanel look panels up here without checking that
    /// the key exists.
    /// </summary>
    public Dictionary<PanelType, SellPartPanel> listPanel = new Dictionary<PanelType, SellPartPanel>();

    /// <summary>
    /// Copies the localized titles when SetAllPanel runs, so titles changed later in TitlesPanels
    /// do not reach it.
    /// </summary>
    private Dictionary<PanelType, string> panelToTitle;


    [Header("Shop build")]
    public GameObject panelPrefab;
    public GameObject panelContainer;
    public RectTransform headerTransform;

    public RectTransform scrollTransform;
    public ScrollRect scroll;
    public GainData currentGainData;

    [System.Serializable]
    public struct IconePrefabs {
        public GameObject PrefabChest;
        public GameObject PrefabDiamond;
        public GameObject PrefabLevel;
        public GameObject PrefabObjectShop;
        public GameObject PrefabGold;
        public GameObject PrefabTresorChest;
    }

    [System.Serializable]
    public struct TitlePerPanel {
        public string chest_title;
        public string diamond_title;
        public string levelslot_title;
        public string object_title;
        public string gold_title;
        public string treasure_title;
    }

    /// <summary>
    /// Prefix for Resources.Load sprite paths, so an entry named "x" loads "Ui/shop/x".
    /// </summary>
    float dayTimer;

    public enum PanelType {
        MY_CHEST ,
        OBJECTS,
        TREASURE_CHEST,
        DIAMONDS,
        LEVEL_SLOT,
        GOLD
    }

    bool canShow = false;
    public TitlePerPanel TitlesPanels;
    public IconePrefabs Prefabs;
    private string imagesPath = "Ui/shop/";

    [Header("Popus")]
    public TresorChestPopup tresorChestPopup;
    public ChestPopup chestPopup;
    public GoldPopup goldPopup;
    public LevelPopup levelPopup;
    public ObjectPopup objectPopup;
    public ChestPopupGain chestPopupGain;
    public DiamondPopupGain diamondPopupGain;
    public GenericPopup noMoneyPopup;

    [Header("Player")]
    public Text playerHardCurrency;
    public Text playerSoftCurrency;

    /// <summary>
    /// The currency amounts shown in the HUD. They can lag behind the profile while AnimCurrencies
    /// runs, and IncrementPlayerCurrency clamps them to the profile.
    /// </summary>
    public int nbCurrentSoftCurrency = 0;
    public int nbCurrentHardCurrency = 0;

    /// <summary>
    /// Set while AnimCurrencies runs. HideShop resets it because StopAllCoroutines ends the
    /// coroutine before it can clear the flag.
    /// </summary>
    public bool alreadyAnimated = false;
    /// <summary>
    /// True from the start of HideShop until 0.1 seconds later.
    /// </summary>
    public bool hiding = false;
    public float speedAnimBump;
    public Transform targetSoftCurrency;
    public Transform targetHardCurrency;


    public static ShopMenuManager instance;
    public float topPosition;

    /// <summary>
    /// Multipliers passed to SetAnchorPosition(float) by GoToCurrencies, so the hard and soft
    /// currency sections are reached at different scroll offsets.
    /// </summary>
    public float softPosition = 1.25f;
    public float hardPosition = 0.85f;
    public float levelPosition = 1.15f;


    /// <summary>
    /// A second instance removes only this component, not its GameObject, and returns before it can
    /// replace the static instance. The titles have to be translated before SetAllPanel, because
    /// that method copies them into panelToTitle, and any values set in the inspector are
    /// overwritten here.
    /// </summary>
    protected void Awake()
    {
        if (instance != null)
        {
            Destroy(this);
            return;
        }
        instance = this;
        currentGainData = new GainData();
        TitlesPanels.chest_title = LocalizationManager.GetTermTranslation("LABEL_MY_CHESTS");
        TitlesPanels.diamond_title = LocalizationManager.GetTermTranslation("LABEL_DIAMONDS");
        TitlesPanels.gold_title = LocalizationManager.GetTermTranslation("LABEL_GOLD");
        TitlesPanels.levelslot_title = LocalizationManager.GetTermTranslation("LABEL_LEVELS");
        TitlesPanels.object_title = LocalizationManager.GetTermTranslation("LABEL_ITEMS");
        TitlesPanels.treasure_title = LocalizationManager.GetTermTranslation("LABEL_TREASURES");

        scroll.scrollSensitivity = Settings.speedScroll;

        SetAllPanel();

    }

    /// <summary>
    /// Fills only the treasure chest, diamond and gold panels, from lists held by the ShopSecure
    /// component on the same GameObject. With refreshHUD true, the counters are reset to the
    /// profile amounts, but the HUD text is not rewritten here.
    /// </summary>
    public void BuildShop(bool refreshHUD)
    {
        BuildShopTresorChests(GetComponent<ShopSecure>().listShopTresorChest);
        BuildShopDiamonds(GetComponent<ShopSecure>().listShopDiamond);
        BuildShopGold(GetComponent<ShopSecure>().listShopGold);

        if(refreshHUD)
            SetPlayerCurrency(Main.UserData.profile);
    }

    /// <summary>
    /// Creates the panels in enum declaration order: MY_CHEST, OBJECTS, TREASURE_CHEST, DIAMONDS,
    /// LEVEL_SLOT, GOLD. InitContent's flag is true only for OBJECTS. Calling this a second time
    /// would throw on listPanel.Add, because the keys already exist.
    /// </summary>
    void SetAllPanel()
    {
        panelToTitle = new Dictionary<PanelType, string>
        {
            { PanelType.DIAMONDS, TitlesPanels.diamond_title },
            { PanelType.GOLD, TitlesPanels.gold_title },
            { PanelType.MY_CHEST, TitlesPanels.chest_title },
            { PanelType.TREASURE_CHEST, TitlesPanels.treasure_title },
          { PanelType.LEVEL_SLOT, TitlesPanels.levelslot_title },
             { PanelType.OBJECTS,TitlesPanels.object_title }
        };

        foreach(PanelType panelType in Enum.GetValues( typeof(PanelType) ) )
        {
            SellPartPanel sellpanel= Instantiate(panelPrefab, panelContainer.transform).GetComponent<SellPartPanel>();
            listPanel.Add(panelType, sellpanel);
            sellpanel.InitContent(panelToTitle[panelType], panelType == PanelType.OBJECTS);

            // Sets the scale to 1 after instantiating under the container, so the panel does not
            // inherit a scale from the container's hierarchy.
            listPanel[panelType].transform.localScale = Vector3.one;
        }
    }

    // comme shop chests est une liste avec un rang, tu vas rechercher la position grace a shopLoction qui va de1  4
    public void BuildShopChests(List<ShopChest> dataChestList)
    {
        GameObject parentPanel = listPanel[PanelType.MY_CHEST].sellingContainer;

        // on rÃ©cupÃ¨re la liste des coffres de l'utilisateur
        List<ShopChest> shopChestList = new List<ShopChest>();
        if (dataChestList != null)
        {
            //on vire les coffres dÃ©jÃ  ouverts pour les avoir dans la cinÃ©matique
            for (int i = dataChestList.Count-1; i >= 0; i--)
            {
                if (dataChestList[i].state == 3)
                {
                    Debug.Log("remove");
                    dataChestList.RemoveAt(i);
                }
            }

            // Builds four slots. shopLocation 1 to 4 maps to index 0 to 3, so a chest at location
            // 2 fills slot 1. A location outside 1 to 4 throws ArgumentOutOfRangeException, and a
            // second chest with the same location replaces the first one in that slot.
            for (int i = 0; i < 4; i++)
            {
                shopChestList.Add(null);
            }
            for (int i = 0; i < dataChestList.Count; i++)
            {
                shopChestList[dataChestList[i].shopLocation-1] = dataChestList[i];
            }
        }
        else
        {
            for(int i = 0; i < 4; i++)
            {
                shopChestList.Add(null);
            }
        }
        // One icon is made for every slot, even an empty one, so the panel always shows four chest
        // icons.
        for (int i = 0; i < shopChestList.Count; i++)
        {
            GameObject newIcon = Instantiate(Prefabs.PrefabChest);
            
            if (shopChestList[i] != null && shopChestList[i].type != 0)
            {

                ShopChestContent content = null;
                    // Types 6, 7 and 8 map to the three static chest contents on ShopSecure. Any
                    // other non-zero type logs an error and passes null content to setElement.
                    switch (shopChestList[i].type)
                    {
                        case 6:
                            content = ShopSecure.travelerChest;
                            break;
                        case 7:
                            content = ShopSecure.adventurerChest;
                            break;
                        case 8:
                            content = ShopSecure.explorerChest;
                            break;
                        default:
                            Debug.LogError("Mauvaise assignation de type pour un ShopChest");
                            break;
                    }
                newIcon.GetComponent<PrefabShopChest>().setElement(shopChestList[i], content);
                
                // ChestPopup builds only from an info-chest id, which a shop chest slot does not carry.
                newIcon.GetComponent<Button>().onClick.AddListener(() =>
                {
                    PopupManager.instance.OpenPersonalPopin(chestPopup.GetComponent<GenericPopup>());
                });
            }
            else
            {
                // A null slot or a type 0 chest is drawn as EMPTY and gets no click listener.
                newIcon.GetComponent<PrefabShopChest>().state = PrefabShopChest.State.EMPTY;
            }
            ResetSizeIcone(newIcon,parentPanel);
        }
    }

    void BuildShopObjects(List<ShopObjectData> listShopObjectData)
    {
        GameObject parentPanel = listPanel[PanelType.OBJECTS].sellingContainer;
        for (int i = 0; i < listShopObjectData.Count; i++)
        {
            GameObject newObject = GameObject.Instantiate(Prefabs.PrefabObjectShop);
            PrefabShopObject newShopObject = newObject.GetComponent<PrefabShopObject>();
         
            newShopObject.setElement(listShopObjectData[i].name, listShopObjectData[i].softCurrency,listShopObjectData[i].asset,listShopObjectData[i].number,listShopObjectData[i].location, listShopObjectData[i].objectID);

          
            newShopObject.components.imageObject.sprite = listShopObjectData[i].asset;

            newShopObject.components.objectName.text = LocalizationManager.GetTermTranslation(listShopObjectData[i].name);

            // Remaining stock is the configured number minus the purchases recorded for that
            // location. For example, with a stock of 3 and 3 bought, diff is 0 and the item shows
            // as sold out with no click listener.
            int diff = listShopObjectData[i].number - ServerUtilities.GetNbShopObjectBought(listShopObjectData[i].location);

            if (diff > 0)
            {
                newShopObject.components.soldOut.SetActive(false);
                newShopObject.components.softCurrencyGroup.SetActive(true);
                newShopObject.components.softCurrencyPrice.text = DisplayTools.ConvertNumberFormat(listShopObjectData[i].softCurrency);
                // The lambda captures newObject, which is declared inside the loop, so each button
                // opens the popup for its own item.
                newObject.GetComponent<Button>().onClick.AddListener(() =>
                {
                    objectPopup.BuildPopup(newObject.GetComponent<PrefabShopObject>());
                    PopupManager.instance.OpenPersonalPopin(objectPopup.GetComponent<GenericPopup>());
                });
            }
            else
            {
                newShopObject.components.soldOut.SetActive(true);
                newShopObject.components.softCurrencyGroup.SetActive(false);
                newShopObject.components.soldOutText.text = LocalizationManager.GetTermTranslation("LABEL_SOLD_OUT");
            }

            ResetSizeIcone(newObject, parentPanel);
        }
    }
    void BuildShopTresorChests(List<ShopTresorChestData> listShopTresorChestData)
    {
        GameObject parentPanel = listPanel[PanelType.TREASURE_CHEST].sellingContainer;

        for (int i = 0; i < listShopTresorChestData.Count; i++)
        {
            GameObject newTresorChest = GameObject.Instantiate(Prefabs.PrefabTresorChest);

            PrefabShopTresorChest tresorChest = newTresorChest.GetComponent<PrefabShopTresorChest>();

            tresorChest.setElement(listShopTresorChestData[i]);

            // Copied into a variable inside the loop so each click handler keeps the data for its
            // own entry rather than reading the loop index.
            ShopTresorChestData lTresorChestData = listShopTresorChestData[i];
            newTresorChest.GetComponent<Button>().onClick.AddListener(() =>
                {
                    tresorChestPopup.BuildPopup(lTresorChestData, tresorChest);
                    PopupManager.instance.OpenPersonalPopin(tresorChestPopup.GetComponent<GenericPopup>());
                }
            );

            tresorChest.components.imageChest.sprite = Resources.Load<Sprite>(imagesPath+listShopTresorChestData[i].content.name);

            // A price of 0 hides that currency group, so a chest priced in only one currency shows
            // a single price.
            if (listShopTresorChestData[i].hardCurrency == 0)
            {
                tresorChest.components.hardCurrencyGroup.SetActive(false);
            }
            else
            {
                tresorChest.components.hardCurrencyPrice.text = DisplayTools.ConvertNumberFormat(listShopTresorChestData[i].hardCurrency);
            }

            if (listShopTresorChestData[i].softCurrency == 0)
            {
                tresorChest.components.softCurrencyGroup.SetActive(false);
            }
            else
            {
                tresorChest.components.softCurrencyPrice.text = DisplayTools.ConvertNumberFormat(listShopTresorChestData[i].softCurrency);
            }



            tresorChest.components.chestName.text = LocalizationManager.GetTermTranslation(listShopTresorChestData[i].name);


            ResetSizeIcone(newTresorChest, parentPanel);
        }
    }

    void BuildShopDiamonds(List<ShopDiamondData> listShopDiamondData)
    {
        GameObject parentPanel = listPanel[PanelType.DIAMONDS].sellingContainer;

        for (int i = 0; i < listShopDiamondData.Count; i++)
        {
            GameObject newDiamond = GameObject.Instantiate(Prefabs.PrefabDiamond);

            PrefabShopDiamond prefabShopDiamond = newDiamond.GetComponent<PrefabShopDiamond>();

            prefabShopDiamond.setElement(listShopDiamondData[i].name, listShopDiamondData[i].euro, listShopDiamondData[i].hardCurrencyGain);

            // The sprite is loaded from Resources by the bundle name under imagesPath.
            prefabShopDiamond.components.imageBundle.sprite = Resources.Load<Sprite>(imagesPath+ listShopDiamondData[i].name);

            // The euro amount is formatted with the current culture's ToString and has the euro
            // sign added after it, unlike the other prices, which go through
            // DisplayTools.ConvertNumberFormat.
            prefabShopDiamond.components.euroPrice.text = listShopDiamondData[i].euro.ToString( ) + " €";
            prefabShopDiamond.components.hardCurrencyGainText.text = DisplayTools.ConvertNumberFormat(listShopDiamondData[i].hardCurrencyGain);

            ResetSizeIcone(newDiamond, parentPanel);
            ShopDiamondData sdd = listShopDiamondData[i];
            // A click goes straight to PaymentManager.onClickBuy with no confirmation popup. The
            // clicked prefab is stored on PaymentManager after onClickBuy returns.
            newDiamond.GetComponent<Button>().onClick.AddListener(() =>
            {
                PaymentManager.instance.onClickBuy(sdd);
                PaymentManager.instance.currentPrefabDiamond = prefabShopDiamond;

            });
        }
    }

    void BuildShopLevels(int nbLevelUnlocked, List<ShopLevelData> listShoplevelData)
    {
        GameObject parentPanel = listPanel[PanelType.LEVEL_SLOT].sellingContainer;

        for (int i = 0; i < listShoplevelData.Count; i++)
        {
            GameObject newLevel = GameObject.Instantiate(Prefabs.PrefabLevel);
            bool isLevelLocked = false;
            bool isLevelInShop = false;

            newLevel.GetComponent<PrefabShopLevel>().setElement(isLevelLocked, listShoplevelData[i].softCurrency);
            PrefabShopLevel prefabShopLevel = newLevel.GetComponent<PrefabShopLevel>();
            if (isLevelInShop)
            {
                newLevel.GetComponent<Button>().onClick.AddListener(() =>
                {
                    levelPopup.BuildPopup(newLevel.GetComponent<PrefabShopLevel>());
                    PopupManager.instance.OpenPersonalPopin(levelPopup.GetComponent<GenericPopup>());
                });
            }



            if (isLevelLocked)
            {
                prefabShopLevel.components.unlockText.gameObject.SetActive(false);
                prefabShopLevel.components.lockFilter.SetActive(true);
                prefabShopLevel.components.softCurrencyPrice.gameObject.SetActive(true);
                prefabShopLevel.components.softCurrencyPrice.text = DisplayTools.ConvertNumberFormat(listShoplevelData[i].softCurrency);
            }
            else
            {
                if (isLevelInShop)
                {
                    prefabShopLevel.components.unlockText.gameObject.SetActive(false);
                    prefabShopLevel.components.lockFilter.SetActive(false);
                    prefabShopLevel.components.softCurrencyPrice.gameObject.SetActive(true);
                    prefabShopLevel.components.softCurrencyPrice.text = DisplayTools.ConvertNumberFormat(listShoplevelData[i].softCurrency);
                }
                else
                {
                    // For an unlocked level, the Level element is moved onto the prefab root, its
                    // bottom anchor is set to 0.22 and it is centered on its anchors, and the
                    // background is hidden.
                    RectTransform levelTransform = prefabShopLevel.components.Level.GetComponent<RectTransform>();

                    prefabShopLevel.components.unlockText.gameObject.SetActive(true);
                    prefabShopLevel.components.lockFilter.SetActive(false);
                    prefabShopLevel.components.softCurrencyGroup.SetActive(false);
                    prefabShopLevel.components.unlockText.text = LocalizationManager.GetTermTranslation("LABEL_UNLOCKED");

                    prefabShopLevel.components.Level.transform.SetParent(prefabShopLevel.transform);
                    levelTransform.anchorMin = new Vector2(levelTransform.anchorMin.x, 0.22f);
                    levelTransform.anchoredPosition = Vector2.zero;
                    prefabShopLevel.components.BG.SetActive(false);

                }
            }

            ResetSizeIcone(newLevel, parentPanel);
        }
    }
    void BuildShopGold(List<ShopGoldData> listShopGoldData)
    {
        // Logs the number of gold entries before building them.
        Debug.Log(listShopGoldData.Count);
        GameObject parentPanel = listPanel[PanelType.GOLD].sellingContainer;

        for (int i = 0; i < listShopGoldData.Count; i++)
        {
            GameObject newGold = GameObject.Instantiate(Prefabs.PrefabGold);
            
            newGold.GetComponent<PrefabShopGold>().setElement(listShopGoldData[i].hardCurrency, listShopGoldData[i].softCurrencyGain, listShopGoldData[i].name);

            PrefabShopGold prefabShopGold = newGold.GetComponent<PrefabShopGold>();
            newGold.GetComponent<Button>().onClick.AddListener (() =>
            {
                
                goldPopup.BuildPopup(newGold.GetComponent<PrefabShopGold>()); 
                PopupManager.instance.OpenPersonalPopin(goldPopup.GetComponent<GenericPopup>());
            });
             
            prefabShopGold.components.imageBundle.sprite = Resources.Load<Sprite>(imagesPath + listShopGoldData[i].name);

            prefabShopGold.components.hardCurrencyPrice.text = DisplayTools.ConvertNumberFormat(listShopGoldData[i].hardCurrency);
            prefabShopGold.components.softCurrencyGain.text = DisplayTools.ConvertNumberFormat(listShopGoldData[i].softCurrencyGain); 

            ResetSizeIcone( newGold, parentPanel);
        }
    }

    void AddPlayerCurrency(int nbSoftCurrency = 0, int nbHardCurrency = 0)
    {
        nbCurrentSoftCurrency += nbSoftCurrency;
        nbCurrentHardCurrency += nbHardCurrency;
        
    }

    /// <summary>
    /// Sets only the counters; the HUD text changes on the next IncrementPlayerCurrency call.
    /// </summary>
    void SetPlayerCurrency(UserData.Profile user)
    {
        nbCurrentHardCurrency = user.hardCurrency;
        nbCurrentSoftCurrency = user.softCurrency;
    }

    void IncrementPlayerCurrency(int nbSoftCurrency, int nbHardCurrency)
    {
        nbCurrentSoftCurrency += nbSoftCurrency;
        // Clamping to the profile values stops the 60-frame animation from overshooting: the
        // step is rounded up, and the minimum step of 1 can pass the target, so the
        // displayed counter settles on the stored profile amount.
        if (nbCurrentSoftCurrency >= Main.UserData.profile.softCurrency)
        {
            nbCurrentSoftCurrency = Main.UserData.profile.softCurrency;
        }
        nbCurrentHardCurrency += nbHardCurrency;

        if (nbCurrentHardCurrency >= Main.UserData.profile.hardCurrency)
        {
            nbCurrentHardCurrency = Main.UserData.profile.hardCurrency;
        }

        // The text is rewritten every step, so the displayed value changes frame by frame during
        // AnimCurrencies.
        playerSoftCurrency.text = DisplayTools.ConvertNumberFormat(nbCurrentSoftCurrency);
        playerHardCurrency.text = DisplayTools.ConvertNumberFormat(nbCurrentHardCurrency);
    }


    /// <summary>
    /// StopAllCoroutines also stops any running AnimBump or WaitBeforeEndHiding on this behaviour,
    /// so a new count always starts from the current displayed values.
    /// </summary>
    public void AnimHUD(int targetSoftCurrency, int targetHardCurrency)
    {
        StopAllCoroutines();
        alreadyAnimated = true;
        StartCoroutine(AnimCurrencies(targetSoftCurrency, targetHardCurrency));
    }

    /// <summary>
    /// The loop runs exactly 60 frames whatever the frame rate is. The final value comes from the
    /// clamp to the profile amounts in IncrementPlayerCurrency, not from the target arguments.
    /// </summary>
    IEnumerator AnimCurrencies(int targetSoftCurrency, int targetHardCurrency)
    {

        int t = 0;

        // Each step is the remaining gap divided by 60 frames, rounded up and at least 1 so the
        // counter reaches the target; e.g. 1000 to 1600 gives 600 / 60 = 10 per frame. When the target
        // is below the current value the step is still 1, so the counter only ever climbs.
        int stepSoftCurrency = Mathf.Max(Mathf.CeilToInt((targetSoftCurrency - nbCurrentSoftCurrency) / 60f), 1);
        int stepHardCurrency = Mathf.Max(Mathf.CeilToInt((targetHardCurrency - nbCurrentHardCurrency) / 60f), 1);
     

        while (t < 60)
        {
            t++;

            IncrementPlayerCurrency(stepSoftCurrency, stepHardCurrency);              
            
            yield return null;
        }

        alreadyAnimated = false;
    }

    //Animation des icones des 2 devises
    public void AnimCurrenciesImage(Transform target)
    {

        // StartCoroutine cannot run on an inactive GameObject, so the bump is skipped while the
        // shop is hidden. The bool overload below does no such check.
        if (this.gameObject.activeSelf)
        {
            StartCoroutine(AnimBump(target));
        }
      
    }

    public void AnimCurrenciesImage(bool isHard)
    {
        if (isHard)
        {
            StartCoroutine(AnimBump(targetHardCurrency));
        }
        else
        {
            StartCoroutine(AnimBump(targetSoftCurrency));
        }
        
    }

    /// <summary>
    /// t rises to 1 and then falls to 0. Vector3.Lerp clamps t, so the scale goes from 1 to 1.25
    /// and back to 1. Each half lasts about 1/speedAnimBump seconds, for example 0.25 seconds at a
    /// speed of 4. With speedAnimBump at 0, t never changes and the loop does not end.
    /// </summary>
    IEnumerator AnimBump(Transform target)
    {
        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime * speedAnimBump;
            target.localScale = Vector3.Lerp(Vector3.one, new Vector3(1.25f, 1.25f, 1.25f), t);
            yield return null;
        }
        while (t > 0)
        {
          
            t -= Time.deltaTime * speedAnimBump;
            target.localScale = Vector3.Lerp(Vector3.one, new Vector3(1.25f, 1.25f, 1.25f), t);

            yield return null;
        }
    }

    /// <summary>
    /// SetParent keeps the world position and scale, so the local scale has to be reset to 1
    /// afterwards. The RectTransform check runs after reparenting, so an object without one is
    /// still reparented before the error is logged.
    /// </summary>
    void ResetSizeIcone( GameObject pObject, GameObject parentPanel)
    {
        pObject.transform.SetParent(parentPanel.transform);
        RectTransform pObjectRectTransform = pObject.GetComponent<RectTransform>();

        if (pObjectRectTransform == null) {
            Debug.LogError("ResetSizeIcone doit être utilisé avec un RectTransform et non un Transform");
            return;
        }

        pObjectRectTransform.localScale = new Vector3(1, 1, 1);
    }

    public void RebuildShop(bool refreshHUD = true)
    {
        // A canvas with no world camera gets Camera.main before the rebuild.
        if (GetComponent<Canvas>().worldCamera == null)
        {
            GetComponent<Canvas>().worldCamera = Camera.main;

        }

        // After Awake, listPanel always holds all six panels. DestroyAllPanel clears only their
        // contents, and BuildShop then refills them.
        if (listPanel.Count > 0)
        {
            DestroyAllPanel();
        }

        BuildShop(refreshHUD);
    }

    /// <summary>
    /// Waits 0.1 seconds before scrolling, through SetAnchorPosition(float).
    /// </summary>
    IEnumerator WaitCoroutine(float pPosition)
    {
        yield return new WaitForSeconds(0.1f);
        SetAnchorPosition(pPosition);
    }

    public void ShowShopAfterDelay(float pDestination)
    {
        StartCoroutine(WaitCoroutine(pDestination));
    }

    /// <summary>
    /// Goes over children from last to first. Destroy removes them only at the end of the frame, so
    /// items added by a rebuild in the same frame are not affected.
    /// </summary>
    void DestroyAllPanel()
    {
        foreach (PanelType panelType in Enum.GetValues(typeof(PanelType)))
        {
            for (int i = listPanel[panelType].sellingContainer.transform.childCount -1 ; i >= 0; i--)
            {
                Destroy(listPanel[panelType].sellingContainer.transform.GetChild(i).gameObject);
            }
        }
    }
    #region SHOW-HIDE
    /// <summary>
    /// Turns off camera panning and tells CreateMenuManager to update its coins with false;
    /// OnDisable later does the same with true. InitListener receives the animator that
    /// PopupManager maps to the popup's anim value. The default target of 0 puts the scroll at
    /// anchored y 0.
    /// </summary>
    public void ShowShop(float target = 0)
    {
      
        GenericPopup popup = GetComponent<GenericPopup>();
        ProCamera2DPanAndZoom proCamera = Camera.main.GetComponent<ProCamera2DPanAndZoom>();

        if (proCamera != null)
        {
            proCamera.AllowPan = false;
        }

        if(CreateMenuManager.instance != null)
        {
            CreateMenuManager.instance.UpdateCoins(false);
        }

        gameObject.SetActive(true);
        popup.InitListener(popup.data, PopupManager.instance.enumToAnimator[popup.data.anim]);
        SetAnchorPosition(target);
    }
    /// <summary>
    /// true gives half the scroll height minus the header height, the same as
    /// SetAnchorPosition(1f).
    /// </summary>
    public void SetAnchorPosition(bool goToCurrencies)
    {
        if (goToCurrencies)
        {
            scrollTransform.anchoredPosition = new Vector2(scrollTransform.anchoredPosition.x, (scrollTransform.rect.height - headerTransform.rect.height) * 0.5f);
        }
        else
        {
            scrollTransform.anchoredPosition = new Vector2(scrollTransform.anchoredPosition.x, 0);
        }


    }

    /// <summary>
    /// The offset is (scroll height - header height) / 2 * pPosition. For example, 3000 and 200
    /// give 1400 * pPosition: 1750 with softPosition 1.25 and 1190 with hardPosition 0.85.
    /// </summary>
    public void SetAnchorPosition(float pPosition)
    {
        scrollTransform.anchoredPosition = new Vector2(scrollTransform.anchoredPosition.x, (scrollTransform.rect.height - headerTransform.rect.height) * 0.5f * pPosition);
    }
    public void GoToCurrencies(bool goToHard)
    {
        // Stops the ScrollRect's current motion before the position is set.
        scroll.StopMovement();

        float pPercentage = goToHard ? hardPosition : softPosition;

        SetAnchorPosition(pPercentage);
    }

    void OnDisable()
    {
        if (CreateMenuManager.instance != null)
        {
            CreateMenuManager.instance.UpdateCoins(true);
        }
    }
    public void DisplayNoMoneyPopup(bool show)
    {
       noMoneyPopup.gameObject.SetActive(show);
    }

    public void HideShop()
    {
        // The object named "coins" must exist; if Find returns null, reading its children throws.
        GameObject coins = GameObject.Find("coins");
        int childcount = coins.transform.childCount;

        ProCamera2DPanAndZoom proCamera = Camera.main.GetComponent<ProCamera2DPanAndZoom>();
        hiding = true;
        this.GetComponent<Animation>().Play("ShopClose");
        // Coroutines are stopped before WaitBeforeEndHiding starts, so the new coroutine is not
        // stopped with them.
        StopAllCoroutines();
        alreadyAnimated = false;
        if (ProfilManagement.instance != null)// cas speciale de lancement dun puzzle
        {
            ProfilManagement.instance.SetHudFromFamily();
        }

      
        // Destroy is applied only at the end of the frame, so the children stay in place and
        // GetChild(i) reaches each of them during this forward loop.
        for (int i =0; i < childcount; i++)
        {
            Destroy(coins.transform.GetChild(i).gameObject);
        }

        if (proCamera != null)
        {
            proCamera.AllowPan = true;
        }

        StartCoroutine(WaitBeforeEndHiding());

    }

    /// <summary>
    /// Clears hiding 0.1 seconds after HideShop started.
    /// </summary>
    IEnumerator WaitBeforeEndHiding()
    {
        yield return new WaitForSeconds(0.1f);
        hiding = false;
    }
    #endregion

    /// <summary>
    /// Returns false when no instance exists; otherwise it reports the shop object's own active
    /// flag.
    /// </summary>
    public static bool IsVisible()
    {
        if(instance == null)
        {
            return false;
        }
        return instance.gameObject.activeSelf;
    }

    /// <summary>
    /// Hours come from sec / 3600, minutes from the decimal part times 60, and seconds from the
    /// decimal part of that product times 60, each rounded down. For example, 5400 gives 1.5, which
    /// returns "1 h 30 min ". 1800 gives 0.5, which returns "30 min 00 sec ". 0 returns "0 sec ".
    /// </summary>
    public string ConvertTime(float sec)
    {
        float result = sec / 3600;
        float remainMinute;
        float remainSecond;
        // The hour count is split on its invariant-culture decimal text, so the result depends
        // on float.ToString not switching to exponent notation.
        string[] floats = result.ToString(CultureInfo.InvariantCulture).Split('.');

        float integerPart = float.Parse(floats[0], CultureInfo.InvariantCulture);

        if (floats.Length > 1)
        {
            floats[1] = "0." + floats[1];
            remainMinute = Mathf.Floor(float.Parse(floats[1], CultureInfo.InvariantCulture) * 60);
            string[] lastComma = (float.Parse(floats[1], CultureInfo.InvariantCulture) * 60).ToString(CultureInfo.InvariantCulture).Split('.');
            if (lastComma.Length> 1)
            {
                lastComma[1] = "0." + lastComma[1];
                remainSecond = Mathf.Floor(float.Parse(lastComma[1], CultureInfo.InvariantCulture) * 60);
                
            }
            else
            {
                remainSecond = 0;
            }
            
        }
        else
        {
            remainMinute = 0;
            
            remainSecond = 0;
        }

        // The hours form needs both a whole hour and sec > 1, and it pads the minutes to two
        // digits. The seconds-only form does not pad.
        if (integerPart > 0 && sec > 1)
        {
            return integerPart + " h " + (remainMinute >= 10 ? "" + remainMinute : "0" + remainMinute) + " min ";
        }
        else if (remainMinute > 0)
        {
            return remainMinute + " min " + (remainSecond >= 10 ? "" + remainSecond : "0" + remainSecond) + " sec ";
        }
        else
        {
            return remainSecond + " sec ";
        }
        
    }

    public void AddChestAndCurrency()
    {

    }

}
