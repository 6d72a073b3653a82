/*
 * Turns game-side requests into calls on per-area request helpers such as User, Level, Element,
 * Code, Prefab and Chest. Most wrappers read the session token, and often the user id, from
 * Main.UserData at the moment of the call. CreateHTTPRequest is the shared path for the requests
 * defined here: it builds a URI from token, category and method, then hands the parameters, HTTP
 * verb, a response handler and the caller's Callback to a new HTTPRequestInstance. Each response
 * handler parses the LitJson reply into Data objects, converts them to game types, and passes the
 * result to the Callback. The chest handler also updates Main.UserData's customization list and
 * then asks Main to reload the profile.
 */
using LitJson;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using BestHTTP;
using Renvevo.Achievement;
using Facebook.Unity;
using Renvevo.Api.Utilities;
using Renvevo.Utilities;
using Renvevo.Shop;
using Newtonsoft.Json;

namespace Renvevo.Api
{
	public static partial class ApiConnection
	{
        /// <summary>
        /// Like most wrappers below, this reads Main.UserData.token when it is called, not when the
        /// request completes, so a call made before login forwards whatever token is stored at that
        /// time.
        /// </summary>
        public static void RenvevoLoadData(Callback callback = null)
        {
			User.LoadRenvevoData(Main.UserData.token, callback);
        }

        /// <summary>
        /// Passes only the callback and never reads Main.UserData, unlike RenvevoLoadData above.
        /// </summary>
        public static void RenvevoLoadDataUnconnected(Callback callback = null)
        {
            User.LoadRenvevoDataUnconnected(callback);
        }

        /// <summary>
        /// Registration, login, Steam and mobile login, the username and email checks and password
        /// reset forward their arguments unchanged and never read the stored token or user id.
        /// </summary>
        public static void UserRegister(string language, string userName, string email, string password, Callback callback = null)
        {
            User.Register(language, userName, email, password, callback);
        }

        public static void UserLogin(string email, string password, Callback callback = null)
        {
            User.Login(email, password, callback);
        }

        public static void SteamUserLogin(string ticket, string username, string language, Callback callback = null)
        {
            User.SteamLogin(ticket, username, language, callback);
        }

        public static void MobileUserLogin(string id, string username, string language, Callback callback = null)
        {
            User.MobileLogin(id, username, language, callback);
        }

        public static void CheckIfUsernameExist(string username, Callback callback = null)
        {
            User.CheckIfUsernameExist(username, callback);
        }

        public static void CheckIfEmailExist(string email, Callback callback = null)
        {
            User.CheckIfEmailExist(email, callback);
        }

        /// <summary>
        /// Sends the current token to User.Logout; nothing here clears Main.UserData.token.
        /// </summary>
        public static void UserLogout(Callback callback = null)
        {
            User.Logout(Main.UserData.token, callback);
        }

        public static void UserResetPassword(string email, Callback callback = null)
        {
            User.ResetPassword(email, callback);
        }

        public static void UserLoadProfile(Callback callback = null)
        {
            User.LoadProfile(Main.UserData.token, callback);
        }

        /// <summary>
        /// The number and rank strings are forwarded exactly as given, with no parsing or range
        /// check here.
        /// </summary>
        public static void UserLoadRankedUsers(string number, string rank, Callback callback = null)
        {
            User.LoadRankedUsers(Main.UserData.token, number, rank, callback);
        }

        public static void UserLoadID(Callback callback = null)
        {
            User.LoadID(Main.UserData.token, callback);
        }

        /// <summary>
        /// The tutorial calls send the user id along with the token and turn the int type into
        /// text, so type 2 is sent as "2".
        /// </summary>
        public static void UserTutorialNextStep(int type, Callback callback = null)
        {
            User.TutorialNextStep(Main.UserData.token, Main.UserData.iD, type.ToString(), callback);
        }

        public static void UserTutorialReset(int type, Callback callback = null)
        {
            User.TutorialReset(Main.UserData.token, Main.UserData.iD, type.ToString(), callback);
        }
        public static void UserTutorialAbort(int type, Callback callback = null)
        {
            User.TutorialAbort(Main.UserData.token, Main.UserData.iD, type.ToString(), callback);
        }
        public static void UserStatIncrement(string name, Callback callback = null)
        {
            // With no stored token the method returns at once and the callback is never invoked,
            // so a caller must not depend on it to continue a flow.
            if (!string.IsNullOrEmpty(Main.UserData.token))
            {
                User.StatIncrement(Main.UserData.token, Main.UserData.iD, name, callback);
            }
        }

