// Stand-in for Unity's UnityEngine.SceneManagement: scenes registered by the start, loaded by name (ignoring case) or index.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	internal sealed class SceneData
	{
		internal string name; internal int buildIndex; internal int handle; internal bool loaded, building;
		internal readonly List<GameObject> roots = new List<GameObject>();
		static int s_handles;
		internal static readonly List<(string name, Action build)> s_registered = new List<(string, Action)>();
		internal static readonly List<SceneData> s_loaded = new List<SceneData>();
		internal static SceneData s_active, s_building, s_dontDestroy;
		internal static double s_loadTime;
		static readonly List<(int index, LoadSceneMode mode, AsyncOperation op, int frame)> s_pending = new List<(int, LoadSceneMode, AsyncOperation, int)>();
		static bool s_loading;

		internal static SceneData DontDestroy => s_dontDestroy ??= new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, handle = ++s_handles, loaded = true };

		internal static void ResetAll()
		{
			s_registered.Clear(); s_loaded.Clear(); s_pending.Clear();
			s_active = s_building = s_dontDestroy = null; s_loading = false; s_loadTime = 0;
			SceneManager.ResetEvents();
		}
		internal static void Register(string name, Action build)
		{
			int i = s_registered.FindIndex(r => string.Equals(r.name, name, StringComparison.OrdinalIgnoreCase));
			if (i >= 0) s_registered[i] = (name, build); else s_registered.Add((name, build));
		}
		internal static int IndexOf(string name) => s_registered.FindIndex(r => string.Equals(r.name, name, StringComparison.OrdinalIgnoreCase) || r.name.EndsWith("/" + name, StringComparison.OrdinalIgnoreCase));

		// New objects go to the scene being built, else the active scene; with no scene loaded they are templates (prefabs).
		internal static void AddNewRoot(GameObject go)
		{
			var s = s_building ?? s_active;
			go.m_scene = s;
			s?.roots.Add(go);
		}
		internal static void MoveRoot(GameObject go, SceneData to)
		{
			if (go.m_scene == to) return;
			bool before = Lifecycle.IsLive(go);
			go.m_scene?.roots.Remove(go);
			SetTree(go, to);
			to?.roots.Add(go);
			Lifecycle.ActiveChanged(go, before);
		}
		static void SetTree(GameObject go, SceneData s)
		{
			go.m_scene = s;
			foreach (var c in go.m_transform.m_children) SetTree(c.m_go, s);
		}
		internal List<Transform> RootTransforms() => roots.Select(r => r.m_transform).ToList();
		internal IEnumerable<GameObject> Objects() => roots.ToArray().SelectMany(r => r.SelfAndDescendants(true));
		internal static IEnumerable<GameObject> AllLoadedObjects()
		{
			foreach (var s in s_loaded.ToArray()) foreach (var g in s.Objects()) yield return g;
			if (s_dontDestroy != null) foreach (var g in s_dontDestroy.Objects()) yield return g;
		}

		internal static void Request(int index, LoadSceneMode mode, AsyncOperation op)
		{
			// Outside a frame and outside another load, a synchronous LoadScene runs at once in
			// this stub, so the new scene is already active when the call returns. Unity never
			// finishes the load inside the call. It loads the scene later in the frame loop, which
			// the queued branch imitates only when the call comes during a frame.
			if (op == null && !EngineLoop.s_inFrame && !s_loading) { Load(index, mode); return; }
			s_pending.Add((index, mode, op, Time.frameCount));
		}
		internal static void FrameEnd()
		{
			foreach (var p in s_pending.ToArray())
			{
				if (!s_pending.Contains(p)) continue;
				if (p.op != null)
				{
					// In this stub an async load finishes whole at the first frame end after the
					// frame it was requested in. Progress jumps straight to done, or sits at 0.9
					// while activation is held back, with none of the gradual progress Unity
					// reports on the way.
					if (p.frame >= Time.frameCount) continue;
					if (!p.op.allowSceneActivation) { p.op.m_progress = 0.9f; continue; }
				}
				s_pending.Remove(p);
				Load(p.index, p.mode);
				p.op?.Complete();
			}
		}

		static void Load(int index, LoadSceneMode mode)
		{
			s_loading = true;
			try
			{
				var (name, build) = s_registered[index];
				var old = s_active;
				if (mode == LoadSceneMode.Single)
					foreach (var s in s_loaded.ToArray()) Unload(s);
				var scene = new SceneData { name = name, buildIndex = index, handle = ++s_handles, building = true };
				s_loaded.Add(scene);
				if (mode == LoadSceneMode.Single || s_active == null) s_active = scene;
				var prevBuilding = s_building;
				s_building = scene;
				try { Lifecycle.Guard(build); Placeholders.Fill(scene); }
				finally { s_building = prevBuilding; scene.building = false; scene.loaded = true; }
				s_loadTime = Time.s_time;
				Lifecycle.ActivateScene(scene);
				if (s_active == scene) Lifecycle.Guard(() => SceneManager.RaiseActiveChanged(new Scene(old), new Scene(scene)));
				Lifecycle.Guard(() => SceneManager.RaiseLoaded(new Scene(scene), mode));
			}
			finally { s_loading = false; }
			if (!EngineLoop.s_inFrame) FrameEnd();
		}
		internal static void Unload(SceneData s)
		{
			foreach (var r in s.roots.ToArray()) Object.DestroyImmediate(r);
			s.loaded = false;
			s_loaded.Remove(s);
			if (s_active == s) s_active = s_loaded.LastOrDefault();
			Lifecycle.Guard(() => SceneManager.RaiseUnloaded(new Scene(s)));
		}
	}

	[Serializable]
	public struct Scene : IEquatable<Scene>
	{
		readonly SceneData m_data;
		internal Scene(SceneData d) { m_data = d; }
		internal SceneData data => m_data;
		public string name => m_data?.name;
		/// <summary>
		/// In this stub the path is always built under Assets/Scenes from the registered name.
		/// Unity returns the scene's real asset path, which may lie in any folder.
		/// </summary>
		public string path => m_data == null ? "" : "Assets/Scenes/" + m_data.name + ".unity";
		public int buildIndex => m_data?.buildIndex ?? -1;
		public bool isLoaded => m_data != null && m_data.loaded;
		public int handle => m_data?.handle ?? 0;
		public int rootCount => m_data?.roots.Count ?? 0;
		public bool IsValid() => m_data != null;
		public GameObject[] GetRootGameObjects() => m_data?.roots.ToArray() ?? new GameObject[0];
		public void GetRootGameObjects(List<GameObject> rootGameObjects) { rootGameObjects.Clear(); rootGameObjects.AddRange(GetRootGameObjects()); }
		public static bool operator ==(Scene a, Scene b) => a.m_data == b.m_data;
		public static bool operator !=(Scene a, Scene b) => a.m_data != b.m_data;
		public bool Equals(Scene o) => m_data == o.m_data;
		public override bool Equals(object o) => o is Scene s && Equals(s);
		public override int GetHashCode() => handle;
	}

	public static class SceneManager
	{
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;
		internal static void RaiseLoaded(Scene s, LoadSceneMode m) => sceneLoaded?.Invoke(s, m);
		internal static void RaiseUnloaded(Scene s) => sceneUnloaded?.Invoke(s);
		internal static void RaiseActiveChanged(Scene a, Scene b) => activeSceneChanged?.Invoke(a, b);
		// A fresh engine has no scene handlers.
		internal static void ResetEvents() { sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null; }

		public static int sceneCount => SceneData.s_loaded.Count;
		public static int sceneCountInBuildSettings => SceneData.s_registered.Count;
		public static Scene GetActiveScene() => new Scene(SceneData.s_active);
		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.isLoaded) return false;
			var old = SceneData.s_active;
			SceneData.s_active = scene.data;
			if (old != scene.data) RaiseActiveChanged(new Scene(old), scene);
			return true;
		}
		public static Scene GetSceneAt(int index)
		{
			if (index < 0 || index >= SceneData.s_loaded.Count) throw new ArgumentException("The scene index is out of range");
			return new Scene(SceneData.s_loaded[index]);
		}
		public static Scene GetSceneByName(string name) => new Scene(SceneData.s_loaded.FirstOrDefault(s => string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase)));
		public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene(SceneData.s_loaded.FirstOrDefault(s => s.buildIndex == buildIndex));

		static int Check(string name)
		{
			int i = SceneData.IndexOf(name);
			if (i < 0) Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
			return i;
		}
		static int Check(int index)
		{
			if (index >= 0 && index < SceneData.s_registered.Count) return index;
			Debug.LogError("Cannot load scene: Invalid scene name (empty string) and invalid build index " + index);
			return -1;
		}
		public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
		public static void LoadScene(string sceneName, LoadSceneMode mode) { int i = Check(sceneName); if (i >= 0) SceneData.Request(i, mode, null); }
		public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { int i = Check(sceneBuildIndex); if (i >= 0) SceneData.Request(i, mode, null); }
		public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Async(Check(sceneName), mode);
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => Async(Check(sceneBuildIndex), mode);
		static AsyncOperation Async(int index, LoadSceneMode mode)
		{
			if (index < 0) return null;
			var op = new AsyncOperation();
			SceneData.Request(index, mode, op);
			return op;
		}
		/// <summary>
		/// In this stub unloading happens at once and the returned operation is already complete,
		/// whereas Unity unloads over later frames. Unity also refuses to unload the last loaded
		/// scene. Here it is unloaded anyway, and no scene is left active.
		/// </summary>
		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			if (!scene.isLoaded) return null;
			SceneData.Unload(scene.data);
			var op = new AsyncOperation(); op.Complete();
			return op;
		}
		public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
		public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
		public static void MoveGameObjectToScene(GameObject go, Scene scene)
		{
			if ((object)go.transform.parent != null) throw new ArgumentException("Gameobject is not a root in a scene");
			SceneData.MoveRoot(go, scene.data);
		}
	}
}
