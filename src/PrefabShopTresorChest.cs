/*
 * Shop item for a tresor chest priced in soft or hard currency. setElement keeps the whole
 * ShopTresorChestData in chestInfo and copies its name, both prices, content and type number into
 * fields. TresorChestPopup receives this component alongside the same data.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PrefabShopTresorChest : PrefabShopItem
{
    public PrefabComponents components;
    [Serializable]
    public struct PrefabComponents
    {
        public GameObject softCurrencyGroup;
        public GameObject hardCurrencyGroup;
        public Text softCurrencyPrice;
        public Text hardCurrencyPrice;
        public Image imageChest;
        public Text chestName;
    }

    /// <summary>
    /// The cast in setElement does not check the number, so an unlisted value such as 2 becomes an
    /// unnamed Type value.
    /// </summary>
    public enum Type
    {
        WOOD = 1,
        IRON = 3,
        GOLD = 4,
        LEGEND = 5
    }
    
    public int softCurrency;
    public int hardCurrency;
    public ShopTresorChestContent content;
    public Type typeChest;
    public ShopTresorChestData chestInfo;
    
    public void setElement(ShopTresorChestData tresorChestData)
    {
        chestInfo = tresorChestData;
        
        elementName = tresorChestData.name;
        softCurrency = tresorChestData.softCurrency;
        hardCurrency = tresorChestData.hardCurrency;
        content = tresorChestData.content;
        typeChest = (Type) tresorChestData.type;
    }

    public void OpenChest()
    {

    }
}