		public static void UserGetAllCreations(Callback callback = null)
		{
			// Sends the user id as well as the token, unlike most other User calls.
			User.GetAllCreations(Main.UserData.token, Main.UserData.iD, callback);
		}

        public static void UserCreateElementPrefab(string name, string content, int iDElementReference, Callback callback = null)
        {
            User.CreateElementPrefab(Main.UserData.token, name, content, iDElementReference, callback);
        }

        public static void UserAchieve(int iD, int level, Callback callback = null)
        {
            // The achievement id and level are forwarded as plain ints; nothing here checks them
            // against the loaded achievement list.
            User.Achieve(Main.UserData.token, iD, level, callback);
        }

		public static void UserSetABTesting(int ABTestingNumber, Callback callback = null)
		{
			User.SetABTesting(Main.UserData.token, ABTestingNumber, callback);
		}

		public static void UserCollectSharingBox(Callback callback = null)
		{
			User.CollectSharingBox(Main.UserData.token, callback);
		}

		public static void UserGetEquipedCustomizations(Callback callback = null)
		{
			User.GetEquipedCustomizations(Main.UserData.token, callback);
		}

		public static void UserGetCustomizationInventory(Callback callback = null)
		{
			User.GetCustomizationInventory(Main.UserData.token, callback);
		}

		public static void UserSetCustomization(int idNew, int idOld, Callback callback = null)
		{
			// New and old customization ids are forwarded in that order; the inventory variant
			// below also carries a replace flag before the old id.
			User.SetCustomization(Main.UserData.token, idNew, idOld, callback);
		}

		public static void UserAddToCustomizationInventory(int idNew, bool replace, int idOld, Callback callback = null)
		{
			User.AddToCustomizationInventory(Main.UserData.token, idNew, replace, idOld, callback);
		}
        //Slots
        public static void UserBuyNextLevelSlot(bool canUseHardCurrency, Callback callback = null)
        {
            // The canUseHardCurrency flag is forwarded unchanged with the token.
            User.BuyNextLevelSlot(Main.UserData.token, canUseHardCurrency, callback);
        }

        public static void LevelCreate(int mapIndex, Universe universe, Callback callback = null)
        {
            // The universe is sent as its enum integer plus one, so an enum member whose value is
            // 0 reaches Level.Create as 1.
            Level.Create(Main.UserData.token, Main.UserData.iD, mapIndex, (int)(universe) + 1, callback);
        }

        public static void LevelLoad(int iD, Callback callback = null)
        {
            Level.Load(Main.UserData.token, iD, callback);
        }

        public static void LevelUpdateVariables(int iD, string variables, Callback callback = null)
        {
            Level.UpdateVariables(Main.UserData.token, iD, variables, callback);
        }

        public static void LevelLoadAllPreview(Callback callback = null)
        {
            // Sends the user id with the token, while the mission preview below sends only the
            // token.
            Level.LoadAllPreview(Main.UserData.token, Main.UserData.iD, callback);
        }

        public static void LevelPublish(int iD, string name, Callback callback = null)
        {
            Level.Publish(Main.UserData.token, iD, name, callback);
        }

        public static void LevelLoadCommunityByDate(int day, int page, int count, Callback callback = null)
        {
            // The community listings sorted by date, popularity, difficulty, featured and bookmark
            // all forward day, page and count unchanged and differ only in the Level method they
            // call.
            Level.LoadCommunityByDate(Main.UserData.token, day, page, count, callback);
        }

        public static void LevelLoadCommunityByPopularity(int day, int page, int count, Callback callback = null)
        {
            Level.LoadCommunityByPopularity(Main.UserData.token, day, page, count, callback);
        }

        public static void LevelLoadCommunityByDifficulty(int day, int page, int count, Callback callback = null)
        {
            Level.LoadCommunityByDifficulty(Main.UserData.token, day, page, count, callback);
        }

        public static void LevelLoadCommunityByFeatured(int day, int page, int count, Callback callback = null)
        {
            Level.LoadCommunityByFeatured(Main.UserData.token, day, page, count, callback);
        }

        public static void LevelLoadCommunityByBookmark(int day, int page, int count, Callback callback = null)
        {
            Level.LoadCommunityByBookmark(Main.UserData.token, day, page, count, callback);
        }

        public static void LevelLoadCommunityBySearch(int page, int count, string name, Callback callback = null)
        {
            // Search takes page and count like the other listings, but a name instead of a day.
            Level.LoadCommunityBySearch(Main.UserData.token, page, count, name, callback);
        }

        public static void LevelPlay(int iD, string userId = null, Callback callback = null)
        {
            // userId defaults to null and is forwarded as is.
            Level.Play(Main.UserData.token, iD, userId, callback);
        }

