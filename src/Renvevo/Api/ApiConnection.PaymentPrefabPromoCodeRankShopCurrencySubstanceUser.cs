/*
 * Sends the client's server requests for payments, prefabs, promo codes, currency transfer
 * bundles, substances and the full user data load, and parses their JSON replies. Each public
 * request method builds a form dictionary and a URI from a UriFactory (token, category, method).
 * It then creates an HTTPRequestInstance with an HTTP verb, a private response handler and the
 * caller's callback. Each handler reports a null response as null data, parses DataAsText with
 * LitJson and builds records through the nested Data.Load methods. Many handlers then turn those
 * records into game objects with Convert before calling the callback. Substance loading rewrites
 * the static substance list, from both its own request and the user data load.
 */
using Assets.Materials.physics;
using BestHTTP;
using Renvevo.Achievement;
using Renvevo.Api.Utilities;
using Renvevo.Level;
using Renvevo.Shop;
using Renvevo.Utilities;
using LitJson;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Renvevo.Api
{
    public static partial class ApiConnection
    {

        #region ### PAYMENT ###
        /*
         * Regroupement des requêtes relatives au paiement
         */
        public static partial class Payment
        {
            /// <summary>
            /// Handles the CreateNewPayment reply. A null response gives (null, -1). Otherwise
            /// Result.ApiPayment is read, and the callback gets the payment page address for
            /// PAYPAL, or null for any other service, together with errorCode, which is -1 unless
            /// another value is passed in.
            /// </summary>
            private static void CallbackDefault(HTTPResponse response, Callback callback, int errorCode = -1)
            {
                if (response == null)
                {
                    callback(null, -1);
                    return;
                }
                Debug.Log("payment response:" + response.DataAsText);
                JsonData json = JsonMapper.ToObject(response.DataAsText);

                string webAddress = null;
                // The match is case-sensitive: a service name of "paypal" would not take the
                // branch, and webAddress would stay null.
                string serviceName = Tools.getJsonString(json["Result"]["ApiPayment"]["ApiPaymentInstance"], "externalServiceName");
                if (serviceName.Equals("PAYPAL"))
                {
                    // Takes the href of the second entry (index 1) of RequestResponse.links, so a
                    // PAYPAL reply must carry at least two links.
                    webAddress = Tools.getJsonString(json["Result"]["ApiPayment"]["RequestResponse"]["links"][1], "href");
                    Debug.Log("webAddress" + webAddress);
                }

                // The payment id is only logged; the callback receives the address alone.
                int idPayment = Tools.getJsonInt(json["Result"]["ApiPayment"]["ApiPaymentInstance"], "idPayment");
                Debug.Log("idPayment" + idPayment);

                callback(webAddress, errorCode);
            }

            /// <summary>
            /// Handles the Steam confirmation reply by handing the raw response text, unparsed, to
            /// the callback, so reading the result is left to the caller.
            /// </summary>
            private static void CallbackConfirm(HTTPResponse response, Callback callback, int errorCode = -1)
            {
                if (response == null)
                {
                    callback(null, -1);
                    return;
                }
                Debug.Log(response.DataAsText);
                callback(response.DataAsText, errorCode);
            }

            /// <summary>
            /// Handles the Play Store receipt reply: the callback gets the pay bundle id read from
            /// Result.ApiInfoCurrencyBundle. Unlike the other handlers in this class, a null
            /// response is reported with the errorCode argument rather than a fixed -1.
            /// </summary>
            private static void CallbackAndroid(HTTPResponse response, Callback callback, int errorCode = -1)
            {
                if (response == null)
                {
                    callback(null, errorCode);
                    return;
                }
                Debug.Log("payment response:" + response.DataAsText);

                JsonData json = JsonMapper.ToObject(response.DataAsText);
                int id = Tools.getJsonInt(json["Result"]["ApiInfoCurrencyBundle"], "apiInfoPayBundleIdInfoPayBundle");
                var test = json["Result"]["ApiUserData"];
                callback(id, errorCode);
            }

            /// <summary>
            /// Handles FindAllApiInfoPayBundle. Each element of the top-level ApiInfoPayBundle
            /// array becomes one Data through Data.Load, in server order. An empty array yields an
            /// empty list, which is still passed to the callback.
            /// </summary>
            private static void CallBackApiInfoPayBundle(HTTPResponse response, Callback callback, int errorCode = -1)
            {
                if (response == null)
                {
                    callback(null, errorCode);
                    return;
                }

                JsonData json = JsonMapper.ToObject(response.DataAsText);
                List<Data> bundlePromoList = new List<Data>();
                JsonData bundlePromots = json["ApiInfoPayBundle"];
                for (int i = 0; i < bundlePromots.Count; i++)
                {
                    bundlePromoList.Add(Data.Load(bundlePromots[i]));
                }

                callback(bundlePromoList, errorCode);
            }




            /// <summary>
            /// One purchasable pay bundle as the server describes it: gem counts, prices in two
            /// currencies, an English title, a key name and an optional currency bundle granted
            /// with it.
            /// </summary>
            public class Data
            {
                public int idInfoPayBundle;
                public int type;
                public int nbGems;
                public int nbBonusGems;
                /// <summary>
                /// Holds the price after Data.Load divides the server value by 100.
                /// </summary>
                public float valueEUR;
                public float valueUSD;
                public string titleEN;
                public string keyName;
                public float physicReactionSensibility;
                /// <summary>
                /// Stays null when the server entry has no ApiInfoCurrencyBundle items.
                /// </summary>
                public CurrencyBundle currencyBundle;


                public Data() { }


                /// <summary>
                /// Builds a Data from one bundle node. Both prices are divided by 100, so a
                /// valueEUR of 499 becomes 4.99 and 1000 becomes 10. Gem counts, ids, title and key
                /// name are copied as read.
                /// </summary>
                public static Data Load(JsonData json)
                {
                    Data data = new Data
                    {
                        idInfoPayBundle = Tools.getJsonInt(json, "idInfoPayBundle"),
                        type = Tools.getJsonInt(json, "type"),
                        valueEUR = Tools.getJsonFloat(json, "valueEUR") / 100,
                        valueUSD = Tools.getJsonFloat(json, "valueUSD") / 100,
                        titleEN = Tools.getJsonString(json, "titleEN"),
                        keyName = Tools.getJsonString(json, "keyName"),
                        nbGems = Tools.getJsonInt(json, "nbGems"),
                        nbBonusGems = Tools.getJsonInt(json, "nbBonusGems"),
                    };

                    // Only the first element of ApiInfoCurrencyBundle is read, and any further
                    // elements are ignored. A missing key or an empty array leaves currencyBundle
                    // null, so readers must check it before use.
                    if (json.Keys.Contains("ApiInfoCurrencyBundle") && json["ApiInfoCurrencyBundle"].Count > 0)
                    {
                        data.currencyBundle = new CurrencyBundle
                        {
                            bundleId = Tools.getJsonInt(json["ApiInfoCurrencyBundle"][0], "apiInfoPayBundleIdInfoPayBundle"),
                            softCurrency = Tools.getJsonInt(json["ApiInfoCurrencyBundle"][0], "softCurrency"),
                            hardCurrency = Tools.getJsonInt(json["ApiInfoCurrencyBundle"][0], "hardCurrency"),
                        };
                    }

                    return data;
                }

                /// <summary>
                /// Soft and hard currency amounts granted by a pay bundle, with the id of the pay
                /// bundle they belong to.
                /// </summary>
                public class CurrencyBundle
                {
                    public int bundleId;
                    public int softCurrency;
                    public int hardCurrency;


                    public CurrencyBundle() { }
                }
            }



            /// <summary>
            /// demande une nouvelle transaction
            /// </summary>
            /// <param name="token">token de connexion</param>
            /// <param name="IdInfoPayBundle">Id du bundle que l'on souhaite</param>
            /// <param name="serviceName">String du service utilisé pour le paiement</param>
            /// <param name="language">langage du client</param>
            /// <param name="callback">callback</param>
            public static void CreateNewPayment(string token, string IdInfoPayBundle, string serviceName, string language, Callback callback = null)
            {

                // The bundle id, payment service and language are posted as form fields under
                // these exact keys; the bundle id arrives here already as a string.
                Dictionary<string, string> formulaire = new Dictionary<string, string>
                {
                    { "IdInfoPayBundle", IdInfoPayBundle },
                    { "ServiceName", serviceName },
                    { "Language", language },
                };

                Uri requestUri = new UriFactory
                {
                    token = token,
                    category = "ApiPayments",
                    method = "createNewPayment",
                }.GetUri();
                // Sent as POST; the reply goes to CallbackDefault, which returns the PAYPAL
                // redirect address or null. The request instance is not stored: the handler and
                // callback passed to it carry the result.
                new HTTPRequestInstance(formulaire, requestUri, HTTPMethods.Post, CallbackDefault, callback);
            }

            /// <summary>
            /// confirmation d'une transaction avec steams
            /// </summary>
            /// <param name="token">token de connexion</param>
            /// <param name="orderId">orderid recu</param>
            /// <param name="callback">callback</param>
            public static void ConfirmSteamTransaction(string token, string orderId, Callback callback = null)
            {
                Dictionary<string, string> formulaire = new Dictionary<string, string>
                {
                    { "OrderId", orderId },
                };

                Uri requestUri = new UriFactory
                {
                    token = token,
                    category = "ApiPaymentSteams",
                    method = "confirmTransaction",
                }.GetUri();
                // The Steam order id is posted to the ApiPaymentSteams category, and
                // CallbackConfirm hands back the reply text as it came.
                new HTTPRequestInstance(formulaire, requestUri, HTTPMethods.Post, CallbackConfirm, callback);
            }

            /// <summary>
            /// confirmation d'une transaction avec le playstore
            /// </summary>
            /// <param name="token">token de connexion</param>
            /// <param name="bundleID">id php du bundle</param>
            /// <param name="receipt">recu de la transaction</param>
            /// <param name="callback">callback</param> 
            public static void AskAndroidReceiptConfirmation(string token, string bundleID, string receipt, Callback callback)
            {
                // The bundle id and the receipt text are posted as given, with no parsing here;
                // CallbackAndroid extracts the confirmed bundle id from the reply.
                Dictionary<string, string> formulaire = new Dictionary<string, string>
                {
                    { "BundleID", bundleID },
                    { "Receipt", receipt },
                };

                Uri requestUri = new UriFactory
                {
                    token = token,
                    category = "ApiPayments",
                    method = "askAndroidReceiptConfirmation",
                }.GetUri();
                new HTTPRequestInstance(formulaire, requestUri, HTTPMethods.Post, CallbackAndroid, callback);
            }

            /// <summary>
            /// Recupere la liste des bundlePromo
            /// </summary>
            /// <param name="token">token de connexion</param>
            /// <param name="callback">callback</param>          
            public static void FindAllApiInfoPayBundle(string token, Callback callback)
            {
                // The form is empty, so for this GET the token in the URI is the only input.
                Dictionary<string, string> formulaire = new Dictionary<string, string>
                {
                };
                Uri requestUri = new UriFactory
                {
                    token = token,
                    category = "ApiInfoPayBundles",
                    method = "findAllApiInfoPayBundle",
                }.GetUri();
                new HTTPRequestInstance(formulaire, requestUri, HTTPMethods.Get, CallBackApiInfoPayBundle, callback);
            }
        }
        #endregion




        #region ### PREFAB ###
        /*
         * Regroupement des requêtes relatives aux prefabs
         */
        private static class Prefab
        {
            /// <summary>
            /// Handles both Create and Delete replies. The ApiPrefabObject node is parsed and
            /// rebuilt into a LevelObject.Custom through Data.Convert, and the callback always
            /// receives -1 as its code.
            /// </summary>
            private static void CallbackDefault(HTTPResponse response, Callback callback, int errorCode = -1)
            {
                if (response == null)
                {
                    callback(null, -1);
                    return;
                }
                JsonData json = JsonMapper.ToObject(response.DataAsText);
                Data prefabData = Data.Load(json["ApiPrefabObject"]);
                callback(Data.Convert(prefabData), -1);
            }

            /// <summary>
            /// Ajoute le prefab à la base de donnée
            /// </summary>
            /// <param name="token">token de connexion</param>
            /// <param name="name">nom du prefab</param>
            /// <param name="config">configuration JSON convertie en string</param>
            /// <param name="IdInfoElement">id de l'element de reference</param>
            /// <param name="callback">callback</param>
            public static void Create(string token, string name, string config, int IdInfoElement, Callback callback)
            {

                Dictionary<string, string> formulaire = new Dictionary<string, string>
                {
                    { "Name", name },
                    { "Configuration", config},
                    { "IdInfoElement", IdInfoElement.ToString()},
                };

                Uri requestUri = new UriFactory
                {
                    token = token,
                    category = "ApiPrefabObjects",
                    method = "createNewPrefabObject",
                }.GetUri();
                // Posts the name, the configuration string and the reference element id; the
                // stored prefab comes back through CallbackDefault as a LevelObject.Custom.
                new HTTPRequestInstance(formulaire, requestUri, HTTPMethods.Post, CallbackDefault, callback);
            }
            /// <summary>
            /// Supprime le Prefab via son ID
            /// </summary>
            /// <param name="token">token de connexion</param>
            /// <param name="iD">id prefab</param>
            /// <param name="callback">callback</param>
            public static void Delete(string token, int iD, Callback callback)
            {

                Dictionary<string, string> formulaire = new Dictionary<string, string>
                {
                    { "IdPrefabObject", iD.ToString() }
                };

                Uri requestUri = new UriFactory
                {
                    token = token,
                    category = "ApiPrefabObjects",
                    method = "deletePrefabObjectById",
                }.GetUri();
                // Sent as DELETE through the same handler as Create, so the reply must also carry
                // an ApiPrefabObject node for parsing to succeed.
                new HTTPRequestInstance(formulaire, requestUri, HTTPMethods.Delete, CallbackDefault, callback);
            }

            /// <summary>
            /// Server record of a saved prefab: config holds the object's JSON, and
            /// apiInfoElementIdInfoElement holds the reference element it is built from.
            /// </summary>
            public class Data
            {
                public int idPrefab;
                public string apiUserIdUser;
                public string name;
                public string config;
                public int apiInfoElementIdInfoElement;


                public Data() { }


                public static Data Load(JsonData json)
                {
                    Data data = new Data
                    {
                        idPrefab = Tools.getJsonInt(json, "idPrefabObject"),
                        apiUserIdUser = Tools.getJsonString(json, "apiUserIdUser"),
                        name = Tools.getJsonString(json, "name"),
                        apiInfoElementIdInfoElement = Tools.getJsonInt(json, "apiInfoElementIdInfoElement"),
                    };
                    // A configuration wrapped in brackets loses its first and last characters, so
                    // "[{\"a\":1}]" becomes "{\"a\":1}". The last character is removed whatever it
                    // is, and a string that does not start with "[" is kept as is.
                    data.config = Tools.getJsonString(json, "configuration");
                    if (data.config.StartsWith("["))
                    {
                        data.config = data.config.Remove(0, 1);
                        data.config = data.config.Remove(data.config.Length - 1, 1);
                    }
                    return data;
                }
                /// <summary>
                /// Builds a record for upload from a custom level object. The whole object is
                /// serialized with Newtonsoft into config, while idPrefab and apiUserIdUser keep
                /// their default values.
                /// </summary>
                public static Data Save(LevelObject.Custom levelObjectCustom)
                {

                    Data data = new Data
                    {
                        name = levelObjectCustom.name,
                        apiInfoElementIdInfoElement = levelObjectCustom.referenceID,
                        config = JsonConvert.SerializeObject(levelObjectCustom),
                    };
                    return data;
                }
                /// <summary>
                /// Rebuilds the level object from config with Unity's JsonUtility. It then
                /// overwrites iD and name with the record's own columns, so those two values come
                /// from the server record, whatever the stored JSON says.
                /// </summary>
                public static LevelObject.Custom Convert(Data data)
                {
                    LevelObject.Custom levelObjectCustom = JsonUtility.FromJson<LevelObject.Custom>(data.config);
                    levelObjectCustom.iD = data.idPrefab;
                    levelObjectCustom.name = data.name;
                    return levelObjectCustom;
                }
            }
        }
        #endregion

        #region ### PROMO CODE ###
        /*
         * Regroupement des requêtes relatives aux codes promos rentrés par l'utilisateur
         */
        private static class PromoCode
        {
            /// <summary>
            /// Parses the ApiUserPromoCode node and passes a PromoCodeData to the callback, always
            /// with code -1. Whether the code was accepted is carried inside the data, through
            /// success and errorCode.
            /// </summary>
            private static void CallbackDefault(HTTPResponse response, Callback callback, int errorCode = -1)
            {
                if (response == null)
                {
                    callback(null, -1);
                    return;
                }
                JsonData json = JsonMapper.ToObject(response.DataAsText);
                Data promoCodeData = Data.Load(json["ApiUserPromoCode"]);
                callback(Data.Convert(promoCodeData), -1);
            }

            /// <summary>
            /// valide la promocode entrée par l'utilisateur
            /// </summary>
            /// <param name="token">token de connexion</param>
            /// <param name="userID">id utilisateur</param>
            /// <param name="code">code tapé par l'utilisateur</param>
            /// <param name="callback">callback</param>
            public static void ValidatePromoCode(string token, string userID, string code, Callback callback)
            {
                Dictionary<string, string> formulaire = new Dictionary<string, string>
                {
                    { "codeName", code },
                    { "IdUser", userID},
                };

                Uri requestUri = new UriFactory
                {
                    token = token,
                    category = "ApiUserPromoCodes",
                    method = "validateCode",
                }.GetUri();
                // Sent as PUT with the typed code and the user id; the reply is parsed by
                // CallbackDefault above.
                new HTTPRequestInstance(formulaire, requestUri, HTTPMethods.Put, CallbackDefault, callback);
            }

            /// <summary>
            /// Result of a promo code check: a success flag, an error code that is meaningful only
            /// when success is 0, and an optional chest reward.
            /// </summary>
            public class Data
            {
                public int success;
                public int errorCode;
                public Renvevo.Shop.Chest chest;

                public Data() { }
                /// <summary>
                /// success is read as an int. errorCode is read only when success is 0, so for any
                /// other value it stays 0. A chest is attached only when the reply has a non-null
                /// chest entry, converted through Chest.Data; otherwise chest stays null.
                /// </summary>
                public static Data Load(JsonData json)
                {
                    Debug.Log("Load");
                    Data data = new Data
                    {
                        success = Tools.getJsonInt(json, "success"),
                    };
                    if (data.success == 0)
                    {
                        data.errorCode = Tools.getJsonInt(json, "errorCode");
                    }
                    if (Tools.jsonContainAndNotNull(json, "chest"))
                    {
                        Chest.Data chestData = Chest.Data.Load(json["chest"]);
                        data.chest = Chest.Data.Convert(chestData);
                    }

                    return data;
                }
                /// <summary>
                /// Copies the three fields into a PromoCodeData unchanged; a null chest stays null.
                /// </summary>
                public static PromoCodeData Convert(Data data)
                {
                    PromoCodeData promoCodeData = new PromoCodeData
                    {
                        success = data.success,
                        errorCode = data.errorCode,
                        chest = data.chest
                    };
                    
                    return promoCodeData;
                }
            }
        }
        #endregion

        #region ### RANK ###
        /*
         * Regroupement des requêtes relatives aux rangs des joueurs
         */
        public static class RankedUser
        {
            /// <summary>
            /// One row of the ranking list: user id, rank, honor points, display name and position.
            /// </summary>
            public class Data
            {
                public string idUser;
                public int rank;
                public int honorPoints;
                public string name;
                public int position;

                public Data() { }

                /// <summary>
                /// Maps server keys to fields: api_User_idUser to idUser, honor to honorPoints and
                /// username to name, while rank and position keep their key names.
                /// </summary>
                public static Data Load(JsonData json)
                {
                    Data data = new Data
                    {
                        idUser = Tools.getJsonString(json, "api_User_idUser"),
                        rank = Tools.getJsonInt(json, "rank"),
                        honorPoints = Tools.getJsonInt(json, "honor"),
                        name = Tools.getJsonString(json, "username"),
                        position = Tools.getJsonInt(json, "position")
                    };
                    return data;
                }
            }
        }
        #endregion

        #region ### SUBDIVISION ###
        /*
         * Regroupement des requêtes relatives aux subdivision
         
         */
        public static class Ranks
        {
            /// <summary>
            /// The division thresholds of one rank, as a list of ints in server order.
            /// </summary>
            public class Data
            {
                public List<int> divisionLevelsList;
                public Data()
                {
                    divisionLevelsList = new List<int>();
                }

                /// <summary>
                /// The node passed in must itself be a JSON array: each element is cast to int, so
                /// [0, 100, 250] yields a list of three values. An element that LitJson does not
                /// hold as an int makes the cast throw.
                /// </summary>
                static public Data Load(JsonData json)
                {
                    Data data = new Data();
                    JsonData divisionLevelsListJson = json;

                    for (int i = 0, count = divisionLevelsListJson.Count; i < count; i++)
                    {
                        data.divisionLevelsList.Add((int)divisionLevelsListJson[i]);
                    }

                   return data;
                }
            }
        }
        #endregion

        #region ### SHOP CURRENCY ###
        private static class ShopCurrency
        {
            /// <summary>
            /// Shared by LoadAllBundle and Buy, so in both cases the reply must be a top-level JSON
            /// array; each element becomes one Data, and the code passed on is always -1.
            /// </summary>
            private static void CallbackDefault(HTTPResponse response, Callback callback, int errorCode = -1)
            {
                if (response == null)
                {
                    callback(null, -1);
                    return;
                }
                JsonData json = JsonMapper.ToObject(response.DataAsText);
                List<Data> shopCurrencyDataList = new List<Data>();
                for (int i = 0; i < json.Count; i++)
                {
                    shopCurrencyDataList.Add(Data.Load(json[i]));
                }

                // The parsed list is handed on to the callback.
                callback(shopCurrencyDataList, -1);
            }

            public static void LoadAllBundle(string token, Callback callback)
            {
                Dictionary<string, string> formulaire = null;
                // No method name is set, so the URI carries only the token and category, and the
                // form for this GET is null.
                Uri requestUri = new UriFactory {
                    token = token,
                    category = "ApiInfoCurrencyTransferBundle",
                }.GetUri();
                new HTTPRequestInstance(formulaire, requestUri, HTTPMethods.Get, CallbackDefault, callback);
            }

            /// <summary>
            /// Asks the server to apply currency transfer bundle iD for userID through PATCH. The
            /// reply is read as the same bundle array that LoadAllBundle returns.
            /// </summary>
            public static void Buy(string token, string userID, int iD, Callback callback)
            {

                Dictionary<string, string> formulaire = new Dictionary<string, string>
                {
                    { "IdInfoCurrencyTransferBundle", iD.ToString()},
                    { "userID" , userID},
                };

                Uri requestUri = new UriFactory
                {
                    token = token,
                    category = "ApiInfoCurrencyTransferBundle",
                    method = "executeTransaction",
                }.GetUri();
                new HTTPRequestInstance(formulaire, requestUri, HTTPMethods.Patch, CallbackDefault, callback);
            }

            /// <summary>
            /// A currency transfer bundle: its id, a key name and the soft and hard currency
            /// amounts it carries.
            /// </summary>
            public class Data
            {
                public int idInfoCurrencyTransferBundle;
                public string keyName;
                public int softCurrency;
                public int hardCurrency;


                public Data() { }

                public static Data Load(JsonData json)
                {
                    Data data = new Data
                    {
                        idInfoCurrencyTransferBundle = Tools.getJsonInt(json, "idInfoCurrencyTransferBundle"),
                        keyName = Tools.getJsonString(json, "idUser"),
                        softCurrency = Tools.getJsonInt(json, "softCurrency"),
                        hardCurrency = Tools.getJsonInt(json, "hardCurrency"),
                    };
                    return data;
                }
            }
        }
        #endregion



        #region ### SUBSTANCE ###
        /*
         * Regroupement des requêtes relatives aux informations de substances
         */
        private static class Substance
        {
            /// <summary>
            /// Parses a top-level array of substances and stores them through Data.Convert. Because
            /// Convert returns null, the callback receives null as its data and -1 as its code, and
            /// the loaded substances must be read from the static substanceList.
            /// </summary>
            private static void CallbackDefault(HTTPResponse response, Callback callback, int errorCode = -1)
            {
                if (response == null)
                {
                    callback(null, -1);
                    return;
                }
                JsonData json = JsonMapper.ToObject(response.DataAsText);
                List<Data> substanceDataList = new List<Data>();
                for (int i = 0; i < json.Count; i++)
                {
                    substanceDataList.Add(Data.Load(json[i]));
                }

                callback(Data.Convert(substanceDataList), -1);
            }

            /// <summary>
            /// Sent as GET with a null form and no method name, so the URI carries only the token
            /// and category.
            /// </summary>
            public static void LoadAll(string token, Callback callback)
            {
                Dictionary<string, string> formulaire = null;
                Uri requestUri = new UriFactory
                {
                    token = token,
                    category = "ApiInfoSubstances",
                }.GetUri();
                new HTTPRequestInstance(formulaire, requestUri, HTTPMethods.Get, CallbackDefault, callback);
            }

            /// <summary>
            /// Physical properties of one substance as the server sends them, later turned into a
            /// physics Substance and its 2D material.
            /// </summary>
            public class Data
            {
                public int idInfoSubstance;
                public int solidity;
                public float resistanceCoef;
                public float friction;
                public float bounciness;
                public string keyName;
                public float physicReactionSensibility;


                public Data() { }

                public static Data Load(JsonData json)
                {
                    Data data = new Data
                    {
                        idInfoSubstance = Tools.getJsonInt(json, "idInfoSubstance"),
                        solidity = Tools.getJsonInt(json, "solidity"),
                        resistanceCoef = Tools.getJsonFloat(json, "resistanceCoef"),
                        friction = Tools.getJsonFloat(json, "friction"),
                        bounciness = Tools.getJsonFloat(json, "bounciness"),
                        keyName = Tools.getJsonString(json, "keyName"),
                        physicReactionSensibility = Tools.getJsonFloat(json, "physicReactionSensibility"),

                    };
                    return data;
                }

                /// <summary>
                /// The return value is always null; the result of this method is the refilled
                /// static list.
                /// </summary>
                public static object Convert(List<Data> dataList)
                {
                    // Index 0 of substanceList is filled with a default Substance, so each loaded
                    // substance follows it in server order. Each load replaces the list.
                    Assets.Materials.physics.Substance.substanceList.Clear();
                    Assets.Materials.physics.Substance.substanceList.Add(new Assets.Materials.physics.Substance());
                    for (int i = 0; i < dataList.Count; i++)
                    {
                        Assets.Materials.physics.Substance substance = new Assets.Materials.physics.Substance();
                        // canBurn false and ignitionTemperature 100 are fixed values here, set the
                        // same for every loaded substance.
                        substance.canBurn = false;
                        substance.id = dataList[i].idInfoSubstance;
                        substance.resistanceCoef = 1f;
                        substance.ignitionTemperature = 100f;
                        substance.solidity = dataList[i].solidity;
                        substance.resistanceCoef = dataList[i].resistanceCoef;
                        substance.name = dataList[i].keyName;
                        // Each substance gets its own PhysicsMaterial2D, named after its keyName
                        // and carrying the server's bounciness and friction.
                        PhysicsMaterial2D material2D = new PhysicsMaterial2D
                        {
                            name = dataList[i].keyName,
                            bounciness = dataList[i].bounciness,
                            friction = dataList[i].friction
                        };
                        substance.materialPhysic = material2D;
                        substance.physicReactionSensibility = dataList[i].physicReactionSensibility;

                        Assets.Materials.physics.Substance.substanceList.Add(substance);
                    }
                    return null;
                }
            }
        }
        #endregion

        #region ### USER ###
        /*
         * Regroupement des requêtes relatives aux utilisateurs
         */
        private static partial class User
        {

            /// <summary>
            /// Handles the full game data load. The ApiRenvevo node is spread over an eight-slot
            /// array passed with -1: 0 user, 1 element references, 2 the result of
            /// Substance.Data.Convert, 4 achievements, 5 sorted customizations, 6 rank lists, 7
            /// shop values. Slots that are not written stay null, and readers pick values by index,
            /// so the slot order must be kept.
            /// </summary>
            private static void CallbackLoadRenvevoData(HTTPResponse response, Callback callback, int errorCode = -1)
            {
                if (response == null)
                {
                    callback(null, -1);
                    return;
                }
                JsonData json = JsonMapper.ToObject(response.DataAsText);
                JsonData apiRenvevoJason = json["ApiRenvevo"];

               
                object[] datas = new object[

                    8];
                // ApiUser may be missing or null; slot 0 then stays null.
                if (Tools.jsonContainAndNotNull(apiRenvevoJason, "ApiUser")) {
                  
                    datas[0] = User.Data.Convert(Data.Load(apiRenvevoJason["ApiUser"]));
                }


                List<ElementReference.Data> elementReferenceDataList = new List<ElementReference.Data>();
                // The reply must carry ApiElements, ApiInfoSubstance, Ranks, ApiInfoChest and
                // ApiInfoAchievement; only ApiUser and ApiCustomization are checked before they
                // are read.
                JsonData elementReference = apiRenvevoJason["ApiElements"];
                
                for (int i = 0; i < elementReference.Count; i++)
                {
                    elementReferenceDataList.Add(ElementReference.Data.Load(elementReference[i]));
                }
                datas[1] = ElementReference.Data.ConvertList(elementReferenceDataList);

                List<Substance.Data> substanceDataList = new List<Substance.Data>();
                elementReference = apiRenvevoJason["ApiInfoSubstance"];
                for (int i = 0; i < elementReference.Count; i++)
                {
                    substanceDataList.Add(Substance.Data.Load(elementReference[i]));
                }
                // Convert refills the static substanceList as a side effect and returns null, so
                // slot 2 holds null and readers get the substances from that list.
                datas[2] = Substance.Data.Convert(substanceDataList);     

                List<Ranks.Data> rankDataList = new List<Ranks.Data>();
                elementReference = apiRenvevoJason["Ranks"];
                for (int i = 0; i < elementReference.Count; i++)
                {
                    rankDataList.Add(Ranks.Data.Load(elementReference[i]));
                }
                // Each entry is a Ranks.Data built from one inner array of the Ranks node.
                datas[6] = rankDataList;
                Debug.Log(datas[6]);

                // Without an ApiCustomization key, slot 5 stays null.
                if (apiRenvevoJason.Keys.Contains("ApiCustomization"))
                {
                    
                    List<Customization.Data> customizationDataList = new List<Customization.Data>();
                    elementReference = apiRenvevoJason["ApiCustomization"];
                    for (int i = 0; i < elementReference.Count; i++)
                    {
                        customizationDataList.Add(Customization.Data.Load(elementReference[i]));
                    }

                    datas[5] = Customization.Data.ConvertAndSortList(customizationDataList);
                }

                // Chest references stay local to this method: they only price the achievement
                // rewards below and are not put into datas.
                List<ChestReference.Data> ChestReferenceDataList = new List<ChestReference.Data>();
                elementReference = apiRenvevoJason["ApiInfoChest"];
                for (int i = 0; i < elementReference.Count; i++)
                {
                    ChestReferenceDataList.Add(ChestReference.Data.Load(elementReference[i]));
                }

                List<Achievement.Data> achievements = new List<Achievement.Data>();
                elementReference = apiRenvevoJason["ApiInfoAchievement"];
                for (int i = 0; i < elementReference.Count; i++)
                {
                    achievements.Add(Achievement.Data.Load(elementReference[i]));
                }

                // The array is sized from elementReference, which still points at
                // ApiInfoAchievement here. Reading another node into elementReference between the
                // loop above and this line would change the size.
                Renvevo.Achievement.Achievement[] achievementArray = new Renvevo.Achievement.Achievement[elementReference.Count];
                for (var i = 0; i < elementReference.Count; i++)
                {
                    achievementArray[i] = Achievement.Data.Convert(achievements[i]);
                    if (achievementArray[i].level != null)
                    {
                        // Each server level gives the reward of the array slot of its number.
                        for (var k = 0; k < achievements[i].levels.Count; k++)
                        {
                            // Level 1 gives j = 0, and level 3 gives j = 2, so each level number
                            // must fall within achievementArray[i].level. A level whose chest id
                            // has no match keeps the reward that Convert gave it.
                            int j = achievements[i].levels[k].level - 1;
                            if (ChestReferenceDataList.Exists(x => x.idInfoChest == achievements[i].levels[k].api_InfoChest_idInfoChest))
                            {
                                ChestReference.Data chestReference = ChestReferenceDataList.Find(x => x.idInfoChest == achievements[i].levels[k].api_InfoChest_idInfoChest);
                                // The reward is the larger of the chest's two amounts: soft 50
                                // with hard 5 gives 50 soft currency, and soft 5 with hard 50
                                // gives 50 hard. On a tie, such as 10 and 10, hard currency wins
                                // because the test is strictly greater.
                                if (chestReference.softCurrency > chestReference.hardCurrency)
                                {
                                    achievementArray[i].level[j].reward = new AchievementReward(_REWARDS.softCurrency, chestReference.softCurrency);
                                }
                                else
                                {
                                    achievementArray[i].level[j].reward = new AchievementReward(_REWARDS.hardCurrency, chestReference.hardCurrency);
                                }
                            }
                        }
                    }


                }
                datas[4] = achievementArray;
                List<int> shopEntries = new List<int>();
                // Slot 7 has a fixed order: index 0 is HardCurrencyInSoft, 1 is SlotPriceInitial
                // and 2 is SlotPriceCoef, and readers take them by position.
                shopEntries.Add(Tools.getJsonInt(apiRenvevoJason, "HardCurrencyInSoft"));
                shopEntries.Add(Tools.getJsonInt(apiRenvevoJason, "SlotPriceInitial"));
                shopEntries.Add(Tools.getJsonInt(apiRenvevoJason, "SlotPriceCoef"));
                datas[7] = shopEntries;

                callback(datas, -1);
            }



            #region ranked

            /// <summary>
            /// Reads the ApiUserData array of the ranking reply and passes one RankedUser.Data per
            /// element, in server order, with code -1. An empty array gives an empty list.
            /// </summary>
            private static void CallbackRankedUserList(HTTPResponse response, Callback callback, int errorCode = -1)
                {
                    if (response == null)
                    {
                        callback(null, -1);
                        return;
                    }
                    JsonData json = JsonMapper.ToObject(response.DataAsText);

                    JsonData listUser = json["ApiUserData"];

                    List<RankedUser.Data> rankedUserDataList = new List<RankedUser.Data>();
                    for (int i = 0; i<listUser.Count; i++)
                    {
                        rankedUserDataList.Add(RankedUser.Data.Load(listUser[i]));
                    }

                    callback(rankedUserDataList, -1);
                }
            #endregion
        }
        #endregion

    }
}
