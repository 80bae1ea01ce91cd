// Stand-in for the MiniJSON extension methods: JSON text to and from Hashtable/ArrayList, through LitJson.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using LitJson;

public static class MiniJsonExtensions
{
	public static string toJson(this Hashtable obj)
	{
		return Serialize(obj);
	}

	public static string toJson(this Dictionary<string, string> obj)
	{
		return Serialize(obj);
	}

	// Arrays (string[] and others) and lists.
	public static string toJson(this IList obj)
	{
		return Serialize(obj);
	}

	/// <summary>
	/// Objects come back as Hashtable, arrays as ArrayList, numbers as double. Null when the text
	/// is not JSON or not an array.
	/// </summary>
	public static ArrayList arrayListFromJson(this string json)
	{
		return Deserialize(json) as ArrayList;
	}

	/// <summary>
	/// Objects come back as Hashtable, arrays as ArrayList, numbers as double. Null when the text
	/// is not JSON or not an object.
	/// </summary>
	public static Hashtable hashtableFromJson(this string json)
	{
		return Deserialize(json) as Hashtable;
	}

	private static string Serialize(object obj)
	{
		JsonWriter writer = new JsonWriter();
		WriteValue(writer, obj);
		return writer.ToString();
	}

	private static void WriteValue(JsonWriter writer, object value)
	{
		if (value == null)
		{
			writer.Write((string)null);
		}
		else if (value is string)
		{
			writer.Write((string)value);
		}
		else if (value is bool)
		{
			writer.Write((bool)value);
		}
		else if (value is IDictionary)
		{
			writer.WriteObjectStart();
			foreach (DictionaryEntry entry in (IDictionary)value)
			{
				writer.WritePropertyName(entry.Key.ToString());
				WriteValue(writer, entry.Value);
			}
			writer.WriteObjectEnd();
		}
		else if (value is IList)
		{
			writer.WriteArrayStart();
			foreach (object item in (IList)value)
			{
				WriteValue(writer, item);
			}
			writer.WriteArrayEnd();
		}
		else if (value is int || value is short || value is byte || value is sbyte || value is ushort)
		{
			writer.Write(Convert.ToInt32(value));
		}
		else if (value is long || value is uint)
		{
			writer.Write(Convert.ToInt64(value));
		}
		else if (value is ulong)
		{
			writer.Write((ulong)value);
		}
		else if (value is float || value is double || value is decimal)
		{
			// Whole numbers are written without a fraction ("3", not "3.0").
			double number = Convert.ToDouble(value);
			if (Math.Floor(number) == number && Math.Abs(number) < 9.2e18)
				writer.Write((long)number);
			else
				writer.Write(number);
		}
		else
		{
			writer.Write(Convert.ToString(value, CultureInfo.InvariantCulture));
		}
	}

	private static object Deserialize(string json)
	{
		if (json == null)
			return null;

		try
		{
			JsonReader reader = new JsonReader(json);
			if (!reader.Read())
				return null;
			return ReadValue(reader);
		}
		catch (JsonException)
		{
			return null;
		}
	}

	// Reads the value whose first token the reader is on.
	private static object ReadValue(JsonReader reader)
	{
		switch (reader.Token)
		{
		case JsonToken.ObjectStart:
			Hashtable table = new Hashtable();
			while (reader.Read() && reader.Token != JsonToken.ObjectEnd)
			{
				string key = (string)reader.Value;
				reader.Read();
				table[key] = ReadValue(reader);
			}
			return table;
		case JsonToken.ArrayStart:
			ArrayList list = new ArrayList();
			while (reader.Read() && reader.Token != JsonToken.ArrayEnd)
			{
				list.Add(ReadValue(reader));
			}
			return list;
		case JsonToken.Int:
		case JsonToken.Long:
		case JsonToken.Double:
			return Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
		case JsonToken.String:
		case JsonToken.Boolean:
			return reader.Value;
		default:
			return null;
		}
	}
}