        public static void LevelPlayAsGuest(int iD, string userId = null, Callback callback = null)
        {
            // The guest variant of LevelPlay sends no token at all.
            Level.PlayAsGuest(iD, userId, callback);
        }

        public static void LevelDownload(int iD, int mapIndex, Callback callback = null)
        {
            Level.Download(Main.UserData.token, iD, mapIndex, callback);
        }

        public static void LevelSucceed(int iD, int score, float seconds, Callback callback = null)
        {
            Level.Succeed(Main.UserData.token, iD, score, seconds, callback);
        }

        public static void LevelRate(int iD, int grade, Callback callback = null)
        {
            Level.Rate(Main.UserData.token, iD, grade, callback);
        }

        public static void LevelDownloadImage(string url, Image image, PlayMenuThumbnail thumbnail, Callback callback = null)
        {
            // Image download and upload pass no token; the Image and thumbnail are handed to
            // Level.DownloadImage.
            Level.DownloadImage(url, image, thumbnail, callback);
        }

        public static void LevelUploadImage(string fileName, string newName, string repositoryName, Callback callback = null)
        {
            Level.UploadImage(fileName, newName, repositoryName, callback);
		}

		// MISSIONS

        public static void LevelMissionCreate(int iD, Callback callback = null)
        {
            // The mission is created with the fixed text "gameDesigner" in front of the level id.
            Level.MissionCreate(Main.UserData.token, "gameDesigner", iD, callback);
        }

		public static void LevelMissionLoadAllPreview(Callback callback = null)
		{
			Level.MissionLoadAllPreview(Main.UserData.token, callback);
		}

        public static void LevelLoadDailyMission(Callback callback = null)
        {
            Level.LoadMissionOfDay(Main.UserData.token, callback);
        }

        public static void RewardDailyMissions(Callback callback = null)
        {
            // The daily mission reward goes through User, while the reward for the mission of the
            // day below goes through Level and needs a mission id.
            User.RewardDailyMissions(Main.UserData.token, callback);
        }

        public static void RewardMissionOfDay(int ID, Callback callback = null)
        {
            Level.RewardMissionOfDay(Main.UserData.token, ID, callback);
        }

		public static void LevelMissionFinish(int iD, int nbStars, float timer, int score, Callback callback = null)
		{
			// The star count, timer in seconds and score go out in that order after the mission
			// id.
			Level.MissionFinish(Main.UserData.token, iD, nbStars, timer, score, callback);
		}

		public static void LevelMissionLoad(int iD, Callback callback = null)
		{
			Level.MissionLoad(Main.UserData.token, iD, callback);
		}

		public static void LevelMissionPlayerAction(string token, int iD, int[] actionsEnabled, Callback callback = null)
		{
			Level.MissionPlayerAction(Main.UserData.token, iD, actionsEnabled, callback);
		}

		public static void LevelMissionUpdateMissionData(string token, int iD, string data, Callback callback = null)
		{
			Level.MissionUpdateData(Main.UserData.token, iD, data, callback);
		}

		public static void LevelMissionUpdateMissionSettings(string token, int iD, int blockLimit2, int blockLimit3, int nbStarsRequired, Callback callback = null)
		{
			// The two block limits and the required star count are forwarded in this order;
			// swapping arguments would not be caught here because all three are ints.
			Level.MissionUpdateSettings(Main.UserData.token, iD, blockLimit2, blockLimit3, nbStarsRequired, callback);
		}

		public static void LevelMissionUpdateIndex(string token, int iD, int mapIndex, int islandIndex, Callback callback = null)
		{
			Level.MissionUpdateIndex(Main.UserData.token, iD, mapIndex, islandIndex, callback);
		}

		public static void LevelMissionEditBlockWhiteList(string token, int iD, int iDCodeBlock, int count, Callback callback = null)
		{
			Level.MissionEditBlockWhiteList(Main.UserData.token, iD, iDCodeBlock, count, callback);
		}

		public static void LevelMissionEditInventory(string token, int iD, int iDElementInfo, int count, Callback callback = null)
		{
			Level.MissionEditInventory(token, iD, iDElementInfo, count, callback);
		}

        public static void LevelDelete(int iD, Callback callback = null)
        {
            // Deleting a level sends the user id between the token and the level id.
            Level.Delete(Main.UserData.token, Main.UserData.iD, iD, callback);
        }

        public static void LevelDeath(int iD, Callback callback = null)
        {
            // Same guard as UserStatIncrement: with no token nothing is sent and the callback is
            // never called.
            if (!string.IsNullOrEmpty(Main.UserData.token))
            {
                Level.Death(Main.UserData.token, iD, callback);
            }
        }

