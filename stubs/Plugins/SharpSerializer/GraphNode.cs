// Stand-in for the SharpSerializer library: one node of a serialized object graph, the same for the XML and the binary form.
using System.Collections.Generic;

namespace Polenter.Serialization
{
	internal enum GraphNodeKind
	{
		Null,
		Reference,
		Simple,
		Object,
		Array,
		List,
		Dictionary
	}

	internal sealed class GraphNode
	{
		public GraphNodeKind Kind;

		/// <summary>The name of a property; null for items, keys, values and the root.</summary>
		public string Name;

		/// <summary>The runtime type's name, or null where it is the declared type.</summary>
		public string TypeName;

		/// <summary>Reference id of an object, array, list or dictionary, and the target of a Reference.</summary>
		public int Id;

		/// <summary>A Simple value: enums by name, others as they are; text where read from XML.</summary>
		public object Value;

		/// <summary>Array lengths per dimension.</summary>
		public int[] Lengths;

		/// <summary>Properties of an Object, items of an Array or List, alternating keys and values of a Dictionary.</summary>
		public readonly List<GraphNode> Children = new List<GraphNode>();
	}
}
