/*
 * Zooms this object's camera with the mouse wheel once per LateUpdate by changing its orthographic
 * size. The target size is clamped to editZoomMin..editZoomMax and eased toward. Instance finds
 * the scene's ZoomHandler on first access and caches it. EditZoomCurrent exposes the last clamped
 * target for other code to read.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class ZoomHandler : MonoBehaviour {
    // SINGLETON
    // -- public instance property
    private static ZoomHandler m_instance;
    public static ZoomHandler Instance
    {
        get
        {
            // -- grab the instance of the singleton if necessary
            if (m_instance == null)
            {
                m_instance = FindObjectOfType<ZoomHandler>();
                if (m_instance == null)
                    Debug.LogError("Missing ZoomHandler in the scene.");
            }
            return m_instance;
        }
    }

    private Camera cam;

    public ZoomEvent OnZoom = new ZoomEvent();

    [Space(10f)]
    [Header("Camera Zoom")]
    [Range(1, 20)]
    public float editZoomMax = 16f;
    [Range(1, 20)]
    public float editZoomMin = 4f;
    public float ZoomSpeed = 0.4f;

    public float scrollSensitivity = 0.5f;
    public float timeSensitivity = 0.1f;

    private float editZoomCurrent = 10f;
    public float EditZoomCurrent
    {
        get
        {
            return editZoomCurrent;
        }
        private set
        {
            editZoomCurrent = value;
        }
    }

    // Use this for initialization
    void Start () {
        cam = GetComponent<Camera>();
	}

    private void LateUpdate()
    {
        zoom();
    }

    public void zoom()
    {
        float scrollDelta = Input.mouseScrollDelta.y;
        float zoomGoal = cam.orthographicSize;
          
        // Wheel deltas under half a notch in either direction are ignored, leaving the size and
        // EditZoomCurrent unchanged.
        if (scrollDelta < 0.5f && scrollDelta > -0.5f)
        {
            return;
        }

        zoomGoal -= scrollSensitivity * scrollDelta;

        if (zoomGoal < editZoomMin)
        {
            zoomGoal = editZoomMin;
        }
        else if (zoomGoal > editZoomMax)
        {
            zoomGoal = editZoomMax;
        }

        // Only a timeSensitivity fraction of the gap is covered per scrolled frame. For example,
        // at size 10 a scroll of +1 gives a goal of 9.5 and a new size of 9.95. Without further
        // scrolling the size stays there.
        cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, zoomGoal, timeSensitivity);

        EditZoomCurrent = zoomGoal;
    }
}
