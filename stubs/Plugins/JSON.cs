// Stand-in for the JSON helper script the game names (static JSON.JsonDecode / JsonEncode). Decode
// parses with the LitJson package's JsonReader into Hashtable, ArrayList, string, bool, int (long when
// larger, float for fractions) and null; bad input gives null. Encode writes those back (an empty table
// as "{}"), other whole numbers, double, arrays and lists, and ObscuredInt/ObscuredLong by their value;
// an object of any other kind gives null.
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using LitJson;

public static class JSON
{
	public static object JsonDecode(string json)
	{
		if (string.IsNullOrEmpty(json)) return null;
		try
		{
			JsonReader reader = new JsonReader(json);
			if (!reader.Read()) return null;
			object value = Read(reader);
			return reader.Read() ? null : value;
		}
		catch (Exception) { return null; }
	}

	static object Read(JsonReader reader)
	{
		switch (reader.Token)
		{
		case JsonToken.ObjectStart:
			Hashtable table = new Hashtable();
			while (reader.Read() && reader.Token != JsonToken.ObjectEnd)
			{
				string key = (string)reader.Value;
				reader.Read();
				table[key] = Read(reader);
			}
			return table;
		case JsonToken.ArrayStart:
			ArrayList list = new ArrayList();
			while (reader.Read() && reader.Token != JsonToken.ArrayEnd) list.Add(Read(reader));
			return list;
		case JsonToken.Long:
			return reader.Value is long l ? l : (object)Convert.ToSingle(reader.Value);
		case JsonToken.Double:
			return (float)(double)reader.Value;
		case JsonToken.Int:
		case JsonToken.String:
		case JsonToken.Boolean:
		case JsonToken.Null:
			return reader.Value;
		}
		throw new JsonException("Unexpected token " + reader.Token);
	}

	public static string JsonEncode(object json)
	{
		StringBuilder builder = new StringBuilder();
		return Write(json, builder) ? builder.ToString() : null;
	}

	static bool Write(object value, StringBuilder b)
	{
		switch (value)
		{
		case null: b.Append("null"); return true;
		case string s: WriteString(s, b); return true;
		case char c: WriteString(c.ToString(), b); return true;
		case bool x: b.Append(x ? "true" : "false"); return true;
		case ObscuredInt oi: b.Append(((int)oi).ToString(CultureInfo.InvariantCulture)); return true;
		case ObscuredLong ol: b.Append(((long)ol).ToString(CultureInfo.InvariantCulture)); return true;
		case float f: b.Append(f.ToString("R", CultureInfo.InvariantCulture)); return true;
		case double d: b.Append(d.ToString("R", CultureInfo.InvariantCulture)); return true;
		case sbyte or byte or short or ushort or int or uint or long or ulong or decimal:
			b.Append(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture)); return true;
		case IDictionary table:
			b.Append('{');
			bool first = true;
			foreach (DictionaryEntry e in table)
			{
				if (!first) b.Append(',');
				first = false;
				WriteString(e.Key.ToString(), b);
				b.Append(':');
				if (!Write(e.Value, b)) return false;
			}
			b.Append('}');
			return true;
		case IList list:
			b.Append('[');
			for (int i = 0; i < list.Count; i++)
			{
				if (i > 0) b.Append(',');
				if (!Write(list[i], b)) return false;
			}
			b.Append(']');
			return true;
		}
		return false;
	}

	static void WriteString(string s, StringBuilder b)
	{
		b.Append('"');
		foreach (char c in s)
		{
			switch (c)
			{
			case '"': b.Append("\\\""); break;
			case '\\': b.Append("\\\\"); break;
			case '\n': b.Append("\\n"); break;
			case '\r': b.Append("\\r"); break;
			case '\t': b.Append("\\t"); break;
			default:
				if (c < ' ') b.Append("\\u").Append(((int)c).ToString("x4"));
				else b.Append(c);
				break;
			}
		}
		b.Append('"');
	}
}
