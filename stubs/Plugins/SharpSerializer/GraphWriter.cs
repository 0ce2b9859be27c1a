// Stand-in for the SharpSerializer library: turns an object graph into graph nodes; an object met again is written as a reference to its first node.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Polenter.Serialization
{
	internal sealed class GraphWriter
	{
		readonly Dictionary<object, int> ids = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);

		public GraphNode Write(object value, Type declared)
		{
			GraphNode node = new GraphNode();
			if (value == null)
			{
				node.Kind = GraphNodeKind.Null;
				return node;
			}

			Type type = value.GetType();
			if (type != (Nullable.GetUnderlyingType(declared) ?? declared))
			{
				node.TypeName = TypeNames.Of(type);
			}

			if (SimpleValues.IsSimple(type))
			{
				node.Kind = GraphNodeKind.Simple;
				node.Value = SimpleValues.ToNodeValue(value);
				return node;
			}

			if (!type.IsValueType)
			{
				int id;
				if (ids.TryGetValue(value, out id))
				{
					return new GraphNode { Kind = GraphNodeKind.Reference, Id = id };
				}
				node.Id = ids.Count + 1;
				ids.Add(value, node.Id);
			}

			if (type.IsArray)
			{
				Array array = (Array)value;
				Type itemType = type.GetElementType();
				node.Kind = GraphNodeKind.Array;
				node.Lengths = new int[array.Rank];
				for (int i = 0; i < array.Rank; i++)
				{
					node.Lengths[i] = array.GetLength(i);
				}
				foreach (object item in array)
				{
					node.Children.Add(Write(item, itemType));
				}
			}
			else if (value is IDictionary dictionary)
			{
				Type keyType, valueType;
				GraphMembers.DictionaryTypes(type, out keyType, out valueType);
				node.Kind = GraphNodeKind.Dictionary;
				foreach (DictionaryEntry entry in dictionary)
				{
					node.Children.Add(Write(entry.Key, keyType));
					node.Children.Add(Write(entry.Value, valueType));
				}
			}
			else if (value is IList list)
			{
				Type itemType = GraphMembers.ListItemType(type);
				node.Kind = GraphNodeKind.List;
				foreach (object item in list)
				{
					node.Children.Add(Write(item, itemType));
				}
			}
			else
			{
				node.Kind = GraphNodeKind.Object;
				foreach (PropertyInfo property in GraphMembers.Properties(type))
				{
					GraphNode child = Write(property.GetValue(value), property.PropertyType);
					child.Name = property.Name;
					node.Children.Add(child);
				}
			}
			return node;
		}
	}
}
