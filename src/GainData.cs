/// <summary>
/// What the shop's last gain animation gives; ShopMenuManager starts each session with an empty one.
/// </summary>
public class GainData
{
}
