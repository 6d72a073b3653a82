using UnityEngine;
using Renvevo.Level;

/// <summary>
/// Public static Method assignables to Button when panels are loaded.
/// </summary>
public class BlockMovmentMethods : MonoBehaviour {
	
	 public static  void Teleport(int objID, float x)
	{
		GameObject obj = null;
		if(obj == null)
		{
			Debug.LogError("Mauvais ID assigné dans un Block de Programmation");
			return;
		}
		// Only x changes; y keeps its current value.
		obj.transform.position = new Vector2(x , obj.transform.position.y) ;
	}
}
