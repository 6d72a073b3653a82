// Stand-in for Unity's Gizmos, GUI/GUIStyle, Handheld, TextEditor (clipboard), WWW and AssetBundle: nothing is drawn, vibrated or downloaded.
using System;

namespace UnityEngine
{
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
	}

	public sealed class GUIStyle
	{
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public TextAnchor alignment { get; set; }
		public int fontSize { get; set; }
	}

	public static class GUI
	{
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
	}

	public static class Handheld
	{
		// How many times the device was asked to vibrate.
		public static int vibrations { get; private set; }
		public static void Vibrate() => vibrations++;
	}

	// The clipboard is a string kept in the process.
	public static class GUIUtility
	{
		static string s_Clipboard = "";
		public static string systemCopyBuffer { get => s_Clipboard; set => s_Clipboard = value ?? ""; }
	}

	public class TextEditor
	{
		public string text { get; set; } = "";
		int m_SelectStart, m_SelectEnd;

		public void SelectAll() { m_SelectStart = 0; m_SelectEnd = text.Length; }
		public void Copy()
		{
			int a = Math.Min(m_SelectStart, m_SelectEnd), b = Math.Min(Math.Max(m_SelectStart, m_SelectEnd), text.Length);
			if (b > a) GUIUtility.systemCopyBuffer = text.Substring(a, b - a);
		}
	}

	public sealed class AssetBundle : Object
	{
		AssetBundle() { }
		// No bundle ships with this build, so none loads (Unity gives null for a file it cannot read as one).
		public static AssetBundle LoadFromFile(string path)
		{
			Debug.LogError("Unable to open archive file: " + path);
			return null;
		}
		public string[] GetAllAssetNames() => Array.Empty<string>();
		public Object LoadAsset(string name) => null;
		public T LoadAsset<T>(string name) where T : Object => null;
		public Object[] LoadAssetWithSubAssets(string name) => Array.Empty<Object>();
		public T[] LoadAssetWithSubAssets<T>(string name) where T : Object => Array.Empty<T>();
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	// The game's network goes through BestHTTP; this engine stand-in has none, so every WWW request fails at once.
	public class WWW : CustomYieldInstruction, IDisposable
	{
		public WWW(string url)
		{
			this.url = url;
			error = "Cannot connect to destination host: the engine stand-in has no network (" + url + ")";
		}
		public string url { get; }
		public string error { get; }
		public bool isDone => true;
		public override bool keepWaiting => false;
		public byte[] bytes => Array.Empty<byte>();
		public string text => "";
		public AssetBundle assetBundle => null;
		public void Dispose() { }
		public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "").Replace("%20", "+");
	}
}
