/*
 * Static cache of Anima2D sprite meshes grouped by body part. The loaders fill SkinBank, and the
 * lookups read it to return one mesh, a random one, or a whole AppearenceDesc built by reflection,
 * with each public field name of that class used as a part key. A loader must run before any
 * lookup, because the lookups read SkinBank directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Anima2D;
using System.IO;
using System.Reflection;
//simple script banck, all sprite mesh is stocked in a dic and can be called from other Script
public static class AppearenceBank
{
	/// <summary>
	/// The outer key is the lowercased part name, such as "head". The inner key is the mesh name
	/// with everything up to and including its first underscore removed, so "head_0" is stored as
	/// "0".
	/// </summary>
	public static Dictionary<string, Dictionary<string, SpriteMesh>> SkinBank{get;private set;}
	private static string FILE_TYPE = ".asset";
	private static string ROOT = "Assets/Resources/";
	private static string MAIN_PATH = "Character/Mesh/";

	public static string DEFAULT_COLLECTION_SKIN="0";

	private static string URL_BUNDLE = "https://assets.example/AssetBundles/avatarasset_bundle.unity3d.skin";

	public static void LoadAllSkin_old()
	{
		SkinBank = new Dictionary<string, Dictionary<string, SpriteMesh>> ();

		// Scans the project folder on disk. Each subfolder becomes one part key, and only files
		// ending in .asset are loaded, so companion files are skipped.
		string[] fold = Directory.GetDirectories (ROOT + MAIN_PATH);

		//sub folder contain all sprite mesh for a given mesh instance, sorted naturally by the filebrowser
		foreach (string s in fold) 
		{
			string[] currentFile = Directory.GetFiles (s);

			string key = s.Replace (ROOT + MAIN_PATH, string.Empty);
			SkinBank.Add (key.ToLower(), new Dictionary<string, SpriteMesh> ());

			foreach (string sFile in currentFile) 
			{
				string formatedS = Path.GetFileName (sFile).Replace (FILE_TYPE,string.Empty);

				string pathName = MAIN_PATH + key + "/"+ formatedS;

				//for .asset files in resources do not need extension in Load
				if (!Path.GetFileName (sFile).EndsWith (FILE_TYPE))
					continue;

				SpriteMesh tempSkinMesh = Resources.Load (pathName) as SpriteMesh;
				// When the name has no underscore, IndexOf gives -1 and nothing is removed. The
				// loaded asset keeps its new name, and two meshes with the same stripped name in
				// one folder make Add throw.
				tempSkinMesh.name = tempSkinMesh.name.Remove (0, (tempSkinMesh.name.IndexOf ("_")+1));
				SkinBank [key.ToLower()].Add (tempSkinMesh.name, tempSkinMesh);
			}//for 
		}//foreach
	}

	public static  void LoadAllSkin_base()
	{
		SkinBank = new Dictionary<string, Dictionary<string, SpriteMesh>> ();
		foreach (var _var in typeof(AppearenceDesc).GetFields ()) 
		{
			SkinBank.Add (_var.Name.ToLower(),new Dictionary<string, SpriteMesh> ());

			// Loads only the default collection of each part, e.g. "Character/Mesh/head/head_0".
			// Afterwards GetCollectionAppearence("0") can fill every field.
			SpriteMesh tempSkinMesh = (SpriteMesh)Resources.Load (MAIN_PATH + _var.Name +"/"+ _var.Name+"_"+DEFAULT_COLLECTION_SKIN);
			tempSkinMesh.name = tempSkinMesh.name.Remove (0, (tempSkinMesh.name.IndexOf ("_")+1));
			SkinBank[_var.Name.ToLower()].Add (tempSkinMesh.name, tempSkinMesh);
		}
	}

	public static void LoadAllSkin()
	{
		// Leaves the cache empty, so lookups return null until entries are added.
		SkinBank = new Dictionary<string, Dictionary<string, SpriteMesh>> ();
	}

	private static IEnumerator LoadBundleOnServer()
	{
		using (WWW www = new WWW(URL_BUNDLE))
		{
			yield return www;
			if (www.error != null)
			{
				throw new System.Exception("WWW download had an error:" + www.error +" "+www.assetBundle);
			}

			LoadAllAsset (www.assetBundle);
		}
	}

	private static void LoadAllAsset(AssetBundle assetbundle)
	{
		string[] currentFile = assetbundle.GetAllAssetNames ();

		foreach (string s in currentFile) 
		{
			//need to convert the path so we can get the asset pack (body, head...)
			string key = s.Replace ((ROOT.ToLower() + MAIN_PATH.ToLower()), string.Empty); // resources/Character/Mesh/head/head1_0 -> head/head1_0
			key = key.Substring(0, key.IndexOf ("/")); // head/head1_0 -> head

			if (!SkinBank.ContainsKey (key)) 
				SkinBank.Add (key, new Dictionary<string, SpriteMesh> ());

			SpriteMesh tempSkinMesh = assetbundle.LoadAsset<SpriteMesh>(s);

			if (tempSkinMesh != null) 
			{
				tempSkinMesh.name = tempSkinMesh.name.Remove (0, (tempSkinMesh.name.IndexOf ("_") + 1));
				SkinBank [key].Add (tempSkinMesh.name, tempSkinMesh);
			}
		} 
	}

	public static SpriteMesh GetSkinPart(string type, string name)
	{
		//convert to dic key string   
		type=type.ToLower();

		// The part type is lowercased to match the stored keys, but the mesh name must match
		// exactly. A missing part, an empty part or a missing name all return null.
		if (!SkinBank.ContainsKey (type) || SkinBank [type].Count == 0)
		{
			return null;
		}

		if (!SkinBank[type].ContainsKey(name)) 
		{
			return null;
		}

		return SkinBank [type] [name];
	}

	public static SpriteMesh GetRandomSkinPart(string type)
	{
		type=type.ToLower();

		if (!SkinBank.ContainsKey (type) || SkinBank [type].Count == 0)
		{
			return null;
		}
		

		//get random skin mesh in the corresponding field names
		List<string> currentSkinNames = new List<string> (SkinBank[type].Keys);
		// The int overload of Random.Range excludes its upper bound, so each stored mesh of the
		// part is equally likely.
		string currentSkinName = currentSkinNames[Random.Range(0,currentSkinNames.Count)];
       
		return SkinBank [type] [currentSkinName];
	}

	public static AppearenceDesc GetRandomAppearence()
	{
		AppearenceDesc ad = new AppearenceDesc ();

		// A part with no meshes leaves its field null rather than failing.
		foreach (var _var in typeof(AppearenceDesc).GetFields ()) 
		{
			SpriteMesh currentSkin = GetRandomSkinPart (_var.Name);
			typeof(AppearenceDesc).GetField (_var.Name).SetValue (ad, currentSkin);
		}
		return ad;
	}

	public static AppearenceDesc GetCollectionAppearence(string collectionName)
	{
		AppearenceDesc tempCollection = new AppearenceDesc ();
		foreach (var _var in typeof(AppearenceDesc).GetFields ()) 
		{
			SpriteMesh currentSkin = GetSkinPart (_var.Name,collectionName);
			typeof(AppearenceDesc).GetField (_var.Name).SetValue (tempCollection, currentSkin);
		}			

		return tempCollection;
	}
}
