/*
 * Opens shop categories on request unless the shop tutorial is animating, and plays a parent
 * animation when items are lacking; a static field exposes the most recently awakened instance.
 */
using UnityEngine;
using UnityEngine.UI;
using Renvevo.Shop;
using I2.Loc;
using Facebook.Unity;
using Renvevo;

public class BtnShop : MonoBehaviour {


	public static BtnShop instance;

	void Awake()
	{
		instance = this;
	}

	public void OpenShop(int category)
	{
		// The category int is cast straight to the shop enum, so callers pass its numeric value.
		if (TutoShop.instance == null || (TutoShop.instance != null && !TutoShop.instance.isInAnimDisplay))
		{
			Renvevo.Singleton<ShopManager>.Instance.OpenShop((ShopManager.eCategoryShop)category, "BtnShop");
            Renvevo.Singleton<ControllerSystem>.Instance.SetShop();
		}		
	}

	public void OnNotEnoughtItems()
	{
		// Only plays the "play" trigger when the parent has an Animator, so this can sit under
		// parents without one.
		if (transform.parent.GetComponent<Animator>() != null)
		{
			transform.parent.GetComponent<Animator>().SetTrigger("play");
		}
	}
}
