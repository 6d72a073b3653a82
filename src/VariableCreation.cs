/*
 * Creates variable blocks and serves as a drop target that, in delete mode, removes a dropped
 * variable block.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class VariableCreation : MonoBehaviour, IDropHandler
{
	public Transform whereToDock;
	private Transform trashIcon;
	private Transform creationText;
	private bool deleteMode;

	private void Awake()
	{
		// Requires the creation text as first child and the trash icon as second.
		creationText = transform.GetChild(0);
		trashIcon = transform.GetChild(1);
	}

	public void OnVariableCreationBtn()
	{
		GameObject variableObject = Instantiate(ContentFonction.variablePrefab);
		Block bloc = variableObject.GetComponent<Block>();
		Transform info = variableObject.transform.Find("BG").Find("Info");

		variableObject.transform.SetParent(whereToDock);
		// New variables go first in the docking area, with z zeroed so they lie in the panel's
		// plane.
		variableObject.transform.SetAsFirstSibling();
		variableObject.transform.localScale = new Vector3(1f, 1f, 1f);
		variableObject.transform.localPosition = new Vector3(variableObject.transform.localPosition.x, variableObject.transform.localPosition.y, 0f);

		//Le joueur doit saisir le nom de la variable
		info.Find("Text").gameObject.SetActive(false);
		info.Find("InputField").gameObject.SetActive(true);

		VariableManager.Instance.AddVariable(bloc);
		GuiEditManager.Instance.updateCodeLayout(null);

		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		AnalyticsCustom.sendEvent("Code", "VariableCreated", string.Empty, -1, eventParams);
	}

	public void showVariableTrash()
	{
		deleteMode = true;
		trashIcon.gameObject.SetActive(true);
		creationText.gameObject.SetActive(false);
	}

	public void showVariableCreationBtn()
	{
		deleteMode = false;
		trashIcon.gameObject.SetActive(false);
		creationText.gameObject.SetActive(true);
	}

	public void OnDrop(PointerEventData eventData)
	{
		GameObject dragged = DragHandler.itemBeingDragged;
		if (dragged == null)
			return;

		Block bloc = dragged.GetComponent<Block>();
		if (bloc == null)
			return;

		if (deleteMode && bloc.isVariable())
		{
			// In Adventure state the variable is kept, yet the button still returns to creation
			// mode.
			if (Settings.state != Settings.State.Adventure)
			{
				VariableManager.Instance.RemoveVariable(bloc.CustomId);
				ContentFonction.instance.RemoveExistingVariable(bloc.CustomId);
			}
			showVariableCreationBtn();
			return;
		}

		//Retour a la position de depart
		DragHandler dragHandler = dragged.GetComponent<DragHandler>();
		// Any other drop sends the block back to where its drag started.
		dragged.transform.SetParent(dragHandler.startParent);
		dragged.transform.position = dragHandler.startPosition;
	}
}
