// A stand-in for the Unity engine (not Unity itself): Instantiate as a deep copy of an object or a GameObject tree.
// Like the engine, a game script's serialized fields are copied (public or [SerializeField]); references to
// objects inside the copied tree are remapped to their copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050 // [NonSerialized] / [Serializable] are read as the engine reads them

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly s_engine = typeof(Object).Assembly;

		internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
		{
			if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.m_gameObject;
			if (srcGo == null)
			{
				Dictionary<object, object> m = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
				Object copy = NewObject(original.GetType());
				m[original] = copy;
				CopyFields(original, copy, m);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CopyTree(srcGo, null, map, pairs);
			root.name = srcGo.name + "(Clone)";
			foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
			root.m_activeSelf = false;
			if (parent != null)
			{
				root.m_transform.m_parent = parent;
				parent.m_children.Add(root.m_transform);
			}
			else EngineLoop.AddRoot(root);
			if (parent == null || worldPositionStays) root.m_transform.KeepWorldPoseOf(srcGo.m_transform);
			root.m_activeSelf = srcGo.m_activeSelf;
			if (root.activeInHierarchy) EngineLoop.Propagate(root, true);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(src.name, false);
			go.m_activeSelf = src.m_activeSelf;
			go.tag = src.tag;
			go.layer = src.layer;
			map[src] = go;
			foreach (Component c in src.m_components)
			{
				if (c.m_destroyed) continue;
				Component copy;
				if (c is Transform) copy = go.m_transform;
				else
				{
					copy = (Component)NewObject(c.GetType());
					copy.m_gameObject = go;
					go.m_components.Add(copy);
					if (copy is MonoBehaviour mb) EngineLoop.Register(mb);
				}
				if (c is Behaviour b) ((Behaviour)copy).m_enabled = b.m_enabled;
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			if (parent != null) { go.m_transform.m_parent = parent; parent.m_children.Add(go.m_transform); }
			foreach (Transform ch in src.m_transform.m_children)
				if (!ch.m_destroyed) CopyTree(ch.m_gameObject, go.m_transform, map, pairs);
			return go;
		}

		static Object NewObject(Type t)
		{
			if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return (Object)Activator.CreateInstance(t, true);
			Object o = (Object)RuntimeHelpers.GetUninitializedObject(t);
			o.InitObject();
			return o;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				bool engine = t.Assembly == s_engine;
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (f.IsInitOnly || f.IsLiteral) continue;
					if (t == typeof(Transform) && f.Name == "m_parent") continue;
					if (engine) f.SetValue(dst, CopyValue(f.GetValue(src), map, engine, 0));
					else if (IsSerialized(f)) f.SetValue(dst, CopyValue(f.GetValue(src), map, false, 0));
				}
			}
		}

		static bool IsSerialized(FieldInfo f)
		{
			if ((f.Attributes & FieldAttributes.NotSerialized) != 0) return false;
			if (!f.IsPublic)
			{
				if (!f.IsDefined(typeof(SerializeField), false)) return false;
			}
			return IsSerializableType(f.FieldType);
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			if (t.Assembly == s_engine) return t.IsValueType || Marked(t);
			if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
			return Marked(t) && !t.IsGenericType;
		}

		static bool Marked(Type t) { return (t.Attributes & TypeAttributes.Serializable) != 0; }

		static object CopyValue(object v, Dictionary<object, object> map, bool engine, int depth)
		{
			// A null field whose type is a [Serializable] class stays null in the copy here.
			// Unity's serializer has no null for such classes, so after Instantiate in Unity that
			// field holds a new default instance.
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out object m) ? m : v;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string) return v;
			if (v is Array a && a.Rank == 1)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, engine, depth + 1), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) list.Add(CopyValue(e, map, engine, depth + 1));
				return list;
			}
			if (engine || t.IsValueType || depth > 7 || !Marked(t) || t.Assembly == s_engine) return v;
			object inst;
			try { inst = Activator.CreateInstance(t, true); } catch (MissingMethodException) { inst = RuntimeHelpers.GetUninitializedObject(t); }
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				foreach (FieldInfo f in bt.GetFields(Fields))
					if (!f.IsInitOnly && !f.IsLiteral && IsSerialized(f)) f.SetValue(inst, CopyValue(f.GetValue(v), map, false, depth + 1));
			return inst;
		}
	}
}
