using Renvevo;

/// <summary>
/// Shown when the hard chest costs more gems than the player has: its button leads to the gems.
/// </summary>
public class GoToHardPopup : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Back to the shop (ControllerSystem closes this popup), on the gems category.
    /// </summary>
    public void GoToGems()
    {
        Singleton<ControllerSystem>.Instance.QuitShop();
        Singleton<ShopManager>.Instance.ChangeCategory((int)ShopManager.eCategoryShop.ID_GEMCATEGORY);
    }
}
