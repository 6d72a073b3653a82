/*
 * Opens the shared help panel with the stored block's name and description text when clicked.
 */
using UnityEngine;
using UnityEngine.UI;


public class BlockDescription : MonoBehaviour
{

    public ContentFonction.BlockStruct currentBlock;
    public void OnClick()
    {
        GuiEditManager.Instance.helpPanel.GetComponent<BlockHelpPanel>().OpenPanel(currentBlock);
    }
}
