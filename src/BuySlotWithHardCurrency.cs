/*
 * Drives the popup that offers to buy the next level slot with hard currency. OpenPopup resets the
 * layout, shows the popup through the shared OpenAndClosePopupManager and gives controller focus
 * to the purchase button. A purchase click goes to the server, and its callback either closes the
 * popup and rechecks grid unlocking, or expands it toward the shop. Expanding grows the height in
 * a coroutine and dims the purchase button. ResetPopup undoes both, so each opening starts shrunk
 * and fully opaque.
 */
using System.Collections;
using System.Collections.Generic;
using Renvevo.Api;
using UnityEngine;
using UnityEngine.UI;

public class BuySlotWithHardCurrency : MonoBehaviour {

    public OpenAndClosePopupManager manager;
    public RectTransform expandable;
    public Image completePurchaseButtonImage;
    public Image completePurchaseButtonCurrencyImage;
    public Text completePurchaseButtonText;
    public Button completePurchaseButton;
    public Selectable goToShopButton;

    float animationTimer = 0;
    Coroutine animateExpandPopupHeight;

    public float expandedSize = 545f;
    public float shrinkedSize = 390f;
    public float animationLength = 0.6f;

    public void ClickCompletePurchaseWithHardCurrency()
    {
        ApiConnection.UserBuyNextLevelSlot(true, CallbackCompleteSlotPuchaseWithHard);
    }

    /// <summary>
    /// A true answer closes the popup and rechecks grid unlocking. A false answer keeps it open and
    /// expands it toward the shop. Both cases refresh the HUD.
    /// </summary>
    public void CallbackCompleteSlotPuchaseWithHard(object dataFromServer, int errorCode = -1)
    {
        if (dataFromServer == null) return; // no answer: nothing was bought
        if ((bool)dataFromServer)
        {
            ClosePopup();
            CreateMenuManager.instance.CheckUnlockGrid();
        }
        else
        {
            ExpandPopup();
        }
        ProfilManagement.instance.SetHudFromFamily(true);
    }

    public void GoToShop()
    {
        ClosePopup();
        Renvevo.Singleton<ShopManager>.Instance.OpenShop(ShopManager.eCategoryShop.ID_GEMCATEGORY, "buyLevelSlot");
        Renvevo.Singleton<ControllerSystem>.Instance.SetShop();
    }

    public void OpenPopup(int cost)
    {
        ResetPopup();
        manager.SetModeVisible();
        completePurchaseButtonText.text = cost.ToString();
        Renvevo.Singleton<ControllerSystem>.Instance.SetBuySlotWithHardCurrency(this, completePurchaseButton.gameObject);
    }

    public void ClosePopup()
    {
        manager.SetModeHide();
        Renvevo.Singleton<ControllerSystem>.Instance.QuitBuySlotWithHardCurrency();
    }

    public void ExpandPopup()
    {
        // The timer is shared with AnimateExpandPopup, so it is zeroed before the coroutine
        // starts. The purchase button parts then drop to 30% alpha.
        animationTimer = 0;
        animateExpandPopupHeight = StartCoroutine(AnimateExpandPopup());
        completePurchaseButtonImage.color = new Color(1, 1, 1, 0.3f);
        completePurchaseButtonCurrencyImage.color = new Color(1, 1, 1, 0.3f);
        completePurchaseButtonText.color = new Color(1, 1, 1, 0.3f);
        Renvevo.Singleton<ControllerSystem>.Instance.EvtSys.SetSelectedGameObject(goToShopButton.gameObject);
    }

    public void ResetPopup()
    {
        if (animateExpandPopupHeight != null)
        {
            StopCoroutine(animateExpandPopupHeight);
        }
        expandable.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, shrinkedSize);

        completePurchaseButtonImage.color = new Color(1, 1, 1, 1);
        completePurchaseButtonCurrencyImage.color = new Color(1, 1, 1, 1);
        completePurchaseButtonText.color = new Color(1, 1, 1, 1);
    }
    public IEnumerator AnimateExpandPopup()
    {
        while (animationTimer < animationLength)
        {
            animationTimer += Time.deltaTime;

            // With the default fields the peak is 545 * 1.1 = 599.5. The height rises from 390 to
            // 599.5 when 2t/L reaches π/2 (t ≈ 0.47 s). It then eases back to about 390 + 0.909 *
            // 209.5 ≈ 580 at t = 0.6, where sin(2) ≈ 0.909.
            float newSize = shrinkedSize + Mathf.Sin(2 * animationTimer / animationLength) * (expandedSize * 1.1f - shrinkedSize);

            expandable.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newSize);
            yield return null;
        }
    }
}
