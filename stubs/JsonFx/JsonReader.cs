// Stand-in for JsonFx.Json's JsonReader (JsonFx v1, static API), as MGPurchaser.cs calls it:
// Deserialize(string) gives a JSON object as Dictionary<string, object> (arrays as object[],
// whole numbers as int or long, other numbers as double), and Deserialize<T>(string) fills T's
// public fields and properties. The parsing is Newtonsoft.Json's.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonFx.Json
{
    public class JsonReader
    {
        // Strings stay strings: JsonFx does not turn date-like text into dates.
        private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        public static T Deserialize<T>(string value)
        {
            return JsonConvert.DeserializeObject<T>(value, _settings);
        }

        public static object Deserialize(string value)
        {
            return ToPlain(JsonConvert.DeserializeObject<JToken>(value, _settings));
        }

        private static object ToPlain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    Dictionary<string, object> dic = new Dictionary<string, object>();
                    foreach (JProperty property in ((JObject)token).Properties())
                        dic[property.Name] = ToPlain(property.Value);
                    return dic;
                case JTokenType.Array:
                    JArray array = (JArray)token;
                    object[] items = new object[array.Count];
                    for (int i = 0; i < items.Length; i++)
                        items[i] = ToPlain(array[i]);
                    return items;
                case JTokenType.Integer:
                    long whole = token.Value<long>();
                    if (whole >= int.MinValue && whole <= int.MaxValue) return (int)whole;
                    return whole;
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
