/*
 * Fills an island on the mission map. At start it shows one randomly chosen decoration from each
 * of the right, left and middle sets. refreshLevelPoints rebuilds a mission element under every
 * level point, numbering the missions from startId.
 */
using System;
using UnityEngine;
using Renvevo.Api;
using Renvevo;

public class MapIsland : MonoBehaviour {

    public GameObject[] levelPoints;
    public GameObject prefabMissionElement;
    public Transform nextIsland;
    public Transform nextBridge;
    public int startId;
    public GameObject[] decoRight;
    public GameObject[] decoLeft;
    public GameObject[] decoMid;

    // Use this for initialization
    void Start () {
        // Range with integer bounds excludes the maximum, so every index is valid. Each deco array
        // needs at least one entry.
        int decoIndex = UnityEngine.Random.Range(0, decoRight.Length);
        decoRight[decoIndex].SetActive(true);

        decoIndex = UnityEngine.Random.Range(0, decoLeft.Length);
        decoLeft[decoIndex].SetActive(true);

        decoIndex = UnityEngine.Random.Range(0, decoMid.Length);
        decoMid[decoIndex].SetActive(true);



    }

    /// <summary>
    /// Each level point gets mission ID startId plus its position in levelPoints; for example,
    /// startId 10 with four points gives IDs 10 to 13. Destroy takes effect at the end of the
    /// frame, so childCount stays stable during the removal loop.
    /// </summary>
    public  void refreshLevelPoints(LearnMenuManager.IslandState state)
    {
        int idMission = startId;
        foreach (var levelPoint in levelPoints)
        {
            for (int i = 0; i < levelPoint.transform.childCount; i++)
            {
                Destroy(levelPoint.transform.GetChild(i).gameObject);
            }
            var _missionElemObject = Instantiate(prefabMissionElement);
            // The MissionElement script sits on the prefab's first child, not on its root.
            var _missionElemScript = _missionElemObject.transform.GetChild(0).GetComponent<MissionElement>();
            _missionElemObject.transform.SetParent(levelPoint.transform);
            _missionElemObject.transform.localPosition = Vector3.zero;
            _missionElemObject.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
            
            _missionElemScript.missionID = idMission;
            _missionElemScript.RefreshElement(state);
            idMission++;
        }
    }
}
