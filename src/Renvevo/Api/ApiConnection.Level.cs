/*
 * Maps level records from the server's JSON into nested Data objects, then into the game's
 * LevelData, and sends the level-related server calls. Data.Load is the entry point: it fills the
 * flat fields and hands the nested parts to Content, Publish, Score, Element.Data and
 * LoadGroundPolygon, while mission data is attached separately through LoadMission. Convert turns
 * one fully loaded Data into a LevelData whose elements are sorted into pipes, ground objects and
 * per-layer object lists; ConvertList builds lighter LevelData entries for listings. The remaining
 * methods build form fields and a URI for each request, download thumbnails into UI images, and
 * upload local files to S3.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.S3;
using Amazon.S3.Model;
using BestHTTP;
using Renvevo.Api.Utilities;
using Renvevo.Level;
using Renvevo.Utilities;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

// *******************************************************
// Level API

namespace Renvevo.Api
{
	public static partial class ApiConnection
	{
		private static partial class Level //ApiLevelData
		{
			//Class and data...			
			public partial class Data //ApiLevelData
			{
				/// <summary>
				/// Element type that Convert sends to the ground object list; every type other than
				/// this and 3001 becomes a layered object instance.
				/// </summary>
				public const int GROUND_ID = 2001;
				//DATABASE DATAS
				public int idLevelData;
				public string apiUserIdUser;
				public string name; //name and not nameLevelData
				public int type;
				public bool isActive;
				public bool isPublished;
				public bool isShared;
				public bool isMission;
				public int lastElementId;
				public float bestTime;
				public DateTime createDate;
				// Extent Datas
				public List<Element.Data> elements;
				// Extent Datas									
				public Content content;	
				public Publish publish;	
				public Mission mission;
				public Score score;
				
				/// <summary>
				/// Filled from isCreatedBy.username; stays null when the JSON has no creator.
				/// </summary>
				public string creatorName;
				
				/// <summary>
				/// Null unless the JSON carries a non-null ApiGroundPolygons; Convert then leaves
				/// the LevelData ground value as it was.
				/// </summary>
				public Ferr2DLevel groundPolygon;
				public int lastGroundPolygonId;

				/// <summary>
				/// Not read by Load; Convert copies it onto the adventure after the mission has
				/// been mapped.
				/// </summary>
				public int hasEditMode;

				/// <summary>
				/// Creates the nested objects so Convert can read content, publish and mission
				/// fields even when the JSON lacked them; score is not created here and stays null.
				/// </summary>
				public Data()
				{
					elements = new List<Element.Data>();
					content = new Content();
					publish = new Publish();
					mission = new Mission();
				}

				public static Data Load(JsonData json)
				{
					// Used only when the key is absent; if the key exists but fails to parse,
					// TryParseExact still writes createDate and leaves DateTime.MinValue. The
					// trailing Z is matched as a literal, so the parsed value carries no UTC kind.
					DateTime createDate = new DateTime(2016, 1, 1);
					if (json.Keys.Contains("createDate"))
						DateTime.TryParseExact(
							(string)json["createDate"],
							"yyyy-MM-dd'T'HH:mm:ss.fff'Z'",
							null,
							DateTimeStyles.None,
							out createDate);

					Data levelData = new Data();
					levelData.idLevelData = Tools.getJsonInt(json, "idLevelData");
					levelData.name = Tools.getJsonString(json, "name");  //name and not nameLevelData
					levelData.type = Tools.getJsonInt(json, "type");
					levelData.isActive = ServerUtilities.IntToBool(Tools.getJsonInt(json, "isActive"));
					levelData.isPublished = ServerUtilities.IntToBool(Tools.getJsonInt(json, "isPublished"));
					levelData.isShared = ServerUtilities.IntToBool(Tools.getJsonInt(json, "isShared"));
					levelData.isMission = ServerUtilities.IntToBool(Tools.getJsonInt(json, "isMission"));
					levelData.lastElementId = Tools.getJsonInt(json, "lastElementId");

					levelData.createDate = createDate;

					// Maps the content object by field name through LitJson, replacing the empty
					// Content from the constructor only when the node exists and is not null.
					if (Tools.jsonContainAndNotNull(json, "ApiLevelDataLevelContent"))
						levelData.content = JsonMapper.ToObject<Content>(json["ApiLevelDataLevelContent"].ToJson());

					levelData.lastGroundPolygonId = Tools.getJsonInt(json, "lastGroundPolygonId");

					// Expects isCreatedBy to be an object holding a username string.
					if (json.Keys.Contains("isCreatedBy"))
					{
						levelData.creatorName = (string)json["isCreatedBy"]["username"];
					}

					if (Tools.jsonContainAndNotNull(json, "ApiGroundPolygons"))
						levelData.groundPolygon = LoadGroundPolygon(json["ApiGroundPolygons"]);

					// The level's own publish record wins; the record of the level it was
					// published from is used only when the first is absent or null.
					if (Tools.jsonContainAndNotNull(json, "ApiLevelDataPublish"))
					{
						levelData.publish = Publish.Load(json["ApiLevelDataPublish"]);
					}
					else if (Tools.jsonContainAndNotNull(json, "ApiLevelDataPublishFrom"))
					{
						levelData.publish = Publish.Load(json["ApiLevelDataPublishFrom"]);
					}

					// Only in  SELECT Call => Call that uses Data.Load() from api
					if (Tools.jsonContainAndNotNull(json, "ApiLevelScore"))
						levelData.score = Score.Load(json["ApiLevelScore"]);

					// Reset so a level without ApiElements, or with a null ApiElements, comes back
					// with an empty list rather than null.
					levelData.elements = new List<Element.Data>();
					if (json.Keys.Contains("ApiElements"))
					{
						JsonData elementsJson = json["ApiElements"];
						if (elementsJson != null)
						{
							for (int i = 0; i < elementsJson.Count; i++)
							{
								levelData.elements.Add(Element.Data.Load(elementsJson[i]));
							}
						}
					}

					return levelData;
				}

				/// <summary>
				/// Builds one Ferr2DGround per entry of a JSON array. When the array has more than
				/// one entry, entries whose polygonsData string contains "empty" are skipped, while
				/// a lone entry is always kept; three entries with the second empty give two
				/// grounds.
				/// </summary>
				public static Ferr2DLevel LoadGroundPolygon(JsonData json)
				{
					Ferr2DLevel level = new Ferr2DLevel();

					var count = json.Count;
					Ferr2DGround tmpGround;

					Vector2 tmpPosition = Vector2.zero;
					List<Vector2> tmpVertices = new List<Vector2>();

					for (int i = 0; i < count; i++)
					{
						//If there are multiple ground polygons non empty, skip the empty ones
						var polyData = Renvevo.Utilities.Tools.getJsonString(json[i], "polygonsData");

						if (count > 1 && polyData.Contains("empty"))
						{
							continue;
						}

						// Fills tmpPosition and tmpVertices from the polygon string; both are
						// reused across iterations, which is why tmpVertices is cleared at the end
						// of each pass.
						LoadPolygonData(ref tmpPosition, ref tmpVertices, polyData);

						// Gives each ground at least one vertex, the origin, when the string
						// yields none.
						if (tmpVertices.Count == 0)
							tmpVertices.Add(Vector2.zero);

						tmpGround = new Ferr2DGround(
							tmpVertices,
							tmpPosition,
							Tools.getJsonInt(json[i], "ghost"),
							Tools.getJsonInt(json[i], "idGroundPolygon"),
							Tools.getJsonInt(json[i], "health"));

						level.Grounds.Add(tmpGround);

						tmpVertices.Clear();
					}

					return level;
				}

				/// <summary>
				/// alreadyJson tells Mission.Load whether missionData arrives as a JSON array node
				/// or as a string that still has to be parsed.
				/// </summary>
				public static void LoadMission(Data data, JsonData json, bool alreadyJSon = false)
				{
					data.mission = Mission.Load(json, alreadyJSon);
				}

				//conversion
				public static LevelData Convert(Data data)
				{
					// Expects content, publish and mission to be non-null, which the constructor
					// and Load keep; score may be null. universe is stored one lower, so a content
					// universe of 3 becomes 2, and the int casts truncate popularity and
					// difficulty, so 3.8 becomes 3.
					LevelData unityLevelData = new LevelData()
					{
						iD = data.idLevelData,
						name = data.name,
						authorName = data.creatorName,
						active = data.isActive,
						published = data.isPublished,
						shared = data.isShared,
						isMission = data.isMission,
						mapIndex = data.content.mapIndex,
						theme = data.content.theme,
						universe = data.content.universe - 1,
						levelHeight = data.content.levelHeight,
						levelWidth = data.content.levelWidth,
						levelVariables = data.content.levelVariables,
						elementCounter = data.lastElementId,
						iDOrigin = data.publish.apiLevelDataPublishFromIdLevelData,
						popularity = (int)data.publish.fungradeaverage,
						difficulty = (int)data.publish.difficulty,
						playsCount = data.publish.nbPlays,
						playsSuccessCount = data.publish.nbSuccessfulPlays,
						createDate = data.createDate,
						bestTime = data.publish.bestTime,
						bestTimeAuthorName = data.publish.bestTimeUserName,
						softCurrencyLoot = data.publish.softcurrencystock,
						hardCurrencyLoot = data.publish.hardcurrencystock,
						adventure = Mission.Convert(data.mission),
						score = Score.Convert(data.score),
						lastGroundPolygonId = data.lastGroundPolygonId

					};

					// Set after the initializer because Mission.Convert creates the Adventure
					// object that holds it.
					unityLevelData.adventure.hasEditMode = data.hasEditMode;

					// Collects non-pipe, non-ground elements first so they can be placed by layer
					// once the layer lists exist.
					List<LevelObjectInstance> listObjDatas = new List<LevelObjectInstance>();

					for (int i = 0; i < data.elements.Count; i++)
					{
						// Elements of type 3001 become pipes, GROUND_ID elements become ground
						// objects, and every other type becomes an object instance.
						switch (data.elements[i].type)
						{
							case 3001:
								unityLevelData.levelPipeData.Add(Element.Data.ConvertToPipe(data.elements[i]));
								break;
							case GROUND_ID:
								unityLevelData.levelGroundObjectData.Add(Element.Data.ConvertToGround(data.elements[i]));
								break;
							default:
								listObjDatas.Add(Element.Data.ConvertToObject(data.elements[i]));
								break;
						}
					}
                    
					if (data.groundPolygon != null)
						unityLevelData.ferr2DGroundData = data.groundPolygon;

					// One list per layer, Settings.layerCount in all, each created empty so the
					// placement loop below can add without checks.
					unityLevelData.objectInstance = new List<LevelObjectInstance>[Settings.layerCount];
					for (var i = 0; i < unityLevelData.objectInstance.Length; i++)
					{
						unityLevelData.objectInstance[i] = new List<LevelObjectInstance>();
					}

					// Each object goes to the list at its l value, which must lie between 0 and
					// Settings.layerCount minus 1.
					for (int i = 0; i < listObjDatas.Count; i++)
					{
						unityLevelData.objectInstance[listObjDatas[i].l].Add(listObjDatas[i]);
					}

					return unityLevelData;
				}

				/// <summary>
				/// Maps each Data to a LevelData for listings: unlike Convert it skips elements,
				/// ground polygons, the element counter, the last ground polygon id and
				/// hasEditMode, and passes preview on to Mission.Convert. An empty input gives an
				/// empty list.
				/// </summary>
				public static List<LevelData> ConvertList(
					List<Data> data,
					bool preview = false)
				{
					List<LevelData> unityLevelData = new List<LevelData>();
					for (int i = 0; i < data.Count; i++)
					{
						LevelData levelData = new LevelData()
						{
							iD = data[i].idLevelData,
							name = data[i].name,
							authorName = data[i].creatorName,
							active = data[i].isActive,
							published = data[i].isPublished,
							shared = data[i].isShared,
							isMission = data[i].isMission,
							mapIndex = data[i].content.mapIndex,
							theme = data[i].content.theme,
							universe = data[i].content.universe - 1,
							levelHeight = data[i].content.levelHeight,
							levelWidth = data[i].content.levelWidth,
							levelVariables = data[i].content.levelVariables,
							iDOrigin = data[i].publish.apiLevelDataPublishFromIdLevelData,
							popularity = data[i].publish.fungradeaverage,
							difficulty = data[i].publish.difficulty,
							playsCount = data[i].publish.nbPlays,
							playsSuccessCount = data[i].publish.nbSuccessfulPlays,
							createDate = data[i].createDate,
							bestTime = data[i].publish.bestTime,
							bestTimeAuthorName = data[i].publish.bestTimeUserName,
							softCurrencyLoot = data[i].publish.softcurrencystock,
							hardCurrencyLoot = data[i].publish.hardcurrencystock,
							adventure = Mission.Convert(data[i].mission, preview),
							score = Score.Convert(data[i].score)
						};
						unityLevelData.Add(levelData);
					}
					return unityLevelData;
				}

				/// <summary>
				/// Layout values for a level; Data.Load maps it by field name, while Load below
				/// reads each key with a direct cast.
				/// </summary>
				public class Content //ApiLevelDataLevelContent
				{
					public int levelDataIdLevelData;
					public int mapIndex;
					public int universe;
					public int theme;
					public int levelHeight;
					public int levelWidth;
					public string levelVariables;

					public Content() { }

					/// <summary>
					/// Lists every field except levelVariables.
					/// </summary>
					public override string ToString()
					{
						return string.Format(
							"LevelDataIdLevelData: {0}, GridPosition: {1}, Univers: {2}, Theme: {3}, LevelHeight: {4}, LevelWidth: {5}"
							, levelDataIdLevelData, mapIndex, universe, theme, levelHeight, levelWidth);
					}

					/// <summary>
					/// Reads each key with a direct LitJson cast and no fallback, unlike the Tools
					/// helpers used elsewhere, so each key must hold a value of the cast's type.
					/// </summary>
					public static Content Load(JsonData json)
					{
						var data = new Content
						{
							levelDataIdLevelData = (int)json["levelDataIdLevelData"],
							mapIndex = (int)json["mapIndex"],
							universe = (int)json["universe"],
							theme = (int)json["theme"],
							levelHeight = (int)json["levelHeight"],
							levelWidth = (int)json["levelWidth"],
							levelVariables = (string)json["levelVariables"]
						};

						return data;
					}
				}

				/// <summary>
				/// Mission settings read from ApiMission JSON; Load fills it and Convert turns it
				/// into a LevelData.Adventure.
				/// </summary>
				public class Mission //ApiMission
				{
					//DATABASE DATAS
					public int idMission;
					public int apiLevelDataIdLevelData;
					public int missionType;
					public int nbStarToUnblock;
					public int islandIndex;
					public bool centerCameraActive;
					public int blockLimit1;
					public int blockLimit2;
					public int blockLimit3;
					public float cameraPosX;
					public float cameraPosY;
					public float cameraSize;
					public int[] previousMissionIds;
					public bool jetpack;
					public bool dash;
					public bool melee;
					public bool shoot;
					public bool move;
					public bool jump;

					/// <summary>
					/// Raw missionData text, set only on the string path of Load.
					/// </summary>
					public string missionData;
                    
					/// <summary>
					/// Both dictionaries stay null unless the JSON has the matching array.
					/// </summary>
					public Dictionary<BlockName, int> availableBlocs;
					public Dictionary<int, int> authorizedObjects;

					public Mission() { }

					/// <summary>
					/// Reads the flat fields through the Tools helpers, then camera values and
					/// previous mission ids from the first entry of missionData, which arrives
					/// either as a JSON array (alreadyJson true) or as a string parsed first.
					/// Inventory and code block quotas follow when their arrays exist.
					/// </summary>
					public static Mission Load(JsonData json, bool alreadyJson)
					{
						var data = new Mission
						{
							idMission = Tools.getJsonInt(json, "idMission"),
							apiLevelDataIdLevelData = Tools.getJsonInt(json, "apiLevelDataIdLevelData"),
							missionType = Tools.getJsonInt(json, "missionType"),
							nbStarToUnblock = Tools.getJsonInt(json, "nbStarToUnblock"),
							islandIndex = Tools.getJsonInt(json, "islandIndex"),
							centerCameraActive = ServerUtilities.IntToBool(Tools.getJsonInt(json, "centerCameraActive")),
							blockLimit1 = Tools.getJsonInt(json, "blockLimit1"),
							blockLimit2 = Tools.getJsonInt(json, "blockLimit2"),
							blockLimit3 = Tools.getJsonInt(json, "blockLimit3"),
						
							jetpack = ServerUtilities.IntToBool(Tools.getJsonInt(json, "jetpack")),
							dash = ServerUtilities.IntToBool(Tools.getJsonInt(json, "dash")),
							melee = ServerUtilities.IntToBool(Tools.getJsonInt(json, "melee")),
							shoot = ServerUtilities.IntToBool(Tools.getJsonInt(json, "shoot")),
							move = ServerUtilities.IntToBool(Tools.getJsonInt(json, "move")),
							jump = ServerUtilities.IntToBool(Tools.getJsonInt(json, "jump")),
						};

						// Only the first entry of the missionData array is read; an empty or null
						// array leaves the camera values at 0.
						if (alreadyJson)
						{
							if (json.Keys.Contains("missionData"))
								if (json["missionData"] != null && json["missionData"].Count > 0)
								{
									data.cameraPosX = Tools.getJsonFloat(json["missionData"][0], "cameraPosX");
									data.cameraPosY = Tools.getJsonFloat(json["missionData"][0], "cameraPosY");
									data.cameraSize = Tools.getJsonFloat(json["missionData"][0], "cameraSize");


									JsonData previousMissions = json["missionData"][0].Keys.Contains("previousMissionIds") ? json["missionData"][0]["previousMissionIds"] : null;
									if (previousMissions != null && previousMissions.Count > 0)
									{
										data.previousMissionIds = new int[previousMissions.Count];
										for (int i = 0; i < previousMissions.Count; i++)
										{
											data.previousMissionIds[i] = (int)previousMissions[i];
										}
									}
								}
						}
						else
						{
							data.missionData = Tools.getJsonString(json, "missionData");
							// Skips parsing for an empty string and for null written either bare
							// or in quotes.
							if (!String.IsNullOrEmpty(data.missionData) && data.missionData.CompareTo("\"null\"") != 0 && data.missionData.CompareTo("null") != 0)
							{
								// The parsed text must be a JSON array, since only element 0 is
								// read.
								JsonData missionData = JsonMapper.ToObject(data.missionData);
								JsonData newMissionData = missionData[0];
								data.cameraPosX = Tools.getJsonFloat(newMissionData, "cameraPosX");
								data.cameraPosY = Tools.getJsonFloat(newMissionData, "cameraPosY");
								data.cameraSize = Tools.getJsonFloat(newMissionData, "cameraSize");

							
								// previousMissionIds is read only when present and neither empty
								// nor null in either spelling.
								if (newMissionData.Keys.Contains("previousMissionIds")
									&& newMissionData["previousMissionIds"] != null && newMissionData["previousMissionIds"].ToString() != string.Empty
									&& newMissionData["previousMissionIds"].ToString().CompareTo("\"null\"") != 0
									&& newMissionData["previousMissionIds"].ToString().CompareTo("null") != 0)
								{
									JsonData previousMissions = newMissionData["previousMissionIds"];
									data.previousMissionIds = new int[previousMissions.Count];
									for (int i = 0; i < previousMissions.Count; i++)
									{
										data.previousMissionIds[i] = (int)previousMissions[i];
									}
								}
							}
						}

						// Optional arrays: when absent, the matching dictionary stays null.
						if (json.Keys.Contains("ApiMissionInventory"))
							InitInventoryMission(data, json["ApiMissionInventory"]);

						if (json.Keys.Contains("ApiMissionCodeBlockAuthorized"))
							InitBlockMission(data, json["ApiMissionCodeBlockAuthorized"]);


						return data;
					}

					/// <summary>
					/// Maps each element id to its allowed quantity; Dictionary.Add throws on a
					/// repeated id.
					/// </summary>
					static void InitInventoryMission(Mission data, JsonData array)
					{
						// It's not really a dictionnary but we want to get the data order
						data.authorizedObjects = new Dictionary<int, int>();

						for (int i = 0; i < array.Count; i++)
						{
							data.authorizedObjects.Add(
								Tools.getJsonInt(array[i], "apiInfoElementIdInfoElement"),
								Tools.getJsonInt(array[i], "quantity")
							);
						}
					}

					/// <summary>
					/// Maps each code block id, cast to BlockName, to its quantity; a repeated id
					/// makes Add throw.
					/// </summary>
					static void InitBlockMission(Mission data, JsonData array)
					{
						// It's not really a dictionnary but we want to get the data order
						data.availableBlocs = new Dictionary<BlockName, int>();

						for (int i = 0; i < array.Count; i++)
						{
							data.availableBlocs.Add(
								(BlockName)Tools.getJsonInt(array[i], "idCodeBlock"),
								Tools.getJsonInt(array[i], "quantity")
							);
						}
					}

					/// <summary>
					/// Copies mission fields one to one onto a new Adventure, derives isFixedCam
					/// from the camera values and copies the id array.
					/// </summary>
					public static LevelData.Adventure Convert(Mission data, bool preview = false)
					{
						LevelData.Adventure adventure = new LevelData.Adventure();

						adventure.type = (LevelData.Adventure.AdventureType)data.missionType;
						adventure.Lesson_idLesson = data.idMission;
						adventure.nbStarsRequired = data.nbStarToUnblock;
						adventure.islandIndex = data.islandIndex;
						adventure.CenterCamera = data.centerCameraActive;
						adventure.numberBlocksToUse1Star = data.blockLimit1;
						adventure.numberBlocksToUse2Stars = data.blockLimit2;
						adventure.numberBlocksToUse3Stars = data.blockLimit3;
						adventure.hasJetpack = data.jetpack;
						adventure.hasDash = data.dash;
						adventure.hasMelee = data.melee;
						adventure.hasShoot = data.shoot;
						adventure.hasMove = data.move;
						adventure.hasJump = data.jump;
						adventure.cameraPosX = data.cameraPosX;
						adventure.cameraPosY = data.cameraPosY;
						adventure.cameraSize = data.cameraSize;

						// Any non-zero camera value fixes the camera: position (0, 0) with size 5
						// still gives true, and all three at 0 gives false.
						if (adventure.cameraPosX != 0 || adventure.cameraPosY != 0 || adventure.cameraSize != 0)
						{
							adventure.isFixedCam = true;
						}
						else
						{
							adventure.isFixedCam = false;
						}

						// Copied into a new array so the adventure does not share the mission's
						// array; left at the Adventure's own value when the mission has none.
						if (data.previousMissionIds != null)
						{
							adventure.previousMissionIds = new int[data.previousMissionIds.Length];
							for (int i = 0; i < data.previousMissionIds.Length; i++)
							{
								adventure.previousMissionIds[i] = data.previousMissionIds[i];
							}
						}

						// Keeps the Adventure's own availableBlocs when the mission had no code
						// block array, while authorizedObjects is taken as is, null included.
						adventure.availableBlocs = data.availableBlocs ?? adventure.availableBlocs;
						adventure.authorizedObjects = data.authorizedObjects;

						return adventure;
					}
				}

				/// <summary>
				/// Play statistics and loot stock of a published level.
				/// </summary>
				public class Publish //ApiLevelDataPublish
				{
					public int apiLeveldataIdleveldata;
					public int apiLevelDataPublishFromIdLevelData;
					public int nbUniquePlays;
					public int nbPlays;
					public int nbSuccessfulPlays;
					public float fungradeaverage;
					public float difficulty;
					public int softcurrencystock;
					public int hardcurrencystock;
					public float bestTime;
					public string bestTimeUserId;
					public string bestTimeUserName;

					public Publish() { }

					/// <summary>
					/// Several fields come from differently named keys: nbSuccessfulPlays reads
					/// totalSuccessfulGame, and nbUniquePlays adds nbFakePlay to nbUniquePlays, so
					/// 40 and 10 give 50.
					/// </summary>
					public static Publish Load(JsonData json)
					{
						var data = new Publish
						{
							apiLeveldataIdleveldata = Tools.getJsonInt(json, "apiLeveldataIdleveldata"),
							apiLevelDataPublishFromIdLevelData = Tools.getJsonInt(json, "apiLevelDataPublishFromIdLevelData"),
							nbPlays = Tools.getJsonInt(json, "nbPlays"),
							nbSuccessfulPlays = Tools.getJsonInt(json, "totalSuccessfulGame"),
							nbUniquePlays = Tools.getJsonInt(json, "nbUniquePlays") + Tools.getJsonInt(json, "nbFakePlay"),
							fungradeaverage = Tools.getJsonFloat(json, "funGradeAverage"),
							difficulty = Tools.getJsonFloat(json, "difficulty"),
							softcurrencystock = Tools.getJsonInt(json, "softCurrencyStock"),
							hardcurrencystock = Tools.getJsonInt(json, "hardCurrencyStock"),
							bestTime = Tools.getJsonFloat(json, "bestTime")
						};
						// bestTimeUserName stays null when no bestTimeUser object is present.
						if (Tools.jsonContainAndNotNull(json, "bestTimeUser"))
							data.bestTimeUserName = Tools.getJsonString(json["bestTimeUser"], "username");
						return data;
					}
				}

				/// <summary>
				/// The player's own result on a level, present only when the JSON has
				/// ApiLevelScore.
				/// </summary>
				public class Score //ApiLevelScore
				{
					public int stars;
					public int bestScore;
					public float bestTime;
					public DateTime lastRewardDate;
					public int possibleReward;
					public int nbVote;

					public Score() { }

					public static Score Load(JsonData json)
					{
						var data = new Score();
						// TryParseExact always writes lastRewardTime, so this value is replaced by
						// the parsed date, or by DateTime.MinValue when parsing fails.
						DateTime lastRewardTime = new DateTime(2016, 1, 1);
						DateTime.TryParseExact(
							Tools.getJsonString(json, "lastRewardDate"),
							"yyyy-MM-dd'T'HH:mm:ss.fff'Z'",
							null,
							DateTimeStyles.None,
							out lastRewardTime);

						data.stars = Tools.getJsonInt(json, "stars");
						data.bestTime = Tools.getJsonFloat(json, "bestTime");
						data.bestScore = Tools.getJsonInt(json, "bestScore");
						data.lastRewardDate = lastRewardTime;
						data.possibleReward = Tools.getJsonInt(json, "possibleReward");
						// nbVote is read from the numberNote key.
						data.nbVote = Tools.getJsonInt(json, "numberNote");

						return data;
					}

					/// <summary>
					/// Returns null for null input, which covers levels loaded without
					/// ApiLevelScore.
					/// </summary>
					public static LevelData.Score Convert(Score data, bool preview = false)
					{
						if (data == null)
							return null;
						return new LevelData.Score
						{
							stars = data.stars,
							bestTime = data.bestTime,
							lastRewardDate = data.lastRewardDate,
							possibleReward = data.possibleReward,
							nbVote = data.nbVote
						};
					}
				}
			}

			//Variables...
			public static HTTPRequest thumbnailTextureRequest;

			// UriFunc
			public static void Delete(string token, string userID, int iD, Callback callback)
			{
				// Each request method below follows one pattern: form values as strings, a URI
				// built from token, category and method name, then an HTTPRequestInstance given
				// the form, URI, HTTP verb, a response handler and the caller's callback. Here the
				// user id goes in the form alongside the level id.
				var form = new Dictionary<string, string>()
				{
					{"IdLevelData", iD.ToString()},
					{"IdUser", userID}
				};
				Uri uri = new UriFactory()
				{
					token = token,
					category = "ApiLevelData",
					method = "deleteLevel"
				}.GetUri();

				new HTTPRequestInstance(form, uri, HTTPMethods.Delete,
					CallbackDelete, callback);								
			}

			// Statistics
			public static void Death(string token, int iD, Callback callback)
			{
				var form = new Dictionary<string, string>() {{"IdLevelData", iD.ToString()}};

				Uri uri = new UriFactory()
				{
					token = token,
					category = "ApiLevelScores",
					method = "death"
				}.GetUri();
				// Sent as PATCH with only the level id, and the reply goes through CallbackBool.
				new HTTPRequestInstance(form, uri, HTTPMethods.Patch,
					CallbackBool, callback);
			}

			public static void SwitchTheme(string token, int iD, int themeID, Callback callback)
			{
				// The theme id is sent as text, like every form value.
				var form = new Dictionary<string, string>()
				{
					{"IdLevelData", iD.ToString()},
					{"Theme", themeID.ToString()}
				};

				Uri uri = new UriFactory()
				{
					token = token,
					category = "ApiLevelDataLevelContents",
					method = "patchTheme"
				}.GetUri();
				new HTTPRequestInstance(form, uri, HTTPMethods.Patch, CallbackBool, callback);
			}

			public static void CollectLoot(string token, int iD, Callback callback)
			{
				var form = new Dictionary<string, string>() {{"IdLevelData", iD.ToString()}};

				Uri uri = new UriFactory()
				{
					token = token,
					category = "ApiUsersData",
					method = "acquireMyCurrencyStockedInLevel"
				}.GetUri();
				// The reply goes through CallbackUserProfile, unlike the boolean handlers of the
				// neighbouring calls.
				new HTTPRequestInstance(form, uri, HTTPMethods.Patch, CallbackUserProfile, callback);
			}

			// LevelReport Calls
			// Reason : code from db

			public static void Report(string token, int iD, int reason, string commentary, Callback callback)
			{
				// reason is the numeric code sent as text; commentary is passed as given.
				var form = new Dictionary<string, string>()
				{
					{"IdLevelData", iD.ToString()},
					{"Reason", reason.ToString()},
					{"Commentary", commentary}
				};

				Uri uri = new UriFactory()
				{
					token = token,
					category = "ApiLevelReports",
					method = "reportLevelData"
				}.GetUri();
				new HTTPRequestInstance(form, uri, HTTPMethods.Post,
					CallbackBool, callback);
			}

			// has played
			public static void AlreadyPlayed(string token, int iD, Callback callback)
			{
				var form = new Dictionary<string, string>() {{"IdLevelData", iD.ToString()}};

				// Uses the shared CreateHTTPRequest helper with GET instead of building the URI
				// inline.
				CreateHTTPRequest(form, token, "ApiLevelScores", "hasAlreadyPlayThisLevel", HTTPMethods.Get, CallbackBoolServer, callback);
			}

			/// <summary>
			/// Completion handler for DownloadImage. Only a finished, successful response reaches
			/// ImageAllocation; a finished response with a failing status is dropped without
			/// logging, and the error, abort and timeout states are logged.
			/// </summary>
			public static void ImageDownloadComplete(HTTPRequest req, HTTPResponse resp)
			{
				switch (req.State)
				{
					// The request finished without any problem.
					case HTTPRequestStates.Finished:
						if (resp.IsSuccess)
						// If the request finished without any problem and we got a result we can start allocate the image.
						{
							ImageAllocation(req, resp);
						}
						break;
                    
					// There was an error
					case HTTPRequestStates.Error:
						Debug.LogError("Request Finished with Error! " +
						               (req.Exception != null
							               ? (req.Exception.Message + "\n" + req.Exception.StackTrace)
							               : "No Exception"));
						break;

					// The request aborted, initiated by the user.
					case HTTPRequestStates.Aborted:
						Debug.LogError("Request Aborted!");
						break;

					// Ceonnecting to the server is timed out.
					case HTTPRequestStates.ConnectionTimedOut:
						Debug.LogError("Connection Timed Out!");
						break;

					// The request didn't finished in the given time.
					case HTTPRequestStates.TimedOut:
						Debug.LogError("Processing the request Timed Out!");
						break;
				}
			}

			public static void DownloadImage(
				string arg_url,
				Image arg_image,
				PlayMenuThumbnail thumbnail,
				Callback callback)
			{
				// The static field holds only the most recent request; each call replaces it.
				thumbnailTextureRequest = new HTTPRequest(new Uri(arg_url), ImageDownloadComplete);
				// Order matters: ImageAllocation reads the Image at index 0 and the thumbnail at
				// index 1.
				ArrayList tmp = new ArrayList(){arg_image, thumbnail};
				thumbnailTextureRequest.Tag = tmp;
				thumbnailTextureRequest.Send();
			}

			/// <summary>
			/// Builds the sprite before checking the target, then sets it on the Image and passes
			/// it to the thumbnail.
			/// </summary>
			public static void ImageAllocation(HTTPRequest req, HTTPResponse resp)
			{
				Sprite tmpSprite = ImageLoadFromTexture(resp.DataAsTexture2D);
				ArrayList tmp = (ArrayList)req.Tag;
				Image tmpImage = (Image)tmp[0];

				//Checking if the image is still displayed on screen
				if (tmpImage != null)
				{
					// Reached only while the Image exists; Unity's null comparison also reports
					// destroyed objects as null, so a closed screen gets no sprite.
					PlayMenuThumbnail loadingThumb = (PlayMenuThumbnail)tmp[1];
					tmpImage.sprite = tmpSprite;
					loadingThumb.CallbackDownloadImage(tmpSprite);
				}
			}

			/// <summary>
			/// The rect starts at the texture origin and spans the whole texture with a centred
			/// pivot, so a 256 by 128 texture gives a 256 by 128 sprite pivoting at (128, 64).
			/// </summary>
			public static Sprite ImageLoadFromTexture(Texture2D tex)
			{
				Rect imageRect = new Rect
				{
					width = tex.width,
					height = tex.height
				};

				return Sprite.Create(tex, imageRect, new Vector2(0.5f, 0.5f));
			}

			/// <summary>
			/// Posts a file from Application.persistentDataPath to S3 with a private ACL and
			/// reports back asynchronously: the callback gets the object key on success or null on
			/// failure, with -1 as its second argument. The key is repositoryName, a slash, then
			/// newName, or fileName when newName is empty, so "thumbs", "a.png" and null give
			/// "thumbs/a.png".
			/// </summary>
			public static void UploadImage(string fileName, string newName, string repositoryName, Callback callback)
			{
				string result = "Retrieving the file";
				// Opening throws at once if the file is missing; the stream becomes the request
				// body.
				FileStream texStream = new FileStream(
					Application.persistentDataPath + "/" + fileName,
					FileMode.Open,
					FileAccess.Read,
					FileShare.Read);

				result += "\nCreating request object";
				var request = new PostObjectRequest()
				{
					Bucket = "dreamzdata",
					Key = repositoryName + "/" + (string.IsNullOrEmpty(newName) ? fileName : newName),
					InputStream = texStream,
					CannedACL = S3CannedACL.Private,
					Region = RegionEndpoint.EUWest1
				};

				result += "\nMaking HTTP post call";

				// The AWS Unity initializer needs a GameObject to attach to, and the HTTP client
				// option is set before the client below is created.
				UnityInitializer.AttachToGameObject(GameObject.Find("StaticAcrossScenes"));
				AWSConfigs.HttpClient = AWSConfigs.HttpClientOption.UnityWebRequest;

				// Credentials come from a Cognito identity pool in the same region as the bucket.
				var credentials = new CognitoAWSCredentials(
					"eu-west-1:00000000-0000-0000-0000-000000000000", // Identity pool ID
					RegionEndpoint.EUWest1 // Region
				);

				IAmazonS3 client = new AmazonS3Client(credentials, RegionEndpoint.EUWest1);
				client.PostObjectAsync(
					request, (responseObj) =>
					{
						if (responseObj.Exception == null)
						{
							// The result text is only built up locally; the callback gets the key.
							result += string.Format(
								"\nobject {0} posted to bucket {1}",
								responseObj.Request.Key,
								responseObj.Request.Bucket);

						}
						else
						{
							result += "Exception while posting the result object";
						}
						// Runs whether the post succeeded or not, provided a callback was given.
						if (callback != null)
							callback(responseObj.Exception == null ? responseObj.Request.Key : null, -1);
					});
			}
		}
	}
}
