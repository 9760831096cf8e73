// Replacement for the SimpleJSON library (not served by NuGet): the members the scripts call,
// with the parsing handed on to System.Text.Json. A missing key gives an empty node, as SimpleJSON's does.
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        protected readonly JsonElement element;
        public JSONNode(JsonElement element) { this.element = element; }

        public JSONNode this[string key] =>
            element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out var value) ? new JSONNode(value) : new JSONNode(default);

        public string Value => element.ValueKind switch
        {
            JsonValueKind.String => element.GetString(),
            JsonValueKind.Undefined => "",
            _ => element.GetRawText()
        };

        public JSONArray AsArray => new JSONArray(element);
        public static implicit operator string(JSONNode node) => node?.Value;
    }

    public class JSONArray : JSONNode
    {
        public JSONArray(JsonElement element) : base(element) { }
        public int Count => element.ValueKind == JsonValueKind.Array ? element.GetArrayLength() : 0;
    }

    public static class JSON
    {
        public static JSONNode Parse(string json) => new JSONNode(JsonDocument.Parse(json).RootElement);
    }
}
