/*
 * Hides the opening view and shows one of three character views, picked by the string given to
 * ChoixPerso.
 */
using UnityEngine;

public class ChoixPersos : MonoBehaviour
{

	public GameObject vueBegin;
	public GameObject vuePersoA;
	public GameObject vuePersoB;
	public GameObject vuePersoC;

    public void ChoixPerso(string perso){
		vueBegin.SetActive(false);
		if (perso.Equals("A")){
			vuePersoA.SetActive(true);
		} else if (perso.Equals("B")){
			vuePersoB.SetActive(true);
		}else{
			vuePersoC.SetActive(true);
        }
    }
}
