// Stands in for the socket.io Unity plugin: JSONObject, the JSON value that events carry.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SocketIO
{
	public class JSONObject
	{
		private enum Type
		{
			NULL,
			STRING,
			NUMBER,
			OBJECT,
			ARRAY,
			BOOL,
		}

		private Type m_Type;

		// An object's keys; m_List holds its values (or an array's items) in the same order.
		private List<string> m_Keys;

		private List<JSONObject> m_List;

		private bool m_Bool;

		private JSONObject(Type type)
		{
			m_Type = type;
			if (type == Type.OBJECT || type == Type.ARRAY)
			{
				m_Keys = new List<string>();
				m_List = new List<JSONObject>();
			}
		}

		/// <summary>An object whose fields are the given strings.</summary>
		public JSONObject(Dictionary<string, string> dic) : this(Type.OBJECT)
		{
			foreach (KeyValuePair<string, string> pair in dic)
			{
				m_Keys.Add(pair.Key);
				m_List.Add(CreateString(pair.Value));
			}
		}

		/// <summary>The value when this is a string (as it stands in the JSON, its escapes kept), else null.</summary>
		public string str { get; private set; }

		/// <summary>The value when this is a number.</summary>
		internal double n { get; private set; }

		/// <summary>An array's items.</summary>
		internal List<JSONObject> list
		{
			// An object gives null here, while the plugin's list also holds an object's values.
			get { return m_Type == Type.ARRAY ? m_List : null; }
		}

		/// <summary>An object's field: null when there is none; setting one adds or replaces it.</summary>
		public JSONObject this[string key]
		{
			get
			{
				if (m_Type != Type.OBJECT)
				{
					return null;
				}
				int index = m_Keys.IndexOf(key);
				return index < 0 ? null : m_List[index];
			}
			set
			{
				if (m_Type != Type.OBJECT)
				{
					throw new System.InvalidOperationException("JSONObject: only an object has fields.");
				}
				int index = m_Keys.IndexOf(key);
				if (index < 0)
				{
					m_Keys.Add(key);
					m_List.Add(value);
				}
				else
				{
					m_List[index] = value;
				}
			}
		}

		internal static JSONObject CreateString(string value)
		{
			if (value == null)
			{
				return new JSONObject(Type.NULL);
			}
			JSONObject obj = new JSONObject(Type.STRING);
			obj.str = value;
			return obj;
		}

		/// <summary>Reads JSON text (throws JsonException when it is not JSON).</summary>
		internal static JSONObject Parse(string json)
		{
			using (JsonDocument document = JsonDocument.Parse(json))
			{
				return FromElement(document.RootElement);
			}
		}

		private static JSONObject FromElement(JsonElement element)
		{
			JSONObject obj;
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					obj = new JSONObject(Type.OBJECT);
					foreach (JsonProperty property in element.EnumerateObject())
					{
						obj[property.Name] = FromElement(property.Value);
					}
					return obj;
				case JsonValueKind.Array:
					obj = new JSONObject(Type.ARRAY);
					foreach (JsonElement item in element.EnumerateArray())
					{
						obj.m_List.Add(FromElement(item));
					}
					return obj;
				case JsonValueKind.String:
					string raw = element.GetRawText();
					return CreateString(raw.Substring(1, raw.Length - 2));
				case JsonValueKind.Number:
					obj = new JSONObject(Type.NUMBER);
					obj.n = element.GetDouble();
					return obj;
				case JsonValueKind.True:
				case JsonValueKind.False:
					obj = new JSONObject(Type.BOOL);
					obj.m_Bool = element.GetBoolean();
					return obj;
				default:
					return new JSONObject(Type.NULL);
			}
		}

		/// <summary>The value as JSON text.</summary>
		public override string ToString()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				{
					Write(writer);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		private void Write(Utf8JsonWriter writer)
		{
			switch (m_Type)
			{
				case Type.OBJECT:
					writer.WriteStartObject();
					for (int i = 0; i < m_Keys.Count; i++)
					{
						writer.WritePropertyName(m_Keys[i]);
						m_List[i].Write(writer);
					}
					writer.WriteEndObject();
					break;
				case Type.ARRAY:
					writer.WriteStartArray();
					for (int i = 0; i < m_List.Count; i++)
					{
						m_List[i].Write(writer);
					}
					writer.WriteEndArray();
					break;
				case Type.STRING:
					writer.WriteStringValue(str);
					break;
				case Type.NUMBER:
					writer.WriteRawValue(n.ToString("R", CultureInfo.InvariantCulture));
					break;
				case Type.BOOL:
					writer.WriteBooleanValue(m_Bool);
					break;
				default:
					writer.WriteNullValue();
					break;
			}
		}
	}
}
