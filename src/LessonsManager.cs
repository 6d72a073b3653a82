/*
 * Drives a mission scene in one of two states. In God mode it fills the editor fields from
 * Settings.levelData and lets edits be written back. In Adventure mode it plays the intro, counts
 * the starting bricks and starts a timer; finishLesson later turns brick usage and elapsed time
 * into stars and sends them to the server. Outside God mode it also walks the level's tutorial
 * steps: runTutoStep masks the screen, shows a clone of the target with an animated arrow, and
 * Update advances when that clone is clicked. Camera data and required-mission data share one
 * struct, which is serialized whole on every update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Renvevo;
using Renvevo.Level;
using Renvevo.Api;
using MoreMountains.CorgiEngine;
using MaterialUI;
using I2.Loc;
using System.Linq;
using BayatGames.SaveGameFree;

public class LessonsManager : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake without any check, so the most recently awakened instance wins.
	/// </summary>
	public static LessonsManager instance;
	public GameObject popupQuitTuto;
	public GameObject btnMenu;
	public GameObject LessonBtn;
	public GameObject canvasLeconGodMode;
	public GameObject canvasLeconAnim;
	public Animation LeconIntro;
	public Text intro_Titre;
	public Text intro_Obj;
    public FinishLessonManager finishLessonMgr;
    public Text TitleFinishLesson;
    public Text numberCurrencyReward;

    [Header("God Mode")] // MENU GOD MODE
    public InputField t_id;
    public InputField t_name;
    public InputField t_objectif;
    public InputField t_objectif2;
    public InputField t_help1;
    public InputField t_help2;
    public InputField t_help3;
    public Dropdown missionType;
    public GameObject contentLoadedLecon;
    public GameObject p_leconElement;
	[HideInInspector] public bool IsLessonEdition;
    public GameObject btn_activateGhost;

    [Header("Selection Powers")]
    public Toggle pouv_jetpack;
    public Toggle pouv_dash;
    public Toggle pouv_shoot;
    public Toggle pouv_melee;
    public Toggle pouv_move;
    public Toggle pouv_jump;

    [Header("UI")]
    public Toggle btn_centerCam;
    public Toggle btn_tools;
    public Toggle btn_code;
    public Toggle btn_selectionTools;
    public Toggle btn_LD_TILE;
    public Toggle btn_LD_DECO;
    public Toggle btn_LD_BONUS;
    public Toggle btn_LD_IA;
    public MaterialNavDrawer navDrawer;


	// TutoSteps :
	private int tutoStepNumber;
	/// <summary>
	/// The arrow for the current tutorial step. It is destroyed and rebuilt by each runTutoStep.
	/// </summary>
	private GameObject currentTutoObject;
	[HideInInspector] private GameObject currentTarget;
    /// <summary>
    /// A clone of the step's target, placed under the mask so the target shows through it. Update
    /// compares clicks against this clone, not the original.
    /// </summary>
    private GameObject currentTargetCopy;
	/// <summary>
	/// Kept so runTutoStep can stop the previous follow loop before starting a new one.
	/// </summary>
	private IEnumerator currentCoroutine;

	public GameObject maskPrefab;
	public GameObject arrowTutoPrefab;

	/// <summary>
	/// When set, the next mouse release advances the tutorial only if the step now shown targets
	/// the object named by forceNextStepLabel.
	/// </summary>
	[HideInInspector] public bool forceNextStep;
	[HideInInspector] public string forceNextStepLabel = string.Empty;

	[HideInInspector] public GameObject currentTutoMask;

	public HelpCharacter helpCharacter;

    // actions
    public int[] actions; // numero de l'action et nb de fois - voir UIToolbar.cs pour la signication

    // preview on the level design menu
    [HideInInspector] public bool preview = false;
    /// <summary>
    /// The step index a preview starts from, used by initTuto instead of 0.
    /// </summary>
    [HideInInspector] public int previewStep;

	public int currentNbDeath = 0;
    /// <summary>
    /// Brick count at adventure start. SetScoreParameters subtracts it from the count at the
    /// finish.
    /// </summary>
    int startBricksNumber;
    int endBricksNumber;
    /// <summary>
    /// Time.time when the adventure began. The chrono is measured from it.
    /// </summary>
    float timer;
    /// <summary>
    /// The star count submitted to the server. The callback shows it when the server leaves no
    /// score.
    /// </summary>
    int lastNbStars;

    /// <summary>
    /// The level's death interventions, sorted by ascending value in Start.
    /// </summary>
    List<EventIntervention> deathIntervention;

    /// <summary>
    /// Serialized to JSON as a whole by registerCamPos and UpdateRequiredIds. Because both write
    /// into the single field data, each update also resends the other's last values.
    /// </summary>
    public struct sMissionData
    {
        public float cameraPosX;
        public float cameraPosY;
        public float cameraSize;
        public int[] previousMissionIds;
    }
    sMissionData data;


    void Awake()
	{
		instance = this;
		tutoStepNumber = 0;
		actions = new int[10];
	}

	private int nbTalk;
	/// <summary>
	/// Any assignment counts as one more talk, and the assigned value is ignored. On the second
	/// talk in mission 3 of island 0, the edit button appears and plays its bump animation.
	/// </summary>
	public int NbTalk
	{
		get
		{
			return nbTalk;
		}

		set
		{
			nbTalk++;
			if ( nbTalk == 2 && Settings.levelData.mapIndex == 3 && Settings.levelData.adventure.islandIndex == 0 )
			{
				GUIManager.Instance.btnGoToEdit.gameObject.SetActive( true );
				GUIManager.Instance.btnGoToEdit.GetComponent<BumpAnim>().Play( true );
			}
		}
	}
		
    void Start()
    {
		canvasLeconGodMode.SetActive(false);
		helpCharacter.gameObject.SetActive(false);
		helpCharacter.glowNotify.SetActive(false);


        if (Settings.state == Settings.State.God)
        {
			// UI MENU GOD MODE
			canvasLeconGodMode.SetActive(true);
			t_id.text = Settings.levelData.adventure.Lesson_idLesson.ToString ();
			t_name.text = Settings.levelData.name;
			t_objectif.text = Settings.levelData.adventure.objectif;
			t_objectif2.text = Settings.levelData.adventure.fenetrehaut;
			t_help1.text =  Settings.levelData.adventure.help1;
			t_help2.text =  Settings.levelData.adventure.help2;
			t_help3.text =  Settings.levelData.adventure.help3;
            missionType.value = (int)Settings.levelData.adventure.type;

            // POUVOIRS
            // Each toggle sends the whole list, so it starts from the mission's powers.
            bool[] powers = { Settings.levelData.adventure.hasJetpack, Settings.levelData.adventure.hasDash, Settings.levelData.adventure.hasMelee, Settings.levelData.adventure.hasShoot,
                Settings.levelData.adventure.hasMove, Settings.levelData.adventure.hasJump, Settings.levelData.adventure.CenterCamera };
            // Indices 0 to 6 follow the array order above, not the toggle order below. For
            // example, hasMelee true and hasShoot false give actions[2] = 1 and actions[3] = 0.
            for (int i = 0; i < powers.Length; i++) actions[i] = powers[i] ? 1 : 0;
            pouv_jetpack.isOn = Settings.levelData.adventure.hasJetpack;
            pouv_dash.isOn = Settings.levelData.adventure.hasDash;
            pouv_shoot.isOn = Settings.levelData.adventure.hasShoot;
            pouv_melee.isOn = Settings.levelData.adventure.hasMelee;
            pouv_move.isOn = Settings.levelData.adventure.hasMove;
            pouv_jump.isOn = Settings.levelData.adventure.hasJump;

            // UI DU JEUX:
            btn_centerCam.isOn = Settings.levelData.adventure.CenterCamera;
            btn_tools.isOn = Settings.levelData.adventure.Tools;
            btn_code.isOn = Settings.levelData.adventure.Code;
            btn_selectionTools.isOn = Settings.levelData.adventure.SelectionTools;

            // GHOST
            btn_activateGhost.SetActive(true);

            Debug.Log("SettingsManager.isGodMod");
        }
        else if ( Settings.state == Settings.State.Adventure )
        {
            // Starts the chrono that SetScoreParameters reads when the mission ends.
            timer = Time.time;

            canvasLeconAnim.SetActive(true);
            LeconIntro.gameObject.SetActive(true);
			LeconIntro.Play ("IntroAppear");

            // Builds the localized word "Mission" followed by the map index, e.g. index 3 gives
            // "Mission 3".
            intro_Titre.text = I2.Loc.ScriptLocalization.Get("Mission") + " " + Settings.levelData.mapIndex;

			if (Settings.levelData.adventure.type == LevelData.Adventure.AdventureType.Default) {
                intro_Obj.text = I2.Loc.LocalizationManager.GetTermTranslation ("DefaultObjectif");
			}

            // A level design challenge counts objects in layer 0. Otherwise the count is the sum
            // of every object's blockList, and null lists are skipped. SetScoreParameters repeats
            // the same rule, so the two counts must stay in step.
            if (Settings.levelData.adventure.isLevelDesignChallenge)
            {
                startBricksNumber = Settings.levelData.objectInstance[0].Count;
            }
            else
            {
                int nbBlocks = 0;
                for (int i = 0, n = Settings.levelData.objectInstance[0].Count; i < n; i++)
                {
                    if (Settings.levelData.objectInstance[0][i].blockList != null)
                    {
                        nbBlocks += Settings.levelData.objectInstance[0][i].blockList.Count;
                    }
                }

                startBricksNumber = nbBlocks;
            }

            popupQuitTuto.GetComponent<PopupQuitTuto>().InitAdventure();
            // The close button only hides the popup; it does not abort the tutorial.
            popupQuitTuto.GetComponent<GenericPopup>().close.onClick.AddListener(delegate {
                popupQuitTuto.SetActive(false);
            });
		}
		// Runs in every state. In God mode without a preview, it only clears any leftover tutorial
		// overlay.
		initTuto ();

        deathIntervention = Settings.levelData.adventure.GetAllEvtOfType(EventIntervention.eEventIntervention.DEATH);
        deathIntervention.Sort((EventIntervention p1, EventIntervention p2) => p1.value.CompareTo(p2.value));
    }

    /// <summary>
    /// Only increments the death counter.
    /// </summary>
    public void CheckDeath()
    {
		int numberDeath = deathIntervention.Count;

		++currentNbDeath;
    }

    public void AskQuitTuto()
    {
		popupQuitTuto.SetActive(!popupQuitTuto.activeSelf);
    }

    /// <summary>
    /// Reports the abort with reason AWAY. AbortTuto then resets the state and forcePlay and loads
    /// the main scene, whatever errorCode the server returns.
    /// </summary>
    public void QuitTuto()
    {
        ApiConnection.UserTutorialAbort((int)Settings.CompleteReason.AWAY, AbortTuto);
    }

    void AbortTuto(object obj, int errorCode = -1)
    {
        Settings.state = Settings.State.None;
        Settings.forcePlay = false;

        Main.LoadMainScene();
    }


	/// <summary>
	/// Acts on a mouse release outside God mode, and only while a UI object is selected. Because
	/// runTutoStep increments after showing a step, tutoStepNumber - 1 is the step on screen. Once
	/// every step has been shown, the remaining overlay objects are destroyed.
	/// </summary>
	void Update () {
		// Renvevo tuto management 
		if (Input.GetMouseButtonUp (0) && Settings.state != Settings.State.God) {
			if (Settings.levelData.tutoSteps != null && EventSystem.current.currentSelectedGameObject != null) {
				if (tutoStepNumber < Settings.levelData.tutoSteps.Count) {

					if (forceNextStep && Settings.levelData.tutoSteps [tutoStepNumber - 1].targetObject == forceNextStepLabel) {
						runTutoStep ();
						forceNextStep = false;
					}
                    else if (EventSystem.current.currentSelectedGameObject == currentTargetCopy)
                    {
                        runTutoStep ();
					}
				} else {
					if (currentTutoObject != null)
						Destroy (currentTutoObject);
					if (currentTutoMask != null)
						Destroy (currentTutoMask);
                    if (currentTargetCopy != null)
                        Destroy(currentTargetCopy);
                }
			}
		}
	}


    /// <summary>
    /// Copies the edit camera's size and position into the adventure as a fixed camera and disables
    /// CameraBehaviour, then sends them inside the mission data.
    /// </summary>
    public void registerCamPos()
    {
        var level = Settings.levelData;

        level.adventure.isFixedCam = true;
        level.adventure.cameraSize = MainManager.instance.cameraEdit.orthographicSize;
        level.adventure.cameraPosX = MainManager.instance.cameraEdit.transform.position.x;
        level.adventure.cameraPosY = MainManager.instance.cameraEdit.transform.position.y;

        Camera.main.GetComponent<CameraBehaviour>().enabled = false;

		
        data.cameraPosX = level.adventure.cameraPosX;
        data.cameraPosY = level.adventure.cameraPosY;
        data.cameraSize = level.adventure.cameraSize;

        ApiConnection.LevelMissionUpdateMissionData(Main.UserData.token, Settings.levelData.iD, Newtonsoft.Json.JsonConvert.SerializeObject(data));
	}

    /// <summary>
    /// Also resends the current camera values, because the whole struct is serialized.
    /// </summary>
    public void UpdateRequiredIds( int[] ids )
    {
        data.previousMissionIds = ids;

        ApiConnection.LevelMissionUpdateMissionData(Main.UserData.token, Settings.levelData.iD, Newtonsoft.Json.JsonConvert.SerializeObject(data));
    }

    /// <summary>
    /// Clears the fixed camera and re-enables CameraBehaviour. It sends the literal string "null"
    /// instead of the cleared struct.
    /// </summary>
    public void DeregisterCamPos()
    {
        var level = Settings.levelData;

        level.adventure.isFixedCam = false;
        Camera.main.GetComponent<CameraBehaviour>().enabled = true;

        data.cameraPosX = 0;
        data.cameraPosY = 0;
        data.cameraSize = 0;
        data.previousMissionIds = null;

        ApiConnection.LevelMissionUpdateMissionData(Main.UserData.token, Settings.levelData.iD, "null");
    }

    /// <summary>
    /// A preview starts at previewStep, while normal play starts at step 0.
    /// </summary>
    public void initTuto ()
    {
        tutoStepNumber = preview ? previewStep : 0;

		if (Settings.state == Settings.State.God && !preview)
        {
			if (currentTutoObject != null)
				Destroy (currentTutoObject);
			
			if (currentTutoMask != null)
				Destroy (currentTutoMask);

            if (currentTargetCopy != null)
                Destroy(currentTargetCopy);

            return;
		}

		if (Settings.levelData.tutoSteps != null && Settings.levelData.tutoSteps.Count > 0)
        {
			runTutoStep ();
		}
	}

	/// <summary>
	/// The previous arrow, mask and clone are destroyed first, so at most one set of tutorial
	/// objects exists. GameObject.Find locates the target by name, and it only finds active
	/// objects.
	/// </summary>
	public void runTutoStep () {
		if (currentTutoObject != null)
			Destroy (currentTutoObject);

		if (currentTutoMask != null)
			Destroy (currentTutoMask);

        if (currentTargetCopy != null)
            Destroy(currentTargetCopy);

        if (Settings.levelData.tutoSteps == null || tutoStepNumber >= Settings.levelData.tutoSteps.Count)
        {
			return;
		}
		var step = Settings.levelData.tutoSteps [tutoStepNumber];
		currentTarget = GameObject.Find (step.targetObject);

		if (currentTarget == null) {
			Debug.LogError ("LessonManager::runTutoStep: Next target object not found! (name:" + step.targetObject + ")");
			return;
		}

		// The mask goes under the editor UI root at scale 1, with z -1.
		currentTutoMask = Instantiate (maskPrefab);
		currentTutoMask.transform.SetParent (GuiEditManager.Instance.ui.transform);
		currentTutoMask.transform.localScale = Vector3.one;
		currentTutoMask.transform.localPosition = new Vector3 (0, 0, -1f);

        // In preview the mask is almost transparent and ignores raycasts, so clicks reach the UI
        // underneath.
        if ( preview )
        {
            var imageMask = currentTutoMask.GetComponent<Image>();
            imageMask.color = new Color(0f, 0f, 0f, 0.1f);
            imageMask.raycastTarget = false;
        }

        // The clone keeps its world position when reparented under the mask. Its local scale is
        // set to 1 to measure the mask's world scale, and then divided so the clone's world scale
        // matches the original. For example, an original at 2 under a mask at 0.5 gets local 4,
        // which gives world 2.
        currentTargetCopy = Instantiate(currentTarget);
        Vector3 originalParentScale = currentTarget.transform.lossyScale;
        currentTargetCopy.transform.SetParent(currentTutoMask.transform, true);
        currentTargetCopy.transform.localScale = Vector3.one;
        Vector3 newScale = currentTargetCopy.transform.lossyScale;

        currentTargetCopy.transform.localScale = new Vector3(originalParentScale.x / newScale.x, originalParentScale.y / newScale.y, originalParentScale.z / newScale.z);


        currentTutoObject = Instantiate (arrowTutoPrefab);
		currentTutoObject.transform.SetParent (currentTutoMask.transform);
		currentTutoObject.transform.localScale = new Vector3 (step.scale, step.scale, 1);

		// DOWN keeps the prefab's rotation. UP and any unlisted direction rotate 180°, LEFT
		// rotates 270° and RIGHT rotates 90°.
		switch (step.direction) {
			case e_directions.UP:
			default:
				currentTutoObject.transform.rotation = Quaternion.Euler (0, 0, 180);
				break;
			case e_directions.DOWN:
				currentTutoObject.transform.rotation = Quaternion.Euler (0, 0, 0);
				break;
			case e_directions.LEFT:
				currentTutoObject.transform.rotation = Quaternion.Euler (0, 0, 270);
				break;
			case e_directions.RIGHT:
				currentTutoObject.transform.rotation = Quaternion.Euler (0, 0, 90);
				break;
		}

		if (currentCoroutine != null) {
			StopCoroutine (currentCoroutine);
		}

		// A Button or Image marks the target as UI, whose position is already in screen space. Any
		// other target is converted from world space with the main camera.
		bool isUiElement = currentTarget.GetComponent<Button>() != null ||
									currentTarget.GetComponent<Image>() != null;
		currentCoroutine = followTarget (isUiElement, step);
		StartCoroutine (currentCoroutine);

        // The increment comes after setup and is skipped by the early returns, so a step whose
        // target is missing is retried on the next call.
        tutoStepNumber++;
	}





	// Suit l'objest cible et update la position de la fléche
	// isUi indique si le target est un elem d'ui unity
	// step contient le decalage à appliquer sur la position de suivi
	public IEnumerator followTarget( bool isUi, TutoItem step )
	{
		// Loops once per frame until the arrow or the target is destroyed. The arrow bobs along
		// its up axis by movement*0.5 + sin(πt)*movement, which swings from -0.5·movement to
		// 1.5·movement every 2 seconds. With UI and scale 1, that is -12.5 to 37.5 units.
		float time = 0;
		while (currentTutoObject != null && currentTarget != null)
		{
			time += Time.deltaTime;

			if (isUi)
			{
				Vector2 toTargetPos = new Vector2( currentTarget.transform.position.x, currentTarget.transform.position.y );
				Vector2 offset = new Vector2( step.xOffset, step.yOffset );
				float movement = 25 * step.scale;  
				Vector2 deltaMovement = (Vector2) currentTutoObject.transform.up * ( movement * 0.5f + Mathf.Sin( time * Mathf.PI ) * movement );
				currentTutoObject.transform.position = toTargetPos + offset + deltaMovement;

                // Only the UI branch keeps the clone on the target's position.
                currentTargetCopy.transform.position = toTargetPos;
            }
			else
			{
				// Here the step offset is added in world units before the conversion to screen
				// space.
				Vector2 toTargetPos = Camera.main.WorldToScreenPoint( new Vector2( currentTarget.transform.position.x + step.xOffset, currentTarget.transform.position.y + step.yOffset));
				float movement = 0.5f * step.scale;  
				Vector2 deltaMovement = (Vector2) currentTutoObject.transform.up * ( movement * 0.5f + Mathf.Sin( time * Mathf.PI ) * movement );
				currentTutoObject.transform.position = toTargetPos + deltaMovement;
			}

			yield return null;
		}
	}

    /// <summary>
    /// dif is the number of bricks added during the mission. The 3-star threshold is checked first,
    /// then the 2-star threshold, and anything else gets 1 star. For example, start 10 and end 14
    /// give dif 4; with thresholds 3 and 5, that earns 2 stars.
    /// </summary>
    public void SetScoreParameters(out float chrono, out int nbStars)
    {
        if ( Settings.levelData.adventure.isLevelDesignChallenge )
        {
            endBricksNumber = Settings.levelData.objectInstance[0].Count;
        }
        else
        {
            int nbBlocks = 0;
            foreach (var item in Settings.levelData.objectInstance[0])
            {
                if (item.blockList != null)
                {
                    nbBlocks += item.blockList.Count;
                }
            }

            endBricksNumber = nbBlocks;
        }

        int dif = endBricksNumber - startBricksNumber;

        chrono = Time.time - timer;

        nbStars = 1;
        if ( dif <= Settings.levelData.adventure.numberBlocksToUse3Stars )
        {
            nbStars = 3;
        }
        else if ( dif <= Settings.levelData.adventure.numberBlocksToUse2Stars )
        {
            nbStars = 2;
        }
    }

    public void finishLesson()
    {
        // The no-reward panel is shown first. CallbackMissionFinish swaps in the reward panel once
        // the server answers.
        if(!GUIManager.Instance.finishLessonMgr.tutoContainer.activeSelf)
        {
            GUIManager.Instance.finishLessonMgr.noRewardPanel.SetActive(true);
            GUIManager.Instance.finishLessonMgr.rewardPanel.SetActive(false);
        }

        float chrono;
      int nbStars;
        SetScoreParameters ( out chrono, out nbStars );
        GUIManager.Instance.canvasLeconAnim.GetComponent<CanvasGroup>().blocksRaycasts = true;
        GUIManager.Instance.finishLessonMgr.gameObject.SetActive(true);
        GUIManager.Instance.finishLessonMgr.Init();

        

		// The translated term is a format string whose {0} receives the map index.
		TitleFinishLesson.text = string.Format(LocalizationManager.GetTermTranslation("MissionCompleted"), Settings.levelData.mapIndex);

        // The result is sent only when there is no previous score or the new star count beats it.
        // Otherwise the stars are shown locally, with no server call and no reward.
        if (Settings.levelData.score == null || nbStars > Settings.levelData.score.stars)
		{
			Loader.Enable();
            lastNbStars = nbStars;
            ApiConnection.LevelMissionFinish(Settings.levelData.adventure.Lesson_idLesson, nbStars, chrono, 0, CallbackMissionFinish);
		}
		else
		{
			GUIManager.Instance.finishLessonMgr.setStars(nbStars);
		}

        // hack: no force play after adventure
        Settings.forcePlay = false;

        // send event
        var eventProperties = new Dictionary<string, object>()
        {
            { "idLesson", Settings.levelData.adventure.Lesson_idLesson},
            { "nbStars", nbStars},
            { "chrono", chrono},
            { "missionNumber", Settings.levelData.mapIndex},
            { "island", ((LearnMenuManager.IslandState)Settings.levelData.adventure.islandIndex).ToString()}
        };
        
        AnalyticsCustom.sendEvent("Adventure", "MissionCompleted", string.Empty, -1, eventProperties);

    }

    /// <summary>
    /// If the server leaves no score, the locally computed stars are shown and no reward is
    /// displayed. Otherwise the stored stars and soft reward are shown, and a reward event is sent.
    /// </summary>
    private void CallbackMissionFinish(object obj, int errorCode = -1)
	{
		Loader.Disable();
		if (Settings.levelData.score == null)
		{
			GUIManager.Instance.finishLessonMgr.setStars(lastNbStars);
			return;
		}
		GUIManager.Instance.finishLessonMgr.setStars(Settings.levelData.score.stars);
        numberCurrencyReward.text = Settings.levelData.softReward.ToString();

        AnalyticsCustom.sendEvent("Reward", "RewardReceived", string.Empty, -1, new Dictionary<string, object>() { { "softCurrency", Settings.levelData.softReward }, { "source", "missionFinished" } });

        if (!GUIManager.Instance.finishLessonMgr.tutoContainer.activeSelf)
        {
            GUIManager.Instance.finishLessonMgr.rewardPanel.SetActive(true);
            GUIManager.Instance.finishLessonMgr.noRewardPanel.SetActive(false);
        }
	}

	/// <summary>
	/// Turns on the lesson editing flag and shows the menu and lesson buttons.
	/// </summary>
	public void SetIsLessonEditor(){
		IsLessonEdition  = true;
        btnMenu.SetActive(true);
		LessonBtn.SetActive(true);
	}

	/// <summary>
	/// Replaces the current level with a blank untitled one for the selected grid slot, then
	/// reloads the "main" scene.
	/// </summary>
	public void ClickOnNewMission()
    {
        var level = new Renvevo.Level.LevelData();
        level.universe = (int)Settings.universe;
        level.name = LocalizationManager.GetTermTranslation("Untitled");
        level.mapIndex = Settings.gridElemSelected;
        Settings.levelData = level;

        UnityEngine.SceneManagement.SceneManager.LoadScene("main");
	}

	/* UI God mod */

	public void onSaveLocal()
    {
		// int.Parse throws on non-numeric text, before any field below is written.
		Settings.levelData.adventure.Lesson_idLesson = int.Parse( t_id.text );
		Settings.levelData.name = t_name.text;
		Settings.levelData.adventure.objectif =  t_objectif.text;
		Settings.levelData.adventure.fenetrehaut =  t_objectif2.text;
		Settings.levelData.adventure.help1 =  t_help1.text;
		Settings.levelData.adventure.help2 =  t_help2.text;
		Settings.levelData.adventure.help3 =  t_help3.text;
		Settings.levelData.adventure.type = (LevelData.Adventure.AdventureType)missionType.value;

        navDrawer.Close();

        saveLocal(true, null);
    }

	/// <summary>
	/// Returns unless rep is true. When the level has no name, it opens a name prompt.
	/// </summary>
	public void saveLocal( bool rep, object data){
		if (!rep)
			return;

		if ( string.IsNullOrEmpty( Settings.levelData.name ) ) {
            DialogManager.ShowPrompt( 
			   "Nom"
			, ( inputFieldValue ) =>
            {
            }
			, "Ok", "Saving game"
			, MaterialIconHelper.GetIcon("save"), () => Debug.Log("Cancel"), "Cancel"
		)
			;				
		} 
	}

	/// <summary>
	/// Only mission index 3 reacts: if its tutorial is at step 1, it moves to the next step.
	/// </summary>
	public void CheckTutoAdventureStep()
	{
		int tutoIndex = Renvevo.Singleton<TutoAdventureManager>.Instance.currentMissionIndex;
		switch (tutoIndex)
		{
			case 3:
				if(Singleton<TutoAdventureManager>.Instance.currentStep == 1)
					Singleton<TutoAdventureManager>.Instance.GoNextStep();
				
				break;

            default:
                break;
		}
	}
}
