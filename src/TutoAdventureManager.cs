/*
 * Runs the scripted in-editor tutorial for adventure missions 3, 4 and 5 by walking a list of
 * TutoAdventureStep entries, each showing a guide character, a dialog bubble and optionally a
 * clickable highlighted copy of a UI element over a background overlay. StartTutoMission builds
 * the step list for the current map index and calls GoNextStep, which advances currentStep and
 * calls LaunchNextStep. Clicking the highlighted element runs EndStep, which restores parents,
 * hides the overlay and, when the step's callNext is set, advances again. Mission 3 appends its
 * later steps only after a delay, from WaitForThumbnail. AskQuitTuto and QuitTuto handle leaving
 * the tutorial through chained API abort calls.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Renvevo;
using Renvevo.Api;
using Renvevo.Level;
using System.Xml.Serialization;
using MaterialUI;
using I2.Loc;

public class TutoAdventureManager : Singleton<TutoAdventureManager>
{
	public static int nbMissions = 5;
	public GameObject tutoCharacter;
	/// <summary>
	/// True from LaunchNextStep showing a step until EndStep or Reinit clears it.
	/// </summary>
	public bool displayingStep = false;
	public int currentMissionIndex;
	/// <summary>
	/// Index into steps; the mission initialisers set it to -1 so the first GoNextStep lands on 0.
	/// </summary>
	public int currentStep;
	public GameObject bg;
	private List<TutoAdventureStep> steps;
	private Transform parent;

	/// <summary>
	/// Set once mission 3's delayed steps are launched, so later launches run CheckSpecialCases;
	/// reset on the last step.
	/// </summary>
	private bool canCheckAfterThumbnail = false;
	private DialogAlert alert;

	/// <summary>
	/// Reparents this object under the popup manager and stretches its RectTransform to fill that
	/// parent with zero offsets.
	/// </summary>
	public void Init()
	{
		RectTransform rt = gameObject.GetComponent<RectTransform>();
		gameObject.transform.SetParent(PopupManager.instance.gameObject.transform);
		gameObject.transform.localScale = Vector3.one;
		gameObject.transform.localPosition = Vector3.zero;
		rt.anchorMin = Vector2.zero;
		rt.anchorMax = Vector2.one;
		rt.anchoredPosition = Vector3.zero;
		rt.sizeDelta = Vector2.zero;
	}

	/// <summary>
	/// Returns the character and overlay to this object and hides the character; the overlay is
	/// re-stretched a frame later.
	/// </summary>
	public void Reinit()
	{
		tutoCharacter.transform.SetParent(transform);
		bg.transform.SetParent(transform);
		StartCoroutine(WaitForResizingBG());

		tutoCharacter.SetActive(false);
		displayingStep = false;
	}

	/// <summary>
	/// Moves the character and the dialog bubble under the edit GUI, pins the bubble top-centre 60
	/// units down, then builds steps from the map index; indices other than 3, 4 and 5 build no
	/// steps.
	/// </summary>
	public void StartTutoMission ()
	{
		RectTransform rtDialog = LevelManager.Instance.DefaultDialogBubble.Popup.GetComponent<RectTransform>();
		parent = GuiEditManager.Instance.gameObject.transform;
		tutoCharacter.transform.SetParent(parent);
		tutoCharacter.transform.localPosition = Vector3.zero;
		LevelManager.Instance.DefaultDialogBubble.Popup.transform.SetParent(parent);
		rtDialog.anchorMin = new Vector2(0.5f, 1);
		rtDialog.anchorMax = new Vector2(0.5f, 1);
		rtDialog.anchoredPosition = new Vector3(0f, -60f, 0f);
		LevelManager.Instance.DefaultDialogBubble.Popup.transform.localScale = Vector3.one;
		currentMissionIndex = Settings.levelData.mapIndex;

		switch (currentMissionIndex)
		{
			case 3:
				InitTutoMission3();
				break;
			case 4:
				InitTutoMission4();
				break;
			case 5:
				InitTutoMission5();
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Unhooks GoNextStep from the left mouse release before advancing, so one subscription
	/// triggers at most one advance. Mission 3 reaching step 1 waits for WaitForThumbnail, which
	/// adds the rest of that mission's steps.
	/// </summary>
	public void GoNextStep()
	{
		if (currentStep < steps.Count)
		{
			InputManager.MouseLeftUp -= TutoAdventureManager.Instance.GoNextStep;
			currentStep++;
			
			if (currentMissionIndex == 3 && currentStep == 1)
				StartCoroutine(WaitForThumbnail());
			else
				LaunchNextStep();
		}
	}
	

	void InitTutoMission3 ()
	{
		Debug.Log("Init tuto mission 3");
		// Mission 3 starts with one step; its click ends through EndStep with callNext true, which
		// advances to step 1 and the delayed steps.
		currentStep = -1;
		steps = new List<TutoAdventureStep>();
		steps.Add(InitStep(LocalizationManager.GetTermTranslation("TutoAdventureMission3_1"), new Vector3(200f, 0f, 0f), GuiEditManager.Instance.CategoryButtons.transform.GetChild(1).gameObject, Vector3.zero, true, new Vector3(2f, 2f, 1f)));
		GoNextStep();
	}

	void InitTutoMission4 ()
	{
		currentStep = -1;
		steps = new List<TutoAdventureStep>();
		steps.Add(InitStep(LocalizationManager.GetTermTranslation("TutoAdventureMission4_1"), new Vector3(200f, 0f, 0f), GuiEditManager.Instance.CategoryButtons.transform.GetChild(2).gameObject, new Vector3(0f, -100f, 0f), true, new Vector3(2f, 2f, 1f)));
		GoNextStep();
	}

	void InitTutoMission5 ()
	{
		currentStep = -1;
		steps = new List<TutoAdventureStep>();
		// Targets a scene object rather than UI, so no copy is made and the character gets a 0.02
		// scale under it.
		steps.Add(InitStep(LocalizationManager.GetTermTranslation("TutoAdventureMission5_1"), new Vector3(-2f, 0f, 0f), GameObject.Find("Platform_Forest(Clone)"), Vector3.zero, true, new Vector3(0.02f, 0.02f, 1f), false));
		steps.Add(InitStep(LocalizationManager.GetTermTranslation("TutoAdventureMission5_2"), new Vector3(-75f, 0f, 0f), GuiEditManager.Instance.toolsPanel.transform.Find("InspectOpen").gameObject, Vector3.zero, true, Vector3.one));
		steps.Add(InitStep(LocalizationManager.GetTermTranslation("TutoAdventureMission5_3"), Vector3.zero, GuiEditManager.Instance.doc_categories, new Vector3(375f, -150f, 0f), false, Vector3.one, false));
		steps.Add(InitStep(LocalizationManager.GetTermTranslation("TutoAdventureMission5_4"), new Vector3(-75f, -50f, 0f), GuiEditManager.Instance.btnGoToPlay, Vector3.zero, false, Vector3.one));
		GoNextStep();
	}
	
	/// <summary>
	/// Shows the step at currentStep, or hides the character and overlay once the index passes the
	/// end of the list.
	/// </summary>
	void LaunchNextStep ()
	{
		GameObject copy = null;
		GameObject tempParent = null;

		if (currentStep >= steps.Count)
		{
			bg.SetActive(false);
			tutoCharacter.SetActive(false);
			return;
		}

		tutoCharacter.SetActive(true);
		tutoCharacter.GetComponent<Canvas>().overrideSorting = true;
		displayingStep = true;

		if (steps[currentStep].target != null)
		{	
			GameObject targetParent;
			// With createCopy, a duplicate of the target is made and an empty tempParent is placed
			// under the real target; the character follows tempParent, which WaitBeforeMoveCopy
			// later moves onto the overlay.
			if (steps[currentStep].createCopy)
			{
				tempParent = new GameObject("tempParent");
				tempParent.transform.SetParent(steps[currentStep].target.transform);
				tempParent.transform.localScale = Vector3.one;
				tempParent.transform.localPosition = Vector3.zero;

				copy = GameObject.Instantiate(steps[currentStep].target);
				copy.SetActive(true);
				// The hover behaviour is removed from the duplicate so it reacts only to the added
				// click.
				GameObject.Destroy(copy.GetComponent<ToolsHover>());
				
				copy.transform.localScale = Vector3.one;
				copy.transform.localPosition = Vector3.zero;

				if (currentMissionIndex == 5)
				{
					BumpAnim bump = copy.AddComponent<BumpAnim>();
					bump.speed = 0.75f;
					bump.Play(true);
				}

				RectTransform rtCopy = copy.GetComponent<RectTransform>();
				targetParent = tempParent;

				// The duplicate copies the target's size so the highlight matches the original
				// element.
				if (rtCopy != null)
					rtCopy.sizeDelta = steps[currentStep].target.GetComponent<RectTransform>().sizeDelta;
			}
			else
			{
				copy = steps[currentStep].target;
				targetParent = copy;
			}
			
			Button btn = copy.GetComponent<Button>();
			if (btn == null) btn = copy.AddComponent<Button>();
			UnityEngine.Events.UnityAction endAction = null;
			// The listener removes itself before ending the step, so a reused target does not end
			// later steps too.
			endAction = () => { btn.onClick.RemoveListener(endAction); EndStep(true); };
			btn.onClick.AddListener(endAction);
		
			// SPECIAL CASE : Mission 3 Step 1
			if (currentMissionIndex == 3 && currentStep == 1)
			{

				// Finds the level object whose readableName equals the target name minus its first
				// two characters, e.g. "p_Dirt" gives "Dirt", so clicking also selects that
				// thumbnail.
				int nbEl = LevelManager.LevelObjectCur.Count;
				int it = 0;
				while(it < nbEl)
				{
					if(LevelManager.LevelObjectCur[it].readableName.CompareTo(steps[currentStep].target.name.Remove(0, 2)) == 0)
					{
						break;
					}
					++it;
				}

				btn.onClick.AddListener(() => { Renvevo.Level.LevelEditor.ThumbnailSelect(LevelManager.LevelObjectCur[it], null, null, 0, 0); } );
			}

			bg.transform.SetParent(GuiEditManager.Instance.ui.transform);
			StartCoroutine(WaitForResizingBG());
			if (steps[currentStep].createCopy) StartCoroutine(WaitBeforeMoveCopy(copy, tempParent));

			// With a copy, the character rides inside tempParent; otherwise it sits directly under
			// the real target.
			tutoCharacter.transform.SetParent(targetParent.transform);
		}

		tutoCharacter.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
		tutoCharacter.transform.localScale = steps[currentStep].scale;
		// The step offset positions the dialog bubble; the character eases to targetPos in its new
		// parent's local space over two seconds.
		LevelManager.Instance.DrawDialog(steps[currentStep].text, 15.0f, steps[currentStep].offset, 10.0f);
		iTween.MoveTo(tutoCharacter, iTween.Hash(
			"islocal", true,
			"position", steps[currentStep].targetPos,
			"time", 2.0f,
			"easetype", iTween.EaseType.easeOutExpo)
		);
		// The overlay is shown only when a copy is highlighted on it.
		bg.SetActive(steps[currentStep].target != null && steps[currentStep].createCopy);

		// SPECIAL CASE
		if ((currentMissionIndex == 3 && canCheckAfterThumbnail) || currentMissionIndex > 3)
			CheckSpecialCases(copy);
	}

	/// <summary>
	/// For missions 3 and 5, on the last step replays a BumpAnim if the target carries one and
	/// clears canCheckAfterThumbnail.
	/// </summary>
	void CheckSpecialCases (GameObject target)
	{
		// Missions 3 & 5
		if (currentMissionIndex == 3 || currentMissionIndex == 5)
		{ // LAST STEP
			if (currentStep == steps.Count - 1)
			{
				Vector3 parentTarg = tutoCharacter.transform.parent.localScale;

				// Bump Anim bis
				if (target.GetComponent<BumpAnim>() != null)
					target.GetComponent<BumpAnim>().Play(true);

				canCheckAfterThumbnail = false;
			}
		}
	}
	
	/// <summary>
	/// Waits 0.2 seconds before moving tempParent onto the overlay and placing the copy inside it
	/// at unit scale and zero position.
	/// </summary>
	IEnumerator WaitBeforeMoveCopy (GameObject copy, GameObject tempParent)
	{
		yield return new WaitForSeconds(0.2f);
		tempParent.transform.SetParent(bg.transform);
		copy.transform.SetParent(tempParent.transform);
		copy.transform.localScale = Vector3.one;
		copy.transform.localPosition = Vector3.zero;
	}
	
	/// <summary>
	/// The character is reparented before the overlay's first child is destroyed, so it is not
	/// destroyed along with the tempParent holding the copy.
	/// </summary>
	void EndStep (bool needDestroy = false)
	{
		displayingStep = false;
		tutoCharacter.transform.SetParent(transform);
		bg.transform.SetParent(transform);
		StartCoroutine(WaitForResizingBG());
		
		if (needDestroy && bg.transform.childCount > 0)
		{
			GuiEditManager.Instance.hoverText.SetActive(false);
			Destroy(bg.transform.GetChild(0).gameObject);
		}
		
		bg.SetActive(false);
		tutoCharacter.SetActive(false);
		if (steps[currentStep].callNext)
			GoNextStep();
	}
	
	TutoAdventureStep InitStep (string text, Vector3 targetPos, GameObject target, Vector3 offset, bool callNext, Vector3 scale, bool createCopy = true)
	{
		TutoAdventureStep newStep = new TutoAdventureStep();
		newStep.targetPos = targetPos;
		newStep.target = target;
		newStep.text = text;
		newStep.offset = offset;
		newStep.callNext = callNext;
		newStep.scale = scale;
		newStep.createCopy = createCopy;
		return (newStep);
	}

	/// <summary>
	/// Appends mission 3's remaining steps half a second after step 1 starts; the flag is set only
	/// after this launch, so the step shown here skips CheckSpecialCases.
	/// </summary>
	IEnumerator WaitForThumbnail ()
	{
		yield return new WaitForSeconds(0.5f);
		steps.Add(InitStep(LocalizationManager.GetTermTranslation("TutoAdventureMission3_2"), new Vector3(200f, 0f, 0f), GameObject.Find("p_Dirt"), new Vector3(0f, -150f, 0f), false, new Vector3(2f, 2f, 1f)));
		steps.Add(InitStep(LocalizationManager.GetTermTranslation("TutoAdventureMission3_3"), new Vector3(-75f, -50f, 0f), GuiEditManager.Instance.btnGoToPlay, Vector3.zero, false, Vector3.one));
		LaunchNextStep();

		canCheckAfterThumbnail = true;
	}
	
	/// <summary>
	/// Waits for the end of the frame, then stretches the overlay to fill whatever parent it now
	/// has.
	/// </summary>
	IEnumerator WaitForResizingBG ()
	{
		yield return new WaitForEndOfFrame();
		var rect = bg.GetComponent<RectTransform>();
		rect.anchorMin = Vector2.zero;
		rect.anchorMax = Vector2.one;
		rect.sizeDelta = Vector2.zero;
		rect.anchoredPosition = Vector2.zero;
	}

	/// <summary>
	/// Shows the quit confirmation only if none is cached; "Stay" resumes the pause popup and
	/// "QUIT" calls QuitTuto.
	/// </summary>
	public void AskQuitTuto()
    {
		if (alert == null)
		{
			alert = DialogManager.ShowAlert(LocalizationManager.GetTermTranslation("TutoQuitDesc"), () =>
			{
				PopupPause.Instance.OnResume();
			}, LocalizationManager.GetTermTranslation("Stay"), LocalizationManager.GetTermTranslation("TutoQuitTitle"), MaterialIconHelper.GetRandomIcon(), 
				() =>
			   {
					QuitTuto();
				}, LocalizationManager.GetTermTranslation("QUIT"));
			
			Canvas canvas = alert.gameObject.GetComponent<Canvas>();
			canvas.overrideSorting = true;
			canvas.sortingOrder = 40;
			
			// A canvas at order 39 with its own raycaster is added to the first sibling under the
			// alert's parent, one below the alert's 40.
			Canvas charCanvas = alert.transform.parent.GetChild(0).gameObject.AddComponent<Canvas>();
			charCanvas.overrideSorting = true;
			charCanvas.sortingOrder = 39;
			charCanvas.gameObject.AddComponent<UnityEngine.UI.GraphicRaycaster>();

			ControllerSystem.Instance.SetAskQuitTuto(alert.transform.GetChild(1).GetChild(1).GetChild(2).GetChild(1).gameObject);
			Debug.Log(alert.transform.GetChild(1).GetChild(1).GetChild(2).GetChild(1).gameObject);
		}
	}

	/// <summary>
	/// Last link of the quit chain: loads the main scene whatever the error code.
	/// </summary>
	private void AbortTuto(object obj, int errorCode = -1)
    {
		Main.LoadMainScene();
	}

	void CallbackAbortTutoAdventure(object obj, int errorCode = -1)
	{
		ApiConnection.UserTutorialAbort(ApiConnection.TutorialOptions.TutorialAdventureQuit, AbortTuto);
	}

	/// <summary>
	/// Aborts TutorialAdventure; its callback aborts TutorialAdventureQuit, whose callback loads
	/// the main scene. An analytics event records the mission and step reached.
	/// </summary>
	public void QuitTuto()
    {
		ControllerSystem.Instance.QuitTuto();
		ApiConnection.UserTutorialAbort(ApiConnection.TutorialOptions.TutorialAdventure, CallbackAbortTutoAdventure);
		Dictionary<string, object> customTrackEvent = new Dictionary<string, object>()
		{
			{ "currentMissionIndex", currentMissionIndex}, { "currentStep", currentStep }
		};
		AnalyticsCustom.sendEvent("Tuto", "QuitTutoMission", string.Empty, -1, customTrackEvent);
	}
}

/// <summary>
/// Plain data for one step; callNext decides whether EndStep advances by itself, scale becomes the
/// character's localScale, and offset is passed to the dialog.
/// </summary>
public class TutoAdventureStep
{
	public Vector3 targetPos;
	public GameObject target;
	public string text;
	public Vector3 offset;
	public bool callNext;
	public Vector3 scale;
	public bool createCopy;
}
