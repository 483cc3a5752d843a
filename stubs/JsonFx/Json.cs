// Stands in for JsonFx.Json: InventoryScene and Twitter.cs import the namespace and call nothing in it.
namespace JsonFx.Json
{
	public static class JsonReader
	{
	}
}
