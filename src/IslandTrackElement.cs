/*
 * One island button of the adventure map. It shows done and total mission counts, and it becomes
 * finished once they match. It stays locked until the previous island is finished. When activated,
 * it shows its generated track, fits the camera's horizontal bounds to the track and records
 * itself as the current island. Pointer enter and exit are forwarded to an optional ButtonsManager
 * highlight.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MoreMountains.CorgiEngine;
using Com.LuisPedroFonseca.ProCamera2D;

public class IslandTrackElement : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

    /// <summary>
    /// This static is shared across all islands; LearnMenuManager.Refresh reads it to reselect the
    /// same island after rebuilding.
    /// </summary>
    public static IslandTrackElement currentIslandTrackElement;
	public LearnMenuManager.IslandState state;
    public Text textMissionDone;
    public GameObject lockObject;
    public bool isFinished;
    public IslandTrackElement previousIsland;

    [HideInInspector]
    public GameObject trackObject;

	public void desactivateTrack()
	{
        if (trackObject != null)
        {
            trackObject.SetActive(false);
        }
	}

	public void activateTrack()
	{
        if (trackObject != null)
        {
            // The track is shown only when the tutorial step is -1 or has reached nbMissions.
            // Either way, this island becomes current and the adventure state is entered.
            if (Renvevo.Main.UserData.profile.adventureTutorialStep == -1 || Renvevo.Main.UserData.profile.adventureTutorialStep >= TutoAdventureManager.nbMissions)
            {
                trackObject.SetActive(true);
                if (trackObject.transform.childCount > 0)
                {
                    // The camera may pan from 7 units left of the first track child to 8 units
                    // right of the last one.
                    Camera.main.GetComponent<ProCamera2DNumericBoundaries>().LeftBoundary = trackObject.transform.GetChild(0).position.x - 7;
                    Camera.main.GetComponent<ProCamera2DNumericBoundaries>().RightBoundary = trackObject.transform.GetChild(trackObject.transform.childCount - 1).position.x + 8;
                }
            }
        }
        IslandTrackElement.currentIslandTrackElement = this;
        ControllerSystem.Instance.GoAdventure(state);
    }

    public void updateStatus(int nbSuccess, int nbMission)
    {
        textMissionDone.text = "" + nbSuccess + " / " + nbMission;

        // isFinished is only ever set to true here, never cleared. An island with 0 of 0 missions
        // counts as finished.
        if (nbSuccess == nbMission)
        {
            isFinished = true;
        }
    }

    public void checkToLock()
    {
        // An island without a previous island keeps whatever lock state it already has.
        if(previousIsland == null) return;
        if (previousIsland.isFinished) { 
            lockObject.SetActive(false);
            this.GetComponent<Button>().interactable = true;
        }
        else
        {
            lockObject.SetActive(true);
            this.GetComponent<Button>().interactable = false;
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (this.GetComponent<ButtonsManager>() != null)
        {
            this.GetComponent<ButtonsManager>().overHighLight();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (this.GetComponent<ButtonsManager>() != null)
        {
            this.GetComponent<ButtonsManager>().exitHighLight();
        }
    }
}
