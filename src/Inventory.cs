/*
 * Writes the names of the items held in the child slots of a container into a text label. The
 * label is rebuilt from scratch at Start and on each HasChanged call.
 */
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
 
public class Inventory : MonoBehaviour, IHasChanged
{
    [SerializeField] Transform slots;
    [SerializeField] Text inventoryText;
 
    void Start()
    {
        HasChanged();
    }
 
    public void HasChanged()
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        // The text starts with " - " and the same separator follows each item. Items A and B give
        // " - A - B - ", and no items leave just " - ".
        builder.Append(" - ");
 
        foreach (Transform slotTransform in slots)
        {
            // Every direct child of slots must carry a Slot component. Children whose item is null
            // are skipped.
            GameObject item = slotTransform.GetComponent<Slot>().item;
            if (item)
            {
                builder.Append(item.name);
                builder.Append(" - ");
            }
        }
        inventoryText.text = builder.ToString();
    }
}