        public static void LevelSwitchTheme(int iD, int themeID, Callback callback = null)
        {
            Level.SwitchTheme(Main.UserData.token, iD, themeID, callback);
        }

        public static void LevelCollectLoot(int iD, Callback callback = null)
        {
            Level.CollectLoot(Main.UserData.token, iD, callback);
        }

        public static void LevelReport(int iD, int reason, string commentary, Callback callback = null)
        {
            // The reason code and free text commentary are forwarded unchanged.
            Level.Report(Main.UserData.token, iD, reason, commentary, callback);
        }

        public static void LevelAlreadyPlayed(int iD, Callback callback = null)
        {
            Level.AlreadyPlayed(Main.UserData.token, iD, callback);
        }


        ////////////////////////////////////////////////////////////////////////////////////
        // MODIFIERS
        ////////////////////////////////////////////////////////////////////////////////////
		

        //Object
		public static void ElementCreate(Renvevo.Level.LevelObjectInstance levelObjectInstance, Callback callback = null)
		{
            // Object create and delete serialize with Save(..., false); update and code update
            // pass true.
            ApiConnection.Element.CreateObject(Main.UserData.token, Element.Data.Save(levelObjectInstance,false), callback);
		}
        
        //Ground
        [Obsolete]
		public static void ElementCreate(Renvevo.Level.LevelGround.Object levelGroundObject, Callback callback = null)
		{
			// Marked Obsolete, so callers get a warning; the overload is still chosen whenever a
			// single LevelGround.Object is passed.
			ApiConnection.Element.CreateGround(Main.UserData.token, Element.Data.Save(levelGroundObject), callback);
        }

        //Pipe
        public static void ElementCreate(Renvevo.Level.LevelPipe levelPipe, Callback callback = null)
        {
            // Pipes are serialized with Element.Data.Save and go to CreatePipe.
            ApiConnection.Element.CreatePipe(Main.UserData.token, Element.Data.Save(levelPipe), callback);
        }

        //Multiple Ground
        public static void ElementCreate(List<Renvevo.Level.LevelGround.Object> levelGroundObject, Callback callback = null)
		{
            // A list of grounds reaches the same CreateGround call as a single ground, but is
            // serialized with DataServer.SaveList instead of Data.Save.
            ApiConnection.Element.CreateGround(Main.UserData.token, Element.DataServer.SaveList(levelGroundObject), callback);
        }

        //OBJECT
        //  UpdateObject
        public static void ElementUpdate(Renvevo.Level.LevelObjectInstance brickInstance, Callback callback = null)
        {
            // Uses Save(..., true), unlike create and delete, which pass false.
            ApiConnection.Element.UpdateObject(Main.UserData.token, Element.Data.Save(brickInstance,true), callback);
		}

        //Ground
        [Obsolete]
        public static void ElementUpdate(Renvevo.Level.LevelGround.Object levelGroundObject, Callback callback = null)
        {
            ApiConnection.Element.UpdateGround(Main.UserData.token, Element.Data.Save(levelGroundObject), callback);
        }

        //Pipe
        public static void ElementUpdate(Renvevo.Level.LevelPipe levelPipe, Callback callback = null)
        {
            ApiConnection.Element.UpdatePipe(Main.UserData.token, Element.Data.Save(levelPipe), callback);
        }
        /// OBJECT
        public static void ElementDelete(Renvevo.Level.LevelObjectInstance brickInstance, Callback callback = null)
        {
            // Deletion sends the full serialized instance with false, not just an id.
            ApiConnection.Element.DeleteObject(Main.UserData.token, Element.Data.Save(brickInstance,false), callback);
        }
        /// MULTIPLE GROUND
		[Obsolete]
		public static void ElementDelete(List<Renvevo.Level.LevelGround.Object> levelGroundObject, Callback callback = null)
        {
            // Obsolete list deletion, serialized through DataServer.SaveList like the list create
            // above.
            ApiConnection.Element.DeleteGround(Main.UserData.token, Element.DataServer.SaveList(levelGroundObject), callback);
        }

		public static void ElementDelete(Renvevo.Level.LevelGround.Object levelGroundObject, Callback callback = null)
		{
			// The non-obsolete single-ground delete, which serializes with Data.Save.
			ApiConnection.Element.DeleteGround(Main.UserData.token, Element.Data.Save(levelGroundObject), callback);
		}

		public static void ElementDelete(Renvevo.Level.LevelPipe levelPipe, Callback callback = null)
		{
			ApiConnection.Element.DeletePipe(Main.UserData.token, Element.Data.Save(levelPipe), callback);
		}


