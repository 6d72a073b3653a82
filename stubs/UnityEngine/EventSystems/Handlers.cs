// Stand-in for Unity's UnityEngine.EventSystems event data and handler interfaces.
namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
	public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }

	public enum MoveDirection { Left = 0, Up = 1, Right = 2, Down = 3, None = 4 }

	public class AxisEventData : BaseEventData
	{
		public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
		public MoveDirection moveDir { get; set; }
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }
		public EventSystem eventSystem { get; }
	}

	/// <summary>
	/// Unity's PointerEventData has many more members, such as pointerId, clickCount, pressPosition
	/// and pointerCurrentRaycast. Only these are here, so code reading the others does not compile
	/// against this stub.
	/// </summary>
	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public InputButton button { get; set; }
		public bool eligibleForClick { get; set; }
		public bool dragging { get; set; }
		public Camera pressEventCamera { get; set; }
		public GameObject pointerEnter { get; set; }
		public GameObject pointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
	}
}
