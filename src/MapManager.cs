/*
 * Exposes itself through a static instance set in Awake and fills map path elements with level
 * data, labelling them with the level name and colouring them by published status.
 */
using Renvevo.Level;
using MoreMountains.CorgiEngine;
using System.Collections.Generic;
using UnityEngine;

public class MapManager : MonoBehaviour {

    public static MapManager instance;

    public List<GameObject> gridPoint;

    public GameObject p_gainGame;
    public GameObject p_rewardInfo;

    public GameObject accueil;

    public Color c_blue;
    public Color c_green;
    public Color c_purple;
    private void Awake()
    {
        // Each Awake overwrites the static reference, so the last one to wake wins.
        instance = this;
    }

    void Start () {
		
	}

    public void checkUnlockGrid()
    {
    }

    public void allocateGames()
    {
        checkUnlockGrid();
    }

    /// <summary>
    /// The point must carry a LevelMapPathElement; a published level shows c_green, any other shows
    /// c_blue.
    /// </summary>
    public void setGridPointToGame(GameObject point, LevelData game)
    {
        LevelMapPathElement script = point.GetComponent<LevelMapPathElement>();
        script.isFilled = true;
        script.levelData = game;
        script.text.text = game.name;
        script.textShadow.text = game.name;

        script.image.color = game.published ? c_green : c_blue;

    }

    public void onClicOnBackground()
    {
    }
}
