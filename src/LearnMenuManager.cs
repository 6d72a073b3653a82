/*
 * Builds and drives the adventure island map. Refresh counts the missions on each island and
 * updates each island button's counter and lock. It then rebuilds each island's track as a chain
 * of island prefabs joined by bridges, sized to the mission count, with level points numbered
 * through levelPointId. selectIslandState hides every track, activates the chosen one and moves
 * the two signs onto its button. Clicking a mission opens a bubble with its name, stars, an
 * optional countdown and a launch button. CheckAllRequiredMissionForMission reports whether every
 * listed prerequisite has a star.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using MoreMountains.CorgiEngine;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LearnMenuManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake; several methods go through Instance rather than this, so a second copy would
	/// redirect them.
	/// </summary>
	public static LearnMenuManager Instance = null;    

    public IslandState currentIslandState;

    public GameObject stateBtnContent;

    // mission bulle
    public GameObject bulleMission;
    public GameObject starsPanel;
    public GameObject[] StarsMission;

    public GameObject bulleMissionPanel;

    public Button btnLaunchMission;
    public GameObject timerMissionAvailable;


    /// <summary>
    /// Armed by the first launchMission call and cleared by closeBulleMission.
    /// </summary>
    [HideInInspector]
    public bool canLaunchMission = false;
    public MissionElement selectedElem;

    // prefab
    public GameObject prefabMissionElement;

	public List<Renvevo.Level.LevelData> missions;

    public enum IslandState
    {
        tuto, build, code, zalvatix
    }

    public Transform initialPos;
    public MapIsland prefab_MapIslandBig;
    public MapIsland prefab_MapIslandSmall;
    public GameObject prefab_MapBridge;
    public int levelPointId;
    private bool islandsCreated;

    public IslandTrackElement islandTuto;
    public IslandTrackElement islandBuild;
    public IslandTrackElement islandCode;
    public IslandTrackElement islandZalvatix;
    public GameObject signLB;
    public GameObject signRB;
	/// <summary>
	/// Holds the sibling index of the last selected island button. As a static field it outlives
	/// this object and is used again by Start.
	/// </summary>
	public static int islandNumber = 0;

	public void Awake()
	{
		// on assigne on pointeur vers l'instance
		Instance = this;
	}

    public void Start()
    {
		// Requires stateBtnContent to have more than islandNumber children.
		selectIslandState ( stateBtnContent.transform.GetChild(islandNumber).gameObject);
    }

    public void refreshMissionDoneText()
    {
        // For each island i, nbTot[i][0] counts its missions and nbTot[i][1] counts those with at
        // least one star. An islandIndex above 3 would throw an IndexOutOfRangeException.
        int[][] nbTot = new int[4][] { new int[2] { 0, 0 }, new int[2] { 0, 0 }, new int[2] { 0, 0 }, new int[2] { 0, 0 } };

        foreach (Renvevo.Level.LevelData lv in Instance.missions)
        {
            // Levels that are not missions, and those with a negative islandIndex, are not
            // counted.
            if (lv.adventure.islandIndex >= 0 && lv.isMission)
            {
                nbTot[lv.adventure.islandIndex][0]++;
                if (lv.score != null && lv.score.stars > 0)
                {
                    nbTot[lv.adventure.islandIndex][1]++;
                }
            }
        }

        islandTuto.updateStatus(nbTot[0][1], nbTot[0][0]);
        islandBuild.updateStatus(nbTot[1][1], nbTot[1][0]);
        islandCode.updateStatus(nbTot[2][1], nbTot[2][0]);
        islandZalvatix.updateStatus(nbTot[3][1], nbTot[3][0]);

        islandTuto.checkToLock();
        islandBuild.checkToLock();
        islandCode.checkToLock();
        islandZalvatix.checkToLock();
    }

    public void Refresh()
    {
        Debug.Log("Refresh missions");
        // Nothing is rebuilt while the active scene is named "main".
        if (SceneManager.GetActiveScene().name.Equals("main"))
        {
            return;
        }
        islandsCreated = true;
        refreshMissionDoneText();
        ControllerSystem.Instance.LearnClear();

        createIslandOfCategory(islandTuto);
        createIslandOfCategory(islandBuild);
        createIslandOfCategory(islandCode);
        createIslandOfCategory(islandZalvatix);

        GameObject selectedIsland;
        // The island that was current before the rebuild is kept; otherwise the first button is
        // chosen.
        if (IslandTrackElement.currentIslandTrackElement == null)
        {
            selectedIsland = stateBtnContent.transform.GetChild(0).gameObject;
        }
        else
        {
            selectedIsland = IslandTrackElement.currentIslandTrackElement.gameObject;
        }

        selectIslandState(selectedIsland);
    }

    public void createIslandOfCategory(IslandTrackElement trackElem)
    {
        IslandState state = trackElem.state;

        int nbLevel = 0;
        // The counter is reset for each island, so every track numbers its level points from 1.
        levelPointId = 1;
        for (int i = 0, count = Instance.missions.Count; i < count; i++)
        {
            // The islandIndex is compared against the IslandState enum value, so the enum order
            // (tuto, build, code, zalvatix) must match 0 to 3.
            if (Instance.missions[i].adventure.islandIndex == ((int)state) && Instance.missions[i].isMission)
            {
                nbLevel++;
            }
        }

        // The old track is destroyed (Destroy takes effect at the end of the frame) and the
        // reference is replaced immediately.
        if (trackElem.trackObject != null)
        {
            Destroy(trackElem.trackObject);
        }

        GameObject trackObj = new GameObject("trackOrigin");
        trackObj.transform.SetParent(this.transform);
        trackObj.transform.localPosition = Vector3.zero;
        trackObj.transform.localScale = Vector3.one;
        trackElem.trackObject = trackObj;

        // Each map island holds 3 points, so the loop yields max(1, (nbLevel + 2) / 3) islands.
        // Examples: 7 missions give 9 / 3 = 3 islands with 9 points, and 0 missions still give one
        // island.
        MapIsland previousIsland = createMapIsland(initialPos.position, prefab_MapIslandBig, 3, trackElem.trackObject.transform, state);

        for (int i = 1; i < (nbLevel + 2) / 3; i++)
        {
            // Each new bridge and island is placed at the previous island's nextBridge and
            // nextIsland anchors.
            createBridge(previousIsland.nextBridge.position, prefab_MapBridge, trackElem.trackObject.transform);
            previousIsland = createMapIsland(previousIsland.nextIsland.position, prefab_MapIslandBig, 3, trackElem.trackObject.transform, state);
        }
    }

    public void createBridge(Vector3 initialPos, GameObject prefab, Transform parent)
    {
        GameObject go = Instantiate(prefab);
        go.transform.SetParent(parent);
        go.transform.localScale = new Vector3(1.5f, 1.5f, 1);
        // The position is set after parenting, so it is the world position and not a local offset.
        go.transform.position = initialPos;
    }

    public MapIsland createMapIsland(Vector3 initialPos, MapIsland prefab, int nbPoints, Transform parent, IslandState state)
    {
        MapIsland go = Instantiate(prefab);

        go.transform.SetParent(parent);
        go.transform.localScale = Vector3.one;
        go.transform.position = initialPos;
        // startId takes the current counter, which then advances by nbPoints. The first island
        // gets ids 1 to 3 and the second gets 4 to 6.
        go.startId = levelPointId;
        levelPointId = levelPointId + nbPoints;
        go.refreshLevelPoints(state);
        return go;
    }

    public void selectIslandState(GameObject selectedButton)
    {
        Button[] islandbuttons = stateBtnContent.GetComponentsInChildren<Button>();

        foreach (Button b in islandbuttons)
        {
            // Every Button under stateBtnContent is expected to carry an IslandTrackElement;
            // without one this line would throw.
            b.GetComponent<IslandTrackElement>().desactivateTrack();
        }

		selectedButton.GetComponent<IslandTrackElement>().activateTrack();

		//Show sign => Display in button
		signLB.transform.SetParent (selectedButton.gameObject.transform);
		signRB.transform.SetParent (selectedButton.gameObject.transform);
		// The signs sit 10 units to either side of the selected button and 20 units up, in its
		// anchored coordinates.
		signLB.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-10, 20);
		signRB.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(10, 20);
		islandNumber = selectedButton.transform.GetSiblingIndex();
        Debug.Log(islandNumber);
	}

    public void ShowMissionContextualPopup(MissionElement elem)
    {
        // Panning stays off while the bubble is open; closeBulleMission turns it back on.
        ProCamera2DPanAndZoom pcPanZoom = Camera.main.GetComponent<ProCamera2DPanAndZoom>();
        if (pcPanZoom != null)
        {
            pcPanZoom.AllowPan = false;
        }

        selectedElem = elem;
		if(elem != null){
            timerMissionAvailable.SetActive(false);
            starsPanel.SetActive(true);
            // All star icons are cleared first, and then the first score.stars of them are lit. A
            // star count above StarsMission.Length would throw.
            for (int i = 0; i < StarsMission.Length; i++)
            {
                StarsMission[i].SetActive(false);
            }
            bulleMission.SetActive(true);

			bulleMissionPanel.transform.position = elem.gameObject.transform.position + new Vector3 (-2f, 4.5f, 0);
			// closeBulleMission sets the scale to zero, so each opening pops the bubble from
			// nothing to full size in 0.2 s.
			iTween.ScaleTo (bulleMissionPanel, iTween.Hash ("x", 1, "y", 1, "z", 1, "time", 0.2, "easeType", iTween.EaseType.easeOutBack));

			Transform panelBulle = bulleMissionPanel.transform.Find ("Mission");

			Text title = panelBulle.Find ("Name").GetComponent<Text> ();

			title.text = elem.data != null ? elem.data.name : LocalizationManager.GetTermTranslation ("No mission");



			// change status
			if (!elem.isLocked && elem.score != null) { 
                Debug.Log("elem is unlocked with : " +  elem.score.stars);
                for (int i = 0; i < elem.score.stars; i++)
                {
                    StarsMission[i].SetActive(true);
                }
            }
            
			// For lesson ids 400 to 404, the stars are replaced by a countdown while a fixed day
			// is still ahead. Days truncates, so the shown value adds one; 2.5 days left gives
			// Days = 2 and displays 3.
			if (elem.data != null) {
			Debug.Log (Instance.selectedElem.data.adventure.Lesson_idLesson);
			switch (Instance.selectedElem.data.adventure.Lesson_idLesson) {
			case 400:
				int timeBeforeStart = (Convert.ToDateTime("2017-12-01") - DateTime.Now).Days;
                Debug.Log(timeBeforeStart);
                if (timeBeforeStart > 0) {
                    timerMissionAvailable.SetActive(true);
                    starsPanel.SetActive(false);
                    timerMissionAvailable.GetComponent<Text>().text = string.Format(LocalizationManager.GetTermTranslation("TimerMissionAvailable"), (timeBeforeStart+1));
				}
				break;
			case 401:
				int timeBeforeStart1 = (Convert.ToDateTime("2017-12-05") - DateTime.Now).Days;
                if (timeBeforeStart1 > 0) {
                    timerMissionAvailable.SetActive(true);
                    starsPanel.SetActive(false);
                    timerMissionAvailable.GetComponent<Text>().text = string.Format(LocalizationManager.GetTermTranslation("TimerMissionAvailable"), (timeBeforeStart1 + 1));
				}
				break;
			case 402:
				int timeBeforeStart2 = (Convert.ToDateTime("2017-12-12") - DateTime.Now).Days;
                if (timeBeforeStart2 > 0) {
                    timerMissionAvailable.SetActive(true);
                    starsPanel.SetActive(false);
                    timerMissionAvailable.GetComponent<Text>().text = string.Format(LocalizationManager.GetTermTranslation("TimerMissionAvailable"), (timeBeforeStart2 + 1));
				}
				break;
			case 403:
				int timeBeforeStart3 = (Convert.ToDateTime("2017-12-19") - DateTime.Now).Days;
                if (timeBeforeStart3 > 0) {
                    timerMissionAvailable.SetActive(true);
                    starsPanel.SetActive(false);
                    timerMissionAvailable.GetComponent<Text>().text = string.Format(LocalizationManager.GetTermTranslation("TimerMissionAvailable"), (timeBeforeStart3 + 1));
				}
				break;
			case 404:
				int timeBeforeStart4 = (Convert.ToDateTime("2017-12-26") - DateTime.Now).Days;
                if (timeBeforeStart4 > 0) {
                    timerMissionAvailable.SetActive(true);
                    starsPanel.SetActive(false);
                    timerMissionAvailable.GetComponent<Text>().text = string.Format(LocalizationManager.GetTermTranslation("TimerMissionAvailable"), (timeBeforeStart4 + 1));
				}
				break;
			// Every other lesson hides the timer.
			default:
			timerMissionAvailable.SetActive (false);
				break;
			}
			}
            
			// activate launch mission button only when he gonna be unlock
			if(elem.data != null){
				if (!elem.isLocked) { 
					panelBulle.Find ("Button").gameObject.SetActive (true);
				} else {
					panelBulle.Find ("Button").gameObject.SetActive (false);
				}
			}else{
				panelBulle.Find ("Button").gameObject.SetActive (false);
			}
			

            // The launch button is handed to ControllerSystem for input handling.
            ControllerSystem.Instance.SetMissionPanel(panelBulle.Find("Button").gameObject);
		}
        
        // The click sound plays even when elem is null and no bubble opens.
        SoundManager.Instance.PlaySound(MusicManager.Instance.sfxClick, transform.position, false);
    }

	public void closeBulleMission()
	{
        ProCamera2DPanAndZoom pcPanZoom = Camera.main.GetComponent<ProCamera2DPanAndZoom>();
        if (pcPanZoom != null)
        {
            pcPanZoom.ResetPrevPanPoint = true;
            pcPanZoom.AllowPan = true;
        }
        Debug.Log("Close mission");

        // Collapsing the panel to zero scale gives the next ScaleTo a start point for its opening
        // animation.
        bulleMissionPanel.transform.localScale = Vector3.zero;
        bulleMission.SetActive(false);

        canLaunchMission = false;
        SoundManager.Instance.PlaySound(MusicManager.Instance.sfxClose, transform.position, false);

        ControllerSystem.Instance.QuitMissionPanel();
    }

    public void launchMission()
    {
        // Launching takes two calls: the first only arms the flag, and the second starts the
        // lesson of the selected element.
        if (Instance.canLaunchMission)
        {
            ControllerSystem.Instance.QuitMissionPanel();
            ControllerSystem.Instance.SetMission();
            AnalyticsCustom.sendEvent("Adventure", "Launch_Mission", string.Empty, -1, null);
            Renvevo.Main.MissionLaunchMode(Instance.selectedElem.data.adventure.Lesson_idLesson);
        }
        else
        {
            Instance.canLaunchMission = true;
        }
    }

    public bool CheckAllRequiredMissionForMission(Renvevo.Level.LevelData data)
    {
        // A null prerequisite array means no prerequisites. Ids not found in missions are skipped;
        // a found mission with no score or zero stars fails the check.
        if (data.adventure.previousMissionIds != null)
        {
			Debug.LogWarning("CheckAllRequiredMissionForMission count : " + data.adventure.previousMissionIds.Length);
			for (int i = 0; i < data.adventure.previousMissionIds.Length; i++)
            {
                Debug.LogWarning("CheckAllRequiredMissionForMission id : " + data.adventure.previousMissionIds[i]);
				Renvevo.Level.LevelData ld = missions.Find(x => x.adventure.Lesson_idLesson == data.adventure.previousMissionIds[i]);
				if (ld != null)
                {
					if (ld.score == null || ld.score.stars == 0)
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }
}
