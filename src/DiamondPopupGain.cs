using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the gems a finished payment gave; opened through PopupManager as a GenericPopup.
/// </summary>
public class DiamondPopupGain : GenericPopup
{
    public Image imageDiamond;

    public void BuildPopup(PrefabShopDiamond pDiamond)
    {
        imageDiamond.sprite = Resources.Load<Sprite>(string.Concat("Ui/shop/", pDiamond.elementName));
        data.mainText = "+ " + DisplayTools.ConvertNumberFormat(pDiamond.hardCurrencyGain) + " " + I2.Loc.LocalizationManager.GetTermTranslation("LABEL_DIAMONDS");
    }
}
