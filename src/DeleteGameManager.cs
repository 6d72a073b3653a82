/*
 * On Awake, resets the cursor to the default and destroys GameManagers objects left in the scene.
 */
using UnityEngine;

public class DeleteGameManager : MonoBehaviour {

	// Use this for initialization
	void Awake () {
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        // Find returns one matching object, so each name removes at most one object; the (Clone)
        // name is the one Unity gives instantiated copies.
        if (GameObject.Find("GameManagers")){
            Debug.LogError("GameManagers");
            Destroy(GameObject.Find("GameManagers"));
        }
        if (GameObject.Find("GameManagers(Clone)"))
        {
            Debug.LogError("GameManagers");
            Destroy(GameObject.Find("GameManagers(Clone)"));
        }
	}

}
