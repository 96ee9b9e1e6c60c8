// Stand-in for Boomlagoon.JSON's JSONObject, handed on to System.Text.Json.
using System.Text.Json;

namespace Boomlagoon.JSON
{
    public class JSONObject
    {
        private readonly JsonElement root;

        private JSONObject(JsonElement root)
        {
            this.root = root;
        }

        // Null where the text is no JSON object.
        public static JSONObject Parse(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            try
            {
                using (JsonDocument document = JsonDocument.Parse(text))
                {
                    return document.RootElement.ValueKind == JsonValueKind.Object
                        ? new JSONObject(document.RootElement.Clone())
                        : null;
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public string GetString(string key)
        {
            return root.TryGetProperty(key, out JsonElement value) && value.ValueKind == JsonValueKind.String
                ? value.GetString()
                : null;
        }
    }
}
