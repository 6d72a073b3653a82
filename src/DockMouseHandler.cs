/*
 * Tracks, in one static flag shared by every instance, whether the pointer is over the dock.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DockMouseHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public static bool isMouseOnMe = false;
    public void OnPointerEnter(PointerEventData eventData)
    {
        isMouseOnMe = true;
        // Entering the dock also clears the code area's pointer flag.
        CodeManager.isMouseOnCode = false;
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        isMouseOnMe = false;
    }

}
