/*
 * Loads a named prefab from the Resources FX folder and places it under a parent at a position,
 * with its scale multiplied. It makes sure the instance carries an FxDestroyer and returns null
 * when the prefab is missing.
 */
using UnityEngine;

public class FxCreator {

    static string FX_FOLDER = "FX/";

    public static GameObject AddFX(GameObject creator, Vector3 pos, Transform parent, string name, bool destroyAfterDuration = true, float scale = 1)
    {
        GameObject prefab = Resources.Load<GameObject>(FX_FOLDER + name);
        if (prefab == null)
        {
            return null;
        }

        GameObject GO = GameObject.Instantiate(prefab);

        if (GO == null)
        {
            return null;
        }

        GO.transform.parent = parent;
        GO.transform.position = pos;
        GO.transform.localScale = GO.transform.localScale * scale;

        if (GO.GetComponent<FxDestroyer>() == null)
        {
            GO.AddComponent<FxDestroyer>();
        }

        return GO;
    }

}
