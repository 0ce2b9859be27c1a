// Stand-in for the Prime31 JSON helpers: encodes dictionaries, lists, values and plain objects (their public fields and properties) as JSON.
using MiniJSON;

namespace Prime31
{
	public static class Json
	{
		public static string encode(object obj)
		{
			return JsonText.Write(obj, true);
		}
	}
}
