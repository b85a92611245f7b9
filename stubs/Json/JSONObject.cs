// Stand-in for the Unity JSONObject library: a JSON tree parsed with System.Text.Json.
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

/// <summary>
/// JSON value: null, string, number, bool, array or object (keys and list side by side)
/// </summary>
public class JSONObject {
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	/// <summary>value type</summary>
	public Type type = Type.NULL;
	/// <summary>array items, or object values (same order as keys)</summary>
	public List<JSONObject> list = new List<JSONObject>();
	/// <summary>object keys</summary>
	public List<string> keys = new List<string>();

	string m_sStr;
	double m_dNum;
	bool m_bBool;

	JSONObject() {
	}

	/// <summary>
	/// Parses text; an empty or bad text gives a NULL object. The other arguments are ignored.
	/// </summary>
	public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false) {
		if (string.IsNullOrEmpty(str)) { return; }
		try {
			using (JsonDocument doc = JsonDocument.Parse(str)) {
				read(doc.RootElement);
			}
		} catch (JsonException) {
			type = Type.NULL;
			list.Clear();
			keys.Clear();
		}
	}

	/// <summary>
	/// Empty object of the given type
	/// </summary>
	public static JSONObject Create(Type t) {
		JSONObject obj = new JSONObject();
		obj.type = t;
		return obj;
	}

	/// <summary>
	/// Value under key; null when missing or not an object
	/// </summary>
	public JSONObject this[string key] {
		get {
			if (type != Type.OBJECT) { return null; }
			int index = keys.IndexOf(key);
			return index < 0 ? null : list[index];
		}
	}

	/// <summary>The item (or the object's value) at that index; null past the end.</summary>
	public JSONObject this[int index] {
		get { return (index >= 0 && index < list.Count) ? list[index] : null; }
	}

	/// <summary>
	/// String value (null for a non-string); setting makes this a string value
	/// </summary>
	public string str {
		get { return type == Type.STRING ? m_sStr : null; }
		set {
			type = value == null ? Type.NULL : Type.STRING;
			m_sStr = value;
			list.Clear();
			keys.Clear();
		}
	}

	/// <summary>
	/// Number value (0 for a non-number)
	/// </summary>
	public float n {
		get { return type == Type.NUMBER ? (float)m_dNum : 0f; }
	}

	/// <summary>
	/// Number of items or fields
	/// </summary>
	public int Count {
		get { return list.Count; }
	}

	public bool IsNull {
		get { return type == Type.NULL; }
	}

	public bool HasField(string key) {
		return type == Type.OBJECT && keys.Contains(key);
	}

	/// <summary>
	/// Adds an item to an array
	/// </summary>
	public void Add(JSONObject obj) {
		list.Add(obj);
	}

	public void AddField(string key, JSONObject obj) {
		keys.Add(key);
		list.Add(obj);
	}

	public void AddField(string key, string val) {
		JSONObject obj = new JSONObject();
		obj.str = val;
		AddField(key, obj);
	}

	public void AddField(string key, int val) {
		JSONObject obj = Create(Type.NUMBER);
		obj.m_dNum = val;
		AddField(key, obj);
	}

	/// <summary>
	/// JSON text
	/// </summary>
	public override string ToString() {
		using (MemoryStream ms = new MemoryStream()) {
			using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping })) {
				write(w);
			}
			return Encoding.UTF8.GetString(ms.ToArray());
		}
	}

	void read(JsonElement e) {
		switch (e.ValueKind) {
		case JsonValueKind.String:
			type = Type.STRING;
			m_sStr = e.GetString();
			break;
		case JsonValueKind.Number:
			type = Type.NUMBER;
			m_dNum = e.GetDouble();
			break;
		case JsonValueKind.True:
		case JsonValueKind.False:
			type = Type.BOOL;
			m_bBool = e.GetBoolean();
			break;
		case JsonValueKind.Array:
			type = Type.ARRAY;
			foreach (JsonElement item in e.EnumerateArray()) {
				JSONObject obj = new JSONObject();
				obj.read(item);
				list.Add(obj);
			}
			break;
		case JsonValueKind.Object:
			type = Type.OBJECT;
			foreach (JsonProperty p in e.EnumerateObject()) {
				JSONObject obj = new JSONObject();
				obj.read(p.Value);
				keys.Add(p.Name);
				list.Add(obj);
			}
			break;
		default:
			type = Type.NULL;
			break;
		}
	}

	void write(Utf8JsonWriter w) {
		switch (type) {
		case Type.STRING:
			w.WriteStringValue(m_sStr);
			break;
		case Type.NUMBER:
			w.WriteNumberValue(m_dNum);
			break;
		case Type.BOOL:
			w.WriteBooleanValue(m_bBool);
			break;
		case Type.ARRAY:
			w.WriteStartArray();
			foreach (JSONObject obj in list) { writeValue(w, obj); }
			w.WriteEndArray();
			break;
		case Type.OBJECT:
			w.WriteStartObject();
			for (int i = 0; i < keys.Count; i++) {
				w.WritePropertyName(keys[i]);
				writeValue(w, list[i]);
			}
			w.WriteEndObject();
			break;
		default:
			w.WriteNullValue();
			break;
		}
	}

	static void writeValue(Utf8JsonWriter w, JSONObject obj) {
		if (obj == null) {
			w.WriteNullValue();
		} else {
			obj.write(w);
		}
	}
}
