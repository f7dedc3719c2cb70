// Replacement for SimpleJSON, which no registry here serves: written from the scripts' calls, handing on to
// System.Text.Json. A key or index that is not there gives a node that equals null.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON) => JSONNode.Wrap(JsonNode.Parse(aJSON));
    }

    public class JSONNode
    {
        internal readonly JsonNode node;

        internal JSONNode(JsonNode node) => this.node = node;

        internal static JSONNode Wrap(JsonNode node) => node is JsonArray ? new JSONArray(node) : new JSONNode(node);

        public JSONNode this[string aKey] => Wrap(node is JsonObject o && o.TryGetPropertyValue(aKey, out var v) ? v : null);
        public JSONNode this[int aIndex] => Wrap(node is JsonArray a && aIndex >= 0 && aIndex < a.Count ? a[aIndex] : null);
        public int Count => node switch { JsonArray a => a.Count, JsonObject o => o.Count, _ => 0 };
        /// <summary>
        /// A missing key gives null here, where SimpleJSON gives an empty string.
        /// </summary>
        public string Value => node is JsonValue v && v.TryGetValue(out string s) ? s : node?.ToJsonString();
        /// <summary>
        /// A number or any other value that is not a boolean gives false here, where SimpleJSON's
        /// AsBool gives true for a non-empty value it cannot parse as a boolean.
        /// </summary>
        public bool AsBool => node is JsonValue v && (v.TryGetValue(out bool b) ? b : bool.TryParse(Value, out b) && b);
        public JSONArray AsArray => this as JSONArray;

        public override string ToString() => node?.ToJsonString() ?? "";

        public static implicit operator string(JSONNode d) => d?.Value;
        public static implicit operator JSONNode(KeyValuePair<string, JSONNode> aKeyValue) => aKeyValue.Value;

        public static bool operator ==(JSONNode a, object b) => b switch
        {
            null => a is null || a.node is null,
            bool f => a is not null && a.node is JsonValue && a.AsBool == f,
            _ => a is not null && a.Value == b.ToString(),
        };

        public static bool operator !=(JSONNode a, object b) => !(a == b);
        public override bool Equals(object obj) => this == obj;
        public override int GetHashCode() => node?.ToJsonString().GetHashCode() ?? 0;
    }

    public class JSONArray : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
    {
        internal JSONArray(JsonNode node) : base(node) { }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() =>
            node.AsArray().Select(n => new KeyValuePair<string, JSONNode>(string.Empty, Wrap(n))).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
