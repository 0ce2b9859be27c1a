// Stand-in for the MiniJSON library: JSON text to and from Dictionary<string, object>, List<object>, string, long, double, bool and null.
namespace MiniJSON
{
	public static class Json
	{
		/// <summary>
		/// The value of the JSON text; null for null, empty or malformed text.
		/// </summary>
		public static object Deserialize(string json)
		{
			return JsonText.Parse(json);
		}

		/// <summary>
		/// JSON text of a dictionary, list, string, number, bool or null; other objects are
		/// written as their ToString text.
		/// </summary>
		public static string Serialize(object obj)
		{
			return JsonText.Write(obj, false);
		}
	}
}
