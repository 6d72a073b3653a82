/*
 * Shows the three daily missions, launches the next unfinished one and claims the final reward
 * once all three are done. SetModeVisible registers the popup with ControllerSystem and requests
 * the day's levels. The server callback feeds SortLevels, which counts the missions rewarded
 * today, reconciles that count with the state kept in MenuManager and PlayerPrefs, then paints the
 * stars, paths, highlight and button. The validate button plays a level, requests the reward or
 * hides the popup, depending on statePlayer. The reward callback moves the state to endOfMissions
 * and rebinds the button so it only closes the popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Renvevo;
using static Renvevo.UserData;
using Renvevo.Level;
using Renvevo.Api;
using UnityEngine.EventSystems;
using System;
using UnityEngine.SceneManagement;
using I2.Loc;

public class PopupDailyMissions : MonoBehaviour {

	/// <summary>
	/// Values 0 to 2 name the next mission to play, 3 means all three are done with the reward
	/// unclaimed, and 4 means the reward was claimed. The statePlayer field stores these values as
	/// an int.
	/// </summary>
	public enum eState { firstMission = 0, secondMission = 1, lastMission = 2, reward = 3, endOfMissions = 4}
	public GameObject main;
	public GameObject btnValidate;
	public Text btnText;

	[Space(4)]
	public GameObject dailyMissionCopper;
	public GameObject dailyMissionSilver;
	public GameObject dailyMissionGold;

	[Space(4)]
	public GameObject rankReward;

	public GameObject shinyShade;

	public GameObject Glow;
	public GameObject way1;
	public GameObject way2;
	public GameObject way3;

	public Sprite emptyStar;
	public Sprite fullStar;

	[Space(2)]
	public eState playerState;
	public Vector3 targetPos;

	/// <summary>
	/// Fraction of the remaining offset that a flying prize covers on each step of
	/// GoToHUDCoroutine.
	/// </summary>
	private float speed = 0.3f;
	/// <summary>
	/// Parallel lists filled by CreateList: index 0 is copper, 1 silver and 2 gold, and Ways[i] is
	/// the path drawn for mission i.
	/// </summary>
	List<DailyThumbnail> Thumbnails { get; set; }
	List<GameObject> Ways { get; set; }

	DailyMissionData dailyData;
	int statePlayer;

	/// <summary>
	/// canClickButton blocks repeat clicks while the reward request is pending. canTakeReward turns
	/// false once the reward has been granted.
	/// </summary>
	bool canClickButton = true;
	bool canTakeReward = true;

	/// <summary>
	/// Structure for save data mission per day
	/// </summary>
	public struct DailyMissionData
    {
		public string creatorName;
		public string levelName;
		public float numberOfStars;
		public int playsNumber;
		public float successNumber;
		public float bestTimeInS;
		public string bestTimePlayerName;
		public string creationDate;
		public float successRate;
		public Sprite screenshot;
		public int index;
    }

	/// <summary>
	/// The mission display is filled later, when CallbackDailyLevels receives the server's level
	/// list.
	/// </summary>
	void Initialize() {

		Renvevo.Singleton<ControllerSystem>.Instance.SetPopinDaily(this);

		Glow.SetActive (false);
		shinyShade.SetActive(false);
		CreateList();

		CallMissions();

		//Setup Analytics
		Dictionary<string, object> extendedParams = new Dictionary<string, object>(){};
		AnalyticsCustom.sendEvent("DailyMission", "OpenDailyMissionSection", string.Empty, -1, extendedParams);
	}

	void CreateList()
    {
		Thumbnails = new List<DailyThumbnail>();
		Ways = new List<GameObject>();

		Thumbnails.Add(dailyMissionCopper.GetComponent<DailyThumbnail>());
		Thumbnails.Add(dailyMissionSilver.GetComponent<DailyThumbnail>());
		Thumbnails.Add(dailyMissionGold.GetComponent<DailyThumbnail>());

		Ways.Add(way1);
		Ways.Add(way2);
		Ways.Add(way3);
	}

	/// <summary>
	/// Expects levelData to hold at least one entry and no more than the three thumbnails.
	/// </summary>
	void SortLevels(List<LevelData> levelData)
    {
		statePlayer = 0;
		int nbLevel = levelData.Count;
        Renvevo.Level.LevelData LevelForTheDay = levelData[0];

		for (int i = 0; i < nbLevel; i++)
        {
			DailyThumbnail thumbnail = this.Thumbnails[i];
			thumbnail.LoadFromLevelData(levelData[i]);

			//  Compare if a mission has been done today
			DateTime levelDate = levelData[i].score.lastRewardDate;
			if (levelDate > DateTime.Today && i == statePlayer)
				statePlayer++;	
		}


		// A saved state above the computed one is kept only when it is endOfMissions, because the
		// claimed final reward does not show in the per-level dates. Any other higher value is
		// logged and the computed state is used.
		int saveStateDailyMission = MenuManager.stateOnDailyMission;

		if (saveStateDailyMission > statePlayer)
		{
			if(saveStateDailyMission == (int)eState.endOfMissions)
			{
				statePlayer = saveStateDailyMission;
			}
            else
			{
				Debug.LogError("DailyMission state have a problem. Check Jordan for it. " + (saveStateDailyMission) + " " + statePlayer);
			}
			
		}
        else
		{
			MenuManager.stateOnDailyMission = statePlayer;
			// Only the day of the month is stored alongside the state.
			PlayerPrefs.SetInt("dailyMissionState", statePlayer); //= daily Mission Done
			PlayerPrefs.SetInt("dailyMissionDate", System.DateTime.Now.Day);
		}
		
		DefineStateOnThumbnails(statePlayer);
		
		SetCheckMission(statePlayer, levelData);
		CallForUserState(levelData, statePlayer);
	}

	/// <summary>
	/// Clamps to 3, so state 4 draws the same as 3. For state 2, thumbnails 0 and 1 get full stars
	/// and tinted paths, while thumbnail 2 gets empty stars and the shiny shade.
	/// </summary>
	void DefineStateOnThumbnails(int state)
    {
		if (state > 3)
			state = 3;

		//Change state stars
		for (int i = 0; i < state; ++i)
        {
			SetStars(Thumbnails[i], true); //Set full star
			TaintTheWay(Ways[i], true);
		}

		for (int i = state; i < 3; ++i)
        {
			SetStars(Thumbnails[i], false); //Set empty star
			TaintTheWay(Ways[i], false);
		}

		if (state < 3)
			DefineShinyShade(Thumbnails[state].gameObject);
		
	}

	/// <summary>
	/// For each finished mission, shows the prize image and hides its child reward items; levelData
	/// is not read here.
	/// </summary>
	void SetCheckMission(int state, List<LevelData> levelData)
    {
		if (state > 3)
			state = 3;

        for (int i = 0; i <state; ++i)
        {
        	Thumbnails[i].Prize.GetComponent<Image>().enabled = true;
            for (int j = 0; j < Thumbnails[i].Prize.transform.childCount; j++)
            {              
				Thumbnails[i].Prize.transform.GetChild(j).gameObject.SetActive(false);
			}
        }
    }

	void SetStars(DailyThumbnail mission, bool done)
    {
		Transform star = mission.Stars.transform;
		for (int i = 0; i < star.childCount; ++i)
			star.GetChild(i).GetComponent<Image>().sprite = (done) ? fullStar : emptyStar;
	}

	void TaintTheWay(GameObject way, bool taint)
    {
		// Finished paths are tinted reddish, and unfinished ones are set back to white, so stale
		// tints are cleared when the popup reopens.
		Color taintColor = new Color(1, 0.5f, 0.5f);
		Color noTaint = new Color(1, 1, 1, 1);
		for (int i = 0; i < way.transform.childCount; ++i)
			way.transform.GetChild(i).GetComponent<SpriteRenderer>().color = (taint) ? taintColor : noTaint;
	}

    void DefineShinyShade(GameObject mission)
    {
		// Passing true keeps the shade at its current world position while it becomes a child of
		// the mission.
		shinyShade.transform.SetParent(mission.transform, true);
		shinyShade.SetActive(true);
    }

	/// <summary>
	/// Switches on the statePlayer field rather than on stateOfPlayer; SortLevels passes the same
	/// value. The click handler captures levelToLaunch, so the level chosen here is the one
	/// Main.Play receives.
	/// </summary>
	void CallForUserState(List<LevelData> levelData, int stateOfPlayer)
    {
		LevelData levelToLaunch = new LevelData();

		Localize localize = this.btnText.GetComponent<Localize>();
		switch (statePlayer)
		{
					case 0:
						Glow.SetActive(false);
						levelToLaunch = levelData[0];
						localize.SetTerm("Begin");

						break;
					case 1:
						levelToLaunch = levelData[1];
						localize.SetTerm("Continue");
						break;
					case 2:
						levelToLaunch = levelData[2];
						localize.SetTerm("Continue");
						break;
					case 3:
						localize.SetTerm("GetReward");
						Glow.SetActive(true);
						break;
					case 4:
						localize.SetTerm("Quit");
						Glow.SetActive(false);
						break;
					default:
						break;
		}

		Button btn = this.btnValidate.GetComponent<Button>();
		// Clearing the listeners first stops handlers from earlier openings from piling up on the
		// same button.
		btn.onClick.RemoveAllListeners();
		btnValidate.GetComponent<Button>().onClick.AddListener(() => {
			if(this.canClickButton)
			{
				if (statePlayer == (int) eState.reward && this.canTakeReward)
				{
					CallRewardDailyMission();
					// CallbackRewardDailyMissions sets this back to true whether or not the
					// request succeeded.
					this.canClickButton = false;
				}
				else if(statePlayer == (int) eState.endOfMissions)
				{
					SetModeHide();
				}
				else
				{
					// Sets a flag on MenuManager marking that this level launch came from the
					// daily missions.
					MenuManager.launchedFromDailyMission = true;
					Main.Play(levelToLaunch.iD);
				}
			}
		});
	}

	#region Server call for level
	void CallMissions()
    {
		ApiConnection.LevelLoadDailyMission(this.CallbackDailyLevels);
	}

	/// <summary>
	/// Requests the reward for a single mission by ID; CallbackRewardPerMission opens the returned
	/// chest.
	/// </summary>
	void CallRewardMissions(int ID)
	{
		ApiConnection.RewardMissionOfDay(ID, this.CallbackRewardPerMission);
	}

	void CallRewardDailyMission()
    {
		ApiConnection.RewardDailyMissions(this.CallbackRewardDailyMissions);
	}

	//Callbacks
	public void CallbackDailyLevels(object dataListFromServer, int errorCode = -1)
	{
		// A failed request gives no payload; otherwise it must be a List<LevelData>.
		if (dataListFromServer == null)
			return;
		this.SortLevels((List<LevelData>)dataListFromServer);
	}

	public void CallbackRewardPerMission(object dataFromServer, int errorCode = -1)
        {
			if (dataFromServer != null)
			{
				Singleton<ShopManager>.Instance.chestPopup.OpenCurrentChest(dataFromServer);
			}
		}

	public void CallbackRewardDailyMissions(object dataFromServer, int errorCode = -1)
    {
		if (dataFromServer != null)
		{
			// The payload is an object array: element 0 is the chest passed to the chest popup,
			// and element 1 is the updated Profile.
			object[] data = (object[])dataFromServer;
			Singleton<ShopManager>.Instance.chestPopup.OpenCurrentChest(data[0]);

			Profile profileUpdated = (Profile)data[1];

			//Open pop-in Honnor
			PopupGainComponent comp = rankReward.GetComponent<PopupGainComponent>();
			comp.OpenPopup();
			// The honor gained is the new profile's honor minus the current one, so it has to be
			// computed before the profile is replaced below.
			comp.SetRankDivision(profileUpdated.honor - Main.UserData.profile.honor);


			Main.UserData.profile = profileUpdated;
			ProfilManagement.instance.SetHudFromFamily();
			
			// Persisting endOfMissions lets SortLevels keep this state on later openings, even
			// though the level dates alone give 3.
			statePlayer = (int)eState.endOfMissions;
			MenuManager.stateOnDailyMission = statePlayer;
			Singleton<PlayMenu>.Instance.glowDailyMissions.SetActive(false);
			Singleton<PlayMenu>.Instance.iconeDailyMissions.color = Color.gray;

			PlayerPrefs.SetInt("dailyMissionState", statePlayer);
			PlayerPrefs.SetInt("dailyMissionDate", System.DateTime.Now.Day);
			this.canTakeReward = false;

			Singleton<ControllerSystem>.Instance.SetChestGainByDailyPrize(this);
			//Update UI
			Button btn = this.btnValidate.GetComponent<Button>();
			Localize localize = this.btnText.GetComponent<Localize>();

			localize.SetTerm("Quit");	
			// From here on the button only hides the popup, bypassing the state check in the
			// earlier handler.
			btn.onClick.RemoveAllListeners();
			btnValidate.GetComponent<Button>().onClick.AddListener(() => SetModeHide());

			// Analytics
			Dictionary<string, object> extendedParams = new Dictionary<string, object>() { };
			AnalyticsCustom.sendEvent("DailyMission", "getRewardDailyMission", string.Empty, -1, extendedParams);
		}
		// Also runs when the request fails, so the button becomes clickable again.
		this.canClickButton = true;
    }
    #endregion

    #region AnimationReward
    /// <summary>
    /// Collects the child items before touching any of them, then activates each one and sends it
    /// flying 0.2 seconds apart. Finally the container's image reappears and scales in from zero.
    /// </summary>
    IEnumerator GainPrize(GameObject g)
    {
        List<GameObject> children = new List<GameObject>();

        for (int i = 0; i < g.transform.childCount; ++i)
            children.Add(g.transform.GetChild(i).gameObject);

        yield return new WaitForSeconds(0.3f);

        for (int i = 0; i < children.Count; ++i)
        {
            children[i].gameObject.SetActive(true);
            StartCoroutine(GoToHUDCoroutine(children[i].gameObject));
            yield return new WaitForSeconds(0.2f);
        }

        yield return new WaitForSeconds(0.2f);
        g.GetComponent<UnityEngine.UI.Image>().enabled = true;
        g.transform.localScale = Vector3.zero;
        iTween.ScaleTo(g, iTween.Hash("x", 1, "y", 1, "z", 1, "time", 0.3, "delay", 0.2, "easetype", iTween.EaseType.easeOutBack));
    }

    /// <summary>
    /// Reparents the item under this popup. Each step then moves it by speed (0.3) of the remaining
    /// offset toward targetPos, so the gap shrinks geometrically until it is under one unit.
    /// </summary>
    IEnumerator GoToHUDCoroutine(GameObject g)
    {
		yield return new WaitForSeconds(0.2f);
        float t = 0;

        g.transform.SetParent(gameObject.transform);
        Vector3 startPos = g.transform.localPosition;
        float dist = Vector3.Distance(startPos, targetPos);

        while (dist >= 1)
        {
            t += Time.deltaTime * speed;

            g.transform.position += (targetPos - g.transform.localPosition) * speed;
            dist = Vector3.Distance(g.transform.localPosition, targetPos);

			yield return new WaitForSeconds(Time.deltaTime);
        }
				yield return null;
    }
    #endregion

    /// <summary>
    /// The scale-in starts after a 0.2 second delay, while Initialize runs at once and sends the
    /// server request.
    /// </summary>
    public void SetModeVisible()
    {
		gameObject.SetActive(true);
		main.transform.localScale = Vector3.zero;
		iTween.ScaleTo(main, iTween.Hash("x", 1, "y", 1, "z", 1, "time", 0.3, "delay", 0.2, "easetype", iTween.EaseType.easeOutBack));
		Initialize();
	}

	public void SetModeHide()
    {
		Renvevo.Singleton<MoreMountains.CorgiEngine.SoundManager>.Instance.PlaySound(Singleton<MusicManager>.Instance.sfxClose, this.transform.position);
		Renvevo.Singleton<ControllerSystem>.Instance.QuitPopinDaily(this);
		StartCoroutine(Disable());
	}

	/// <summary>
	/// The 0.2 second wait matches the shrink tween, so the object is deactivated only after it has
	/// visibly closed.
	/// </summary>
	private IEnumerator Disable()
    {
		iTween.ScaleTo(main, iTween.Hash("x", 0, "y", 0, "z", 0, "time", 0.2, "easetype", iTween.EaseType.easeInCubic));
		yield return new WaitForSeconds(0.2f);
		gameObject.SetActive(false);
		
	}

	#region Analytics
	/// <summary>
	/// In this event, rank is always 0 and isFeatured is always empty.
	/// </summary>
	private void SendLaunchLevelEvent(LevelData level)
	{
		Dictionary<string, object> extendedParams = new Dictionary<string, object>(){
						{ "gameName", level.name },
						{ "sectionName", Singleton<PlayMenu>.Instance.GetFilterName(PlayMenu.currentSorting) },
						{ "rank", 0 },
						{ "note", level.popularity },
						{ "creator", level.authorName },
						{ "isFeatured", string.Empty }
		};

		AnalyticsCustom.sendEvent("PlayMode", "GameLaunched", string.Empty, -1, extendedParams);
	}
	#endregion
}
