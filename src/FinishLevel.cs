/*
 * Ends a level when a character enters this trigger: it flags the player and level as won,
 * disables the character's colliders, plays the victory start sound and starts a coroutine that
 * shows the win effect, freezes the level and calls LevelManager.Victory after three seconds.
 * Update then keeps a looping victory sound going until StopJingle runs. showedVictory blocks
 * repeat triggers until Enable or StopAnimVictory clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.CorgiEngine;
using Renvevo.Level;
using Interfaces;

public class FinishLevel : MonoBehaviour, IReinitializable
{
	/// <summary>
	/// Set by the first instance to wake; any later copy destroys its own game object in Awake.
	/// </summary>
	public static FinishLevel instance;
	public string LevelName;

	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			Destroy(gameObject);
		}
	}


	public GameObject winEffect;
	bool showedVictory = false;


	public void Enable()
	{
		this.showedVictory = false;
	}
	AudioSource currentSource;
	bool playingJingle = false;

	private void Update()
	{
		// The start sound's host is destroyed after its clip length, so currentSource becomes null
		// and the loop starts; if PlaySound returns null, this is tried again each frame.
		if (this.playingJingle && this.currentSource == null)
		{
			this.currentSource = Renvevo.Singleton<SoundManager>.Instance.PlaySound(Renvevo.Singleton<MusicManager>.Instance.sfxVictoryLoop, transform.localPosition, true);
		}
	}

	public void OnTriggerEnter2D(Collider2D collider)
	{
		if (collider.GetComponent<CharacterBehavior>() == null)
		{
			return;
		}
		else if (showedVictory)
		{
			return;
		}

		if (GameManager.Player != null)
		{
			GameManager.Player.BehaviorState.Win = true;
		}
		PopupPause.canPause = false;
		// Turning off every collider on the entering object stops it from triggering this again.
		Collider2D[] colliders = collider.GetComponentsInChildren<Collider2D>();
		foreach (Collider2D col in colliders)
		{
			col.enabled = false;
		}
		Renvevo.Singleton<GUIManager>.Instance.btnGoToEdit.gameObject.SetActive(false);
		this.showedVictory = true;

		LevelManager.hasWon = true;

		this.currentSource = Renvevo.Singleton<SoundManager>.Instance.PlaySound(Renvevo.Singleton<MusicManager>.Instance.sfxVictoryStart, transform.localPosition, false);
		this.playingJingle = true;
		LevelManager.LevelFinished();
		LevelManager.GeneralCanvas.SetActive(true);
		StartCoroutine(QuitAnim());
	}


	GameObject winEffectScene;
	IEnumerator QuitAnim()
	{
		winEffectScene = Instantiate(winEffect);
		winEffectScene.transform.SetParent(Renvevo.Singleton<GUIManager>.Instance.Play.transform);
		winEffectScene.transform.localScale = Vector3.one;
		winEffectScene.transform.localPosition = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y + 10);
		Renvevo.Singleton<GameManager>.Instance.CanMove = false;
		LevelManager.Freeze(true);
		yield return new WaitForSeconds(3);
		LevelManager.Victory();
	}

	public void StopAnimVictory()
	{
		if (this.showedVictory)
		{
			this.winEffectScene.SetActive(false);
			this.showedVictory = false;
		}
	}



	public void StopJingle()
	{
		this.playingJingle = false;
		if (this.currentSource != null)
		{
			Destroy(this.currentSource.gameObject);
		}
		this.currentSource = null;
	}
}
