/*
 * Fetches the catalogue of element types from the server and sorts it into one list per universe.
 * LoadAll sends a GET with a URL built by UriFactory. CallbackDefault reads the ApiInfoElement
 * array from the reply, turns each entry into Data and then into a LevelObject, and ConvertList
 * groups the results. A null response reaches the caller as a null array.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using Renvevo.Api.Utilities;
using Renvevo.Level;
using Renvevo.Utilities;
using JetBrains.Annotations;
using LitJson;
using UnityEngine;
using HTTPRequestInstance = Renvevo.Api.Utilities.HTTPRequestInstance;

namespace Renvevo.Api
{
	public static partial class ApiConnection
	{
		static class ElementReference
		{
			private static HTTPRequestInstance.Callback requestCallback;

			/// <summary>
			/// Both paths pass -1 as the error code, so callers can tell a failure only by the null
			/// list.
			/// </summary>
			static void CallbackDefault (HTTPResponse response, Callback callback, int errorCode = -1)
			{
				if (response == null) {
					callback (null, -1);

					return;
				}

				// Expects the reply text to be JSON holding an ApiInfoElement array. Entries are
				// loaded in server order, and ConvertList then moves some of them to fixed
				// positions.
				JsonData responseJSON = JsonMapper.ToObject (response.DataAsText);
				JsonData list = responseJSON ["ApiInfoElement"];
				List<Data> elementList = new List<Data> ();

				for (int i = 0; i < list.Count; i++) {
					elementList.Add (Data.Load (list [i]));
				}

				callback (Data.ConvertList (elementList), -1);
			}

			public static void LoadAll ([NotNull] string token, [NotNull] Callback callback)
			{
				// The body stays null because a GET carries its parameters in the URL, built from
				// the token, category and method.
				Dictionary<string, string> body = null;
				Uri url = new UriFactory {
					token = token,
					category = "ApiInfoElements",
					method = "getAllWithCode",
				}.GetUri ();

				new HTTPRequestInstance (body, url, HTTPMethods.Get, CallbackDefault, callback);
			}

			[Serializable]
			public class Data
			{
				public int idInfoElement, sizeX, sizeY, type, unlockLevel, unlockedPrice, quality, quantityCoef, universe, baseHealth, substanceID;
				public int mass, gravity, speed;
				public int positionInInventory;
				public bool isConsumable;
				public string keyName, codeBlock, tags;

				[NotNull]
				public static Data Load ([NotNull] JsonData json)
				{
					// isConsumable is true for any nonzero int. baseHealth reads the "health" key,
					// and substanceID reads "apiInfoSubstanceIdInfoSubstance".
					Data data = new Data {
						idInfoElement = Tools.getJsonInt (json, "idInfoElement"),
						keyName = Tools.getJsonString (json, "keyName"),
						sizeX = Tools.getJsonInt (json, "sizeX"),
						sizeY = Tools.getJsonInt (json, "sizeY"),
						type = Tools.getJsonInt (json, "type"),
						unlockLevel = Tools.getJsonInt (json, "unlockLevel"),
						unlockedPrice = Tools.getJsonInt (json, "unlockedPrice"),
						quality = Tools.getJsonInt (json, "quality"),
						quantityCoef = Tools.getJsonInt (json, "quantityCoef"),
						isConsumable = System.Convert.ToBoolean (Tools.getJsonInt (json, "isConsumable")),
						tags = Tools.getJsonString (json, "tags"),
						universe = Tools.getJsonInt (json, "universe"),
						baseHealth = Tools.getJsonInt (json, "health"),
						mass = Tools.getJsonInt (json, "mass"),
						gravity = Tools.getJsonInt (json, "gravity"),
						speed = Tools.getJsonInt (json, "speed"),
						substanceID = Tools.getJsonInt (json, "apiInfoSubstanceIdInfoSubstance"),
						positionInInventory = Tools.getJsonInt (json, "positionInInventory"),
					};

					// codeBlock comes from the nested ApiPrefab object and stays null when that
					// key is absent.
					if (json.Keys.Contains ("ApiPrefab")) {
						data.codeBlock = Tools.getJsonString (json ["ApiPrefab"], "codeBlock");
					}

					return data;
				}

				[NotNull]
				public static LevelObject Convert ([NotNull] Data data)
				{
					// quality and universe are one-based on the server and are shifted down by one
					// here, so quality 1 maps to the first BrickQuality value and universe 2 to
					// index 1. The tag list is parsed and the layer set before the object is
					// returned.
					LevelObject brick = new LevelObject {
						idBrickParent = data.idInfoElement,
						readableName = data.keyName,
						tileSizeX = (uint)data.sizeX,
						tileSizeY = (uint)data.sizeY,
						type = (BrickType)data.type,
						unlockPrice = data.unlockedPrice,
						unlockLevel = data.unlockLevel,
						quality = (BrickQuality)(data.quality - 1),
						startCodeString = data.codeBlock,
						tagString = data.tags,
						isConsumable = data.isConsumable,
						universe = data.universe - 1,
						baseHealth = data.baseHealth,
						mass = data.mass,
						gravity = data.gravity,
						speed = data.speed,
						substanceID = data.substanceID,
						positionInInventory = data.positionInInventory,
					};

					brick.handleTagList ();
					brick.SetLayer ();

					return brick;
				}

				public static List<LevelObject> [] ConvertList ([NotNull] List<Data> data)
				{
					// Creates one list per Universe name, each one initialized first so every
					// index can be written. An element that joins several lists is shared by
					// reference, not copied.
					List<LevelObject> [] brickList = new List<LevelObject>[Enum.GetNames (typeof (Universe)).Length];
					for (int i = 0; i < brickList.Length; i++) {
						brickList [i] = new List<LevelObject> ();
					}

					for (int i = 0; i < data.Count; i++) {
						LevelObject brick = Convert (data [i]);
						brick.SetLayer ();

						// Universe 0 puts an element into every list. Ids 1001, 1002 and 2001 are
						// placed at positions 0, 1 and 2. List.Insert throws when the index is
						// larger than the list's count, so placing 2001 at position 2 needs two
						// items already in that list.
						if (data [i].universe == 0) { // All Universes
							if (brick.idBrickParent == 1001) { // PLAYER
								for (int j = 0; j < Enum.GetNames (typeof (Universe)).Length; j++) {
									brickList [j].Insert (0, brick);
								}

								continue;
							}

							if (brick.idBrickParent == 1002) { // CROSSHAIR
								for (int j = 0; j < Enum.GetNames (typeof (Universe)).Length; j++) {
									brickList [j].Insert (1, brick);
								}

								continue;
							}

							if (brick.idBrickParent == 2001) {
								for (int j = 0; j < Enum.GetNames (typeof (Universe)).Length; j++) {
									brickList [j].Insert (2, brick);
								}

								continue;
							}

							for (int j = 0; j < Enum.GetNames (typeof (Universe)).Length; j++) {
								brickList [j].Add (brick);
							}
						}
						else if (data [i].universe == 2) { // UNIVERSE 2
							if (brick.idBrickParent == 1602) {
								brickList [1].Insert (1, brick);
								continue;
							}

							brickList [1].Add (brick);
						}
						else if (data [i].universe == 3) { // UNIVERSE 3
							if (brick.idBrickParent == 1702) {
								brickList [2].Insert (1, brick);
								continue;
							}

							brickList [2].Add (brick);
						}
						else if (data [i].universe == 4) { // UNIVERSE 2 & 3
							if (brick.idBrickParent == 1001) { // PLAYER
								brickList [1].Insert (0, brick);
								brickList [2].Insert (0, brick);
								continue;
							}

							if (brick.idBrickParent == 2001) {
								brickList [1].Insert (2, brick);
								brickList [2].Insert (2, brick);
								continue;
							}

							brickList [1].Add (brick);
							brickList [2].Add (brick);
						}
						else {
							if (brick.idBrickParent == 1001) {
								brickList [data [i].universe - 1].Insert (0, brick);
								continue;
							}

							if (brick.idBrickParent == 1002) {
								brickList [data [i].universe - 1].Insert (1, brick);
								continue;
							}

							if (brick.idBrickParent == 2001) {
								brickList [data [i].universe - 1].Insert (2, brick);
								continue;
							}

							brickList [data [i].universe - 1].Add (brick);
						}
					}

					return brickList;
				}
			}
		}
	}
}
