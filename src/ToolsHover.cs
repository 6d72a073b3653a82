/*
 * Shows a translated tooltip for the hovered editor item and hides it on exit. The tooltip is
 * chosen by where the item sits. Items with a LayoutElement use the thumbnail tooltip. Children of
 * a GameObject named Tools use the tools tooltip for the move and inspector buttons and the expand
 * tooltip for the rest. Every other item uses the general hover text.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using I2.Loc;

public class ToolsHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public ToolsHover   objectUnderMouse;
    public string       toolName;

    void Start()
    {
        // Every instance hides all four shared tooltips when it starts.
        GuiEditManager.Instance.hoverText.SetActive(false);
        GuiEditManager.Instance.hoverThumbnailText.SetActive(false);
        GuiEditManager.Instance.hoverToolsText.SetActive(false);
        GuiEditManager.Instance.hoverToolsExpandText.SetActive(false);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Records this item so OnPointerExit hides tooltips only when leaving the item that set
        // it.
        objectUnderMouse = this;

        //We are in parts menu
        if (transform.gameObject.GetComponent<LayoutElement>() != null)
        {
            GuiEditManager.Instance.hoverThumbnailText.SetActive(true);
            // The thumbnail tooltip moves horizontally to 0.5 units left of the item and keeps its
            // own height.
            GuiEditManager.Instance.hoverThumbnailText.transform.position = new Vector2(objectUnderMouse.gameObject.transform.position.x - 0.5f, GuiEditManager.Instance.hoverThumbnailText.transform.position.y);
            GuiEditManager.Instance.hoverThumbnailText.transform.Find("Name").GetComponent<Text>().text = I2.Loc.LocalizationManager.GetTermTranslation(toolName);
            // An empty translation hides the thumbnail tooltip instead of showing a blank box.
            if (GuiEditManager.Instance.hoverThumbnailText.transform.Find("Name").GetComponent<Text>().text == string.Empty)
                GuiEditManager.Instance.hoverThumbnailText.SetActive(false);
        }

        //we hover tools
        else if (this.transform.parent.name.CompareTo("Tools") == 0)
        {
            if (this.gameObject == GuiEditManager.Instance.moveButton || this.gameObject == GuiEditManager.Instance.inspectorOpen)
            {
                GuiEditManager.Instance.hoverToolsText.SetActive(true);
                // Tool tooltips follow the item's x and keep their own y.
                GuiEditManager.Instance.hoverToolsText.transform.position = new Vector2(objectUnderMouse.gameObject.transform.position.x, GuiEditManager.Instance.hoverToolsText.transform.position.y);
                GuiEditManager.Instance.hoverToolsText.transform.Find("Name").GetComponent<Text>().text = I2.Loc.LocalizationManager.GetTermTranslation(toolName);
            }
            else
            {
                GuiEditManager.Instance.hoverToolsExpandText.SetActive(true);

                GuiEditManager.Instance.hoverToolsExpandText.transform.position = new Vector2(objectUnderMouse.gameObject.transform.position.x, GuiEditManager.Instance.hoverToolsExpandText.transform.position.y);
                GuiEditManager.Instance.hoverToolsExpandText.transform.Find("Name").GetComponent<Text>().text = I2.Loc.LocalizationManager.GetTermTranslation(toolName);
            }
        }

        //every other case
        else
        {
            GuiEditManager.Instance.hoverText.SetActive(true);
            // The general tooltip keeps its own x and follows the item's height.
            GuiEditManager.Instance.hoverText.transform.position = new Vector2(GuiEditManager.Instance.hoverText.transform.position.x, objectUnderMouse.gameObject.transform.position.y);
            GuiEditManager.Instance.hoverText.transform.Find("Name").GetComponent<Text>().text = I2.Loc.LocalizationManager.GetTermTranslation(toolName);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Comparing instance IDs checks that the recorded item is this one. Exit then clears it
        // and hides all four tooltips.
        if (objectUnderMouse.gameObject.GetInstanceID() == gameObject.GetInstanceID())
        {
            objectUnderMouse = null;
            GuiEditManager.Instance.hoverText.SetActive(false);
            GuiEditManager.Instance.hoverThumbnailText.SetActive(false);
            GuiEditManager.Instance.hoverToolsText.SetActive(false);
            GuiEditManager.Instance.hoverToolsExpandText.SetActive(false);
        }
    }
}
