/// <summary>
/// Data for a diamond bundle: euro price, hard currency gained and idInfoPayBundle.
/// </summary>
public class ShopDiamondData : ShopElementData
{
    public float euro;
    public int hardCurrencyGain;
    public int idInfoPayBundle;
}
