/*
 * Parses server JSON into chest, prefab code, customization and level element records, converts
 * them into shop and game types, and sends the HTTP requests that create, patch and delete prefab
 * code, level elements and ground polygons. Each request method puts string fields in a dictionary
 * and passes them to CreateHTTPRequest with a category, a method name, an HTTP verb, a response
 * handler and the caller's callback; Code.Delete builds its request from a UriFactory instead. The
 * Code and Element handlers parse the reply text with LitJson and call back with null on failure,
 * or with true, an id or a converted record on success, always passing -1 as the second argument.
 * Load methods read named keys through the getJson helpers, and the Convert methods copy those
 * fields into new objects. A ground polygon create or patch that succeeds increments the shared
 * Settings.levelData.lastGroundPolygonId, and Settings.state decides which fields an object create
 * sends.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using LitJson;
using BestHTTP;
using Renvevo.Utilities;
using Renvevo.Api.Utilities;
using InstanceHTTP = Renvevo.Api.Utilities.HTTPRequestInstance;
using Renvevo.Shop;
using Newtonsoft.Json;

namespace Renvevo.Api
{
    public static partial class ApiConnection
    {
        private static partial class ChestReference
        {
            /// <summary>
            /// One chest record as read from JSON; ConvertList later copies a list of these into
            /// shop chests.
            /// </summary>
            public class Data
            {
                /// <summary>
                /// Load reads each field from a string key with the same spelling, so renaming a
                /// field here does not change which JSON key is read.
                /// </summary>
                public int idInfoChest;
                public string keyName;
                public int softCurrency;
                public int variationSoftCurrency;
                public int hardCurrency;
                public int variationHardCurrency;
                public float percentageHardCurrency;
                public int xp;
                public int variationXP;
                public bool isSalable;
                public int costSoftCurrency;
                public int costHardCurrency;

                /// <summary>
                /// Starts as an empty list and is filled only by Load, in JSON array order; a Data
                /// built any other way has no elements until some are added.
                /// </summary>
                public List<Element> elements = new List<Element>();

                // Loader
                public static Data Load(JsonData json)
                {
                    // All scalar fields are set in the object initializer before the element loop,
                    // so elements are appended to an already filled record.
                    Data data = new Data()
                    {
                        idInfoChest = json.getJsonInt("idInfoChest"),
                        keyName = json.getJsonString("keyName"),
                        softCurrency = json.getJsonInt("softCurrency"),
                        variationSoftCurrency = json.getJsonInt("variationSoftCurrency"),
                        hardCurrency = json.getJsonInt("hardCurrency"),
                        variationHardCurrency = json.getJsonInt("variationHardCurrency"),
                        percentageHardCurrency = json.getJsonFloat("percentageHardCurrency"),
                        xp = json.getJsonInt("xp"),
                        variationXP = json.getJsonInt("variationXP"),
                        isSalable = json.getJsonBool("isSalable"),
                        costSoftCurrency = json.getJsonInt("costSoftCurrency"),
                        costHardCurrency = json.getJsonInt("costHardCurrency")
                    };
                    // Each chest carries its contents under "ApiInfoChestElement"; that key must
                    // be present, since its Count is read without a check.
                    for (int i = 0; i < json["ApiInfoChestElement"].Count; i++)
                    {
                        // Each pass looks up the ApiInfoChestElement key again and loads entry i,
                        // so elements keep the JSON array order.
                        data.elements.Add(Element.Load(json["ApiInfoChestElement"][i]));
                    }
                    // A chest whose ApiInfoChestElement array is empty is returned with an empty
                    // element list.
                    return data;
                }

                /// <summary>
                /// Copies loaded chest data field by field into the shop's chest type, keeping list
                /// and element order.
                /// </summary>
                public static List<Renvevo.Shop.ChestReference> ConvertList(List<Data> data)
                {
                    // A new list is built on each call; an empty input gives an empty list, and a
                    // null input throws at data.Count.
                    List<Renvevo.Shop.ChestReference> list = new List<Renvevo.Shop.ChestReference>();
                    for (int i = 0; i < data.Count; i++)
                    {
                        // Every scalar field is copied one to one; no value is scaled or checked
                        // on the way.
                        Renvevo.Shop.ChestReference chest = new Renvevo.Shop.ChestReference()
                        {
                            idInfoChest = data[i].idInfoChest,
                            keyName = data[i].keyName,
                            softCurrency = data[i].softCurrency,
                            variationSoftCurrency = data[i].variationSoftCurrency,
                            hardCurrency = data[i].hardCurrency,
                            variationHardCurrency = data[i].variationHardCurrency,
                            percentageHardCurrency = data[i].percentageHardCurrency,
                            xp = data[i].xp,
                            variationXP = data[i].variationXP,
                            isSalable = data[i].isSalable,
                            costSoftCurrency = data[i].costSoftCurrency,
                            costHardCurrency = data[i].costHardCurrency
                        };
                        // Elements are converted one by one, so each shop chest gets its own
                        // element objects.
                        for (int j = 0; j < data[i].elements.Count; j++)
                        {
                            // chest.elements must already be a non-null list on the shop chest
                            // type, since Add is called on it straight after construction.
                            chest.elements.Add(Element.Convert(data[i].elements[j]));
                        }
                        // Chests are appended in input order, so index i of the result matches
                        // index i of data.
                        list.Add(chest);
                    }
                    return list;
                }

                /// <summary>
                /// One content row of a chest, loaded from a single object of the
                /// ApiInfoChestElement array.
                /// </summary>
                public class Element
                {
                    public int idInfoChestElement;
                    public int api_InfoChest_idInfoChest;
                    public int api_infoElement_idInfoElement;
                    public string quality;
                    public int quantity;

                    // Loader
                    public static Element Load(JsonData json)
                    {
                        // Nothing here compares api_InfoChest_idInfoChest with the parent chest's
                        // idInfoChest; the value is stored as the JSON gives it.
                        Element element = new Element()
                        {
                            idInfoChestElement = json.getJsonInt("idInfoChestElement"),
                            api_InfoChest_idInfoChest = json.getJsonInt("api_InfoChest_idInfoChest"),
                            api_infoElement_idInfoElement = json.getJsonInt("api_infoElement_idInfoElement"),
                            quality = json.getJsonString("quality"),
                            quantity = json.getJsonInt("quantity")
                        };
                        return element;
                    }

                    /// <summary>
                    /// Copies every field, including the info element id, into the shop's element
                    /// type.
                    /// </summary>
                    public static Renvevo.Shop.ChestReference.Element Convert(Element data)
                    {
                        // A new shop element is made on every call; all its fields are ints or
                        // strings, so changing the result leaves the loaded Element unchanged.
                        Renvevo.Shop.ChestReference.Element element = new Renvevo.Shop.ChestReference.Element()
                        {
                            idInfoChestElement = data.idInfoChestElement,
                            api_InfoChest_idInfoChest = data.api_InfoChest_idInfoChest,
                            api_infoElement_idInfoElement = data.api_infoElement_idInfoElement,
                            quality = data.quality,
                            quantity = data.quantity
                        };
                        return element;
                    }
                }
            }
        }

        /// <summary>
        /// Prefab code requests: Create, UpdateName, Update and Delete all target the
        /// ApiPrefabCodes category and share CallbackDefault, while Data loads a record and turns
        /// its code block into a BlocsPrefabs.
        /// </summary>
        private static class Code
        {
            /// <summary>
            /// The errorCode argument is not read; whether the response is missing or present, -1
            /// is the second value passed to the callback.
            /// </summary>
            private static void CallbackDefault(HTTPResponse response, Callback callback, int errorCode = -1)
            {
                // A null response means the request failed; the callback gets null.
                if (response == null)
                {
                    callback.Invoke(null, -1);
                    return;
                }

                // The whole reply text is parsed before any key is read, and the ApiPrefab object
                // is then handed to Data.Load.
                JsonData json = JsonMapper.ToObject(response.DataAsText);
                // Create and update answers both carry the record under "ApiPrefab", and only its
                // id is passed to the callback.
                Data data = Data.Load(json["ApiPrefab"]);
                // The name and code block loaded with the id are not passed on, so the callback's
                // first argument is the int id alone.
                callback.Invoke(data.idPrefab, -1);
            }

            /// <summary>
            /// Only the code block is sent; the new record's id reaches the caller through
            /// CallbackDefault.
            /// </summary>
            public static void Create(string token, string codeBlock, Callback callback)
            {
                Dictionary<string, string> fields = new Dictionary<string, string>
                {
                    { "CodeBlock", codeBlock }
                };

                CreateHTTPRequest(fields, token, "ApiPrefabCodes", "createNewPrefabCode", HTTPMethods.Post, CallbackDefault, callback);
            }

            /// <summary>
            /// iD arrives already as a string, so it is sent exactly as given, without any number
            /// formatting.
            /// </summary>
            public static void UpdateName(string token, string iD, string name, Callback callback)
            {
                Dictionary<string, string> fields = new Dictionary<string, string>()
                {
                    {"IdPrefab", iD },
                    {"Name", name }
                };
                CreateHTTPRequest(fields, token, "ApiPrefabCodes", "patchName", HTTPMethods.Patch, CallbackDefault, callback);
            }

            /// <summary>
            /// Same request shape as UpdateName, but the second field is CodeBlock and the method
            /// is patchCodeBlock; both use PATCH and name the record with IdPrefab.
            /// </summary>
            public static void Update(string token, string iD, string codeBlock, Callback callback)
            {
                Dictionary<string, string> fields = new Dictionary<string, string>()
                {
                    {"IdPrefab", iD },
                    {"CodeBlock", codeBlock }
                };
                CreateHTTPRequest(fields, token, "ApiPrefabCodes", "patchCodeBlock", HTTPMethods.Patch, CallbackDefault, callback);
            }

            public static void Delete(string token, string iD, Callback callback)
            {
                Dictionary<string, string> fields = new Dictionary<string, string>()
                {
                    {"IdPrefabCode", iD }
                };
                // Delete builds the request directly instead of going through CreateHTTPRequest,
                // and sends the id as "IdPrefabCode" rather than "IdPrefab".
                UriFactory factory = new UriFactory()
                {
                    token = token,
                    category = "ApiPrefabCodes",
                    method = "deletePrefabCodeById"
                };
                // The factory receives the token, category and method that the other requests pass
                // to CreateHTTPRequest.
                Uri uri = factory.GetUri();
                // The same CallbackDefault and caller callback are passed here as in Create and
                // the updates, so a delete reply is read through the same ApiPrefab path.
                new HTTPRequestInstance(fields, uri, HTTPMethods.Delete, CallbackDefault, callback);
            }

            /// <summary>
            /// The record's id is read from the JSON key idPrefabCode but held as idPrefab.
            /// </summary>
            public class Data
            {
                public int idPrefab;
                public string name;
                public string codeBlock;

                // Loader
                public static Data Load(JsonData json)
                {
                    Data data = new Data()
                    {
                        idPrefab = json.getJsonInt("idPrefabCode"),
                        name = json.getJsonString("name"),
                        codeBlock = json.getJsonString("codeBlock")
                    };
                    return data;
                }

                /// <summary>
                /// codeBlock must be JSON text, since it is parsed with JsonMapper.ToObject before
                /// any block is built.
                /// </summary>
                public static BlocsPrefabs Convert(Data data)
                {
                    BlocsPrefabs blocs = new BlocsPrefabs();
                    // The stored id and name are copied unchanged; only the code block is
                    // transformed.
                    blocs.idBlocsPrefabs = data.idPrefab;
                    blocs.name = data.name;

                    // The code block is a JSON array of blocks; each entry becomes one block
                    // instance, in order.
                    JsonData json = JsonMapper.ToObject(data.codeBlock);
                    // A null result, for example from an empty code block, leaves the block list
                    // empty.
                    if (json != null)
                    {
                        // Each array entry is handed to a fresh BlockInstance through
                        // loadFromJson, and blockList must already exist on a new BlocsPrefabs for
                        // Add to work.
                        for (int i = 0; i < json.Count; i++)
                            blocs.blockList.Add(new BlockInstance().loadFromJson(json[i]));
                    }
                    return blocs;
                }
            }
        }

        /// <summary>
        /// Customization items: Data.Load reads one server record, Convert maps it to a
        /// CustomizationObject, and ConvertAndSortList splits a list of records into all, owned and
        /// worn lists.
        /// </summary>
        public static class Customization
        {
            private static void CallbackDefault(HTTPResponse response, Callback callback, int errorCode = -1)
            {
                // A missing response gives the callback null and -1, as in the other handlers of
                // this file.
                if (response == null)
                {
                    callback.Invoke(null, -1);
                    return;
                }

                JsonData json = JsonMapper.ToObject(response.DataAsText);
                JsonData jsonCustomization = json["ApiCustomization"];
            }

            /// <summary>
            /// inInventory is read as a bool and isEquipped as an int, and ConvertAndSortList
            /// decides list membership from these two fields.
            /// </summary>
            public class Data
            {
                public int idCustomization;
                public string name;
                public string type;
                public int quality;
                public int cost;
                public bool inInventory;
                public int isEquipped;

                // Loader
                public static Data Load(JsonData json)
                {
                    Data data = new Data()
                    {
                        idCustomization = json.getJsonInt("idCustomization"),
                        name = json.getJsonString("name"),
                        type = json.getJsonString("type"),
                        quality = json.getJsonInt("quality"),
                        cost = json.getJsonInt("cost"),
                        inInventory = json.getJsonBool("inInventory"),
                        isEquipped = json.getJsonInt("isEquiped")
                    };
                    return data;
                }

                public static CustomizationObject Convert(Data data)
                {
                    // Only id, name, quality and cost are copied; inInventory and isEquipped are
                    // not, so owned and worn state exists only through the list ConvertAndSortList
                    // puts the object in.
                    CustomizationObject custo = new CustomizationObject();
                    custo.id = data.idCustomization;
                    custo.name = data.name;
                    custo.quality = data.quality;
                    custo.cost = data.cost;
                    // Type names map to 1 fur, 2 hat, 3 clothes, 4 stick; any other string,
                    // including null, gives -1.
                    switch (data.type)
                    {
                        // The string switch is case-sensitive: "hat" gives 2, while "Hat" falls to
                        // the default and gives -1.
                        case "fur": custo.type = 1; break;
                        case "hat": custo.type = 2; break;
                        case "clothes": custo.type = 3; break;
                        case "stick": custo.type = 4; break;
                        default: custo.type = -1; break;
                    }
                    return custo;
                }

                /// <summary>
                /// Keeps input order and duplicates, unlike ConvertAndSortList, and makes one new
                /// object per record.
                /// </summary>
                public static List<CustomizationObject> ConvertList(List<Data> dataList)
                {
                    List<CustomizationObject> list = new List<CustomizationObject>();

                    for (int i = 0; i < dataList.Count; i++)
                    {
                        list.Add(Convert(dataList[i]));
                    }

                    return list;
                }

                /// <summary>
                /// Returns three lists: index 0 holds every distinct item, index 1 the owned ones,
                /// index 2 the worn ones.
                /// </summary>
                public static List<CustomizationObject>[] ConvertAndSortList(List<Data> data)
                {
                    // All three lists are created even for empty input, so a caller can always
                    // index 0 to 2.
                    List<CustomizationObject>[] list = new List<CustomizationObject>[3];
                    for (int i = 0; i < 3; i++)
                    {
                        list[i] = new List<CustomizationObject>();
                    }

                    // For records with ids 5 (owned, isEquipped 1), 7 (not owned) and 5 again
                    // (owned), the lists become [5, 7], [5] and [5]; the second 5 is skipped
                    // because AddIfAbsent finds id 5 already present.
                    for (int i = 0; i < data.Count; i++)
                    {
                        // The "all" list keeps only the first entry for each id; later duplicates
                        // are skipped for every list.
                        if (AddIfAbsent(list[0], Convert(data[i])))
                        {
                            // Owned items also go to the owned list, and owned items whose
                            // isEquipped is exactly 1 also go to the worn list; an unowned item is
                            // never counted as worn.
                            if (data[i].inInventory)
                            {
                                // Convert is called again for each list, so the three lists hold
                                // separate objects for the same item.
                                list[1].Add(Convert(data[i]));
                                // An owned item with isEquipped 0, 2 or any value other than 1
                                // stays only in the all and owned lists.
                                if (data[i].isEquipped == 1)
                                {
                                    list[2].Add(Convert(data[i]));
                                }
                            }
                        }
                    }

                    return list;
                }

                /// <summary>
                /// Adds only if no entry with the same id exists; returns whether it was added.
                /// </summary>
                internal static bool AddIfAbsent(List<CustomizationObject> customizationObjects, CustomizationObject newObject)
                {
                    // Linear search, so sorting n items costs O(n²) comparisons.
                    if(customizationObjects.FindIndex(x => x.id == newObject.id) == -1)
                    {
                        // The object is appended at the end, so the all list keeps the order in
                        // which ids were first seen.
                        customizationObjects.Add(newObject);
                        return true;
                    }
                    // With ids {3, 4} already in the list, a new object with id 4 gives FindIndex
                    // 1, so nothing is added and false is returned.
                    return false;
                }
            }
        }

        private static partial class Element
        {
            /// <summary>
            /// Handler used only by CreateDeleteGround; it answers true on success and carries no
            /// element data back.
            /// </summary>
            private static void CallbackDefault(HTTPResponse response, Callback callback, int errorCode = -1)
            {
                if(response == null)
                {
                    callback.Invoke(null, -1);
                    return;
                }

                // Unlike the ground polygon handlers, this one looks for Error only inside Result,
                // so a top-level Error key is not treated as a failure here.
                JsonData json = JsonMapper.ToObject(response.DataAsText);
                // Errors come wrapped as Result.Error; a response without "Result" counts as
                // success.
                if (json.jsonContainAndNotNull("Result"))
                {
                    JsonData result = json["Result"];
                    if (result.Keys.Contains("Error"))
                    {
                        JsonData error = result["Error"];
                        // The message value is logged as it appears in the reply, and then the
                        // callback gets null so the caller can tell failure from the true of
                        // success.
                        Debug.LogError(error["message"]);
                        callback.Invoke(null, -1);
                        return;
                    }
                }
                // Success yields true rather than data; the error code argument is ignored and -1
                // is always passed on.
                callback.Invoke(true, -1);
            }

            /// <summary>
            /// Handler for CreateObject and DeleteObject; it hands back an object built by
            /// Data.ConvertToObject.
            /// </summary>
            private static void CallbackObject(HTTPResponse response, Callback callback, int errorCode = -1)
            {
                if (response == null)
                {
                    callback.Invoke(null, -1);
                    return;
                }

                JsonData json = JsonMapper.ToObject(response.DataAsText);
                if (json.jsonContainAndNotNull("Result"))
                {
                    JsonData result = json["Result"];
                    if (result.Keys.Contains("Error"))
                    {
                        JsonData error = result["Error"];
                        Debug.LogError(error["message"]);
                        callback.Invoke(null, -1);
                        return;
                    }
                }

                // With no "ApiElement" in the response, an empty Data is converted, so the caller
                // still gets an object built from default field values.
                Data data = new Data();
                // The presence check lets a delete reply with no ApiElement still reach the
                // callback instead of stopping at a missing key.
                if (json.jsonContainAndNotNull("ApiElement"))
                {
                    data = Data.Load(json["ApiElement"]);
                }

                callback.Invoke(Data.ConvertToObject(data), -1);
            }

            /// <summary>
            /// Handler for CreateGround and DeleteGround, both the single and the list forms, so
            /// every one of those replies must hold an ApiElement.
            /// </summary>
            private static void CallbackGround(HTTPResponse response, Callback callback, int errorCode = -1)
            {
                if (response == null)
                {
                    callback.Invoke(null, -1);
                    return;
                }

                JsonData json = JsonMapper.ToObject(response.DataAsText);
                if (json.jsonContainAndNotNull("Result"))
                {
                    JsonData result = json["Result"];
                    if (result.Keys.Contains("Error"))
                    {
                        JsonData error = result["Error"];
                        Debug.LogError(error["message"]);
                        callback.Invoke(null, -1);
                        return;
                    }
                }

                // Unlike the object and pipe callbacks, "ApiElement" is read without a presence
                // check.
                Data data = Data.Load(json["ApiElement"]);
                // The converted ground is what the caller receives; a failure or a missing
                // response gives null instead.
                callback.Invoke(Data.ConvertToGround(data), -1);
            }
                        
            /// <summary>
            /// Handler used only by CreateUpdatePolygonGround, for a new ground and for a patched
            /// one alike.
            /// </summary>
            private static void CallbackCreateOrPatchGroundPolygon(HTTPResponse response, Callback callback, int errorCode = -1)
            {
                if (response == null)
                {
                    callback.Invoke(null, -1);
                    return;
                }

                JsonData json = JsonMapper.ToObject(response.DataAsText);
                // Ground polygon responses carry "Error" at the top level, not under "Result" as
                // the element callbacks expect.
                if (json.Keys.Contains("Error"))
                {
                    JsonData error = json["Error"];
                    Debug.LogError(error["message"]);
                    callback.Invoke(null, -1);
                    return;
                }
                // The level's last ground polygon id is bumped on every success, whether the call
                // created a new polygon or patched an existing one.
                Settings.levelData.lastGroundPolygonId++;
                callback.Invoke(true, -1);
            }

            /// <summary>
            /// Handler used only by ElementDeleteFerr2DGround; it leaves lastGroundPolygonId
            /// untouched, so deleting a polygon never lowers it.
            /// </summary>
            private static void CallbackDeleteGroundPolygon(HTTPResponse response, Callback callback, int errorCode = -1)
            {
                if (response == null)
                {
                    callback.Invoke(null, -1);
                    return;
                }

                JsonData json = JsonMapper.ToObject(response.DataAsText);
                if (json.Keys.Contains("Error"))
                {
                    JsonData error = json["Error"];
                    Debug.LogError(error["message"]);
                    callback.Invoke(null, -1);
                    return;
                }

                callback.Invoke(true, -1);
            }

            /// <summary>
            /// Handler for CreatePipe and DeletePipe; the callback receives either a pipe or true,
            /// so callers must handle both types.
            /// </summary>
            private static void CallbackPipe(HTTPResponse response, Callback callback, int errorCode = -1)
            {
                if (response == null)
                {
                    callback.Invoke(null, -1);
                    return;
                }
                JsonData json = JsonMapper.ToObject(response.DataAsText);

                if (json.jsonContainAndNotNull("Result"))
                {
                    JsonData result = json["Result"];
                    if (result.Keys.Contains("Error"))
                    {
                        JsonData error = result["Error"];
                        Debug.LogError(error["message"]);
                        callback.Invoke(null, -1);
                        return;
                    }
                }
                // A pipe create answers with the new element, which is converted to a pipe; a
                // delete may answer without one, and then the callback just gets true.
                if (json.jsonContainAndNotNull("ApiElement"))
                {
                    Data data = Data.Load(json["ApiElement"]);
                    callback.Invoke(Data.ConvertToPipe(data), -1);
                }
                else
                {
                    callback.Invoke(true, -1);
                }
            }

            /// <summary>
            /// Deletes one element inside its level; DeleteObject, DeleteGround and DeletePipe
            /// share the deleteElementUsingInventory method and differ only in which handler shapes
            /// the reply.
            /// </summary>
            public static void DeleteObject(string token, Data data, Callback callback)
            {
                Dictionary<string, string> fields = new Dictionary<string, string>()
                {
                    {"IdElement", data.idElement.ToString() },
                    {"ApiLevelDataIdLevelData", data.apiLevelDataIdLevelData.ToString() }
                };
                CreateHTTPRequest(fields, token, "ApiElements", "deleteElementUsingInventory", HTTPMethods.Delete, CallbackObject, callback);
            }

            /// <summary>
            /// The ground form of the single delete, answered through CallbackGround, which reads
            /// ApiElement without checking for it.
            /// </summary>
            public static void DeleteGround(string token, Data data, Callback callback)
            {
                Dictionary<string, string> fields = new Dictionary<string, string>()
                {
                    {"IdElement", data.idElement.ToString() },
                    {"ApiLevelDataIdLevelData", data.apiLevelDataIdLevelData.ToString() }
                };
                CreateHTTPRequest(fields, token, "ApiElements", "deleteElementUsingInventory", HTTPMethods.Delete, CallbackGround, callback);
            }

            /// <summary>
            /// Bulk delete: the ids are sent as one JSON array in "IdElement", and the level id is
            /// read from the first entry, so the list must not be empty.
            /// </summary>
            public static void DeleteGround(string token, List<DataServer> data, Callback callback)
            {
                // Ids are gathered in list order; for entries with ids 12 and 15 the field becomes
                // the JSON text [12,15].
                List<int> idDeleteGround = new List<int>();
                for (int i = 0; i < data.Count; i++)
                {
                    idDeleteGround.Add(data[i].IdElement);
                }
                Dictionary<string, string> fields = new Dictionary<string, string>()
                {
                    {"IdElement", JsonConvert.SerializeObject(idDeleteGround) },
                    {"ApiLevelDataIdLevelData", data[0].IdLevelData.ToString() }
                };
                CreateHTTPRequest(fields, token, "ApiElements", "deleteListElementUsingInventory", HTTPMethods.Delete, CallbackGround, callback);
            }

            public static void DeletePipe(string token, Data data, Callback callback)
            {
                Dictionary<string, string> fields = new Dictionary<string, string>()
                {
                    {"IdElement", data.idElement.ToString() },
                    {"ApiLevelDataIdLevelData", data.apiLevelDataIdLevelData.ToString() }
                };
                CreateHTTPRequest(fields, token, "ApiElements", "deleteElementUsingInventory", HTTPMethods.Delete, CallbackPipe, callback);
            }

            /// <summary>
            /// Sends one object element with its position, rotation, speeds and code block; the
            /// reply comes back through CallbackObject.
            /// </summary>
            public static void CreateObject(string token, Data data, Callback callback)
            {
                // In God state the mission flags are sent too, each bool converted to "0" or "1";
                // other states send only the base object fields.
                if (Settings.state == Settings.State.God)
                {
                    // Positions, rotations and speeds use the invariant culture, so 1.5 is always
                    // sent as "1.5" and never as "1,5" on a device whose locale uses a comma.
                    Dictionary<string, string> fields = new Dictionary<string, string>()
                    {
                        {"IdLevelData", data.apiLevelDataIdLevelData.ToString() },
                        {"IdElement", data.idElement.ToString() },
                        {"Type", data.type.ToString() },
                        {"Layer", data.layer.ToString() },
                        {"Health", data.health.ToString() },
                        {"PositionX", data.positionX.ToString(CultureInfo.InvariantCulture) },
                        {"PositionY", data.positionY.ToString(CultureInfo.InvariantCulture) },
                        {"Gravity", data.apiElementObject.gravity.ToString() },
                        {"RotationY", data.apiElementObject.rotationY.ToString(CultureInfo.InvariantCulture) },
                        {"RotationZ", data.apiElementObject.rotationZ.ToString(CultureInfo.InvariantCulture) },
                        {"MoveSpeed", data.apiElementObject.moveSpeed.ToString(CultureInfo.InvariantCulture) },
                        {"FireSpeed", data.apiElementObject.fireSpeed.ToString(CultureInfo.InvariantCulture) },
                        {"CodeBlock", data.apiElementCode.codeBlock },
                        {"Ghost", Convert.ToInt32(data.apiElementMission.ghost).ToString() },
                        {"WasPlacedByLD", Convert.ToInt32(data.apiElementMission.wasPlaceByLd).ToString() },
                        {"CanMove", Convert.ToInt32(data.apiElementMission.canMove).ToString() },
                        {"CanRotate", Convert.ToInt32(data.apiElementMission.canRotate).ToString() },
                        {"CanFlip", Convert.ToInt32(data.apiElementMission.canFlip).ToString() },
                        {"CanProgram", Convert.ToInt32(data.apiElementMission.canProgram).ToString() },
                        {"CanDelete", Convert.ToInt32(data.apiElementMission.canDelete).ToString() },
                        {"CanClone", Convert.ToInt32(data.apiElementMission.canClone).ToString() }
                    };
                    // The God-state request carries no ApiPrefabObjectIdPrefabObject field, even
                    // when the prefab id is positive.
                    CreateHTTPRequest(fields, token, "ApiElements", "createElementUsingInventory", HTTPMethods.Post, CallbackObject, callback);
                }
                else
                {
                    // The same base fields as the God branch, without the eight mission flags.
                    Dictionary<string, string> fields = new Dictionary<string, string>()
                    {
                        {"IdLevelData", data.apiLevelDataIdLevelData.ToString() },
                        {"IdElement", data.idElement.ToString() },
                        {"Type", data.type.ToString() },
                        {"Layer", data.layer.ToString() },
                        {"Health", data.health.ToString() },
                        {"PositionX", data.positionX.ToString(CultureInfo.InvariantCulture) },
                        {"PositionY", data.positionY.ToString(CultureInfo.InvariantCulture) },
                        {"Gravity", data.apiElementObject.gravity.ToString() },
                        {"RotationY", data.apiElementObject.rotationY.ToString(CultureInfo.InvariantCulture) },
                        {"RotationZ", data.apiElementObject.rotationZ.ToString(CultureInfo.InvariantCulture) },
                        {"MoveSpeed", data.apiElementObject.moveSpeed.ToString(CultureInfo.InvariantCulture) },
                        {"FireSpeed", data.apiElementObject.fireSpeed.ToString(CultureInfo.InvariantCulture) },
                        {"CodeBlock", data.apiElementCode.codeBlock }
                    };
                    // The prefab link is sent only for a positive id, so zero or negative means
                    // the object has no prefab.
                    if(data.apiElementObject.apiPrefabObjectIdPrefabObject > 0)
                    {
                        fields.Add("ApiPrefabObjectIdPrefabObject", data.apiElementObject.apiPrefabObjectIdPrefabObject.ToString());
                    }

                    CreateHTTPRequest(fields, token, "ApiElements", "createElementUsingInventory", HTTPMethods.Post, CallbackObject, callback);
                }
            }

            /// <summary>
            /// A ground element sends only its level, id, type, layer, health and position, with no
            /// object, code or mission fields.
            /// </summary>
            public static void CreateGround(string token, Data data, Callback callback)
            {
                Dictionary<string, string> fields = new Dictionary<string, string>()
                {
                    {"IdLevelData", data.apiLevelDataIdLevelData.ToString() },
                    {"IdElement", data.idElement.ToString() },
                    {"Type", data.type.ToString() },
                    {"Layer", data.layer.ToString() },
                    {"Health", data.health.ToString() },
                    {"PositionX", data.positionX.ToString(CultureInfo.InvariantCulture) },
                    {"PositionY", data.positionY.ToString(CultureInfo.InvariantCulture) }
                };
                CreateHTTPRequest(fields, token, "ApiElements", "createElementUsingInventory", HTTPMethods.Post, CallbackGround, callback);
            }

            /// <summary>
            /// Bulk create sends the whole list as one JSON array in "ListElement", serialized with
            /// Json.NET.
            /// </summary>
            public static void CreateGround(string token, List<DataServer> data, Callback callback)
            {
                // The whole list travels as one JSON array, in order; an empty list serializes to
                // [].
                string json = JsonConvert.SerializeObject(data);
                Dictionary<string, string> fields = new Dictionary<string, string>()
                {
                    {"ListElement", json }
                };
                CreateHTTPRequest(fields, token, "ApiElements", "createArrayElementsUsingInventory", HTTPMethods.Post, CallbackGround, callback);
            }

            /// <summary>
            /// Pipe layout travels as an opaque string in "ComplexData".
            /// </summary>
            public static void CreatePipe(string token, Data data, Callback callback)
            {
                // Uses the same base fields as CreateGround plus the complex data, and
                // CallbackPipe turns the reply into a pipe.
                Dictionary<string, string> fields = new Dictionary<string, string>()
                {
                    {"IdLevelData", data.apiLevelDataIdLevelData.ToString() },
                    {"IdElement", data.idElement.ToString() },
                    {"Type", data.type.ToString() },
                    {"Layer", data.layer.ToString() },
                    {"Health", data.health.ToString() },
                    {"PositionX", data.positionX.ToString(CultureInfo.InvariantCulture) },
                    {"PositionY", data.positionY.ToString(CultureInfo.InvariantCulture) },
                    {"ComplexData", data.apiElementComplex.complexData }
                };
                CreateHTTPRequest(fields, token, "ApiElements", "createElementUsingInventory", HTTPMethods.Post, CallbackPipe, callback);
            }

            public static void CreateDeleteGround(string token, List<DataServer> dataToCreate, List<DataServer> dataToDelete, Callback callback)
            {
                // The level id is taken from the first entry of whichever list has items; all
                // entries are assumed to share one level.
                int iDLevelData = 0;
                // With three entries to create and none to delete, IdLevelData comes from the
                // first create entry and ListElementDelete is sent as [].
                if (dataToCreate.Count > 0)
                {
                    iDLevelData = dataToCreate[0].IdLevelData;
                }
                else
                {
                    // With nothing to create, the level id comes from the delete list, so at least
                    // one of the two lists must be non-empty or this index throws.
                    iDLevelData = dataToDelete[0].IdLevelData;
                    // Clearing the create list here makes the check below send "[]" rather than
                    // the serialized empty list.
                    dataToCreate = null;
                }

                // Json.NET writes a null list as the text null, which the checks below replace
                // with [].
                Dictionary<string, string> fields = new Dictionary<string, string>()
                {
                    {"IdLevelData", iDLevelData.ToString() },
                    {"ListElementDelete", JsonConvert.SerializeObject(dataToDelete) },
                    {"ListElementCreate", JsonConvert.SerializeObject(dataToCreate) }
                };
                // Both list fields are always sent; a null list is replaced by "[]" so the payload
                // always holds a JSON array.
                if (dataToCreate == null)
                    fields["ListElementCreate"] = "[]";
                // A null delete list can only get this far when the create list has entries, since
                // otherwise the level id read above would already have failed.
                if(dataToDelete == null)
                    fields["ListElementDelete"] = "[]";
                // CallbackDefault answers only true on success, so no created element data comes
                // back to the caller from this request.
                CreateHTTPRequest(fields, token, "ApiElements", "createDeleteArrayElementsUsingInventory", HTTPMethods.Post, CallbackDefault, callback);
            }

            /// <summary>
            /// The level id is passed in separately rather than taken from the ground, and Type is
            /// sent as "1" in both branches.
            /// </summary>
            public static void CreateUpdatePolygonGround(string token, int iDLevelData, Ferr2DGround ground, Callback callback)
            {
                Dictionary<string, string> fields = new Dictionary<string, string>();

                // With no ground given, the request is filled with placeholder values: id -1,
                // health -1 and polygon data "empty".
                if (ground == null)
                {
                    fields.Add("IdGroundPolygon", "-1");
                    fields.Add("IdLevelData", iDLevelData.ToString());
                    fields.Add("Type", "1");
                    fields.Add("Ghost", "0");
                    fields.Add("Health", "-1");
                    fields.Add("PolygonsData", "empty");
                }
                else
                {
                    // A real ground sends its own ID, Ghost and Health values in place of the
                    // fixed values used when no ground is given.
                    fields.Add("IdGroundPolygon", ground.ID.ToString());
                    fields.Add("IdLevelData", iDLevelData.ToString());
                    fields.Add("Type", "1");
                    fields.Add("Ghost", ground.Ghost.ToString());
                    fields.Add("Health", ground.Health.ToString());
                    // The whole ground object is serialized with Json.NET, so the stored polygon
                    // data follows that type's serializable members.
                    fields.Add("PolygonsData", JsonConvert.SerializeObject(ground));
                }

                // The null and non-null cases go to the same createOrPatchGroundPolygon method and
                // the same handler, so both bump lastGroundPolygonId when they succeed.
                CreateHTTPRequest(fields, token, "ApiGroundPolygons", "createOrPatchGroundPolygon", HTTPMethods.Post, CallbackCreateOrPatchGroundPolygon, callback);
            }

            /// <summary>
            /// Only the polygon id and level id are needed to delete a ground polygon.
            /// </summary>
            public static void ElementDeleteFerr2DGround(string token, int iDLevelData, Ferr2DGround ground, Callback callback)
            {
                // ground must not be null here, since ground.ID is read at once, unlike
                // CreateUpdatePolygonGround, which accepts null.
                Dictionary<string, string> fields = new Dictionary<string, string>()
                {
                    {"IdGroundPolygon", ground.ID.ToString() },
                    {"IdLevelData", iDLevelData.ToString() }
                };
                // The ApiGroundPolygons category is used here as in CreateUpdatePolygonGround, but
                // this reply goes through the handler that leaves the polygon id counter
                // unchanged.
                CreateHTTPRequest(fields, token, "ApiGroundPolygons", "deleteGroundPolygon", HTTPMethods.Delete, CallbackDeleteGroundPolygon, callback);
            }
        }
    }
}
