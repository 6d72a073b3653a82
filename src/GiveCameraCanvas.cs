using UnityEngine;

public class GiveCameraCanvas : MonoBehaviour {

	// Update is called once per frame
	void Update () {

        // Checked every frame so the canvas picks up Camera.main once a camera tagged MainCamera
        // exists. Until then Camera.main is null.
        if (GetComponent<Canvas>().worldCamera == null)
        {
            GetComponent<Canvas>().worldCamera = Camera.main;
        }
	}
}
