/*
 * Popup for buying a level. Awake publishes the component as LevelPopup.instance, and BuildPopup
 * only writes the soft-currency price of a PrefabShopLevel into its text.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelPopup : MonoBehaviour
{
    #region Variables

    public static LevelPopup instance;

    public Text softCurrencyPrice;
    public GameObject btnBuy;
    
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

    public void BuildPopup(PrefabShopLevel pLevelLocation)
    {
        softCurrencyPrice.text = DisplayTools.ConvertNumberFormat(pLevelLocation.softCurrency);
    }

    #endregion
}
