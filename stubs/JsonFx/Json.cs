// Stands in for JsonFx.Json, handing on to System.Text.Json. InventoryScene and Twitter.cs import the namespace.
using System.Text.Json;

namespace JsonFx.Json
{
	public static class JsonReader
	{
		public static T Deserialize<T>(string json)
		{
			return JsonSerializer.Deserialize<T>(json);
		}
	}

	public static class JsonWriter
	{
		public static string Serialize(object value)
		{
			return JsonSerializer.Serialize(value);
		}
	}
}
