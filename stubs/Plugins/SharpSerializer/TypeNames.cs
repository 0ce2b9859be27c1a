// Stand-in for the SharpSerializer library: names types by full name and assembly, and finds them again among the loaded assemblies.
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;

namespace Polenter.Serialization
{
	internal static class TypeNames
	{
		static readonly ConcurrentDictionary<Type, string> names = new ConcurrentDictionary<Type, string>();
		static readonly ConcurrentDictionary<string, Type> types = new ConcurrentDictionary<string, Type>();

		/// <summary>
		/// "Namespace.Type, Assembly", with generic arguments named the same way in brackets,
		/// e.g. "System.Collections.Generic.List`1[[CyroRex.GhostRecord, Game]], System.Private.CoreLib".
		/// </summary>
		public static string Of(Type type)
		{
			return names.GetOrAdd(type, t => Qualified(t));
		}

		public static Type Resolve(string name)
		{
			Type found;
			if (types.TryGetValue(name, out found))
			{
				return found;
			}
			found = Type.GetType(name, FindAssembly, FindType, false);
			if (found == null)
			{
				throw new SerializationException("Type not found: " + name);
			}
			types[name] = found;
			return found;
		}

		static string Qualified(Type type)
		{
			return Plain(type) + ", " + type.Assembly.GetName().Name;
		}

		static string Plain(Type type)
		{
			if (type.IsArray)
			{
				int rank = type.GetArrayRank();
				return Plain(type.GetElementType()) + (rank == 1 ? "[]" : "[" + new string(',', rank - 1) + "]");
			}
			if (type.IsGenericType && !type.IsGenericTypeDefinition)
			{
				StringBuilder builder = new StringBuilder(type.GetGenericTypeDefinition().FullName);
				builder.Append('[');
				Type[] arguments = type.GetGenericArguments();
				for (int i = 0; i < arguments.Length; i++)
				{
					if (i > 0)
					{
						builder.Append(',');
					}
					builder.Append('[').Append(Qualified(arguments[i])).Append(']');
				}
				builder.Append(']');
				return builder.ToString();
			}
			return type.FullName;
		}

		static Assembly FindAssembly(AssemblyName name)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly.GetName().Name == name.Name)
				{
					return assembly;
				}
			}
			try
			{
				return Assembly.Load(name);
			}
			catch (Exception)
			{
				return null;
			}
		}

		static Type FindType(Assembly assembly, string name, bool ignoreCase)
		{
			if (assembly != null)
			{
				return assembly.GetType(name, false, ignoreCase);
			}
			Type type = Type.GetType(name, false, ignoreCase);
			if (type != null)
			{
				return type;
			}
			foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
			{
				type = loaded.GetType(name, false, ignoreCase);
				if (type != null)
				{
					return type;
				}
			}
			return null;
		}
	}
}