        ///Ground
        public static void ElementCreateDelete(List<Renvevo.Level.LevelGround.Object> levelGroundObjectToCreate, List<Renvevo.Level.LevelGround.Object> levelGroundObjectToDelete, Callback callback = null)
        {
            // Both lists travel in one request, the create list before the delete list; each is
            // serialized separately with SaveList.
            ApiConnection.Element.CreateDeleteGround(
                Main.UserData.token
                ,Element.DataServer.SaveList(levelGroundObjectToCreate)
                ,Element.DataServer.SaveList(levelGroundObjectToDelete)
                , callback
            );
        }
        public static void ElementCreateUpdate(Ferr2DGround ground, Callback callback = null)
        {
            
            // Takes the level id from Settings.levelData, so a level must be loaded before
            // calling; the Ferr2DGround itself is passed through without Save.
            ApiConnection.Element.CreateUpdatePolygonGround(Main.UserData.token, Settings.levelData.iD, ground, callback);
        }
        public static void ElementDeleteFerr2DGround(Ferr2DGround ground, Callback callback = null)
        {
            // Uses the same Settings.levelData.iD dependency as ElementCreateUpdate.
            ApiConnection.Element.ElementDeleteFerr2DGround(Main.UserData.token, Settings.levelData.iD, ground, callback);
        }
        /// EDITOR Custom
        public static void ElementUpdateCode(Renvevo.Level.LevelObjectInstance brickInstance, Callback callback = null)
        {
            // Serializes with Save(..., true), as ElementUpdate does, but calls UpdateObjectCode.
            ApiConnection.Element.UpdateObjectCode(Main.UserData.token, Element.Data.Save(brickInstance,true), callback);
        }
        

        public static void ElementReferenceLoadAll(Callback callback = null)
		{
			// Loads every element reference with the session token only.
			ElementReference.LoadAll(Main.UserData.token, callback);
		}



        public static void CodeCreate(string codeBlock, Callback callback = null)
        {
            // Code block ids are strings throughout the Code calls, unlike the int ids used for
            // levels.
            Code.Create(Main.UserData.token, codeBlock, callback);
        }

        public static void CodeUpdateName(string iD, string name, Callback callback = null)
        {
            Code.UpdateName(Main.UserData.token, iD, name, callback);
        }

        public static void CodeUpdate(string iD, string codeBlock, Callback callback = null)
        {
            Code.Update(Main.UserData.token, iD, codeBlock, callback);
        }

        public static void CodeDelete(string iD, Callback callback = null)
        {
            Code.Delete(Main.UserData.token, iD, callback);
        }



        public static void ShopCurrencyLoadAllBundle(Callback callback = null)
        {
            ShopCurrency.LoadAllBundle(Main.UserData.token, callback);
        }

        public static void ShopCurrencyBuy(int iD, Callback callback = null)
        {
            // The purchase sends the user id and the bundle id after the token.
            ShopCurrency.Buy(Main.UserData.token, Main.UserData.iD, iD, callback);
        }


        public static void ValidatePromoCode(string code, Callback callback = null)
        {
            // Promo code validation sends the user id as well as the token.
            PromoCode.ValidatePromoCode(Main.UserData.token, Main.UserData.iD, code, callback);
        }



		public static void SubstanceLoadAll(Callback callback = null)
        {
            // Loads all substances with the session token only.
            Substance.LoadAll(Main.UserData.token, callback);
        }

        /// Prefabs
        public static void PrefabCreate(Renvevo.Level.LevelObject.Custom levelObjectCustom, Callback callback = null)
        {
            // The whole custom object is serialized with Newtonsoft's JsonConvert, and its name
            // and referenceID are also sent as separate arguments.
            ApiConnection.Prefab.Create(Main.UserData.token, levelObjectCustom.name, JsonConvert.SerializeObject(levelObjectCustom)
                ,levelObjectCustom.referenceID, callback);
        }

        public static void PrefabDelete(Renvevo.Level.LevelObject.Custom levelObjectCustom, Callback callback = null)
        {
            // Only the prefab's iD is sent for deletion.
            ApiConnection.Prefab.Delete(Main.UserData.token, levelObjectCustom.iD, callback);
        }

        /// Chests
        public static void LoadAllChests(Callback callback = null)
        {
            // Goes through ChestReference.LoadAllChests, whose handler is defined further down.
            ChestReference.LoadAllChests(Main.UserData.token, callback);
        }

        public static void OpenChest(int IDInfoChest, int hardCurrency, Callback callback = null)
        {
            // Both ints are turned into text before reaching Chest.OpenChest, because its request
            // parameters are a string dictionary.
            Chest.OpenChest(Main.UserData.token, IDInfoChest.ToString(), hardCurrency.ToString(), callback);
        }


