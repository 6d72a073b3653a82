/*
 * Shows the mobile object and hides the non-mobile one, both at Start and whenever IfMobile is
 * called.
 */
using UnityEngine;

public class IsMobile : MonoBehaviour {
    public GameObject nonMobile;
    public GameObject mobile;

    // Use this for initialization
    void Start () {
        nonMobile.SetActive(false);
        mobile.SetActive(true);
    }

    public void IfMobile()
    {
        nonMobile.SetActive(false);
        mobile.SetActive(true);

    }

}
