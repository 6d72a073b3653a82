using I2.Loc;
using Renvevo;
using Renvevo.Shop;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows what an opened chest gave: one PrefabGain per element and one PrefabCustomizationGain per
/// customization, in the scroll content. It takes the place of the chest (or complement) popup.
/// </summary>
public class ChestPopupGain : MonoBehaviour
{
    public Text title;
    public Transform content;
    public PrefabGain prefabGain;
    public PrefabCustomizationGain prefabCustomizationGain;
    /// <summary>
    /// Indexed by rarity: COMMON, RARE, EPIC, LEGENDARY.
    /// </summary>
    public Color[] rarityColors;

    public void OpenPopup(List<Chest.Element> elements, List<CustomizationObject> customizations, ShopPopup.ChestType chestType)
    {
        ShopManager shop = Singleton<ShopManager>.Instance;
        if (shop.chestPopup.gameObject.activeSelf)
            PopUpCameraManager.instance.closePopUp(shop.chestPopup.gameObject);
        if (shop.complementWithHardPopup.gameObject.activeSelf)
            PopUpCameraManager.instance.closePopUp(shop.complementWithHardPopup.gameObject);

        title.text = LocalizationManager.GetTermTranslation(chestType == ShopPopup.ChestType.Legendary ? "LABEL_GET_CHEST_HARD" : "LABEL_GET_CHEST_SOFT");
        for (int i = content.childCount - 1; i >= 0; i--)
            Destroy(content.GetChild(i).gameObject);

        // Elements unknown to the catalogue are left out, as ChestPopup does.
        foreach (Chest.Element element in elements)
        {
            var levelObject = Main.LevelObject.SelectMany(l => l).FirstOrDefault(x => x.idBrickParent == element.api_infoElement_idInfoElement);
            if (levelObject == null)
                continue;
            PrefabGain gain = Instantiate(prefabGain, content);
            gain.setElement(levelObject.thumbnail, element.quantity, levelObject.readableName, rarityColors[levelObject.getRarity() - 1]);
        }
        foreach (CustomizationObject customization in customizations)
        {
            PrefabCustomizationGain gain = Instantiate(prefabCustomizationGain, content);
            gain.Initialize(customization.thumbnail, customization.localizationKey, rarityColors[customization.quality - 1]);
        }

        PopUpCameraManager.instance.openPopUp(gameObject);
        Singleton<ControllerSystem>.Instance.SetShopChestGain();
    }
}
