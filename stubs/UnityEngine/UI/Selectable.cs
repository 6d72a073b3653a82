// Stand-in for Unity's UnityEngine.UI selectables (Selectable, Navigation, ColorBlock, Button, Toggle): state and the events a pointer
// and the event system's Submit and move send them.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[Serializable]
	public struct Navigation
	{
		public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

		public Mode mode { get; set; }
		public Selectable selectOnUp { get; set; }
		public Selectable selectOnDown { get; set; }
		public Selectable selectOnLeft { get; set; }
		public Selectable selectOnRight { get; set; }

		public static Navigation defaultNavigation => new Navigation { mode = Mode.Automatic };
	}

	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor { get; set; }
		public Color disabledColor { get; set; }
	}

	[RequireComponent(typeof(RectTransform))]
	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler, IMoveHandler
	{
		[SerializeField] bool m_Interactable = true;
		[SerializeField] Navigation m_Navigation = Navigation.defaultNavigation;
		[SerializeField] ColorBlock m_Colors = new ColorBlock { normalColor = Color.white, disabledColor = new Color32(200, 200, 200, 128) };

		public Graphic targetGraphic;
		public Navigation navigation { get => m_Navigation; set => m_Navigation = value; }
		public ColorBlock colors { get => m_Colors; set => m_Colors = value; }

		public bool interactable
		{
			get => m_Interactable;
			set
			{
				if (m_Interactable == value) return;
				m_Interactable = value;
				var es = EventSystem.current;
				if (!value && es != null && es.currentSelectedGameObject == gameObject)
					es.SetSelectedGameObject(null);
			}
		}

		// Interactable and not switched off by a CanvasGroup above it, as in Unity.
		public virtual bool IsInteractable() => m_Interactable && CanvasGroup.Allows(gameObject, false);

		/// <summary>
		/// Unity returns early while the event system is already selecting; this stub selects
		/// without that check.
		/// </summary>
		public virtual void Select()
		{
			var es = EventSystem.current;
			if (es != null) es.SetSelectedGameObject(gameObject);
		}

		// A left press selects it, as in Unity; the other pointer events change nothing drawn here.
		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left && IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null)
				EventSystem.current.SetSelectedGameObject(gameObject, eventData);
		}
		public virtual void OnPointerUp(PointerEventData eventData) { }
		public virtual void OnPointerEnter(PointerEventData eventData) { }
		public virtual void OnPointerExit(PointerEventData eventData) { }
		public virtual void OnSelect(BaseEventData eventData) { }
		public virtual void OnDeselect(BaseEventData eventData) { }

		// A move selects the explicit link of that side (the start's buttons navigate explicitly, by the links the game sets).
		public virtual void OnMove(AxisEventData eventData)
		{
			var nav = navigation;
			var dir = eventData.moveDir;
			// Only Explicit links are followed; Unity also searches by position in the Automatic,
			// Horizontal and Vertical modes, and follows an active explicit link even when it is
			// not interactable, which this stub skips.
			var next = nav.mode != Navigation.Mode.Explicit ? null : dir == MoveDirection.Left ? nav.selectOnLeft : dir == MoveDirection.Right ? nav.selectOnRight : dir == MoveDirection.Up ? nav.selectOnUp : nav.selectOnDown;
			if (next != null && next.isActiveAndEnabled && next.IsInteractable()) next.Select();
		}
	}

	public class Button : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
			m_OnClick.Invoke();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			if (IsActive() && IsInteractable()) m_OnClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] bool m_IsOn;
		public Graphic graphic;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public bool isOn
		{
			get => m_IsOn;
			set
			{
				if (m_IsOn == value) return;
				// Unity also fades graphic to alpha 1 or 0 with CrossFadeAlpha when isOn changes;
				// this stub leaves graphic untouched.
				m_IsOn = value;
				onValueChanged.Invoke(m_IsOn);
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			if (IsActive() && IsInteractable()) isOn = !isOn;
		}
	}
}
