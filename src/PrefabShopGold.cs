/*
 * Shop item for a gold bundle paid in hard currency. setElement stores the price, the soft
 * currency gained and the asset name, which GoldPopup uses as the sprite name under Ui/shop/.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrefabShopGold : PrefabShopItem
{
    public int hardCurrency;
    public int softCurrencyGain;
    public PrefabComponents components;

    [System.Serializable]
    public struct PrefabComponents
    {
        public Image imageBundle;
        public Text hardCurrencyPrice;
        public Text softCurrencyGain;
    }


    public void setElement(int pHardCurrency, int pSoftCurrencyGain, string assetName)
    {
        hardCurrency = pHardCurrency;
        softCurrencyGain = pSoftCurrencyGain;
        elementName = assetName;
    }
}
