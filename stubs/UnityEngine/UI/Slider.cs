// Stand-in for Unity's UnityEngine.UI Slider (a clamped value, onValueChanged, stepped by a move) and Scrollbar.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }

		[SerializeField] float m_MinValue;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] protected float m_Value;
		[SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

		public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
		public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value); } }
		public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value); } }
		public virtual float value { get => m_Value; set => Set(value); }

		// As a horizontal slider: a move left or right (with no link that way) steps the value by a tenth of the range; the other moves navigate.
		public override void OnMove(AxisEventData eventData)
		{
			var dir = eventData.moveDir;
			if (IsActive() && IsInteractable() && (dir == MoveDirection.Left && navigation.selectOnLeft == null || dir == MoveDirection.Right && navigation.selectOnRight == null))
				Set(m_Value + (dir == MoveDirection.Right ? 0.1f : -0.1f) * (m_MaxValue - m_MinValue));
			else base.OnMove(eventData);
		}

		// Clamped to the range; onValueChanged when it changes.
		void Set(float input)
		{
			float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (m_Value == v) return;
			m_Value = v;
			m_OnValueChanged.Invoke(v);
		}
	}

	public class Scrollbar : Selectable { }
}
