/*
 * Tracks progress on each achievement condition and the rewards claimed for it.
 * AchievementManager.Initialize checks the popup's UI objects, reloads each Achievement's counter
 * from the user's statistics and its rewarded level from the saved player achievements, then
 * caches the popup components. Gameplay code reports progress through IncrementCounter, which
 * advances the first achievement with a matching condition and shows the popup when a new level is
 * reached. A reward is claimed through UnlockNext and a server call, and CallbackAchieve then
 * credits the returned chest and raises refreshAchievementDetails. Two indices are kept apart:
 * levelCur counts the levels the counter has reached, and levelUnlocked counts the levels already
 * rewarded.
 */
using Renvevo.Api;
using Renvevo.Shop;
using I2.Loc;
using Interfaces;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Renvevo.Achievement
{
    /// <summary>
    /// Singleton that owns the achievement list and the UI. Initialize must run before
    /// IncrementCounter can show a popup, because the popup's Text and Image references are cached
    /// there.
    /// </summary>
    public class AchievementManager : Singleton<AchievementManager>, IInitializable
    {
        public UI uI;
        public Achievement[] achievement;
        public UnityEvent refreshAchievementDetails;

        public void Initialize()
        {
            // Each missing popup part logs an error and returns early, which leaves the
            // achievements unloaded and the popup components uncached.
            if (this.uI.popup.gameObjectRoot == null)
            {
                Debug.LogError("gameObjectRoot == null");
                return;
            }

            if (this.uI.popup.gameObjectTitle == null || this.uI.popup.gameObjectTitle.GetComponent<Text>() == null)
            {
                Debug.LogError("gameObjectTitle == null || GetComponent<Text>() == null");
                return;
            }

            if (this.uI.popup.gameObjectDescription == null || this.uI.popup.gameObjectDescription.GetComponent<Text>() == null)
            {
                Debug.LogError("gameObjectDescription == null || GetComponent<Text>() == null");
                return;
            }

            if (this.uI.popup.gameObjectImage == null || this.uI.popup.gameObjectImage.GetComponent<Image>() == null)
            {
                Debug.LogError("gameObjectImage == null || GetComponent<Image>() == null");
                return;
            }

            // An event is created only when none was assigned, so CallbackAchieve can Invoke it
            // after a successful Initialize.
            if (this.refreshAchievementDetails == null)
                this.refreshAchievementDetails = new UnityEvent();

            int l = this.achievement.Length;
            // Passing true makes each achievement recompute levelCur from the counter it just
            // loaded.
            for (int i = 0; i < l; i++)
                this.achievement[i].ReInitialize(i, true);

            // Runs last, after every check has passed, so the GetComponent calls in the popup
            // setup find their components.
            this.uI.Initialize();
        }

        private static Dictionary<string, int> asd;

        /// <summary>
        /// Maps a statistics name to an achievement condition. Unknown names give _CONDITIONS.none,
        /// and so do several known ones such as LEVELS_PUBLISHED and COMMUNITY_LEVEL_PLAYED.
        /// Converting publishLevel to a name and back therefore yields none.
        /// </summary>
        public _CONDITIONS StatNameToCondition(string statName)
        {
            switch (statName)
            {
                case "ENEMY_KILLED":
                    return _CONDITIONS.killEnemy;
                case "LEVELS_PUBLISHED":
                    return _CONDITIONS.none;
                case "OBJECTS_COLLECTED":
                    return _CONDITIONS.collectObjects;
                case "OBJECTS_REPROGRAMMED":
                    return _CONDITIONS.reprogramObjects;
                case "COLLECTIBLES_COLLECTED":
                    return _CONDITIONS.collectCollectibles;
                case "LEVELS_MARKED":
                    return _CONDITIONS.markLevels;
                case "COMMUNITY_LEVEL_PLAYED":
                    return _CONDITIONS.none;
                case "DAILY_MISSION_SUCCEEDED":
                    return _CONDITIONS.winDailyMission;
                case "BUILD_MISSION_SUCCEEDED":
                    return _CONDITIONS.none;
                case "NB_LEVEL_SUCCEED":
                    return _CONDITIONS.unlockLevel;
                case "FOUR_TO_FIVE_STARS_LEVELS":
                    return _CONDITIONS.fourToFiveStarsLevels;
                case "CODE_MISSION_SUCCEEDED":
                    return _CONDITIONS.none;
                case "NB_TIME_LEVEL_PLAYED_BY_OTHER_PLAYER":
                    return _CONDITIONS.myLevelsPlayed;
                default:
                    return _CONDITIONS.none;
            }
        }
        /// <summary>
        /// Reverse mapping; any condition without a case, none included, returns an empty string.
        /// </summary>
        public string ConditionToStatName(_CONDITIONS condition)
        {
            switch (condition)
            {
                case _CONDITIONS.unlockLevel:
                    return "NB_LEVEL_SUCCEED";
                case _CONDITIONS.publishLevel:
                    return "LEVELS_PUBLISHED";
                case _CONDITIONS.collectObjects:
                    return "OBJECTS_COLLECTED";
                case _CONDITIONS.fourToFiveStarsLevels:
                    return "FOUR_TO_FIVE_STARS_LEVELS";
                case _CONDITIONS.myLevelsPlayed:
                    return "NB_TIME_LEVEL_PLAYED_BY_OTHER_PLAYER";
                case _CONDITIONS.reprogramObjects:
                    return "OBJECTS_REPROGRAMMED";
                case _CONDITIONS.winCommunityLevel:
                    return "COMMUNITY_LEVEL_PLAYED";
                case _CONDITIONS.killEnemy:
                    return "ENEMY_KILLED";
                case _CONDITIONS.winDailyMission:
                    return "DAILY_MISSION_SUCCEEDED";
                case _CONDITIONS.collectCollectibles:
                    return "COLLECTIBLES_COLLECTED";
                case _CONDITIONS.markLevels:
                    return "LEVELS_MARKED";
                case _CONDITIONS.winBuildMission:
                    return "BUILD_MISSION_SUCCEEDED";
                case _CONDITIONS.winCodeMission:
                    return "CODE_MISSION_SUCCEEDED";

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Because of the break, only the first achievement whose condition matches is advanced.
        /// With no match, nothing happens.
        /// </summary>
        public void IncrementCounter(_CONDITIONS condition, int increment = 1)
        {
            var l = achievement.Length;
            for (int i = 0; i < l; i++)
            {
                if (achievement[i].condition == condition)
                {
                    achievement[i].Increment(increment);
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the counter of the first matching achievement, or -1 when no achievement uses
        /// the condition, so -1 stays distinct from a real count of 0.
        /// </summary>
        public int GetCounter(_CONDITIONS condition)
        {
            var l = achievement.Length;
            for (int i = 0; i < l; i++)
            {
                if (achievement[i].condition == condition)
                {
                    return achievement[i].counter;
                }
            }

            return -1;
        }
    }

    [Serializable]
    public class UI
    {
        public UIPopup popup;
        public AchievementsPanel panel;
        public Sprite[] spriteReward;
        public Sprite[] spriteLevel;

        /// <summary>
        /// Only the popup needs setup here, and it depends on AchievementManager.Initialize having
        /// already checked the four popup objects.
        /// </summary>
        public void Initialize()
        {
            popup.Initialize();
        }
    }

    [Serializable]
    public class UIPopup
    {
        public GameObject gameObjectRoot;
        public GameObject gameObjectTitle;
        public GameObject gameObjectDescription;
        public GameObject gameObjectImage;
        [HideInInspector]
        public Text title;
        [HideInInspector]
        public Text description;
        [HideInInspector]
        public Image image;

        /// <summary>
        /// Caches the components that Enable writes to; calling Enable before this leaves title,
        /// description and image null.
        /// </summary>
        public void Initialize()
        {
            title = gameObjectTitle.GetComponent<Text>();
            description = gameObjectDescription.GetComponent<Text>();
            image = gameObjectImage.GetComponent<Image>();
        }

        /// <summary>
        /// Shows the level just reached. levelCur must be at least 1 because text is read at
        /// levelCur - 1. After the first level, levelCur is 1, so the text comes from level[0]
        /// while the sprite comes from spriteLevel[1]. spriteLevel therefore needs one more entry
        /// than level.
        /// </summary>
        public void Enable(Achievement val_achievement)
        {
            gameObjectRoot.SetActive(true);
            // Titles and descriptions are localization term keys, translated through
            // LocalizationManager.
            title.text = LocalizationManager.GetTermTranslation(val_achievement.level[val_achievement.levelCur - 1].title);
            description.text = LocalizationManager.GetTermTranslation(val_achievement.level[val_achievement.levelCur - 1].description);
            image.sprite = AchievementManager.Instance.uI.spriteLevel[val_achievement.levelCur];
        }
    }

    /// <summary>
    /// One achievement: a condition, its ordered levels with thresholds and rewards, and the
    /// runtime counter and level indices that ReInitialize fills in.
    /// </summary>
    [Serializable]
    public class Achievement
    {
        public _CONDITIONS condition;
        public AchievementLevel[] level;
        public Sprite spriteEnd;
        public int id;
        /// <summary>
        /// Holds the user's statistic for this condition at load time, then grows through
        /// Increment.
        /// </summary>
        [HideInInspector]
        public int counter;
        /// <summary>
        /// Number of levels whose threshold the counter has reached.
        /// </summary>
        [HideInInspector]
        public int levelCur;
        /// <summary>
        /// Number of levels already rewarded, loaded from saved player achievements and raised by
        /// CallbackAchieve.
        /// </summary>
        [HideInInspector]
        public int levelUnlocked;

        public void ReInitialize(int val_i, bool val_intialize = false)
        {
            this.counter = Main.UserData.statistics.getStatFromCondition(condition);
            // Finds the saved entry whose id equals this achievement's id. If there is none,
            // nothing has been rewarded yet, so levelUnlocked is 0.
            PlayerAchievement playerAchievement = Main.UserData.playerAchievements.Find(x => x.AchievementData_idAchievementData == id);

            if (playerAchievement != null)
                levelUnlocked = playerAchievement.unlockedLevel;
            else
                levelUnlocked = 0;

            // Reset to 0 and recomputed only when val_intialize is true; with false it stays 0
            // whatever the counter is.
            this.levelCur = 0;

            if (val_intialize)
            {
                int l = this.level.Length;

                // Counts every level whose conditionValue the counter meets, without stopping at
                // the first miss. For example, thresholds 5, 10 and 20 with counter 12 give
                // levelCur 2.
                for (int i = 0; i < l; i++)
                    if (this.counter >= this.level[i].conditionValue)
                        this.levelCur++;
            }
        }

        public void Increment(int increment = 1)
        {
            // Once levelCur reaches level.Length nothing happens, so the counter stops growing
            // after the last level.
            if (levelCur < level.Length)
            {
                this.counter += increment;
                // At most one level is gained per call. With thresholds 5 and 10, counter 4 and
                // increment 7, the counter becomes 11 and levelCur becomes 1; the second level is
                // counted only on a later call.
                if (this.counter >= this.level[this.levelCur].conditionValue)
                {
                    this.levelCur++;
                    // Called after levelCur has advanced, so the popup reads the level just
                    // reached.
                    AchievementManager.Instance.uI.popup.Enable(this);

                    // Reward and title values come from level[levelUnlocked], the first level not
                    // yet rewarded, so levelUnlocked must be below level.Length here.
                    Dictionary<string, object> auxDictionnary = new Dictionary<string, object>
                    {
                        { "rewardValue", level[this.levelUnlocked].reward.value},
                        { "rewardType", level[this.levelUnlocked].reward.type},
                        { "id", this.id },
                        { "name", level[this.levelUnlocked].title },
                        { "condition", this.condition},
                        { "levelUnlocked", this.levelUnlocked }
                    };

                    AnalyticsCustom.sendEvent("Achievement", "AchievementUnlock", string.Empty, -1, auxDictionnary);
                }
            }
        }

        /// <summary>
        /// Claims the reward for the next unrewarded level. levelUnlocked changes only when the
        /// server answers, in CallbackAchieve.
        /// </summary>
        public void UnlockNext()
        {
            RewardGive(levelUnlocked);
        }

        private void RewardGive(int val_levelUnlocked)
        {
            // The server receives a 1-based level number: with levelUnlocked 0 it asks for level
            // 1.
            ApiConnection.UserAchieve(id, val_levelUnlocked + 1, CallbackAchieve);
        }

        private void CallbackAchieve(object val_dataFromServer, int errorCode = -1)
        {
            // A null answer, whatever the error code, leaves levelUnlocked and the currencies
            // unchanged, so the same level can be claimed again.
            if (val_dataFromServer != null)
            {
                // The answer must be a Chest; any other type makes the cast throw.
                Chest chest = (Chest)val_dataFromServer;
                // Raised before the analytics block, which therefore reads the rewarded level at
                // levelUnlocked - 1. Claiming from 0 makes it 1, and the block reads level[0].
                this.levelUnlocked++;
                Debug.Log("Reward given : " + chest.ToString());

                // Chest amounts are added to the cached profile and also passed to
                // ProfilManagement.
                Main.UserData.profile.softCurrency += chest.softCurrency;
                Main.UserData.profile.hardCurrency += chest.hardCurrency;

                //Important to keep - manage currency with profile
                ProfilManagement.instance.AddSoftCurrency(chest.softCurrency);
                ProfilManagement.instance.AddHardCurrency(chest.hardCurrency);

                // The menu labels show the profile totals after the chest has been added.
                MenuProfil.Instance.SoftCurrency.text = Main.UserData.profile.softCurrency.ToString();
                MenuProfil.Instance.HardCurrency.text = Main.UserData.profile.hardCurrency.ToString();
                // Listeners refresh the achievement details once the reward state has changed.
                AchievementManager.Instance.refreshAchievementDetails.Invoke();

                //Analytics
                Dictionary<string, object> auxDictionnary = new Dictionary<string, object>
                {
                    { "softCurrency", chest.softCurrency},
                    { "hardCurrency", chest.hardCurrency},
                    { "rewardValue", level[levelUnlocked-1].reward.value},
                    { "rewardType", level[levelUnlocked-1].reward.type},
                    { "id", this.id },
                    { "name", level[levelUnlocked-1].title },
                    { "condition", this.condition},
                    { "levelUnlocked", this.levelUnlocked-1 }
                };

                AnalyticsCustom.sendEvent("Achievement", "AchievementGetReward", string.Empty, -1, auxDictionnary);
            }
        }
    }

    /// <summary>
    /// One step of an achievement: the localization keys shown in the popup, the counter threshold
    /// that reaches it, and the reward given when it is claimed.
    /// </summary>
    [Serializable]
    public class AchievementLevel
    {
        public string title;
        [Multiline]
        public string description;
        /// <summary>
        /// The int counter is compared with this float, so a threshold of 2.5 is reached at a count
        /// of 3.
        /// </summary>
        [Space(10)]
        public float conditionValue;
        public AchievementReward reward;
    }

    [Serializable]
    public class AchievementReward
    {
        public _REWARDS type;
        public int value;

        public AchievementReward(_REWARDS type, int value)
        {
            this.type = type;
            this.value = value;
        }
    }
}
