/*
 * Drives the end-of-mission popup: it lights the earned stars, formats the elapsed time and
 * decides which buttons appear. While the adventure tutorial is in progress, it shows a tutorial
 * progress bar and asks the server to advance the step. The callback then animates the bar.
 * Otherwise it shows retry and back at once. Both paths reset the tutorial manager's current step
 * and reload missions at the end of a frame. The button handlers relaunch the same lesson, launch
 * the next mission on the same island or return to the main menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using I2.Loc;
using Renvevo.Level;
using UnityEngine.UI;
using Renvevo;
using Renvevo.Api;
using Com.LuisPedroFonseca.ProCamera2D;

public class FinishLessonManager : MonoBehaviour {
    public Image star1;
    public Image star2;
    public Image star3;
    public Sprite starFull;
    public Text chrono;
    public Button nextLevelButton;
    public Button retryButton;
    public Button backButton;
    public Slider progressTuto;
    public Text progressTutoText;
    public Text progressTutoPercent;
    public GameObject rewardPanel;
    public GameObject noRewardPanel;
    public float speedAnim;
    public GameObject tutoContainer;

    // Use this for initialization
    public void Init()
    {
        retryButton.gameObject.SetActive(false);
        backButton.gameObject.SetActive(false);
        nextLevelButton.gameObject.SetActive(false);
        tutoContainer.SetActive(false);
    }

    public void setStars(int nbStars)
    {
        // Every button is hidden first, and each branch below turns on only the ones it needs.
        retryButton.gameObject.SetActive(false);
        backButton.gameObject.SetActive(false);
        nextLevelButton.gameObject.SetActive(false);


        StartCoroutine(animStars(nbStars));

        // A step of -1, or any step from nbMissions upward, takes the else branch and gets the
        // normal retry and back buttons.
        if (Main.UserData.profile.adventureTutorialStep != -1 && Main.UserData.profile.adventureTutorialStep < TutoAdventureManager.nbMissions)
        {
            tutoContainer.SetActive(true);
            rewardPanel.SetActive(false);
            noRewardPanel.SetActive(false);
            progressTutoText.text = LocalizationManager.GetTermTranslation("TutorialProgression");

            // The bar starts at the stored step. For example, step 2 of 8 missions gives 0.25, and
            // the label reads "25.00%".
            progressTuto.value = Main.UserData.profile.adventureTutorialStep * (1f / TutoAdventureManager.nbMissions);

            

            progressTutoPercent.text = ((100f / TutoAdventureManager.nbMissions * Main.UserData.profile.adventureTutorialStep)).ToString("F2") + "%";
            // IncStep runs when this call returns and animates the bar toward the step read from
            // the profile at that moment.
            ApiConnection.UserTutorialNextStep(3, IncStep);
        }
        else
        {
            TutoAdventureManager.Instance.currentStep = 0;
            StartCoroutine(WaitForFrame());
            tutoContainer.SetActive(false);
            retryButton.gameObject.SetActive(true);
            backButton.gameObject.SetActive(true);
        }
    }

    void IncStep(System.Object obj, int errorCode = -1)
    {
        Debug.Log("Reset current step");

        TutoAdventureManager.Instance.currentStep = 0;
        StartCoroutine(WaitForFrame());

        StartCoroutine(AnimProgressBar(Main.UserData.profile.adventureTutorialStep));
        
        AnalyticsCustom.sendEvent("Onboarding", "TutorialStepPassed", string.Empty, Main.UserData.profile.adventureTutorialStep, null);
    }

    IEnumerator AnimProgressBar(int step)
    {
        yield return new WaitForSeconds(0.1f);
        float targetPercent = step * (1f / TutoAdventureManager.nbMissions);
        // The increment is one percent of the remaining gap, so the fill always takes about the
        // same time. From 0.25 to 0.375 with speedAnim 100, the bar gains 0.125 per second and
        // finishes in about one second.
        float percentStep = (targetPercent - progressTuto.value) * 0.01f;
        // If the target is not above the current value, the loop never runs and the bar stays
        // where it is.
        while (progressTuto.value < targetPercent){

            progressTuto.value += Time.deltaTime * percentStep * speedAnim;
            // The clamp stops the bar from overshooting and makes the loop condition fail on the
            // next check.
            if (progressTuto.value >= targetPercent)
            {
                progressTuto.value = targetPercent;
            }

            progressTutoPercent.text = (progressTuto.value * 100f).ToString("F2") + "%";

            yield return null;
        }
    }

    void CallbackLoadMissions(System.Object obj)
    {
        StartCoroutine(WaitForFrame());
    }

    IEnumerator WaitForFrame()
    {
        // The mission reload is deferred until the end of the current frame.
        yield return new WaitForEndOfFrame();
        Main.LoadMission(null);
    }

    public void UpdateNextButton()
    {
        bool hideNextButton = false;

        // The next mission is the one on the same island whose mapIndex is one higher.
        LevelData ld = LearnMenuManager.Instance.missions.Find(x => x.mapIndex == Settings.levelData.mapIndex + 1 && x.adventure.islandIndex == Settings.levelData.adventure.islandIndex);
        Debug.LogWarning("NEXT: " + ld);
        if (ld != null)
        {
            Debug.LogWarning("STARS: " + ld.adventure.nbStarsRequired + " > " + Main.UserData.statistics.nbTotalStars + " TUTO: " + Main.UserData.profile.adventureTutorialStep);
        }
        // The next button stays hidden if there is no next mission, if the player's total stars
        // fall short or if any prerequisite mission has no star.
        if (ld == null
            || ld.adventure.nbStarsRequired > Main.UserData.statistics.nbTotalStars
            || !LearnMenuManager.Instance.CheckAllRequiredMissionForMission(ld))
        {
            hideNextButton = true;
        }

        nextLevelButton.gameObject.SetActive(!hideNextButton);

        ControllerSystem.Instance.SetPopupFinishMission(backButton.gameObject, nextLevelButton.gameObject, retryButton.gameObject);
    }

    public void SetChrono(float chrono)
    {
        // Example: 75.456 s gives m = 1 and s = 15. Then ss = 75456 % 1000 = 456, divided by 10
        // gives 45.6, truncated to 45, so the text is "01:15,45".
        var s = (int)chrono;
        var m = s / 60;
        s = s % 60;
        var ss = chrono * 1000;
        ss = ss % 1000;
        ss /= 10;

        this.chrono.text = string.Format("{0:00}:{1:00},{2:00}", m, s, (int)ss);
    }

    /// <summary>
    /// The stars light in order, each after 0.3 s.
    /// </summary>
    public IEnumerator animStars(int nbStars)
    {
        
        if (nbStars >= 1)
        {
            // A star is lit by activating its first child object.
            star1.transform.GetChild(0).gameObject.SetActive(true);
                        
        }
        if (nbStars >= 2)
        {
            yield return new WaitForSeconds(0.3f);
            star2.transform.GetChild(0).gameObject.SetActive(true);
        }
        if (nbStars >= 3)
        {
            yield return new WaitForSeconds(0.3f);
            star3.transform.GetChild(0).gameObject.SetActive(true);
        }

        // The back button is also shown when this mission's mapIndex equals nbMissions.
        if (Settings.levelData.mapIndex == TutoAdventureManager.nbMissions)
        {
            backButton.gameObject.SetActive(true);
        }

        yield return null;
    }

	public void goToNextLesson()
	{
		// The handler acts only in the PopupMission state. If no next mission exists, hasWon is
		// still cleared but nothing is launched.
		if (ControllerSystem.Instance.GetState() == ControllerSystem.State.PopupMission) {
			LevelManager.hasWon = false;
			LevelData nextLd = LearnMenuManager.Instance.missions.Find(x => x.mapIndex == Settings.levelData.mapIndex + 1 && x.adventure.islandIndex == Settings.levelData.adventure.islandIndex);
			if (nextLd == null)
			{
				return;
			}
			
            ControllerSystem.Instance.ChangeState(true);
            FinishLevel.instance.StopJingle();
            Main.MissionLaunchMode(nextLd.adventure.Lesson_idLesson);
		}
	}

    public void restartLesson()
    {
        LevelManager.hasWon = false;
        ControllerSystem.Instance.ChangeState(true);
        FinishLevel.instance.StopJingle();
        Main.MissionLaunchMode(Settings.levelData.adventure.Lesson_idLesson);
    }

    public void goBackToMainMenu()
    {
        LevelManager.hasWon = false;
        MenuManager.Instance.quitBuilding();
        // Resets the tutorial manager's mission index, so the next tutorial entry starts from
        // index 0.
        TutoAdventureManager.Instance.currentMissionIndex = 0;
    }
}
