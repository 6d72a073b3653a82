/*
 * Hides a slide-out panel by moving it to refHidden's local position once neither the pointer nor
 * the selection is on it or on its parent ButtonWSlider. Pointer exits check at once, while
 * deselection checks wait a frame.
 */
using System.Collections;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.EventSystems;

public class SliderUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public RectTransform refHidden;
    ButtonWSlider button;

    [HideInInspector]
    public bool pointerOnSlider = false;
    [HideInInspector]
    public bool sliderButtonSelected = false;

    Component[] sliderButtons;

    private void Start()
    {
        button = GetComponentInParent<ButtonWSlider>();
        // Child buttons are gathered once here, so buttons added later are not checked.
        sliderButtons = GetComponentsInChildren<SliderButton>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        pointerOnSlider = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        pointerOnSlider = false;
        CheckPointerOnSliderOrButton();
    }

    public void CheckButtonSelection()
    {
        StartCoroutine(WaitBeforeCheckButtons());
    }

    IEnumerator WaitBeforeCheckButtons()
    {
        // Waiting to the end of the frame lets the next button's OnSelect run after the old one's
        // OnDeselect, so moving focus between buttons keeps the panel open.
        yield return new WaitForEndOfFrame();
        bool isAnyButtonSelected = false;
        foreach (SliderButton sliderButton in sliderButtons)
        {
            if (sliderButton.isSelected)
            {
                isAnyButtonSelected = true;
            }
        }
        if (!isAnyButtonSelected && !button.buttonSelected)
        {
            transform.localPosition = new Vector3(refHidden.localPosition.x, refHidden.localPosition.y, refHidden.localPosition.z);
        }
    }

    public void CheckPointerOnSliderOrButton()
    {
        if (!pointerOnSlider && !button.pointerOnButton)
        {
            transform.localPosition = new Vector3(refHidden.localPosition.x, refHidden.localPosition.y, refHidden.localPosition.z);
        }
    }
}
