/*
 * Shared System.Text.Json settings for every read and write: public fields are included, get-only
 * properties are not written, numbers may arrive as strings, trailing commas and comments are
 * tolerated, and XorInt and XorFloat travel as plain numbers through the nested converters.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

/// <summary>
/// JSON の読み書き（マスターデータ・セーブデータ・通信用）
/// </summary>
public static class JSONSerializer
{
	private static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions() {
		IncludeFields = true,
		IgnoreReadOnlyProperties = true,	// 計算で出す値（getのみ）は書かない
		NumberHandling = JsonNumberHandling.AllowReadingFromString,
		AllowTrailingCommas = true,
		ReadCommentHandling = JsonCommentHandling.Skip,
		Converters = { new XorIntConverter(), new XorFloatConverter() },
	};

	public static string Serialize<T>(T obj)
	{
		return JsonSerializer.Serialize(obj, typeof(T), s_Options);
	}

	public static string Serialize(object obj, Type type)
	{
		return JsonSerializer.Serialize(obj, type, s_Options);
	}

	public static T Deserialize<T>(string json)
	{
		return Deserialize<T>(json, typeof(T));
	}

	/// <summary>type（T の派生型など）として読み、T で返す</summary>
	public static T Deserialize<T>(string json, Type type)
	{
		// Null or empty text returns default(T) without parsing; the value read as type is cast to
		// T, so type must be T or derived from it.
		if (string.IsNullOrEmpty(json)) return default(T);
		return (T)JsonSerializer.Deserialize(json, type, s_Options);
	}

	// XorInt / XorFloat は JSON ではただの数値
	private class XorIntConverter : JsonConverter<XorInt>
	{
		public override XorInt Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			// A quoted number is parsed from its text; any other token is read as an Int32, and
			// the int becomes an XorInt through its conversion.
			return reader.TokenType == JsonTokenType.String ? int.Parse(reader.GetString()) : reader.GetInt32();
		}

		public override void Write(Utf8JsonWriter writer, XorInt value, JsonSerializerOptions options)
		{
			writer.WriteNumberValue(value.value);
		}
	}

	private class XorFloatConverter : JsonConverter<XorFloat>
	{
		public override XorFloat Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			return reader.TokenType == JsonTokenType.String ? float.Parse(reader.GetString(), System.Globalization.CultureInfo.InvariantCulture) : reader.GetSingle();
		}

		public override void Write(Utf8JsonWriter writer, XorFloat value, JsonSerializerOptions options)
		{
			writer.WriteNumberValue(value.value);
		}
	}
}
