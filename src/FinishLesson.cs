/*
 * Ends a level when a collider with a CharacterBehavior and the player tag enters this trigger. It
 * marks the player as the winner, reports the finished level and shows a win effect on the general
 * canvas. After a pause it freezes the level and calls Victory.
 */
using UnityEngine;
using System.Collections;
using MoreMountains.CorgiEngine;
using Renvevo.Level;
using I2.Loc;
using System;
using UnityEngine.UI;

public class FinishLesson : MonoBehaviour
{
    public string LevelName;
    /// <summary>
    /// Blocks a second trigger while the victory coroutine runs; quitAnim clears it once it
    /// finishes.
    /// </summary>
    private bool showedVictory;
    public GameObject winEffect;
    public string tagPlayer;

    public virtual void GoToNextLevel()
    {
        LevelManager.hasWon = false;
        LoadingSceneManager.LoadScene(LevelName);
    }

    public void OnTriggerEnter2D(Collider2D collider)
    {
		if (collider.GetComponent<CharacterBehavior> () == null || !collider.tag.Equals (tagPlayer)) {
			return;
		}
		if (showedVictory) {
			return;
		}
		showedVictory = true;
		if (GameManager.Player != null) {
			GameManager.Player.BehaviorState.Win = true;
		}
		
		LevelManager.LevelFinished ();
		LevelManager.GeneralCanvas.SetActive (true);
        StartCoroutine(quitAnim());
    }

    IEnumerator quitAnim()
    {
		GameObject go = Instantiate (winEffect);
		go.transform.SetParent (LevelManager.GeneralCanvas.transform);
		go.transform.localPosition = Vector3.zero;
        // Movement is blocked for the two-second effect and restored just before the level is
        // frozen.
        GameManager.Instance.CanMove = false;
		yield return new WaitForSeconds (2);
        GameManager.Instance.CanMove = true;
        LevelManager.Freeze (true);
        LevelManager.Victory ();
		yield return new WaitForSeconds (0.3f);
		go.SetActive (false);
        showedVictory = false;
    }
}
