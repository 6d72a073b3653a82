/*
 * Left clicks on a slot, outside Adventure state, select the block palette category matching the
 * return type of the Slot on the first child.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SlotParent : MonoBehaviour, IPointerClickHandler
{
	public void OnPointerClick(PointerEventData eventData)
	{
		// Assumes the first child carries a Slot; it is read before the click checks.
		Slot slot = transform.GetChild(0).GetComponent<Slot>();

		if (eventData.button != PointerEventData.InputButton.Left || Settings.state == Settings.State.Adventure)
			return;

		//Selectionne la categorie correspondant au type du slot
		if (slot.rtype == Block.BlockReturnType.rtIdObj)
		{
			if (ContentFonction.instance.categoryBtnUnit.activeSelf)
			{
				ContentFonction.instance.categoryBtnUnit.GetComponent<ScriptCategoryAnim>().onSelectElement();
			}
		}
		else if (slot.rtype == Block.BlockReturnType.rtSound)
		{
			if (ContentFonction.instance.categoryBtnMusic.activeSelf)
			{
				ContentFonction.instance.categoryBtnMusic.GetComponent<ScriptCategoryAnim>().onSelectElement();
			}
		}
		else if (slot.rtype == Block.BlockReturnType.rtInt || slot.rtype == Block.BlockReturnType.rtString)
		{
			if (ContentFonction.instance.categoryBtnOperation.activeSelf)
			{
				ContentFonction.instance.categoryBtnOperation.GetComponent<ScriptCategoryAnim>().onSelectElement();
			}
		}
		else if (slot.rtype == Block.BlockReturnType.rtBool && ContentFonction.instance.categoryBtnCondition.activeSelf)
		{
			ContentFonction.instance.categoryBtnCondition.GetComponent<ScriptCategoryAnim>().onSelectElement();
		}
	}
}
