using UnityEngine;
using Anima2D;


/// <summary>
/// Serializable so a desc can be edited in the Inspector and stored on AppearenceSwitcher.
/// </summary>
[System.Serializable]
public class AppearenceDesc 
{

	//add new field here. name should match sprite mesh instance name and Resources folder name
	//see AppearenceBank and AppearenceSwitcher for implementation 
	public Anima2D.SpriteMesh head;
	/// <summary>
	/// Each field name must equal both a Resources sub-folder and a SpriteMeshInstance GameObject
	/// name, because lookups go by reflection on these names.
	/// </summary>
	public Anima2D.SpriteMesh armFront;
	public Anima2D.SpriteMesh armBack;
	public Anima2D.SpriteMesh legFront;
	public Anima2D.SpriteMesh legBack;
	public Anima2D.SpriteMesh earFront;
	public Anima2D.SpriteMesh earBack;
	public Anima2D.SpriteMesh hair;
	public Anima2D.SpriteMesh magicStick;
	public Anima2D.SpriteMesh body;
	public Anima2D.SpriteMesh tail;
	public Anima2D.SpriteMesh nose;
	public Anima2D.SpriteMesh eyeFront;
	public Anima2D.SpriteMesh eyeBack;
    public Anima2D.SpriteMesh mustache;
}
