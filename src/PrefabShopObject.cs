/*
 * Shop item for an object sold in a limited number at a shop location. setElement copies the name,
 * unit price, sprite, stock, location and object id. ObjectPopup subtracts the count already
 * bought at location from number to get what remains, and shows asset as the picture.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrefabShopObject : PrefabShopItem
{
    public int softCurrency;
    public int number;
    public int location;
    public int objectID;
    public Sprite asset;
    public PrefabComponents components;

    [System.Serializable]
    public struct PrefabComponents
    {
        public GameObject softCurrencyGroup;
        public Text softCurrencyPrice;
        public Image imageObject;
        public Text objectName;
        public GameObject soldOut;
        public Text soldOutText;
    }

    

    public void setElement(string pName, int pSoftCurrency, Sprite pAsset, int pNumber, int pLocation, int pObjectID)
    {
        elementName = pName;
        softCurrency = pSoftCurrency;
        asset = pAsset;
        number = pNumber;
        location = pLocation;
        objectID = pObjectID;
    }
}
