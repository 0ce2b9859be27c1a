// Stand-in for the SharpSerializer library: serializes object graphs (public read-write properties, arrays, lists, dictionaries, enums, nested and shared objects) to XML or to a binary form, and back.
using System;
using System.IO;

namespace Polenter.Serialization
{
	public sealed class SharpSerializer
	{
		readonly bool binary;

		/// <summary>
		/// binarySerialization true writes the binary form, false writes XML.
		/// </summary>
		public SharpSerializer(bool binarySerialization)
		{
			binary = binarySerialization;
		}

		/// <summary>
		/// Writes the graph of obj to stream and leaves the stream open.
		/// </summary>
		public void Serialize(object obj, Stream stream)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}
			GraphNode root = new GraphWriter().Write(obj, typeof(object));
			if (binary)
			{
				BinaryGraphFormat.Write(root, stream);
			}
			else
			{
				XmlGraphFormat.Write(root, stream);
			}
		}

		/// <summary>
		/// Reads one graph written by Serialize in the same form and returns its root object.
		/// </summary>
		public object Deserialize(Stream stream)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}
			GraphNode root = binary ? BinaryGraphFormat.Read(stream) : XmlGraphFormat.Read(stream);
			return new GraphReader().Read(root, typeof(object));
		}
	}
}
