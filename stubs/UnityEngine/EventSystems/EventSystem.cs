// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: the current selection, with select/deselect events.
namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		GameObject m_Selected;
		bool m_Selecting;

		// Like Unity: the first enabled EventSystem.
		public static EventSystem current
		{
			get
			{
				foreach (var es in FindObjectsOfType<EventSystem>())
					if (es.isActiveAndEnabled) return es;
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
