/*
 * Describes one saved group of code blocks: the id, family, name, block count and JSON text are
 * serialized, while the block list, unavailable ids and model are kept out of serialization.
 * Outside Adventure mode, Create sends the JSON to the server and the returned id replaces the
 * local one. UpdateName sends renames to the server in the same way.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
  
[System.Serializable] 
public class BlocsPrefabs  {
	public static int instanceCount = 0;
	public int Family_idFamily;
	public int idBlocsPrefabs;
	public string name;
	public int nbBlocs;
	public string jsonString;
	[NonSerialized]
	[Newtonsoft.Json.JsonIgnore]
	public List<BlockInstance> blockList;
	[NonSerialized]
	[Newtonsoft.Json.JsonIgnore]
	public List<int> notAvailable;
	[NonSerialized]
	[Newtonsoft.Json.JsonIgnore]
	public Block model;
	public BlocsPrefabs()
	{
		Family_idFamily = -1;
		// Ids come from a static counter, so each new object gets the next local number until the
		// server supplies its own id.
		idBlocsPrefabs = instanceCount;
		instanceCount++;
		name = string.Empty;
		nbBlocs = 0;
		jsonString = string.Empty;
		blockList = new List<BlockInstance> ();
		notAvailable = new List<int> ();
	}
	  public BlocsPrefabs Clone()
    {
        //Copies the serialized fields only; the non serialized ones are left empty
        BlocsPrefabs copy = (BlocsPrefabs)MemberwiseClone();
        copy.blockList = null;
        copy.notAvailable = null;
        copy.model = null;
        return copy;
    }
	public int CountChild()
	{
		int count = 0;
		foreach(BlockInstance bInstance in blockList)
		{
			// Only function and control blocks are counted; blocks of any other type are ignored.
			if(bInstance.BlockType == (int)Block.BlockType.tFonction  || bInstance.BlockType == (int)Block.BlockType.tControle)
			{
				count ++;
			}
		}
		return count;
	}
	
	public void Create()
	{

		if(Settings.state !=  Settings.State.Adventure)
		{
			Renvevo.Api.ApiConnection.CodeCreate(jsonString,OnCreated);
		}
	}
	public void UpdateName(string name)
	{
		this.name = name;
		if(Settings.state !=  Settings.State.Adventure)
		{
			Renvevo.Api.ApiConnection.CodeUpdateName(idBlocsPrefabs.ToString(), name, null);
		}
	}
	/// <summary>
	/// The server result is cast to Int32 and replaces the local id, and the model's CustomId is
	/// updated to match when a model is attached. A null result leaves the id unchanged.
	/// </summary>
	private void OnCreated(object val_dataFromServer ,int errorCode = -1)
	{
		if(val_dataFromServer != null)
		{
			Int32 id = (Int32) val_dataFromServer;
			this.idBlocsPrefabs = id;
			if(model)
			{
				model.CustomId = id;
			}
		}
	}
	public void PrintDebug()
	{
		Debug.Log ("Prefab -----"+name + "-----\n idBlocsPrefabs = "+  idBlocsPrefabs + "\n Family_idFamily = "+  Family_idFamily +"\n nbBlocs = "+  nbBlocs );
		BlockInstance.PrintDebugForList (blockList);
	}
}
