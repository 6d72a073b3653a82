/*
 * Popup shown when the player lacks currency. Its button sends the shop to the currencies page,
 * hides this popup through ShopMenuManager, and closes the popup layer through PopupManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoMoneyPopup : MonoBehaviour
{
    #region Variables

    public Button btnGoToShop;

    public static NoMoneyPopup instance;

    #endregion

    #region Unity Methods

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // Puts the canvas on the PopupSystem sorting layer.
        GetComponent<Canvas>().sortingLayerName = "PopupSystem";

        btnGoToShop.onClick.AddListener(() =>
        {
            ShopMenuManager.instance.GoToCurrencies(true);
            ShopMenuManager.instance.DisplayNoMoneyPopup(false);
            PopupManager.instance.OnClickOut();
        });
    }

    #endregion
}
