// Stand-in for the Infinario analytics SDK: the names of the API calls.
namespace Infinario
{
	public static class Constants
	{
		public const string ENDPOINT_TRACK = "crm/events";
		public const string ENDPOINT_UPDATE = "crm/customers";
	}
}
