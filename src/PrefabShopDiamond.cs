/*
 * Shop item for a diamond bundle with a price in euros. setElement stores the name, the euro price
 * and the hard currency given; the UI references in components are assigned in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrefabShopDiamond : PrefabShopItem
{
    public float euro;
    public int hardCurrencyGain;
    public PrefabComponents components;

    [System.Serializable]
    public struct PrefabComponents
    {
        public Image imageBundle;
        public Text euroPrice;
        public Text hardCurrencyGainText;
    }


    public void setElement(string pName, float pEuro, int pHardCurrencyGain)
    {
        elementName = pName;
        euro = pEuro;
        hardCurrencyGain = pHardCurrencyGain;
    }
}
