/*
 * Adds a family id, a chest type number and a buyable flag to shop element data.
 */
using UnityEngine.Assertions;

public class ChestData : ShopElementData
{
    public int Family_idFamily;
    public int type;
    public bool isBuyable;
}
