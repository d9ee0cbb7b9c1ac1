// Stand-in for LitJson's JsonMapper: parses and maps JSON by handing on to Newtonsoft.Json.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;

namespace LitJson
{
	public static class JsonMapper
	{
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			DateParseHandling = DateParseHandling.None,
			ObjectCreationHandling = ObjectCreationHandling.Replace,
		};

		public static JsonData ToObject(string json)
		{
			using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
			{
				var token = JToken.ReadFrom(reader);
				if (reader.Read() && reader.TokenType != JsonToken.Comment) throw new JsonReaderException("Additional text after the JSON value.");
				return JsonData.Wrap(token);
			}
		}

		public static T ToObject<T>(string json)
		{
			// This maps through Newtonsoft.Json's rules and settings, not LitJson's own reflection
			// mapper.
			return JsonConvert.DeserializeObject<T>(json, settings);
		}
	}
}
