/*
 * Plain data model for a signed-in user: identity and token, profile counters, statistics, an
 * integer inventory map, and lists of levels, prefabs, achievements and customization objects. The
 * constructor creates every collection and nested object, so a new instance holds empty lists
 * instead of nulls. The string fields stay null until set. Statistics.getStatFromCondition maps an
 * achievement condition to the counter that measures it.
 */
using System.Collections.Generic;
using Renvevo.Level;

namespace Renvevo
{
	public class UserData
	{
        public string token;
        public string iD;
		/// <summary>
		/// username can stay null. ProfilManagement checks it before writing the label.
		/// </summary>
		public string username;
		public bool god;
		public bool isJustRegister;
		public List<LevelData> levelData;
		public Profile profile;
		public Statistics statistics;
		public int workshopState;
		public int userType;
		public Dictionary<int, int> inventory;
        public List<LevelObject.Custom> elementPrefab;
        public List<BlocsPrefabs> codePrefab;
		public List<PlayerAchievement> playerAchievements;
		public List<CustomizationObject> customizationObjects;
		public List<CustomizationObject> equippedCustomizationObjects;

        public UserData()
        {
			levelData = new List<LevelData> ();
			profile = new Profile ();
			statistics = new Statistics ();
			inventory = new Dictionary<int, int> ();
			elementPrefab = new List<LevelObject.Custom>();
			codePrefab = new List<BlocsPrefabs>();
			playerAchievements = new List<PlayerAchievement>();
			customizationObjects = new List<CustomizationObject>();
			equippedCustomizationObjects = new List<CustomizationObject>();
		}

        /// <summary>
        /// A separate record type for a saved element. The elementPrefab list holds
        /// LevelObject.Custom entries, not this type.
        /// </summary>
        public class ElementPrefab
        {
            public int iD; //level object's id
            public string name;
            public string content; //JSON of an ObjectToSave
            public int iDElementReference;
        }

		public class Profile
		{
			public int softCurrency;
			public int hardCurrency;
			public int xp;
			public int level;
			public int levelUnlockedCount;
			public int levelBoughtCount;
			/// <summary>
			/// honorToNextLevel and honor are kept next to rank as separate counters. Nothing here
			/// derives one from another.
			/// </summary>
			public int honorToNextLevel;
			public int editTutorialStep;
			public int playTutorialStep;
			public int adventureTutorialStep;
			public int shopTutorialStep;
            public int softCurrencyReward;
            public int ABTestingNumber;
			public int rank;
			public int honor;
		}

		public class Statistics
		{
			public int jumpCount;
			public int deathCount;
			public int nbLevelSucceed;
			public int nbTotalStars;
			public int nbMissionLevelSucceed;
            public int levelsUnlocked;
            public int levelsPublished;
            public int objectsCollected;
            public int fourToFiveStarsLevels;
            public int nbTimeLevelPlayedByOtherPlayer;
            public int objectsReprogrammed;
            public int communityLevelsPlayed;
            public int killedEnemies;
            public int dailyMissionSucceeded;
            public int collectiblesCollected;
            public int levelsMarked;
			public int buildMissionsSucceeded;
			public int codeMissionsSucceeded;
			public int nbOtherLevelShared;
			/// <summary>
			/// SharingBoxManagement turns each pending unit into 20 coins, so a value of 3 spawns
			/// 60 coin objects.
			/// </summary>
			public int sharingRewardToGet;

		    /// <summary>
		    /// Each mapped condition returns exactly one counter. Any condition without a case
		    /// returns -1.
		    /// </summary>
		    public int getStatFromCondition(Achievement._CONDITIONS condition)
		    {
                switch (condition)
		        {
		            case Achievement._CONDITIONS.killEnemy:
		                return killedEnemies;

                    case Achievement._CONDITIONS.unlockLevel:
		                return levelsUnlocked;

                    case Achievement._CONDITIONS.publishLevel:
		                return levelsPublished;

                    case Achievement._CONDITIONS.collectObjects:
		                return objectsCollected;

                    case Achievement._CONDITIONS.fourToFiveStarsLevels:
		                return fourToFiveStarsLevels;

                    case Achievement._CONDITIONS.myLevelsPlayed:
		                return nbTimeLevelPlayedByOtherPlayer;

                    case Achievement._CONDITIONS.reprogramObjects:
		                return objectsReprogrammed;

                    // A win in a community level is measured by nbLevelSucceed, not by
                    // communityLevelsPlayed.
                    case Achievement._CONDITIONS.winCommunityLevel:
		                return nbLevelSucceed;

                    case Achievement._CONDITIONS.winDailyMission:
		                return dailyMissionSucceeded;

                    case Achievement._CONDITIONS.collectCollectibles:
		                return collectiblesCollected;

                    case Achievement._CONDITIONS.markLevels:
		                return levelsMarked;

					case Achievement._CONDITIONS.winBuildMission:
						return buildMissionsSucceeded;

					case Achievement._CONDITIONS.winCodeMission:
						return codeMissionsSucceeded;

		            default:
		                return -1;
		        }
		    }
		}
	}
}
