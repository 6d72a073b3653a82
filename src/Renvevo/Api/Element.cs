/*
 * Moves level elements between scene objects and the server's element records. Data is the shared
 * shape: the Save overloads fill it from a placed object, a ground tile or a pipe, using the level
 * id in Settings.levelData. The Update methods flatten it into string form fields and send a PATCH
 * through CreateHTTPRequest, while Load and the ConvertTo methods turn server JSON back into scene
 * data. Four nested parts hold the object, mission, complex and code fields, and the constructor
 * creates each one so callers can write into them directly. Settings.state decides whether the
 * mission flags are filled and sent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using BestHTTP;
using Renvevo.Api.Utilities;
using Renvevo.Level;
using Renvevo.Utilities;
using JetBrains.Annotations;
using LitJson;
using Newtonsoft.Json;
using UnityEngine;

namespace Renvevo.Api
{
	public static partial class ApiConnection
	{
		static partial class Element
		{
			/// <summary>
			/// Sends the shared element fields plus the object fields; outside God mode the mission
			/// flags are left out of the body. Floats are written with the invariant culture, so a
			/// position of 1.5 goes out as "1.5" and not "1,5" on a comma-decimal locale.
			/// </summary>
			public static void UpdateObject ([NotNull] string token, [NotNull] Data data, [NotNull] Callback callback)
			{
				if (Settings.state != Settings.State.God) {
					Dictionary<string, string> body = new Dictionary<string, string> {
						{"IdElement", data.idElement.ToString()},
						{"ApiLevelDataIdLevelData", data.apiLevelDataIdLevelData.ToString()},
						{"Layer", data.layer.ToString()},
						{"Health", data.health.ToString()},
						{"PositionX", data.positionX.ToString(CultureInfo.InvariantCulture)},
						{"PositionY", data.positionY.ToString(CultureInfo.InvariantCulture)},
						{"RotationY", data.apiElementObject.rotationY.ToString(CultureInfo.InvariantCulture)},
						{"RotationZ", data.apiElementObject.rotationZ.ToString(CultureInfo.InvariantCulture)},
						{"Gravity", data.apiElementObject.gravity.ToString()},
						{"MoveSpeed", data.apiElementObject.moveSpeed.ToString(CultureInfo.InvariantCulture)},
						{"FireSpeed", data.apiElementObject.fireSpeed.ToString(CultureInfo.InvariantCulture)},
					};

					CreateHTTPRequest(body, token, "ApiElements", "patchElement", HTTPMethods.Patch, CallbackDefault, callback);
				}
				else { //God mode
					// God mode sends the same eleven fields plus nine mission flags.
					// Convert.ToInt32 turns each bool into "1" or "0", so a ghost element sends
					// Ghost = "1".
					Dictionary<string, string> body = new Dictionary<string, string> {
						{"IdElement", data.idElement.ToString()},
						{"ApiLevelDataIdLevelData", data.apiLevelDataIdLevelData.ToString()},
						{"Layer", data.layer.ToString()},
						{"Health", data.health.ToString()},
						{"PositionX", data.positionX.ToString(CultureInfo.InvariantCulture)},
						{"PositionY", data.positionY.ToString(CultureInfo.InvariantCulture)},
						{"RotationY", data.apiElementObject.rotationY.ToString(CultureInfo.InvariantCulture)},
						{"RotationZ", data.apiElementObject.rotationZ.ToString(CultureInfo.InvariantCulture)},
						{"Gravity", data.apiElementObject.gravity.ToString()},
						{"MoveSpeed", data.apiElementObject.moveSpeed.ToString(CultureInfo.InvariantCulture)},
						{"FireSpeed", data.apiElementObject.fireSpeed.ToString(CultureInfo.InvariantCulture)},
						{"Ghost", Convert.ToInt32(data.apiElementMission.ghost).ToString()},
						{"WasPlacedByLD", Convert.ToInt32(data.apiElementMission.wasPlaceByLd).ToString()},
						{"CanMove", Convert.ToInt32(data.apiElementMission.canMove).ToString()},
						{"CanRotate", Convert.ToInt32(data.apiElementMission.canRotate).ToString()},
						{"CanFlip", Convert.ToInt32(data.apiElementMission.canFlip).ToString()},
						{"CanProgram", Convert.ToInt32(data.apiElementMission.canProgram).ToString()},
						{"CanDelete", Convert.ToInt32(data.apiElementMission.canDelete).ToString()},
						{"CanClone", Convert.ToInt32(data.apiElementMission.canClone).ToString()},
						{"CanSetLayer", Convert.ToInt32(data.apiElementMission.canSetLayer).ToString()},
					};

					CreateHTTPRequest(body, token, "ApiElements", "patchElement", HTTPMethods.Patch, CallbackDefault, callback);
				}
			}

			/// <summary>
			/// Patches only the stored code text, and uses its own endpoint. The level key here is
			/// "IdLevelData", not the "ApiLevelDataIdLevelData" used by the element patches. The
			/// code string is sent as stored, which after Save is the Newtonsoft JSON of the block
			/// list.
			/// </summary>
			public static void UpdateObjectCode ([NotNull] string token, [NotNull] Data data, [NotNull] Callback callback)
			{
				Dictionary<string, string> body = new Dictionary<string, string> {
					{"IdElement", data.idElement.ToString()},
					{"IdLevelData", data.apiLevelDataIdLevelData.ToString()},
					{"CodeBlock", data.apiElementCode.codeBlock},
				};

				CreateHTTPRequest(body, token, "ApiElementCodes", "patchElementCode", HTTPMethods.Patch, CallbackDefault, callback);
			}

			/// <summary>
			/// Ground tiles send only id, level, layer, health and position, and the reply goes to
			/// CallbackGround instead of CallbackDefault.
			/// </summary>
			public static void UpdateGround ([NotNull] string token, [NotNull] Data data, [NotNull] Callback callback)
			{
				Dictionary<string, string> body = new Dictionary<string, string> {
					{"IdElement", data.idElement.ToString()},
					{"ApiLevelDataIdLevelData", data.apiLevelDataIdLevelData.ToString()},
					{"Layer", data.layer.ToString()},
					{"Health", data.health.ToString()},
					{"PositionX", data.positionX.ToString(CultureInfo.InvariantCulture)},
					{"PositionY", data.positionY.ToString(CultureInfo.InvariantCulture)},
				};

				CreateHTTPRequest(body, token, "ApiElements", "patchElement", HTTPMethods.Patch, CallbackGround, callback);
			}

			/// <summary>
			/// Pipes add ComplexData, the JSON that Save(LevelPipe) builds from the pipe's points
			/// and skin, and their reply is handled by CallbackPipe.
			/// </summary>
			public static void UpdatePipe ([NotNull] string token, [NotNull] Data data, [NotNull] Callback callback)
			{
				Dictionary<string, string> body = new Dictionary<string, string> {
					{"IdElement", data.idElement.ToString()},
					{"ApiLevelDataIdLevelData", data.apiLevelDataIdLevelData.ToString()},
					{"Layer", data.layer.ToString()},
					{"Health", data.health.ToString()},
					{"PositionX", data.positionX.ToString(CultureInfo.InvariantCulture)},
					{"PositionY", data.positionY.ToString(CultureInfo.InvariantCulture)},
					{"ComplexData", data.apiElementComplex.complexData}
				};

				CreateHTTPRequest(body, token, "ApiElements", "patchElement", HTTPMethods.Patch, CallbackPipe, callback);
			}

			[Serializable]
			public class Data
			{
				/// <summary>
				/// type is the element kind id; for a custom prefab, Save overwrites it with the
				/// prefab's referenceID.
				/// </summary>
				public int idElement, apiLevelDataIdLevelData, type, layer, health;
				public float positionX, positionY;

				public Object apiElementObject;
				public Adventure apiElementMission;
				public Complex apiElementComplex;
				public Code apiElementCode;

				/// <summary>
				/// Creating all four parts up front lets Load, Save and the Convert methods read or
				/// write them without null checks, even when the server leaves a part out.
				/// </summary>
				public Data ()
				{
					apiElementObject = new Object ();
					apiElementMission = new Adventure ();
					apiElementComplex = new Complex ();
					apiElementCode = new Code ();
				}

				/// <summary>
				/// Reads the flat fields with the Tools helpers, then replaces a part only when its
				/// key is present and not null. Otherwise the empty part from the constructor
				/// stays, so a reply without ApiElementMission yields all flags false.
				/// </summary>
				[NotNull]
				public static Data Load (JsonData json)
				{
					Data data = new Data ();
					data.idElement = Tools.getJsonInt (json, "idElement");
					data.apiLevelDataIdLevelData = Tools.getJsonInt (json, "apiLevelDataIdLevelData");
					data.type = Tools.getJsonInt (json, "type");
					data.layer = Tools.getJsonInt (json, "layer");
					data.health = Tools.getJsonInt (json, "health");
					data.positionX = Tools.getJsonFloat (json, "positionX");
					data.positionY = Tools.getJsonFloat (json, "positionY");

					if (Tools.jsonContainAndNotNull (json, "ApiElementObject")) {
						data.apiElementObject = Object.Load (json ["ApiElementObject"]);
					}

					if (Tools.jsonContainAndNotNull (json, "ApiElementMission")) {
						data.apiElementMission = Adventure.Load (json ["ApiElementMission"]);
					}

					if (Tools.jsonContainAndNotNull (json, "ApiElementComplex")) {
						data.apiElementComplex = Complex.Load (json ["ApiElementComplex"]);
					}

					if (Tools.jsonContainAndNotNull (json, "ApiElementCode")) {
						data.apiElementCode = Code.Load (json ["ApiElementCode"]);
					}

					return data;
				}

				/// <summary>
				/// Copies a placed object into Data. f and r feed rotationY and rotationZ, and
				/// blockList is stored as Newtonsoft JSON in codeBlock so that ConvertToObject can
				/// read it back.
				/// </summary>
				[NotNull]
				public static Data Save (LevelObjectInstance brickInstance, bool updateObj = false)
				{
					Data data = new Data {
						idElement = brickInstance.idBrickInstance,
						apiLevelDataIdLevelData = Settings.levelData.iD,
						type = brickInstance.BrickParent_idBrickParent,
						positionX = brickInstance.x,
						positionY = brickInstance.y,
						health = brickInstance.health,
						layer = brickInstance.l,
					};
					data.apiElementObject.gravity = brickInstance.gravity;
					data.apiElementObject.rotationY = brickInstance.f;
					data.apiElementObject.rotationZ = brickInstance.r;
					data.apiElementObject.moveSpeed = brickInstance.moveSpeed;
					data.apiElementObject.fireSpeed = brickInstance.fireSpeed;
					data.apiElementCode.codeBlock = JsonConvert.SerializeObject (brickInstance.blockList);

					// For a custom prefab, updateObj chooses where health, speeds and gravity come
					// from. True keeps the instance's current values; false takes the prefab's
					// values, so an instance at health 3 from a prefab with health 10 is saved
					// with 10. In both cases type becomes the prefab's referenceID.
					if (brickInstance.levelObject.custom != null) {
						data.apiElementObject.apiPrefabObjectIdPrefabObject = brickInstance.levelObject.custom.iD;

						data.health = (updateObj) ? brickInstance.health : brickInstance.levelObject.custom.health;
						data.apiElementObject.moveSpeed = (updateObj) ? brickInstance.moveSpeed : brickInstance.levelObject.custom.moveSpeed;
						data.apiElementObject.fireSpeed = (updateObj) ? brickInstance.fireSpeed : brickInstance.levelObject.custom.fireSpeed;
						data.apiElementObject.gravity = (updateObj) ? brickInstance.gravity : brickInstance.levelObject.custom.gravity;
						data.type = brickInstance.levelObject.custom.referenceID;
					}

					// Mission flags are copied only in God mode, matching UpdateObject, which
					// sends them only in that state; otherwise they keep their default of false.
					if (Settings.state == Settings.State.God) {
						data.apiElementMission.ghost = brickInstance.isGhost;
						data.apiElementMission.canMove = brickInstance.canMove;
						data.apiElementMission.canRotate = brickInstance.canRotate;
						data.apiElementMission.canFlip = brickInstance.canFlip;
						data.apiElementMission.canProgram = brickInstance.canProgram;
						data.apiElementMission.canDelete = brickInstance.canDelete;
						data.apiElementMission.canClone = brickInstance.canClone;
						data.apiElementMission.canSetLayer = brickInstance.canSetLayer;
						data.apiElementMission.wasPlaceByLd = brickInstance.wasPlacedByLD;
					}

					return data;
				}

				/// <summary>
				/// Ground tiles are saved with GROUND_ID as type and layer 2, the same values
				/// SaveList uses, and with empty parts.
				/// </summary>
				[NotNull]
				public static Data Save ([NotNull] LevelGround.Object levelGroundObject)
				{
					Data data = new Data {
						idElement = levelGroundObject.ID,
						apiLevelDataIdLevelData = Settings.levelData.iD,
						type = Level.Data.GROUND_ID,
						layer = 2,
						positionX = levelGroundObject.Pos.x,
						positionY = levelGroundObject.Pos.y,
						health = levelGroundObject.Health,
					};

					return data;
				}

				/// <summary>
				/// The pipe's world position goes into the flat fields, while Unity's JsonUtility
				/// packs its points and skin into complexData. Health is fixed at -1 and layer
				/// stays 0.
				/// </summary>
				[NotNull]
				public static Data Save ([NotNull] LevelPipe levelPipe)
				{
					Data data = new Data {
						idElement = levelPipe.ID,
						apiLevelDataIdLevelData = Settings.levelData.iD,
						type = 3001,
						positionX = levelPipe.transform.position.x,
						positionY = levelPipe.transform.position.y,
						health = -1,
					};

					LevelPipe.Data dataPipe = new LevelPipe.Data {
						points = Point2f.VectorToPoint (levelPipe.Points),
						skin = levelPipe.Skin,
					};

					data.apiElementComplex.complexData = JsonUtility.ToJson (dataPipe);

					return data;
				}

				/// <summary>
				/// Reverses Save for placed objects: flat and part fields map back onto a new
				/// instance, including the prefab id and every mission flag.
				/// </summary>
				[NotNull]
				public static LevelObjectInstance ConvertToObject ([NotNull] Data data)
				{
					LevelObjectInstance instace = new LevelObjectInstance {
						idBrickInstance = data.idElement,
						health = data.health,
						BrickParent_idBrickParent = data.type,
						x = data.positionX,
						y = data.positionY,
						l = data.layer,
						f = data.apiElementObject.rotationY,
						r = data.apiElementObject.rotationZ,
						fireSpeed = data.apiElementObject.fireSpeed,
						moveSpeed = data.apiElementObject.moveSpeed,
						gravity = data.apiElementObject.gravity,
						idPrefab = data.apiElementObject.apiPrefabObjectIdPrefabObject,
						isGhost = data.apiElementMission.ghost,
						canMove = data.apiElementMission.canMove,
						canRotate = data.apiElementMission.canRotate,
						canFlip = data.apiElementMission.canFlip,
						canProgram = data.apiElementMission.canProgram,
						canDelete = data.apiElementMission.canDelete,
						canClone = data.apiElementMission.canClone,
						canSetLayer = data.apiElementMission.canSetLayer,
						wasPlacedByLD = data.apiElementMission.wasPlaceByLd,
					};

					// Only layer 3 gets a layer name set here; other layers keep the instance's
					// default name.
					if (instace.l == 3) {
						instace.layerName = "PreForground";
					}

					// A null codeBlock leaves blockList as the new instance created it. Otherwise
					// the JSON that Save wrote is deserialized back into blocks.
					if (data.apiElementCode.codeBlock != null) {
						instace.blockList = JsonConvert.DeserializeObject<List<BlockInstance>> (data.apiElementCode.codeBlock);
					}

					return instace;
				}

				/// <summary>
				/// Keeps id, health and position. ghost is an int on the ground side and is set to
				/// 1 only when the flag is true; otherwise it keeps its default.
				/// </summary>
				[NotNull]
				public static LevelGround.Object.Data ConvertToGround ([NotNull] Data data)
				{
					LevelGround.Object.Data groundData = new LevelGround.Object.Data {
						iD = data.idElement,
						health = data.health,
						pos = new Vector2 (data.positionX, data.positionY),
					};

					if (data.apiElementMission.ghost) {
						groundData.ghost = 1;
					}

					return groundData;
				}

				/// <summary>
				/// When LoadFromJSON returns null, an empty pipe data object is used instead. The
				/// id and position from the flat fields are then written over whatever the JSON
				/// held.
				/// </summary>
				[NotNull]
				public static LevelPipe.Data ConvertToPipe ([NotNull] Data data)
				{
					LevelPipe.Data pipedata = LevelPipe.Data.LoadFromJSON (data.apiElementComplex.complexData);
					if (pipedata == null) {
						pipedata = new LevelPipe.Data ();
					}

					pipedata.iD = data.idElement;
					pipedata.pos = new Point2f (data.positionX, data.positionY);

					return pipedata;
				}

				/// <summary>
				/// Per-element flags and permissions. The server sends each one as an int, which
				/// ServerUtilities.IntToBool turns into a bool.
				/// </summary>
				public class Adventure
				{
					public int apiElementIdElement, apiElementApiLevelDataIdLevelData;
					public bool ghost, wasPlaceByLd, canMove, canRotate, canFlip, canProgram, canClone, canDelete, canSetLayer;

					[NotNull]
					public static Adventure Load ([NotNull] JsonData json)
					{
						// The server key is "wasPlacedByLD" while the field is wasPlaceByLd.
						return new Adventure {
							ghost = ServerUtilities.IntToBool (Tools.getJsonInt (json, "ghost")),
							wasPlaceByLd = ServerUtilities.IntToBool (Tools.getJsonInt (json, "wasPlacedByLD")),
							canMove = ServerUtilities.IntToBool (Tools.getJsonInt (json, "canMove")),
							canRotate = ServerUtilities.IntToBool (Tools.getJsonInt (json, "canRotate")),
							canFlip = ServerUtilities.IntToBool (Tools.getJsonInt (json, "canFlip")),
							canProgram = ServerUtilities.IntToBool (Tools.getJsonInt (json, "canProgram")),
							canClone = ServerUtilities.IntToBool (Tools.getJsonInt (json, "canClone")),
							canDelete = ServerUtilities.IntToBool (Tools.getJsonInt (json, "canDelete")),
							canSetLayer = ServerUtilities.IntToBool (Tools.getJsonInt (json, "canSetLayer")),
							apiElementIdElement = Tools.getJsonInt (json, "apiElementIdElement"),
							apiElementApiLevelDataIdLevelData = Tools.getJsonInt (json, "apiElementApiLevelDataIdLevelData"),
						};
					}
				}

				public class Code
				{
					public string codeBlock;

					[NotNull]
					public static Code Load ([NotNull] JsonData json)
					{
						return new Code {
							codeBlock = Tools.getJsonString (json, "codeBlock"),
						};
					}
				}

				public class Complex
				{
					public string complexData;

					[NotNull]
					public static Complex Load ([NotNull] JsonData json)
					{
						Complex complex = new Complex ();
						complex.complexData = Tools.getJsonString (json, "complexData");
						// When the text begins with "[", both the first and the last character are
						// dropped. A single object wrapped in an array, such as [{"skin":1}],
						// therefore comes out as {"skin":1}, ready for
						// LevelPipe.Data.LoadFromJSON.
						if (!string.IsNullOrEmpty (complex.complexData) && complex.complexData.StartsWith ("[")) {
							complex.complexData = complex.complexData.Remove (0, 1);
							complex.complexData = complex.complexData.Remove (complex.complexData.Length - 1, 1);
						}

						return complex;
					}
				}

				/// <summary>
				/// Fields used only by placed objects. apiPrefabObjectIdPrefabObject holds the
				/// custom prefab id that Save sets and ConvertToObject copies into idPrefab.
				/// </summary>
				public class Object
				{
					public int apiElementIdElement, apiElementApiLevelDataIdLevelData;
					public float rotationY, rotationZ;
					public int gravity;
					public float moveSpeed, fireSpeed;
					public int apiPrefabObjectIdPrefabObject;

					[NotNull]
					public static Object Load ([NotNull] JsonData json)
					{
						return new Object {
							apiElementIdElement = Tools.getJsonInt (json, "apiElementIdElement"),
							apiElementApiLevelDataIdLevelData = Tools.getJsonInt (json, "apiElementApiLevelDataIdLevelData"),
							gravity = Tools.getJsonInt (json, "gravity"),
							moveSpeed = Tools.getJsonFloat (json, "moveSpeed"),
							fireSpeed = Tools.getJsonFloat (json, "fireSpeed"),
							apiPrefabObjectIdPrefabObject = Tools.getJsonInt (json, "apiPrefabObjectIdPrefabObject"),
							rotationY = Tools.getJsonFloat (json, "rotationY"),
							rotationZ = Tools.getJsonFloat (json, "rotationZ"),
						};
					}
				}
			}

			/// <summary>
			/// Flat, capitalised record for sending ground tiles in bulk; its flags are ints, not
			/// bools.
			/// </summary>
			[Serializable]
			public class DataServer
			{
				public int IdElement, IdLevelData;
				public int Type, Layer, Health, WasPlacedByLD, Ghost;
				public float PositionX, PositionY;

				/// <summary>
				/// Builds one entry per ground tile, in list order; an empty list gives an empty
				/// result.
				/// </summary>
				[NotNull]
				public static List<DataServer> SaveList ([NotNull] List<LevelGround.Object> levelGroundObject)
				{
					List<DataServer> dataList = new List<DataServer> ();

					for (int i = 0; i < levelGroundObject.Count; i++) {
						DataServer data = new DataServer {
							IdElement = levelGroundObject [i].ID,
							IdLevelData = Settings.levelData.iD,
							Type = Level.Data.GROUND_ID,
							Layer = 2,
							Health = levelGroundObject [i].Health,
							PositionX = levelGroundObject [i].Pos.x,
							PositionY = levelGroundObject [i].Pos.y,
						};
						// In God mode every tile is sent with WasPlacedByLD = 1 and its own Ghost
						// value; otherwise both stay 0.
						if (Settings.state == Settings.State.God) {
							data.WasPlacedByLD = 1;
							data.Ghost = levelGroundObject [i].Ghost;
						}

						dataList.Add (data);
					}

					return dataList;
				}
			}
		}
	}
}
