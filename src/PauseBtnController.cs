/*
 * Shows the pause button on mobile only while a level is being played, and keeps it hidden on
 * every other platform. Start caches the state values, both buttons and the platform check, and
 * Update re-evaluates visibility every frame.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;
using Renvevo;
using Renvevo.Level;

public class PauseBtnController : MonoBehaviour
{
    LevelManager.LevelState currentState;
    LevelManager.LevelState playState;
    LevelManager.LevelState playTestState;
    LevelManager.LevelState adventureState;
    LevelManager.LevelState editState;
    GameObject pauseBtn;
    GameObject goEditBtn;
    bool isMobile;
    bool shouldBeVisible;

    // Use this for initialization
    void Start ()
    {
        playState       = LevelManager.LevelState.Play;
        playTestState   = LevelManager.LevelState.PlayTest;
        adventureState  = LevelManager.LevelState.Adventure;
        editState       = LevelManager.LevelState.Edit;
        pauseBtn        = Singleton<GUIManager>.Instance.PauseBtn;
        goEditBtn       = Singleton<GUIManager>.Instance.btnGoEdit;
        isMobile        = Singleton<MobileHelper>.Instance.IsPlatformMobile();
    }
	
	// Update is called once per frame
	void Update ()
    {
        BtnPauseAdaptativSetUp();
    }

    /// <summary>
    /// Use when on mobile to hide or show the menu's pause button
    /// </summary>
    public void BtnPauseAdaptativSetUp()
    {
        if (isMobile)
        {
            // Checks run in order and later ones win: for example, Play sets visible, but a paused
            // game then forces it hidden. A state that matches none of the four leaves
            // shouldBeVisible at the previous frame's value, because it is a field.
            currentState = LevelManager.State;

            if (currentState == playState)
                shouldBeVisible = true;

            if (currentState == playTestState)
                shouldBeVisible = true;

            if (currentState == adventureState)
                shouldBeVisible = true;

            if (currentState == editState)
                shouldBeVisible = false;

            if (goEditBtn.activeInHierarchy)
                shouldBeVisible = false;

            // Winning, pausing or an active edit button each override whatever the level state
            // decided.
            if (LevelManager.hasWon)
                shouldBeVisible = false;

            if (PopupPause.isPaused)
                shouldBeVisible = false;

            pauseBtn.SetActive(shouldBeVisible);
        }
        else
            pauseBtn.SetActive(false);

    }
}
