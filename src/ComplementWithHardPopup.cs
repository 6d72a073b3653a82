using Renvevo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown when the soft chest costs more gold than the player has: offers to pay the missing gold
/// in gems, at Main.hardCurrencyInSoft gold a gem (rounded up so the gems cover it).
/// </summary>
public class ComplementWithHardPopup : MonoBehaviour
{
    public Text hardCurrencyCost;
    public Button btnBuy;

    public int hardCurrency;

    public void BuildPopup(int missingSoft)
    {
        hardCurrency = Mathf.CeilToInt((float)missingSoft / Main.hardCurrencyInSoft);
        hardCurrencyCost.text = DisplayTools.ConvertNumberFormat(hardCurrency);
        btnBuy.onClick.RemoveAllListeners();
        btnBuy.onClick.AddListener(() => Singleton<ShopManager>.Instance.OpenChestWithHard(hardCurrency));
    }
}
