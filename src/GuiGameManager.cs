/*
 * Handles GUI actions on the play screen. Closing a level goes back to the editor or to the main
 * scene, depending on Settings.state. A publish message can be shown for two seconds. The static
 * instance set in Awake lets other scripts reach this component.
 */
using UnityEngine;
using UnityEngine.UI; 

using System.Collections;
using System.Collections.Generic;

using Renvevo.Level;
using MoreMountains.CorgiEngine;

public class GuiGameManager : MonoBehaviour
{
	public static GuiGameManager instance;

	public GameObject finishLevelToPublishMessage;
	Coroutine coroutineFinishLevelToPublishMessage;

	void Awake  () {
		instance = this;

    }

	void Update()
	{
		if (Settings.state == Settings.State.Adventure)
		{
			if(Input.GetMouseButtonDown(0))
			{
				// In Adventure state, any left click plays the BumpAnim on the edit button.
				GUIManager.Instance.btnGoToEdit.GetComponent<BumpAnim>().Play(false);
			}
		}
	}

    public void stopVictoryAnim()
    {
        FinishLevel.instance.StopAnimVictory();
    }

	public void closeGame()
	{
		LevelManager.hasWon = false;
		MenuSettings.SetFrameRate(30, true);

		stopVictoryAnim();
        FinishLevel.instance.StopJingle();

		// Leaving a played level logs an abandon event. It then loads the main scene, going
		// through login when no token is stored.
		if (Settings.state == Settings.State.Play) {
			Dictionary< string,object > map = new Dictionary<string, object >{
				{"levelName", Settings.levelData.name},
				{"note", Settings.levelData.popularity},
				{"creator", Settings.levelData.authorName},
				{"numberOfDeaths", string.Empty}
			};
			AnalyticsCustom.sendEvent("PlayMode", "AbandonLevel", string.Empty, -1, map);
			if(string.IsNullOrEmpty(Renvevo.Main.UserData.token)){
				Renvevo.Main.LoadMainSceneThenLogin();
			}else{
				Renvevo.Main.LoadMainScene();
			}
		} else if (Settings.state == Settings.State.Tutorial) {
			LevelManager.LoadEdit();

			// In the tutorial, the editor reopens with objectInstance[2][2] selected.
			LevelEditor.Select(Settings.levelData.objectInstance[2][2]);
		} else {
			LevelManager.LoadEdit();
		}

		GUIManager.Instance.btnGoToEdit.gameObject.SetActive(true);
	}
	
	public void FinishLevelToPublishMessage()
	{
		// Stopping the running coroutine restarts the timer. A second call within two seconds
		// keeps the message up for a full two seconds from that call.
		if (coroutineFinishLevelToPublishMessage != null) StopCoroutine(coroutineFinishLevelToPublishMessage);
		
		coroutineFinishLevelToPublishMessage = StartCoroutine(FinishLevelToPublishMessageDuration());
	}
	
	IEnumerator FinishLevelToPublishMessageDuration()
	{
		finishLevelToPublishMessage.SetActive(true);
		yield return new WaitForSeconds(2f);
		finishLevelToPublishMessage.SetActive(false);
	}
}
