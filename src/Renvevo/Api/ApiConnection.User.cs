/*
 * Wraps the user-related server endpoints. Each public method builds a string form and a route
 * made of a category, a method name and, when needed, a token. It sends the request either through
 * a UriFactory passed to HTTPRequestInstance or through the CreateHTTPRequest helper. It pairs the
 * request with a private Callback* handler, which is later handed the HTTPResponse and the
 * caller's Callback. Most handlers pass (null, -1) when the response is null; otherwise they parse
 * the body with LitJson or SimpleJSON into the nested Data types and convert the result before
 * invoking the caller. Some handlers also overwrite Main.UserData.profile before calling back.
 * Data.Load and Data.Convert turn a server user record into a Data and then into the game's
 * UserData.
 */
using BestHTTP;
using Renvevo.Api.Utilities;
using I2.Loc.SimpleJSON;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Renvevo.Api
{
    public static partial class ApiConnection
    {
        static partial class User
        {
            #region Callback

            /// <summary>
            /// Shared by Register, Login, SteamLogin and MobileLogin. When the body holds an
            /// AccessToken object, its id, userId and register fields become the connection token,
            /// user ID and just-registered flag. When it does not, errorCode is set to 1.
            /// Data.Convert still runs in that case, so the caller receives a UserData with empty
            /// fields plus code 1. The default -1 is the value every success path here reports.
            /// </summary>
            static void CallbackLogin(HTTPResponse response, Callback callback, int errorCode = (-1))
            {
                // A missing response reports the same code, -1, as a success, so callers can only
                // detect this failure by the null first argument.
                if (response == null)
                {
                    callback(null, -1);
                }
                else
                {
                    // LitJson parses the whole body up front; a body that is not valid JSON throws
                    // here instead of reaching the callback.
                    JsonData jsonData = JsonMapper.ToObject(response.DataAsText);
                    Data data = new Data();

                    // Guards the reads below, so a reply without a usable AccessToken object never
                    // indexes into it.
                    if (Renvevo.Utilities.Tools.jsonContainAndNotNull(jsonData, "AccessToken"))
                    {
                        JsonData jsonAccessToken = jsonData["AccessToken"];
                        // The token read from "id" becomes UserData.token through Data.Convert,
                        // and the token-bearing calls further down take a token string.
                        data.connectionToken = Renvevo.Utilities.Tools.getJsonString(jsonAccessToken, "id");
                        data.idUser = Renvevo.Utilities.Tools.getJsonString(jsonAccessToken, "userId");
                        // This is the only place isJustRegister is set; Data.Load never fills it,
                        // so a profile loaded later reports false.
                        data.isJustRegister = Renvevo.Utilities.Tools.getJsonBool(jsonAccessToken, "register");
                    }
                    else
                        errorCode = 1;

                    // A Data built with new Data() has null lists and a null profile and stat, so
                    // Convert skips all of those and only the scalar fields come through.
                    callback(Data.Convert(data), errorCode);
                }
            }

            /// <summary>
            /// The raw HTTPResponse is handed on unparsed, so the caller must check the status or
            /// body itself. The errorCode parameter is ignored.
            /// </summary>
            static void CallbackLogout(HTTPResponse response, Callback callback, int errorCode = (-1))
            {
                if (response == null)
                {
                    callback(null, -1);
                }
                else
                {
                    callback(response, -1);
                }
            }

            /// <summary>
            /// Serves both CheckIfUsernameExist and CheckIfEmailExist; both endpoints reply with a
            /// single Answer field.
            /// </summary>
            static void CallbackCheckEmailOrUsername(HTTPResponse response, Callback callback, int errorCode = (-1))
            {
                if (response == null)
                {
                    callback(null, -1);
                }
                else
                {
                    /// Data parsing
                    JSONNode json = JSON.Parse(response.DataAsText);

                    // The answer reaches the caller as a bool in the first argument, so the caller
                    // has to unpack it from there.
                    callback(json["Answer"].AsBool, -1);
                }
            }

            /// <summary>
            /// Unlike the other handlers, this one has no errorCode parameter. It fills only the
            /// profile part of Data, so the converted UserData has no token, ID or name.
            /// </summary>
            static void CallbackRegister(HTTPResponse response, Callback callback)
            {
                if (response == null)
                {
                    callback(null, -1);
                }
                else
                {
                    /// Data parsing
                    JsonData json = JsonMapper.ToObject(response.DataAsText);
                    // With LitJson, indexing a missing key throws, so the reply must carry
                    // ApiUserData.
                    Data.Profile profile = Data.Profile.Load(json["ApiUserData"]);
                    Data data = new Data()
                    {
                        apiUserData = profile,
                    };

                    callback(Data.Convert(data), -1);
                }
            }

            /// <summary>
            /// The full user record sits under ApiUser; Data.Load reads its profile, stat, role and
            /// lists in one pass.
            /// </summary>
            static void CallbackLoadProfile(HTTPResponse response, Callback callback, int errorCode = (-1))
            {
                if (response == null)
                {
                    callback(null, -1);
                }
                else
                {
                    JsonData jsonData = JsonMapper.ToObject(response.DataAsText);
                    Data data = Data.Load(jsonData["ApiUser"]);

                    callback(Data.Convert(data), -1);
                }
            }

            /// <summary>
            /// Reports true for any non-null response, whatever its status or body says.
            /// </summary>
            static void CallbackSetABTesting(HTTPResponse response, Callback callback, int errorCode = (-1))
            {
                if (response == null)
                    callback(null, -1);
                else
                    callback(true, -1);
            }


            /// <summary>
            /// Like Logout and ResetPwd, this passes the raw response on; the log line only marks
            /// that the handler ran.
            /// </summary>
            static void CallbackGetSharingBox(HTTPResponse response, Callback callback, int errorCode = (-1))
            {
                if (response == null)
                    callback(null, -1);
                else
                {
                    Debug.Log("CallbackGetSharingBox");
                    callback(response, -1);
                }
            }

            /// <summary>
            /// The caller decides from the raw response whether the reset request was accepted.
            /// </summary>
            static void CallbackResetPwd(HTTPResponse response, Callback callback, int errorCode = (-1))
            {
                if (response == null)
                {
                    callback(null, -1);
                }
                else
                {
                    callback(response, -1);
                }
            }

            /// <summary>
            /// The key here is lower-case accessToken, while CallbackLogin reads AccessToken.
            /// LitJson keys are case-sensitive, so the two parsers cannot read each other's
            /// replies. The incoming errorCode is passed through unchanged.
            /// </summary>
            static void CallbackLoadID(HTTPResponse response, Callback callback, int errorCode = (-1))
            {
                if (response == null)
                {
                    callback(null, -1);
                }
                else
                {
                    JsonData json = JsonMapper.ToObject(response.DataAsText);
                    JsonData jsonGetId = json["accessToken"];

                    Data data = new Data()
                    {
                        idUser = Renvevo.Utilities.Tools.getJsonString(jsonGetId, "userId"),
                    };

                    callback(Data.Convert(data), errorCode);
                }
            }

            /// <summary>
            /// Used by TutorialNextStep and TutorialAbort. The new profile is written straight into
            /// Main.UserData.profile and the caller gets null. A caller must therefore read the
            /// updated step from Main.UserData. It cannot tell success from a null response by the
            /// argument, since both give (null, -1).
            /// </summary>
            static void CallbackTutorial(HTTPResponse response, Callback callback, int errorCode = (-1))
            {
                if (response == null)
                {
                    callback(null, -1);
                }
                else
                {
                    JsonData jsonProfile = JsonMapper.ToObject(response.DataAsText);
                    Data.Profile profile = Data.Profile.Load(jsonProfile["ApiUserData"]);
                    // This replaces the whole profile object, so any reference held to the old
                    // Main.UserData.profile no longer reflects the server state.
                    Main.UserData.profile = Data.Profile.Convert(profile);

                    // Logs the step value just stored, read back from the global profile.
                    Debug.LogWarning("CALLBACK INC STEP: " + Main.UserData.profile.adventureTutorialStep);
                    callback(null, -1);
                }
            }

            /// <summary>
            /// Used by TutorialReset. The response is not examined at all, null included, so the
            /// caller always gets null plus the incoming code.
            /// </summary>
            static void CallbackDefault(HTTPResponse response, Callback callback, int errorCode = (-1))
            {
                callback(null, errorCode);
            }

            /// <summary>
            /// The server returns the stat record after the increment under updatedStat; it is
            /// converted with Data.Stat.Convert.
            /// </summary>
            static void CallbackStatistics(HTTPResponse response, Callback callback, int errorCode = (-1))
            {
                if (response == null)
                {
                    callback(null, -1);
                }
                else
                {
                    JsonData jsonData = JsonMapper.ToObject(response.DataAsText);
                    Data.Stat stat = Data.Stat.Load(jsonData["updatedStat"]);

                    callback(Data.Stat.Convert(stat), -1);
                }
            }

            static void CallbackGetAllCreations(HTTPResponse response, Callback callback, int errorCode = (-1))
            {
                if (response == null)
                {
                    callback(null, -1);
                }
            }

            /// <summary>
            /// One achievement call yields one chest record under ApiChest, converted with
            /// Chest.Data.Convert.
            /// </summary>
            static void CallbackAchieve(HTTPResponse response, Callback callback, int errorCode = (-1))
            {
                if (response == null)
                {
                    callback(null, -1);
                }
                else
                {
                    JsonData jsonData = JsonMapper.ToObject(response.DataAsText);
                    Chest.Data data = Chest.Data.Load(jsonData["ApiChest"]);
                    callback(Chest.Data.Convert(data), -1);
                }
            }

            /// <summary>
            /// Returns two results in one object array: slot 0 holds the converted chest and slot 1
            /// holds the converted profile. Unlike CallbackBuyNextLevelSlot, the profile is not
            /// written to Main.UserData, so applying it is left to the caller.
            /// </summary>
            static void CallbackDailyMission(HTTPResponse response, Callback callback, int errorCode = (-1))
            {
                if (response == null)
                {
                    callback(null, -1);
                }
                else
                {
                    // The caller must cast each slot back: index 0 to the chest type and index 1
                    // to the profile type.
                    object[] rack = new object[2];
                    JsonData jsonData = JsonMapper.ToObject(response.DataAsText);
                    JsonData userReward = jsonData["UserReward"];
                    // Only the first entry of UserReward.Chests is read; any further chests are
                    // dropped, and an empty array fails on this index.
                    Chest.Data data = Chest.Data.Load(userReward["Chests"][0]);
                    rack[0] = Chest.Data.Convert(data);

                    Data.Profile profile = User.Data.Profile.Load(userReward["userData"]);

                    rack[1] = User.Data.Profile.Convert(profile);

                    callback(rack, -1);
                }
            }

            /// <summary>
            /// A new element prefab comes back as a single ApiPrefabObject, not as a list.
            /// </summary>
            static void CallbackElementPrefab(HTTPResponse response, Callback callback, int errorCode = (-1))
            {
                if (response == null)
                {
                    callback(null, -1);
                }
                else
                {
                    JsonData jsonData = JsonMapper.ToObject(response.DataAsText);
                    Data.ElementPrefab data = Data.ElementPrefab.Load(jsonData["ApiPrefabObject"]);

                    callback(Data.ElementPrefab.Convert(data), -1);
                }
            }

            /// <summary>
            /// Shared by GetEquipedCustomizations and GetCustomizationInventory. Both replies carry
            /// an ApiCustomizationInventory array. Each entry is loaded in order and the list is
            /// converted at once; an empty array yields an empty converted list.
            /// </summary>
            static void CallbackLoadCustomizationInventory(HTTPResponse response, Callback callback, int errorCode = (-1))
            {
                if (response == null)
                {
                    callback(null, -1);
                }
                else
                {
                    JsonData jsonData = JsonMapper.ToObject(response.DataAsText);
                    JsonData jsonCI = jsonData["ApiCustomizationInventory"];
                    List<Data.apiCustomizationObject> dataCI = new List<Data.apiCustomizationObject>();

                    // The count is read once before the loop; the JSON array is not changed inside
                    // it.
                    for (int i = 0, n = jsonCI.Count; i < n; i++)
                        dataCI.Add(Data.apiCustomizationObject.Load(jsonCI[i]));

                    callback(Data.apiCustomizationObject.ConvertList(dataCI), -1);
                }
            }

            /// <summary>
            /// The add endpoint replies with an inventory array in the same shape as the load
            /// endpoints, so the caller receives a converted list rather than the single added
            /// item.
            /// </summary>
            static void CallbackAddToCustomizationInventory(HTTPResponse response, Callback callback, int errorCode = (-1))
            {
                if (response == null)
                {
                    callback(null, -1);
                }
                else
                {
                    JsonData jsonData = JsonMapper.ToObject(response.DataAsText);
                    JsonData jsonCI = jsonData["ApiCustomizationInventory"];
                    List<Data.apiCustomizationObject> dataCI = new List<Data.apiCustomizationObject>();

                    for (int i = 0, n = jsonCI.Count; i < n; i++)
                        dataCI.Add(Data.apiCustomizationObject.Load(jsonCI[i]));

                    callback(Data.apiCustomizationObject.ConvertList(dataCI), -1);
                }
            }

            /// <summary>
            /// The profile under ApiUserData.userData is written into Main.UserData.profile before
            /// the result is known. This happens even when errorCurrency is true, so the local
            /// profile always matches the server's reply.
            /// </summary>
            static void CallbackBuyNextLevelSlot(HTTPResponse response, Callback callback, int errorCode = (-1))
            {
                if (response == null)
                {
                    callback(null, -1);
                }
                else
                {
                    JsonData jsonData = JsonMapper.ToObject(response.DataAsText);
                    JsonData jsonApiUserData = jsonData["ApiUserData"];
                    Main.UserData.profile = Data.Profile.Convert(Data.Profile.Load(jsonApiUserData["userData"]));

                    // errorCurrency set to true means the purchase was refused for lack of
                    // currency; the caller then gets false. Otherwise it gets true.
                    if (!Renvevo.Utilities.Tools.getJsonBool(jsonApiUserData, "errorCurrency"))
                        callback(true, -1);
                    else
                        callback(false, -1);
                }
            }

            /// <summary>
            /// This reply is read with SimpleJSON, and ApiCustomizationInventory here is a single
            /// number rather than an array. It reaches the caller through AsInt.
            /// </summary>
            static void CallbackSetCustomization(HTTPResponse response, Callback callback, int errorCode = (-1))
            {
                if (response == null)
                {
                    callback(null, -1);
                }
                else
                {
                    JSONNode json = JSON.Parse(response.DataAsText);
                    JSONNode jsonCI = json["ApiCustomizationInventory"];

                    callback(jsonCI.AsInt, -1);
                }
            }
            #endregion

            /// <summary>
            /// The form stays empty; the token is the only input this request carries.
            /// </summary>
            public static void LoadRenvevoData(string token, Callback callback)
            {
                Dictionary<string, string> form = new Dictionary<string, string>();

                // The connected variant sends the token; both variants share
                // CallbackLoadRenvevoData.
                CreateHTTPRequest(form, token, "ApiRenvevo", "loadRenvevoDataConnected", HTTPMethods.Get, CallbackLoadRenvevoData, callback);
            }

            /// <summary>
            /// Passing string.Empty as the token is what distinguishes this from the connected
            /// variant, apart from the endpoint name.
            /// </summary>
            public static void LoadRenvevoDataUnconnected(Callback callback)
            {
                Dictionary<string, string> form = new Dictionary<string, string>();

                CreateHTTPRequest(form, string.Empty, "ApiRenvevo", "loadRenvevoDataUnconnected", HTTPMethods.Get, CallbackLoadRenvevoData, callback);
            }

            /// <summary>
            /// Registration reuses CallbackLogin, so a successful register answers like a login:
            /// token, user ID and the register flag. It does not return a profile.
            /// </summary>
            public static void Register(string language, string username, string email, string password, Callback callback)
            {
                Dictionary<string, string> form = new Dictionary<string, string>()
                {
                    { "Language", language },
                    { "UserName", username },
                    { "Email", email },
                    { "Password", password }
                };

                // No token is set: the user has none yet when registering.
                UriFactory uriFactory = new UriFactory()
                {
                    category = "ApiUsers",
                    method = "register",
                };

                new HTTPRequestInstance(form, uriFactory.GetUri(), HTTPMethods.Post, CallbackLogin, callback);
            }

            /// <summary>
            /// Sends the credentials as a POST form; the result path is the same as Register's.
            /// </summary>
            public static void Login(string email, string password, Callback callback)
            {
                Dictionary<string, string> form = new Dictionary<string, string>()
                {
                    { "Email", email },
                    { "Password", password }
                };

                UriFactory uriFactory = new UriFactory()
                {
                    category = "ApiUsers",
                    method = "loginEmail",
                };

                new HTTPRequestInstance(form, uriFactory.GetUri(), HTTPMethods.Post, CallbackLogin, callback);
            }
            /// <summary>
            /// This endpoint expects Username, while Register sends UserName; the key casing
            /// differs per endpoint and must match what each expects.
            /// </summary>
            public static void CheckIfUsernameExist(string username, Callback callback)
            {
                Dictionary<string, string> form = new Dictionary<string, string>()
                {
                    { "Username", username }
                };

                UriFactory uriFactory = new UriFactory()
                {
                    category = "ApiUsers",
                    method = "checkIfUsernameExist",
                };

                new HTTPRequestInstance(form, uriFactory.GetUri(), HTTPMethods.Get, CallbackCheckEmailOrUsername, callback);
            }
            /// <summary>
            /// Same handler as the username check, so the caller again receives a bool.
            /// </summary>
            public static void CheckIfEmailExist(string email, Callback callback)
            {
                Dictionary<string, string> form = new Dictionary<string, string>()
                {
                    { "Email", email }
                };

                UriFactory uriFactory = new UriFactory()
                {
                    category = "ApiUsers",
                    method = "checkIfEmailExist",
                };

                new HTTPRequestInstance(form, uriFactory.GetUri(), HTTPMethods.Get, CallbackCheckEmailOrUsername, callback);
            }

            /// <summary>
            /// Sends no form; the token in the route alone identifies the session to end.
            /// </summary>
            public static void Logout(string token, Callback callback)
            {
                UriFactory uriFactory = new UriFactory()
                {
                    token = token,
                    category = "ApiUsers",
                    method = "logout",
                };

                new HTTPRequestInstance(null, uriFactory.GetUri(), HTTPMethods.Post, CallbackLogout, callback);
            }

            /// <summary>
            /// Returns the full user record through CallbackLoadProfile, which is the only handler
            /// here that uses Data.Load.
            /// </summary>
            public static void LoadProfile(string token, Callback callback)
            {
                Dictionary<string, string> form = null;

                UriFactory uriFactory = new UriFactory()
                {
                    token = token,
                    category = "ApiUsers",
                    method = "getMyUserInfo",
                };

                new HTTPRequestInstance(form, uriFactory.GetUri(), HTTPMethods.Get, CallbackLoadProfile, callback);
            }

            /// <summary>
            /// The count and rank arrive as strings and are sent unchanged as XFirst and Rank.
            /// CallbackRankedUserList parses the reply.
            /// </summary>
            public static void LoadRankedUsers(string token, string number, string rank, Callback callback)
            {
                Dictionary<string, string> form = new Dictionary<string, string>
                {
                    { "XFirst", number },
                    { "Rank", rank }
                };

                UriFactory uriFactory = new UriFactory()
                {
                    token = token,
                    category = "ApiUsersData",
                    method = "getTopRankingForDivision",
                };

                new HTTPRequestInstance(form, uriFactory.GetUri(), HTTPMethods.Get, CallbackRankedUserList, callback);
            }

            /// <summary>
            /// The category is null and no token is sent, because the user is not logged in. This
            /// endpoint takes a lower-case email key, unlike Login's Email.
            /// </summary>
            public static void ResetPassword(string email, Callback callback)
            {
                Dictionary<string, string> form = new Dictionary<string, string>()
                {
                    { "email", email }
                };

                UriFactory uriFactory = new UriFactory()
                {
                    category = null,
                    method = "request-password-reset",
                };

                new HTTPRequestInstance(form, uriFactory.GetUri(), HTTPMethods.Post, CallbackResetPwd, callback);
            }

            /// <summary>
            /// Only the user ID is recovered from the reply; the token used for the request is not
            /// stored by this call.
            /// </summary>
            public static void LoadID(string token, Callback callback)
            {
                UriFactory uriFactory = new UriFactory()
                {
                    token = token,
                    category = "ApiUsers",
                    method = "getMyUserId",
                };

                new HTTPRequestInstance(null, uriFactory.GetUri(), HTTPMethods.Get, CallbackLoadID, callback);
            }

            /// <summary>
            /// The server advances the tutorial of the given type, and CallbackTutorial stores the
            /// returned profile globally.
            /// </summary>
            public static void TutorialNextStep(string token, string iD, string type, Callback callback)
            {
                Dictionary<string, string> form = new Dictionary<string, string>
                {
                    { "IdUser", iD },
                    { "TutorialType", type }
                };

                UriFactory uriFactory = new UriFactory()
                {
                    token = token,
                    category = "ApiUsersData",
                    method = "tutorialStepAchieveByType",
                };

                new HTTPRequestInstance(form, uriFactory.GetUri(), HTTPMethods.Patch, CallbackTutorial, callback);
            }

            /// <summary>
            /// Uses CallbackDefault, so unlike next-step and abort, the local profile is not
            /// refreshed after a reset.
            /// </summary>
            public static void TutorialReset(string token, string iD, string type, Callback callback)
            {
                Dictionary<string, string> form = new Dictionary<string, string>
                {
                    { "IdUser", iD },
                    { "TutorialType", type }
                };

                UriFactory uriFactory = new UriFactory()
                {
                    token = token,
                    category = "ApiUsersData",
                    method = "tutorialResetByType",
                };

                new HTTPRequestInstance(form, uriFactory.GetUri(), HTTPMethods.Patch, CallbackDefault, callback);
            }

            /// <summary>
            /// Shares CallbackTutorial with TutorialNextStep, so the aborted state lands in
            /// Main.UserData.profile.
            /// </summary>
            public static void TutorialAbort(string token, string iD, string type, Callback callback)
            {
                Dictionary<string, string> form = new Dictionary<string, string>
                {
                    { "IdUser", iD },
                    { "TutorialType", type }
                };

                UriFactory uriFactory = new UriFactory()
                {
                    token = token,
                    category = "ApiUsersData",
                    method = "tutorialAbortByType",
                };

                new HTTPRequestInstance(form, uriFactory.GetUri(), HTTPMethods.Patch, CallbackTutorial, callback);
            }

            /// <summary>
            /// Increments one named stat on the server for the given user; the handler returns the
            /// updated stat record.
            /// </summary>
            public static void StatIncrement(string token, string idUser, string name, Callback callback)
            {
                Dictionary<string, string> form = new Dictionary<string, string>
                {
                    { "IdUser", idUser },
                    { "StatName", name }
                };

                UriFactory uriFactory = new UriFactory()
                {
                    token = token,
                    category = "ApiUserStats",
                    method = "incrementStat",
                };

                new HTTPRequestInstance(form, uriFactory.GetUri(), HTTPMethods.Patch, CallbackStatistics, callback);
            }

            public static void GetAllCreations(string token, string idUser, Callback callback)
            {
                Dictionary<string, string> form = new Dictionary<string, string>
                {
                    { "IdUser", idUser }
                };

                UriFactory uriFactory = new UriFactory()
                {
                    token = token,
                    category = "ApiUsers",
                    method = string.Empty,
                };

                new HTTPRequestInstance(form, uriFactory.GetUri(), HTTPMethods.Patch, CallbackGetAllCreations, callback);
            }

            /// <summary>
            /// The reference ID is sent as a decimal string under IdInfoElement, next to the name
            /// and code block.
            /// </summary>
            public static void CreateElementPrefab(string token, string name, string content, int iDElementReference, Callback callback)
            {
                Dictionary<string, string> form = new Dictionary<string, string>
                {
                    { "Name", name },
                    { "CodeBlock", content },
                    { "IdInfoElement", iDElementReference.ToString() }
                };

                UriFactory uriFactory = new UriFactory()
                {
                    token = token,
                    category = "ApiPrefabObjects",
                    method = "createNewElementPrefab",
                };

                new HTTPRequestInstance(form, uriFactory.GetUri(), HTTPMethods.Post, CallbackElementPrefab, callback);
            }

            /// <summary>
            /// Uses the CreateHTTPRequest helper, which takes the token, category and method
            /// directly instead of a UriFactory.
            /// </summary>
            public static void Achieve(string token, int iD, int level, Callback callback)
            {
                Dictionary<string, string> form = new Dictionary<string, string>()
                {
                    { "IdInfoAchievement", iD.ToString() },
                    { "level", level.ToString() }
                };

                CreateHTTPRequest(form, token, "ApiUserAchievements", "achievementAchieve", HTTPMethods.Post, CallbackAchieve, callback);
            }

            /// <summary>
            /// A GET with an empty form: the server finds the completed daily missions from the
            /// token alone.
            /// </summary>
            public static void RewardDailyMissions(string token, Callback callback)
            {
                Dictionary<string, string> form = new Dictionary<string, string>();

                UriFactory uriFactory = new UriFactory()
                {
                    token = token,
                    category = "UserRewards",
                    method = "retrieveRewardAllDailyMissionCompleted",
                };

                new HTTPRequestInstance(form, uriFactory.GetUri(), HTTPMethods.Get, CallbackDailyMission, callback);
            }

            /// <summary>
            /// Goes through CallbackLogin like an email login; the endpoint both logs in and
            /// registers, and its register flag marks which one happened.
            /// </summary>
            public static void SteamLogin(string ticket, string username, string language, Callback callback)
            {
                Dictionary<string, string> form = new Dictionary<string, string>()
                {
                    { "Ticket", ticket },
                    { "Username", username },
                    { "Language", language }
                };

                UriFactory uriFactory = new UriFactory()
                {
                    category = "ApiSteam",
                    method = "loginRegisterSteam",
                };

                new HTTPRequestInstance(form, uriFactory.GetUri(), HTTPMethods.Post, CallbackLogin, callback);
            }

            /// <summary>
            /// Uses the same ApiSteam category as SteamLogin but a different method. The device ID
            /// is sent under MobileID.
            /// </summary>
            public static void MobileLogin(string MobileID, string username, string language, Callback callback)
            {
                Dictionary<string, string> form = new Dictionary<string, string>()
                {
                    { "MobileID", MobileID },
                    { "Username", username },
                    { "Language", language }
                };

                UriFactory uriFactory = new UriFactory()
                {
                    category = "ApiSteam",
                    method = "loginRegisterMobile"
                };

                new HTTPRequestInstance(form, uriFactory.GetUri(), HTTPMethods.Post, CallbackLogin, callback);
            }

            /// <summary>
            /// The number is sent as a decimal string under ABTestValue; the handler reports true
            /// on any response.
            /// </summary>
            public static void SetABTesting(string token, int ABTestingNumber, Callback callback)
            {
                Dictionary<string, string> form = new Dictionary<string, string>()
                {
                    { "ABTestValue", ABTestingNumber.ToString() }
                };

                CreateHTTPRequest(form, token, "ApiUsersData", "setABTesting", HTTPMethods.Patch, CallbackSetABTesting, callback);
            }

            /// <summary>
            /// A GET with an empty form; the caller receives the raw response.
            /// </summary>
            public static void CollectSharingBox(string token, Callback callback)
            {
                CreateHTTPRequest(new Dictionary<string, string>(), token, "ApiUserStats", "getRewardsForSharingLevels", HTTPMethods.Get, CallbackGetSharingBox, callback);
            }

            /// <summary>
            /// Uses the same handler and reply shape as GetCustomizationInventory; only the server
            /// method differs.
            /// </summary>
            public static void GetEquipedCustomizations(string token, Callback callback)
            {
                CreateHTTPRequest(new Dictionary<string, string>(), token, "ApiCustomizationInventories", "getEquipedCustomizations", HTTPMethods.Get, CallbackLoadCustomizationInventory, callback);
            }

            public static void GetCustomizationInventory(string token, Callback callback)
            {
                CreateHTTPRequest(new Dictionary<string, string>(), token, "ApiCustomizationInventories", "getCustomizationInventory", HTTPMethods.Get, CallbackLoadCustomizationInventory, callback);
            }

            /// <summary>
            /// A negative idOld means nothing was equipped before, so the key is left out. For
            /// example, idNew 5 with idOld -1 sends only IdCustomization=5, while idOld 3 also
            /// sends IdPreviouslyEquiped=3.
            /// </summary>
            public static void SetCustomization(string token, int idNew, int idOld, Callback callback)
            {
                Dictionary<string, string> form = new Dictionary<string, string>()
                {
                    { "IdCustomization", idNew.ToString() }
                };

                if (idOld >= 0)
                    form.Add("IdPreviouslyEquiped", idOld.ToString());

                CreateHTTPRequest(form, token, "ApiCustomizationInventories", "setCustomization", HTTPMethods.Patch, CallbackSetCustomization, callback);
            }

            /// <summary>
            /// Unlike SetCustomization, IdPreviouslyEquiped is always sent, even when negative. The
            /// bool is written with bool.ToString, so equipOnAdd arrives as "True" or "False".
            /// </summary>
            public static void AddToCustomizationInventory(string token, int idNew, bool replace, int idOld, Callback callback)
            {
                Dictionary<string, string> form = new Dictionary<string, string>()
                {
                    { "IdCustomization", idNew.ToString() },
                    { "equipOnAdd", replace.ToString() },
                    { "IdPreviouslyEquiped", idOld.ToString() }
                };

                CreateHTTPRequest(form, token, "ApiCustomizationInventories", "addToCustomizationInventory", HTTPMethods.Post, CallbackAddToCustomizationInventory, callback);
            }

            /// <summary>
            /// canUseHardCurrency is sent as "True" or "False". The handler reports the outcome and
            /// refreshes the global profile.
            /// </summary>
            public static void BuyNextLevelSlot(string token, bool canUseHardCurrency, Callback callback)
            {
                Dictionary<string, string> form = new Dictionary<string, string>()
                {
                    { "canUseHardCurrency", canUseHardCurrency.ToString() }
                };

                CreateHTTPRequest(form, token, "ApiUsersData", "buyLevelSlot", HTTPMethods.Patch, CallbackBuyNextLevelSlot, callback);
            }

            public partial class Data
            {
                /// <summary>
                /// Filled from AccessToken.id by CallbackLogin, or from connectionToken by Load,
                /// and copied to UserData.token.
                /// </summary>
                public string connectionToken;
                public string idUser;
                public string username;
                public string language;
                public string email;
                /// <summary>
                /// Only CallbackLogin sets this; every other path leaves it false.
                /// </summary>
                public bool isJustRegister;

                /// <summary>
                /// These three fields stay at false and 0 unless the record has an ApiUserRole
                /// entry.
                /// </summary>
                public bool superUser;
                public int userType;
                public int workshopState;

                /// <summary>
                /// Load always fills this and apiUserStat. Records built directly, as in the login
                /// handler, leave them null, and Convert skips them.
                /// </summary>
                public Data.Profile apiUserData;
                public Stat apiUserStat;
                /// <summary>
                /// After Load, each of these four lists is non-null even when the server omitted
                /// its key.
                /// </summary>
                public List<Item> apiUserElementInventory;
                public List<Achievement> apiUserAchievement;
                public List<Prefab.Data> apiPrefab;
                public List<Code.Data> apiPrefabCode;

                public partial class Achievement
                {
                    /// <summary>
                    /// Each entry links a user ID to an achievement ID and the level reached; Load
                    /// and Convert for it live outside this class.
                    /// </summary>
                    public string api_User_idUser;
                    public int api_InfoAchievement_idInfoAchievement;
                    public int unlockedLevel;
                }

                /// <summary>
                /// Scalar fields are read through the Tools helpers. ApiUserData and ApiUserStat
                /// are indexed directly, so the record must contain both keys. The role block and
                /// the four lists are optional. Each list is created empty first and filled only
                /// when its key is present.
                /// </summary>
                public static Data Load(JsonData json)
                {
                    Data data = new Data()
                    {
                        connectionToken = Renvevo.Utilities.Tools.getJsonString(json, "connectionToken"),
                        idUser = Renvevo.Utilities.Tools.getJsonString(json, "idUser"),
                        username = Renvevo.Utilities.Tools.getJsonString(json, "username"),
                        language = Renvevo.Utilities.Tools.getJsonString(json, "language"),
                        email = Renvevo.Utilities.Tools.getJsonString(json, "email"),

                        apiUserData = Renvevo.Api.ApiConnection.User.Data.Profile.Load(json["ApiUserData"]),
                        apiUserStat = Renvevo.Api.ApiConnection.User.Data.Stat.Load(json["ApiUserStat"])
                    };

                    if (Renvevo.Utilities.Tools.jsonContainAndNotNull(json, "ApiUserRole")) {
                        // The role flag is an integer; System.Convert.ToBoolean treats any
                        // non-zero as true. So 0 gives false, and 1 or 2 gives true.
                        data.superUser = System.Convert.ToBoolean(Renvevo.Utilities.Tools.getJsonInt(json["ApiUserRole"], "isSuperUser"));
                        // userType comes from the same isSuperUser integer, so a value of 2 yields
                        // superUser true and userType 2.
                        data.userType = Renvevo.Utilities.Tools.getJsonInt(json["ApiUserRole"], "isSuperUser");
                        data.workshopState = Renvevo.Utilities.Tools.getJsonInt(json["ApiUserRole"], "workshop");
                    }

                    // Creating the list before the key check keeps it empty rather than null when
                    // ApiUserElementInventory is missing.
                    data.apiUserElementInventory = new List<Item>();
                    // Unlike the role check, this tests only that the key exists, and the loop
                    // then walks it as an array.
                    if (json.Keys.Contains("ApiUserElementInventory"))
                    {
                        JsonData jsonApiUserElementInventory = json["ApiUserElementInventory"];
                        for (int i = 0; i < jsonApiUserElementInventory.Count; i++)
                            data.apiUserElementInventory.Add(Item.Load(jsonApiUserElementInventory[i]));
                    }

                    // The prefab objects follow the same pattern: an empty list, filled in server
                    // order when ApiPrefabObject is present.
                    data.apiPrefab = new List<Prefab.Data>();
                    if (json.Keys.Contains("ApiPrefabObject"))
                    {
                        JsonData jsonApiUserPrefab = json["ApiPrefabObject"];
                        for (int i = 0; i < jsonApiUserPrefab.Count; i++)
                            data.apiPrefab.Add(Prefab.Data.Load(jsonApiUserPrefab[i]));
                    }

                    // Prefab code records are kept apart from prefab objects and later land in a
                    // separate UserData collection.
                    data.apiPrefabCode = new List<Code.Data>();
                    if (json.Keys.Contains("ApiPrefabCode"))
                    {
                        JsonData jsonApiUserPrefabCode = json["ApiPrefabCode"];
                        for (int i = 0; i < jsonApiUserPrefabCode.Count; i++)
                            data.apiPrefabCode.Add(Code.Data.Load(jsonApiUserPrefabCode[i]));
                    }

                    // Achievements are loaded one per array entry through Achievement.Load.
                    data.apiUserAchievement = new List<Achievement>();
                    if (json.Keys.Contains("ApiUserAchievement"))
                    {
                        JsonData jsonApiUserAchievement = json["ApiUserAchievement"];
                        for (int i = 0; i < jsonApiUserAchievement.Count; i++)
                            data.apiUserAchievement.Add(Achievement.Load(jsonApiUserAchievement[i]));
                    }

                    return data;
                }

                /// <summary>
                /// Copies the scalar fields, mapping superUser to god. Each nested part is
                /// converted only when non-null, so partial Data from the login or register
                /// handlers converts without error. The prefab, code and achievement entries are
                /// appended with Add, so UserData must already hold those three collections.
                /// </summary>
                public static UserData Convert(Data data)
                {
                    UserData userData = new UserData()
                    {
                        token = data.connectionToken,
                        iD = data.idUser,
                        username = data.username,
                        god = data.superUser,
                        userType = data.userType,
                        workshopState = data.workshopState,
                        isJustRegister = data.isJustRegister
                    };

                    /// Profile
                    if (data.apiUserData != null)
                        userData.profile = Data.Profile.Convert(data.apiUserData);

                    /// Inventory
                    if (data.apiUserElementInventory != null)
                        userData.inventory = Item.Convert(data.apiUserElementInventory);

                    /// Statistic
                    if (data.apiUserStat != null)
                        userData.statistics = Stat.Convert(data.apiUserStat);

                    /// Prefab
                    if (data.apiPrefab != null)
                        for (int i = 0; i < data.apiPrefab.Count; i++)
                            userData.elementPrefab.Add(Prefab.Data.Convert(data.apiPrefab[i]));

                    // Code prefabs go into codePrefab, separate from the element prefabs above,
                    // and in the same order as the server list.
                    if (data.apiPrefabCode != null)
                        for (int i = 0; i < data.apiPrefabCode.Count; i++)
                            userData.codePrefab.Add(Code.Data.Convert(data.apiPrefabCode[i]));

                    /// Achievement
                    if (data.apiUserAchievement != null)
                        for (int i = 0; i < data.apiUserAchievement.Count; i++)
                            userData.playerAchievements.Add(Data.Achievement.Convert(data.apiUserAchievement[i]));

                    // The returned object is new on every call, so converting the same Data twice
                    // gives two independent UserData objects.
                    return userData;
                }
            }
        }
    }
}
