/*
 * Shop item for a level priced in soft currency. setElement stores the price, which LevelPopup
 * later shows; the lock, level and background objects are Inspector references in components.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PrefabShopLevel : PrefabShopItem
{
    public int softCurrency;
    public PrefabComponents components;
    [Serializable]
    public struct PrefabComponents
    {
        public Text unlockText;
        public Text softCurrencyPrice;
        public GameObject softCurrencyGroup;

        public GameObject lockFilter;
        public GameObject Level;
        public GameObject BG;
    }
    
    public void setElement(bool pLocked, int pSoftCurrency)
    {
        softCurrency = pSoftCurrency;
    }
}
