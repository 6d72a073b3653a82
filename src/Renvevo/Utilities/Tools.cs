/*
 * Static helpers in three groups. The first collects one component type from the 2D colliders
 * overlapping a point or box. The second builds a level link and shares it, both through the
 * native share sheet and by copying it to the clipboard, with a toast and analytics events. The
 * third adds JsonData extension readers that return a default value instead of failing when a key
 * is missing, null or of the wrong type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using I2.Loc;
using LitJson;

namespace Renvevo.Utilities
{
    public static class Tools
    {
        /// <summary>
        /// Each collider's own GameObject is checked, not its parents. An object with two
        /// overlapping colliders is therefore added twice.
        /// </summary>
        public static List<T> GetComponentsAt<T>(Vector2 val_worldPos)
        {
            List<T> l_list = new List<T>();
            Collider2D[] l_colls = Physics2D.OverlapPointAll(val_worldPos);

            for (int i = 0; i < l_colls.Length; ++i)
            {
                if (l_colls[i] != null)
                {
                    T l_component = l_colls[i].gameObject.GetComponent<T>();
                    if (l_component != null)
                        l_list.Add(l_component);
                }
            }

            return l_list;
        }

        public static List<T> GetComponentsAt<T>(Vector2 val_worldPos, Vector2 val_size)
        {
            List<T> l_list = new List<T>();
            // An angle of 0 keeps the box axis-aligned. val_size is the full width and height,
            // centred on val_worldPos.
            Collider2D[] l_colls = Physics2D.OverlapBoxAll(val_worldPos, val_size, 0);

            for (int i = 0; i < l_colls.Length; ++i)
            {
                if (l_colls[i] != null)
                {
                    T l_component = l_colls[i].gameObject.GetComponent<T>();
                    if (l_component != null)
                        l_list.Add(l_component);
                }
            }

            return l_list;
        }


        /// <summary>
        /// For example, levelId 42 with user data loaded yields gameId=42 followed by that user's
        /// id. With no user data, the userId parameter is left out.
        /// </summary>
        public static string buildShareLink(int levelId)
        {
            string userIdString = string.Empty;
            if (Main.UserData != null)
            { userIdString = "&userId=" + Main.UserData.iD; }
            string linkString = "https://links.example/LINK_ID?gameId=" + levelId + userIdString;

            Debug.Log("buildShareLink : " + linkString);
            return linkString;
        }

        public static void shareLevel(string linkString, string source = "")
        {

            // Shares first, then copies, so both actions happen and two analytics events are sent.
            mobileNativeShare(linkString, source);
            copyToClipboard(linkString, source);

        }


        public static void copyToClipboard(string linkString, string source = "")
        {

            // A throwaway TextEditor is used to place the text on the system clipboard through
            // SelectAll and Copy.
            TextEditor te = new TextEditor();
            te.text = linkString;
            te.SelectAll();
            te.Copy();

            // The copy has already happened at this point. When no toast manager is available,
            // only an error is logged.
            if (ToastManager.Instance != null)
            {
                ToastManager.Instance.ShowToast(LocalizationManager.GetTermTranslation("CopyClipboard"), 2f, false);
            }
            else
            {
                Debug.LogError("Renvevo.ToastManager.Instance NULL");
            }

            Dictionary<string, System.Object> arguments = new Dictionary<string, System.Object>{
                    {"url",linkString},
                    {"source",source}
            };
            AnalyticsCustom.sendEvent("Share", "copyToClipboard", string.Empty, -1, arguments);

        }


        public static void mobileNativeShare(string linkString, string source = "")
        {
            UM_ShareUtility.ShareMedia(string.Empty, linkString);

            Dictionary<string, System.Object> arguments = new Dictionary<string, System.Object>{
                    {"url",linkString},
                    {"source",source}
            };
            // Sends the same category, action and arguments as copyToClipboard.
            AnalyticsCustom.sendEvent("Share", "copyToClipboard", string.Empty, -1, arguments);
        }



        /**
         * returns null if not found
         * **/
        public static string getJsonString(this JsonData json, string key)
        {

            // The key is checked before it is indexed, so a missing key returns early.
            if (!json.Keys.Contains(key) || json[key] == null)
            { return null; }

            // Values that are not strings are not converted. For example, {"n":5} gives null for
            // "n".
            if (!json[key].IsString)
            { return null; }

            return (string)json[key];
        }

        public static int getJsonInt(this JsonData json, string key)
        {

            // A missing key, a null value or a value that is not an int all give 0. A long or a
            // double such as 3.0 therefore reads the same as a stored 0.
            if (!json.Keys.Contains(key) || json[key] == null)
            { return 0; }

            if (!json[key].IsInt)
            { return 0; }

            return (int)json[key];
        }

        public static bool getJsonBool(this JsonData json, string key)
        {

            // A string such as "true" is not parsed and gives false.
            if (!json.Keys.Contains(key) || json[key] == null)
            { return false; }

            if (!json[key].IsBoolean)
            { return false; }

            return (bool)json[key];
        }

        public static float getJsonFloat(this JsonData json, string key)
        {

            if (!json.Keys.Contains(key) || json[key] == null)
            { return 0; }

            // Accepts double, int or long. A double is narrowed to float and may lose precision.
            if (json[key].IsDouble)
            { return (float)(double)json[key]; }
            else if (json[key].IsInt)
            { return (int)json[key]; }
            else if (json[key].IsLong)
            { return (long)json[key]; }

            // Strings, booleans, objects and arrays give 0.
            return 0;
        }

        public static bool jsonContainAndNotNull(this JsonData json, string key)
        {
            // A key that is present but holds null counts as absent.
            if (json.Keys.Contains(key) && json[key] != null)
                return true;
            return false;
        }

    }

}
