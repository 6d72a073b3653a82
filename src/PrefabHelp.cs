/*
 * Shows or hides a prefab block's first child as its content, records the state in showHelp and
 * rebuilds the code layout after each change. Without a child every method does nothing.
 * disablePrefabContent also hides the content and disables its interactions.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PrefabHelp : MonoBehaviour
{
	#region variable
	public bool showHelp;

	public void ToogleHelp()
	{
		if (!showHelp) { // if block hide
			showPrefabContent();
		} else {
			hidePrefabContent();
		}
	}

	public void showPrefabContent(){
		if(this.transform.childCount == 0){
			return;
		}
        transform.GetChild(0).gameObject.SetActive(true);
		showHelp = true;
        GuiEditManager.Instance.updateCodeLayout();
	}

	public void hidePrefabContent(){
		if(this.transform.childCount == 0){
			return;
		}
        transform.GetChild(0).gameObject.SetActive(false);
		showHelp = false;
		GuiEditManager.Instance.updateCodeLayout();
	}

	public void disablePrefabContent(){
		if(this.transform.childCount == 0){
			return;
		}

        hidePrefabContent();
		ContentFonction.DisableInteractions(this.transform.GetChild(0), true);
	}
	#endregion
}
