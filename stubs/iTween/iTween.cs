// Stand-in for iTween: move, scale, rotate, colour and value tweens run over time on the frame loop; onupdate/oncomplete are sent by SendMessage.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Tweens a GameObject's position, scale, rotation or sprite colour, or a plain value. Each call
/// adds one component that waits out its delay and reads its start on the first frame after it. It
/// then applies an eased fraction every frame and sends onupdate and oncomplete by SendMessage.
/// </summary>
public class iTween : MonoBehaviour
{
	// linear, then In/Out/InOut of Quad, Cubic, Quart, Quint, Sine, Expo, Circ, Back.
	public enum EaseType
	{
		/// <summary>
		/// Lacks iTween's spring, bounce, elastic and punch eases.
		/// </summary>
		linear,
		easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
		easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc, easeInBack, easeOutBack, easeInOutBack,
	}

	public enum LoopType { none, loop, pingPong }

	string type;
	Hashtable args;
	float time = 1f, delay, elapsed;
	EaseType easeType = EaseType.easeOutExpo;
	LoopType loopType;
	bool isLocal, started, reverse, disposed;
	object from, to;

	public static Hashtable Hash(params object[] args)
	{
		// An odd number of arguments silently drops the last one here, whereas iTween's Hash logs
		// an error and returns null.
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move"); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale"); }
	public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate"); }
	public static void ColorTo(GameObject target, Hashtable args) { Launch(target, args, "color"); }
	/// <summary>
	/// ValueTo starts here even without from, to or onupdate, whereas iTween logs an error and
	/// starts no tween when any of them is missing.
	/// </summary>
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value"); }

	// Jumps to the given scale at once and tweens back to the current one.
	public static void ScaleFrom(GameObject target, Hashtable args)
	{
		args = Clean(args);
		Vector3 current = target.transform.localScale;
		target.transform.localScale = Target(args, "scale", current);
		args.Remove("x"); args.Remove("y"); args.Remove("z");
		args["scale"] = current;
		Launch(target, args, "scale");
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>()) t.Dispose();
	}

	// Keys are read in lower case; numbers as floats.
	static Hashtable Clean(Hashtable args)
	{
		Hashtable clean = new Hashtable(args.Count);
		foreach (DictionaryEntry e in args)
			clean[e.Key.ToString().ToLowerInvariant()] = e.Value is int || e.Value is double || e.Value is long ? Convert.ToSingle(e.Value) : e.Value;
		return clean;
	}

	static void Launch(GameObject target, Hashtable args, string type)
	{
		iTween t = target.AddComponent<iTween>();
		t.type = type;
		t.args = args = Clean(args);
		if (args.Contains("time")) t.time = (float)args["time"];
		if (args.Contains("delay")) t.delay = (float)args["delay"];
		if (args.Contains("islocal")) t.isLocal = (bool)args["islocal"];
		if (args.Contains("easetype")) t.easeType = args["easetype"] is EaseType e ? e : (EaseType)Enum.Parse(typeof(EaseType), (string)args["easetype"], true);
		if (args.Contains("looptype")) t.loopType = args["looptype"] is LoopType l ? l : (LoopType)Enum.Parse(typeof(LoopType), (string)args["looptype"], true);
	}

	// A Vector3 from the key's value, else the current value with any x/y/z given.
	static Vector3 Target(Hashtable args, string key, Vector3 current)
	{
		Vector3 v = args.Contains(key) ? (Vector3)args[key] : current;
		if (args.Contains("x")) v.x = (float)args["x"];
		if (args.Contains("y")) v.y = (float)args["y"];
		if (args.Contains("z")) v.z = (float)args["z"];
		return v;
	}

	void Begin()
	{
		started = true;
		elapsed = 0f;
		// A newer tween of the same kind replaces a running one, as in iTween.
		if (type != "value")
			foreach (iTween other in GetComponents<iTween>())
				if (other != this && other.started && !other.disposed && other.type == type) other.Dispose();
		Transform tr = transform;
		switch (type)
		{
			case "move":
				from = isLocal ? tr.localPosition : tr.position;
				to = Target(args, "position", (Vector3)from);
				break;
			case "scale":
				from = tr.localScale;
				to = Target(args, "scale", (Vector3)from);
				break;
			case "rotate":
				Vector3 a = isLocal ? tr.localEulerAngles : tr.eulerAngles, b = Target(args, "rotation", a);
				from = a;
				to = new Vector3(a.x + Mathf.DeltaAngle(a.x, b.x), a.y + Mathf.DeltaAngle(a.y, b.y), a.z + Mathf.DeltaAngle(a.z, b.z));
				break;
			case "color":
				// Only SpriteRenderers are read and coloured here, whereas iTween's ColorTo also
				// colours renderer materials and lights.
				SpriteRenderer r = GetComponentInChildren<SpriteRenderer>();
				Color c = r != null ? r.color : Color.white;
				from = c;
				to = args.Contains("color") ? (Color)args["color"] : c;
				break;
			default:
				from = args["from"];
				to = args["to"];
				break;
		}
	}

	void Update()
	{
		if (disposed) return;
		if (!started)
		{
			elapsed += Time.deltaTime;
			if (elapsed < delay) return;
			Begin();
		}
		elapsed += Time.deltaTime;
		float p = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
		object value = Apply(Ease(easeType, reverse ? 1f - p : p));
		if (args.Contains("onupdate"))
			Callback("onupdate", type == "value" ? value : args["onupdateparams"]);
		if (p < 1f) return;
		if (loopType == LoopType.none)
		{
			Dispose();
			if (args.Contains("oncomplete")) Callback("oncomplete", args["oncompleteparams"]);
			return;
		}
		elapsed = 0f;
		if (loopType == LoopType.pingPong) reverse = !reverse;
	}

	object Apply(float e)
	{
		Transform tr = transform;
		switch (type)
		{
			case "move":
			case "scale":
			case "rotate":
				Vector3 a = (Vector3)from, v = a + ((Vector3)to - a) * e;
				if (type == "scale") tr.localScale = v;
				else if (type == "move") { if (isLocal) tr.localPosition = v; else tr.position = v; }
				else if (isLocal) tr.localEulerAngles = v;
				else tr.eulerAngles = v;
				return v;
			case "color":
				Color c = (Color)from + ((Color)to - (Color)from) * e;
				foreach (SpriteRenderer r in GetComponentsInChildren<SpriteRenderer>()) r.color = c;
				return c;
			default:
				if (from is Vector2 v2) return v2 + ((Vector2)to - v2) * e;
				if (from is Vector3 v3) return v3 + ((Vector3)to - v3) * e;
				if (from is Color c2) return c2 + ((Color)to - c2) * e;
				float f = (float)from;
				return f + ((float)to - f) * e;
		}
	}

	void Callback(string key, object parameter)
	{
		GameObject target = args[key + "target"] as GameObject ?? gameObject;
		if (target == null) return;
		if (parameter == null) target.SendMessage((string)args[key], SendMessageOptions.DontRequireReceiver);
		else target.SendMessage((string)args[key], parameter, SendMessageOptions.DontRequireReceiver);
	}

	void Dispose()
	{
		disposed = true;
		Destroy(this);
	}

	static float Ease(EaseType ease, float t)
	{
		if (ease == EaseType.linear) return t;
		int kind = ((int)ease - 1) / 3, mode = ((int)ease - 1) % 3;
		if (mode == 0) return EaseIn(kind, t);
		if (mode == 1) return 1f - EaseIn(kind, 1f - t);
		return t < 0.5f ? EaseIn(kind, 2f * t) / 2f : 1f - EaseIn(kind, 2f - 2f * t) / 2f;
	}

	static float EaseIn(int kind, float t)
	{
		switch (kind)
		{
			case 4: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
			case 5: return t == 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
			case 6: return 1f - Mathf.Sqrt(1f - t * t);
			case 7: return t * t * (2.70158f * t - 1.70158f);
			default: return Mathf.Pow(t, kind + 2);
		}
	}
}
