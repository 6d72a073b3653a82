/*
 * Asks the player for a promo code in a prompt dialog and sends it to the server. On reply it
 * either opens the returned chest and reloads the profile, or shows a toast with a translated
 * error.
 */
using MaterialUI;
using UnityEngine;

public class PromoCode : MonoBehaviour {

	public GameObject PromoCodeBtn;
	private static System.Action awy;

	void Start () {
	
	}
	
	public void openPromoCodePopup()
	{
		Debug.Log("openPromoCodePopup");
		// validatePromoCode is the prompt's confirm callback, so it receives the typed text;
		// cancel only logs.
		DialogManager.ShowPrompt (I2.Loc.LocalizationManager.GetTermTranslation ("PromoCodeBody"), validatePromoCode , "Ok", I2.Loc.LocalizationManager.GetTermTranslation ("PromoCodeTitle"), MaterialIconHelper.GetIcon ("save"), ()=>{Debug.Log ("Cancel");}, I2.Loc.LocalizationManager.GetTermTranslation ("Cancel"));
	}


	public void validatePromoCode (string inputFieldValue)
	{
		Debug.Log("validatePromoCode");
		Renvevo.Api.ApiConnection.ValidatePromoCode (inputFieldValue, callbackValidatePromoCode);
	}

	public void callbackValidatePromoCode (object objectFromServer, int errorCode = -1)
	{
		Debug.Log("callbackValidatePromoCode");

		// A null reply ends the method with nothing shown; a reply of any other type makes the
		// cast throw.
		PromoCodeData promoCodeObject = (PromoCodeData) objectFromServer;
		if (promoCodeObject == null) return; // no answer

		if(promoCodeObject.success == 1)
		{
			Renvevo.Singleton<ShopManager>.Instance.chestPopup.OpenCurrentChest (promoCodeObject.chest, -1);
			Renvevo.Main.LoadProfile(null); // the chest's currencies reach the HUD
		}else{
			// The error term is built from the code, e.g. errorCode 3 looks up
			// PromoCodeErrorCode3.
			Renvevo.Singleton<Renvevo.ToastManager>.Instance.ShowToast(I2.Loc.LocalizationManager.GetTermTranslation("PromoCodeErrorCode" + promoCodeObject.errorCode), 2f, false);
		}

	}

}

public class PromoCodeData
{
	/// <summary>
	/// Only 1 counts as accepted; any other value takes the error path with errorCode.
	/// </summary>
	public int success;
	public int errorCode;
	public Renvevo.Shop.Chest chest;
}
