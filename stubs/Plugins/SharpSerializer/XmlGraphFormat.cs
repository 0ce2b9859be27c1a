// Stand-in for the SharpSerializer library: the XML form of a serialized graph.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Polenter.Serialization
{
	/// <summary>
	/// Elements: null, ref (id), simple (text), object (properties as child nodes with a name),
	/// array (lengths), list, dictionary (entry elements of a key node and a value node). A type
	/// attribute appears where the runtime type is not the declared one.
	/// </summary>
	internal static class XmlGraphFormat
	{
		public static void Write(GraphNode root, Stream stream)
		{
			XmlWriterSettings settings = new XmlWriterSettings
			{
				Indent = true,
				Encoding = new UTF8Encoding(false),
				CloseOutput = false,
				CheckCharacters = false,
				NewLineHandling = NewLineHandling.Entitize
			};
			using (XmlWriter writer = XmlWriter.Create(stream, settings))
			{
				new XDocument(ToElement(root)).WriteTo(writer);
			}
		}

		public static GraphNode Read(Stream stream)
		{
			XmlReaderSettings settings = new XmlReaderSettings
			{
				CheckCharacters = false,
				CloseInput = false
			};
			using (XmlReader reader = XmlReader.Create(stream, settings))
			{
				XDocument document = XDocument.Load(reader, LoadOptions.PreserveWhitespace);
				if (document.Root == null)
				{
					throw new SerializationException("No XML graph in the stream.");
				}
				return FromElement(document.Root);
			}
		}

		static XElement ToElement(GraphNode node)
		{
			XElement element = new XElement(ElementName(node.Kind));
			if (node.Name != null)
			{
				element.SetAttributeValue("name", node.Name);
			}
			if (node.TypeName != null)
			{
				element.SetAttributeValue("type", node.TypeName);
			}
			if (node.Id != 0)
			{
				element.SetAttributeValue("id", node.Id.ToString(CultureInfo.InvariantCulture));
			}
			switch (node.Kind)
			{
				case GraphNodeKind.Simple:
					// Simple values are written as the element's text here, while
					// SharpSerializer's own XML keeps them in a value attribute of the element, so
					// XML written by the library and by this stub differ.
					element.Value = SimpleValues.ToText(node.Value);
					break;
				case GraphNodeKind.Array:
					element.SetAttributeValue("lengths", string.Join(",", node.Lengths.Select(l => l.ToString(CultureInfo.InvariantCulture))));
					foreach (GraphNode child in node.Children)
					{
						element.Add(ToElement(child));
					}
					break;
				case GraphNodeKind.Dictionary:
					for (int i = 0; i + 1 < node.Children.Count; i += 2)
					{
						element.Add(new XElement("entry", ToElement(node.Children[i]), ToElement(node.Children[i + 1])));
					}
					break;
				case GraphNodeKind.Object:
				case GraphNodeKind.List:
					foreach (GraphNode child in node.Children)
					{
						element.Add(ToElement(child));
					}
					break;
			}
			return element;
		}

		static GraphNode FromElement(XElement element)
		{
			GraphNode node = new GraphNode { Kind = KindOf(element.Name.LocalName) };
			node.Name = (string)element.Attribute("name");
			node.TypeName = (string)element.Attribute("type");
			XAttribute id = element.Attribute("id");
			if (id != null)
			{
				node.Id = int.Parse(id.Value, CultureInfo.InvariantCulture);
			}
			switch (node.Kind)
			{
				case GraphNodeKind.Simple:
					// The value is taken from the element text, as written above; a value
					// attribute, where SharpSerializer itself puts simple values, is not read in
					// this stub.
					node.Value = element.Value;
					break;
				case GraphNodeKind.Array:
					node.Lengths = ((string)element.Attribute("lengths") ?? "0")
						.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
						.Select(l => int.Parse(l, CultureInfo.InvariantCulture)).ToArray();
					foreach (XElement child in element.Elements())
					{
						node.Children.Add(FromElement(child));
					}
					break;
				case GraphNodeKind.Dictionary:
					foreach (XElement entry in element.Elements("entry"))
					{
						XElement[] pair = entry.Elements().ToArray();
						if (pair.Length != 2)
						{
							throw new SerializationException("A dictionary entry needs a key and a value.");
						}
						node.Children.Add(FromElement(pair[0]));
						node.Children.Add(FromElement(pair[1]));
					}
					break;
				case GraphNodeKind.Object:
				case GraphNodeKind.List:
					foreach (XElement child in element.Elements())
					{
						node.Children.Add(FromElement(child));
					}
					break;
			}
			return node;
		}

		static string ElementName(GraphNodeKind kind)
		{
			switch (kind)
			{
				case GraphNodeKind.Null: return "null";
				case GraphNodeKind.Reference: return "ref";
				case GraphNodeKind.Simple: return "simple";
				case GraphNodeKind.Array: return "array";
				case GraphNodeKind.List: return "list";
				case GraphNodeKind.Dictionary: return "dictionary";
				default: return "object";
			}
		}

		static GraphNodeKind KindOf(string name)
		{
			switch (name)
			{
				case "null": return GraphNodeKind.Null;
				case "ref": return GraphNodeKind.Reference;
				case "simple": return GraphNodeKind.Simple;
				case "array": return GraphNodeKind.Array;
				case "list": return GraphNodeKind.List;
				case "dictionary": return GraphNodeKind.Dictionary;
				case "object": return GraphNodeKind.Object;
				default: throw new SerializationException("Unknown element: " + name);
			}
		}
	}
}
