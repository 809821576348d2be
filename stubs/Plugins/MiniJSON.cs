// Stand-in for the MiniJSON plug-in (namespace MiniJSON, static class Json): turns JSON text into
// plain .NET objects and back. Own code written from the game's callers; the parsing and the
// string escaping are handed on to System.Text.Json.
//
// The game's callers rely on a variant with this number rule, which the stock plug-in does not
// follow:
//   - an integer comes back as a boxed int (Int32), or as a boxed long when it does not fit in an
//     int; the callers unbox it directly with (int), which throws for a long;
//   - a number with a fraction or an exponent comes back as a boxed float (Single), which
//     FieldInfo.SetValue accepts for float fields (a double would be refused);
//   - float and double values are written so that they read back as float (always with a '.' or
//     an exponent).
// Malformed text gives null, as the callers test for (SaveUtility, GlobalVariableManager,
// SettingToggle).

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		static readonly JsonDocumentOptions ParseOptions = new JsonDocumentOptions
		{
			MaxDepth = 512,
			AllowTrailingCommas = false,
			CommentHandling = JsonCommentHandling.Disallow,
		};

		/// <summary>
		/// Parses JSON text. An object becomes a Dictionary&lt;string,object&gt; (a repeated key keeps
		/// its last value), an array a List&lt;object&gt;, a string a string, true/false a bool,
		/// null null, and a number an int, long or float as described at the top of this file.
		/// Null, empty or malformed text gives null.
		/// </summary>
		public static object Deserialize(string json)
		{
			if (string.IsNullOrWhiteSpace(json))
			{
				return null;
			}
			try
			{
				using (JsonDocument document = JsonDocument.Parse(json, ParseOptions))
				{
					return ToObject(document.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
			catch (ArgumentException)
			{
				return null;
			}
		}

		static object ToObject(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
				{
					var dict = new Dictionary<string, object>();
					foreach (JsonProperty property in element.EnumerateObject())
					{
						dict[property.Name] = ToObject(property.Value);
					}
					return dict;
				}
				case JsonValueKind.Array:
				{
					var list = new List<object>(element.GetArrayLength());
					foreach (JsonElement item in element.EnumerateArray())
					{
						list.Add(ToObject(item));
					}
					return list;
				}
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				case JsonValueKind.Number:
					return ToNumber(element);
				default:
					return null;
			}
		}

		static object ToNumber(JsonElement element)
		{
			string raw = element.GetRawText();
			bool isInteger = raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0;
			if (isInteger)
			{
				if (element.TryGetInt32(out int i))
				{
					return i;
				}
				if (element.TryGetInt64(out long l))
				{
					return l;
				}
				// An integer too large for a long still comes back as a number, as a float.
			}
			// .NET parses a float out of range as +/-Infinity rather than failing.
			return float.Parse(raw, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Writes an object as JSON text: any IDictionary as an object (keys by their string
		/// form), any IList, array or other IEnumerable as an array, strings escaped, bools, null,
		/// every numeric type (float and double so they read back as float; NaN and the
		/// infinities, which JSON cannot hold, as null), a char as a one-character string, an enum
		/// as its numeric value, a System.Type as its full name, and anything else as the string
		/// of its ToString().
		/// </summary>
		public static string Serialize(object obj)
		{
			var builder = new StringBuilder();
			WriteValue(builder, obj);
			return builder.ToString();
		}

		static void WriteValue(StringBuilder builder, object value)
		{
			switch (value)
			{
				case null:
					builder.Append("null");
					return;
				case string s:
					WriteString(builder, s);
					return;
				case bool b:
					builder.Append(b ? "true" : "false");
					return;
				case char c:
					WriteString(builder, c.ToString());
					return;
				case float f:
					WriteFloating(builder, float.IsFinite(f), f.ToString("R", CultureInfo.InvariantCulture));
					return;
				case double d:
					WriteFloating(builder, double.IsFinite(d), d.ToString("R", CultureInfo.InvariantCulture));
					return;
				case decimal m:
					builder.Append(m.ToString(CultureInfo.InvariantCulture));
					return;
				case Enum e:
				{
					object underlying = Convert.ChangeType(e, Enum.GetUnderlyingType(e.GetType()), CultureInfo.InvariantCulture);
					builder.Append(Convert.ToString(underlying, CultureInfo.InvariantCulture));
					return;
				}
				case sbyte or byte or short or ushort or int or uint or long or ulong:
					builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
					return;
				case Type type:
					// Type.GetType((string)x) must find it again (Parameter.cs), so the full name is
					// written.
					WriteString(builder, type.FullName ?? type.ToString());
					return;
				case IDictionary dictionary:
					WriteObject(builder, dictionary);
					return;
				case IEnumerable enumerable:
					WriteArray(builder, enumerable);
					return;
				default:
					WriteString(builder, value.ToString());
					return;
			}
		}

		static void WriteFloating(StringBuilder builder, bool finite, string text)
		{
			if (!finite)
			{
				builder.Append("null");
				return;
			}
			builder.Append(text);
			// "R" writes 3 for 3.0, which would read back as an int.
			if (text.IndexOfAny(new[] { '.', 'E', 'e' }) < 0)
			{
				builder.Append(".0");
			}
		}

		static void WriteString(StringBuilder builder, string s)
		{
			builder.Append('"');
			// Quotes, backslashes and control characters are escaped; other text is kept as it is.
			string encoded;
			try
			{
				encoded = JsonEncodedText.Encode(s, JavaScriptEncoder.UnsafeRelaxedJsonEscaping).Value;
			}
			catch (ArgumentException)
			{
				// A lone surrogate cannot be encoded; it is written as U+FFFD instead.
				encoded = JsonEncodedText.Encode(ReplaceLoneSurrogates(s), JavaScriptEncoder.UnsafeRelaxedJsonEscaping).Value;
			}
			builder.Append(encoded);
			builder.Append('"');
		}

		static string ReplaceLoneSurrogates(string s)
		{
			var chars = s.ToCharArray();
			for (int i = 0; i < chars.Length; i++)
			{
				if (char.IsHighSurrogate(chars[i]) && i + 1 < chars.Length && char.IsLowSurrogate(chars[i + 1]))
				{
					i++;
				}
				else if (char.IsSurrogate(chars[i]))
				{
					chars[i] = '\uFFFD';
				}
			}
			return new string(chars);
		}

		static void WriteObject(StringBuilder builder, IDictionary dictionary)
		{
			builder.Append('{');
			bool first = true;
			foreach (DictionaryEntry entry in dictionary)
			{
				if (!first)
				{
					builder.Append(',');
				}
				first = false;
				WriteString(builder, Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
				builder.Append(':');
				WriteValue(builder, entry.Value);
			}
			builder.Append('}');
		}

		static void WriteArray(StringBuilder builder, IEnumerable items)
		{
			builder.Append('[');
			bool first = true;
			foreach (object item in items)
			{
				if (!first)
				{
					builder.Append(',');
				}
				first = false;
				WriteValue(builder, item);
			}
			builder.Append(']');
		}
	}
}
