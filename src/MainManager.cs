/*
 * Switches a level between editing and playing, and handles player death. goToGameMode snapshots
 * the level data to JSON, builds the play camera, canvas and game manager from prefabs, and starts
 * the player and the block chains. GoToEdit starts a coroutine that hides and destroys those
 * instances, restores the edit camera and canvas, and stops the blocks. isInEditMode becomes true
 * only after both DestroyOldObject and LoadEditMode have run, through the firstfinish/secondfinish
 * flags.
 */
using Renvevo;
using Renvevo.Level;
using MoreMountains.CorgiEngine;
using Newtonsoft.Json;
using Rewired;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class MainManager : MonoBehaviour
{
    public enum State
    {
        None, Edit, Play
    }
    /// <summary>
    /// Set in Awake, so if several instances exist, the last one to wake is kept.
    /// </summary>
    public static MainManager instance;
    public bool isInEditMode = false;

    /// <summary>
    /// Built from p_cameraGame in goToGameMode and destroyed on the way back to edit; NonSerialized
    /// keeps it out of Unity serialization, as with gameManager and canvasGame.
    /// </summary>
    [NonSerialized]
    public Camera cameraGame;
    public GameObject p_cameraGame;

    public Camera cameraEdit;

    public Canvas canvasEdit;

    [NonSerialized]
    public GameObject gameManager;
    public GameObject p_gameManager;

    [NonSerialized]
    public Canvas canvasGame;
    public GameObject p_canvasGame;
    [HideInInspector]
    public int numDeaths = -1;
    [HideInInspector]
    public int levelWidth = 50;
    [HideInInspector]
    public int levelHeigth = 50;
    [HideInInspector]
    public Bounds LevelBounds = new Bounds(Vector3.zero, Vector3.one * 10);

    /// <summary>
    /// Both mode switches assign this before their early-exit checks, so it can read Edit or Play
    /// even when the switch itself is skipped.
    /// </summary>
    public static State StateCur { get; private set; }

    /// <summary>
    /// JSON of Settings.levelData written by goToGameMode, in which the text objectInstance[0] is
    /// replaced by jsonString.
    /// </summary>
    public  string serializedGame;//serialization of the level
    public int currentCheckPointIndex;
    /// <summary>
    /// DestroyOldObject and LoadEditMode each raise one flag when they finish; if the other's flag
    /// is already up, they clear it and set isInEditMode instead. DestroyOldObject raises nothing
    /// when gameManager is null.
    /// </summary>
    private bool firstfinish;
    private bool secondfinish;

    public List<GameObject> FeedBacks;
    /// <summary>
    /// InitFeedbacks loads one prefab per name in declaration order, so FeedBacks[(int)x] is the
    /// prefab for x.
    /// </summary>
    public enum FeedBack { RunAwayFeedBack, MirrorFeedBack, TeleportFeedBack, EjectFeedBack, PlaySoundFeedBack, SeeFeedBack };
    void Awake()

    {
        instance = this;
        InitFeedbacks();
    }


    void Start()
    {
        if (Settings.state == Settings.State.Play || Settings.forcePlay)
        {
            isInEditMode = false;

        }
        else
        {
            isInEditMode = true;
        }
        SetUpLevelBounds();

    }
    private void InitFeedbacks()
    {
        FeedBacks = new List<GameObject>();
        string[] tooltipNames = Enum.GetNames(typeof(FeedBack));
        for (int i = 0; i < tooltipNames.Length; i++)
        {
            // Resources.Load returns null for a missing prefab, and that null is still added, so
            // indices stay aligned with the enum.
            FeedBacks.Add(Resources.Load<GameObject>("Build/FeedBacks/" + tooltipNames[i]));
        }
    }

    /// <summary>
    /// The box spans from the origin to (levelWidth, levelHeight, 0). Setting center afterwards
    /// moves it without resizing: 50 by 30 gives max (50,30,0), then center (25,15,0), which leaves
    /// the box in place.
    /// </summary>
    public void SetUpLevelBounds()
    {
        LevelBounds.max = new Vector3(Settings.levelData.levelWidth, Settings.levelData.levelHeight, 0);
        LevelBounds.min = new Vector3(0,0,0);
        Debug.Log(Settings.levelData.levelWidth+"   "+ Settings.levelData.levelHeight);
        LevelBounds.center = new Vector3(Settings.levelData.levelWidth / 2, Settings.levelData.levelHeight / 2, 0);
    }


    public IEnumerator onDeath()
    {
        // Deaths are reported to the API, and counted as plays, only for levels opened in Play
        // state.
        if(Settings.state == Settings.State.Play)
            Renvevo.Api.ApiConnection.LevelDeath(Settings.levelData.iD, null);
        // Player shooting is reset before the loader appears; the shield component is removed
        // outright.
        GameManager.Player.GetComponent<CharacterShoot>().Reset();
        if(GameManager.Player.GetComponent<ShieldBehavior>() != null)
        {
            Destroy(GameManager.Player.GetComponent<ShieldBehavior>());
        }
        yield return StartCoroutine(MenuManager.Instance.LoaderEnable());
        Singleton<AdsManager>.Instance.OnPlayerDeath();

        // Level reset and the stop of the gravity shift happen while the loader covers the screen.
        LevelManager.ResetLevel();
        Singleton<PhysicEvents>.Instance.StopGlobalGravityShift();
        yield return StartCoroutine(MenuManager.Instance.LoaderDisable());
        if (Settings.state == Settings.State.Play)
            Settings.levelData.playsCount++;
        yield return null;
    }

    public void GoToEdit(bool val_deleteAll = false)
    {
        GridManager.Instance.Display(true);
        StartCoroutine(goToEditMode(val_deleteAll));
    }

    IEnumerator goToEditMode(bool needToDeleteAll = false)
    {
        // Assigned before the guard, so a call made while already editing changes only StateCur.
        StateCur = State.Edit;
        if (isInEditMode) yield break;

        yield return null;

        if (cameraGame != null && cameraGame.GetComponent<AudioListener>() != null)
        {
            cameraGame.GetComponent<AudioListener>().enabled = false;
            cameraGame.gameObject.SetActive(false);
        }

        cameraEdit.gameObject.SetActive(true);
        if (Settings.state == Settings.State.Adventure)
            SetCameraAdventure();
        
        // For non-Default adventure types, DestroyOldObject keeps the player object, so its
        // control components are disabled here and re-enabled in goToGameMode.
        if (Settings.state == Settings.State.Adventure&&Settings.levelData.adventure.type != Renvevo.Level.LevelData.Adventure.AdventureType.Default && GameManager.Player != null)
        {

            GameManager.Player.gameObject.GetComponent<CharacterBehavior>().enabled = false;
            GameManager.Player.gameObject.GetComponent<CharacterMelee>().enabled = false;
            GameManager.Player.gameObject.GetComponent<CharacterShoot>().enabled = false;
            GameManager.Player.gameObject.GetComponent<PlayerBounds>().enabled = false;
        }
        // Destruction finishes before LoadEditMode runs, so the handshake sees firstfinish already
        // set.
        yield return StartCoroutine(DestroyOldObject());
        yield return StartCoroutine(LoadEditMode(needToDeleteAll));

        GuiEditManager.Instance.prepareUIGoToEdit();
        yield return null;
    }
    public void SetCameraAdventure()
    {
        if (Settings.levelData.adventure.isFixedCam)
        {
            cameraEdit.orthographicSize = Settings.levelData.adventure.cameraSize;
            // The edit camera goes to z -5, while goToGameMode puts the play camera at -10.
            cameraEdit.transform.position = new Vector3(Settings.levelData.adventure.cameraPosX, Settings.levelData.adventure.cameraPosY, -5); ;
            cameraEdit.GetComponent<CameraBehaviour>().enabled = false;
        }
        else
        {
            cameraEdit.GetComponent<CameraBehaviour>().enabled = true;
        }
    }
    IEnumerator LoadEditMode(bool needToDeleteAll)
    {
        canvasEdit.gameObject.SetActive(true);
        // Only layer 0 of objectInstance is scanned for BlockManager components, as in
        // goToGameMode.
        for (int i = 0; i <Settings.levelData.objectInstance[0].Count; i++)
        {
            if (Settings.levelData.objectInstance[0][i].obj.GetComponent<BlockManager>() != null)
            {
                Settings.levelData.objectInstance[0][i].obj.GetComponent<BlockManager>().StopExecute(false);
            }
        }
        if (firstfinish)
        {
            firstfinish = false;
            isInEditMode = true;
        }
        else
        {
            secondfinish = true;
        }
        yield return null;
    }

    IEnumerator DestroyOldObject()
    {

        if (canvasGame != null)
        {
            canvasGame.gameObject.SetActive(false);
        }
        if (cameraGame != null) cameraGame.gameObject.SetActive(false);
        // This first pass only deactivates, so the objects vanish at once, even though Destroy
        // takes effect later in the frame.
        if (gameManager != null && GameManager.Player != null)
        {
            Debug.Log("Player disable ! ");
            if (Settings.levelData.adventure.type == LevelData.Adventure.AdventureType.Default)
                GameManager.Player.gameObject.SetActive(false);
            gameManager.gameObject.SetActive(false);
        }

        // Without a game manager there is no play session to tear down, and returning here skips
        // raising firstfinish.
        if (gameManager == null) yield break;
        if (cameraGame != null)

            Destroy(cameraGame.gameObject);
        if (gameManager != null && GameManager.Player != null)
        {
            Debug.Log("Player destroyed ! ");
            if (Settings.levelData.adventure.type == LevelData.Adventure.AdventureType.Default)
                Destroy(GameManager.Player.gameObject);
            Destroy(gameManager);
        }
        if (secondfinish)
        {
            secondfinish = false;
            isInEditMode = true;
        }
        else
        {
            firstfinish = true;
        }
        yield return null;
    }

    public void goToGameMode()
    {
        
        StateCur = State.Play;
        GridManager.Instance.Display(false);
        // Returns when already playing, unless the level is opened in Play state or play is
        // forced; StateCur and the grid have already changed by then.
        if (!isInEditMode && Settings.state != Settings.State.Play && !Settings.forcePlay)
        {
            return;
        }

        // The Replace edits only this string, not Settings.levelData.
        serializedGame = JsonConvert.SerializeObject(Settings.levelData);
        serializedGame = serializedGame.Replace("objectInstance[0]","jsonString");
        canvasEdit.gameObject.SetActive(false);
        cameraGame = Instantiate(p_cameraGame).GetComponent<Camera>();
        canvasGame = Instantiate(p_canvasGame).GetComponent <Canvas>();
        gameManager = Instantiate(p_gameManager);
        
        cameraEdit.gameObject.SetActive(false);
        canvasGame.gameObject.SetActive(true);
        gameManager.SetActive(true);
        cameraGame.gameObject.SetActive(true);
        canvasGame.GetComponent<Canvas>().worldCamera = cameraGame;
        if (Settings.levelData.adventure.isFixedCam)
        {
            cameraGame.orthographicSize = Settings.levelData.adventure.cameraSize;
            cameraGame.transform.position = new Vector3(Settings.levelData.adventure.cameraPosX, Settings.levelData.adventure.cameraPosY, -10); ;
            cameraGame.GetComponent<CameraController>().enabled = false;
        }
        else
        {
            cameraGame.GetComponent<CameraController>().enabled = true;
        }
        gameManager.GetComponent<PlayerManager>().InitPlayer();
        if (Settings.state == Settings.State.Adventure && Settings.levelData.adventure.type != Renvevo.Level.LevelData.Adventure.AdventureType.Default)
        {
            GameManager.Player.gameObject.GetComponent<CharacterBehavior>().enabled =true;
            GameManager.Player.gameObject.GetComponent<CharacterMelee>().enabled = true;
            GameManager.Player.gameObject.GetComponent<CharacterShoot>().enabled = true;
            GameManager.Player.gameObject.GetComponent<PlayerBounds>().enabled = true;
        }
        for (int i = 0; i < Settings.levelData.objectInstance[0].Count; i++)
        {
            if (Settings.levelData.objectInstance[0][i].obj.GetComponent<BlockManager>() != null)
            {
                Settings.levelData.objectInstance[0][i].obj.GetComponent<BlockManager>().InitBlockChains();
            }
        }
        GridManager.Instance.Display(false);
        isInEditMode = false;
    }

    public IEnumerator goToGameModeAtNextFrame()
    {
        // WaitForEndOfFrame resumes after the current frame has rendered, so the switch happens at
        // the end of this frame.
        yield return new WaitForEndOfFrame();

        goToGameMode();
    }
    public void btn_goToGameMode()
    {
        StartCoroutine(launchGameMode());
    }
    IEnumerator PlayFirstPlayMode()
    {
        while (!GameManager.Player.hasIinitialized)
        {

            yield return null;
        }
    }
    public IEnumerator launchGameMode()
    {
        GuiEditManager.Instance.prepareUIGoToGame();
        // Half a second of scaled time separates the UI change from the switch; with timeScale at
        // 0 this wait never ends.
        yield return new WaitForSeconds(0.5f);
        goToGameMode();
        if(Settings.state == Settings.State.Adventure)
            StartCoroutine(PlayFirstPlayMode());
    }
    public void reactivateAllObject()
    {

        // Copies the adventure's ability flags onto the player, then activates every entity in
        // layer 0.
        CharacterBehavior ch = GameManager.Player;
        ch.Permissions.JetpackEnabled = Settings.levelData.adventure.hasJetpack;
        ch.Permissions.DashEnabled = Settings.levelData.adventure.hasDash;
        ch.Permissions.ShootEnabled = Settings.levelData.adventure.hasShoot;
        ch.Permissions.MeleeAttackEnabled = Settings.levelData.adventure.hasMelee;
        ch.Permissions.JumpEnabled = Settings.levelData.adventure.hasJump;
        Singleton<GameManager>.Instance.CanMove = Settings.levelData.adventure.hasMove;
        for (int i = 0; i < Settings.levelData.objectInstance[0].Count; i++)
        {
            Settings.levelData.objectInstance[0][i].ActivateLevelEntity();
        }
    }
    public void SetGameFreezeState(bool freeze)
    {
        GameManager.Player.SetFreezeState(freeze);
        // This loop covers every layer of objectInstance, not just layer 0.
        for (int j = 0; j < Settings.levelData.objectInstance.Length; j++)
        {
            for (int i = 0; i < Settings.levelData.objectInstance[j].Count; i++)
            {
                Settings.levelData.objectInstance[j][i].SetObjectFreezeState(freeze);
            }
        }
    }
    public void InitCurrentCheckpointIndex(int nbCheckpoint)
    {
        // Acts only while the index is 0: three checkpoints keep it at 0, none sets it to -1, and
        // after that later calls leave it unchanged.
        if (currentCheckPointIndex==0)
        {
            currentCheckPointIndex = nbCheckpoint>0?0:-1;
        }
    }
}
