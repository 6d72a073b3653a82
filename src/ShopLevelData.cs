/// <summary>
/// Data for a level offer: lock flag and soft-currency price.
/// </summary>
public class ShopLevelData : ShopElementData
{
    public bool locked;
    public int softCurrency;
}
