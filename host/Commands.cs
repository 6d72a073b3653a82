// The start's device commands: what a person does with the screen, mouse, touch and keyboard, one command a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
	public static class Commands
	{
		// Game time each action command runs so its effects show.
		const float Settle = 0.1f;
		const string Usage = "commands: click PATH | type PATH TEXT | touch X Y [X Y...] [HOLD] | drag X1 Y1 X2 Y2 [HOLD] | drag PATH PATH | select PATH INDEX | slide PATH VALUE | key NAME[+NAME...] [SECONDS] | pad [NAME] | call PATH COMPONENT.METHOD [ARGS] | wait SECONDS | screen | quit";

		// Runs one command line; false once the line is quit (or the game asked to quit).
		public static bool Run(string line, TextWriter output)
		{
			var words = (line ?? "").Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) return true;
			string cmd = words[0].ToLowerInvariant();
			try
			{
				switch (cmd)
				{
					case "quit": case "exit": return false;
					case "wait": Advance(F(words, 1)); break;
					case "screen": Screen(output); break;
					case "click":
						if (!DeviceEvents.Click(Need(words, 1, false))) output.WriteLine("nothing to click at " + words[1]);
						Advance(Settle); break;
					case "type":
						var field = Need(words, 1, false);
						if (!DeviceEvents.Type(field, Rest(line, 2))) output.WriteLine("no input field to type in at " + words[1]);
						Advance(Settle); break;
					// Fingers at X Y, several at once; an odd last number: the seconds they are held.
					case "touch":
						var at = Enumerable.Range(0, (words.Length - 1) / 2).Select(k => new Vector2(F(words, 2 * k + 1), F(words, 2 * k + 2))).ToArray();
						Touch(at[0], at[0], words.Length % 2 == 0 ? F(words, words.Length - 1) : 0f, at[1..]); break;
					case "drag" when words.Length == 3: DeviceEvents.Drag(Need(words, 1, false), Need(words, 2, false)); Advance(Settle); break; // from one object to another
					case "select": if (!DeviceEvents.SelectDropdown(Need(words, 1, false), (int)F(words, 2))) output.WriteLine("no option " + words[2] + " at " + words[1]); Advance(Settle); break;
					case "slide": if (!DeviceEvents.Slide(Need(words, 1, false), F(words, 2))) output.WriteLine("no slider to move at " + words[1]); Advance(Settle); break;
					// A pad plugged in by name; with no name, its slot is left empty (unplugged), as Unity reports it.
					case "pad": Input.SetJoystickNames(Rest(line, 1)); Advance(Settle); break;
					case "drag": Touch(new Vector2(F(words, 1), F(words, 2)), new Vector2(F(words, 3), F(words, 4)), words.Length > 5 ? F(words, 5) : 0f); break; // the last: seconds held before moving
					case "key": Key(words[1], words.Length > 2 ? F(words, 2) : 0f); break;
					case "call": Call(Need(words, 1, true), words.Length > 2 ? words[2] : "", words.Skip(3).ToArray(), output); Advance(Settle); break;
					default: output.WriteLine(Usage); break;
				}
			}
			catch (Exception e) when (!(e is OutOfMemoryException))
			{
				output.WriteLine(e is IndexOutOfRangeException ? Usage : "error: " + (e.InnerException ?? e).Message);
			}
			output.Flush();
			return !EngineLoop.QuitRequested;
		}

		// Runs the frames of that much game time at 60 a second, and on while a request is still under way (up to 10 s more);
		// while one is, frames are paced to the clock as a running game is (so the server's replies come in on time).
		public static void Advance(float seconds)
		{
			int n = (int)Math.Ceiling(seconds * 60.0 - 1e-4);
			var clock = System.Diagnostics.Stopwatch.StartNew();
			for (int i = 1; i <= n || EngineLoop.PendingWork > 0 && i <= n + 600; i++)
			{
				clock.Restart();
				EngineLoop.Step();
				double ahead = 1000.0 / 60.0 - clock.Elapsed.TotalMilliseconds;
				if (EngineLoop.PendingWork > 0 && ahead > 1) System.Threading.Thread.Sleep((int)ahead);
			}
		}

		static float F(string[] w, int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
		// The text after the first n words of the line.
		static string Rest(string line, int n)
		{
			string s = line.TrimStart();
			for (int i = 0; i < n; i++) { int k = s.IndexOfAny(new[] { ' ', '\t' }); s = k < 0 ? "" : s.Substring(k).TrimStart(); }
			return s;
		}
		static GameObject Need(string[] w, int i, bool inactive) => Find(w[i], inactive) ?? throw new ArgumentException("no object at " + w[i]);

		// Every loaded scene's roots, including the DontDestroyOnLoad ones.
		public static IEnumerable<GameObject> Roots()
		{
			var scenes = new List<Scene>();
			for (int i = 0; i < SceneManager.sceneCount; i++) scenes.Add(SceneManager.GetSceneAt(i));
			foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>())
				if (!scenes.Contains(t.gameObject.scene)) scenes.Add(t.gameObject.scene);
			return scenes.SelectMany(s => s.GetRootGameObjects());
		}

		// A hierarchy path (root/child/...; NAME#N is the n-th active one of that name among its siblings); only active objects unless inactive is set.
		public static GameObject Find(string path, bool inactive = true)
		{
			var parts = path.Trim('/').Split('/');
			var found = Step(Roots(), parts[0]);
			for (int i = 1; i < parts.Length; i++)
				found = found.SelectMany(g => Step(Children(g), parts[i])).ToList();
			return found.FirstOrDefault(g => inactive || g.activeInHierarchy) ?? (inactive ? null : found.FirstOrDefault());
		}

		static List<GameObject> Children(GameObject go) => Enumerable.Range(0, go.transform.childCount).Select(k => go.transform.GetChild(k).gameObject).ToList();

		// The siblings a path step names: all of that name, or (NAME#N) the n-th active one of them.
		static List<GameObject> Step(IEnumerable<GameObject> siblings, string step)
		{
			int hash = step.LastIndexOf('#'), n = 0;
			bool nth = hash > 0 && int.TryParse(step.Substring(hash + 1), out n) && n > 0;
			var named = siblings.Where(g => g.name == (nth ? step.Substring(0, hash) : step)).ToList();
			return nth ? named.Where(g => g.activeSelf).Skip(n - 1).Take(1).ToList() : named;
		}

		// The path step of an active object: its name, with #N when it is the n-th (from the second) active one of that name among its siblings.
		static string StepOf(GameObject go, List<GameObject> siblings)
		{
			int n = siblings.TakeWhile(g => g != go).Count(g => g.name == go.name && g.activeSelf) + 1;
			return n > 1 ? go.name + "#" + n : go.name;
		}

		// A tap or a drag (a tap held for the given time before it lifts, with the other fingers of `more`; the mouse held still that long before it moves,
		// a phone's finger moving along its way over that time, at least 5 frames, as a finger does: phase Moved each frame):
		// the finger on a phone (and the left mouse button) goes down, moves, and lifts; the UI under it gets the pointer events.
		static void Touch(Vector2 from, Vector2 to, float hold = 0f, Vector2[] more = null)
		{
			more = more ?? new Vector2[0];
			void SetTouch(int finger, Vector2 at, TouchPhase phase) { if (Application.isMobilePlatform) Input.SetTouch(finger, at, phase); }
			// As a mouse does, the pointer comes to the point (what lies there gets its enter) and rests there a moment (3 frames) before it presses.
			if (!Application.isMobilePlatform) DeviceEvents.PointerEnter(DeviceEvents.ObjectAt(from));
			Input.SetMouse(from, -1, false);
			Advance(0.05f);
			SetTouch(0, from, TouchPhase.Began);
			for (int k = 0; k < more.Length; k++) SetTouch(k + 1, more[k], TouchPhase.Began);
			Input.SetMouse(from, 0, true);
			if (from == to) { EngineLoop.Step(); DeviceEvents.ClickAt(from, Mathf.RoundToInt(hold * 60f), more); }
			else
			{
				EngineLoop.Step();
				if (hold > 0f && !Application.isMobilePlatform) Advance(hold);
				int frames = Application.isMobilePlatform ? Mathf.Max(5, Mathf.RoundToInt(hold * 60f)) : 5;
				DeviceEvents.DragAt(from, to, frames, at => SetTouch(0, at, TouchPhase.Moved));
			}
			SetTouch(0, to, TouchPhase.Ended);
			for (int k = 0; k < more.Length; k++) SetTouch(k + 1, more[k], TouchPhase.Ended);
			Input.SetMouse(to, 0, false);
			Advance(Settle);
		}

		// Keys by KeyCode name (Return, Tab, Escape, A, Alpha1, ...) or input buttons by name (Submit, Cancel, ...), several joined by +,
		// pressed together and held for the given time.
		static void Key(string names, float seconds)
		{
			var all = names.Split('+');
			foreach (var name in all) Press(name, true);
			EngineLoop.Step();
			if (seconds > 1f / 60f) Advance(seconds - 1f / 60f);
			foreach (var name in all) Press(name, false);
			Advance(Settle);
		}

		static void Press(string name, bool down)
		{
			if (Enum.TryParse(name, true, out KeyCode key) && !int.TryParse(name, out _)) Input.SetKey(key, down); else Input.SetButton(name, down);
		}

		// The handler the scene's inspector wires to a control: Component.Method on the object, arguments parsed to its parameter types.
		static void Call(GameObject go, string target, string[] args, TextWriter output)
		{
			int dot = target.LastIndexOf('.');
			string typeName = target.Substring(0, Math.Max(0, dot)), method = target.Substring(dot + 1);
			var comp = go.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == typeName || c.GetType().FullName == typeName)
				?? throw new ArgumentException("no component " + typeName + " on " + go.name);
			var m = comp.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
				.Where(x => x.Name == method && x.GetParameters().Count(p => !p.IsOptional) <= args.Length && x.GetParameters().Length >= args.Length)
				.OrderBy(x => x.GetParameters().Length).FirstOrDefault() ?? throw new ArgumentException("no method " + method + " taking " + args.Length + " arguments on " + typeName);
			var ps = m.GetParameters();
			var values = ps.Select((p, i) => i < args.Length ? Arg(args[i], p.ParameterType) : p.DefaultValue).ToArray();
			var result = m.Invoke(m.IsStatic ? null : comp, values);
			if (result is System.Collections.IEnumerator e && comp is MonoBehaviour mb) mb.StartCoroutine(e);
			else if (m.ReturnType != typeof(void)) output.WriteLine(result);
		}

		static object Arg(string s, Type t)
		{
			if (t == typeof(string)) return s;
			if (t.IsEnum) return Enum.Parse(t, s, true);
			if (typeof(UnityEngine.Object).IsAssignableFrom(t))
			{
				var go = Find(s) ?? throw new ArgumentException("no object at " + s);
				return t == typeof(GameObject) ? go : (object)go.GetComponent(t);
			}
			return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
		}

		// What a person sees: the active objects that carry a text, an input field, a button, a toggle or a slider, by path, with their text (and value).
		static void Screen(TextWriter output)
		{
			var roots = Roots().ToList();
			foreach (var root in roots) Print(root, StepOf(root, roots), output);
		}

		static void Print(GameObject go, string path, TextWriter output)
		{
			if (!go.activeInHierarchy || !Shows(go)) return;
			string line = null;
			var input = go.GetComponent<InputField>();
			var toggle = go.GetComponent<Toggle>();
			var text = go.GetComponent<Text>();
			if (input != null && input.enabled) line = "[input] \"" + input.text + "\"";
			else if (go.GetComponent<Button>() is Button b && b.enabled) line = "[button]" + Label(go);
			else if (toggle != null && toggle.enabled) line = "[toggle " + (toggle.isOn ? "on" : "off") + "]" + Label(go);
			else if (go.GetComponent<Slider>() is Slider slider && slider.enabled) line = "[slider " + slider.value.ToString("0.##", CultureInfo.InvariantCulture) + "]" + Label(go);
			else if (text != null && text.enabled && text.text != "" && go.GetComponentInParent<Selectable>() == null) line = "\"" + text.text + "\"";
			else if (go.GetComponent<TextMesh>() is TextMesh mesh && mesh.text != "") line = "\"" + mesh.text + "\"";
			if (line != null) { var at = DeviceEvents.ScreenPoint(go); output.WriteLine(path + "  " + line + "  @" + Mathf.RoundToInt(at.x) + "," + Mathf.RoundToInt(at.y)); }
			var children = Children(go);
			foreach (var child in children) Print(child, path + "/" + StepOf(child, children), output);
		}

		static string Label(GameObject go)
		{
			var t = go.GetComponentsInChildren<Text>().FirstOrDefault(x => x.enabled && x.text != "");
			return t == null ? "" : " \"" + t.text + "\"";
		}

		// Hidden with what it holds: a canvas group faded out, or a scale of zero (a panel not yet popped in).
		static bool Shows(GameObject go)
		{
			var g = go.GetComponent<CanvasGroup>();
			var scale = go.transform.localScale;
			return (g == null || g.alpha > 0f) && scale.x != 0f && scale.y != 0f;
		}
	}
}
