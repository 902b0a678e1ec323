// Stand-in for the SimpleJSON library (SimpleJSON.JSON.Parse and the node members Loader calls);
// Newtonsoft.Json does the parsing. As in SimpleJSON, a missing key or index gives an empty node
// (Value "", AsBool false, AsArray.Count 0).
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>Malformed text throws; strings are kept as written (no date conversion).</summary>
        public static JSONNode Parse(string aJSON)
        {
            using (var reader = new JsonTextReader(new StringReader(aJSON)) { DateParseHandling = DateParseHandling.None })
                return new JSONNode(JToken.ReadFrom(reader));
        }
    }

    public class JSONNode
    {
        internal readonly JToken mToken;

        internal JSONNode(JToken token) { mToken = token; }

        public JSONNode this[int aIndex]
        {
            get
            {
                var array = mToken as JArray;
                return new JSONNode(array != null && aIndex >= 0 && aIndex < array.Count ? array[aIndex] : null);
            }
        }

        public JSONNode this[string aKey]
        {
            get
            {
                var obj = mToken as JObject;
                return new JSONNode(obj != null ? obj[aKey] : null);
            }
        }

        /// <summary>A string as written, another value as its JSON text; "" for null, objects, arrays and missing nodes.</summary>
        public string Value
        {
            get
            {
                var value = mToken as JValue;
                if (value == null || value.Type == JTokenType.Null) return "";
                return value.Type == JTokenType.String ? (string)value : value.ToString(Formatting.None);
            }
        }

        public bool AsBool
        {
            get
            {
                bool result;
                return bool.TryParse(Value, out result) && result;
            }
        }

        public JSONArray AsArray { get { return new JSONArray(mToken as JArray); } }
    }

    public class JSONArray : JSONNode
    {
        internal JSONArray(JArray array) : base(array) { }

        public int Count { get { return mToken == null ? 0 : ((JArray)mToken).Count; } }
    }
}
