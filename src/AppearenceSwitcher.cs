using System.Collections.Generic;
using UnityEngine;
using Anima2D;

/// <summary>
/// Appearence switcher, change the set of mesh of a character
/// </summary>
public class AppearenceSwitcher : MonoBehaviour 
{
	/// <summary>
	/// The gfx root.
	/// </summary>
	[Help("Gfx root should contain all mesh instance. Mesh instance should be named strictly like AppearenceDesc class fields")]
	[Tooltip("Gfx root should contain all mesh instance. Mesh instance should be named strictly like AppearenceDesc class fields")]
	public Transform gfxRoot;
	/// <summary>
	/// Keyed by GameObject name, so child names must be unique or CreateMeshBank throws on Add.
	/// </summary>
	public Dictionary<string,SpriteMeshInstance> nameToMesh;
	[HideInInspector]
	public AppearenceDesc appearence;
	/// <summary>
	///Find all mesh on Start and put it in a dic, using name as key
	/// </summary>
	private void Start()
	{
		// Falls back to this object when no root is assigned, so the whole character hierarchy is
		// searched.
		if (gfxRoot == null)
			gfxRoot = this.transform;
		CreateMeshBank ();
	}
		
	/// <summary>
	/// Create a dictionary with all the gfx mesh in the character
	/// </summary>
	private void CreateMeshBank()
	{
		nameToMesh = new Dictionary<string, SpriteMeshInstance>();

		SpriteMeshInstance[] allMesh = gfxRoot.GetComponentsInChildren<SpriteMeshInstance> ();

		foreach (SpriteMeshInstance sm in allMesh)
		{
			nameToMesh.Add (sm.name, sm);
		}
	}
		
	/// <summary>
	/// Switch by the specified desc.
	/// </summary>
	/// <param name="desc">Description.</param>
	public void SwitchByModel(AppearenceDesc desc)
	{
		foreach (var _var in typeof(AppearenceDesc).GetFields ()) 
		{
			try
			{
				// Any failure on one field is swallowed so the remaining parts are still applied.
				SpriteMesh currentSkin = (SpriteMesh)_var.GetValue(desc);

				SwitchMesh (_var.Name, currentSkin);
			}
			catch
			{
				
			}
		}
	}

	/// <summary>
	/// Switchs the mesh.
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="newMesh">New mesh.</param>
	public void SwitchMesh(string name, SpriteMesh newMesh)
	{
		// Names with no matching instance are ignored, so a desc may list parts this character
		// lacks.
		if (!nameToMesh.ContainsKey (name)) 
			return;

		// A null mesh is assigned too, which empties that part.
		nameToMesh [name].spriteMesh = newMesh; 
	}
}
