// A stand-in for the Unity engine (not Unity itself): the base of every engine object, with
// Unity's rule that a destroyed object compares equal to null, Instantiate as a deep copy, Destroy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Object
	{
		static int s_nextId = 1;
		internal static readonly SortedDictionary<int, Object> s_all = new SortedDictionary<int, Object>();	// 作られた順（id の順）: FindObjectsOfType もその順
		int m_id;
		internal bool m_destroyed;
		internal bool m_assetPart;	// プレハブ（資産）の持つメッシュ: Unity と同じく Destroy では消えない（資産は消せない）
		string m_name = "";

		public Object() { InitObject(); }
		internal void InitObject()
		{
			m_id = s_nextId++;
			s_all.Add(m_id, this);
		}

		public virtual string name { get { return m_name; } set { m_name = value ?? ""; } }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() { return m_id; }
		public override int GetHashCode() { return m_id; }
		public override bool Equals(object other) { return other is Object o ? this == o : (other == null && !Alive(this)); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		internal static bool Alive(Object o) { return (object)o != null && !o.m_destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = !Alive(a), bn = !Alive(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return Alive(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (Alive(obj) && !obj.m_assetPart) EngineLoop.ScheduleDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (Alive(obj)) EngineLoop.DestroyNow(obj); }
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }
		public static void DestroyObject(Object obj) { Destroy(obj); }
		public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }
		public static void DontDestroyOnLoad(Object target) { EngineLoop.KeepOnLoad(target); }

		// 破棄時の後始末 (派生で上書き)
		internal virtual void OnDestroyObject() { s_all.Remove(m_id); m_destroyed = true; }

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, false); }
		public static Object Instantiate(Object original, Transform parent) { return Cloner.Clone(original, parent, false); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Cloner.Clone(original, parent, instantiateInWorldSpace); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Clone(original, parent, false); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Cloner.Clone(original, parent, worldPositionStays); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in s_all.Values) if (Alive(o) && type.IsInstanceOfType(o) && Findable(o)) return o;
			return null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> list = new List<Object>();
			foreach (Object o in s_all.Values) if (Alive(o) && type.IsInstanceOfType(o) && Findable(o)) list.Add(o);
			return list.ToArray();
		}
		static bool Findable(Object o)
		{
			if (o is GameObject g) return g.activeInHierarchy;
			if (o is Component c) return c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
			return false;
		}
	}

	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
}

namespace UnityEngine
{
	public partial class Object
	{
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Instantiate(original, position, rotation, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			Object o = Cloner.Clone(original, parent, false);
			Transform t = o is GameObject g ? g.transform : (o as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return o;
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }
	}
}
