/*
 * Runs a step-by-step tutorial for the level editor. The shared counter editTutoStep drives it:
 * checkTutoEditStep dispatches on its value, and most step handlers send an onboarding analytics
 * event, advance the counter and switch UI highlights such as the lateral bar animator, thumbnail
 * animations and popups. Update watches nbObjectsUsed and forces the test-level step at 20, 30 and
 * further multiples of ten. A chain of server callbacks opens a chest, advances the tutorial,
 * lists levels, deletes the one at map index 1, downloads a level and opens it for editing.
 * Quitting aborts on the server twice before the main scene is loaded.
 */
using UnityEngine;
using System.Collections;
using Renvevo.Api;
using Renvevo.Level;
using MoreMountains.CorgiEngine;
using Renvevo;
using UnityEngine.UI;
using System.Collections.Generic;
using MaterialUI;

/// <summary>
/// Serializable, so Unity can store and show instances in the Inspector when they are held in a
/// serialized field.
/// </summary>
[System.Serializable]
public class TutoItem
{
	public string targetObject;
	public e_directions direction;
	public float xOffset;
	public float yOffset;
	public float scale;
}
public class TutoEditManager : MonoBehaviour {
	/// <summary>
	/// Static reference assigned in Awake; the most recently awakened component replaces any
	/// earlier one.
	/// </summary>
	public static TutoEditManager instance;
	
	//Popup
	public GameObject popUpEditDesc;
	public GameObject OkBtn;
	public Text popupDesc1;
	public Text popupDesc2;
	
	//Edit Tuto
	public bool tutoEditActivated = false;
	/// <summary>
	/// Cursor read by checkTutoEditStep; values 0 to 12 map to handlers, and any other value makes
	/// a call do nothing.
	/// </summary>
	public int editTutoStep = 0;
	public bool haveToActivateHelp = false;    // Le pop up s'active ou non au clic sur le personnage

	public GameObject PointLevel;

    // Variable pour tester si le level est assez et lancer le pop up
    public int nbObjectsUsed;
    /// <summary>
    /// Latch that stops Update from firing TestYourLevel on every frame while the count stays at a
    /// multiple of ten. It starts false, so the count must first take a value that is not a
    /// multiple of ten before any trigger.
    /// </summary>
    private bool canTestLevel;

	//Nombre de boutons de la lateral bar active en fonction de l'etape du tuto
	private int lateralBarNumButton;

	private DialogAlert alert;
	/// <summary>
	/// Filled by LoadLevel with the level downloaded from the server.
	/// </summary>
	Renvevo.Level.LevelData levelToLaunch;

	[HideInInspector]
	public bool haveToUseObject;

	void Awake()
	{
		// On a second instance this destroys the earlier static instance component and registers
		// the new one in its place.
		if (instance != null)
		{
			// This destroys only the old component, not the GameObject it sits on.
			DestroyImmediate (instance);
		} 
		instance = this;

		tutoEditActivated = false;
	}
	void Start ()
	{
		haveToActivateHelp = false;
	}
	
	void Update ()
	{
		if (tutoEditActivated)
		{
            // Trace: at 19 the latch is armed; at 20 the test step fires and the latch closes, so
            // later frames at 20 do nothing; at 21 it is armed again. A count of 10 is excluded by
            // the greater-than test.
            if (nbObjectsUsed > 10 && ((nbObjectsUsed % 10) == 0) && canTestLevel)
            {
				// Forcing the value to 10 first makes the analytics event report step 10, and
				// TestYourLevel then raises it to 11, so the next checkTutoEditStep call reaches
				// publishGame.
				editTutoStep = 10;
                TestYourLevel();
                canTestLevel = false;
            }
            else if (((nbObjectsUsed % 10) != 0) && !canTestLevel)
            {
                canTestLevel = true;
            }
		}
	}

	/// <summary>
	/// Does not advance editTutoStep; the step only leaves 0 when activateEditMode runs.
	/// </summary>
	public void Init ()
	{
        Debug.Log("Tuto step : " + Renvevo.Main.UserData.profile.adventureTutorialStep);
		LevelManager.LoadPlayTest();

		Singleton<GUIManager>.Instance.btnGoToEdit.gameObject.SetActive(false);
	}

