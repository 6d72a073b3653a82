/*
 * Data classes for tresor chests, which carry prices plus content, and for timed-chest content,
 * which adds hourToUnlock to the same reward fields.
 */
using UnityEngine;

public class ShopTresorChestData : ChestData
{
    public int softCurrency;
    public int hardCurrency;
    public ShopTresorChestContent content;
}

public class ShopChestContent
{
    public int softCurrency;
    public int hardCurrency;
    public float hardCurrencyChance;
    public int maxNbObj;
    public int minNbObj;
    public int xp;
    public string name;
    public float hourToUnlock;
    
}
