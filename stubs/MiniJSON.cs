// Stand-in for MiniJSON: objects, arrays, strings, long, double, bool and null; null for text that is not
// JSON. Hands on to System.Text.Json.
using System.Linq;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            try
            {
                using JsonDocument document = JsonDocument.Parse(json ?? string.Empty);
                return Parse(document.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object Parse(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    // An object with a repeated key throws here, where MiniJSON keeps the last
                    // value.
                    return e.EnumerateObject().ToDictionary(p => p.Name, p => Parse(p.Value));
                case JsonValueKind.Array:
                    return e.EnumerateArray().Select(Parse).ToList();
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    return e.TryGetInt64(out long l) ? l : (object)e.GetDouble();
                default:
                    return e.ValueKind == JsonValueKind.True ? true : e.ValueKind == JsonValueKind.False ? (object)false : null;
            }
        }
    }
}