    public void openFirstChest()
    {
        Debug.Log("Open the first chest of the game");
        // The server tutorial step is advanced here and again in GetAllLevelAfterChest once the
        // chest call returns.
        ApiConnection.UserTutorialNextStep (ApiConnection.TutorialOptions.TutorialAdventure, null);
		ApiConnection.OpenChest (20, 0, GetAllLevelAfterChest); 
	}

	/// <summary>
	/// Each handler advances editTutoStep itself, so repeated calls, for example from the Ok button
	/// listener wired in startEditMode, walk forward one step per call.
	/// </summary>
	public void checkTutoEditStep()
	{
        Debug.Log(editTutoStep);
		if (!tutoEditActivated)
			return;

		if (editTutoStep == 0)
			Init ();
		else if (editTutoStep == 1)
			startEditMode ();
		else if (editTutoStep == 2)
			showLateralBar ();
		else if (editTutoStep == 3)
			AnimGroundThumbnail ();
		else if (editTutoStep == 4)
			AnimObjectButton ();
		else if (editTutoStep == 5)
			AnimPlateformeThumbnail ();
		else if (editTutoStep == 6)
			AnimSpikesThumbnail ();
		else if (editTutoStep == 7)
			AnimEnemyButton ();
		else if (editTutoStep == 8)
			AnimBlobThumbnail ();
		else if (editTutoStep == 9)
			AnimBatThumbnail ();
		else if (editTutoStep == 10)
			TestYourLevel ();
		else if (editTutoStep == 11)
			publishGame ();
		else if (editTutoStep == 12)
			firstReward ();

	}

	//Pour signaler que l'on peut cliquer sur le bouton edit
	public void activateEditMode()
	{
		// Cancels a pending waitForHelp so that calling this directly before the 3 seconds pass
		// does not run it a second time. Stopping by name works because launchHelp starts the
		// coroutine by the same string.
		StopCoroutine("waitForHelp");
		var eventParams = new Dictionary<string,object>{
			{ "currentStep " , "01_ActivateEditButton" }
		};
		// The event carries the step number from before the increment.
		AnalyticsCustom.sendEvent("Onboarding", "TutorialStepPassed", string.Empty, editTutoStep, eventParams);
		// Moving from 0 to 1 is what keeps the animEditBtn loop running.
		editTutoStep ++;
		Singleton<GUIManager>.Instance.btnGoToEdit.gameObject.SetActive(true);
		PopUpCameraManager.instance.openPopUp (Singleton<GUIManager>.Instance.TutoEditPopUp);
		StartCoroutine (animEditBtn (Singleton<GUIManager>.Instance.btnGoToEdit.gameObject));
	}
		
	public void launchHelp()
	{
		StartCoroutine ("waitForHelp");
	}

	/// <summary>
	/// After a 3 second delay it runs activateEditMode.
	/// </summary>
	IEnumerator waitForHelp()
	{
		haveToActivateHelp = true;
		yield return new WaitForSeconds(3f);
		activateEditMode ();
		yield return true;
	}

	/// <summary>
	/// Pulses the button from its starting scale to 1.2 and back: the grow phase takes about 0.2 s
	/// (rate 5 per second), the shrink about 0.33 s (rate 3 per second). The outer condition is
	/// only checked after a full pulse, and the loop runs only while editTutoStep is 1.
	/// </summary>
	IEnumerator animEditBtn(GameObject button)
	{
		float t = 0.0f;
		float startScale = button.transform.localScale.x;
		float currentScale = startScale;

		while(editTutoStep == 1)
		{
			while(t < 1)
			{
				t += 5 * Time.deltaTime;
				// Mathf.SmoothStep clamps t to the 0 to 1 range, so a final t slightly above 1
				// still lands exactly on 1.2.
				currentScale = Mathf.SmoothStep(startScale, 1.2f, t );
				button.transform.localScale = new Vector3 (currentScale, currentScale, 1);
				yield return true;
			}
			t = 0.0f;
			while(t < 1)
			{
				t += 3 * Time.deltaTime;
				currentScale = Mathf.SmoothStep(1.2f, startScale, t );
				button.transform.localScale = new Vector3 (currentScale, currentScale, 1);
				yield return true;
			}
			t = 0.0f;
			yield return true;
		}

		yield return true;
	}


