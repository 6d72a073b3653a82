/*
 * A button inside a slider panel that tracks its own selection. On deselect it clears the flag and
 * asks the parent SliderUI, cached at Start, whether to hide.
 */
using UnityEngine.EventSystems;
using UnityEngine;

public class SliderButton : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    public bool isSelected = false;

    SliderUI sliderUI;

    public RectTransform refShown;

    private void Start()
    {
        sliderUI = GetComponentInParent<SliderUI>();
    }

    public void OnSelect(BaseEventData baseEventData)
    {
        isSelected = true;
    }

    public void OnDeselect(BaseEventData baseEventData)
    {
        isSelected = false;
        sliderUI.CheckButtonSelection();
    }
}
