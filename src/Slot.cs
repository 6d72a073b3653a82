using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Slot : MonoBehaviour
{
    #region variables
    /// <summary>
    /// A slot holds at most one block, its first child; null means the slot is empty.
    /// </summary>
    public GameObject item
    {
        get
        {
            if (transform.childCount > 0) return transform.GetChild(0).gameObject;
            return null;
        }
    }

    public Block.BlockReturnType rtype;
    public bool isOver;
    public DragHandler dh;
    public bool SelectObject = false;
    /// <summary>
    /// Each frame, slots compete to be nearestObject; actualizeNearestSlotFeedback then moves the
    /// winner to previousNearestObject, which the drop uses, and resets the search.
    /// </summary>
    public static Slot nearestObject = null;
    public static Slot previousNearestObject = null;
    private float detectionDistance = 1f;
    public bool IsLocked = false;

    public static float nearestDistance;
    #endregion
    void Start() {
        if (transform.parent.GetComponent<DragHandler>() != null)
            dh = transform.parent.GetComponent<DragHandler>();
        else if (transform.parent.transform.parent.GetComponent<DragHandler>() != null)
            dh = transform.parent.transform.parent.GetComponent<DragHandler>();
    }

    public void Update() {
        actualizeNearestSlotInfo();
    }

    #region drop event
    /// <summary>
    /// Called when a Block is released onto this Slot.
    /// </summary>
    public void drop()
    {
        if (IsLocked)
            return;

        // A filled slot ignores the drop, and a block of another return type is not attached.
        if (!item)
        {
            Transform itemBlock = DragHandler.itemBeingDragged.transform;
            SelectObject = true;
            Block bl = itemBlock.GetComponent<Block>();
            if (canHoldBlock(bl)) {
                itemBlock.SetParent(transform);
                SetPivot(itemBlock.GetComponent<RectTransform>(), Vector2.up);
                GetComponent<Image>().enabled = true;

                itemBlock.localPosition = new Vector3(itemBlock.localPosition.x, itemBlock.localPosition.y, 0);
                itemBlock.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// Пункт назначения (pivot) автоматически перемещается в "RectTransform", чтобы сохранить форму нашего отражения для пользователя.
    /// </summary>
    public void SetPivot(RectTransform rectTransform, Vector2 pivot)
    {
        if (rectTransform == null) return;

        Vector2 size = rectTransform.rect.size;
        Vector2 deltaPivot = rectTransform.pivot - pivot;
        // Example: a 100x40 rect moving its pivot from (0.5,0.5) to (0,1) shifts localPosition by
        // (50,-20), so the block stays put on screen.
        Vector3 deltaPosition = new Vector3(deltaPivot.x * size.x, deltaPivot.y * size.y);
        rectTransform.pivot = pivot;
        rectTransform.localPosition -= deltaPosition;
    }

    /// <summary>
    /// Both your Slots and your DragHandlers (Blocks) store values of rtype enums.
    /// This method reads rtype from the Slot and sets the Image.color of the background (the Slot's parent by default) depending
    /// on the returned type.
    /// </summary>
    public void SetBackgroundColor(Image background = null)
    {
        if (background == null) {
            background = transform.parent.GetComponent<Image>();
        }

        switch (rtype)
        {
            case Block.BlockReturnType.rtInt:
                background.color = new Color(0.2f, 0.584f, 1.0f);
                break;
            case Block.BlockReturnType.rtIdObj:
                background.color = new Color(0.784f, 0.784f, 0.784f);
                break;
            case Block.BlockReturnType.rtBool:
                background.color = new Color(0.8627f, 0.4314f, 0.137f);
                break;
        }
    }

    public bool canHoldBlock(Block blockToDropInSlot)
    {
        return (blockToDropInSlot != null && blockToDropInSlot.rtype == this.rtype);
    }

    #endregion

    #region S'occuper du drop des blocs de code
    // Find nearest object for drag feedback + drop
    public static void actualizeNearestSlotFeedback() {
        if (previousNearestObject != null) {
            previousNearestObject.desactivateFeedbackDrop();
        }

        bool isCompatible = false;
        if (DragHandler.itemBeingDragged != null && nearestObject != null)
            isCompatible = nearestObject.canHoldBlock(DragHandler.itemBeingDragged.GetComponent<Block>());

        // 1000 is the reset value, so feedback shows only when some slot was found within range
        // this round.
        if (isCompatible && nearestDistance != 1000) {
            nearestObject.activateFeedbackDrop();
        }

        previousNearestObject = nearestObject;
        nearestObject = null;
        nearestDistance = 1000;
    }

    //check if the next object it is this one
    private void actualizeNearestSlotInfo() {
        if (IsLocked)
            return;

        // Slots inside the dragged block are skipped so a block cannot be dropped into itself.
        if (DragHandler.itemBeingDragged != null && this.transform.childCount == 0 &&
            !IsChildOf(DragHandler.itemBeingDragged.transform, this.transform)) { // dragging and no child
            Transform child = DragHandler.itemBeingDragged.GetComponent<Block>().anchor.transform;
            Vector2 p1 = new Vector2(transform.position.x, transform.position.y);
            Vector2 p2 = new Vector2(child.position.x, child.position.y);
            float distance = Vector2.Distance(p1, p2);
            // Distance is from the slot to the dragged block's anchor; only slots closer than 1
            // world unit can win.
            if (distance < detectionDistance && distance < nearestDistance) {
                nearestDistance = distance;
                nearestObject = this;
            }
        }
    }

    /// <summary>
    /// O(n). Check if the slot is the target block or lies inside it.
    /// /!\ if no next -> end of script -> name "ZoneCodeBlock" or "Dock"
    /// </summary>
    /// <param name="target">Target block.</param>
    /// <param name="slot">Current slot block</param>
    /// <returns>If it is a child.</returns>
    private bool IsChildOf(Transform target, Transform slot) {
        if (slot.gameObject.GetInstanceID() == target.gameObject.GetInstanceID()) {
            return true;
        } else if (slot.gameObject.name == "ZoneCodeBlock" || slot.gameObject.name == "Dock") {
            return false;
        } else {
            return this.IsChildOf(target, slot.parent);
        }
    }

    /// <summary>
    /// Shows the drop feedback on this slot
    /// </summary>
    private void activateFeedbackDrop() {
        transform.GetComponent<Image>().enabled = true;
        // Color takes 0..1 channels, so 255 clamps to full intensity.
        transform.GetComponent<Image>().color = new Color(0, 255, 0, 0.4f);
    }

    /// <summary>
    /// Hides the drop feedback on this slot
    /// </summary>
    private void desactivateFeedbackDrop() {
        transform.GetComponent<Image>().enabled = false;
        transform.GetComponent<Image>().color = new Color(255, 0, 0, 0.2f);
    }

    #endregion
}
