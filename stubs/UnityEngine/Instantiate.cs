// Plain stand-in for the Unity engine: Instantiate's copy of a hierarchy with the fields the engine serializes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> fieldsByType = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, bool> serializable = new Dictionary<Type, bool>();

		/// <summary>Copies the object's whole GameObject hierarchy into the scene (or a plain copy of an asset).</summary>
		internal static Object Instantiate(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject;
			Component srcComponent = original as Component;
			// Assets are copied with MemberwiseClone here, so the copy shares the lists, arrays
			// and class objects held in its fields, while Unity's Instantiate gives the copy its
			// own serialized values.
			if ((object)srcRoot == null && (object)srcComponent == null) return original.CloneAsset();
			if ((object)srcRoot == null) srcRoot = srcComponent.gameObject;

			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> pairs = new List<Component>();
			GameObject root = CopyTree(srcRoot, map, pairs, true);
			root.name = srcRoot.name + "(Clone)";
			foreach (Component src in pairs) CopyFields(src, map[src], map, 0);
			Transform t = root.transform;
			t.m_LocalScale = srcRoot.transform.m_LocalScale;
			t.m_LocalPosition = place ? position : srcRoot.transform.position;
			t.m_LocalRotation = place ? rotation : srcRoot.transform.rotation;
			root.prefabRoot = false;
			EngineHost.Refresh(t);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<Component> pairs, bool isRoot)
		{
			GameObject go = new GameObject(src.name, isRoot);
			go.tag = src.tag;
			go.layer = src.layer;
			if (!src.activeSelf) go.SetActive(false);
			map[src] = go;
			map[src.transform] = go.transform;
			Transform st = src.transform, t = go.transform;
			t.m_LocalPosition = st.m_LocalPosition;
			t.m_LocalRotation = st.m_LocalRotation;
			t.m_LocalScale = st.m_LocalScale;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(copy);
				map[c] = copy;
				pairs.Add(c);
			}
			foreach (Transform child in st.children)
			{
				if (child.gameObject.destroyed) continue;
				GameObject k = CopyTree(child.gameObject, map, pairs, false);
				k.transform.SetParentRaw(t);
			}
			return go;
		}

		/// <summary>Copies the public and [SerializeField] instance fields (not [NonSerialized], readonly or delegates).</summary>
		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in Fields(src.GetType()))
			{
				object v;
				if (TryCopy(f.GetValue(src), f.FieldType, map, depth, out v)) f.SetValue(dst, v);
			}
		}

		static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] result;
			if (fieldsByType.TryGetValue(type, out result)) return result;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					list.Add(f);
				}
			result = list.ToArray();
			fieldsByType[type] = result;
			return result;
		}

		/// <summary>The value the engine's serialization would give the copy; false for types it does not serialize.</summary>
		static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, int depth, out object copy)
		{
			copy = value;
			if (typeof(Object).IsAssignableFrom(type))
			{
				Object o = value as Object;
				Object mapped;
				if ((object)o != null && map.TryGetValue(o, out mapped)) copy = mapped;
				return true;
			}
			// decimal is copied here, though Unity's serializer does not serialize it.
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)) return true;
			if (type.IsArray)
			{
				Type e = type.GetElementType();
				if (type.GetArrayRank() != 1 || !Serializable(e)) return false;
				// A null array stays null in the copy here, while Unity's serialization gives an
				// empty array.
				if (value == null) return true;
				Array a = (Array)value, b = Array.CreateInstance(e, a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object item;
					TryCopy(a.GetValue(i), e, map, depth + 1, out item);
					b.SetValue(item, i);
				}
				copy = b;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type e = type.GetGenericArguments()[0];
				if (!Serializable(e)) return false;
				// A null list likewise stays null here, unlike Unity, which gives an empty list.
				if (value == null) return true;
				IList a = (IList)value, b = (IList)Activator.CreateInstance(type);
				foreach (object x in a)
				{
					object item;
					TryCopy(x, e, map, depth + 1, out item);
					b.Add(item);
				}
				copy = b;
				return true;
			}
			if (!Serializable(type)) return false;
			if (type.Namespace == "UnityEngine" && type.IsValueType) return true;
			// A null field of a [Serializable] class stays null here, while Unity's serialization
			// fills it with a new default instance.
			if (value == null || depth > 7) { copy = null; return true; }
			Type vt = value.GetType();
			object n = vt.IsValueType || vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(vt, true) : RuntimeHelpers.GetUninitializedObject(vt);
			CopyFields(value, n, map, depth + 1);
			copy = n;
			return true;
		}

		/// <summary>Engine objects, primitives, the engine's structs, and the project's [Serializable] types (no other generics).</summary>
		static bool Serializable(Type type)
		{
			bool ok;
			if (serializable.TryGetValue(type, out ok)) return ok;
			if (typeof(Object).IsAssignableFrom(type) || type.IsPrimitive || type.IsEnum || type == typeof(string)) ok = true;
			else if (type.IsArray || type.IsGenericType || type.IsAbstract || type.IsInterface || typeof(Delegate).IsAssignableFrom(type)) ok = false;
			else if (type.Namespace == "UnityEngine" && type.IsValueType) ok = true;
			else ok = type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly
				&& !(type.Namespace ?? "").StartsWith("System");
			serializable[type] = ok;
			return ok;
		}
	}
}
