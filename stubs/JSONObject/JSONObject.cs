// Stand-in for the JSONObject library: parsing is handed on to Newtonsoft.Json; str holds a string value as escaped in JSON text.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject
{
    readonly JToken token;

    public string str;

    public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
        : this(JToken.ReadFrom(new JsonTextReader(new StringReader(str)) { DateParseHandling = DateParseHandling.None }))
    {
    }

    JSONObject(JToken token)
    {
        this.token = token;
        if (token.Type == JTokenType.String)
        {
            string quoted = JsonConvert.ToString((string)token);
            str = quoted.Substring(1, quoted.Length - 2);
        }
    }

    public JSONObject this[string key]
    {
        get
        {
            JObject obj = token as JObject;
            JToken child = obj == null ? null : obj[key];
            return child == null ? null : new JSONObject(child);
        }
    }

    public override string ToString()
    {
        return token.ToString(Formatting.None);
    }
}
