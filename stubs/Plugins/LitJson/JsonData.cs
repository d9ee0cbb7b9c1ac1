// Stand-in for LitJson's JsonData: a JSON value (object, array or scalar) over a Newtonsoft JToken.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Globalization;

namespace LitJson
{
	public class JsonData
	{
		JToken token;

		public JsonData() { }

		JsonData(JToken token) { this.token = token; }

		internal static JsonData Wrap(JToken token)
		{
			return token == null || token.Type == JTokenType.Null ? null : new JsonData(token);
		}

		static JToken Unwrap(JsonData data)
		{
			return data == null || data.token == null ? JValue.CreateNull() : data.token;
		}

		public JsonData this[string key]
		{
			get
			{
				if (token == null) token = new JObject();
				if (!(token is JObject obj)) throw new System.InvalidOperationException("JsonData is not an object");
				// A missing key gives null here, unlike LitJson, whose indexer throws
				// KeyNotFoundException.
				return obj.TryGetValue(key, out var v) ? Wrap(v) : null;
			}
			set
			{
				if (token == null) token = new JObject();
				if (!(token is JObject obj)) throw new System.InvalidOperationException("JsonData is not an object");
				var v = Unwrap(value);
				obj[key] = v.Parent != null ? v.DeepClone() : v;
			}
		}

		public static implicit operator JsonData(string value)
		{
			return value == null ? null : new JsonData(new JValue(value));
		}

		public static implicit operator JsonData(int value)
		{
			return new JsonData(new JValue(value));
		}

		public static explicit operator int(JsonData data)
		{
			if (data?.token is JValue v && (v.Type == JTokenType.Integer || v.Type == JTokenType.Float))
				return System.Convert.ToInt32(v.Value, CultureInfo.InvariantCulture);
			throw new System.InvalidCastException("JsonData doesn't hold an int");
		}

		public string ToJson()
		{
			return Unwrap(this).ToString(Formatting.None);
		}

		public override string ToString()
		{
			if (token is JValue v)
				return v.Type == JTokenType.String ? (string)v.Value : v.ToString(CultureInfo.InvariantCulture);
			return ToJson();
		}
	}
}
