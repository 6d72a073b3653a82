/*
 * Forwards drag events from this object to the DragHandler on its direct parent, so dragging this
 * object drags the parent instead.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragableInput : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private DragHandler dragHandler;
    private void Awake()
    {
        // Looked up once; with no parent, or no DragHandler on it, every drag event is ignored.
        if (transform.parent)
            dragHandler = transform.parent.GetComponent<DragHandler>();
    }
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (dragHandler == null)
            return;

        dragHandler.OnBeginDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (dragHandler == null)
            return;
        dragHandler.OnDrag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (dragHandler == null)
            return;
        dragHandler.OnEndDrag(eventData);
    }
}
