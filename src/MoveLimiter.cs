/*
 * Component placed on each editor control that limits what a mission allows; type picks which
 * setting it drives and id names the object it limits. Toggles copy their state into flags of
 * Settings.levelData.adventure or into the LessonsManager action array, which is sent to the
 * server. Inventory fields store a count per object and recompute the category flag shared by
 * sibling controls. The OnClickCan handlers set permissions on the object currently held in
 * LevelEditor.LevelObjectInstance.
 */
using Renvevo.Api;
using static Renvevo.Main;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MoveLimiter : MonoBehaviour
{
    /// <summary>
    /// Each method switches on this value; a type with no case in that switch leaves the method's
    /// target data unchanged.
    /// </summary>
    public enum ToggleType
    {
        Jetpack,
        Dash,
        Melee,
        Shoot,
        Move,
        Jump,
        CenterCamera,
        Tools,
        Code,
        SelectionTools,
        LD_IA,
        LD_BONUS,
        LD_TILE,
        LD_DECO,


        MoveObj,
        RotateObj,
        DeleteObj,
        SetLayerObj
    };
    public ToggleType type;
    public Text text;

    /// <summary>
    /// Key of this control's object in authorizedObjects, and the object id sent with inventory
    /// edits.
    /// </summary>
    public int id;

    public GameObject iconLock;
    public GameObject iconUnlock;
    public GameObject iconNotEditable;


    // Use this for initialization
    void Start ()
    {
        if (Settings.state != Settings.State.God)   return;
    }
    public void ChangeBlockAuthorized(InputField field)
    {
        // int.Parse throws on blank or non-numeric text before anything is stored.
        int val = int.Parse(field.text);
        // The dictionary and the entry are created on first use, so the assignment below never
        // hits a missing key.
        if (Settings.levelData.adventure.authorizedObjects == null)
        {
            Settings.levelData.adventure.authorizedObjects = new Dictionary<int, int>();
        }
        if(!Settings.levelData.adventure.authorizedObjects.ContainsKey(id))
        {
            Settings.levelData.adventure.authorizedObjects.Add(id, 0);
        }
        Settings.levelData.adventure.authorizedObjects[id] = val;

        ApiConnection.LevelMissionEditInventory(UserData.token, Settings.levelData.iD, id, val, null);
        SetFlagsCategory();
    }

    /// <summary>
    /// Sets this category's LD flag to true when any sibling control's object has a count above 0;
    /// every sibling is expected to carry a MoveLimiter. For example, siblings with ids 4 and 5 and
    /// counts {4: 0, 5: 2} give true, while counts that are all zero or absent give false.
    /// </summary>
    void SetFlagsCategory()
    {
        bool b = false;

        Transform parent = transform.parent;
        int max = parent.childCount;
        int blockId;

        for (int i = 0; i < max; ++i)
        {
            blockId = parent.GetChild(i).GetComponent<MoveLimiter>().id ;

            if (Settings.levelData.adventure.authorizedObjects.ContainsKey(blockId) && Settings.levelData.adventure.authorizedObjects[blockId] > 0)
            {
                b = true;
                break;
            }
        }

        // Only the four LD types write a flag; other types compute b and discard it.
        switch (type)
        {
            case ToggleType.LD_IA:
                Settings.levelData.LD_IA = b;
                break;

            case ToggleType.LD_BONUS:
                Settings.levelData.LD_BONUS = b;
                break;

            case ToggleType.LD_TILE:
                Settings.levelData.LD_TILE = b;
                break;

            case ToggleType.LD_DECO:
                Settings.levelData.LD_DECO = b;
                break;
        }
        Debug.LogWarning("IA: " + Settings.levelData.LD_IA + " BONUS: " + Settings.levelData.LD_BONUS + " TILE: " + Settings.levelData.LD_TILE + " DECO: " + Settings.levelData.LD_DECO);
    }
    /// <summary>
    /// Copies the Toggle on this object into the adventure flag chosen by type.
    /// </summary>
    public void changeStatus()
    {
        switch (type)
        {
            case ToggleType.Jetpack:
                Settings.levelData.adventure.hasJetpack = GetComponent<Toggle>().isOn;
                break;
            case ToggleType.Dash:
                Settings.levelData.adventure.hasDash = GetComponent<Toggle>().isOn;
                break;
            case ToggleType.Melee:
                Settings.levelData.adventure.hasMelee = GetComponent<Toggle>().isOn;
                break;
            case ToggleType.Shoot:
                Settings.levelData.adventure.hasShoot = GetComponent<Toggle>().isOn;
                break;
            case ToggleType.Move:
                Settings.levelData.adventure.hasMove = GetComponent<Toggle>().isOn;
                break;
            case ToggleType.Jump:
                Settings.levelData.adventure.hasJump = GetComponent<Toggle>().isOn;
                break;
            case ToggleType.CenterCamera:
                Settings.levelData.adventure.CenterCamera = GetComponent<Toggle>().isOn;
                break;
            case ToggleType.Tools:
                Settings.levelData.adventure.Tools = GetComponent<Toggle>().isOn;
                break;
            case ToggleType.Code:
                Settings.levelData.adventure.Code = GetComponent<Toggle>().isOn;
                break;
            case ToggleType.SetLayerObj:
                Settings.levelData.adventure.Code = GetComponent<Toggle>().isOn;
                break;
            case ToggleType.SelectionTools:
                Settings.levelData.adventure.SelectionTools = GetComponent<Toggle>().isOn;
                break;
        }
    }
    public void UpdateActionsList()
    {
        // Slots 0 to 6 of actions follow Jetpack through CenterCamera, the first seven ToggleType
        // members in order. The whole array is sent after each change, so the other slots keep
        // their last values.
        bool val = GetComponent<Toggle>().isOn;
        switch (type)
        {
            case ToggleType.Jetpack:
                LessonsManager.instance.actions[0] = val ? 1 : 0;
                break;
            case ToggleType.Dash:
                LessonsManager.instance.actions[1] = val ? 1 : 0;
                break;
            case ToggleType.Melee:
                LessonsManager.instance.actions[2] = val ? 1 : 0;
                break;
            case ToggleType.Shoot:
                LessonsManager.instance.actions[3] = val ? 1 : 0;
                break;
            case ToggleType.Move:
                LessonsManager.instance.actions[4] = val ? 1 : 0;
                break;
            case ToggleType.Jump:
                LessonsManager.instance.actions[5] = val ? 1 : 0;
                break;
            case ToggleType.CenterCamera:
                LessonsManager.instance.actions[6] = val ? 1 : 0;
                break;
        }
        ApiConnection.LevelMissionPlayerAction(UserData.token, Settings.levelData.iD, LessonsManager.instance.actions, null);

    }

    public void ChangeIconEdit()
    {
        // Reads the editor's current object instance, so the icons show the state of whichever
        // object is held there at the time of the call.
        iconNotEditable.SetActive(!Renvevo.Level.LevelEditor.LevelObjectInstance.editable);
    }

    public void OnClickEdit(bool val)
    {

    }

    public void ChangeIconLock()
    {

        iconLock.SetActive(Renvevo.Level.LevelEditor.LevelObjectInstance.wasPlacedByLD);
        iconUnlock.SetActive(!Renvevo.Level.LevelEditor.LevelObjectInstance.wasPlacedByLD);
    }

    public void OnClickLock(bool val)
    {

    }

    /// <summary>
    /// These handlers write straight to that instance and send nothing to the server.
    /// </summary>
    public void OnClickCanMove(bool val)
    {
        Renvevo.Level.LevelEditor.LevelObjectInstance.canMove = val;
    }

    public void OnClickCanFlip(bool val)
    {
        Renvevo.Level.LevelEditor.LevelObjectInstance.canFlip = val;
    }
    public void OnClickCanRotate(bool val)
    {
        Renvevo.Level.LevelEditor.LevelObjectInstance.canRotate = val;
    }
    public void OnClickCanErase(bool val)
    {
        Renvevo.Level.LevelEditor.LevelObjectInstance.canDelete = val;
    }
    public void OnClickCanProgram(bool val)
    {
        Renvevo.Level.LevelEditor.LevelObjectInstance.canProgram = val;
    }
    public void OnClickCanSetLayer(bool val)
    {
        Renvevo.Level.LevelEditor.LevelObjectInstance.canSetLayer = val;
    }
    public void OnClickCanDuplicate(bool val)
    {
        Renvevo.Level.LevelEditor.LevelObjectInstance.canClone = val;
    }




}
