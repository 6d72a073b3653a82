/*
 * Invokes this object's Button onClick when the left mouse button is released inside its
 * RectTransform, tested against the main camera.
 */
using UnityEngine;
using UnityEngine.UI;


public class HandleMobileTouch : MonoBehaviour
{


    void Update()
    {
        if (Input.GetMouseButtonUp(0) && RectTransformUtility.RectangleContainsScreenPoint(GetComponent<RectTransform>(), Input.mousePosition, Camera.main))
        {
            GetComponent<Button>().onClick.Invoke();
        }
    }
}
