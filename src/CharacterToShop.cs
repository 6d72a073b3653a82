    /*
     * Shows or hides a popup through its manager. To leave for the shop, it clicks three back
     * buttons in turn: this popup's, the character menu's, then the profile menu's. It then opens
     * the shop's chest category for customization and switches the controller system to shop mode.
     */
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;

    public class CharacterToShop : MonoBehaviour
    {
        public OpenAndClosePopupManager manager;
        public NavigationModulePopup menuCharacter;
        public NavigationModulePopup menuProfil;

        public void OpenPopup ()
        {
            manager.SetModeVisible();
        }

        public void ClosePopup()
        {
            manager.SetModeHide();
        }

        public void GoToShop()
        {
            GetComponent<NavigationModulePopup>().backButton.GetComponent<Button>().onClick.Invoke();
            menuCharacter.backButton.GetComponent<Button>().onClick.Invoke(); 
            menuProfil.backButton.GetComponent<Button>().onClick.Invoke(); 

            Renvevo.Singleton<ShopManager>.Instance.OpenShop(ShopManager.eCategoryShop.ID_CHESTCATEGORY, "customization");
            Renvevo.Singleton<ControllerSystem>.Instance.SetShop();

        }

    }
