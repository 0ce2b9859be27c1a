// Stand-in for the Prime31 JSON helpers: indents JSON text, one member or item a line.
using System.Text;

namespace Prime31
{
	public static class JsonFormatter
	{
		const string indent = "\t";

		public static string prettyPrint(string input)
		{
			if (input == null)
			{
				return null;
			}
			StringBuilder output = new StringBuilder(input.Length * 2);
			int depth = 0;
			bool inString = false;
			for (int i = 0; i < input.Length; i++)
			{
				char c = input[i];
				if (inString)
				{
					output.Append(c);
					if (c == '\\' && i + 1 < input.Length)
					{
						output.Append(input[++i]);
					}
					else if (c == '"')
					{
						inString = false;
					}
					continue;
				}
				switch (c)
				{
					case '"':
						inString = true;
						output.Append(c);
						break;
					case '{':
					case '[':
						output.Append(c);
						if (i + 1 < input.Length && (input[i + 1] == '}' || input[i + 1] == ']'))
						{
							break;
						}
						depth++;
						NewLine(output, depth);
						break;
					case '}':
					case ']':
						if (i > 0 && (input[i - 1] == '{' || input[i - 1] == '['))
						{
							output.Append(c);
							break;
						}
						depth--;
						NewLine(output, depth);
						output.Append(c);
						break;
					case ',':
						output.Append(c);
						NewLine(output, depth);
						break;
					case ':':
						output.Append(": ");
						break;
					default:
						if (!char.IsWhiteSpace(c))
						{
							output.Append(c);
						}
						break;
				}
			}
			return output.ToString();
		}

		static void NewLine(StringBuilder output, int depth)
		{
			output.Append('\n');
			for (int i = 0; i < depth; i++)
			{
				output.Append(indent);
			}
		}
	}
}
