// Stand-in for the Unity engine: the values Unity's serializer gives a script's serialized fields that are left null
// (empty arrays, lists and strings, and new instances of [Serializable] classes), as a scene-held script would have.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	static class SerializedDefaults
	{
		const int MaxDepth = 7;

		internal static void Fill(object target, int depth)
		{
			for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || f.GetValue(target) != null) continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					object value = Default(f.FieldType, depth);
					if (value != null) f.SetValue(target, value);
				}
		}

		static object Default(Type type, int depth)
		{
			if (type == typeof(string)) return "";
			if (type.IsArray && type.GetArrayRank() == 1) return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)) return Activator.CreateInstance(type);
			if (depth >= MaxDepth || type.IsValueType || type.IsAbstract || type.IsInterface || typeof(Object).IsAssignableFrom(type)) return null;
			if (!type.IsSerializable || typeof(Delegate).IsAssignableFrom(type) || typeof(IEnumerable).IsAssignableFrom(type)) return null;
			if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
			object instance = Activator.CreateInstance(type, true);
			Fill(instance, depth + 1);
			return instance;
		}
	}
}
