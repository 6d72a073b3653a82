/*
 * Caches Unity assets in one static dictionary keyed by path. GetAsset fills the dictionary from
 * Resources when a lookup misses, and whole asset bundles, loaded from streaming assets or
 * downloaded, are added in bulk. Each bundle asset is keyed by its path with the resources root
 * and extension stripped, and a Resources copy under the same key is preferred by default. Atlases
 * are split into one entry per sub-asset. The state is shared by every caller, and the first
 * object stored under a key is kept.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Assets.AssetManagment
{
    using Assets.Scripts.AssetManagment;
    public class RessourcesBank
    {

        private static bool logProcess = false;
        /// <summary>
        /// When true, bundle registration first tries Resources at the derived key. It falls back
        /// to the bundle only if that load yields nothing, and tags the entry RESOURCES otherwise.
        /// </summary>
        private static bool preferResourceToBundle = true;
        private static string FILE_TYPE = string.Empty;
        /// <summary>
        /// Prefix removed from bundle asset paths so the rest is usable as a Resources.Load path.
        /// </summary>
        private static string ROOT = "assets/resources/";
        public static string[] assetBundleList = new string[]{
            "ld_deco",
            "ld_object",
            "ld_ai",
            "ld_background",
            "editor_thumbnail",
            "skin_part",
            "skin_part_thumbnail",
        };
        private static string URL_BUNDLE = "https://assets.example/AssetBundles/";
        /// <summary>
        /// GetAsset looks keys up lower-cased, and no code here replaces a key once it is added.
        /// </summary>
        public static Dictionary<string, MonoAsset> assetBank = new Dictionary<string, MonoAsset>();

        public RessourcesBank()
        {
        }
        /// <summary>
        /// Looks up the lower-cased path, and on a miss loads the original-case path from
        /// Resources, as a Sprite when T is Sprite. The result is cached only if found, so a failed
        /// load is retried on every call. Returns default(T) when nothing loaded or the stored
        /// object is not a T.
        /// </summary>
        public static T GetAsset<T>(string assetPath)
        {
            System.Object asset = null;
            if (assetBank.ContainsKey(assetPath.ToLower()))
            {
                asset = assetBank[assetPath.ToLower()].asset;
            }
            else
            {
                asset = GetAssetFromResources<T>(assetPath);
                if (asset != null)
                {
                    AddAsset((UnityEngine.Object)asset, assetPath.ToLower(), AssetSource.RESOURCES);
                }
            }
            if (asset is T)
            {
                return (T)asset;
            }
            return default(T);
        }

        private static void AddAsset(UnityEngine.Object asset, string path, AssetSource src)
        {
            // Dictionary.Add throws on an existing key, which GetAsset avoids by checking
            // ContainsKey first.
            assetBank.Add(path, new MonoAsset(asset, src));
        }

        /// <summary>
        /// Loads the bundle synchronously from the Android folder under streaming assets. On
        /// failure it logs and leaves the bank untouched; otherwise every asset in it is
        /// registered.
        /// </summary>
        public static void LoadBundle(string bundleName)
        {
            string platform = string.Empty;
            platform = "AssetBundles/Android";
            string res = Path.Combine(Path.Combine(Application.streamingAssetsPath, platform), bundleName + FILE_TYPE);
            string path = res;
            string urlPath = Application.streamingAssetsPath + "/AssetBundles/Android/" + bundleName + FILE_TYPE;
            path = urlPath;
            Debug.Log("ANDROID MODE " + path);
            AssetBundle assetbundle = AssetBundle.LoadFromFile(path);
            if (assetbundle == null)
            {
                Debug.Log("Failed to load AssetBundle!");
                return;
            }
            MemoryAssetBundle(assetbundle);
        }
        /// <summary>
        /// Coroutine the caller must start: it yields until the download ends, throws if an error
        /// is reported, and otherwise registers the bundle.
        /// </summary>
        static IEnumerator LoadBundleOnServer(string bundleName)
        {
            using (WWW www = new WWW(URL_BUNDLE + bundleName + FILE_TYPE))
            {
                yield return www;
                if (www.error != null)
                {
                    throw new System.Exception("WWW download had an error:" + www.error + " " + www.assetBundle);
                }
                MemoryAssetBundle(www.assetBundle);
            }
        }

        /// <summary>
        /// For each asset named in the bundle, picks Resources or the bundle as the source, expands
        /// atlases into sub-assets and stores any new keys.
        /// </summary>
        private static void MemoryAssetBundle(AssetBundle assetbundle)
        {
            string[] assetList = assetbundle.GetAllAssetNames();
            foreach (string assetName in assetList)
            {
                AssetSource src = AssetSource.BUNDLE;
                // Example: assets/resources/ld_deco/tree.png loses the root, ChangeExtension
                // leaves ld_deco/tree. and Replace drops that dot, giving ld_deco/tree; any other
                // dot in the path is removed as well.
                string keyName = Path.ChangeExtension(assetName.Replace(ROOT, string.Empty), string.Empty).Replace(".", string.Empty);
                string extention = Path.GetExtension(assetName);
                UnityEngine.Object[] t = null;

                if (keyName.EndsWith("_Atlas") || keyName.EndsWith("_atlas"))
                {
                    if (preferResourceToBundle)
                    {
                        t = GetAssetFromSpriteAtlasFromResources<UnityEngine.Object>(keyName, extention);
                    }
                    // A null or empty Resources result falls back to the bundle's sub-assets;
                    // otherwise the Resources set is kept.
                    if (t == null || t.Length == 0)
                    {
                        t = GetAssetFromSpriteAtlasFromAssetBundle(assetName, assetbundle);
                    }
                    else
                    {
                        src = AssetSource.RESOURCES;
                    }
                }
                else
                {
                    t = new UnityEngine.Object[1];
                    if (preferResourceToBundle)
                    {
                        t[0] = GetAssetFromResources<UnityEngine.Object>(keyName, extention);
                    }
                    // Unity's Object bool test is false for null or destroyed objects, so a
                    // missing Resources copy falls back to the bundle.
                    if (!t[0])
                    {
                        t[0] = GetAssetFromAssetBundle(assetName, assetbundle);
                    }
                    else
                    {
                        src = AssetSource.RESOURCES;
                    }
                }

                List<string> KeyList = new List<string>();
                // Several sub-assets get keys like ui_atlas:leaf and ui_atlas:stone, while a
                // single one keeps the bare key, just like a plain asset.
                if (t.Length > 1)
                {
                    for (int i = 0, cpt = t.Length; i < cpt; i++)
                    {
                        KeyList.Add(keyName + ":" + t[i].name);
                    }
                }
                else
                {
                    KeyList.Add(keyName);
                }

                for (int i = 0, cpt = t.Length; i < cpt; i++)
                {
                    // KeyList lines up with t by index, so null parts and keys already cached are
                    // skipped without shifting keys.
                    if (t[i] && !assetBank.ContainsKey(KeyList[i]))
                    {
                        assetBank.Add(KeyList[i], new MonoAsset(t[i], src));
                        if (logProcess)
                        {
                            Debug.Log(KeyList[i] + "  " + src);
                        }
                    }
                }
            }
        }

        private static Object GetAssetFromResources<T>(string path, string extension = "")
        {
            Object asset = null;
            // A .png path or a Sprite request loads as Sprite; GetAsset passes no extension, so
            // there only T decides.
            if (typeof(T) == typeof(Sprite) || extension == ".png")
            {
                asset = Resources.Load<Sprite>(path);
            }
            else
            {
                asset = Resources.Load<Object>(path);
            }
            return asset;
        }
        private static Object GetAssetFromAssetBundle(string path, AssetBundle bundle)
        {
            Object res;
            string extention = Path.GetExtension(path);
            if (extention == ".png")
            {
                res = bundle.LoadAsset<Sprite>(path);
            }
            else
            {
                res = bundle.LoadAsset(path);
            }
            return res;
        }
        private static Object[] GetAssetFromSpriteAtlasFromResources<T>(string path, string extension = "")
        {
            Object[] asset = null;
            if (typeof(T) == typeof(Sprite) || extension == ".png")
            {
                asset = Resources.LoadAll<Sprite>(path);
            }
            else
            {
                asset = Resources.LoadAll<Object>(path);
            }
            return asset;
        }
        private static Object[] GetAssetFromSpriteAtlasFromAssetBundle(string path, AssetBundle bundle)
        {
            Object[] res;
            string extention = Path.GetExtension(path);
            if (extention == ".png")
            {
                // LoadAssetWithSubAssets returns the asset with its sub-assets, for an atlas its
                // sprite slices.
                res = bundle.LoadAssetWithSubAssets<Sprite>(path);
            }
            else
            {
                res = bundle.LoadAssetWithSubAssets(path);
            }
            return res;
        }
    }
}
