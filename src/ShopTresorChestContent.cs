/// <summary>
/// Rewards of a tresor chest: currencies, hard-currency chance, object count range, xp and name.
/// </summary>
public class ShopTresorChestContent
{
    public int softCurrency;
    public int hardCurrency;
    public float hardCurrencyChance;
    public int maxNbObj;
    public int minNbObj;
    public int xp;
    public string name;
    
}
