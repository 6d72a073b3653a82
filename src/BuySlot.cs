/*
 * Prices the next level slot from a base price raised by a coefficient per slot already bought,
 * asks the server to buy it, and either reloads the island or offers hard currency for the
 * shortfall.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuySlot : MonoBehaviour {
	public int cost;
	public int currency;
	public Image currencyImage;
	public Text costText;
	public Sprite[] currencySprites;
	public BuySlotWithHardCurrency popup;

	public void InitializeCost()
	{
		// Example: initial price 100, coefficient 1.5 and 2 slots bought give floor(100 * 2.25) =
		// 225.
		cost = Mathf.FloorToInt(Renvevo.Main.slotPriceInitial * Mathf.Pow(Renvevo.Main.slotPriceCoef, Renvevo.Main.UserData.profile.levelBoughtCount));
		costText.text = cost.ToString();
	}
	
	public void ClickBuySlot()
	{
		Renvevo.Api.ApiConnection.UserBuyNextLevelSlot(false,CallbackSlotBought);
	}

	public void CallbackSlotBought(object purchaseSuccessful, int errorCode = -1)
	{
		if (purchaseSuccessful == null) return; // no answer: nothing was bought
        ProfilManagement.instance.SetHudFromFamily();
        CreateMenuManager.instance.closeBulleLevel();
        if (((bool)purchaseSuccessful))
		{
			Renvevo.Main.LoadIsland(null);
			CreateMenuManager.instance.AllocateGames();
		}
		else
		{
			// The shortfall in soft currency is converted to hard currency, e.g. cost 300, soft
			// 100 and rate 50 give 4.
			popup.OpenPopup((this.cost - Renvevo.Main.UserData.profile.softCurrency) / Renvevo.Main.hardCurrencyInSoft);
		}

	}
}
