// Stand-in for the Prime31 JSON helpers: prettyPrint as a string extension.
namespace Prime31
{
	public static class JsonExtensions
	{
		public static string prettyPrint(this string json)
		{
			return JsonFormatter.prettyPrint(json);
		}
	}
}
