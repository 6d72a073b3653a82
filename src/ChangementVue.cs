/*
 * Switches screens by hiding the current view object and showing the next one.
 */
using UnityEngine;
using UnityEngine.UI;


public class ChangementVue : MonoBehaviour
{
    public GameObject vueCourante;
    public GameObject vueSuivante;


    public void ChangerVue()
    {
        vueCourante.SetActive(false);
        vueSuivante.SetActive(true);
    }
}
