/*
 * Shows a panel asking the player to connect, and keeps it registered with ControllerSystem while
 * it is open. SetModeVisible activates the object, scales the panel in from zero and then runs
 * Initialize to set the title. LaunchConnection loads the main scene and then logs in. SetModeHide
 * unregisters the panel and shrinks it before deactivating the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using I2.Loc;
using Renvevo;

public class AskLoginPanel : MonoBehaviour {

	public GameObject Panel;
	public GameObject Button;

	public Text TextTitle;

	public void Initialize()
	{
		Singleton<ControllerSystem>.Instance.SetAskConnectMission(this);
		if (Settings.levelData.iD < 1000)
		{
			// Levels with iD below 1000 put a prefix before the existing title, so map index 3
			// gives "Mission 3 " followed by the old text.
			TextTitle.text = "Mission " + Settings.levelData.mapIndex + " " + TextTitle.text;
		} else {
            TextTitle.text = LocalizationManager.GetTermTranslation("WellDone");
        }
	}

	public void LaunchConnection()
	{
		Main.LoadMainSceneThenLogin();
    }

	public void SetModeVisible()
	{
		gameObject.SetActive(true);
		Panel.transform.localScale = Vector3.zero;
		iTween.ScaleTo(Panel, iTween.Hash("x", 1, "y", 1 ,"z", 1, "time", 0.3, "delay", 0.2, "easetype", iTween.EaseType.easeOutBack));
		Initialize();
	}

	public void SetModeHide()
	{
        Singleton<ControllerSystem>.Instance.QuitAskConnectMission(this);
		StartCoroutine(Disable());
	}

	IEnumerator Disable()
	{
		iTween.ScaleTo(Panel, iTween.Hash("x", 0, "y", 0, "z", 0, "time", 0.2, "easetype", iTween.EaseType.easeInCubic));
		// The wait matches the 0.2 s shrink, so the panel finishes scaling before the object is
		// deactivated.
		yield return new WaitForSeconds(0.2f);
        gameObject.SetActive(false);
	}
}
