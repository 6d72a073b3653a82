/*
 * Destroys the promo's parent object at Start once local time is past a fixed cutoff. The button
 * handler opens the contest page.
 */
using System;
using UnityEngine;

public class LevelCreationContestPromo : MonoBehaviour {

	void Start () {
        checkIfAvailability();
	}
	
	void Update () {
		
	}

    public void onClickLevelCreationContest()
    {
        Application.OpenURL("https://www.game.example/new-level-contest_january/");
    }


    public void checkIfAvailability()
    {
        if (DateTime.Now.CompareTo(new DateTime(2018, 1, 31)) > 0) {
            Destroy(transform.parent.gameObject);
        }
    }
}
