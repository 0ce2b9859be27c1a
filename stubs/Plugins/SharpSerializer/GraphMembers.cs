// Stand-in for the SharpSerializer library: which members of a type are serialized (public read-write properties) and the item types of collections.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Polenter.Serialization
{
	internal static class GraphMembers
	{
		static readonly ConcurrentDictionary<Type, PropertyInfo[]> properties = new ConcurrentDictionary<Type, PropertyInfo[]>();

		/// <summary>
		/// Public instance properties with a public getter and setter and no index; where a
		/// property hides an inherited one of the same name, the most derived one.
		/// </summary>
		public static PropertyInfo[] Properties(Type type)
		{
			return properties.GetOrAdd(type, Collect);
		}

		static PropertyInfo[] Collect(Type type)
		{
			List<PropertyInfo> result = new List<PropertyInfo>();
			Dictionary<string, int> byName = new Dictionary<string, int>();
			foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
			{
				if (property.GetIndexParameters().Length != 0 || property.GetGetMethod() == null || property.GetSetMethod() == null)
				{
					continue;
				}
				if (typeof(Delegate).IsAssignableFrom(property.PropertyType) || property.PropertyType.IsPointer)
				{
					continue;
				}
				int index;
				if (byName.TryGetValue(property.Name, out index))
				{
					if (Depth(property.DeclaringType) > Depth(result[index].DeclaringType))
					{
						result[index] = property;
					}
					continue;
				}
				byName[property.Name] = result.Count;
				result.Add(property);
			}
			return result.ToArray();
		}

		static int Depth(Type type)
		{
			int depth = 0;
			for (Type t = type; t != null; t = t.BaseType)
			{
				depth++;
			}
			return depth;
		}

		public static Type ListItemType(Type type)
		{
			Type generic = FindGeneric(type, typeof(IList<>));
			return generic != null ? generic.GetGenericArguments()[0] : typeof(object);
		}

		public static void DictionaryTypes(Type type, out Type keyType, out Type valueType)
		{
			Type generic = FindGeneric(type, typeof(IDictionary<,>));
			if (generic != null)
			{
				Type[] arguments = generic.GetGenericArguments();
				keyType = arguments[0];
				valueType = arguments[1];
			}
			else
			{
				keyType = typeof(object);
				valueType = typeof(object);
			}
		}

		static Type FindGeneric(Type type, Type definition)
		{
			if (type.IsGenericType && type.GetGenericTypeDefinition() == definition)
			{
				return type;
			}
			foreach (Type candidate in type.GetInterfaces())
			{
				if (candidate.IsGenericType && candidate.GetGenericTypeDefinition() == definition)
				{
					return candidate;
				}
			}
			return null;
		}

		/// <summary>
		/// A new instance through the parameterless constructor, public or not; without one, an
		/// instance with no constructor run.
		/// </summary>
		public static object Create(Type type)
		{
			if (type.IsValueType)
			{
				return Activator.CreateInstance(type);
			}
			ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (constructor != null)
			{
				return constructor.Invoke(null);
			}
			return RuntimeHelpers.GetUninitializedObject(type);
		}
	}
}
