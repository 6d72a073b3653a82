/*
 * Holds one lazily created shared list of block prefabs, and lets callers rename the most recently
 * added prefab or look a prefab up by its id.
 */
using UnityEngine;
using System.Collections.Generic;
using Renvevo.Api;
using Newtonsoft.Json;
using Renvevo.Level;
  
/// <summary>
/// Stocker toute les informations liées à la transformation des prefabs
/// </summary>
public class BlockPrefabsManager{

	public List<BlocsPrefabs> BlockPrefabsList;
   
	private static BlockPrefabsManager _Instance = null;
	public BlockPrefabsManager(){
		BlockPrefabsList = new List<BlocsPrefabs> ();
	}   

	 public static BlockPrefabsManager Instance
  {
	  get {
		  if(_Instance == null)
		  {
			  _Instance = new BlockPrefabsManager();
		  }
		  return _Instance;
	  }
	 private set{
		 _Instance = value;
	 }
  }
	/// <summary>
	/// Renames the last entry in the list, so with three prefabs the one at index 2 is changed;
	/// UpdateName also sends the new name to the server outside Adventure mode. An empty list only
	/// logs a warning.
	/// </summary>
	public void actualizeLastPrefabName(string name)
	{
		int count = BlockPrefabsList.Count;
		if(count == 0)
		{
			Debug.LogWarning("No prefab registered");
			return;
		}
		BlocsPrefabs blocPref = BlockPrefabsList[count-1];
		blocPref.UpdateName (name);
	}
	/// <summary>
	/// Returns the first prefab whose id matches, or null when none does.
	/// </summary>
	public BlocsPrefabs prefabOfId(int id)
	{
		return BlockPrefabsList.Find(x => x.idBlocsPrefabs == id);
	}
}
