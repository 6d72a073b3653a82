/*
 * Opens the shared block help panel with this object's assigned prefab when clicked.
 */
using UnityEngine;
using UnityEngine.UI;


public class BlocPrefabDesc : MonoBehaviour
{

    
    public BlocsPrefabs BP;
    public void OnClick()
    {
        GuiEditManager.Instance.helpPanel.GetComponent<BlockHelpPanel>().OpenPanel(BP);
    }
}
