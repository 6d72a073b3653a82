/*
 * Turns JSON objects from the server into small intermediate records, then into the game's own
 * types. Each nested record has a static Load that reads named keys through Tools.getJsonInt and
 * Tools.getJsonString, and a static Convert that copies those fields into the matching game
 * object, sometimes under new names. Load must run first, since Convert only reads what Load
 * filled in. Customization records also map a type string to an enum and can be split into owned
 * and equipped lists. Inventory items collapse into a dictionary keyed by element id.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Renvevo.Utilities;
using I2.Loc;
using Facebook.Unity;

namespace Renvevo.Api
{
    public static partial class ApiConnection
    {
        /// <summary>
        /// Signature for handing a parsed server object back to a caller; errorCode is -1 when no
        /// code is passed.
        /// </summary>
        public delegate void Callback(object objectFromServer, int errorCode = -1);

        static partial class User
        {
            public partial class Data
            {
                public partial class Achievement
                {
                    /// <summary>
                    /// Reads two keys; the server key apiInfoAchievementIdInfoAchievement lands in
                    /// the underscored field api_InfoAchievement_idInfoAchievement.
                    /// </summary>
                    public static Achievement Load(JsonData json)
                    {
                        Achievement DBachievement = new Achievement
                        {
                            api_InfoAchievement_idInfoAchievement = Tools.getJsonInt(json, "apiInfoAchievementIdInfoAchievement"),
                            unlockedLevel = Tools.getJsonInt(json, "unlockedLevel")
                        };
                        return DBachievement;
                    }

                    /// <summary>
                    /// Copies unlocked level and moves the info-achievement id into
                    /// AchievementData_idAchievementData; a null data throws when its fields are
                    /// read.
                    /// </summary>
                    public static PlayerAchievement Convert(Achievement data)
                    {
                        return new PlayerAchievement
                        {
                            unlockedLevel = data.unlockedLevel,
                            AchievementData_idAchievementData = data.api_InfoAchievement_idInfoAchievement,
                        };
                    }
                }

                /// <summary>
                /// One customization owned by a user: user id, item id and equip state come from
                /// the top-level JSON, while name, type, quality and cost come from a nested
                /// Customization object.
                /// </summary>
                public class apiCustomizationObject
                {
                    public string apiUserIdUser;
                    public int idCustomizaztionObject;
                    public string name;
                    public string type;
                    public int quality;
                    public int cost;
                    /// <summary>
                    /// ConvertAndSortList treats only the value 1 as equipped, so 0, 2 or any other
                    /// number counts as not equipped.
                    /// </summary>
                    public int isEquiped;

                    /// <summary>
                    /// Reads the user id from key apiUserIduser and the item id from
                    /// apiCustomizationsIdcustomization, then fills the descriptive fields from the
                    /// nested object.
                    /// </summary>
                    public static apiCustomizationObject Load(JsonData json)
                    {
                        apiCustomizationObject DBcustomization = new apiCustomizationObject
                        {
                            apiUserIdUser = Tools.getJsonString(json, "apiUserIduser"),
                            idCustomizaztionObject = Tools.getJsonInt(json, "apiCustomizationsIdcustomization"),
                            isEquiped = Tools.getJsonInt(json, "isEquipped"),
                        };

                        // The nested block is read only when the key exists and is not null;
                        // otherwise name and type stay null and quality and cost stay 0, and
                        // Convert then gives Type.None.
                        if (json.Keys.Contains("Customization") && json["Customization"] != null)
                        {
                            JsonData Customization = json["Customization"];
                            DBcustomization.name = Tools.getJsonString(Customization, "name");
                            DBcustomization.type = Tools.getJsonString(Customization, "type");
                            DBcustomization.quality = Tools.getJsonInt(Customization, "quality");
                            DBcustomization.cost = Tools.getJsonInt(Customization, "cost");
                        }

                        return (DBcustomization);
                    }

                    /// <summary>
                    /// Builds a CustomizationObject by copying id, name, quality and cost, and
                    /// mapping the type string to the enum.
                    /// </summary>
                    public static CustomizationObject Convert(apiCustomizationObject data)
                    {
                        CustomizationObject customizationObject = new CustomizationObject();

                        customizationObject.id = data.idCustomizaztionObject;
                        customizationObject.name = data.name;

                        // Matching is exact and case-sensitive, so "Fur", an unknown string or a
                        // null type all fall to Type.None.
                        switch(data.type)
                        {
                            case "fur":
                                customizationObject.type = CustomizationObject.Type.Fur;
                                break;
                            case "hat":
                                customizationObject.type = CustomizationObject.Type.Hat;
                                break;
                            case "clothes":
                                customizationObject.type = CustomizationObject.Type.Clothes;
                                break;
                            case "stick":
                                customizationObject.type = CustomizationObject.Type.Stick;
                                break;
                            default:
                                customizationObject.type = CustomizationObject.Type.None;
                                break;
                        }
                        customizationObject.quality = data.quality;
                        customizationObject.cost = data.cost;

                        return customizationObject;
                    }

                    /// <summary>
                    /// Converts each record in order; an empty list gives an empty result, and a
                    /// null list throws when Count is read.
                    /// </summary>
                    public static List<CustomizationObject> ConvertList(List<apiCustomizationObject> data)
                    {
                        List<CustomizationObject> customizationList = new List<CustomizationObject>();
                        for (int i = 0; i < data.Count; i++)
                        {
                            customizationList.Add(Convert(data[i]));
                        }
                        return (customizationList);
                    }

                    /// <summary>
                    /// Returns a two-element array: index 0 holds every converted item, index 1
                    /// only those with isEquiped equal to 1. Example: records with isEquiped 1, 0,
                    /// 1 give a list of three and a list of two.
                    /// </summary>
                    public static List<CustomizationObject>[] ConvertAndSortList(List<apiCustomizationObject> data)
                    {
                        // Both lists are created up front, so callers get two empty lists, not
                        // nulls, when data is empty.
                        List<CustomizationObject>[] customizationList = new List<CustomizationObject>[2];
                        customizationList[0] = new List<CustomizationObject>();
                        customizationList[1] = new List<CustomizationObject>();

                        for (int i = 0; i < data.Count; i++)
                        {
                            customizationList[0].Add(Convert(data[i]));
                            if (data[i].isEquiped == 1)
                            {
                                // Convert runs again here, so index 1 gets its own
                                // CustomizationObject rather than the instance already put in
                                // index 0.
                                customizationList[1].Add(Convert(data[i]));
                            }
                        }
                        return (customizationList);
                    }
                }

                /// <summary>
                /// A saved prefab; Convert renames idPrefab to iD, codeBlock to content and the
                /// info-element id to iDElementReference, and does not carry the user id over.
                /// </summary>
                public class ElementPrefab
                {
                    public int idPrefab;
                    public string apiUserIdUser;
                    public string name;
                    public string codeBlock;
                    public int apiInfoElementIdInfoElement;

                    /// <summary>
                    /// Each of the five keys is named exactly like the field it fills.
                    /// </summary>
                    public static ElementPrefab Load(JsonData json)
                    {
                        ElementPrefab prefab = new ElementPrefab
                        {
                            idPrefab = Tools.getJsonInt(json, "idPrefab"),
                            apiUserIdUser = Tools.getJsonString(json, "apiUserIdUser"),
                            name = Tools.getJsonString(json, "name"),
                            codeBlock = Tools.getJsonString(json, "codeBlock"),
                            apiInfoElementIdInfoElement = Tools.getJsonInt(json, "apiInfoElementIdInfoElement"),

                        };
                        return prefab;
                    }

                    public static UserData.ElementPrefab Convert(ElementPrefab data)
                    {
                        UserData.ElementPrefab prefab = new UserData.ElementPrefab
                        {
                            iD = data.idPrefab,
                            name = data.name,
                            content = data.codeBlock,
                            iDElementReference = data.apiInfoElementIdInfoElement,
                        };
                        return prefab;
                    }
                }

                /// <summary>
                /// Inventory entry for one element: how many exist in total, how many remain, and
                /// whether the stock is infinite.
                /// </summary>
                public class Item
                {
                    public int idElementInventory;
                    public string apiUserIdUser;
                    public int apiInfoElementIdInfoElement;
                    public int totalElements;
                    public int remainingElements;
                    public bool isInfinite;


                    /// <summary>
                    /// isInfinite arrives as an integer; Convert.ToBoolean turns 0 into false and
                    /// any other value into true, so 2 also reads as infinite.
                    /// </summary>
                    public static Item Load(JsonData json)
                    {
                        Item item = new Item
                        {
                            idElementInventory = Tools.getJsonInt(json, "idElementInventory"),
                            apiUserIdUser = Tools.getJsonString(json, "apiUserIdUser"),
                            apiInfoElementIdInfoElement = Tools.getJsonInt(json, "apiInfoElementIdInfoElement"),
                            totalElements = Tools.getJsonInt(json, "totalElements"),
                            remainingElements = Tools.getJsonInt(json, "remainingElements"),
                            isInfinite = System.Convert.ToBoolean(Tools.getJsonInt(json, "isInfinite")),
                        };
                        return item;
                    }

                    /// <summary>
                    /// Builds a map from info-element id to remaining count, dropping totalElements
                    /// and isInfinite. Dictionary.Add throws ArgumentException if two items share
                    /// an element id, such as two entries for element 7, and a null list throws
                    /// when Count is read.
                    /// </summary>
                    public static Dictionary<int, int> Convert(List<Item> data)
                    {
                        Dictionary<int, int> inventory = new Dictionary<int, int>();

                        for (int i = 0; i < data.Count; ++i)
                        {
                            inventory.Add(data[i].apiInfoElementIdInfoElement, data[i].remainingElements);
                        }
                        return inventory;
                    }
                }

                /// <summary>
                /// Player profile: currencies, progress counts, per-mode tutorial steps and
                /// ranking.
                /// </summary>
                public class Profile
                {
                    public int softCurrency;
                    public int hardCurrency;
                    public int xp;
                    public int level;
                    public int nbLevelUnlocked;
                    public int nbLevelBought;
                    public int editTutorialStep;
                    public int playTutorialStep;
                    public int adventureTutorialStep;
                    public int shopTutorialStep;
                    public int softCurrencyReward;
                    public int ABTestingNumber;
                    public int rank;
                    public int honor;

                    /// <summary>
                    /// Reads the flat keys first, then the reward amount from a nested Reward
                    /// object when one is present.
                    /// </summary>
                    public static Profile Load(JsonData json)
                    {
                        Profile profile = new Profile
                        {
                            softCurrency = Tools.getJsonInt(json, "softCurrency"),
                            hardCurrency = Tools.getJsonInt(json, "hardCurrency"),
                            xp = Tools.getJsonInt(json, "xp"),
                            level = Tools.getJsonInt(json, "level"),
                            nbLevelUnlocked = Tools.getJsonInt(json, "nbLevelUnlocked"),
                            nbLevelBought = Tools.getJsonInt(json, "nbLevelBought"),
                            editTutorialStep = Tools.getJsonInt(json, "editTutorialStep"),
                            playTutorialStep = Tools.getJsonInt(json, "playTutorialStep"),
                            adventureTutorialStep = Tools.getJsonInt(json, "adventureTutorialStep"),
                            shopTutorialStep = Tools.getJsonInt(json, "shopTutorialStep"),
                            ABTestingNumber = Tools.getJsonInt(json, "ABTestingNumber"),
                            rank = Tools.getJsonInt(json, "rank"),
                            honor = Tools.getJsonInt(json, "honor"),
                        };

                        // softCurrencyReward stays 0 without a Reward key, and the value comes
                        // from that object's softCurrency key, not the top-level one.
                        if (json.Keys.Contains("Reward"))
                        {
                            profile.softCurrencyReward = Tools.getJsonInt(json["Reward"], "softCurrency");
                        }

                        return profile;
                    }

                    /// <summary>
                    /// Copies each field, renaming nbLevelUnlocked to levelUnlockedCount and
                    /// nbLevelBought to levelBoughtCount; the other names stay the same.
                    /// </summary>
                    public static UserData.Profile Convert(Profile data)
                    {
                        UserData.Profile profile = new UserData.Profile
                        {
                            softCurrency = data.softCurrency,
                            hardCurrency = data.hardCurrency,
                            xp = data.xp,
                            level = data.level,
                            levelUnlockedCount = data.nbLevelUnlocked,
                            levelBoughtCount = data.nbLevelBought,
                            editTutorialStep = data.editTutorialStep,
                            playTutorialStep = data.playTutorialStep,
                            adventureTutorialStep = data.adventureTutorialStep,
                            shopTutorialStep = data.shopTutorialStep,
                            softCurrencyReward = data.softCurrencyReward,
                            ABTestingNumber = data.ABTestingNumber,
                            rank = data.rank,
                            honor = data.honor,
                        };

                        return profile;
                    }
                }

                /// <summary>
                /// Player counters; each is moved one-for-one, and apiUserIdUser is read but not
                /// passed on to UserData.Statistics.
                /// </summary>
                public class Stat
                {
                    public string apiUserIdUser;
                    public int nbJumps;
                    public int nbDeath;
                    public int nbLevelSucceed;
                    public int nbMissionLevelSucceed;
                    public int nbTotalStars;
                    public int levelsUnlocked;
                    public int levelsPublished;
                    public int objectsCollected;
                    public int fourToFiveStarsLevels;
                    public int nbTimeLevelPlayedByOtherPlayer;
                    public int objectsReprogrammed;
                    public int communityLevelsPlayed;
                    public int enemiesKilled;
                    public int dailyMissionSucceeded;
                    public int collectiblesCollected;
                    public int levelsMarked;
                    public int buildMissionsSucceeded;
                    public int codeMissionsSucceeded;
                    public int nbOtherLevelShared;
                    public int sharingRewardToGet;

                    /// <summary>
                    /// Every counter is read from a key named exactly like its field.
                    /// </summary>
                    public static Stat Load(JsonData json)
                    {
                        Stat stat = new Stat
                        {
                            apiUserIdUser = Tools.getJsonString(json, "apiUserIdUser"),
                            nbJumps = Tools.getJsonInt(json, "nbJumps"),
                            nbDeath = Tools.getJsonInt(json, "nbDeath"),
                            nbLevelSucceed = Tools.getJsonInt(json, "nbLevelSucceed"),
                            nbMissionLevelSucceed = Tools.getJsonInt(json, "nbMissionLevelSucceed"),
                            nbTotalStars = Tools.getJsonInt(json, "nbTotalStars"),
                            nbTimeLevelPlayedByOtherPlayer = Tools.getJsonInt(json, "nbTimeLevelPlayedByOtherPlayer"),
                            enemiesKilled = Tools.getJsonInt(json, "enemiesKilled"),
                            levelsUnlocked = Tools.getJsonInt(json, "levelsUnlocked"),
                            levelsPublished = Tools.getJsonInt(json, "levelsPublished"),
                            objectsCollected = Tools.getJsonInt(json, "objectsCollected"),
                            fourToFiveStarsLevels = Tools.getJsonInt(json, "fourToFiveStarsLevels"),
                            objectsReprogrammed = Tools.getJsonInt(json, "objectsReprogrammed"),
                            communityLevelsPlayed = Tools.getJsonInt(json, "communityLevelsPlayed"),
                            dailyMissionSucceeded = Tools.getJsonInt(json, "dailyMissionSucceeded"),
                            collectiblesCollected = Tools.getJsonInt(json, "collectiblesCollected"),
                            levelsMarked = Tools.getJsonInt(json, "levelsMarked"),
                            buildMissionsSucceeded = Tools.getJsonInt(json, "buildMissionsSucceeded"),
                            codeMissionsSucceeded = Tools.getJsonInt(json, "codeMissionsSucceeded"),
                            nbOtherLevelShared = Tools.getJsonInt(json, "nbOtherLevelShared"),
                            sharingRewardToGet = Tools.getJsonInt(json,"sharingRewardToGet")
                        };
                        return stat;
                    }

                    /// <summary>
                    /// Copies counters, renaming nbJumps to jumpCount, nbDeath to deathCount and
                    /// enemiesKilled to killedEnemies; the rest keep their names.
                    /// </summary>
                    public static UserData.Statistics Convert(Stat data)
                    {
                        UserData.Statistics statistics = new UserData.Statistics
                        {
                            jumpCount = data.nbJumps,
                            deathCount = data.nbDeath,
                            nbLevelSucceed = data.nbLevelSucceed,
                            nbMissionLevelSucceed = data.nbMissionLevelSucceed,
                            nbTotalStars = data.nbTotalStars,
                            nbTimeLevelPlayedByOtherPlayer = data.nbTimeLevelPlayedByOtherPlayer,
                            killedEnemies = data.enemiesKilled,
                            levelsUnlocked = data.levelsUnlocked,
                            levelsPublished = data.levelsPublished,
                            objectsCollected = data.objectsCollected,
                            fourToFiveStarsLevels = data.fourToFiveStarsLevels,
                            objectsReprogrammed = data.objectsReprogrammed,
                            communityLevelsPlayed = data.communityLevelsPlayed,
                            dailyMissionSucceeded = data.dailyMissionSucceeded,
                            collectiblesCollected = data.collectiblesCollected,
                            levelsMarked = data.levelsMarked,
                            buildMissionsSucceeded = data.buildMissionsSucceeded,
                            codeMissionsSucceeded = data.codeMissionsSucceeded,
                            nbOtherLevelShared = data.nbOtherLevelShared,
                            sharingRewardToGet = data.sharingRewardToGet
                        };
                        return statistics;
                    }

                }
                
            }
        }
    }
}
