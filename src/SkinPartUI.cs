/*
 * One item tile in the character customization menu. Initialize records the object, the menu and
 * whether the player owns or wears it. A click on an owned item tries it on, and a click on an
 * unowned one opens the shop popup. Both send an analytics event with the object's id, name,
 * quality and type.
 */
using System.Collections.Generic;

using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.UI;
using Renvevo;
using UnityEngine.EventSystems;

public class SkinPartUI : MonoBehaviour , IPointerEnterHandler, IPointerExitHandler
{
    public MenuCharacter menuCharacter;
    public Image frameImage;
    public Image objectThumbnail;
    public GameObject backgroundSelected;

    public CustomizationObject customizationObject;

    public GameObject popupToshop;

    public bool possessed;
    public bool equipped;

    public void Initialize(CustomizationObject customizationObject, MenuCharacter menuThatSwitchesTryOuts, Sprite frame, bool isPossessed = false, bool isEquipped = false)
    {
        this.customizationObject = customizationObject;

        menuCharacter = menuThatSwitchesTryOuts;

        possessed = isPossessed;
        equipped = isEquipped;

        if (!isPossessed)
        {
            // A black tint turns the thumbnail into a silhouette for items the player does not
            // own, while owned items keep the image's current color.
            objectThumbnail.color = Color.black;
        }
        
        frameImage.sprite = frame;
        objectThumbnail.sprite = customizationObject.thumbnail;
    }

    public void Click()
    {
        // Built on every click so the event carries the object's current fields.
        Dictionary<string, object> analyticParam = new Dictionary<string, object>();
        analyticParam.Add("objectId", customizationObject.id);
        analyticParam.Add("objectName", customizationObject.name);
        analyticParam.Add("objectQuality", customizationObject.quality);
        analyticParam.Add("objectType", customizationObject.type);

        if (possessed)
        {
            menuCharacter.switchTryOut(customizationObject);
            AnalyticsCustom.sendEvent("Customization", "Custo_EquipObject", string.Empty, -1 , analyticParam);
        }
        else
        {
            this.menuCharacter.popupCharacterToShop.OpenPopup();

            this.menuCharacter.popupCharacterToShop.GetComponent<NavigationModulePopup>().LaunchDataToConSys(true);

            AnalyticsCustom.sendEvent("Customization", "Custo_DontHaveObject", string.Empty, -1 , analyticParam);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        menuCharacter.switchObjectName(customizationObject);
        // Hover highlighting needs a ButtonsManager on the same GameObject, since GetComponent
        // returns null otherwise and the call throws.
        this.GetComponent<ButtonsManager>().overHighLight();
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        this.GetComponent<ButtonsManager>().exitHighLight();
    }
}
