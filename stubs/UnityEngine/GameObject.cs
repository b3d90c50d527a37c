// Plain stand-in for the Unity engine: GameObject, a named holder of components in the scene or in a prefab.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool prefabRoot;
		internal bool keptOnLoad;
		bool m_Active = true;
		Transform m_Transform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool prefab)
		{
			m_Name = name;
			prefabRoot = prefab;
			EngineHost.objects.Add(this);
			m_Transform = new Transform();
			Attach(m_Transform);
		}

		public Transform transform { get { return m_Transform; } }

		/// <summary>
		/// Any string is stored here, while Unity throws when the tag set is not defined in the
		/// project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		/// <summary>
		/// Any int is accepted here, while Unity logs an error for a layer outside 0 to 31.
		/// </summary>
		public int layer { get; set; }

		public bool activeSelf { get { return m_Active; } }

		/// <summary>Active itself and every parent active (prefab objects included).</summary>
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; (object)t != null; t = t.parent)
					if (!t.gameObject.m_Active) return false;
				return true;
			}
		}

		/// <summary>Active in the hierarchy, in the scene (not under a prefab root) and not destroyed.</summary>
		internal bool live
		{
			get
			{
				if (destroyed) return false;
				Transform t = m_Transform;
				while (true)
				{
					if (!t.gameObject.m_Active) return false;
					if ((object)t.m_Parent == null) return !t.gameObject.prefabRoot;
					t = t.m_Parent;
				}
			}
		}

		public void SetActive(bool value)
		{
			if (m_Active == value) return;
			m_Active = value;
			EngineHost.Refresh(m_Transform);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (r.m_Type0 != null && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			MonoBehaviour b = c as MonoBehaviour;
			if ((object)b != null) EngineHost.RefreshBehaviour(b);
			return c;
		}

		/// <summary>Adds a constructed component without sending it any message.</summary>
		internal void Attach(Component c)
		{
			c.m_GameObject = this;
			components.Add(c);
			EngineHost.Register(c);
		}

		public Component GetComponent(Type type)
		{
			for (int i = 0; i < components.Count; i++)
				if (type.IsInstanceOfType(components[i]) && !components[i].destroyed) return components[i];
			return null;
		}

		/// <summary>
		/// T must be a Component here, so interfaces cannot be asked for, unlike Unity's generic
		/// GetComponent, which takes any type.
		/// </summary>
		public T GetComponent<T>() where T : Component
		{
			for (int i = 0; i < components.Count; i++)
			{
				T t = components[i] as T;
				if ((object)t != null && !t.destroyed) return t;
			}
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> found = new List<T>();
			Collect(found, false, false);
			return found.ToArray();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			T[] found = GetComponentsInChildren<T>(false);
			return found.Length > 0 ? found[0] : null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return GetComponentsInChildren<T>(false);
		}

		/// <summary>This object's and its children's components, depth first; inactive objects only when asked.</summary>
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<T> found = new List<T>();
			if (includeInactive || activeInHierarchy) Collect(found, true, includeInactive);
			return found.ToArray();
		}

		void Collect<T>(List<T> found, bool children, bool includeInactive) where T : Component
		{
			for (int i = 0; i < components.Count; i++)
			{
				T t = components[i] as T;
				if ((object)t != null && !t.destroyed) found.Add(t);
			}
			if (!children) return;
			List<Transform> kids = m_Transform.children;
			for (int i = 0; i < kids.Count; i++)
			{
				GameObject g = kids[i].gameObject;
				if (includeInactive || g.m_Active) g.Collect(found, true, includeInactive);
			}
		}

		public T GetComponentInParent<T>() where T : Component
		{
			for (Transform t = m_Transform; (object)t != null; t = t.parent)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				T c = t.gameObject.GetComponent<T>();
				if ((object)c != null) return c;
			}
			return null;
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			EngineHost.SendMessage(this, methodName, null, options);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			EngineHost.SendMessage(this, methodName, value, options);
		}

		/// <summary>The active scene object of that name, or null.</summary>
		public static GameObject Find(string name)
		{
			// A name containing '/' is matched whole against object names here, while Unity reads
			// it as a path through the hierarchy.
			List<GameObject> all = EngineHost.objects;
			for (int i = 0; i < all.Count; i++)
				if (all[i].m_Name == name && all[i].live) return all[i];
			return null;
		}
	}
}

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}
