// Plain stand-in for the Unity engine: the base of every engine object, with the engine's null rule.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		internal string m_Name = "";

		public HideFlags hideFlags { get; set; }

		public string name
		{
			get { Component c = this as Component; return (object)c != null ? c.gameObject.m_Name : m_Name; }
			set { Component c = this as Component; if ((object)c != null) c.gameObject.m_Name = value; else m_Name = value; }
		}

		/// <summary>A destroyed object compares equal to null.</summary>
		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.destroyed;
			bool bn = (object)b == null || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return o != null; }

		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		/// <summary>Destroys the object at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			if ((object)obj != null) EngineHost.destroyQueue.Add(obj);
		}

		/// <summary>Marks the object to be kept by EngineHost.UnloadScene, which keeps root objects only, as the engine does.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			Component c = target as Component;
			GameObject go = (object)c != null ? c.gameObject : target as GameObject;
			if ((object)go != null) go.keptOnLoad = true;
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Instantiate(original, true, position, rotation);
		}

		/// <summary>The first component of type T on an active scene object.</summary>
		public static T FindObjectOfType<T>() where T : Object
		{
			List<Component> all = EngineHost.components;
			for (int i = 0; i < all.Count; i++)
			{
				T t = all[i] as T;
				if ((object)t != null && !all[i].destroyed && all[i].gameObject.live) return t;
			}
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			List<Component> all = EngineHost.components;
			for (int i = 0; i < all.Count; i++)
			{
				T t = all[i] as T;
				if ((object)t != null && !all[i].destroyed && all[i].gameObject.live) found.Add(t);
			}
			return found.ToArray();
		}

		internal Object CloneAsset()
		{
			Object copy = (Object)MemberwiseClone();
			copy.m_Name = m_Name + "(Clone)";
			return copy;
		}
	}

	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSave = 4,
		NotEditable = 8,
		HideAndDontSave = 13
	}
}