        // Generic
        private static void CreateHTTPRequest(Dictionary<string, string> dictionary, string token, string category, string method, HTTPMethods httpMethod, HTTPRequestInstance.Callback callback, Callback callbackObject)
		{
			// A fresh UriFactory is filled for every request, so no URI state is shared between
			// calls.
			UriFactory uriFactory = new UriFactory();
            uriFactory.token = token;
            uriFactory.category = category;
			uriFactory.method = method;
			// The URI is built only after token, category and method are set, because GetUri reads
			// those fields.
			Uri uri = uriFactory.GetUri();
			// The new instance is not stored here, so anything it does must start from its
			// constructor or from what that constructor sets up.
			new HTTPRequestInstance(dictionary, uri, httpMethod, callback, callbackObject);
		}

		public static void LoadAllCustomizations(Callback callback)
		{
			// Sends an empty token and an empty parameter dictionary as a GET, so this request
			// does not depend on being logged in.
			CreateHTTPRequest(new Dictionary<string, string>(), string.Empty, "ApiCustomizations", "getAllCustomizations", HTTPMethods.Get, CallbackLoadAllCustomizations, callback);
		}

		private static void CallbackLoadAllCustomizations(HTTPResponse response, Callback callback, int errorCode = -1)
		{
			// A null response reaches the caller as (null, -1), and nothing is parsed.
			if (response == null)
			{
				callback(null, -1);
				return;
			}

			JsonData json = JsonMapper.ToObject(response.DataAsText);

			// The reply is expected to hold an array under "ApiCustomization"; each entry is
			// loaded into a Customization.Data.
			JsonData jsonAllCustomization = json["ApiCustomization"];
			List<Customization.Data> dataList = new List<Customization.Data>();

			int customizationCount = jsonAllCustomization.Count;
			for (int k = 0; k < customizationCount; k++)
			{
				dataList.Add(Customization.Data.Load(jsonAllCustomization[k]));
			}

			// Success also passes -1 as the code, so callers tell failure from success by the null
			// result, not by the code.
			callback(Customization.Data.ConvertAndSortList(dataList), -1);
		}
    
        // Achievements
        public static class Achievement
        {
			/// <summary>
			/// Parses the "ApiInfoAchievement" array into Data objects and passes the converted
			/// achievement array to the caller, or (null, -1) when there is no response.
			/// </summary>
			private static void CallbackDefault(HTTPResponse response, Callback callback, int errorCode = -1)
			{
				if (response == null)
				{
					callback(null, -1);
					return;
				}

				JsonData json = JsonMapper.ToObject(response.DataAsText);

				JsonData jsonAll = json["ApiInfoAchievement"];
				List<Data> dataList= new List<Data>();

				for (int i = 0; i < jsonAll.Count; i++)
				{
					dataList.Add(Data.Load(jsonAll[i]));
				}

				callback(Data.ConvertList(dataList), -1);
			}


            /// <summary>
            /// Intermediate form of one achievement as the server sends it, before Convert builds
            /// the game's Achievement.
            /// </summary>
            public class Data
            {

                public int idInfoAchievement;
                public string name;
                public string onStat;

                public List<AchievementLevel> levels;

                public Data() { }
                
                /// <summary>
                /// Reads the id, the stat name and every entry of the nested
                /// "ApiInfoAchievementLevel" array; the name field is not read.
                /// </summary>
                public static Data Load(JsonData json)
                {
                    Data result = new Data();
                    result.idInfoAchievement = Tools.getJsonInt(json, "idInfoAchievement");
                    result.onStat = Tools.getJsonString(json, "onStat");

                    result.levels = new List<AchievementLevel>();
                    for (int i = 0; i < json["ApiInfoAchievementLevel"].Count; i++)
                    {
                        result.levels.Add(AchievementLevel.Load(json["ApiInfoAchievementLevel"][i]));
                    }
                    return result;
                }

