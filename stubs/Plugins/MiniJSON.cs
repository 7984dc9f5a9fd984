// Stand-in for the MiniJSON library (MiniJSON.Json): parsing is handed on to System.Text.Json, results keep MiniJSON's shapes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>
		/// JSON nested deeper than 256 levels makes the parse fail and give null, unlike MiniJSON's
		/// own recursive parser, which sets no such limit.
		/// </summary>
		static readonly JsonDocumentOptions options = new JsonDocumentOptions {
			AllowTrailingCommas = true,
			CommentHandling = JsonCommentHandling.Skip,
			MaxDepth = 256,
		};

		/// <summary>
		/// Parses JSON into Dictionary&lt;string, object&gt;, List&lt;object&gt;, string, long (a number written
		/// without fraction or exponent), double (any other number), bool or null. Invalid JSON gives null.
		/// </summary>
		public static object Deserialize(string json)
		{
			if (json == null) {
				return null;
			}
			try {
				using (JsonDocument doc = JsonDocument.Parse(json, options)) {
					return ToObject(doc.RootElement);
				}
			} catch (JsonException) {
				return null;
			} catch (ArgumentException) {
				return null;
			}
		}

		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				var table = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject()) {
					table[p.Name] = ToObject(p.Value);
				}
				return table;
			case JsonValueKind.Array:
				var array = new List<object>();
				foreach (JsonElement item in e.EnumerateArray()) {
					array.Add(ToObject(item));
				}
				return array;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				string raw = e.GetRawText();
				long whole;
				// A number with an exponent but no point, such as 1e3, becomes the double 1000
				// here; MiniJSON checks only for a point, so it tries that text as a long, fails
				// and gives 0.
				if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) == -1 && long.TryParse(raw, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out whole)) {
					return whole;
				}
				double real;
				if (e.TryGetDouble(out real)) {
					return real;
				}
				return double.Parse(raw, NumberStyles.Float, CultureInfo.InvariantCulture);
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}

		/// <summary>
		/// Writes IDictionary, IList, string, bool, numbers, enums (as their number) and null as JSON;
		/// any other object is written as the string of its ToString().
		/// </summary>
		public static string Serialize(object obj)
		{
			var builder = new StringBuilder();
			SerializeValue(obj, builder);
			return builder.ToString();
		}

		static void SerializeValue(object value, StringBuilder builder)
		{
			IList list;
			IDictionary dict;
			string str;
			if (value == null) {
				builder.Append("null");
			} else if ((str = value as string) != null) {
				SerializeString(str, builder);
			} else if (value is bool) {
				builder.Append((bool)value ? "true" : "false");
			} else if ((dict = value as IDictionary) != null) {
				SerializeObject(dict, builder);
			} else if ((list = value as IList) != null) {
				SerializeArray(list, builder);
			} else if (value is char) {
				SerializeString(new string((char)value, 1), builder);
			} else {
				SerializeOther(value, builder);
			}
		}

		static void SerializeObject(IDictionary obj, StringBuilder builder)
		{
			bool first = true;
			builder.Append('{');
			foreach (object key in obj.Keys) {
				if (!first) {
					builder.Append(',');
				}
				SerializeString(key.ToString(), builder);
				builder.Append(':');
				SerializeValue(obj[key], builder);
				first = false;
			}
			builder.Append('}');
		}

		static void SerializeArray(IList array, StringBuilder builder)
		{
			bool first = true;
			builder.Append('[');
			foreach (object item in array) {
				if (!first) {
					builder.Append(',');
				}
				SerializeValue(item, builder);
				first = false;
			}
			builder.Append(']');
		}

		static void SerializeString(string str, StringBuilder builder)
		{
			builder.Append('\"');
			foreach (char c in str) {
				switch (c) {
				case '"': builder.Append("\\\""); break;
				case '\\': builder.Append("\\\\"); break;
				case '\b': builder.Append("\\b"); break;
				case '\f': builder.Append("\\f"); break;
				case '\n': builder.Append("\\n"); break;
				case '\r': builder.Append("\\r"); break;
				case '\t': builder.Append("\\t"); break;
				default:
					int code = c;
					if (code >= 32 && code <= 126) {
						builder.Append(c);
					} else {
						builder.Append("\\u");
						builder.Append(code.ToString("x4", CultureInfo.InvariantCulture));
					}
					break;
				}
			}
			builder.Append('\"');
		}

		static void SerializeOther(object value, StringBuilder builder)
		{
			// Enums are written as their number, for example 2; MiniJSON instead writes an enum's
			// ToString() as a JSON string.
			if (value is Enum) {
				builder.Append(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
			} else if (value is float) {
				builder.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
			} else if (value is int || value is uint || value is long || value is sbyte
				|| value is byte || value is short || value is ushort || value is ulong) {
				builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			} else if (value is double || value is decimal) {
				builder.Append(Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture));
			} else {
				SerializeString(value.ToString(), builder);
			}
		}
	}
}
