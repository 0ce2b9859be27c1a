// Stand-in for the Unity engine: Resources, loading the files under the resources root (src/Resources unless the host
// sets another) as TextAssets, and a .asset file (JSON naming its ScriptableObject class in m_Script) as that object; a
// prefab or art with no file is what the host registered, or a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Load looks first at objects the host registered. It then looks for a file whose name without
	/// extension matches the path, reading .asset JSON into the class named by its m_Script and any
	/// other file as a TextAsset, and caches each result. Unity returns null for a path that has no
	/// asset. This stub instead returns a cached blank placeholder of the requested type, and gives
	/// null only for a TextAsset or an abstract type that is not a component.
	/// </summary>
	public static class Resources
	{
		static string root;
		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static string RootPath
		{
			get
			{
				if (root == null) root = FindDefaultRoot();
				return root;
			}
			set
			{
				root = value;
				loaded.Clear();
			}
		}

		static string FindDefaultRoot()
		{
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
				for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					string candidate = Path.Combine(dir.FullName, "src", "Resources");
					if (Directory.Exists(candidate)) return candidate;
				}
			return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
		}

		/// <summary>Host: an object (a prefab built in code, say) that Load returns for the path.</summary>
		public static void Register(string path, Object asset) { registered[Normalize(path)] = asset; }

		/// <summary>Host: forget registered and cached assets.</summary>
		public static void Clear()
		{
			registered.Clear();
			loaded.Clear();
		}

		static string Normalize(string path) { return path.Replace('\\', '/').Trim('/'); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			path = Normalize(path);
			Object asset;
			if (registered.TryGetValue(path, out asset) && systemTypeInstance.IsInstanceOfType(asset)) return asset;
			string file = FindFile(path);
			if (file != null && file.EndsWith(".asset"))
			{
				asset = LoadAsset(path, file);
				return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
			}
			if (file != null && (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(TextAsset)))
				return LoadText(path, file);
			if (systemTypeInstance == typeof(TextAsset)) return null;
			string key = systemTypeInstance.FullName + ":" + path;
			if (!loaded.TryGetValue(key, out asset))
			{
				asset = Placeholder(systemTypeInstance, Path.GetFileName(path));
				loaded[key] = asset;
			}
			return asset;
		}

		static Object LoadText(string path, string file)
		{
			Object asset;
			if (!loaded.TryGetValue("text:" + path, out asset))
			{
				asset = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
				loaded["text:" + path] = asset;
			}
			return asset;
		}

		static Object LoadAsset(string path, string file)
		{
			Object asset;
			if (!loaded.TryGetValue("asset:" + path, out asset))
			{
				string json = File.ReadAllText(file);
				string script = JsonDocument.Parse(json).RootElement.GetProperty("m_Script").GetString();
				Type type = null;
				foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
					if ((type = assembly.GetType(script)) != null) break;
				asset = (Object)JsonSerializer.Deserialize(json, type, new JsonSerializerOptions { IncludeFields = true });
				asset.name = Path.GetFileNameWithoutExtension(file);
				loaded["asset:" + path] = asset;
			}
			return asset;
		}

		static Object Placeholder(Type type, string name)
		{
			if (type == typeof(Object) || type == typeof(GameObject)) return new GameObject(name, false);
			if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = new GameObject(name, false);
				return go.AddComponent(type);
			}
			if (type.IsAbstract) return null;
			Object placeholder = (Object)Activator.CreateInstance(type, true);
			placeholder.name = name;
			return placeholder;
		}

		static string FindFile(string path)
		{
			string full = Path.Combine(RootPath, path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			string name = Path.GetFileName(full);
			foreach (string file in Directory.GetFiles(dir))
				if (Path.GetFileNameWithoutExtension(file) == name && !file.EndsWith(".meta")) return file;
			return null;
		}

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			path = Normalize(path);
			List<Object> found = new List<Object>();
			string dir = Path.Combine(RootPath, path);
			if (Directory.Exists(dir) && (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(TextAsset)))
			{
				string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
				Array.Sort(files, StringComparer.Ordinal);
				foreach (string file in files)
				{
					if (file.EndsWith(".meta")) continue;
					string relative = Path.GetRelativePath(RootPath, file).Replace('\\', '/');
					found.Add(LoadText(relative.Substring(0, relative.Length - Path.GetExtension(relative).Length), file));
				}
			}
			foreach (KeyValuePair<string, Object> pair in registered)
				if ((path.Length == 0 || pair.Key.StartsWith(path + "/")) && systemTypeInstance.IsInstanceOfType(pair.Value)) found.Add(pair.Value);
			return found.ToArray();
		}

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return Object.FindObjectsOfTypeIncludingInactive(type);
		}

		/// <summary>
		/// Completes before returning, whereas Unity unloads over later frames.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation operation = new AsyncOperation();
			operation.Complete();
			return operation;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] data;

		public TextAsset() : this(new byte[0]) { }

		public TextAsset(string text) : this(System.Text.Encoding.UTF8.GetBytes(text)) { }

		internal TextAsset(byte[] data) { this.data = data; }

		public string text
		{
			get
			{
				string s = System.Text.Encoding.UTF8.GetString(data);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}

		public byte[] bytes { get { return data; } }
	}
}