                public static Renvevo.Achievement.Achievement Convert(Data data)
                {
                    Renvevo.Achievement.Achievement result = new Renvevo.Achievement.Achievement();
                    result.id = data.idInfoAchievement;
                    // The stat name becomes a condition through the AchievementManager singleton,
                    // so that instance must exist when conversion runs.
                    result.condition = Singleton<AchievementManager>.Instance.StatNameToCondition(data.onStat);

                    // nbLevel starts at 1, so the array always has at least one slot, even when
                    // the level list is empty.
                    int nbLevel = 1;
                    for (int i = 0; i < data.levels.Count; i++)
                    {
                        if (data.levels[i].level > nbLevel)
                        {
                            nbLevel = data.levels[i].level;
                        }
                    }
                    // The array is sized by the highest level number, not by the count of entries,
                    // so gaps are possible.
                    result.level = new Renvevo.Achievement.AchievementLevel[nbLevel];
                    for (int i = 0; i < data.levels.Count; i++)
                    {
                        // Level n is stored at index n-1, so levels 1 and 3 give an array of
                        // length 3 whose slot 1 stays null; a duplicate level overwrites the
                        // earlier one, and a level of 0 indexes -1 and throws.
                        result.level[data.levels[i].level-1] = AchievementLevel.Convert(data.levels[i]);
                    }

                    return result;
                }
                /// <summary>
                /// The output array keeps the order of the input list, one Achievement per Data.
                /// </summary>
                public static Renvevo.Achievement.Achievement[] ConvertList(List<Data> dataList)
                {
                    Renvevo.Achievement.Achievement[] result = new Renvevo.Achievement.Achievement[dataList.Count];
                    for (int i = 0; i < dataList.Count; i++)
                    {
                        result[i] = Convert(dataList[i]);
                    }
                    return result;
                }

                public class AchievementLevel
                {
                    public int api_InfoAchievement_idInfoAchievement;
                    public int level;
                    public string name;
                    public float conditionValue;

                    public int api_InfoChest_idInfoChest;


                    public AchievementLevel() { }

                    /// <summary>
                    /// Reads level, name, conditionValue and the chest id from the JSON; the owning
                    /// achievement id field is not filled here.
                    /// </summary>
                    public static AchievementLevel Load(JsonData json)
                    {
                        AchievementLevel result = new AchievementLevel();
                        result.level= Tools.getJsonInt(json, "level");
                        result.name = Tools.getJsonString(json, "name");
                        result.conditionValue = Tools.getJsonFloat(json, "conditionValue");
                        result.api_InfoChest_idInfoChest = Tools.getJsonInt(json, "apiInfoChestIdInfoChest");
                        return result;
                    }
                    public static Renvevo.Achievement.AchievementLevel Convert(AchievementLevel data)
                    {
                        Renvevo.Achievement.AchievementLevel result = new Renvevo.Achievement.AchievementLevel();
                        result.conditionValue = data.conditionValue;
                        result.title = data.name;
                        // The description is the name with "Desc" appended, so a name of "first"
                        // gives "firstDesc".
                        result.description = data.name + "Desc";
                        return result;
                    }
                }
            }

		}
      


		// Chests
		private static class Chest
		{
			/// <summary>
			/// Parses the "ApiChest" object, converts it to a Shop.Chest, merges its customizations
			/// into the user's list, then calls back with the chest.
			/// </summary>
			private static void CallbackDefault(HTTPResponse response, Callback callback, int errorCode = -1)
			{
				if (response == null)
				{
					callback(null, -1);
					return;
				}

				JsonData json = JsonMapper.ToObject(response.DataAsText);
				JsonData jsonChest = json["ApiChest"];
				Data data = Data.Load(jsonChest);
				// The conversion must finish before the loop below, because the loop reads the
				// converted customizationObjects.
				Renvevo.Shop.Chest chest = Data.Convert(data);
				// The customizations the chest gives are owned at once.
				foreach (CustomizationObject custo in chest.customizationObjects)
				{
					Customization.Data.AddIfAbsent(Main.UserData.customizationObjects, custo);
				}
				callback(chest, -1);
                // The profile reload is requested only after the caller's callback has run, so the
                // callback sees the merged customizations but not the reloaded profile.
                Main.LoadProfile(null);
			}


			public static void OpenChest(string token, string IDinfoChest, string hardCurrency, Callback callback)
			{
                var param = new Dictionary<string, string>() {{ "IdInfoChest", IDinfoChest }, { "HardCurrency", hardCurrency } };
				// Sent as PATCH to ApiChests with the chest id and hard currency as string
				// parameters.
				CreateHTTPRequest(param, token, "ApiChests", "openABuyableChestWithHardTransfer", HTTPMethods.Patch, CallbackDefault, callback);
			}


			/// <summary>
			/// Server form of an opened chest; createDate is not read by Load.
			/// </summary>
			public class Data
			{
				public int idChest;
				public string IDUser;
				public string keyName;
				public int softCurrency;
				public int hardCurrency;
				public int xp;
				public DateTime createDate;
				public List<Customization.Data> customizationObjects;
				public List<Data.Element> elements;

				public Data() { }

