/*
 * Level editor form for building intervention events. Each event is read from dropdowns, fields
 * and toggles, appended to Settings.levelData.adventure.eventsIntervention, and shown as an
 * EventInterventionItem row on a board. A row's ID text is its index in that list; rows are added
 * in list order and renumbered after each removal, so the two stay aligned. The last option of the
 * position and target dropdowns stands for typed coordinates.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class InterventionSettings : MonoBehaviour {

    [Header("First line")]
    public Dropdown eventDropdown;
    public Dropdown conditionDropdown;
    public InputField valueField;
    public InputField textField;
    public GameObject valuePanel;

    [Header("Second line")]
    public Toggle hasHand;
    public Dropdown posDropdown;
    public GameObject posPanel;
    public InputField xPos, yPos;
    public Toggle isMoving;
    public Dropdown targetDropdown;
    public GameObject targetPanel;
    public GameObject targetPosPanel;
    public InputField xTargetPos, yTargetPos;

    [Header("Third line")]
    public Toggle playOnce;
    public Toggle addTips;

    [Header("Board")]
    public Transform board;
    public GameObject itemPrefab;
    public RectTransform scrollViewport;

    // Use this for initialization
    void Start () {
        // Event names are added in enum declaration order, so a dropdown index equals the enum
        // value that CreateInterventionEvent casts and OnChangeEventDropdown compares.
        string[] eventTypes = System.Enum.GetNames(typeof(EventIntervention.eEventIntervention));
        for (int i = 0; i < eventTypes.Length; i++)
        {
            Dropdown.OptionData option = new Dropdown.OptionData();
            option.text = eventTypes[i];
          
            eventDropdown.options.Add(option); 
        }
        eventDropdown.captionText.text = eventDropdown.options[eventDropdown.value].text;
        valueField.text = 0.0f.ToString("0.0");

        // Runs each visibility handler once so the panels match the initial dropdown and toggle
        // states.
        OnChangeEventDropdown();
        OnChangeIsMoving();
        OnChangePosDropdown();
        OnChangeTargetDropdown();
    }

    public void CreateInterventionEvent()
    {
        EventIntervention evt = new EventIntervention();
        // Objects are looked up by the option's text; when no scene object has that name, the
        // typed coordinates are used instead.
        GameObject pos = GameObject.Find(posDropdown.options[posDropdown.value].text);
        GameObject target = GameObject.Find(targetDropdown.options[targetDropdown.value].text);
        
        evt.type = (EventIntervention.eEventIntervention)eventDropdown.value;
        // Blank or non-numeric text in any field read here makes float.Parse throw before the
        // event is added.
        evt.value = float.Parse(valueField.text);
        evt.text = textField.text;
        evt.hasHand = hasHand.isOn;
        evt.dir = LessonsManager.instance.helpCharacter.hand.transform.localEulerAngles.z;
        // With a scene object, the hand position is that object's local position moved back along
        // the hand's up axis by the width of the hand's rect.
        evt.posHand = (pos != null) ? pos.transform.localPosition - LessonsManager.instance.helpCharacter.hand.transform.up * LessonsManager.instance.helpCharacter.hand.GetComponent<RectTransform>().rect.width : new Vector3(float.Parse(xPos.text), float.Parse(yPos.text),0.0f);
        evt.isMovingHand = isMoving.isOn;
        evt.targetPosHand = (target != null) ? target.transform.localPosition : new Vector3(float.Parse(xTargetPos.text), float.Parse(yTargetPos.text), 0.0f);
        evt.once = playOnce.isOn;
        evt.addToTips = addTips.isOn;

        Settings.levelData.adventure.eventsIntervention.Add(evt);

        AddEventToBoard(evt, pos, target);
    }

    private void AddEventToBoard(EventIntervention evt, GameObject pos, GameObject target)
    {
        EventInterventionItem newItem = Instantiate(itemPrefab).GetComponent<EventInterventionItem>();
        RectTransform itemRect = itemPrefab.GetComponent<RectTransform>();
        float itemHeight = itemRect.rect.height;
        float newViewportHeight;
        
        // The ID is read before the row is parented, so the first row gets 0 and each new row gets
        // the index its event just took at the end of the list.
        newItem.ID.text = board.childCount.ToString();
        newItem.text.text = evt.text;
        newItem.type.text = evt.type.ToString();
        newItem.value.text = (evt.type == EventIntervention.eEventIntervention.DEATH || evt.type == EventIntervention.eEventIntervention.TIME) ? evt.value.ToString() : "NONE";
        newItem.hasHand.text = (evt.hasHand) ? "OUI" : "NON";
        newItem.pos.text = (pos != null) ? pos.name : evt.posHand.x.ToString() +";"+ evt.posHand.y.ToString();
        newItem.target.text = (isMoving.isOn) ? ( (target != null) ? target.name : evt.targetPosHand.x.ToString() + ";" + evt.targetPosHand.y.ToString() ) : "NONE";
        newItem.once.text = (evt.once) ? "OUI" : "NON";
        newItem.addToTips.text = (evt.addToTips) ? "OUI" : "NON";

        newItem.gameObject.transform.SetParent(board);
        newItem.transform.localScale = Vector3.one;

        newItem.settings = this;
        newItem.deleteBtn.onClick.AddListener(() => newItem.OnRemoveEvent());

        // For example, rows 40 high and 3 rows give 120 + 30 + 10 = 160.
        newViewportHeight = itemHeight * board.childCount + 30.0f + (board.childCount-1)*5.0f; //30 = title and modulo item / 5 = spacing between items
        // Placing the bottom edge that far below offsetMax.y gives the viewport exactly that
        // height.
        scrollViewport.offsetMin = new Vector2(scrollViewport.offsetMin.x, -newViewportHeight + scrollViewport.offsetMax.y);
    }

    public void OnRemoveEvent(EventInterventionItem item)
    {
        // DestroyImmediate removes the row at once rather than at the end of the frame, so
        // UpdateIds counts and renumbers only the remaining rows.
        DestroyImmediate(item.gameObject);
        Settings.levelData.adventure.eventsIntervention.RemoveAt(int.Parse(item.ID.text));

        UpdateIds();
    }

    private void UpdateIds()
    {
        int childs = board.childCount;

        for (int i = 0; i < childs; i++)
        {
            board.GetChild(i).GetComponent<EventInterventionItem>().ID.text = i.ToString();
        }
    }

    public void OnChangeHandOrientation(float val)
    {
        Vector3 orientation = Vector3.zero;
        orientation.z = val;
        LessonsManager.instance.helpCharacter.hand.transform.localEulerAngles = orientation;
    }

    public void OnChangeEventDropdown()
    {
        if(eventDropdown.value == (int)EventIntervention.eEventIntervention.TIME || eventDropdown.value == (int)EventIntervention.eEventIntervention.DEATH)
        {
            valuePanel.SetActive(true);
        }
        else
        {
            valuePanel.SetActive(false);
        }
    }

    public void OnChangeIsMoving()
    {
        targetPanel.SetActive(isMoving.isOn);
        // Typed target coordinates are shown only when the hand moves and the last target option
        // is picked.
        targetPosPanel.SetActive(isMoving.isOn && targetDropdown.value == (targetDropdown.options.Count-1));
    }

    public void OnChangePosDropdown()
    {
        posPanel.SetActive(posDropdown.value == (posDropdown.options.Count - 1));
    }

    public void OnChangeTargetDropdown()
    {
        targetPosPanel.SetActive(targetDropdown.value == (targetDropdown.options.Count - 1));
    }
}
