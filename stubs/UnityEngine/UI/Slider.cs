// Stand-in for Unity's UnityEngine.UI Slider and Scrollbar: a clamped value and onValueChanged.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
		[Serializable] public class SliderEvent : UnityEvent<float> { }

		[SerializeField] float m_MinValue;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] protected float m_Value;
		[SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

		public Direction direction { get; set; }
		public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
		public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value); } }
		public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value); } }
		public virtual float value { get => m_Value; set => Set(value); }

		public float normalizedValue
		{
			get => Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value);
			set => this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value);
		}

		void Set(float input)
		{
			float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (m_Value == v) return;
			m_Value = v;
			m_OnValueChanged.Invoke(v);
		}
	}

	public class Scrollbar : Selectable
	{
		[Serializable] public class ScrollEvent : UnityEvent<float> { }

		[SerializeField] float m_Value;
		[SerializeField] float m_Size = 0.2f;
		[SerializeField] ScrollEvent m_OnValueChanged = new ScrollEvent();

		public ScrollEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
		public float size { get => m_Size; set => m_Size = Mathf.Clamp01(value); }
		public float value
		{
			get => m_Value;
			set
			{
				float v = Mathf.Clamp01(value);
				if (m_Value == v) return;
				m_Value = v;
				m_OnValueChanged.Invoke(v);
			}
		}
	}
}