				/// <summary>
				/// Currency, xp and ids come from flat fields, while customizations and elements
				/// come from the "newCustomizations" and "ApiChestElement" arrays.
				/// </summary>
				public static Data Load(JsonData json)
				{
					Data result = new Data();
					result.idChest = Tools.getJsonInt(json, "idChest");
					result.IDUser = Tools.getJsonString(json, "api_User_idUser");
					result.keyName = Tools.getJsonString(json, "keyName");
					result.softCurrency = Tools.getJsonInt(json, "softCurrency");
					result.hardCurrency = Tools.getJsonInt(json, "hardCurrency");
					result.xp = Tools.getJsonInt(json, "xp");

					result.customizationObjects = new List<Customization.Data>();
					for (int i = 0; i < json["newCustomizations"].Count; i++)
					{
						result.customizationObjects.Add(Customization.Data.Load(json["newCustomizations"][i]));
					}
					result.elements = new List<Data.Element>();
					for (int i = 0; i < json["ApiChestElement"].Count; i++)
					{
						result.elements.Add(Data.Element.Load(json["ApiChestElement"][i]));
					}
					return result;
				}

				/// <summary>
				/// Copies the scalar fields one to one and converts both lists entry by entry,
				/// keeping their order.
				/// </summary>
				public static Renvevo.Shop.Chest Convert(Data data)
				{
					Renvevo.Shop.Chest result = new Renvevo.Shop.Chest();
					result.ID = data.idChest;
					result.IDUser = data.IDUser;
					result.keyName = data.keyName;
					result.softCurrency = data.softCurrency;
					result.hardCurrency = data.hardCurrency;
					result.xp = data.xp;

					result.customizationObjects = new List<CustomizationObject>();
					for (int i = 0; i < data.customizationObjects.Count; i++)
					{
						result.customizationObjects.Add( Customization.Data.Convert(data.customizationObjects[i]) );
					}
					result.elements = new List<Renvevo.Shop.Chest.Element>();
					for (int i = 0; i < data.elements.Count; i++)
					{
						result.elements.Add(Data.Element.Convert(data.elements[i]));
					}
					return result;
				}

					
				/// <summary>
				/// One chest element as sent by the server, with its chest id, element info id and
				/// quantity.
				/// </summary>
				public class Element
				{
					public int idChestElement;
					public int api_Chest_idChest;
					public int api_infoElement_idInfoElement;
					public int quantity;

					public Element() { }

					public static Data.Element Load(JsonData json)
					{
						Data.Element result = new Data.Element();
						result.idChestElement = Tools.getJsonInt(json, "idChestElement");
						// These keys are camel-cased, unlike "api_User_idUser", which Data.Load
						// reads for the user id.
						result.api_Chest_idChest = Tools.getJsonInt(json, "apiChestIdChest");
						result.api_infoElement_idInfoElement = Tools.getJsonInt(json, "apiInfoElementIdInfoElement");
						result.quantity = Tools.getJsonInt(json, "quantity");
						return result;
					}

					public static Renvevo.Shop.Chest.Element Convert(Data.Element data)
					{
						// Convert copies all four fields unchanged into the Shop.Chest.Element
						// type.
						Renvevo.Shop.Chest.Element result = new Renvevo.Shop.Chest.Element();
						result.idChestElement = data.idChestElement;
						result.api_Chest_idChest = data.api_Chest_idChest;
						result.api_infoElement_idInfoElement = data.api_infoElement_idInfoElement;
						result.quantity = data.quantity;
						return result;
					}
				}
			}
		}

		private static partial class ChestReference
		{
			private static void CallbackDefault(HTTPResponse response, Callback callback, int errorCode = -1)
			{
				if (response == null)
				{
					callback(null, -1);
					return;
				}

				// Unlike the other handlers, this one checks for the array's key before indexing
				// it.
				JsonData json = JsonMapper.ToObject(response.DataAsText);
				// A reply with no "ApiInfoChest" key gives the caller null.
				if (!json.Keys.Contains("ApiInfoChest"))
					callback(null, errorCode);
				else
				{
					JsonData jsonAll = json["ApiInfoChest"];
					List<Data> result = new List<Data>();

					for (int i = 0; i < jsonAll.Count; i++)
					{
						result.Add(Data.Load(jsonAll[i]));
					}
					// The converted list is turned into an array, so the caller receives a
					// Shop.Chest array rather than a list.
					callback(ChestReference.Data.ConvertList(result).ToArray(), -1);
				}
			}


			public static void LoadAllChests(string token, Callback callback)
			{
				// Passes a null parameter dictionary, whereas LoadAllCustomizations passes an
				// empty one.
				CreateHTTPRequest(null, token, "ApiInfoChests", "getAllInfoChest", HTTPMethods.Get, CallbackDefault, callback);
			}
		}
    }
}
