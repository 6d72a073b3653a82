/*
 * Validating a character choice just calls GoBack on the global menu manager.
 */
using UnityEngine;

public class PersoChoiceManager : MonoBehaviour {

	public PersoChoiceManager () {
		
	}

    public void validatePercoChoice(int choice)
    {
        MenuManagerGlobal.instance.GoBack();
    }

}
