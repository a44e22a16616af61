// Stands in for the MiniJSON library (MiniJSON.Json): JSON text to and from Dictionary<string, object> / List<object>.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
    /// <summary>
    /// Objects parse to Dictionary&lt;string, object&gt;, arrays to List&lt;object&gt;, whole numbers to long,
    /// other numbers to double, true/false to bool and null to null. Bad text gives null.
    /// </summary>
    public static class Json
    {
        static readonly JsonDocumentOptions Options = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip,
            MaxDepth = 256,
        };

        public static object Deserialize(string json)
        {
            string err = null;
            return Deserialize(json, ref err);
        }

        /// <summary>Like Deserialize, and on bad text puts the reason in err.</summary>
        public static object Deserialize(string json, ref string err)
        {
            if (json == null)
                return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json, Options))
                    return ToObject(doc.RootElement);
            }
            catch (JsonException e)
            {
                err = e.Message;
                return null;
            }
        }

        static object ToObject(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject())
                        dict[p.Name] = ToObject(p.Value);
                    return dict;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray())
                        list.Add(ToObject(item));
                    return list;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    // Whole numbers outside the long range, and exponent forms such as 1e3, come
                    // back as double here. MiniJSON picks long whenever the text has no '.', and
                    // its Int64.TryParse then yields 0 for them.
                    if (e.TryGetInt64(out l))
                        return l;
                    return e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Dictionaries become objects (keys by ToString), lists become arrays, numbers and bools stay
        /// bare, anything else is written as the string of its ToString().
        /// </summary>
        public static string Serialize(object obj)
        {
            var sb = new StringBuilder();
            Write(sb, obj);
            return sb.ToString();
        }

        static void Write(StringBuilder sb, object value)
        {
            if (value == null)
            {
                sb.Append("null");
            }
            else if (value is string s)
            {
                WriteString(sb, s);
            }
            else if (value is bool b)
            {
                sb.Append(b ? "true" : "false");
            }
            else if (value is IDictionary dict)
            {
                sb.Append('{');
                bool first = true;
                foreach (DictionaryEntry entry in dict)
                {
                    if (!first)
                        sb.Append(',');
                    WriteString(sb, entry.Key.ToString());
                    sb.Append(':');
                    Write(sb, entry.Value);
                    first = false;
                }
                sb.Append('}');
            }
            else if (value is IList list)
            {
                sb.Append('[');
                bool first = true;
                foreach (object item in list)
                {
                    if (!first)
                        sb.Append(',');
                    Write(sb, item);
                    first = false;
                }
                sb.Append(']');
            }
            else if (value is char c)
            {
                WriteString(sb, new string(c, 1));
            }
            else if (value is float f)
            {
                sb.Append(f.ToString("R", CultureInfo.InvariantCulture));
            }
            else if (value is int || value is uint || value is long || value is sbyte
                || value is byte || value is short || value is ushort || value is ulong)
            {
                sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else if (value is double || value is decimal)
            {
                sb.Append(Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture));
            }
            else
            {
                WriteString(sb, value.ToString());
            }
        }

        static void WriteString(StringBuilder sb, string str)
        {
            sb.Append('\"');
            foreach (char c in str)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c >= 32 && c <= 126)
                            sb.Append(c);
                        else
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        break;
                }
            }
            sb.Append('\"');
        }
    }
}
