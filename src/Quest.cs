/*
 * Models a quest read from the "quests" JSON text resource and tracks its progress. The static
 * helpers parse that file on every call and either find a quest by questId or pick a random one of
 * a given difficulty. An instance then counts progress through IncreaseGoalNumber until it reaches
 * goalNumber and marks itself done.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using I2.Loc.SimpleJSON;

public class Quest {

    public enum eEnemyType
    {
        NONE, ROBOTS, BLOB, CACTUS
    }

    public enum eGameMode
    {
        NONE, MISSION, LEVEL, COMMUNITY_LEVEL
    }

    /// <summary>
    /// These values are compared against the questType string that the constructor stores in type.
    /// </summary>
    public const string NONE = "NONE";
    public const string KILL_X_ENEMIES = "KILL_X_ENEMIES";
    public const string KILL_X_SPECIFIC_ENNEMIES = "KILL_X_SPECIFIC_ENEMIES";
    public const string CREATE_X_OBJECTS_BEHAVIORS = "CREATE_X_OBJECTS_BEHAVIORS";
    public const string FINISH_X_MISSIONS = "FINISH_X_MISSIONS";
    public const string FINISH_X_MISSIONS_WITH_X_STARS = "FINISH_X_MISSIONS_WITH_X_STARS";
    public const string RAISE_MISSION_NB_STARS = "RAISE_MISSION_NB_STARS";
    public const string BEAT_MISSION_TIME = "BEAT_MISSION_TIME";
    public const string FINISH_X_COMMUNITY_CHALLENGES = "FINISH_X_COMMUNITY_CHALLENGES";
    public const string BEAT_LEVEL_TIME = "BEAT_LEVEL_TIME";
    public const string BEAT_LEVEL_UNDER_X_SECONDS = "BEAT_LEVEL_UNDER_X_SECONDS";
    public const string FINISH_LEVEL_WITH_LESS_THAN_X_PERCENT_SUCCESS = "FINISH_LEVEL_WITH_LESS_THAN_X_PERCENT_SUCCESS";
    public const string DO_X_JUMPS = "DO_X_JUMPS";
    public const string GET_X_COINS_IN_LEVELS = "GET_X_COINS_IN_LEVELS";

    public int questId { get; private set; }
    public string displayName { get; private set; }
    public string type { get; private set; }
    public eEnemyType enemyType { get; private set; }
    public eGameMode gameMode { get; private set; }
    public int goalNumber;
    public int currentGoalNumber { get; private set; }
    public int value { get; private set; }

    public bool isDone { get; private set; }

    public Quest()
    {
        enemyType = eEnemyType.NONE;
        gameMode = eGameMode.NONE;
    }

    /// <summary>
    /// enemyType and gameMode are cast from JSON integers by their position in the enums, so 2 is
    /// BLOB and 3 is COMMUNITY_LEVEL. currentGoalNumber starts at 0 and isDone starts false.
    /// </summary>
    public Quest(JSONClass json, int order, bool newQuest = false)
    {
        questId = json["questId"].AsInt;
        displayName = json["displayName"].Value;
        type = json["questType"].Value;

        enemyType = (eEnemyType)json["enemyType"].AsInt;
        gameMode = (eGameMode)json["gameMode"].AsInt;
        goalNumber = json["goalNumber"].AsInt;

        value = json["value"].AsInt;
    }

    public void OnCompleteDailyQuest()
    {
        isDone = true;
        Debug.Log("Quest Completed:" + type);
    }

    public void IncreaseGoalNumber(string playerDataToUpdate = null)
    {
        // Once the quest is done, further calls change nothing, so the count stays at the value
        // that reached the goal. A goalNumber of 0 or less completes on the first call.
        if (isDone)
        {
            return;
        }

        currentGoalNumber++;

        if (currentGoalNumber >= goalNumber)
        {
            OnCompleteDailyQuest();
        }
    }

    public float GetCompletionPercent()
    {
        // Worked case: goalNumber 4 and currentGoalNumber 3 give 25 × 3 = 75.
        return (100f / goalNumber) * currentGoalNumber;
    }

    public static void UpdateDailyQuestsIfNeeded(string type, eGameMode gameMode = eGameMode.NONE, int[] questParams = null)
    {
    }

    public static Quest GetQuestById(int id, int order)
    {
        TextAsset file = Resources.Load("quests") as TextAsset;        

        JSONNode mainNode = JSON.Parse(file.text);
        JSONArray questsJSON = mainNode["quests"].AsArray;
        for (int i = 0; i < questsJSON.Count; i++)
        {
            // Returns the first entry whose questId matches, or null when none does.
            if (questsJSON[i].AsObject["questId"].AsInt == id)
            {
                return new Quest(questsJSON[i].AsObject, order, false);
            }
        }
        return null;      
    }

    public static Quest GetRandomQuest(int difficulty, int order, int excludeIndex = -1)
    {
        if (difficulty > 3)
        {
            Debug.LogError("Only 3 difficulty levels supported for now");
        }

        TextAsset file = Resources.Load("quests") as TextAsset;        

        JSONNode mainNode = JSON.Parse(file.text);
        List<Quest> candidateQuests = new List<Quest>();
        JSONArray questsJSON = mainNode["quests"].AsArray;
        for (int i = 0; i < questsJSON.Count; i++)
        {
            if (questsJSON[i].AsObject["difficulty"].AsInt == difficulty)
            {
                // excludeIndex is compared with each entry's questId, not its position, and a
                // value of -1 turns the exclusion off.
                if (excludeIndex == -1 || excludeIndex != questsJSON[i].AsObject["questId"].AsInt)
                {
                    candidateQuests.Add(new Quest(questsJSON[i].AsObject, order, true));
                }
            }
        }

        // The int overload of Random.Range excludes its upper bound, so every matching quest is
        // equally likely.
        return candidateQuests[Random.Range(0, candidateQuests.Count)];
    }

}
