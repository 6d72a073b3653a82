/*
 * Puts this text mesh on its parent sprite's sorting layer, one order higher, so it draws over the
 * sprite. The parent must have a SpriteRenderer.
 */
using UnityEngine;

public class TextMeshManager : MonoBehaviour {

    void Start()
    {
        GetComponent<MeshRenderer>().sortingLayerName = transform.parent.GetComponent<SpriteRenderer>().sortingLayerName;
        GetComponent<MeshRenderer>().sortingOrder = transform.parent.GetComponent<SpriteRenderer>().sortingOrder + 1;
    }
}
