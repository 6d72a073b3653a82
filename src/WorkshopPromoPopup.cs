/*
 * Button handlers for the workshop promotion popup: buying the workshop pack, the log-out
 * confirmation, re-authenticating from the main scene, and opening a chest. It also exposes itself
 * as a static instance.
 */
using Renvevo;
using Renvevo.Api;
using UnityEngine;
using UnityEngine.SceneManagement;

public class WorkshopPromoPopup : MonoBehaviour
{
	public static WorkshopPromoPopup instance;

	private void Awake()
	{
		WorkshopPromoPopup.instance = this;
	}

	public void onBuyWorkshopPack()
	{
		int shopItemId = 7;
		// The flag is set before the purchase starts so the ShopManager flow sees it as a workshop
		// payment; goBuyEpicChest clears it.
		ShopManager.isWorkshopPayment = true;
		ShopManager.StaticBuyHard(shopItemId);
	}

	public void onDeleteAccount()
	{
		MenuSettings.StaticAskConfirmationLogOut();
	}

	public void unlockAccount()
	{
		// Loads the main scene, then starts re-authentication.
		SceneManager.LoadScene("mainScene");
		Main.ReAuthentificate();
	}

	public void goBuyEpicChest()
	{
		ShopManager.isWorkshopPayment = false;
		// The chest popup's OpenCurrentChest runs as the callback once the API answers.
		ApiConnection.OpenChest(4, 0, new ApiConnection.Callback(Singleton<ShopManager>.Instance.chestPopup.OpenCurrentChest));
	}
}
