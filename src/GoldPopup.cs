/*
 * Fills the popup for a gold bundle from a PrefabShopGold. It loads the bundle picture from
 * Resources, shows the hard-currency price, and shows a localized line with the gold gained. Awake
 * stores the component in the static instance, so other code reaches it through
 * GoldPopup.instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoldPopup : MonoBehaviour
{
    #region Variables

    public Image imageGold;

    public Text hardCurrencyPrice;
    public Text softCurrencyGain;

    public GameObject btnBuy;
    public GameObject currencyPrefab;
    public Transform targetSoftCurrency;
    
    public static GoldPopup instance;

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

    public void BuildPopup(PrefabShopGold pGold)
    {
        // The sprite path is "Ui/shop/" followed by the element name. Resources.Load returns null
        // when no sprite exists at that path.
        imageGold.sprite = Resources.Load<Sprite>(string.Concat("Ui/shop/", pGold.elementName));
        hardCurrencyPrice.text = DisplayTools.ConvertNumberFormat(pGold.hardCurrency);
        // The text is three parts joined by spaces: the LABEL_AND_GET translation, the formatted
        // gain, and the LABEL_GOLD translation.
        softCurrencyGain.text = I2.Loc.LocalizationManager.GetTermTranslation("LABEL_AND_GET") + " " + DisplayTools.ConvertNumberFormat(pGold.softCurrencyGain) + " " + I2.Loc.LocalizationManager.GetTermTranslation("LABEL_GOLD");
    }

    #endregion
}
