// Stand-in for SimpleJSON: JSON node tree (object, array, value, lazy missing-key node), text print and binary form.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SimpleJSON
{
	public class JSONNode
	{
		// Binary type tags, one byte in front of every node's payload.
		internal const byte TArray = 1, TClass = 2, TString = 3, TInt = 4, TDouble = 5, TBool = 6, TFloat = 7;
		internal static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		public virtual JSONNode this[string key] { get { return null; } set { } }
		public virtual JSONNode this[int index] { get { return null; } }
		public virtual string Value { get { return ""; } set { } }
		public virtual int Count { get { return 0; } }
		public virtual void Add(string key, JSONNode item) { }
		public virtual void Add(JSONNode item) { Add(null, item); }
		public virtual JSONClass AsObject { get { return this as JSONClass; } }
		public virtual JSONArray AsArray { get { return this as JSONArray; } }

		// Stores a typed value (value nodes replace their text, lazy nodes insert one into the parent).
		internal virtual void SetTyped(string text, byte tag) { }
		// The text a typed getter reads; a lazy node also inserts the default.
		internal virtual string ReadTyped(string fallback, byte tag) { return Value; }

		public virtual int AsInt
		{
			// The text is parsed with the invariant culture, and the setter formats with it;
			// SimpleJSON's JSONNode parses and formats with the current culture.
			get { int v; return int.TryParse(ReadTyped("0", TInt), NumberStyles.Integer, Inv, out v) ? v : 0; }
			set { SetTyped(value.ToString(Inv), TInt); }
		}

		public virtual float AsFloat
		{
			get { float v; return float.TryParse(ReadTyped("0", TFloat), NumberStyles.Float, Inv, out v) ? v : 0f; }
			set { SetTyped(value.ToString(Inv), TFloat); }
		}

		public virtual bool AsBool
		{
			get
			{
				string s = ReadTyped("false", TBool);
				bool v;
				return bool.TryParse(s, out v) ? v : !string.IsNullOrEmpty(s);
			}
			set { SetTyped(value ? "true" : "false", TBool); }
		}

		internal static bool IsMissing(JSONNode node)
		{
			return (object)node == null || node is JSONLazy;
		}

		public static implicit operator JSONNode(string s)
		{
			return s == null ? null : new JSONData(s);
		}

		public static implicit operator string(JSONNode d)
		{
			return d == null ? null : d.Value;
		}

		// A lazy (missing-key) node equals null; everything else compares by reference.
		public static bool operator ==(JSONNode a, object b)
		{
			if (b == null && a is JSONLazy)
			{
				return true;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return ReferenceEquals(this, obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			WriteText(sb);
			return sb.ToString();
		}

		internal virtual void WriteText(StringBuilder sb) { }

		public static JSONNode Parse(string text)
		{
			return JSONParser.Parse(text);
		}

		public virtual void Serialize(BinaryWriter writer) { }

		public static JSONNode Deserialize(BinaryReader reader)
		{
			byte tag = reader.ReadByte();
			switch (tag)
			{
				case TArray:
				{
					JSONArray array = new JSONArray();
					for (int i = reader.ReadInt32(); i > 0; i--)
					{
						array.Add(Deserialize(reader));
					}
					return array;
				}
				case TClass:
				{
					JSONClass obj = new JSONClass();
					for (int i = reader.ReadInt32(); i > 0; i--)
					{
						string key = reader.ReadString();
						obj.Add(key, Deserialize(reader));
					}
					return obj;
				}
				case TString: return new JSONData(reader.ReadString());
				case TInt: return new JSONData(reader.ReadInt32().ToString(Inv), TInt);
				case TDouble: return new JSONData(reader.ReadDouble().ToString("R", Inv), TDouble);
				case TBool: return new JSONData(reader.ReadBoolean() ? "true" : "false", TBool);
				case TFloat: return new JSONData(reader.ReadSingle().ToString(Inv), TFloat);
				default: throw new InvalidDataException("Unknown JSON node tag " + tag);
			}
		}

		internal static void WriteQuoted(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < ' ')
						{
							sb.Append("\\u").Append(((int)c).ToString("x4"));
						}
						else
						{
							sb.Append(c);
						}
						break;
				}
			}
			sb.Append('"');
		}
	}

	// Object: keys in insertion order; setting an existing key replaces its value in place.
	public class JSONClass : JSONNode
	{
		private readonly OrderedDictionary<string, JSONNode> items = new OrderedDictionary<string, JSONNode>();

		public override JSONNode this[string key]
		{
			get
			{
				JSONNode node;
				return items.TryGetValue(key, out node) ? node : new JSONLazy(this, key);
			}
			set { Add(key, value); }
		}

		public override int Count { get { return items.Count; } }

		// A null or missing (lazy) value removes the key, so it reads back as missing.
		public override void Add(string key, JSONNode item)
		{
			// A null or empty key is stored under the empty key, and a null or missing value
			// removes the key; SimpleJSON's JSONClass stores a keyless item under a fresh Guid
			// string and keeps a null value as given.
			key = key ?? "";
			if (IsMissing(item))
			{
				items.Remove(key);
			}
			else
			{
				items[key] = item;
			}
		}

		internal override void WriteText(StringBuilder sb)
		{
			sb.Append('{');
			bool first = true;
			foreach (KeyValuePair<string, JSONNode> pair in items)
			{
				if (!first)
				{
					sb.Append(',');
				}
				first = false;
				WriteQuoted(sb, pair.Key);
				sb.Append(':');
				pair.Value.WriteText(sb);
			}
			sb.Append('}');
		}

		public override void Serialize(BinaryWriter writer)
		{
			writer.Write(TClass);
			writer.Write(items.Count);
			foreach (KeyValuePair<string, JSONNode> pair in items)
			{
				writer.Write(pair.Key);
				pair.Value.Serialize(writer);
			}
		}
	}

	public class JSONArray : JSONNode
	{
		private readonly List<JSONNode> items = new List<JSONNode>();

		public override JSONNode this[int index]
		{
			get { return index >= 0 && index < items.Count ? items[index] : new JSONLazy(this, null); }
		}

		public override int Count { get { return items.Count; } }

		public override void Add(string key, JSONNode item)
		{
			// Null and missing (lazy) items are dropped; SimpleJSON's JSONArray appends whatever
			// item it is given.
			if (!IsMissing(item))
			{
				items.Add(item);
			}
		}

		internal override void WriteText(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < items.Count; i++)
			{
				if (i > 0)
				{
					sb.Append(',');
				}
				items[i].WriteText(sb);
			}
			sb.Append(']');
		}

		public override void Serialize(BinaryWriter writer)
		{
			writer.Write(TArray);
			writer.Write(items.Count);
			foreach (JSONNode item in items)
			{
				item.Serialize(writer);
			}
		}
	}

	// Value node: the text plus the type it was written as (string, int, float, double, bool),
	// which decides its binary payload and whether the text is printed quoted.
	public class JSONData : JSONNode
	{
		private string text;
		private byte tag;

		public JSONData(string value) : this(value, TString) { }

		internal JSONData(string value, byte tag)
		{
			text = value ?? "";
			this.tag = tag;
		}

		public override string Value
		{
			get { return text; }
			set { SetTyped(value, TString); }
		}

		internal override void SetTyped(string value, byte tag)
		{
			text = value ?? "";
			this.tag = tag;
		}

		internal override void WriteText(StringBuilder sb)
		{
			// Only values stored as strings print quoted, so an int prints as 5 rather than "5";
			// SimpleJSON's JSONData quotes every value, numbers and booleans included.
			if (tag == TString)
			{
				WriteQuoted(sb, text);
			}
			else
			{
				sb.Append(text);
			}
		}

		public override void Serialize(BinaryWriter writer)
		{
			// The binary tag is the one the value was stored or parsed with; SimpleJSON's JSONData
			// picks it instead by test-converting the text to int, float, double and bool in turn,
			// falling back to a string.
			writer.Write(tag);
			switch (tag)
			{
				case TInt: writer.Write(int.Parse(text, NumberStyles.Integer, Inv)); break;
				case TFloat: writer.Write(float.Parse(text, NumberStyles.Float, Inv)); break;
				case TDouble: writer.Write(double.Parse(text, NumberStyles.Float, Inv)); break;
				case TBool: writer.Write(text == "true"); break;
				default: writer.Write(text); break;
			}
		}
	}

	// Placeholder for a missing key (or array index): compares == null, and writing through it
	// (or reading a typed value) creates the entry in its parent.
	internal sealed class JSONLazy : JSONNode
	{
		private readonly JSONNode parent;
		private readonly string key;
		private JSONClass made;

		internal JSONLazy(JSONNode parent, string key)
		{
			this.parent = parent;
			this.key = key;
		}

		private T Make<T>(T node) where T : JSONNode
		{
			parent.Add(key, node);
			return node;
		}

		private JSONClass Obj()
		{
			return made ?? (made = Make(new JSONClass()));
		}

		public override JSONNode this[string k]
		{
			get { return new JSONLazy(this, k); }
			set { Obj().Add(k, value); }
		}

		public override void Add(string k, JSONNode item)
		{
			Obj().Add(k, item);
		}

		public override string Value
		{
			get { return ""; }
			set { SetTyped(value, TString); }
		}

		public override JSONClass AsObject { get { return Make(new JSONClass()); } }
		public override JSONArray AsArray { get { return Make(new JSONArray()); } }

		internal override void SetTyped(string text, byte tag)
		{
			Make(new JSONData(text, tag));
		}

		internal override string ReadTyped(string fallback, byte tag)
		{
			SetTyped(fallback, tag);
			return fallback;
		}

		// Never stored in a container (Add drops it); written alone it is an empty string.
		public override void Serialize(BinaryWriter writer)
		{
			writer.Write(TString);
			writer.Write("");
		}
	}

	public static class JSON
	{
		public static JSONNode Parse(string text)
		{
			return JSONParser.Parse(text);
		}
	}

	// Reads JSON text: objects, arrays, quoted strings with escapes; unquoted tokens
	// (numbers, true/false, null) keep their text ("null" becomes the text "null").
	internal sealed class JSONParser
	{
		private readonly string s;
		private int i;

		private JSONParser(string text)
		{
			s = text;
		}

		internal static JSONNode Parse(string text)
		{
			JSONParser p = new JSONParser(text ?? "");
			p.SkipSpace();
			if (p.i == p.s.Length)
			{
				return null;
			}
			JSONNode node = p.ReadNode();
			p.SkipSpace();
			if (p.i != p.s.Length)
			{
				throw p.Error("end of text");
			}
			return node;
		}

		private Exception Error(string expected)
		{
			return new FormatException("JSON: expected " + expected + " at " + i);
		}

		private void SkipSpace()
		{
			while (i < s.Length && char.IsWhiteSpace(s[i]))
			{
				i++;
			}
		}

		private void Expect(char c)
		{
			SkipSpace();
			if (i >= s.Length || s[i] != c)
			{
				throw Error("'" + c + "'");
			}
			i++;
		}

		// True (and consumed) when the next non-space char is c.
		private bool Take(char c)
		{
			SkipSpace();
			if (i < s.Length && s[i] == c)
			{
				i++;
				return true;
			}
			return false;
		}

		private JSONNode ReadNode()
		{
			SkipSpace();
			if (i >= s.Length)
			{
				throw Error("a value");
			}
			char c = s[i];
			if (c == '{')
			{
				i++;
				JSONClass obj = new JSONClass();
				if (Take('}'))
				{
					return obj;
				}
				do
				{
					SkipSpace();
					string key = ReadString();
					Expect(':');
					obj.Add(key, ReadNode());
				}
				while (Take(','));
				Expect('}');
				return obj;
			}
			if (c == '[')
			{
				i++;
				JSONArray array = new JSONArray();
				if (Take(']'))
				{
					return array;
				}
				do
				{
					array.Add(ReadNode());
				}
				while (Take(','));
				Expect(']');
				return array;
			}
			if (c == '"')
			{
				return new JSONData(ReadString());
			}
			int start = i;
			while (i < s.Length && ",:]}\"{[".IndexOf(s[i]) < 0 && !char.IsWhiteSpace(s[i]))
			{
				i++;
			}
			if (i == start)
			{
				throw Error("a value");
			}
			string token = s.Substring(start, i - start);
			int iv;
			double dv;
			if (token == "true" || token == "false")
			{
				return new JSONData(token, JSONNode.TBool);
			}
			if (int.TryParse(token, NumberStyles.Integer, JSONNode.Inv, out iv))
			{
				return new JSONData(token, JSONNode.TInt);
			}
			if (double.TryParse(token, NumberStyles.Float, JSONNode.Inv, out dv))
			{
				return new JSONData(token, JSONNode.TDouble);
			}
			return new JSONData(token);
		}

		private string ReadString()
		{
			if (i >= s.Length || s[i] != '"')
			{
				throw Error("a string");
			}
			i++;
			StringBuilder sb = new StringBuilder();
			while (true)
			{
				if (i >= s.Length)
				{
					throw Error("closing quote");
				}
				char c = s[i++];
				if (c == '"')
				{
					return sb.ToString();
				}
				if (c != '\\')
				{
					sb.Append(c);
					continue;
				}
				if (i >= s.Length)
				{
					throw Error("escape");
				}
				char e = s[i++];
				switch (e)
				{
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u':
						if (i + 4 > s.Length)
						{
							throw Error("4 hex digits");
						}
						sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber, JSONNode.Inv));
						i += 4;
						break;
					default: sb.Append(e); break;
				}
			}
		}
	}
}

// `using SimpleJson;` appears in the game; the namespace only has to exist.
namespace SimpleJson
{
}
