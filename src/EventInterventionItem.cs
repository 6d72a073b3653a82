/*
 * One row on the intervention board, with text fields showing an event's data. Removal goes to the
 * owning InterventionSettings, which treats the ID text as the event's list index.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventInterventionItem : MonoBehaviour
{
    public InterventionSettings settings;

    public Text ID;
    public Text text;
    public Text type;
    public Text value;
    public Text hasHand;
    public Text pos;
    public Text target;
    public Text once;
    public Text addToTips;
    public Button deleteBtn;

    public void OnRemoveEvent()
    {
        settings.OnRemoveEvent(this);
    }
}
