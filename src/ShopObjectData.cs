/*
 * Data for a limited shop object, with the same fields PrefabShopObject.setElement takes.
 */
using UnityEngine;

public class ShopObjectData : ShopElementData
{
    public int softCurrency;
    public int number;
    public int location;
    public Sprite asset;
    public int objectID;
   
    
}
