/*
 * Scales the object up to 1.25 while the mouse hovers over it and back to 1 on exit, but only
 * while no tutorial manager instance exists.
 */
using UnityEngine;

public class BumpButton : MonoBehaviour {

    // Bump Button ===============================================
    private void OnMouseEnter()
    {
        if (TutoCreateManager.instance == null)
        {
            transform.localScale = new Vector3(1.25f, 1.25f, 1f);
        }
    }
    private void OnMouseExit()
    {
        if (TutoCreateManager.instance == null)
        {
            transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }
}
