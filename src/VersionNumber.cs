/*
 * On awake, shows the application version with a leading "v", for example "v1.2".
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionNumber : MonoBehaviour {
    public string version;

    private void Awake()
    {
        var text = gameObject.GetComponent<Text>();

        text.text = "v" + Application.version;
    }
}
