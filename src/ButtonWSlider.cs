using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A button with a panel that moves between hidden and shown anchors. On non-mobile platforms a
/// click calls the feedback manager's Discord action.
/// </summary>
public class ButtonWSlider : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler
{
	public RectTransform slider;
	public RectTransform refHidden;
	public RectTransform refShown;

	public FeedbackManager feedback;

	[HideInInspector]
	public SliderUI						sliderUI;

	[HideInInspector]
	public bool							pointerOnButton = false;

	[HideInInspector]
	public bool							buttonSelected = false;

	private void Start()
	{
		// Takes the first SliderUI on this object or its children; the exit and deselect handlers
		// need it.
		sliderUI = GetComponentInChildren<SliderUI> ();
	}

	/// <summary>
	/// Function taking care of the button's selection by the EventSystem
	/// </summary>
	/// <param name="baseEventData"></param>
	public void OnSelect(BaseEventData baseEventData)
	{
		if (!Renvevo.Singleton<MobileHelper>.Instance.IsPlatformMobile())
		{
			// Only the shown position is ever set in this class; it never moves the slider to
			// refHidden.
			slider.localPosition = new Vector3(refShown.localPosition.x, refShown.localPosition.y, refShown.localPosition.z);
			pointerOnButton = true;
		}
	}

	/// <summary>
	/// Function taking care of the button's click wireup
	/// </summary>
	public void OnClick()
	{
		if (!Renvevo.Singleton<MobileHelper>.Instance.IsPlatformMobile())
		{
			feedback.goToDiscord();
		}
	}

	/// <summary>
	/// Function taking care of the button's changes when the mouse pointer enters its boundaries
	/// In the case of a MOBILE Platform AND the pointer has left the slider's boundaries before, 
	/// this function will call the CheckPointerOnSliderOrButton function
	/// </summary>
	/// <param name="eventData"></param>
	public void OnPointerEnter(PointerEventData eventData)
	{
		if (!Renvevo.Singleton<MobileHelper>.Instance.IsPlatformMobile())
		{
			slider.localPosition = new Vector3(refShown.localPosition.x, refShown.localPosition.y, refShown.localPosition.z);
			pointerOnButton = true;
		}
		else if (pointerOnButton)
		{
			pointerOnButton = false;
			sliderUI.CheckPointerOnSliderOrButton();
		}
		else
		{
			slider.localPosition = new Vector3(refShown.localPosition.x, refShown.localPosition.y, refShown.localPosition.z);
			pointerOnButton = true;
		}

	}

	/// <summary>
	/// Function taking care of the button's changes when this one is deselected by the EventSystem
	/// </summary>
	/// <param name="baseEventData"></param>
	public void OnDeselect(BaseEventData baseEventData)
	{
		if (!Renvevo.Singleton<MobileHelper>.Instance.IsPlatformMobile())
		{
			buttonSelected = false;
			sliderUI.CheckButtonSelection();
		}
	}

	/// <summary>
	/// Function taking care of the button's changes when the mouse pointer leaves its boundaries
	/// In the case of a MOBILE Platform, 
	/// this function will call the CheckPointerOnSliderOrButton function
	/// </summary>
	/// <param name="eventData"></param>
	public void OnPointerExit(PointerEventData eventData)
	{
		// On mobile exits are ignored, because the next enter does the toggling.
		if (!Renvevo.Singleton<MobileHelper>.Instance.IsPlatformMobile())
		{
			pointerOnButton = false;
			sliderUI.CheckPointerOnSliderOrButton();
		}
	}
}
