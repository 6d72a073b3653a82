/*
 * Sends the game's level and mission requests to a web API and turns the JSON replies into objects
 * for the caller. Each public method fills a dictionary of string parameters and starts a request.
 * It names the endpoint by a category and a method name, either through a UriFactory built with
 * the token or by passing both names to CreateHTTPRequest. The request pairs one of the private
 * reply handlers with the caller's callback. The handler parses the body with LitJson and calls
 * the callback with a result object and an int, where -1 goes with every non-null response. A null
 * response yields a null result, and the mission-finish handler also writes into shared user and
 * level state before calling back.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Globalization;
using BestHTTP;
using Renvevo.Api.Utilities;
using Renvevo.Utilities;
using UnityEngine;
using System.Linq;

namespace Renvevo.Api
{
    public static partial class ApiConnection
    {
        private static partial class Level
        {
            /// <summary>
            /// Asks the server for a new empty level at the given map slot and universe. The reply
            /// goes through CallbackDefault, so the caller receives a converted level when the body
            /// carries ApiLevelData.
            /// </summary>
            public static void Create(string token, string userID, int mapIndex, int universe, ApiConnection.Callback callback)
            {
                // Every value travels as a string; ints are formatted with ToString, so mapIndex 3
                // becomes "3".
                Dictionary<string, string> _params = new Dictionary<string, string>
                {{"IdUser", userID},{"MapIndex", mapIndex.ToString()},{"Universe", universe.ToString()}};
                // The factory gets the token plus a category and a method name, and GetUri
                // produces the endpoint from them. The same pattern repeats in each method here
                // that builds its own Uri, except PlayAsGuest, which sets no token.
                Uri uri = new UriFactory
                {
                    token = token,
                    category = "ApiLevelData",
                    method = "createVoidLevelOnTheMap"
                }.GetUri();

                // The instance is not kept in a variable; CallbackDefault is paired with the
                // caller's callback and receives the response.
                new HTTPRequestInstance(_params, uri, HTTPMethods.Post, CallbackDefault, callback);
            }

            /// <summary>
            /// Shared parser for most level requests. It looks for a single level under
            /// "ApiLevelData" or an array under "ApiLevelsData", first at the top level of the body
            /// and then inside a "Result" object. It calls back with a converted level, a converted
            /// list, or null when neither key is found. For example, a body
            /// {"Result":{"ApiLevelsData":[a,b]}} skips the first two branches, enters the Result
            /// branch and yields a list of two.
            /// </summary>
            private static void CallbackDefault(HTTPResponse response, Callback callback, int errorCode = -1)
            {
                // No response at all gives a null result with code 1, while the other handlers in
                // this class pass -1 on a null response.
                if (response == null)
                {
                    callback(null, 1);
                    return;
                }
                // Key order matters: a body with both a top-level ApiLevelData and a Result only
                // reaches the first branch.
                JsonData json = JsonMapper.ToObject(response.DataAsText);

                if (json.Keys.Contains("ApiLevelData"))
                {
                    // Load reads the raw JSON node into Data, and Convert produces the value
                    // passed to the callback.
                    var ApiLevelData = ApiConnection.Level.Data.Load(json["ApiLevelData"]);
                    callback(Data.Convert(ApiLevelData), -1);
                }
                else if (json.Keys.Contains("ApiLevelsData"))
                {
                    var levelData = json["ApiLevelsData"];

                    // The whole body is logged through the ServerDebug singleton before the list
                    // is built.
                    Singleton<ServerDebug>.Instance.Print(json, ServerDebug.LogType.LOG);

                    List<Data> dataList = new List<Data>();
                    // Entries are loaded in array order, so the list keeps the server's order; an
                    // empty array gives an empty list, not null.
                    for (int i = 0; i < levelData.Count; i++)
                    {
                        dataList.Add(Data.Load(levelData[i]));
                    }

                    // ConvertList gets false here, while CallbackLoadMission passes true for its
                    // mission lists.
                    callback(Data.ConvertList(dataList, false), -1);
                }
                else if (json.Keys.Contains("Result"))
                {
                    // The same two keys as above are checked one level down, for replies wrapped
                    // in Result.
                    var result = json["Result"];
                    if (result.Keys.Contains("ApiLevelData"))
                    {
                        var ApiLevelData = ApiConnection.Level.Data.Load(result["ApiLevelData"]);
                        callback(Data.Convert(ApiLevelData), -1);
                    }
                    else if (result.Keys.Contains("ApiLevelsData"))
                    {
                        var levelData = result["ApiLevelsData"];

                        // Here the Result object, not the whole body, is logged.
                        Singleton<ServerDebug>.Instance.Print(result, ServerDebug.LogType.LOG);

                        List<Data> dataList = new List<Data>();
                        for (int i = 0; i < levelData.Count; i++)
                        {
                            dataList.Add(Data.Load(levelData[i]));
                        }

                        callback(Data.ConvertList(dataList, false), -1);
                    }
                    else
                    {
                        // A Result holding neither key still ends with a callback: null result
                        // with code -1.
                        callback(null, -1);
                    }
                }
                else
                {
                    // Any other body shape also ends as a null result with -1.
                    callback(null, -1);
                }
            }

            /// <summary>
            /// Parser for mission loads. "Result" is either a single object holding ApiLevelData
            /// and ApiMission, giving one converted level, or an array of such objects, giving a
            /// converted list. In both shapes each level gets its mission attached by
            /// Data.LoadMission and, when present, a score.
            /// </summary>
            private static void CallbackLoadMission(HTTPResponse response, Callback callback, int errorCode = -1)
            {
                if (response == null)
                {
                    callback(null, -1);
                    return;
                }

                JsonData json = JsonMapper.ToObject(response.DataAsText);
                // Result is read without a check, so the body must carry it.
                JsonData res = json["Result"];

                // Only the array branch fills this list.
                List<Data> dataList = new List<Data>();
                if (!res.IsArray)
                {
                    // json["Result"] is the same node as res; LoadMission receives false here and
                    // true in the array branch.
                    Data ApiLevelData = Data.Load(json["Result"]["ApiLevelData"]);
                    Data.LoadMission(ApiLevelData, json["Result"]["ApiMission"], false);
                    // The score is optional here: jsonContainAndNotNull guards the lookup, so a
                    // missing or null score leaves the score field untouched.
                    if (Tools.jsonContainAndNotNull(json["Result"], "ApilevelScore"))
                        ApiLevelData.score = Data.Score.Load(json["Result"]["ApilevelScore"]);
                    callback(Data.Convert(ApiLevelData), -1);
                }
                else
                {
                    // Each element is added and then updated through dataList[i]; exactly one Data
                    // is added per iteration, so index i always names the element just added.
                    for (int i = 0; i < res.Count; i++)
                    {
                        dataList.Add(Data.Load(res[i]["ApiLevelData"]));
                        Data.LoadMission(dataList[i], res[i]["ApiMission"], true);
                        // In the array shape the score is read whenever the key exists, using a
                        // plain Keys.Contains check.
                        if (res[i].Keys.Contains("ApiLevelScore"))
                            dataList[i].score = Data.Score.Load(res[i]["ApiLevelScore"]);
                    }

                    // ConvertList gets true for mission lists, where CallbackDefault passes false.
                    callback(Data.ConvertList(dataList, true), -1);
                }
            }

            /// <summary>
            /// Handles the reply to MissionFinish by writing results into global state rather than
            /// passing them on. User statistics go to Main.UserData, and the level score and
            /// soft-currency reward go to Settings.levelData. The caller only receives true, so it
            /// must read those fields afterwards.
            /// </summary>
            private static void CallbackFinishMission(HTTPResponse response, Callback callback, int errorCode = -1)
            {
                if (response == null)
                {
                    callback(null, -1);
                    return;
                }
                JsonData json = JsonMapper.ToObject(response.DataAsText);
                // The body must hold Result with ApiUserStat, ApiLevelScore and a rewards array
                // whose first element has softCurrency; none of these lookups is guarded.
                Main.UserData.statistics = User.Data.Stat.Convert(User.Data.Stat.Load(json["Result"]["ApiUserStat"]));
                // Score and reward land on whatever level Settings.levelData holds when the reply
                // arrives.
                Settings.levelData.score = Data.Score.Convert(Data.Score.Load(json["Result"]["ApiLevelScore"]), false);
                // Only the first entry of rewards is read; for rewards [{"softCurrency":50},{...}]
                // softReward becomes 50.
                Settings.levelData.softReward = Tools.getJsonInt(json["Result"]["rewards"][0], "softCurrency");

                callback(true, -1);
            }

            /// <summary>
            /// Reports success for any non-null response without reading the body, so whatever the
            /// body holds, the callback gets true.
            /// </summary>
            private static void CallbackDelete(HTTPResponse response, Callback callback, int errorCode = -1)
            {
                if (response == null)
                {
                    callback(null, -1);
                    return;
                }
                callback(true, -1);
            }

            /// <summary>
            /// Reads a user profile from Result.ApiUserData or, when Result is absent or null, from
            /// a top-level ApiUserData, and calls back with the converted profile.
            /// </summary>
            private static void CallbackUserProfile(HTTPResponse response, Callback callback, int errorCode = -1)
            {
                if (response == null)
                {
                    callback(null, -1);
                    return;
                }
                JsonData json = JsonMapper.ToObject(response.DataAsText);

                User.Data.Profile userProfile;
                JsonData jsonData;
                // jsonContainAndNotNull means a "Result" key holding null also falls through to
                // the top-level branch.
                if (Tools.jsonContainAndNotNull(json, "Result"))
                {
                    jsonData = json["Result"]["ApiUserData"];
                }
                else
                {
                    jsonData = json["ApiUserData"];
                }
                userProfile = User.Data.Profile.Load(jsonData);
                
                // The full reply is written to the Unity log on every call.
                Debug.Log(json.ToString());
                callback(User.Data.Profile.Convert(userProfile), -1);
            }

            /// <summary>
            /// Used by Succeed. Reads profile and stats from the same place, Result or top level,
            /// and packs both converted values into a new UserData for the callback.
            /// </summary>
            private static void CallbackUserProfileAndStatistics(HTTPResponse response, Callback callback, int errorCode = -1)
            {
                if (response == null)
                {
                    callback(null, -1);
                    return;
                }

                JsonData json = JsonMapper.ToObject(response.DataAsText);

                User.Data.Profile userProfile;
                User.Data.Stat userStat;

                JsonData jsonDataProfile;
                JsonData jsonDataStats;

                // Tools.jsonContainAndNotNull is used here as in CallbackUserProfile, so the two
                // callbacks handle a missing "Result" key the same way.
                if (Tools.jsonContainAndNotNull(json, "Result"))
                {
                    jsonDataProfile = json["Result"]["ApiUserData"];
                    jsonDataStats = json["Result"]["ApiUserStat"];
                }
                else
                {
                    jsonDataProfile = json["ApiUserData"];
                    jsonDataStats = json["ApiUserStat"];
                }
                
                // Both keys must exist in the chosen object; neither lookup is guarded.
                userProfile = User.Data.Profile.Load(jsonDataProfile);
                userStat = User.Data.Stat.Load(jsonDataStats);

                // A fresh UserData is built and handed to the caller; Main.UserData is not touched
                // here, unlike in CallbackFinishMission.
                UserData userdata = new UserData();
                userdata.profile = User.Data.Profile.Convert(userProfile);
                userdata.statistics = User.Data.Stat.Convert(userStat);

                callback(userdata, -1);
            }

            /// <summary>
            /// Same behaviour as CallbackDelete: true for any non-null response, null otherwise.
            /// Rate and MissionEditInventory use it.
            /// </summary>
            private static void CallbackBool(HTTPResponse response, Callback callback, int errorCode = -1)
            {
                if (response == null)
                {
                    callback(null, -1);
                    return;
                }

                callback(true, -1);
            }

            /// <summary>
            /// Reads a top-level "hasPlay" field and calls back true only when it equals the exact
            /// string "true".
            /// </summary>
            private static void CallbackBoolServer(HTTPResponse response, Callback callback, int errorCode = -1)
            {
                if (response == null)
                {
                    callback(null, -1);
                    return;
                }
                
                JsonData json = JsonMapper.ToObject(response.DataAsText);
                string hasPlay = Tools.getJsonString(json, "hasPlay");
                // The comparison is exact, so "True" or "1" give false, just as "false" does.
                if (hasPlay == "true")
                {
                    callback(true, -1);
                }
                else
                {
                    callback(false, -1);
                }
            }
            
            /// <summary>
            /// Fetches one level by id with GET; the reply is parsed by CallbackDefault.
            /// </summary>
            public static void Load(string token, int iD, ApiConnection.Callback callback)
            {
                Dictionary<string, string> _params = new Dictionary<string, string> {{"IdLevelData", iD.ToString()}};
                Uri uri = new UriFactory
                {
                    token = token,
                    category = "ApiLevelData",
                    method = "getOneLevelDataInfo"
                }.GetUri();

                new HTTPRequestInstance(_params, uri, HTTPMethods.Get, CallbackDefault, callback);
            }

            /// <summary>
            /// Sends the level's variables string as given, under LevelVariables, with PATCH; the
            /// string is not encoded or checked here.
            /// </summary>
            public static void UpdateVariables(string token, int iD, string variables, ApiConnection.Callback callback)
            {
                Dictionary<string, string> _params = new Dictionary<string, string>
                {{"IdLevelData", iD.ToString()},{"LevelVariables", variables}};
                Uri uri = new UriFactory
                {
                    token = token,
                    category = "ApiLevelDataLevelContents",
                    method = "patchLevelVariables"
                }.GetUri();

                new HTTPRequestInstance(_params, uri, HTTPMethods.Patch, CallbackDefault, callback);
            }

            /// <summary>
            /// Lists the preview levels of one user; CallbackDefault yields a list when the body
            /// has ApiLevelsData.
            /// </summary>
            public static void LoadAllPreview(string token, string userID, ApiConnection.Callback callback)
            {
                Dictionary<string, string> _params = new Dictionary<string, string> {{"IdUser", userID}};
                Uri uri = new UriFactory
                {
                    token = token,
                    category = "ApiLevelData",
                    method = "getUserLevelPreview"
                }.GetUri();

                new HTTPRequestInstance(_params, uri, HTTPMethods.Get, CallbackDefault, callback);
            }

            /// <summary>
            /// Publishes a level under the given name via PATCH.
            /// </summary>
            public static void Publish(string token, int iD, string name, ApiConnection.Callback callback)
            {
                Dictionary<string, string> _params = new Dictionary<string, string>
                {{"IdLevelData", iD.ToString()},{"Name", name}};
                Uri uri = new UriFactory
                {
                    token = token,
                    category = "ApiLevelData",
                    method = "publishLevel"
                }.GetUri();

                new HTTPRequestInstance(_params, uri, HTTPMethods.Patch, CallbackDefault, callback);
            }

            /// <summary>
            /// Pages through published levels. day, page and count go out as Day, Page and Limit;
            /// the four LoadCommunityBy methods that follow differ from this one only in the method
            /// name sent.
            /// </summary>
            public static void LoadCommunityByDate(string token, int day, int page, int count, ApiConnection.Callback callback)
            {
                Dictionary<string, string> _params = new Dictionary<string, string> {{"Day", day.ToString()},
                                                                                     {"Page", page.ToString()},
                                                                                     {"Limit", count.ToString()}};
                Uri uri = new UriFactory
                {
                    token = token,
                    category = "ApiLevelData",
                    method = "getPublishLevelPreviewByCreateDate"
                }.GetUri();

                new HTTPRequestInstance(_params, uri, HTTPMethods.Get, CallbackDefault, callback);
            }

            /// <summary>
            /// Same parameters as LoadCommunityByDate, sent to the popularity endpoint.
            /// </summary>
            public static void LoadCommunityByPopularity(string token, int day, int page, int count, ApiConnection.Callback callback)
            {
                Dictionary<string, string> _params = new Dictionary<string, string> {{"Day", day.ToString()},
                                                                                     {"Page", page.ToString()},
                                                                                     {"Limit", count.ToString()}};
                Uri uri = new UriFactory
                {
                    token = token,
                    category = "ApiLevelData",
                    method = "getPublishLevelPreviewByPopularity"
                }.GetUri();

                new HTTPRequestInstance(_params, uri, HTTPMethods.Get, CallbackDefault, callback);
            }

            /// <summary>
            /// Same parameters as LoadCommunityByDate, sent to the difficulty endpoint.
            /// </summary>
            public static void LoadCommunityByDifficulty(string token, int day, int page, int count, ApiConnection.Callback callback)
            {
                Dictionary<string, string> _params = new Dictionary<string, string> {{"Day", day.ToString()},
                                                                                     {"Page", page.ToString()},
                                                                                     {"Limit", count.ToString()}};
                Uri uri = new UriFactory
                {
                    token = token,
                    category = "ApiLevelData",
                    method = "getPublishLevelPreviewByDifficulty"
                }.GetUri();

                new HTTPRequestInstance(_params, uri, HTTPMethods.Get, CallbackDefault, callback);
            }

            /// <summary>
            /// Same parameters as LoadCommunityByDate, sent to the featured endpoint.
            /// </summary>
            public static void LoadCommunityByFeatured(string token, int day, int page, int count, ApiConnection.Callback callback)
            {
                Dictionary<string, string> _params = new Dictionary<string, string> {{"Day", day.ToString()},
                                                                                     {"Page", page.ToString()},
                                                                                     {"Limit", count.ToString()}};
                Uri uri = new UriFactory
                {
                    token = token,
                    category = "ApiLevelData",
                    method = "getPublishLevelPreviewFeatured"
                }.GetUri();

                new HTTPRequestInstance(_params, uri, HTTPMethods.Get, CallbackDefault, callback);
            }

            /// <summary>
            /// Same parameters as LoadCommunityByDate, sent to the bookmark endpoint.
            /// </summary>
            public static void LoadCommunityByBookmark(string token, int day, int page, int count, ApiConnection.Callback callback)
            {
                Dictionary<string, string> _params = new Dictionary<string, string> {{"Day", day.ToString()},
                                                                                     {"Page", page.ToString()},
                                                                                     {"Limit", count.ToString()}};
                Uri uri = new UriFactory
                {
                    token = token,
                    category = "ApiLevelData",
                    method = "getPublishLevelPreviewBookMark"
                }.GetUri();

                new HTTPRequestInstance(_params, uri, HTTPMethods.Get, CallbackDefault, callback);
            }

            /// <summary>
            /// Search sends no day, and name is sent as Keyword. Calling ToString on name throws
            /// NullReferenceException when name is null, so callers must pass a string, possibly
            /// empty.
            /// </summary>
            public static void LoadCommunityBySearch(string token, int page, int count, string name, ApiConnection.Callback callback)
            {
                Dictionary<string, string> _params = new Dictionary<string, string> {{"Page", page.ToString()},
                                                                                     {"Limit", count.ToString()},
                                                                                     {"Keyword", (name).ToString()}};
                Uri uri = new UriFactory
                {
                    token = token,
                    category = "ApiLevelData",
                    method = "getPublishLevelPreviewBySearchBar"
                }.GetUri();

                new HTTPRequestInstance(_params, uri, HTTPMethods.Get, CallbackDefault, callback);
            }

            /// <summary>
            /// Starts play of a level. IdUserShare is added only when userId is non-null, so a null
            /// userId sends just IdLevelData.
            /// </summary>
            public static void Play(string token, int iD, string userId, ApiConnection.Callback callback)
            {
                Dictionary<string, string> _params = new Dictionary<string, string> {{"IdLevelData", iD.ToString()}};
                if (userId != null)
                {
                    _params.Add("IdUserShare", userId);
                }
                Uri uri = new UriFactory
                {
                    token = token,
                    category = "APILevelScores",
                    method = "play"
                }.GetUri();

                new HTTPRequestInstance(_params, uri, HTTPMethods.Get, CallbackDefault, callback);
            }
            
            /// <summary>
            /// Guest version of Play: the UriFactory gets no token, and the parameters otherwise
            /// match Play.
            /// </summary>
            public static void PlayAsGuest(int iD, string userId, ApiConnection.Callback callback)
            {
                Dictionary<string, string> _params = new Dictionary<string, string> {{"IdLevelData", iD.ToString()}};
                if (userId != null)
                {
                    _params.Add("IdUserShare", userId);
                }
                Uri uri = new UriFactory
                {
                    category = "APILevelScores",
                    method = "playAsGuest"
                }.GetUri();

                new HTTPRequestInstance(_params, uri, HTTPMethods.Get, CallbackDefault, callback);
            }

            /// <summary>
            /// Asks for a personal copy of level iD via POST, sending MapIndex along with it.
            /// </summary>
            public static void Download(string token, int iD, int mapIndex, ApiConnection.Callback callback)
            {
                Dictionary<string, string> _params = new Dictionary<string, string> {{"IdLevelData", iD.ToString()},
                                                                                     {"MapIndex", mapIndex.ToString()}};
                Uri uri = new UriFactory
                {
                    token = token,
                    category = "ApiLevelData",
                    method = "makePersonalCopy"
                }.GetUri();

                new HTTPRequestInstance(_params, uri, HTTPMethods.Post, CallbackDefault, callback);
            }

            /// <summary>
            /// timeSec is sent with a '.' decimal separator whatever the device's locale. The reply
            /// carries both profile and stats, which is why CallbackUserProfileAndStatistics is used.
            /// </summary>
            public static void Succeed(string token, int iD, int score, float timeSec, ApiConnection.Callback callback)
            {
                // Score is an int, so its ToString needs no culture; only Time needs
                // InvariantCulture. For example, 12.5f is sent as "12.5" even where the locale
                // would write "12,5".
                Dictionary<string, string> _params = new Dictionary<string, string> {{"IdLevelData", iD.ToString()},
                                                                                     {"Score", score.ToString()},
                                                                                     {"Time", timeSec.ToString(CultureInfo.InvariantCulture)}};
                Uri uri = new UriFactory
                {
                    token = token,
                    category = "APILevelScores",
                    method = "levelSucceed"
                }.GetUri();

                new HTTPRequestInstance(_params, uri, HTTPMethods.Patch, CallbackUserProfileAndStatistics, callback);
            }

            /// <summary>
            /// Sends a fun grade for a level; CallbackBool ignores the body, so the caller learns
            /// only whether a response arrived.
            /// </summary>
            public static void Rate(string token, int iD, int grade, ApiConnection.Callback callback)
            {
                Dictionary<string, string> _params = new Dictionary<string, string> {{"IdLevelData", iD.ToString()},
                                                                                     {"FunGrade", grade.ToString()}};
                Uri uri = new UriFactory
                {
                    token = token,
                    category = "APILevelScores",
                    method = "giveAFunGradeToALevel"
                }.GetUri();

                new HTTPRequestInstance(_params, uri, HTTPMethods.Patch, CallbackBool, callback);
            }

            /// <summary>
            /// Creates an empty mission on the chosen level. CreateHTTPRequest is given the
            /// category and method name directly instead of a prebuilt Uri.
            /// </summary>
            public static void MissionCreate(string token, string userID, int iD, ApiConnection.Callback callback)
            {
                Dictionary<string, string> _params = new Dictionary<string, string>
                {{"ChosenLevelId", iD.ToString()}, {"IdLevelDesigner", userID}};

                CreateHTTPRequest(_params, token, "ApiLevelData", "createVoidMissionLevel", HTTPMethods.Post, CallbackDefault, callback);
            }

            /// <summary>
            /// actionsEnabled must have at least seven entries, read by position: 0 Jetpack, 1
            /// Dash, 2 Melee, 3 Shoot, 4 Move, 5 Jump, 6 CenterCameraActive. A shorter array throws
            /// IndexOutOfRangeException before any request is made, and extra entries are ignored.
            /// </summary>
            public static void MissionPlayerAction(string token, int iD, int[] actionsEnabled, ApiConnection.Callback callback)
            {
                Dictionary<string, string> _params = new Dictionary<string, string>

                {{"IdMission", iD.ToString()}, {"Jetpack", actionsEnabled[0].ToString()},
                {"Dash", actionsEnabled[1].ToString()}, {"Melee", actionsEnabled[2].ToString()},
                {"Shoot", actionsEnabled[3].ToString()}, {"Move", actionsEnabled[4].ToString()},
                {"Jump", actionsEnabled[5].ToString()},{"CenterCameraActive", actionsEnabled[6].ToString()}};

                CreateHTTPRequest(_params, token, "ApiMissions", "patchMission", HTTPMethods.Patch, CallbackDefault, callback);
            }

            /// <summary>
            /// Uses the same patchMission endpoint as MissionPlayerAction, MissionUpdateSettings
            /// and MissionUpdateIndex; only the set of parameters differs, here MissionData.
            /// </summary>
            public static void MissionUpdateData(string token, int iD, string data, ApiConnection.Callback callback)
            {
                Dictionary<string, string > _params = new Dictionary<string, string>
                {{"IdMission", iD.ToString()}, {"MissionData", data}};

                CreateHTTPRequest(_params, token, "ApiMissions", "patchMission", HTTPMethods.Patch, CallbackDefault, callback);
            }

            /// <summary>
            /// nbStarsRequired is sent as NbStarToUnblock alongside the two block limits.
            /// </summary>
            public static void MissionUpdateSettings(string token, int iD, int blockLimit2, int blockLimit3, int nbStarsRequired, ApiConnection.Callback callback)
            {
                Dictionary<string, string> _params = new Dictionary<string, string>
                {{"IdMission", iD.ToString()}, {"BlockLimit2", blockLimit2.ToString()},
                {"BlockLimit3", blockLimit3.ToString()}, {"NbStarToUnblock", nbStarsRequired.ToString()}};

                CreateHTTPRequest(_params, token, "ApiMissions", "patchMission" , HTTPMethods.Patch, CallbackDefault, callback);
            }

            /// <summary>
            /// Map and island indices also go to patchMission, with IdMission.
            /// </summary>
            public static void MissionUpdateIndex(string token, int iD, int mapIndex, int islandIndex, ApiConnection.Callback callback)
            {
                Dictionary<string, string> _params = new Dictionary<string, string>
                {{"IdMission", iD.ToString()}, {"MapIndex", mapIndex.ToString()}, {"IslandIndex", islandIndex.ToString()}};


                CreateHTTPRequest(_params, token, "ApiMissions", "patchMission" , HTTPMethods.Patch, CallbackDefault, callback);
            }

            /// <summary>
            /// Sends a quantity for one code block of a mission with POST; the reply goes through
            /// CallbackDefault.
            /// </summary>
            public static void MissionEditBlockWhiteList(string token, int iD, int iDCodeBlock, int count, ApiConnection.Callback callback)
            {
                Dictionary<string, string> _params = new Dictionary<string, string>
                {{"IdMission", iD.ToString()}, {"IdCodeBlock", iDCodeBlock.ToString()},
                {"Quantity", count.ToString()}};

                CreateHTTPRequest(_params, token, "ApiMissionCodeBlockAuthorizeds", "patchMissionCodeBlockAuthorized" , HTTPMethods.Post, CallbackDefault, callback);
            }

            /// <summary>
            /// Like MissionEditBlockWhiteList but for an inventory element, and parsed by
            /// CallbackBool, so only true or null comes back.
            /// </summary>
            public static void MissionEditInventory(string token, int iD, int iDInfoElement, int count, ApiConnection.Callback callback)
            {
                Dictionary<string, string> _params = new Dictionary<string, string>
                {{"IdMission", iD.ToString()}, {"IdInfoElement", iDInfoElement.ToString()},
                {"Quantity", count.ToString()}};

                CreateHTTPRequest(_params, token, "ApiMissionInventories", "patchMissionElementInventory", HTTPMethods.Post, CallbackBool, callback);
            }

            /// <summary>
            /// Sends an empty parameter set; CallbackLoadMission returns a list when Result is an
            /// array.
            /// </summary>
            public static void MissionLoadAllPreview(string token, ApiConnection.Callback callback)
            {
                Dictionary<string, string> _params = new Dictionary<string, string>();

                CreateHTTPRequest(_params, token, "ApiMissions", "findAllMissionPreview", HTTPMethods.Get, CallbackLoadMission, callback);
            }

            public static void LoadMissionOfDay(string token, ApiConnection.Callback callback)
            {
                // inMostRecent is fixed at 100 here, so callers cannot change it.
                int recent = 100;
                Dictionary<string, string> _params = new Dictionary<string, string>
                {{"inMostRecent", recent.ToString()}};
                Uri uri = new UriFactory
                {
                    token = token,
                    category = "ApiLevelData",
                    method = "getPublishLevelPreviewOfTheDay"
                }.GetUri();

                new HTTPRequestInstance(_params, uri, HTTPMethods.Get, CallbackDefault, callback);
            }
            
            /// <summary>
            /// ID is sent as IdLevelData, and the reply is parsed by CallbackDefault.
            /// </summary>
            public static void RewardMissionOfDay(string token, int ID, ApiConnection.Callback callback)
            {
                int idLevelData = ID;
                Dictionary<string, string> _params = new Dictionary<string, string>
                {{"IdLevelData", idLevelData.ToString()}};
                Uri uri = new UriFactory
                {
                    token = token,
                    category = "ApiInfoMissionOfDays",
                    method = "acquireCurrencyRewardForMOD"
                }.GetUri();

                new HTTPRequestInstance(_params, uri, HTTPMethods.Patch, CallbackDefault, callback);
            }

            /// <summary>
            /// timer is sent with a '.' decimal separator, like timeSec in Succeed. On success,
            /// CallbackFinishMission overwrites the global stats, score and reward.
            /// </summary>
            public static void MissionFinish(string token, int iD, int nbStars, float timer, int score, ApiConnection.Callback callback)
            {
                // For example, nbStars 3, timer 42.75f and score 1200 go out as Stars "3", Time
                // "42.75" and Score "1200".
                Dictionary<string, string> _params = new Dictionary<string, string>
                {{"IdMission", iD.ToString()}, {"Score", score.ToString()}, {"Time", timer.ToString(CultureInfo.InvariantCulture)}, {"Stars", nbStars.ToString()}};

                CreateHTTPRequest(_params, token, "ApiMissions", "missionSucceed", HTTPMethods.Patch, CallbackFinishMission, callback);
            }

            /// <summary>
            /// Loads a mission to play. CallbackLoadMission handles either shape of Result, so the
            /// caller may get one level or a list.
            /// </summary>
            public static void MissionLoad(string token, int iD, ApiConnection.Callback callback)
            {
                Dictionary<string, string> _params = new Dictionary<string, string> {{"IdMission", iD.ToString()}};

                CreateHTTPRequest(_params, token, "ApiMissions", "playMissionLevel", HTTPMethods.Get, CallbackLoadMission, callback);
            }
        }
    }
}
