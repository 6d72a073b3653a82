/*
 * Popup for a shop object sold in a limited number. BuildPopup asks ServerUtilities how many
 * objects were already bought at the object's location. It then shows the remaining count, the
 * unit price and the price for all remaining units, and shows the sold-out marker when none
 * remain. Awake also binds the canvas to the main camera.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectPopup : MonoBehaviour
{
    #region Variables

    public Image imageObject;

    public Text objectName;
    public Text softCurrencyPrice;
    public Text allSoftCurrencyPrice;
    public Text objectNbGet;
    public Text objectRemaining;
    public Text objectPossessed;

    public GameObject btnBuy;
    public GameObject btnBuyAll;
    public GameObject soldOut;
    private PrefabShopObject shopObject;
    public static ObjectPopup instance;

    #endregion

    #region Unity Methods

    private void Awake()
    {
        instance = this;
        GetComponent<Canvas>().worldCamera = Camera.main;
    }

    private void Start()
    {
    }

    #endregion

    #region Public Methods

    public void BuildPopup(PrefabShopObject pObject)
    {
        int nbObjBought = ServerUtilities.GetNbShopObjectBought(pObject.location);

        imageObject.sprite = pObject.asset;
        softCurrencyPrice.text = DisplayTools.ConvertNumberFormat(pObject.softCurrency);
        // Remaining is number minus bought. For example, price 50, number 10 and 3 bought leave 7,
        // so the buy-all price is 350.
        allSoftCurrencyPrice.text = DisplayTools.ConvertNumberFormat(pObject.softCurrency * (pObject.number - nbObjBought));
        objectNbGet.text = I2.Loc.LocalizationManager.GetTermTranslation("Buy") + " " + DisplayTools.ConvertNumberFormat(pObject.number - nbObjBought) + " " + I2.Loc.LocalizationManager.GetTermTranslation("LABEL_ITEMS");
        objectName.text = pObject.elementName;

        objectRemaining.text = "x" + DisplayTools.ConvertNumberFormat(pObject.number - nbObjBought);
        // The possessed count is always written as x0 here.
        objectPossessed.text = "x0";

        // Keeps the object that was last built into the popup.
        shopObject = pObject;

        // When bought is equal to or greater than number, the remaining count is zero or negative
        // and the sold-out marker is shown.
        if (shopObject.number - nbObjBought > 0)
        {
            soldOut.SetActive(false);
        }
        else
        {
            soldOut.SetActive(true);
        }
    }

    #endregion
}
