// Stand-in for the SimpleJSON library: JSON tree nodes with lazy creation, parsed through System.Text.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
	public class JSONNode
	{
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		public virtual JSONNode this[string aKey] { get { return null; } set { } }
		public virtual JSONNode this[int aIndex] { get { return null; } set { } }
		public virtual string Value { get { return ""; } set { } }
		public virtual int Count { get { return 0; } }
		public virtual IEnumerable<JSONNode> Children { get { yield break; } }
		public virtual void Add(string aKey, JSONNode aItem) { }
		public virtual void Add(JSONNode aItem) { Add("", aItem); }
		public virtual JSONNode Remove(string aKey) { return null; }

		public virtual int AsInt
		{
			get
			{
				int i; double d;
				if (int.TryParse(Value, NumberStyles.Integer, Inv, out i)) return i;
				return double.TryParse(Value, NumberStyles.Float, Inv, out d) ? (int)d : 0;
			}
			set { SetNumber(value.ToString(Inv)); }
		}
		public virtual float AsFloat
		{
			get { float f; return float.TryParse(Value, NumberStyles.Float, Inv, out f) ? f : 0f; }
			set { SetNumber(value.ToString(Inv)); }
		}
		public virtual double AsDouble
		{
			get { double d; return double.TryParse(Value, NumberStyles.Float, Inv, out d) ? d : 0.0; }
			set { SetNumber(value.ToString(Inv)); }
		}
		public virtual bool AsBool
		{
			get { bool b; return bool.TryParse(Value, out b) ? b : !string.IsNullOrEmpty(Value); }
			set { Set(new JSONData(value ? "true" : "false", JSONData.Kind.Bool)); }
		}
		public JSONArray AsArray { get { return this as JSONArray; } }

		void SetNumber(string s) { Set(new JSONData(s, JSONData.Kind.Number)); }
		// Replaces this value with a typed one: a value node copies it in place, a lazy node joins its parent.
		internal virtual void Set(JSONData d) { }

		public static implicit operator JSONNode(string s) { return new JSONData(s); }
		public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }
		public static bool operator ==(JSONNode a, object b)
		{
			if (b == null && a is JSONLazyCreator) return true;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return this == obj; }
		public override int GetHashCode() { return base.GetHashCode(); }

		public override string ToString() { var sb = new StringBuilder(); Write(sb, null, 0); return sb.ToString(); }
		public virtual string ToString(string aPrefix) { var sb = new StringBuilder(); Write(sb, aPrefix ?? "", 0); return sb.ToString(); }
		/// <summary>
		/// A lazy node inherits this and prints null, also from ToString, where SimpleJSON's lazy
		/// node gives an empty string.
		/// </summary>
		internal virtual void Write(StringBuilder sb, string indent, int level) { sb.Append("null"); }

		internal static void NewLine(StringBuilder sb, string indent, int level)
		{
			if (indent == null) return;
			sb.Append('\n').Append(indent);
			for (int i = 0; i < level; i++) sb.Append('\t');
		}
		internal static string Quote(string s)
		{
			return "\"" + JsonEncodedText.Encode(s ?? "", JavaScriptEncoder.UnsafeRelaxedJsonEscaping).ToString() + "\"";
		}

		public static JSONNode Parse(string aJSON)
		{
			var opts = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
			using (JsonDocument doc = JsonDocument.Parse(aJSON, opts))
			{
				return FromElement(doc.RootElement);
			}
		}

		static JSONNode FromElement(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var c = new JSONClass();
					foreach (JsonProperty p in e.EnumerateObject()) c.Add(p.Name, FromElement(p.Value));
					return c;
				case JsonValueKind.Array:
					var a = new JSONArray();
					foreach (JsonElement x in e.EnumerateArray()) a.Add(FromElement(x));
					return a;
				case JsonValueKind.String: return new JSONData(e.GetString());
				case JsonValueKind.Number: return new JSONData(e.GetRawText(), JSONData.Kind.Number);
				case JsonValueKind.True: return new JSONData("true", JSONData.Kind.Bool);
				case JsonValueKind.False: return new JSONData("false", JSONData.Kind.Bool);
				default: return new JSONData(null, JSONData.Kind.Null);
			}
		}

		/// <summary>
		/// Compresses the JSON text with GZip; SimpleJSON's own compressed form packs its binary
		/// serialization, so strings made by one do not load in the other.
		/// </summary>
		public string SaveToCompressedBase64()
		{
			using (var ms = new MemoryStream())
			{
				using (var gz = new GZipStream(ms, CompressionLevel.Optimal))
				{
					byte[] bytes = Encoding.UTF8.GetBytes(ToString());
					gz.Write(bytes, 0, bytes.Length);
				}
				return Convert.ToBase64String(ms.ToArray());
			}
		}

		public static JSONNode LoadFromCompressedBase64(string aBase64)
		{
			using (var gz = new GZipStream(new MemoryStream(Convert.FromBase64String(aBase64)), CompressionMode.Decompress))
			using (var reader = new StreamReader(gz, Encoding.UTF8))
			{
				return Parse(reader.ReadToEnd());
			}
		}
	}

	public class JSONArray : JSONNode
	{
		readonly List<JSONNode> m_List = new List<JSONNode>();

		public override JSONNode this[int aIndex]
		{
			get { return aIndex < 0 || aIndex >= m_List.Count ? new JSONLazyCreator(this, null) : m_List[aIndex]; }
			set
			{
				if (aIndex < 0 || aIndex >= m_List.Count) m_List.Add(value);
				else m_List[aIndex] = value;
			}
		}
		public override JSONNode this[string aKey] { get { return new JSONLazyCreator(this, null); } set { m_List.Add(value); } }
		public override int Count { get { return m_List.Count; } }
		public override IEnumerable<JSONNode> Children { get { return m_List.ToArray(); } }
		public override void Add(string aKey, JSONNode aItem) { m_List.Add(aItem); }

		internal override void Write(StringBuilder sb, string indent, int level)
		{
			sb.Append('[');
			for (int i = 0; i < m_List.Count; i++)
			{
				if (i > 0) sb.Append(',');
				NewLine(sb, indent, level + 1);
				Valued(m_List[i]).Write(sb, indent, level + 1);
			}
			if (m_List.Count > 0) NewLine(sb, indent, level);
			sb.Append(']');
		}
		internal static JSONNode Valued(JSONNode n) { return ReferenceEquals(n, null) ? new JSONData(null, JSONData.Kind.Null) : n; }
	}

	public class JSONClass : JSONNode
	{
		readonly OrderedDictionary<string, JSONNode> m_Dict = new OrderedDictionary<string, JSONNode>();

		public override JSONNode this[string aKey]
		{
			get { JSONNode n; return m_Dict.TryGetValue(aKey, out n) ? n : new JSONLazyCreator(this, aKey); }
			set { m_Dict[aKey] = value; }
		}
		public override JSONNode this[int aIndex]
		{
			get { return aIndex < 0 || aIndex >= m_Dict.Count ? null : m_Dict.GetAt(aIndex).Value; }
			set { if (aIndex >= 0 && aIndex < m_Dict.Count) m_Dict.SetAt(aIndex, value); }
		}
		public override int Count { get { return m_Dict.Count; } }
		public override IEnumerable<JSONNode> Children { get { return new List<JSONNode>(m_Dict.Values); } }
		public override void Add(string aKey, JSONNode aItem) { m_Dict[aKey ?? ""] = aItem; }
		public override JSONNode Remove(string aKey)
		{
			JSONNode n;
			return m_Dict.Remove(aKey, out n) ? n : null;
		}

		internal override void Write(StringBuilder sb, string indent, int level)
		{
			sb.Append('{');
			bool first = true;
			foreach (KeyValuePair<string, JSONNode> kv in m_Dict)
			{
				if (!first) sb.Append(',');
				first = false;
				NewLine(sb, indent, level + 1);
				sb.Append(Quote(kv.Key)).Append(indent == null ? ":" : ": ");
				JSONArray.Valued(kv.Value).Write(sb, indent, level + 1);
			}
			if (m_Dict.Count > 0) NewLine(sb, indent, level);
			sb.Append('}');
		}
	}

	public class JSONData : JSONNode
	{
		internal enum Kind { String, Number, Bool, Null }
		string m_Data;
		Kind m_Kind;

		public JSONData(string aData) : this(aData, Kind.String) { }
		internal JSONData(string aData, Kind kind) { m_Data = aData; m_Kind = aData == null ? Kind.Null : kind; }

		public override string Value { get { return m_Data ?? ""; } set { m_Data = value; m_Kind = value == null ? Kind.Null : Kind.String; } }
		public override bool AsBool
		{
			// A number is true when nonzero, so 0 gives false; SimpleJSON's string test gives true
			// for any nonempty value, 0 included.
			get { return m_Kind == Kind.Number ? AsDouble != 0 : base.AsBool; }
			set { base.AsBool = value; }
		}
		internal override void Set(JSONData d) { m_Data = d.m_Data; m_Kind = d.m_Kind; }

		internal override void Write(StringBuilder sb, string indent, int level)
		{
			if (m_Kind == Kind.String) sb.Append(Quote(m_Data));
			else sb.Append(m_Kind == Kind.Null ? "null" : m_Data);
		}
	}

	// A missing key or index: equals null until something is assigned to it, then joins its parent.
	internal class JSONLazyCreator : JSONNode
	{
		readonly JSONNode m_Parent;
		readonly string m_Key;

		public JSONLazyCreator(JSONNode parent, string key) { m_Parent = parent; m_Key = key; }

		void Join(JSONNode node)
		{
			if (m_Key == null) m_Parent.Add(node);
			else m_Parent.Add(m_Key, node);
		}
		T Create<T>() where T : JSONNode, new() { T node = new T(); Join(node); return node; }

		public override JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this, aKey); }
			set { Create<JSONClass>()[aKey] = value; }
		}
		public override JSONNode this[int aIndex]
		{
			get { return new JSONLazyCreator(this, null); }
			set { Create<JSONArray>().Add(value); }
		}
		public override void Add(string aKey, JSONNode aItem) { Create<JSONClass>().Add(aKey, aItem); }
		public override void Add(JSONNode aItem) { Create<JSONArray>().Add(aItem); }
		internal override void Set(JSONData d) { Join(d); }
	}
}
