// Replaces MiniJSON: Json.Deserialize, with the parsing handed to System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        /// <summary>
        /// JSON text as Dictionary&lt;string, object&gt;, List&lt;object&gt;, string, long, double, bool
        /// or null; null for text that is not JSON.
        /// </summary>
        public static object Deserialize(string p_json)
        {
            if (null == p_json)
            {
                return null;
            }
            try
            {
                // Text followed by more content throws here and gives null, unlike MiniJSON, which
                // returns the first value and ignores the rest.
                using (JsonDocument document = JsonDocument.Parse(p_json))
                {
                    return ToObject(document.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object ToObject(JsonElement p_element)
        {
            switch (p_element.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty property in p_element.EnumerateObject())
                    {
                        // A repeated key keeps its last value.
                        dict[property.Name] = ToObject(property.Value);
                    }
                    return dict;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in p_element.EnumerateArray())
                    {
                        list.Add(ToObject(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return p_element.GetString();
                case JsonValueKind.Number:
                    long whole;
                    // A whole number beyond long's range gives a double here, where MiniJSON gives
                    // 0.
                    if (p_element.TryGetInt64(out whole))
                    {
                        return whole;
                    }
                    return p_element.GetDouble();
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
