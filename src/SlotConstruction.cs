/*
 * Takes the dragged block into this slot: it reparents it, sets z to 0, resets its scale and shows
 * its next connector. The pivot moves to top-left without moving the block on screen.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SlotConstruction : MonoBehaviour
{
	#region variables
	public Block.BlockType type;
	public GameObject item
	{
		get
		{
			if (transform.childCount > 0) return transform.GetChild(0).gameObject;
			return null;
		}
	}
	#endregion

	#region S'occuper du drop des blocs de code
	/// <summary>
	/// Пункт назначения (pivot) автоматически перемещается в "RectTransform", чтобы сохранить форму нашего отражения для пользователя.
	/// </summary>
	public void SetPivot(RectTransform rectTransform, Vector2 pivot)
	{
		if (rectTransform == null) return;

		Vector2 size = rectTransform.rect.size;
		Vector2 deltaPivot = rectTransform.pivot - pivot;
		Vector3 deltaPosition = new Vector3(deltaPivot.x * size.x, deltaPivot.y * size.y);
		// Example: a 100 by 40 rect moved from pivot (0.5, 0.5) to (0, 1) gets deltaPosition (50,
		// -20), so localPosition moves by (-50, +20) and the rect stays put.
		rectTransform.pivot = pivot;
		rectTransform.localPosition -= deltaPosition;
	}

	public void drop() {
        if (DragHandler.itemBeingDragged == null) {
            return;
        }

        Transform itemBlock = DragHandler.itemBeingDragged.transform;
        Transform next = itemBlock.Find("next");
		itemBlock.SetParent(transform);
		SetPivot(itemBlock.GetComponent<RectTransform>(), Vector2.up);
        itemBlock.localPosition = new Vector3(itemBlock.localPosition.x, itemBlock.localPosition.y, 0);
        itemBlock.localScale = Vector3.one;

        if (next)
			next.gameObject.SetActive(true);

        // On the first adventure island, a drop while tutorial mission index 5 is current moves
        // the tutorial on a step.
        if (Settings.state == Settings.State.Adventure &&
            Settings.levelData.adventure.islandIndex == 0 &&
            TutoAdventureManager.Instance.currentMissionIndex == 5)
            TutoAdventureManager.Instance.GoNextStep();
    }
    #endregion
}
