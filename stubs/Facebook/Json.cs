// Stand-in for Facebook.MiniJSON.Json: JSON text to Dictionary<string,object> / List<object> / long / double / string / bool, through Newtonsoft.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		// Null when the text is not JSON.
		public static object Deserialize(string json)
		{
			try
			{
				// Null text throws here, while MiniJSON gives null for it.
				using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
					return ToObject(JToken.ReadFrom(reader));
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public static string Serialize(object obj)
		{
			return JsonConvert.SerializeObject(obj);
		}

		static object ToObject(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					var dict = new Dictionary<string, object>();
					foreach (JProperty p in ((JObject)token).Properties())
						dict[p.Name] = ToObject(p.Value);
					return dict;
				case JTokenType.Array:
					var list = new List<object>();
					foreach (JToken t in token)
						list.Add(ToObject(t));
					return list;
				case JTokenType.Integer: return (long)token;
				case JTokenType.Float: return (double)token;
				case JTokenType.Boolean: return (bool)token;
				case JTokenType.Null: return null;
				default: return (string)token;
			}
		}
	}
}
