/*
 * Shows a help panel either for a single block, as a title and description text, or for a block
 * prefab, as a title and a rebuilt list of block instances. The panel hides itself at start and
 * clears its previous content each time it opens.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlockHelpPanel : MonoBehaviour
{

	public Text titleText;
	public Text descriptionText;
	public Transform descriptionSpace;

	void Start(){
		gameObject.SetActive (false);
	}

	public void OpenPanel (ContentFonction.BlockStruct block){
		// Old children are destroyed so repeated opens don't stack content, but Destroy only takes
		// effect at the end of the frame.
		foreach (Transform child in descriptionSpace.transform) {
			GameObject.Destroy (child.gameObject);
		}
		gameObject.SetActive (true);
		descriptionText.gameObject.SetActive (true);
		titleText.text = "Bloc \"" + block.name + "\"";
		descriptionText.text  = block.description;

	}
	public void OpenPanel (BlocsPrefabs BP){
		foreach (Transform child in descriptionSpace.transform) {
			GameObject.Destroy (child.gameObject);
		}
		gameObject.SetActive (true);
		descriptionText.gameObject.SetActive (false);
		titleText.text = "Bloc \"" + BP.name + "\"";
		if (descriptionSpace == null) {
			Debug.Log ("NULL");
		} else {
			BlockInstance.InstantiateList(BP.blockList, descriptionSpace, descriptionSpace);
		}
		// Turning off width control keeps the layout group from setting the widths of the newly
		// instantiated blocks.
		if (descriptionSpace.transform.GetComponent<VerticalLayoutGroup> () != null) {
			descriptionSpace.transform.GetComponent<VerticalLayoutGroup> ().childControlWidth = false;
		}

	}
	public void ClosePanel(){
		gameObject.SetActive (false);
	}
}
