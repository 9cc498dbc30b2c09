// Stand-in for JsonFx (Pathfinding.Serialization.JsonFx), the JSON reader, written for this
// project. It hands on to System.Text.Json: objects become Dictionary<string, object>, whole numbers
// int, other numbers double, arrays object[], and strings, true, false and null stay themselves.
using System.Collections.Generic;
using System.Text.Json;

namespace Pathfinding.Serialization.JsonFx
{
	public class JsonReader
	{
		public static T Deserialize<T>(string value)
		{
			using (JsonDocument document = JsonDocument.Parse(value))
			{
				return (T)Read(document.RootElement);
			}
		}

		static object Read(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> map = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject())
					{
						map[p.Name] = Read(p.Value);
					}
					return map;
				case JsonValueKind.Array:
					List<object> items = new List<object>();
					foreach (JsonElement item in e.EnumerateArray())
					{
						items.Add(Read(item));
					}
					return items.ToArray();
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					int i;
					return e.TryGetInt32(out i) ? (object)i : e.GetDouble();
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
