/// <summary>
/// Base shop data class holding the element name.
/// </summary>
public class ShopElementData
{
    public string name;
}
