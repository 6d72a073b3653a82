/*
 * Toggles the camera between a game mode run by CameraController and an edit mode run by
 * CameraBehaviour, both on this GameObject. Awake disables both, so nothing moves the camera until
 * SetModeGame or SetModeEdit enables one and disables the other. Each of these calls also switches
 * the projection and passes a flag to the layer manager's particleSystemManager.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;

public class CameraModeSwitcher : MonoBehaviour {

    /// <summary>
    /// Lets SetModeEdit restore the game camera's last position only when it is called straight
    /// after game mode.
    /// </summary>
    private bool isInGame;

    public AnimationCurve transitionCurve;
    public float transitionDuration = 5f;

    private MoreMountains.CorgiEngine.CameraController behaviorCameraGame;
    private CameraBehaviour behaviorCameraEdit;

	// Use this for initialization
	void Awake () {
        behaviorCameraGame = GetComponent<MoreMountains.CorgiEngine.CameraController>();
        behaviorCameraEdit = GetComponent<CameraBehaviour>();

        behaviorCameraEdit.enabled = false;
        behaviorCameraGame.enabled = false;
	}

    public void SetModeGame()
    {
        behaviorCameraEdit.enabled = false;
        behaviorCameraGame.enabled = true;
        isInGame = true;

        behaviorCameraGame.Initialize(true, transitionDuration, transitionCurve);
        GeneralLayerManager.instance.particleSystemManager(false);
		GetComponent<Camera>().orthographic = false;
    }

    public void SetModeEdit()
    {
		GetComponent<Camera>().orthographic = true;
        behaviorCameraEdit.enabled = true;
        behaviorCameraGame.enabled = false;

        // In the tutorial state the edit camera restarts at its start position. Outside it, the
        // edit camera keeps its own state unless it is leaving game mode. Both branches carry over
        // the game camera's current zoom.
        if(Settings.state == Settings.State.Tutorial)
            {
            behaviorCameraEdit.ReInitialize(behaviorCameraEdit.startPos, behaviorCameraGame.currentZoom);
        }
        else if (isInGame)
        {
            behaviorCameraEdit.ReInitialize(behaviorCameraGame.lastPos, behaviorCameraGame.currentZoom);
        }

        isInGame = false;
        GeneralLayerManager.instance.particleSystemManager(true);
    }
}
