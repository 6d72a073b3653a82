/*
 * Applies the text typed in an input field in one of three ways. It can swap the field for a text
 * label showing that text, rename the last prefab, or rename the last variable. Both renames then
 * refresh the code layout.
 */
using UnityEngine;
using UnityEngine.UI;


public class ChangeName : MonoBehaviour
{
    public GameObject Text;

    public GameObject InputField;

    public void ChangeActive()
    {
        string textInput = InputField.transform.GetComponent<InputField>().text;
        // Passing true lets the search include inactive objects, which matters because the Text
        // object is only activated on the next line.
        Text.transform.GetComponentInChildren<Text>(true).text = textInput;
        Text.SetActive(true);
        InputField.SetActive(false);
    }

    public void actualizePrefab()
    {
        string nameInput = InputField.transform.GetComponent<InputField>().text;
        BlockPrefabsManager.Instance.actualizeLastPrefabName(nameInput);
        GuiEditManager.Instance.updateCodeLayout(null);
    }

    public void actualizeVariable()
    {
        string nameInput = InputField.transform.GetComponent<InputField>().text;


        // If the name is already taken, the whole enclosing block and its variable are removed
        // instead of renamed.
        if (VariableManager.Instance.isNameAvailable(nameInput))
        {
            VariableManager.Instance.actualizeLastVariableName(nameInput);
        }
        else
        {
            // Assumes a Block component sits on this object or on a parent. The block is detached
            // first so it leaves the hierarchy at once, since Destroy only takes effect at the end
            // of the frame.
            Block block = GetComponentInParent<Block>();
            VariableManager.Instance.RemoveVariable(block.CustomId);
            block.transform.SetParent(null);
            Destroy(block.gameObject);
        }
        GuiEditManager.Instance.updateCodeLayout(null);
    }


}
