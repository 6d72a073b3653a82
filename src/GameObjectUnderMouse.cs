/*
 * Records the object under the cursor for each numbered "Plan" physics layer. The static array is
 * sized in Start from the level's object instance count, so UpdateObjectUnderMouse needs Start to
 * have run first.
 */
using UnityEngine;
using Renvevo.Utilities;
using Renvevo.Level;
using Renvevo;

public class GameObjectUnderMouse : MonoBehaviour 
{
	public static GameObject[] ObjectUnderMouse {get; private set;}

	// Use this for initialization
	void Start () 
	{
		ObjectUnderMouse = new GameObject[Settings.levelData.objectInstance.Length];
	}
	
	public static void UpdateObjectUnderMouse () 
	{
		Vector2 mousePos = Common.CursorWorldPos;
		for(int i = 0; i < ObjectUnderMouse.Length; i++)
		{
            Collider2D hit = Physics2D.OverlapPoint(mousePos,LayerMask.GetMask("Plan" + i.ToString()));
			ObjectUnderMouse[i] = null;
			// A hit counts only while the pointer is on screen, or always on WebGL. A Logic-tagged
			// collider is stored itself, and other colliders are stored as their parent.
			if (hit != null && LevelEditor.pointerOnScreen || hit != null && Application.platform == RuntimePlatform.WebGLPlayer)  
			{
				if(hit.tag == "Logic")
				{
					ObjectUnderMouse[i] = hit.gameObject;
				}else if(hit.gameObject.transform.parent != null)
				{
					ObjectUnderMouse[i] = hit.gameObject.transform.parent.gameObject;
				}
			}
		}
	}
}
