/*
 * Gives each component type a single static instance that is found or created on first access.
 * Instance returns the cached field if it is set. Otherwise it searches the root hierarchies of
 * all loaded scenes, including inactive children, then the persistent StaticAcrossScenes object.
 * If nothing is found, it creates a new GameObject holding the component. Each subclass Awake
 * overwrites the cache, so the last object to wake becomes the instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Renvevo
{
    public class Singleton<T> : MonoBehaviour where T : Component
    {
        protected static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    //  查找场景中是否有这个物体
                    _instance = FindObjectOfTypeAll<T>();
                    if (_instance == null)
                    {
                        //没有老老实实的创建一个
                        var instObj = new GameObject();
                        _instance = instObj.AddComponent<T>();
                        Debug.Log("Create singleton " + _instance.GetType().Name);
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Scans scenes in index order and returns the first match under any root object. Returns
        /// default, which is null for components, when there is no match anywhere.
        /// </summary>
        public static T1 FindObjectOfTypeAll<T1>()
        {
            for (var i = 0; i < SceneManager.sceneCount; i++)
            {
                var scene = SceneManager.GetSceneAt(i);
                // Scenes that are not yet loaded are skipped, so their objects cannot be found
                // until loading completes.
                if (!scene.isLoaded) continue;

                var gameObjects = scene.GetRootGameObjects();

                foreach (var gameObject in gameObjects)
                {
                    var val = gameObject.GetComponentInChildren<T1>(true);
                    if (val != null)
                        return val;
                }
            }

            // The StaticAcrossScenes object is searched separately because it is kept alive with
            // DontDestroyOnLoad.
            if (StaticAcrossScenes.instance != null)
            {
                var obj = StaticAcrossScenes.instance.gameObject;
                var val = obj.GetComponentInChildren<T1>(true);
                if (val != null) return val;
            }

            return default;
        }

        //子类重写函数 需调用到父类
        protected virtual void Awake()
        {
            // If the subclass is not T, the cast yields null and the cache is cleared.
            _instance = this as T;
        }
    }
}
