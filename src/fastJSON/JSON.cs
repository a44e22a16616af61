namespace fastJSON
{
    using System;
    using System.Collections.Generic;
    using System.Text.Json;

    /// <summary>
    /// Parses JSON text into plain objects: Dictionary&lt;string, object&gt; for objects,
    /// List&lt;object&gt; for arrays, long for whole numbers, double for other numbers, string, bool
    /// and null. ToObject&lt;T&gt; hands back that tree as T, so T must be the shape of the top value.
    /// </summary>
    public sealed class JSON
    {
        public static readonly JSON Instance = new JSON();

        private JSON()
        {
        }

        public T ToObject<T>(string json)
        {
            return (T)ToObject(json);
        }

        public object ToObject(string json)
        {
            JsonDocumentOptions options = new JsonDocumentOptions();
            options.AllowTrailingCommas = true;
            options.CommentHandling = JsonCommentHandling.Skip;
            using (JsonDocument doc = JsonDocument.Parse(json, options))
            {
                return ParseValue(doc.RootElement);
            }
        }

        private object ParseValue(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> table = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject())
                        table[p.Name] = ParseValue(p.Value);
                    return table;
                case JsonValueKind.Array:
                    List<object> array = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray())
                        array.Add(ParseValue(item));
                    return array;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    long l;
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
    }
}
