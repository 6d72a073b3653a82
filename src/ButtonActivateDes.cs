/*
 * Lets UI events show or hide any GameObject passed to its two public methods.
 */
using UnityEngine;


public class ButtonActivateDes : MonoBehaviour {


	public ButtonActivateDes() {

	}

    public void ActivateObject(GameObject g)
    {
        g.SetActive(true);
    }
    public void DesactivateObjet(GameObject g)
    {
        g.SetActive(false);
    }

}
