/*
 * Stand-in for the SBS JSON library: Json.Deserialize turns a JSON text into plain objects, as the
 * configuration loading reads them. It hands the parsing on to System.Text.Json and gives
 * Dictionary<string, object> for objects, List<object> for arrays, long for whole numbers, double
 * for the others, string, bool and null.
 */
using System.Collections.Generic;
using System.Text.Json;


namespace SBS.JSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			using (JsonDocument document = JsonDocument.Parse(json))
			{
				return ToObject(document.RootElement);
			}
		}

		static object ToObject(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					var dictionary = new Dictionary<string, object>();
					foreach (JsonProperty property in element.EnumerateObject())
					{
						dictionary[property.Name] = ToObject(property.Value);
					}
					return dictionary;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (JsonElement item in element.EnumerateArray())
					{
						list.Add(ToObject(item));
					}
					return list;
				case JsonValueKind.Number:
					long whole;
					if (element.TryGetInt64(out whole))
					{
						return whole;
					}
					return element.GetDouble();
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}
	}
}
