// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: the current selection, with select/deselect events.
namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		GameObject m_Selected;
		bool m_Selecting;

		static EventSystem s_Current;
		// An enabled EventSystem (the one found last time while it still is).
		public static EventSystem current
		{
			get
			{
				if (s_Current != null && s_Current.isActiveAndEnabled) return s_Current;
				s_Current = null;
				foreach (var es in FindObjectsOfType<EventSystem>())
					if (es.isActiveAndEnabled) return s_Current = es;
				return null;
			}
		}

		public GameObject currentSelectedGameObject => m_Selected;

		public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (m_Selecting)
			{
				Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
				return;
			}
			m_Selecting = true;
			if (selected != m_Selected)
			{
				var old = m_Selected;
				if (old != null)
					ExecuteEvents.Execute<IDeselectHandler>(old, h => h.OnDeselect(pointer));
				m_Selected = selected;
				if (selected != null)
					ExecuteEvents.Execute<ISelectHandler>(selected, h => h.OnSelect(pointer));
			}
			m_Selecting = false;
		}
	}
}
