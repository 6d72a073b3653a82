// Stand-in for Unity's Application, PlayerPrefs (kept in a file), Screen (fixed size), Cursor and SystemInfo.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
	public enum SystemLanguage { English = 10, French = 14, German = 15, Spanish = 34, Unknown = 42 }
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
	public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }
	public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }
	public enum CursorMode { Auto = 0, ForceSoftware = 1 }

	public static class Application
	{
		internal static bool s_quitRequested;
		static string s_dataPath;
		/// <summary>
		/// Read from GAME_DATA_PATH, or else a game-data folder in the temp directory, which is
		/// created on first read and then cached; Unity uses a fixed folder chosen per platform.
		/// </summary>
		public static string persistentDataPath
		{
			get
			{
				if (s_dataPath == null)
				{
					var env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
					s_dataPath = string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "game-data") : env;
					Directory.CreateDirectory(s_dataPath);
				}
				return s_dataPath;
			}
		}
		internal static void ResetPath() => s_dataPath = null;
		public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");
		public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
		public static string temporaryCachePath => Path.GetTempPath();
		// The address the game was opened with (a web build's page address): the setting GAME_URL, empty when unset.
		public static string absoluteURL => Environment.GetEnvironmentVariable("GAME_URL") ?? string.Empty;
		// The platform the game runs as: the setting GAME_PLATFORM (e.g. Android), the desktop when unset.
		public static RuntimePlatform platform => Enum.TryParse(Environment.GetEnvironmentVariable("GAME_PLATFORM"), true, out RuntimePlatform p) ? p : RuntimePlatform.WindowsPlayer;
		public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
		public static bool isEditor => false;
		public static bool isPlaying => true;
		public static bool isFocused => true;
		public static bool runInBackground { get; set; }
		/// <summary>
		/// Fixed here; Unity reports the device's actual network state.
		/// </summary>
		public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string version => "1.0";
		public static string productName => "Game";
		public static string companyName => "Company";
		public static string identifier => "com.company.game";
		public static string unityVersion => "2018.4.0f1";
		public static SystemLanguage systemLanguage => SystemLanguage.English;
		public static int targetFrameRate { get; set; } = -1;
		public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
		/// <summary>
		/// Only logs and sets a flag; Unity's Quit closes the player.
		/// </summary>
		public static void Quit() { Debug.Log("Application.Quit"); s_quitRequested = true; }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_values;
		static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");
		static Dictionary<string, object> Values { get { if (s_values == null) Load(); return s_values; } }

		// File lines: key TAB type(i|f|s) TAB value, with \\, \n and \t escaped.
		internal static void Load()
		{
			Application.ResetPath();
			s_values = new Dictionary<string, object>();
			if (!File.Exists(FilePath)) return;
			foreach (var line in File.ReadAllLines(FilePath))
			{
				var p = line.Split('\t');
				if (p.Length != 3) continue;
				string k = Unescape(p[0]), v = Unescape(p[2]);
				s_values[k] = p[1] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : p[1] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
			}
		}
		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\t", "\\t").Replace("\r", "\\r");
		static string Unescape(string s)
		{
			var sb = new System.Text.StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 >= s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i]; sb.Append(c == 'n' ? '\n' : c == 't' ? '\t' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}
		public static void Save()
		{
			File.WriteAllLines(FilePath, Values.Select(kv => Escape(kv.Key) + "\t" + (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Escape(Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));
		}
		/// <summary>
		/// Every change is written to the file at once; Unity keeps changes in memory until Save is
		/// called or the game quits normally.
		/// </summary>
		static void Set(string key, object value) { Values[key] = value; Save(); }
		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key) => GetFloat(key, 0f);
		public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}

	public static class Screen
	{
		public static int width => 1920;
		public static int height => 1080;
		public static float dpi => 96f;
		public static bool fullScreen { get; set; } = true;
		public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout { get; set; }
		public static Resolution currentResolution => new Resolution { width = 1920, height = 1080, refreshRate = 60 };
		public static Resolution[] resolutions => new[] { currentResolution };
		public static Rect safeArea => new Rect(0, 0, 1920, 1080);
		/// <summary>
		/// Width and height are ignored, so Screen.width and Screen.height stay 1920 by 1080; Unity
		/// changes the resolution.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) => fullScreen = fullscreen;
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; }
		internal static Texture2D s_texture;
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) => s_texture = texture;
	}

	public static class SystemInfo
	{
		public static string operatingSystem => Environment.OSVersion.ToString();
		public static string deviceModel => "PC";
		public static string deviceName => Environment.MachineName;
		public static string deviceUniqueIdentifier => "00000000000000000000000000000000";
		public static int systemMemorySize => 8192;
		public static int processorCount => Environment.ProcessorCount;
	}
}
