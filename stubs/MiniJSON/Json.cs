// Stand-in for MiniJSON (JSON text to Dictionary<string, object>, List<object>, string, long, double, bool and null).
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		// Returns null when the text is null or not valid JSON.
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json))
				{
					return ToObject(doc.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private static object ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var dict = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject())
					{
						dict[p.Name] = ToObject(p.Value);
					}
					return dict;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (JsonElement item in e.EnumerateArray())
					{
						list.Add(ToObject(item));
					}
					return list;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					// Whole numbers come back as long, others as double, as MiniJSON gives them.
					if (e.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out long l))
					{
						return l;
					}
					return e.GetDouble();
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