	//DEBUT EDIT
	void startEditMode()
	{
		var eventParams = new Dictionary<string,object>{
			{ "currentStep " , "02_StartEditMode" }
		};
		AnalyticsCustom.sendEvent("Onboarding", "TutorialStepPassed", string.Empty, editTutoStep, eventParams);
		Debug.Log("Show edit button");
		// Swaps the tutorial popup for the description popup and routes Ok presses to
		// checkTutoEditStep, so each press moves the tutorial forward.
		PopUpCameraManager.instance.closePopUp (Singleton<GUIManager>.Instance.TutoEditPopUp);
		editTutoStep ++;
		PopUpCameraManager.instance.openPopUp(popUpEditDesc);
		OkBtn.GetComponent<Button>().onClick.AddListener(() => { checkTutoEditStep(); });
	}
	
	void showLateralBar()
	{
		var eventParams = new Dictionary<string,object>{
			{ "currentStep " , "03_AnimGroundButton" }
		};
		AnalyticsCustom.sendEvent("Onboarding", "TutorialStepPassed", string.Empty, editTutoStep, eventParams);
		Debug.Log("Show lateral bar");
		editTutoStep ++;
		// The bar is made visible before AnimGroundButton sets its numButton parameter to 2.
		GuiEditManager.Instance.lateralBarAnim.SetBool ("Visible", true);
		AnimGroundButton ();
	}

	void AnimGroundButton()
	{
		Debug.Log("Anim ground button");
		// Stored in the field and passed to the lateral bar animator; this step does not advance
		// editTutoStep.
		lateralBarNumButton = 2;
		GuiEditManager.Instance.lateralBarAnim.SetInteger ("numButton", lateralBarNumButton);
	}

	void AnimGroundThumbnail()
	{
		var eventParams = new Dictionary<string,object>{
			{ "currentStep " , "04_AnimGroundThumbnail" }
		};
		AnalyticsCustom.sendEvent("Onboarding", "TutorialStepPassed", string.Empty, editTutoStep, eventParams);
		Debug.Log("Anim ground thumbnail");
		editTutoStep ++;
		lateralBarNumButton = 0;
		GuiEditManager.Instance.lateralBarAnim.SetInteger ("numButton", lateralBarNumButton);

        // The child is looked up first so that a missing thumbnail skips the animation instead of
        // throwing.
        if(GuiEditManager.Instance.scrollThumbnail.content.transform.Find("p_Dirt"))
			GuiEditManager.Instance.scrollThumbnail.content.transform.Find("p_Dirt").GetComponent<Animation>().Play();

		haveToUseObject = true;
	}

	void AnimObjectButton()
	{
		var eventParams = new Dictionary<string,object>{
			{ "currentStep " , "05_AnimObjectButton" }
		};
		AnalyticsCustom.sendEvent("Onboarding", "TutorialStepPassed", string.Empty, editTutoStep, eventParams);
		Debug.Log("Anim object button");
		editTutoStep ++;

        if (GuiEditManager.Instance.scrollThumbnail.content.transform.Find("p_Dirt"))
            GuiEditManager.Instance.contentTile.transform.Find("p_Dirt").GetComponent<Animation>().Stop();
		// Selects which lateral bar button the animator highlights for the next step.
		lateralBarNumButton = 3;
		GuiEditManager.Instance.lateralBarAnim.SetInteger ("numButton", lateralBarNumButton);
	}

	void AnimPlateformeThumbnail()
	{
		var eventParams = new Dictionary<string,object>{
			{ "currentStep " , "06_AnimPlateformeThumbnail" }
		};
		AnalyticsCustom.sendEvent("Onboarding", "TutorialStepPassed", string.Empty, editTutoStep, eventParams);
		Debug.Log("Anim platforme thumbnail");
		editTutoStep ++;

		// Each of these thumbnail lookups is guarded the same way, so an absent prefab entry only
		// skips its animation.
		if(GuiEditManager.Instance.contentBonus.transform.Find("p_Platform_Forest"))
			GuiEditManager.Instance.contentBonus.transform.Find("p_Platform_Forest").GetComponent<Animation>().Play();
		
		lateralBarNumButton = 0;
		GuiEditManager.Instance.lateralBarAnim.SetInteger ("numButton", lateralBarNumButton);

		haveToUseObject = true;
	}

