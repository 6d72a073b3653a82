/*
 * When the camera starts, it is switched to render a depth texture, but only if it was rendering
 * none.
 */
using UnityEngine;

[RequireComponent(typeof (Camera))]
public class EnableCameraDepthInForward : MonoBehaviour
{
    void Start ()
    {
        Set ();        
    }

    void Set()
    {
        // Any mode already set, such as depth with normals, is kept as it is.
        if (GetComponent<Camera>().depthTextureMode == DepthTextureMode.None)
        {
            GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
        }
    }
}
