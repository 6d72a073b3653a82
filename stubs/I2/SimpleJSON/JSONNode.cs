// Stand-in for the rest of I2 Localization's SimpleJSON (JSONNode, JSONClass, JSONData, JSONLazyCreator, JSONBinaryTag) beside src's JSONArray and JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace I2.Loc.SimpleJSON
{
	public enum JSONBinaryTag { Array = 1, Class = 2, Value = 3, IntValue = 4, DoubleValue = 5, BoolValue = 6, FloatValue = 7 }

	public class JSONNode
	{
		public virtual JSONNode this[int aIndex] { get { return null; } set { } }
		public virtual JSONNode this[string aKey] { get { return null; } set { } }
		public virtual string Value { get { return ""; } set { } }
		public virtual int Count { get { return 0; } }
		public virtual void Add(string aKey, JSONNode aItem) { }
		public virtual void Add(JSONNode aItem) { Add("", aItem); }
		public virtual JSONNode Remove(int aIndex) { return null; }
		public virtual JSONNode Remove(JSONNode aNode) { return aNode; }
		public virtual IEnumerable<JSONNode> Childs { get { yield break; } }
		public override string ToString() { return "JSONNode"; }
		public virtual string ToString(string aPrefix) { return "JSONNode"; }
		public virtual void Serialize(BinaryWriter aWriter) { }

		public virtual int AsInt
		{
			get { int v; return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0; }
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}
		public virtual float AsFloat
		{
			get { float v; return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f; }
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}
		public virtual double AsDouble
		{
			get { double v; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0; }
			set { Value = value.ToString(CultureInfo.InvariantCulture); }
		}
		// Only "true"/"false" (any case) read as a bool; anything else is false.
		public virtual bool AsBool
		{
			// Unlike SimpleJSON, whose AsBool returns true for any non-empty text that does not
			// parse as a bool, text such as "1" or "yes" reads as false in this stub.
			get { bool v; return bool.TryParse(Value, out v) && v; }
			set { Value = value ? "true" : "false"; }
		}
		public virtual JSONArray AsArray { get { return this as JSONArray; } }
		public virtual JSONClass AsObject { get { return this as JSONClass; } }

		public static implicit operator JSONNode(string s) { return new JSONData(s); }
		public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }
		// A lazy placeholder (a missing key) equals null, as in SimpleJSON.
		public static bool operator ==(JSONNode a, object b)
		{
			if (b == null && a is JSONLazyCreator) return true;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return ReferenceEquals(this, obj); }
		public override int GetHashCode() { return base.GetHashCode(); }

		internal static string Escape(string aText)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in aText)
			{
				switch (c)
				{
					case '\\': sb.Append("\\\\"); break;
					case '"': sb.Append("\\\""); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default: sb.Append(c); break;
				}
			}
			return sb.ToString();
		}

		// Recursive-descent parser. Objects become JSONClass, arrays JSONArray, every value a JSONData
		// holding its text (bare tokens such as numbers, true or null are kept as written).
		// Blank text gives null; malformed text throws.
		public static JSONNode Parse(string aJSON)
		{
			// This parser throws when a ':' or ',' is missing between members, while SimpleJSON's
			// own parser does not check for them and builds a node from such text anyway.
			int i = 0;
			if (aJSON == null || SkipWhite(aJSON, ref i) == aJSON.Length) return null;
			JSONNode node = ParseValue(aJSON, ref i);
			if (SkipWhite(aJSON, ref i) != aJSON.Length) throw new Exception("JSON Parse: unexpected '" + aJSON[i] + "' at " + i);
			return node;
		}

		static int SkipWhite(string s, ref int i)
		{
			while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
			return i;
		}

		static JSONNode ParseValue(string s, ref int i)
		{
			if (SkipWhite(s, ref i) == s.Length) throw new Exception("JSON Parse: unexpected end");
			char c = s[i];
			if (c == '{')
			{
				JSONClass obj = new JSONClass();
				i++;
				if (SkipWhite(s, ref i) < s.Length && s[i] == '}') { i++; return obj; }
				while (true)
				{
					SkipWhite(s, ref i);
					string key = i < s.Length && s[i] == '"' ? ParseString(s, ref i) : ParseToken(s, ref i);
					if (SkipWhite(s, ref i) == s.Length || s[i] != ':') throw new Exception("JSON Parse: ':' expected at " + i);
					i++;
					obj.Add(key, ParseValue(s, ref i));
					if (End(s, ref i, '}')) return obj;
				}
			}
			if (c == '[')
			{
				JSONArray arr = new JSONArray();
				i++;
				if (SkipWhite(s, ref i) < s.Length && s[i] == ']') { i++; return arr; }
				while (true)
				{
					arr.Add(ParseValue(s, ref i));
					if (End(s, ref i, ']')) return arr;
				}
			}
			return new JSONData(c == '"' ? ParseString(s, ref i) : ParseToken(s, ref i));
		}

		// After a member: true at the closing bracket, false at a comma.
		static bool End(string s, ref int i, char close)
		{
			if (SkipWhite(s, ref i) == s.Length) throw new Exception("JSON Parse: '" + close + "' expected");
			char c = s[i++];
			if (c == close) return true;
			if (c == ',') return false;
			throw new Exception("JSON Parse: unexpected '" + c + "' at " + (i - 1));
		}

		static string ParseToken(string s, ref int i)
		{
			int start = i;
			while (i < s.Length && ",:{}[]\"".IndexOf(s[i]) < 0 && !char.IsWhiteSpace(s[i])) i++;
			if (i == start) throw new Exception("JSON Parse: value expected at " + i);
			return s.Substring(start, i - start);
		}

		static string ParseString(string s, ref int i)
		{
			StringBuilder sb = new StringBuilder();
			i++;
			while (true)
			{
				if (i >= s.Length) throw new Exception("JSON Parse: unterminated string");
				char c = s[i++];
				if (c == '"') return sb.ToString();
				if (c != '\\') { sb.Append(c); continue; }
				if (i >= s.Length) throw new Exception("JSON Parse: unterminated string");
				c = s[i++];
				switch (c)
				{
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u':
						if (i + 4 > s.Length) throw new Exception("JSON Parse: bad \\u escape");
						sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.AllowHexSpecifier));
						i += 4;
						break;
					default: sb.Append(c); break;
				}
			}
		}
	}

	public class JSONClass : JSONNode
	{
		private Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

		public override JSONNode this[string aKey]
		{
			get { JSONNode n; return m_Dict.TryGetValue(aKey, out n) ? n : new JSONLazyCreator(this, aKey); }
			set { m_Dict[aKey] = value; }
		}
		public override JSONNode this[int aIndex]
		{
			get { if (aIndex < 0 || aIndex >= m_Dict.Count) return null; foreach (JSONNode n in m_Dict.Values) if (aIndex-- == 0) return n; return null; }
			set { if (aIndex < 0 || aIndex >= m_Dict.Count) return; foreach (string k in m_Dict.Keys) if (aIndex-- == 0) { m_Dict[k] = value; return; } }
		}
		public override int Count { get { return m_Dict.Count; } }

		public override void Add(string aKey, JSONNode aItem)
		{
			m_Dict[string.IsNullOrEmpty(aKey) ? Guid.NewGuid().ToString() : aKey] = aItem;
		}
		public JSONNode Remove(string aKey)
		{
			JSONNode n;
			if (!m_Dict.TryGetValue(aKey, out n)) return null;
			m_Dict.Remove(aKey);
			return n;
		}
		public override JSONNode Remove(int aIndex)
		{
			if (aIndex < 0 || aIndex >= m_Dict.Count) return null;
			foreach (string k in m_Dict.Keys) if (aIndex-- == 0) return Remove(k);
			return null;
		}
		public override JSONNode Remove(JSONNode aNode)
		{
			// In this stub, a node that is not a member of this object is still returned, while
			// SimpleJSON's JSONClass returns null when it finds no such member.
			foreach (KeyValuePair<string, JSONNode> kv in m_Dict) if (ReferenceEquals(kv.Value, aNode)) { m_Dict.Remove(kv.Key); break; }
			return aNode;
		}
		public override IEnumerable<JSONNode> Childs { get { foreach (JSONNode n in m_Dict.Values) yield return n; } }

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder("{");
			foreach (KeyValuePair<string, JSONNode> kv in m_Dict)
				sb.Append(sb.Length > 1 ? ", " : "").Append('"').Append(Escape(kv.Key)).Append("\":").Append(kv.Value.ToString());
			return sb.Append('}').ToString();
		}
		public override string ToString(string aPrefix)
		{
			StringBuilder sb = new StringBuilder("{ ");
			foreach (KeyValuePair<string, JSONNode> kv in m_Dict)
				sb.Append(sb.Length > 2 ? ", " : "").Append('\n').Append(aPrefix).Append("   \"").Append(Escape(kv.Key)).Append("\" : ").Append(kv.Value.ToString(aPrefix + "   "));
			return sb.Append('\n').Append(aPrefix).Append('}').ToString();
		}
		public override void Serialize(BinaryWriter aWriter)
		{
			aWriter.Write((byte)JSONBinaryTag.Class);
			aWriter.Write(m_Dict.Count);
			foreach (KeyValuePair<string, JSONNode> kv in m_Dict)
			{
				aWriter.Write(kv.Key);
				kv.Value.Serialize(aWriter);
			}
		}
	}

	public class JSONData : JSONNode
	{
		private string m_Data;
		public JSONData(string aData) { m_Data = aData; }

		public override string Value { get { return m_Data; } set { m_Data = value; } }
		public override string ToString() { return "\"" + Escape(m_Data) + "\""; }
		public override string ToString(string aPrefix) { return ToString(); }
		public override void Serialize(BinaryWriter aWriter)
		{
			// In this stub, every value is written with the Value tag and its text, while
			// SimpleJSON's JSONData first tries the IntValue, FloatValue, DoubleValue and
			// BoolValue tags, writing the number or bool when it formats back to the same text.
			aWriter.Write((byte)JSONBinaryTag.Value);
			aWriter.Write(m_Data);
		}
	}

	// What a missing key or index reads as: it equals null, reads as empty, and writing through it
	// stores a new node in the parent that handed it out.
	internal class JSONLazyCreator : JSONNode
	{
		private JSONNode m_Node;
		private string m_Key;

		public JSONLazyCreator(JSONNode aNode) { m_Node = aNode; }
		public JSONLazyCreator(JSONNode aNode, string aKey) { m_Node = aNode; m_Key = aKey; }

		private void Set(JSONNode aVal)
		{
			if (m_Key == null) m_Node.Add(aVal);
			else m_Node.Add(m_Key, aVal);
			m_Node = null;
		}

		public override JSONNode this[int aIndex]
		{
			get { return new JSONLazyCreator(this); }
			set { JSONArray a = new JSONArray(); a.Add(value); Set(a); }
		}
		public override JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this, aKey); }
			set { JSONClass c = new JSONClass(); c.Add(aKey, value); Set(c); }
		}
		public override void Add(string aKey, JSONNode aItem)
		{
			if (string.IsNullOrEmpty(aKey)) { JSONArray a = new JSONArray(); a.Add(aItem); Set(a); }
			else { JSONClass c = new JSONClass(); c.Add(aKey, aItem); Set(c); }
		}
		/// <summary>
		/// In this stub, reading AsInt, AsFloat, AsDouble or AsBool through a missing key only
		/// reads this empty Value and adds nothing to the parent, while SimpleJSON's lazy creator
		/// stores a default value in the parent when it is read that way.
		/// </summary>
		public override string Value { get { return ""; } set { Set(new JSONData(value)); } }
		public override string ToString() { return ""; }
		public override string ToString(string aPrefix) { return ""; }
		public override bool Equals(object obj) { return obj == null || ReferenceEquals(this, obj); }
		public override int GetHashCode() { return 0; }
		public override JSONArray AsArray { get { JSONArray a = new JSONArray(); Set(a); return a; } }
		public override JSONClass AsObject { get { JSONClass c = new JSONClass(); Set(c); return c; } }
	}
}