	void AnimSpikesThumbnail()
	{
		var eventParams = new Dictionary<string,object>{
			{ "currentStep " , "07_AnimSpikesThumbnail" }
		};
		AnalyticsCustom.sendEvent("Onboarding", "TutorialStepPassed", string.Empty, editTutoStep, eventParams);
		Debug.Log("Anim spikes thumbnail");
		editTutoStep ++;

		// Stops the previous step's highlight before starting the next one, so only one thumbnail
		// animates at a time.
		if(GuiEditManager.Instance.contentBonus.transform.Find("p_Platform_Forest"))
			GuiEditManager.Instance.contentBonus.transform.Find("p_Platform_Forest").GetComponent<Animation>().Stop();
		
		if(GuiEditManager.Instance.contentBonus.transform.Find("p_Spikes"))
			GuiEditManager.Instance.contentBonus.transform.Find("p_Spikes").GetComponent<Animation>().Play();

		haveToUseObject = true;
	}

	void AnimEnemyButton()
	{
		var eventParams = new Dictionary<string,object>{
			{ "currentStep " , "08_AnimEnemyButton" }
		};
		AnalyticsCustom.sendEvent("Onboarding", "TutorialStepPassed", string.Empty, editTutoStep, eventParams);
		Debug.Log("Anim enemy button");
		editTutoStep ++;
		if(GuiEditManager.Instance.contentBonus.transform.Find("p_Spikes"))
			GuiEditManager.Instance.contentBonus.transform.Find("p_Spikes").GetComponent<Animation>().Stop();
		lateralBarNumButton = 1;
		GuiEditManager.Instance.lateralBarAnim.SetInteger ("numButton", lateralBarNumButton);
	}
	
	void AnimBlobThumbnail()
	{
		var eventParams = new Dictionary<string,object>{
			{ "currentStep " , "09_AnimBlobThumbnail" }
		};
		AnalyticsCustom.sendEvent("Onboarding", "TutorialStepPassed", string.Empty, editTutoStep, eventParams);
		Debug.Log("Anim blob thumbnail");
		editTutoStep ++;
		// Sets numButton back to 0 while the thumbnail highlight plays, as the other thumbnail
		// steps do.
		lateralBarNumButton = 0;
		GuiEditManager.Instance.lateralBarAnim.SetInteger ("numButton", lateralBarNumButton);

		if(GuiEditManager.Instance.contentIA.transform.Find("p_HedgeBlob"))
			GuiEditManager.Instance.contentIA.transform.Find("p_HedgeBlob").GetComponent<Animation>().Play();

		haveToUseObject = true;
	}

	void AnimBatThumbnail()
	{
		var eventParams = new Dictionary<string,object>{
			{ "currentStep " , "10_AnimBatThumbnail" }
		};
		AnalyticsCustom.sendEvent("Onboarding", "TutorialStepPassed", string.Empty, editTutoStep, eventParams);
		Debug.Log("Anim bat thumnail");
		editTutoStep ++;

		// Stops the blob highlight before the bat one starts.
		if(GuiEditManager.Instance.contentIA.transform.Find("p_HedgeBlob"))
			GuiEditManager.Instance.contentIA.transform.Find("p_HedgeBlob").GetComponent<Animation>().Stop();

		if(GuiEditManager.Instance.contentIA.transform.Find("p_Bat"))
			GuiEditManager.Instance.contentIA.transform.Find("p_Bat").GetComponent<Animation>().Play();

		haveToUseObject = true;
	}

	void TestYourLevel()
	{
		var eventParams = new Dictionary<string,object>{
			{ "currentStep " , "11_TestYourLevel" }
		};
		AnalyticsCustom.sendEvent("Onboarding", "TutorialStepPassed", string.Empty, editTutoStep, eventParams);
		Debug.Log ("Launch pop up test level");
		editTutoStep ++;
		// Reuses the description popup with new localized texts.
		PopUpCameraManager.instance.openPopUp (popUpEditDesc);
		popupDesc1.text = I2.Loc.LocalizationManager.GetTermTranslation ("TutoEdit_levelOver");
		popupDesc2.text = I2.Loc.LocalizationManager.GetTermTranslation ("TutoEdit_TestLevel");
		// Clearing the listeners means Ok no longer calls checkTutoEditStep, so the tutorial waits
		// at step 11 for another trigger.
		OkBtn.GetComponent<Button>().onClick.RemoveAllListeners();
		// Reveals the play button that lets the player try the level.
		GuiEditManager.Instance.btnGoToPlay.SetActive (true);
		StartCoroutine (animEditBtn (GuiEditManager.Instance.btnGoToPlay.gameObject));
	}


