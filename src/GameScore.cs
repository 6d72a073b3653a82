/*
 * Holds one saved score for a lesson or community game. The default constructor marks the ids and
 * bestTime with -1 and starts with no stars or score. loadFromJson overwrites the fields from a
 * SimpleJSON node and returns the same instance. It does not read gameType, so that field keeps
 * its earlier value.
 */
using I2.Loc.SimpleJSON;
using UnityEngine;

public class GameScore
{
    public int idGameScore;
    public int Family_idFamily;

    public int levelData_idlevelData;
    public int idLesson;

    public bool isUnlocked;
    public int stars;
    public int bestScore;
    public float bestTime;

    public GameType gameType;


    public enum GameType {
        LESSON,
        COMMUNITY_GAME
    }

    public GameScore()
    {
        idGameScore = -1;
        Family_idFamily = -1;
        levelData_idlevelData = -1;
        bestTime = -1;

        idLesson = -1;
        isUnlocked = false;
        stars = 0;
        bestScore = 0;
        gameType = GameType.LESSON;

    }

    public GameScore(int idLesson, int stars, int bestScore)
    {

    }

    /* NEW SAVE */
    public GameScore loadFromJson(JSONNode json) {
        idLesson = json["idLesson"].AsInt;
        idGameScore = json["idGameScore"].AsInt;
        Family_idFamily = json["Family_idFamily"].AsInt;
        levelData_idlevelData = json["levelData_idlevelData"].AsInt;
        stars = json["stars"].AsInt;
        bestScore = json["bestScore"].AsInt;
        // isUnlocked goes through JsonUtilities.isJsonValueTrue, unlike the other fields, which
        // are read with AsInt or AsFloat.
        isUnlocked = JsonUtilities.isJsonValueTrue(json["isUnlocked"]);
        bestTime = json["bestTime"].AsFloat;

        Debug.Log("Get best score");

        return this;
    }

   

    /* END NEW SAVE */

    public static void CreateOrUpdateGamescore(GameScore gs, int stars) {
        
    }
}
