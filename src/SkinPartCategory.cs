/*
 * One category tile in the customization menu: Initialize stores the object and its thumbnail, and
 * swaps in the given frame only when adaptFrameToQuality is set.
 */
using Renvevo;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;

public class SkinPartCategory : MonoBehaviour, IPointerEnterHandler
{
    public MenuCharacter menu;
    public Image image;
    public Image frameImage;
    public GameObject HighlightBackground;

    public CustomizationObject customizationObject;

    public bool adaptFrameToQuality;

    public void Initialize(CustomizationObject customizationObject, Sprite frame)
    {
        this.customizationObject = customizationObject;
        if (adaptFrameToQuality)
        {
            frameImage.sprite = frame;
        }
        image.sprite = customizationObject.thumbnail;
    }

    public void Click()
    {
        // Filters the menu to the clicked object's type, while hovering shows the object's name
        // through the same menu.
        menu.filterAllButGroup(customizationObject.type);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        menu.switchObjectName(customizationObject);
    }

    public void ToggleSelection(bool select)
    {
        HighlightBackground.SetActive(select);
    }
}
