namespace fastJSON
{
    /// <summary>
    /// Parses JSON text into plain objects: Dictionary&lt;string, object&gt; for objects,
    /// List&lt;object&gt; for arrays, long for whole numbers, double for other numbers, string, bool
    /// and null (the shapes MiniJSON gives). ToObject&lt;T&gt; hands back that tree as T, so T must be
    /// the shape of the top value.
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
            return MiniJSON.Json.Deserialize(json);
        }
    }
}
