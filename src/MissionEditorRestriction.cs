/*
 * Opens the level-design restriction popup for one category. Each click handler pairs a BrickType
 * with its MoveLimiter.ToggleType, and the shared builder instantiates the popup, fills it through
 * MissionEditorPanel.Init and starts its animation.
 */
using UnityEngine;

public class MissionEditorRestriction : MonoBehaviour
{
    public GameObject popupLD_Restriction;

    public void OnClickLD_IA()
    {
        GeneratePopupLDRestriction(BrickType.IA, MoveLimiter.ToggleType.LD_IA);
    }

    public void OnClickLD_TILE()
    {
        GeneratePopupLDRestriction(BrickType.TILE, MoveLimiter.ToggleType.LD_TILE);
    }

    public void OnClickLD_OBJECT()
    {
        // Objects of type OBJECT are listed as LD_BONUS rows.
        GeneratePopupLDRestriction(BrickType.OBJECT, MoveLimiter.ToggleType.LD_BONUS);
    }

    public void OnClickLD_DECO()
    {
        GeneratePopupLDRestriction(BrickType.DECO, MoveLimiter.ToggleType.LD_DECO);
    }

    void GeneratePopupLDRestriction(BrickType type, MoveLimiter.ToggleType toggleType)
    {
        GameObject go = Instantiate(popupLD_Restriction);
        GenericPopup p = go.GetComponent<GenericPopup>();
        RectTransform rt = go.GetComponent<RectTransform>();
        Canvas c = go.GetComponent<Canvas>();

        // Parenting comes first so that the full-stretch anchors, zeroed local position and unit
        // scale below are all relative to the PopupManager object; overrideSorting makes this
        // canvas use its own sorting order of 1 instead of the parent's.
        go.transform.SetParent(GameObject.Find("PopupManager").transform);
        rt.anchorMin = new Vector2(0, 0);
        rt.anchorMax = new Vector2(1, 1);
        c.overrideSorting = true;
        c.sortingOrder = 1;

        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        go.GetComponent<MissionEditorPanel>().Init(type, toggleType);
        p.InitListener(p.data, PopupManager.instance.enumToAnimator[p.data.anim]);
    }
}
