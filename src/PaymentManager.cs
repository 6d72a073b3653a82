/*
 * Drives a diamond purchase in steps. A shop bundle or a fixed amount becomes an askModalData that
 * is stored in paymentData while the payment popup opens. A server JSON reply with an id and a url
 * is then kept and its url opened. A later status reply decides whether to close that popup and
 * show the gain popup. One component is kept in the static instance field, and isBuying marks that
 * a payment was started.
 */
using UnityEngine;

public class PaymentManager : MonoBehaviour {

	[HideInInspector]
	public string idProcessOut;
	[HideInInspector]
	public bool isBuying;
	[HideInInspector]
	public PrefabShopDiamond currentPrefabDiamond;
	public askModalData paymentData;
	public GenericPopup popup;

	public static PaymentManager instance;
	
	void Awake ()
	{
		// Destroy(this) removes only this duplicate component, so the first PaymentManager stays
		// the one reached through instance.
		if (instance != null)
		{
			Destroy (this);
		}
		else
		{
			instance = this;
			isBuying = false;
		}
	}

	public void onClickBuy (ShopDiamondData data)
	{
		// The request copies the bundle's euro price and bundle id, with the currency fixed to
		// EUR; idFamily stays 0.
		askModalData amd = new askModalData();
		amd.amount = data.euro;
		amd.currency = "EUR";
		amd.idInfoPayBundle = data.idInfoPayBundle;
		
		initPayment(amd);
	}
	
	#region Class function

	public void initPayment(askModalData amd)
	{
		paymentData = amd;
		isBuying = true;
		PopupManager.instance.OpenPersonalPopin (popup, false);
	}
	
	/// <summary>
	/// The reply's id is kept in idProcessOut, and its url is handed to the platform to open
	/// outside the game.
	/// </summary>
	public void initModal(I2.Loc.SimpleJSON.JSONNode json)
	{
		idProcessOut = (string)json["id"];
		string url = (string)json["url"];

		Application.OpenURL (url);
	}
	
	public void checkPaymentStatus()
	{
	}
	
	public void onCheckPaymentStatus(I2.Loc.SimpleJSON.JSONNode json)
	{
		string status = (string)json["status"];
		// Only the exact string invoice.completed grants anything; pending and any other status
		// are only logged.
		if(status == "invoice.completed")
		{
			Debug.Log("Payment status : Completed");
			if(popup != null)
				popup.CloseFromOutside();
			int hardCurrency = json["hardCurrency"].AsInt;
			int softCurrency = json["softCurrency"].AsInt;
			Debug.Log("Bought hard : " + hardCurrency);
			Debug.Log("Bought soft : " + softCurrency);
			// The gain popup is built from whatever currentPrefabDiamond holds when the reply
			// arrives, then opened through PopupManager.
			ShopMenuManager.instance.diamondPopupGain.BuildPopup(currentPrefabDiamond);
			PopupManager.instance.OpenPersonalPopin(ShopMenuManager.instance.diamondPopupGain.GetComponent<GenericPopup>(), false);
		}
		else if (status == "invoice.pending")
		{
			Debug.Log("Payment status : Pending");
		}
		else
		{
			Debug.Log("Payment status : " + status);
		}
	}
	
	#endregion
	
	public void onInitPayment() {
		// A fixed 4.99 EUR request with idInfoPayBundle left at 0, unlike onClickBuy which takes
		// both from a bundle.
		askModalData amd = new askModalData();
		amd.amount = 4.99f;
		amd.currency = "EUR";
		
		initPayment(amd);
	}
	
	public void onCheckPaymentStatus() {
		checkPaymentStatus();
	}
}

public class askModalData {
	public int idFamily;
	public float amount;
	public string currency;
	public int idInfoPayBundle;
}

public class PayData {
	public int idFamily;
	public string idProcessOut;
}
