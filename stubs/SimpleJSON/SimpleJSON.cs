// Replacement for the SimpleJSON library (not served by NuGet), on System.Text.Json: only what the
// game calls. A JSON null reads back as the text "null"; a missing key, or an empty, null or
// unparsable input, gives an empty node (Count 0, Value "").
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        readonly JsonElement element;
        readonly bool present;

        internal JSONNode() { }
        internal JSONNode(JsonElement element) { this.element = element; present = true; }

        public JSONNode this[string key]
        {
            get
            {
                JsonElement child;
                return present && element.ValueKind == JsonValueKind.Object && element.TryGetProperty(key, out child) ? new JSONNode(child) : new JSONNode();
            }
        }

        public JSONNode this[int index]
        {
            get { return index >= 0 && index < Count && element.ValueKind == JsonValueKind.Array ? new JSONNode(element[index]) : new JSONNode(); }
        }

        public int Count
        {
            get
            {
                if (!present) return 0;
                if (element.ValueKind == JsonValueKind.Array) return element.GetArrayLength();
                int n = 0;
                if (element.ValueKind == JsonValueKind.Object) foreach (var p in element.EnumerateObject()) n++;
                return n;
            }
        }

        public string Value
        {
            get
            {
                if (!present) return "";
                if (element.ValueKind == JsonValueKind.String) return element.GetString();
                if (element.ValueKind == JsonValueKind.Null) return "null";
                // For an object or array this gives the raw JSON text, while SimpleJSON's Value
                // gives an empty string for those nodes.
                return element.GetRawText();
            }
        }

        public int AsInt
        {
            get
            {
                double v;
                return double.TryParse(Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) ? (int)v : 0;
            }
        }

        public static implicit operator string(JSONNode node) { return node == null ? null : node.Value; }
        /// <summary>
        /// This gives the plain value, unquoted, while SimpleJSON's ToString writes the node out as
        /// JSON, so a string comes back in quotes.
        /// </summary>
        public override string ToString() { return Value; }
    }

    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            if (string.IsNullOrEmpty(text)) return new JSONNode();
            try { return new JSONNode(JsonDocument.Parse(text).RootElement.Clone()); }
            catch (JsonException) { return new JSONNode(); }
        }
    }
}
