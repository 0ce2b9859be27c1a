using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Base of every test: a fresh engine (no objects, time zero, empty prefs in a new folder) before and after.</summary>
	public abstract class EngineTest : IDisposable
	{
		protected readonly string DataPath;

		protected EngineTest()
		{
			PlayerLoop.Reset();
			ResetSingletons();
			Resources.Clear();
			DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Application.persistentDataPath = DataPath;
			PlayerPrefs.Reload();
		}

		public virtual void Dispose()
		{
			PlayerLoop.Reset();
			Resources.Clear();
			try
			{
				Directory.Delete(DataPath, true);
			}
			catch (IOException)
			{
			}
		}

		/// <summary>MonoBehaviourSingleton never finds a new instance once its first one is gone; a fresh engine needs that reset.</summary>
		static void ResetSingletons()
		{
			foreach (Type type in typeof(MonoBehaviourSingleton<>).Assembly.GetTypes())
			{
				Type baseType = type.BaseType;
				if (baseType == null || !baseType.IsGenericType || baseType.GetGenericTypeDefinition() != typeof(MonoBehaviourSingleton<>)) continue;
				foreach (FieldInfo field in baseType.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
					field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
			}
		}

		/// <summary>A GameObject with the given components, awake as if the scene held it.</summary>
		protected static GameObject Make(string name, params Type[] components)
		{
			return new GameObject(name, components);
		}
	}
}
