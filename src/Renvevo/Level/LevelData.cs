using Renvevo;
using Renvevo.Level;
using MoreMountains.CorgiEngine;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Renvevo.Level
{
    [System.Serializable]
    public class LevelData
    {
        // LEVELS PARAMETERS
        public int iD;
        public int iDOrigin;
        public string name;
        public string authorID;
        public string authorName;
        public DateTime createDate;
        public DateTime lastRewardDate;
        public int theme;
        public int universe;
        public int mapIndex;        // Indicates if the level is the first or second in an island
        public int levelHeight;
        public int levelWidth;
        public string levelVariables;

        /// <summary>
        /// Incremented per element so each new one gets an ID not used before in this level.
        /// </summary>
        public int elementCounter; // Count the total amount of elements to allow unique ID creation

        // STATE VARIABLES
        public bool published;          // If the user wish to publish it
        public bool shared;             // If someone is coming hear directly from a sharing link
        public bool active;             // Determines if the XP or Path implement this level in their data tree
        public bool isMission;             // SI LE LEVEL a etait ajoute au path des missions

        // GATHERING VARIABLES
        public float popularity;        // Statistique for a level:    power + plays
        public float difficulty;        // Statistique for a level:    (succes game / plays) * popularity

        public int playsCount;
        public int playsSuccessCount;

        public string bestTimeAuthorId;
        public string bestTimeAuthorName;

        public float bestTime;
        public int softCurrencyLoot; 					//Soft currency reward to player for beating level
        public int hardCurrencyLoot;					//Hard currency reward to player for beating level

        /// <summary>
        /// New ground polygons continue numbering from this value.
        /// </summary>
        public int lastGroundPolygonId;         //used to know how many polygon were there and to continue incrementing their rank

        public class Adventure
        {
            public enum AdventureType
            {
                None, Default, Code, TowerDefense
            }

            public AdventureType type;
            public int Lesson_idLesson;
            public int nbStarsRequired;

            public string objectif;
            public string fenetrehaut;
            public string help1;
            public string help2;
            public string help3;

            public int numberBlocksToUse3Stars;
            public int numberBlocksToUse2Stars;
            public int numberBlocksToUse1Star;
            public bool isLevelDesignChallenge = false;
            public bool hasJetpack = false;
            public bool hasDash = false;
            public bool hasShoot = false;
            public bool hasMelee = false;
            public bool hasMove = false;
            public bool hasJump = false;
            public bool isFixedCam = false;
            public float cameraSize = 0;
            public float cameraPosX = 0;
            public float cameraPosY = 0;
            public int[] previousMissionIds;
            public bool CenterCamera;

            /// <summary>
            /// Maps each block name to a count of that block for the mission.
            /// </summary>
            public Dictionary<BlockName, int> availableBlocs;

            public Dictionary<int, int> authorizedObjects;

            public List<EventIntervention> eventsIntervention;

            public bool Tools = false;
            public bool Code = false;
            public bool SelectionTools = false;

            public bool LD_IA;
            public bool LD_TILE;
            public bool LD_BONUS;
            public bool LD_DECO;

            // Controller mechanic
            public bool canMoveObj;
            public bool canRotateObj;
            public bool canDeleteObj;

            public int islandIndex;
            public int hasEditMode;

            public Adventure()
            {
                availableBlocs = new Dictionary<BlockName, int>();
                authorizedObjects = new Dictionary<int, int>();
                eventsIntervention = new List<EventIntervention>();
            }

            /// <summary>
            /// Returns the first event of the given type in list order, or null when none match.
            /// </summary>
            public EventIntervention GetFirstEvtOfType(EventIntervention.eEventIntervention type)
            {
                int count = eventsIntervention.Count;
                for (int i = 0; i < count; ++i)
                {
                    if (eventsIntervention[i].type == type)
                    {
                        return eventsIntervention[i];
                    }
                }
                return null;
            }
            /// <summary>
            /// Always returns a new list, empty when no event has the given type.
            /// </summary>
            public List<EventIntervention> GetAllEvtOfType(EventIntervention.eEventIntervention type)
            {
                int count = eventsIntervention.Count;
                List<EventIntervention> _list = new List<EventIntervention>();
                for (int i = 0; i < count; ++i)
                {
                    if (eventsIntervention[i].type == type)
                    {
                        _list.Add(eventsIntervention[i]);
                    }
                }
                return _list;
            }
        }
        public Adventure adventure;
        public class Score
        {
            public int stars;               // Stars acquired for this level
            public int bestScore;           // Best score acquired for this level
            public float bestTime;           // Best time acquired for this level
            public int funGrade;

            public float levelRewardPerceived;           // Average reward experienced by the the players for this lvl

            public int nbPlays;             // Number of time it has been played
            public int nbPlaysToGet;        // Number of time the user prompted to play this level
            public int nbSuccessFulGame; // Binary indicating if the user has successfuly finished the level

            public DateTime lastPlayedDate;         // Date and time of the last play;
            public DateTime lastRewardDate;         // It is only rewarded once, this is the last reward received

            public int possibleReward;

            public int nbVote;
        }
        public Score score;
        public int softReward ;

        public List<LevelObjectInstance>[] objectInstance;

        public List<LevelPipe.Data> levelPipeData;

        public List<LevelGround.Object.Data> levelGroundObjectData;

        public Ferr2DLevel ferr2DGroundData;

        public LayerSorterManager layerSorterManager;

        // CHECK IF NORMAL OBJECTS ARE ALL AVAILABLES FOR EDITION
        public bool LD_IA;
        public bool LD_TILE;
        public bool LD_BONUS;
        public bool LD_DECO;

        public List<TutoItem> tutoSteps;
        /// <summary>
        /// Reads the global Settings.levelData rather than this instance, and scans only layers 0
        /// to 2.
        /// </summary>
        public static List<LevelObjectInstance> GetObjectsInLevel()
        {
            List<LevelObjectInstance> objs = new List<LevelObjectInstance>();
            for (int layerIndex = 0; layerIndex < 3; ++layerIndex)
            {
                foreach (LevelObjectInstance instance in Settings.levelData.objectInstance[layerIndex])
                {
                    // Entries with no levelObject are skipped; only checkpoint, object, IA and
                    // custom types are returned.
                    if (instance.levelObject != null && (instance.levelObject.type == BrickType.CHECKPOINT || instance.levelObject.type == BrickType.OBJECT || instance.levelObject.type == BrickType.IA || instance.levelObject.type == BrickType.CUSTOM))
                    {
                        objs.Add(instance);
                    }
                }
            }
            return objs;
        }

        public UnitCodeManager unitCodeManager;

        public LevelData()
        {
            // One object list per layer, all created empty so every layer can be iterated without
            // null checks.
            objectInstance = new List<LevelObjectInstance>[Settings.layerCount];
            for (int i = 0; i < objectInstance.Length; ++i)
            {
                objectInstance[i] = new List<LevelObjectInstance>();
            }

            levelPipeData = new List<LevelPipe.Data>();
            
            levelGroundObjectData = new List<LevelGround.Object.Data>();

            layerSorterManager = new LayerSorterManager();
            
            adventure = new Adventure();

            // Level tuto check steps
            tutoSteps = new List<TutoItem>();

            unitCodeManager = new UnitCodeManager();
        }
    }

}
