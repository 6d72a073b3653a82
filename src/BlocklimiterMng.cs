/*
 * Builds an editor list with one labelled input row per block, taken in turn from four description
 * lists on ContentFonction.instance. Each row is pre-filled with the count stored in
 * availableBlocs for that block. Ending an edit in a row sends its value to the server through
 * syncList, which finds the row again by its GameObject name, so row names must match BlockName
 * members.
 */
using Renvevo.Level;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BlocklimiterMng : MonoBehaviour
{
    public GameObject   content;
    public List<GameObject> blocList;


    /// <summary>
    /// Set to true once Start has built every row.
    /// </summary>
    public bool finishStart = false;

	// Use this for initialization
	void Start ()
    {
        blocList = new List<GameObject>();
        createList();
        finishStart = true;
    }

    public void createList()
    {
        createFromList(ContentFonction.instance.fonctionsDesc);
        createFromList(ContentFonction.instance.controlesDesc);
        createFromList(ContentFonction.instance.InfoDesc);
        createFromList(ContentFonction.instance.operationsDesc);
    }

    public void createFromList(List<ContentFonction.BlockStruct> list)
    {
        for(int i = 0; i < list.Count; ++i)
        {
            // Child 0 of the prefab is expected to hold the label Text and child 1 the InputField.
            // Each row is named after its block so that syncList can find it with Find.
            GameObject newField = Instantiate(Resources.Load<GameObject>("Prefab/MissionEditor/Field"));

            InputField field = newField.transform.GetChild(1).GetComponent<InputField>();
            blocList.Add(newField);
            newField.transform.SetParent(content.transform);
            newField.transform.localPosition = Vector3.zero;
            newField.transform.localScale = Vector3.one;
            newField.name =list[i].name.ToString();
            newField.transform.GetChild(0).GetComponent<Text>().text = newField.name;
            if(Settings.levelData.adventure.availableBlocs.ContainsKey(list[i].name))
            {
                field.text = Settings.levelData.adventure.availableBlocs[list[i].name].ToString();
            }
            // newField is declared inside the loop, so each listener captures its own row.
            field.onEndEdit.AddListener((string a) =>
            {
                syncList(newField.name);
                });


        }
    }

    public void syncList(string blockName)
    {
        // Enum.Parse throws if the row name is not a BlockName member.
        BlockName name=(BlockName)System.Enum.Parse(typeof(BlockName), blockName);

        InputField field = content.transform.Find(blockName).GetComponentInChildren<InputField>();
        int val = 0;
        // TryParse leaves val at 0 for empty or non-numeric text, so clearing a field sends 0.
        int.TryParse(field.text, out val);
        Debug.LogWarning("CONTAINS: "+name+" / "+(int)name+" = "+ val);
        Renvevo.Api.ApiConnection.LevelMissionEditBlockWhiteList(Renvevo.Main.UserData.token, Settings.levelData.iD, (int)name, val, null);
    }
}
