/// <summary>
/// Data for a gold bundle: hard-currency price and soft currency gained.
/// </summary>
public class ShopGoldData : ShopElementData
{
    public int hardCurrency;
    public int softCurrencyGain;
}
