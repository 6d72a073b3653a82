/*
 * Collapses the editor toolbar: OnToolsReduced hides the delete, flip, rotate, duplicate and
 * reduce buttons and leaves only the expand button shown.
 */
using UnityEngine;

public class ToolsReduce : MonoBehaviour
{
    private void OnToolsReduced()
    {
        GuiEditManager.Instance.deleteButton.SetActive(false);
        GuiEditManager.Instance.flipButton.SetActive(false);
        GuiEditManager.Instance.rotateButton.SetActive(false);
        GuiEditManager.Instance.duplicateButton.SetActive(false);
        GuiEditManager.Instance.reduceButton.SetActive(false);
        GuiEditManager.Instance.expandButton.SetActive(true);
    }
}
