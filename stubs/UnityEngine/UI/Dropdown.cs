// Stand-in for Unity's UnityEngine.UI.Dropdown: options, the chosen value shown in the caption, and onValueChanged.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Dropdown : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class OptionData
		{
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
			public OptionData(Sprite image) { this.image = image; }
			public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
			public string text { get; set; }
			public Sprite image { get; set; }
		}
		[Serializable] public class DropdownEvent : UnityEvent<int> { }

		[SerializeField] Text m_CaptionText;
		[SerializeField] int m_Value;
		[SerializeField] List<OptionData> m_Options = new List<OptionData>();
		[SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();

		public Text captionText { get => m_CaptionText; set { m_CaptionText = value; RefreshShownValue(); } }
		public List<OptionData> options { get => m_Options; set { m_Options = value; RefreshShownValue(); } }
		public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
		// Whether the list is open (Show on a click, Hide on a choice).
		public bool isExpanded { get; private set; }

		public int value
		{
			get => m_Value;
			set
			{
				if (value == m_Value || m_Options.Count == 0) return;
				m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
				RefreshShownValue();
				m_OnValueChanged.Invoke(m_Value);
			}
		}

		public void RefreshShownValue()
		{
			var data = m_Options.Count > 0 ? m_Options[Mathf.Clamp(m_Value, 0, m_Options.Count - 1)] : new OptionData();
			if (m_CaptionText != null) m_CaptionText.text = data.text ?? "";
		}

		public void AddOptions(List<OptionData> options) { m_Options.AddRange(options); RefreshShownValue(); }
		public void AddOptions(List<string> options) { foreach (var s in options) m_Options.Add(new OptionData(s)); RefreshShownValue(); }
		public void ClearOptions() { m_Options.Clear(); m_Value = 0; RefreshShownValue(); }

		/// <summary>
		/// Show only sets isExpanded in this stub, while Unity builds the list and one item toggle
		/// per option from the template, so here no items exist for a click to choose from and
		/// value changes only through code.
		/// </summary>
		public void Show() { if (IsActive() && IsInteractable()) isExpanded = true; }
		public void Hide() => isExpanded = false;

		public virtual void OnPointerClick(PointerEventData eventData) => Show();
	}
}