	public void publishGame()
	{
		var eventParams = new Dictionary<string,object>{
			{ "currentStep " , "12_TestYourLevel" }
		};
		// The step number 11 is fixed here rather than read from editTutoStep, and the counter is
		// not advanced.
		AnalyticsCustom.sendEvent("Onboarding", "TutorialStepPassed", string.Empty, 11, eventParams);
		GuiEditManager.Instance.levelEndPanel.transform.Find("Panel").Find ("BtnModify").gameObject.SetActive (false);
		// Centres the Publish button horizontally by setting its anchored x to 0 while keeping its
		// y, once Modify is hidden.
		GuiEditManager.Instance.levelEndPanel.transform.Find("Panel").Find ("BtnPublish").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, GuiEditManager.Instance.levelEndPanel.transform.Find("Panel").Find ("BtnPublish").GetComponent<RectTransform>().anchoredPosition.y);
	}

	public void endTutoEdit()
	{
		var eventParams = new Dictionary<string,object>{
			{ "currentStep " , "13_Congratulations" }
		};
		// Uses the fixed step number 12 for the analytics event.
		AnalyticsCustom.sendEvent("Onboarding", "TutorialStepPassed", string.Empty, 12, eventParams);
		PopUpCameraManager.instance.openPopUp (popUpEditDesc);
		popupDesc1.text = I2.Loc.LocalizationManager.GetTermTranslation ("TutoEdit_Congrats");
		popupDesc2.text = string.Empty;
		Loader.Disable ();
		OkBtn.GetComponent<Button>().onClick.RemoveAllListeners();
		// Listeners are cleared before adding, so Ok triggers only firstReward.
		OkBtn.GetComponent<Button>().onClick.AddListener(() => { firstReward(); });
	}

	public void firstReward()
	{
		var eventParams = new Dictionary<string,object>{
			{ "currentStep " , "14_FirstReward" }
		};
		// Opens the reward chest without a callback, turns the tutorial off so Update stops
		// watching the object count, then aborts the adventure tutorial on the server.
		AnalyticsCustom.sendEvent("Onboarding", "TutorialStepPassed", string.Empty, 13, eventParams);
		ApiConnection.OpenChest (17, 0, null);
		tutoEditActivated = false;
		ApiConnection.UserTutorialAbort (ApiConnection.TutorialOptions.TutorialAdventure, UpdateTuto);
        // This log runs before the server answers; UpdateTuto logs the value again once the abort
        // call returns.
        Debug.Log("Step tuto is : " + Renvevo.Main.UserData.profile.adventureTutorialStep);
	}

    private void UpdateTuto(object data, int errorCode = -1)
    {
        Debug.Log("Step tuto is : " + Renvevo.Main.UserData.profile.adventureTutorialStep);
    }

	public void GetAllLevel()
	{
		// The level list comes back to resetAllLevel.
		ApiConnection.LevelLoadAllPreview(resetAllLevel);
	}

	void GetAllLevelAfterChest(object data, int errorCode = -1)
	{
        // Second advance of the server tutorial, made only after the chest has been opened.
        ApiConnection.UserTutorialNextStep(ApiConnection.TutorialOptions.TutorialAdventure, null);
		GetAllLevel();
	}
	
	public void resetAllLevel(object data, int errorCode = -1)
	{
        // A failed call gives no list, and the reset is skipped.
        if (data == null) return;
        // The cast expects a List<LevelData>; any other payload type throws InvalidCastException.
        Main.UserData.levelData = (List<LevelData>)data;

        Debug.Log("Start the reset");
        Debug.Log(Main.UserData.levelData.Count);

        if (Main.UserData.levelData.Count > 0)
		{
            // Only the first level whose mapIndex is 1 is deleted.
            for(int i = 0; i < Main.UserData.levelData.Count; i++)
            {
                if (Main.UserData.levelData[i].mapIndex == 1)
                {
                    Debug.Log("Delete level : " + Main.UserData.levelData[i].iD + " at " +  Main.UserData.levelData[i].mapIndex);
                    ApiConnection.LevelDelete(Main.UserData.levelData[i].iD, CallBackLevelDeleted);
					// Returning here means just one delete is sent; the download then comes from
					// CallBackLevelDeleted instead of the line below.
					return;
                }
            }
		}

		// Reached when no level has mapIndex 1, so both paths end in the same download request.
		ApiConnection.LevelDownload(6, 1, LoadLevel);
	}

	void CallBackLevelDeleted(object data, int errorCode = -1)
	{
        // The download is requested whatever errorCode the delete returned.
        ApiConnection.LevelDownload(6, 1, LoadLevel);
	}

	void LoadLevel(object dataFromServer, int errorCode = -1)
	{
		levelToLaunch = (LevelData)dataFromServer;

		// With no PointLevel assigned, the level is stored but the editor is not opened; the
		// preview reload below runs in both cases.
		if (PointLevel != null)
		{
			LevelElement curLevel = PointLevel.GetComponent<LevelElement>();
			curLevel.levelData = levelToLaunch;
            Debug.Log("Try to edit level : " + PointLevel.GetComponent<LevelElement>().levelData.iD);
			Main.Edit(PointLevel.GetComponent<LevelElement>().levelData.iD);
		}

        // Reloads the previews so the menu reflects the level just placed.
        ApiConnection.LevelLoadAllPreview(LaunchLevel);
	}
	
	void LaunchLevel(object dataFromServer, int errorCode = -1)
	{
        // A null response keeps the previously stored list.
        if (dataFromServer != null) Main.UserData.levelData = (List<LevelData>)dataFromServer;
        Debug.Log(CreateMenuManager.instance);
        // Game slots are only reallocated when a create menu instance exists.
        if (CreateMenuManager.instance != null)
        {
            CreateMenuManager.instance.AllocateGames();
        }
    }

    public void AskQuitTuto()
    {
        // The cached reference stops a second dialog from being built while it is non-null.
        if (alert == null)
        {
            // The first callback, labelled Stay, resumes the pause popup; the one labelled QUIT
            // runs QuitTuto.
            alert = MaterialUI.DialogManager.ShowAlert(I2.Loc.LocalizationManager.GetTermTranslation("TutoQuitDesc"),
                                                       () => Singleton<PopupPause>.Instance.OnResume(),
                                                       I2.Loc.LocalizationManager.GetTermTranslation("Stay"),
                                                       I2.Loc.LocalizationManager.GetTermTranslation("TutoQuitTitle"),
                                                       MaterialUI.MaterialIconHelper.GetRandomIcon(),
                                                       () => QuitTuto(),
                                                       I2.Loc.LocalizationManager.GetTermTranslation("QUIT"));

            Canvas canvasInfo = alert.gameObject.GetComponent<Canvas>();
            canvasInfo.overrideSorting = true;
            // Drawn at order 40, one above the background band's canvas at 39, so the dialog stays
            // on top of it.
            canvasInfo.sortingOrder = 40;

            // A new Canvas on the parent's first child lifts that band above other UI; the added
            // GraphicRaycaster lets the nested canvas receive clicks.
            Canvas canvasBand = alert.transform.parent.GetChild(0).gameObject.AddComponent<Canvas>();
            canvasBand.overrideSorting = true;
            canvasBand.sortingOrder = 39;
            canvasBand.gameObject.AddComponent<GraphicRaycaster>();

            // The index path depends on the exact child layout of the dialog prefab; changing that
            // hierarchy points this at a different object or throws.
            Singleton<ControllerSystem>.Instance.SetAskQuitTuto(alert.transform.GetChild(1).GetChild(1).GetChild(2).GetChild(1).gameObject);
            Debug.Log(alert.transform.GetChild(1).GetChild(1).GetChild(2).GetChild(1).gameObject);
        }
    }

    public void QuitTuto()
    {
        Singleton<ControllerSystem>.Instance.QuitTuto();
        ApiConnection.UserTutorialAbort(ApiConnection.TutorialOptions.TutorialAdventure, CallBackAbortTutoEdit);

        Dictionary<string, object> eventParams = new Dictionary<string, object>()
        {
            { "currentMissionIndex", editTutoStep },
            { "currentStep", editTutoStep }
        };
        // Both the mission and the step fields report the current editTutoStep.
        AnalyticsCustom.sendEvent("Tuto", "QuitEditMission", string.Empty, -1, eventParams);
    }

    /// <summary>
    /// Runs after the first abort returns: it turns the tutorial off, then aborts the tutorial
    /// option given as 4, so the scene change in AbortTuto waits for both server calls.
    /// </summary>
    void CallBackAbortTutoEdit(object obj, int errorCode = -1)
    {
        tutoEditActivated = false;
        ApiConnection.UserTutorialAbort(4, AbortTuto);
    }

    void AbortTuto(object obj, int errorCode = -1)
    {
        // Leaves building mode before the main scene is loaded.
        MenuManager.Instance.quitBuilding();
        Main.LoadMainScene();
    }
}
