// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: the current selection, with select/deselect events, and the scene's
// standalone input module's part for it: Submit goes to the selected object, the move axes move the selection.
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

		// As the standalone input module: a move on a new direction, repeated after 0.5 s held, then 10 a second.
		Vector2 m_LastMove;
		float m_NextMove;
		void Update()
		{
			if (m_Selected == null || current != this) return;
			var move = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
			if (move == Vector2.zero) m_LastMove = move;
			else if (Vector2.Dot(move, m_LastMove) <= 0f || Time.unscaledTime >= m_NextMove)
			{
				m_NextMove = Time.unscaledTime + (Vector2.Dot(move, m_LastMove) > 0f ? 0.1f : 0.5f);
				m_LastMove = move;
				var dir = Mathf.Abs(move.x) > Mathf.Abs(move.y) ? (move.x > 0 ? MoveDirection.Right : MoveDirection.Left) : (move.y > 0 ? MoveDirection.Up : MoveDirection.Down);
				ExecuteEvents.Execute<IMoveHandler>(m_Selected, h => h.OnMove(new AxisEventData(this) { moveDir = dir }));
			}
			if (Input.GetButtonDown("Submit")) ExecuteEvents.Execute<ISubmitHandler>(m_Selected, h => h.OnSubmit(new BaseEventData(this)));
		}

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
