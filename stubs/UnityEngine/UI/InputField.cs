// Stand-in for Unity's UnityEngine.UI.InputField: text, focus, and the change and end-edit events.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable, IPointerClickHandler
	{
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] protected string m_Text = "";
		[SerializeField] protected Text m_TextComponent;
		[SerializeField] protected Graphic m_Placeholder;
		[SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
		[SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		bool m_AllowInput;

		public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
		public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
		public Text textComponent { get => m_TextComponent; set { m_TextComponent = value; UpdateLabel(); } }
		public Graphic placeholder { get => m_Placeholder; set { m_Placeholder = value; UpdateLabel(); } }
		public bool isFocused => m_AllowInput;

		// Setting the text fires onValueChanged (not onEndEdit) when it changes, as in Unity.
		public string text
		{
			get => m_Text;
			set
			{
				var v = value ?? "";
				if (v == m_Text) return;
				m_Text = v;
				UpdateLabel();
				m_OnValueChanged.Invoke(m_Text);
			}
		}

		// The label shows the text; the placeholder shows while it is empty.
		void UpdateLabel()
		{
			if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
			if (m_TextComponent != null) m_TextComponent.text = m_Text;
		}

		public void ActivateInputField()
		{
			if (IsActive() && IsInteractable()) m_AllowInput = true;
		}

		// Losing focus ends the edit: onEndEdit gets the text, as in Unity.
		public void DeactivateInputField()
		{
			if (!m_AllowInput) return;
			m_AllowInput = false;
			if (IsInteractable()) m_OnEndEdit.Invoke(m_Text);
		}

		public override void OnSelect(BaseEventData eventData)
		{
			base.OnSelect(eventData);
			ActivateInputField();
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			base.OnDeselect(eventData);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left) ActivateInputField();
		}
	}
}
