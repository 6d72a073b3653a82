/*
 * Holds the buttons, popup and bubble objects of the tutorial overlay prefab. On Start, it makes
 * its canvas draw above others with sorting order 20 on the "Loader" layer and notifies
 * ControllerSystem. Abort destroys every bubble and then the overlay itself.
 */
using System.Collections.Generic;
using Renvevo;
using UnityEngine;
using UnityEngine.UI;

public class TutoStepItem : MonoBehaviour {

    public Button bgBtn;
    public Button quitBtn;
    public GameObject popup;

    public List<GameObject> bubbles;
    public GameObject bubbleContainer;

    private void Start()
    {
        Canvas can = GetComponent<Canvas>();

        can.overrideSorting = true;
        can.sortingOrder = 20;

        Singleton<ControllerSystem>.Instance.ReceptTutos();
        
        can.sortingLayerName = "Loader";
        Debug.Log(can.sortingLayerName);
    }

    public void Abort()
    {
        int count = bubbles.Count;
        for (int i = 0; i < count; ++i)
        {
            // Bubbles can be parented under other objects by CreateBubble, so they are destroyed
            // one by one instead of relying on the overlay's own destruction.
            Destroy(bubbles[i]);
        }
        Destroy(gameObject);
    }
}
