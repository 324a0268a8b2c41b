// Stand-in for XLabs.Serialization and XLabs.Serialization.JsonNET: a JSON serializer over Newtonsoft.Json.
namespace XLabs.Serialization
{
	public interface IJsonSerializer
	{
		string Serialize(object obj);
	}
}

namespace XLabs.Serialization.JsonNET
{
	public class JsonSerializer : IJsonSerializer
	{
		public string Serialize(object obj)
		{
			return Newtonsoft.Json.JsonConvert.SerializeObject(obj);
		}
	}
}
