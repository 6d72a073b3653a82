/*
 * Popup describing a tresor chest before it is unlocked. BuildPopup fills in the image, localized
 * name, a currency range, the object count or range, and both prices. It shows each unlock button
 * only when its price is above zero, then stores the data and the slot it came from in fields
 * hidden from the Inspector. Awake publishes the component as TresorChestPopup.instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class TresorChestPopup : MonoBehaviour
{
    #region Variables

    public static TresorChestPopup instance;

    public Image chestImage;
    public Text chestName;
    public Text currencyGain;
    public Text objectGain;

    public GameObject hardCurrency;
    public GameObject softCurrency;
    public Text hardcurrencyPrice;
    public Text softcurrencyPrice;
    
    public GameObject unlockButtonSC;
    public GameObject unlockButtonHC;

    [HideInInspector]
    public ShopTresorChestData tresorChestData;
    [HideInInspector]
    public PrefabShopTresorChest tresorChest;
    
    public GameObject tresorChestPopupGain;
    
    #endregion
    
    #region Unity Methods
    
    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
    }

    #endregion


    #region Public Methods

    public void BuildPopup(ShopTresorChestData pTresorChestData, PrefabShopTresorChest pTresorChest)
    {
        // For every type except 1, the range is the content's soft currency ±10%, truncated toward
        // zero. For example, 1000 gives 900 - 1100 and 55 gives 49 - 60.
        if (pTresorChestData.type != 1)
        {

            currencyGain.text = DisplayTools.ConvertNumberFormat((int)(pTresorChestData.content.softCurrency - pTresorChestData.content.softCurrency*0.1f)) + " - " +
                                DisplayTools.ConvertNumberFormat((int)(pTresorChestData.content.softCurrency + pTresorChestData.content.softCurrency*0.1f));
        }
        else
        {
            // Type 1 always shows the fixed text 10 - 190, whatever the content holds.
            currencyGain.text = 10 + " - " + 190;
        }
        // The sprite is loaded from "Ui/shop/" plus the content name, the same path scheme the
        // timed-chest slot uses.
        chestImage.sprite = Resources.Load<Sprite>(string.Concat("Ui/shop/", pTresorChestData.content.name));
        // The data's name serves as a localization term key.
        chestName.text = I2.Loc.LocalizationManager.GetTermTranslation(pTresorChestData.name);
        
        softcurrencyPrice.text = DisplayTools.ConvertNumberFormat(pTresorChestData.softCurrency);

        // A price of zero or less hides the matching unlock button, but the price text is still
        // written.
        if (pTresorChestData.softCurrency <= 0)
        {
            unlockButtonSC.SetActive(false);
        }
        else
        {
            unlockButtonSC.SetActive(true);
        }

        hardcurrencyPrice.text = DisplayTools.ConvertNumberFormat(pTresorChestData.hardCurrency);

        if (pTresorChestData.hardCurrency <= 0)
        {
            unlockButtonHC.SetActive(false);
        }
        else
        {
            unlockButtonHC.SetActive(true);
        }

        // When min equals max, a single count is shown, such as x3; otherwise a range is shown,
        // such as x2 - 5.
        if (pTresorChestData.content.minNbObj == pTresorChestData.content.maxNbObj)
        {
            objectGain.text =
                "x" + pTresorChestData.content.maxNbObj;
        }
        else
        {
            objectGain.text =
                "x" + pTresorChestData.content.minNbObj + " - " + pTresorChestData.content.maxNbObj;
        }

        // Stored only after the display is built, so these fields always describe the chest the
        // popup currently shows.
        tresorChestData = pTresorChestData;
        tresorChest = pTresorChest;
    }

    #endregion
}
