// MiniJSON stand-in: Json.Deserialize/Serialize handed on to Newtonsoft.Json, giving back Dictionary<string,object>, List<object>, long, double, string, bool or null.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>Returns null for null or malformed text.</summary>
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
				{
					return reader.Read() ? ReadValue(reader) : null;
				}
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

		private static object ReadValue(JsonTextReader reader)
		{
			while (reader.TokenType == JsonToken.Comment && reader.Read())
			{
			}
			switch (reader.TokenType)
			{
			case JsonToken.StartObject:
				var dict = new Dictionary<string, object>();
				while (reader.Read() && reader.TokenType != JsonToken.EndObject)
				{
					if (reader.TokenType == JsonToken.PropertyName)
					{
						string key = (string)reader.Value;
						reader.Read();
						dict[key] = ReadValue(reader);
					}
				}
				return dict;
			case JsonToken.StartArray:
				var list = new List<object>();
				while (reader.Read() && reader.TokenType != JsonToken.EndArray)
				{
					if (reader.TokenType != JsonToken.Comment)
					{
						list.Add(ReadValue(reader));
					}
				}
				return list;
			case JsonToken.Integer:
				// An integer too big for long arrives as a BigInteger; MiniJSON gives a double then.
				return reader.Value is long ? reader.Value : double.Parse(reader.Value.ToString(), CultureInfo.InvariantCulture);
			case JsonToken.Float:
				return (double)reader.Value;
			case JsonToken.String:
			case JsonToken.Boolean:
				return reader.Value;
			default:
				return null;
			}
		}
	}
}
