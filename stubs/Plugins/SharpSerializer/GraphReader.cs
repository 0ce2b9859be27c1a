// Stand-in for the SharpSerializer library: rebuilds an object graph from graph nodes, joining references to the objects they name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace Polenter.Serialization
{
	internal sealed class GraphReader
	{
		readonly Dictionary<int, object> objects = new Dictionary<int, object>();

		public object Read(GraphNode node, Type declared)
		{
			switch (node.Kind)
			{
				case GraphNodeKind.Null:
					return null;
				case GraphNodeKind.Reference:
					object known;
					if (!objects.TryGetValue(node.Id, out known))
					{
						throw new SerializationException("Reference to an unknown object: " + node.Id);
					}
					return known;
			}

			Type type = node.TypeName != null ? TypeNames.Resolve(node.TypeName) : (Nullable.GetUnderlyingType(declared) ?? declared);

			switch (node.Kind)
			{
				case GraphNodeKind.Simple:
					return SimpleValues.ToTarget(node.Value, type);
				case GraphNodeKind.Array:
					return ReadArray(node, type);
				case GraphNodeKind.List:
					return ReadList(node, type);
				case GraphNodeKind.Dictionary:
					return ReadDictionary(node, type);
				default:
					return ReadObject(node, type);
			}
		}

		object ReadArray(GraphNode node, Type type)
		{
			Type itemType = type.GetElementType();
			Array array = Array.CreateInstance(itemType, node.Lengths);
			Register(node, array);
			int[] index = new int[node.Lengths.Length];
			foreach (GraphNode child in node.Children)
			{
				array.SetValue(Read(child, itemType), index);
				for (int dimension = index.Length - 1; dimension >= 0; dimension--)
				{
					if (++index[dimension] < node.Lengths[dimension] || dimension == 0)
					{
						break;
					}
					index[dimension] = 0;
				}
			}
			return array;
		}

		object ReadList(GraphNode node, Type type)
		{
			IList list = (IList)GraphMembers.Create(type);
			Register(node, list);
			Type itemType = GraphMembers.ListItemType(type);
			foreach (GraphNode child in node.Children)
			{
				list.Add(Read(child, itemType));
			}
			return list;
		}

		object ReadDictionary(GraphNode node, Type type)
		{
			IDictionary dictionary = (IDictionary)GraphMembers.Create(type);
			Register(node, dictionary);
			Type keyType, valueType;
			GraphMembers.DictionaryTypes(type, out keyType, out valueType);
			for (int i = 0; i + 1 < node.Children.Count; i += 2)
			{
				object key = Read(node.Children[i], keyType);
				dictionary[key] = Read(node.Children[i + 1], valueType);
			}
			return dictionary;
		}

		object ReadObject(GraphNode node, Type type)
		{
			object instance = GraphMembers.Create(type);
			if (!type.IsValueType)
			{
				Register(node, instance);
			}
			PropertyInfo[] properties = GraphMembers.Properties(type);
			foreach (GraphNode child in node.Children)
			{
				PropertyInfo property = Array.Find(properties, p => p.Name == child.Name);
				if (property != null)
				{
					property.SetValue(instance, Read(child, property.PropertyType));
				}
			}
			return instance;
		}

		void Register(GraphNode node, object instance)
		{
			if (node.Id != 0)
			{
				objects[node.Id] = instance;
			}
		}
	}
}
