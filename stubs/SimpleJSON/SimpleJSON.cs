// Stand-in for SimpleJSON (SimpleJSON.JSON, JSONNode): parses for real by handing on to Newtonsoft.Json.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>The parsed node, or null when the text is not JSON.</summary>
        public static JSONNode Parse(string aJSON)
        {
            if (aJSON == null) return null;
            try
            {
                using (var reader = new JsonTextReader(new System.IO.StringReader(aJSON)) { DateParseHandling = DateParseHandling.None })
                {
                    JToken token = JToken.ReadFrom(reader);
                    // Trailing text after the value means it was not one JSON value.
                    if (reader.Read()) return null;
                    return new JSONNode(token);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }

    public class JSONNode
    {
        readonly JToken _token;

        internal JSONNode(JToken token) { _token = token; }

        /// <summary>The element of an array by index; null when out of range or this is not an array.</summary>
        public JSONNode this[int aIndex]
        {
            get
            {
                var arr = _token as JArray;
                return arr != null && aIndex >= 0 && aIndex < arr.Count ? new JSONNode(arr[aIndex]) : null;
            }
        }

        /// <summary>The member of an object by key; null when there is none or this is not an object.</summary>
        public JSONNode this[string aKey]
        {
            get
            {
                var obj = _token as JObject;
                JToken member;
                return obj != null && obj.TryGetValue(aKey, out member) ? new JSONNode(member) : null;
            }
        }

        /// <summary>A string as it is, a number or boolean as its JSON text, null as null; objects and arrays give "".</summary>
        public string Value
        {
            get
            {
                switch (_token.Type)
                {
                    case JTokenType.String: return (string)_token;
                    case JTokenType.Null: return null;
                    case JTokenType.Object:
                    case JTokenType.Array: return "";
                    default: return _token.ToString(Formatting.None);
                }
            }
        }

        public static implicit operator string(JSONNode d) { return ReferenceEquals(d, null) ? null : d.Value; }

        // A JSON null equals null, as in SimpleJSON; without these, comparing with null would go through string.
        public static bool operator ==(JSONNode a, object b) { return ReferenceEquals(a, b) || (IsNull(a) && IsNull(b)); }
        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object obj) { return this == obj; }
        public override int GetHashCode() { return _token.GetHashCode(); }
        static bool IsNull(object o)
        {
            var node = o as JSONNode;
            return ReferenceEquals(o, null) || (!ReferenceEquals(node, null) && node._token.Type == JTokenType.Null);
        }
    }
}
