// Stand-in for the Unity engine: GameObject, holding its components and running their lifecycle messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> Live = new List<GameObject>();
		internal readonly List<Component> ComponentList = new List<Component>();
		internal bool keptOnLoad;
		internal bool registered;
		internal string sceneName;
		bool activeSelfFlag = true;
		readonly Transform ownTransform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, true) { }

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type type in components) AddComponent(type);
		}

		internal GameObject(string name, bool register)
		{
			this.name = name;
			ownTransform = new Transform();
			AttachSilently(ownTransform);
			if (register)
			{
				RegisterTree();
			}
		}

		public Transform transform { get { return ownTransform; } }
		public GameObject gameObject { get { return this; } }
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool activeSelf { get { return activeSelfFlag; } }

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed) return false;
				for (Transform t = ownTransform; t != null; t = t.parent)
					if (!t.gameObject.activeSelfFlag) return false;
				return true;
			}
		}

		/// <summary>
		/// This only compares the text, whereas Unity also reports an error when the tag is not a
		/// defined tag.
		/// </summary>
		public bool CompareTag(string tag) { return this.tag == tag; }

		internal void SetActiveSilently(bool value) { activeSelfFlag = value; }

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value || destroyed) return;
			bool parentActive = ownTransform.parent == null || ownTransform.parent.gameObject.activeInHierarchy;
			if (!parentActive)
			{
				activeSelfFlag = value;
				return;
			}
			if (value)
			{
				activeSelfFlag = true;
				ActivateTree();
			}
			else
			{
				DeactivateTree();
				activeSelfFlag = false;
			}
		}

		internal void RegisterTree()
		{
			if (!registered)
			{
				registered = true;
				sceneName = SceneManagement.SceneManager.ActiveSceneName;
				Live.Add(this);
			}
			foreach (Transform child in ownTransform.Children) child.gameObject.RegisterTree();
		}

		internal void AwakeTree()
		{
			if (!registered || !activeInHierarchy) return;
			List<GameObject> all = new List<GameObject>();
			Collect(all);
			foreach (GameObject go in all)
			{
				foreach (Component c in go.ComponentList.ToArray())
					if (c is MonoBehaviour mb && go.activeInHierarchy) mb.RunAwake();
			}
			foreach (GameObject go in all)
				foreach (Component c in go.ComponentList.ToArray())
					if (c is MonoBehaviour mb && go.activeInHierarchy && mb.enabled) mb.RunEnable();
		}

		void Collect(List<GameObject> all)
		{
			if (!activeSelfFlag) return;
			all.Add(this);
			foreach (Transform child in ownTransform.Children) child.gameObject.Collect(all);
		}

		internal void HierarchyChanged(bool wasActive)
		{
			bool isActive = activeInHierarchy;
			if (wasActive && !isActive) DeactivateTree();
			else if (!wasActive && isActive) AwakeTree();
		}

		void ActivateTree()
		{
			AwakeTree();
		}

		void DeactivateTree()
		{
			List<GameObject> all = new List<GameObject>();
			Collect(all);
			foreach (GameObject go in all)
				foreach (Component c in go.ComponentList.ToArray())
					if (c is MonoBehaviour mb && mb.enabled) mb.RunDisable();
		}

		internal void AttachSilently(Component component)
		{
			component.owner = this;
			ComponentList.Add(component);
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform)) return ownTransform;
			Component component = (Component)Activator.CreateInstance(componentType, true);
			if (component is MonoBehaviour) SerializedDefaults.Fill(component, 0);
			AttachSilently(component);
			foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type needed in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
					if (needed != null && GetComponent(needed) == null) AddComponent(needed);
			if (component is MonoBehaviour mb && registered && activeInHierarchy)
			{
				mb.RunAwake();
				if (mb.enabled && !mb.destroyed) mb.RunEnable();
			}
			return component;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in ComponentList)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(string type)
		{
			foreach (Component c in ComponentList)
				if (!c.destroyed && c.GetType().Name == type) return c;
			return null;
		}

		public T[] GetComponents<T>() { return ToArray<T>(Gather(typeof(T), false, false, 0)); }

		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			foreach (Component c in Gather(type, includeInactive, true, 1)) return c;
			return null;
		}

		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public T[] GetComponentsInChildren<T>() { return ToArray<T>(Gather(typeof(T), false, true, 0)); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return ToArray<T>(Gather(typeof(T), includeInactive, true, 0)); }

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = ownTransform; t != null; t = t.parent)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		List<Component> Gather(Type type, bool includeInactive, bool children, int limit)
		{
			List<Component> found = new List<Component>();
			GatherInto(found, type, includeInactive, children, limit);
			return found;
		}

		void GatherInto(List<Component> found, Type type, bool includeInactive, bool children, int limit)
		{
			if (children && !includeInactive && !activeInHierarchy) return;
			foreach (Component c in ComponentList)
			{
				if (limit > 0 && found.Count >= limit) return;
				if (!c.destroyed && type.IsInstanceOfType(c)) found.Add(c);
			}
			if (!children) return;
			foreach (Transform child in ownTransform.Children)
				child.gameObject.GatherInto(found, type, includeInactive, true, limit);
		}

		static T[] ToArray<T>(List<Component> list)
		{
			T[] result = new T[list.Count];
			for (int i = 0; i < list.Count; i++) result[i] = (T)(object)list[i];
			return result;
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		internal bool Deliver(string methodName, object value)
		{
			if (!activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in ComponentList.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) received |= mb.Message(methodName, value, true);
			return received;
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				string rootName = path.Split('/')[0];
				foreach (GameObject go in Live)
					if (!go.destroyed && go.ownTransform.parent == null && go.name == rootName && go.activeInHierarchy)
					{
						Transform found = path.Length > rootName.Length ? go.ownTransform.Find(path.Substring(rootName.Length + 1)) : go.ownTransform;
						if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
					}
				return null;
			}
			foreach (GameObject go in Live)
				if (!go.destroyed && go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

		/// <summary>
		/// An undefined tag simply finds nothing here, whereas Unity throws a UnityException for
		/// it.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Live)
				if (!go.destroyed && go.tag == tag && go.activeInHierarchy) return go;
			return null;
		}

		/// <summary>
		/// An undefined tag gives an empty array here, whereas Unity throws a UnityException for
		/// it.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Live.FindAll(go => !go.destroyed && go.tag == tag && go.activeInHierarchy).ToArray();
		}

		internal override void DestroyNow()
		{
			if (destroyed) return;
			if (activeInHierarchy)
				foreach (Component c in ComponentList.ToArray())
					if (c is MonoBehaviour mb && mb.enabled && !mb.destroyed) mb.RunDisable();
			foreach (Transform child in ownTransform.Children.ToArray()) child.gameObject.DestroyNow();
			foreach (Component c in ComponentList.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed && mb.awoken) mb.Message("OnDestroy", null, false);
			foreach (Component c in ComponentList) c.destroyed = true;
			if (ownTransform.parent != null) ownTransform.parent.Children.Remove(ownTransform);
			destroyed = true;
			Live.Remove(this);
		}

		internal void RemoveComponent(Component component)
		{
			if (component is MonoBehaviour mb && !mb.destroyed)
			{
				if (mb.enabled && activeInHierarchy) mb.RunDisable();
				if (mb.awoken) mb.Message("OnDestroy", null, false);
			}
			component.destroyed = true;
			ComponentList.Remove(component);
		}
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
