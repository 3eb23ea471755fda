// A stand-in for the Unity engine (not Unity itself): GameObject, a named node of the scene holding components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		internal bool m_asset;

		string m_tag = "Untagged";
		int m_layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components) AddComponent(t);
		}
		internal GameObject(string name, bool register)
		{
			this.name = name;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			if (register) EngineLoop.AddRoot(this);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (!m_activeSelf || m_destroyed || m_asset) return false;
				Transform p = m_transform.m_parent;
				return p == null || p.m_gameObject.activeInHierarchy;
			}
		}
		/// <summary>
		/// Any string is stored as the tag in this stub, while Unity gives an error for a tag that
		/// is not defined in the project's tag list.
		/// </summary>
		public string tag { get { return m_tag; } set { m_tag = value; } }
		/// <summary>
		/// Any int is stored as the layer in this stub, while Unity accepts only layers 0 to 31 and
		/// reports an error otherwise.
		/// </summary>
		public int layer { get { return m_layer; } set { m_layer = value; } }
		public bool CompareTag(string tag) { return m_tag == tag; }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		// クリップに曲線が無い (アートが無い) ので動かすものは無い
		public void SampleAnimation(AnimationClip clip, float time) { }

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			// The mesh here is empty and only named after the primitive, while Unity gives the
			// built-in mesh with its vertices and bounds.
			go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() };
			go.AddComponent<MeshRenderer>();
			switch (type)
			{
				case PrimitiveType.Cube: go.AddComponent<BoxCollider>(); break;
				case PrimitiveType.Sphere: go.AddComponent<SphereCollider>(); break;
				case PrimitiveType.Capsule: case PrimitiveType.Cylinder: go.AddComponent<CapsuleCollider>(); break;
				default: go.AddComponent<MeshCollider>(); break;
			}
			return go;
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value || m_destroyed) return;
			bool was = activeInHierarchy;
			m_activeSelf = value;
			bool now = activeInHierarchy;
			if (was != now) EngineLoop.Propagate(this, now);
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform)) return m_transform;
			// [RequireComponent] の部品を先に付ける
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type need in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (need != null && need != componentType && GetComponent(need) == null && !need.IsAbstract) AddComponent(need);
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_gameObject = this;
			m_components.Add(c);
			EngineLoop.OnComponentAdded(c);
			return c;
		}
		public Component AddComponent(string className) { Type t = EngineLoop.FindType(className); return t != null ? AddComponent(t) : null; }

		internal static bool Live(Component c) { return !c.m_destroyed; }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components) if (Live(c) && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in m_components) if (Live(c) && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
			return null;
		}
		public T[] GetComponents<T>() { List<T> l = new List<T>(); GetComponents(l); return l.ToArray(); }
		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (Component c in m_components) if (Live(c) && c is T t) results.Add(t);
		}
		public Component[] GetComponents(Type type)
		{
			List<Component> l = new List<Component>();
			foreach (Component c in m_components) if (Live(c) && type.IsInstanceOfType(c)) l.Add(c);
			return l.ToArray();
		}

		// 自分から子へ深さ優先で集める
		internal void Collect(Type type, bool includeInactive, bool first, List<Component> into)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in m_components)
				if (Live(c) && type.IsInstanceOfType(c)) { into.Add(c); if (first) return; }
			foreach (Transform ch in m_transform.m_children)
			{
				ch.m_gameObject.Collect(type, includeInactive, first, into);
				if (first && into.Count > 0) return;
			}
		}
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			List<Component> l = new List<Component>();
			Collect(type, includeInactive, true, l);
			return l.Count > 0 ? l[0] : null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { List<T> l = new List<T>(); GetComponentsInChildren(includeInactive, l); return l.ToArray(); }
		public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			List<Component> l = new List<Component>();
			Collect(typeof(T), includeInactive, false, l);
			results.Clear();
			foreach (Component c in l) results.Add((T)(object)c);
		}
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> l = new List<Component>();
			Collect(type, includeInactive, false, l);
			return l.ToArray();
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				if (!t.m_gameObject.activeInHierarchy) continue;
				Component c = t.m_gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<T> l = new List<T>();
			foreach (Component c in GetComponentsInParent(typeof(T), includeInactive)) l.Add((T)(object)c);
			return l.ToArray();
		}
		public Component[] GetComponentsInParent(Type type) { return GetComponentsInParent(type, false); }
		public Component[] GetComponentsInParent(Type type, bool includeInactive)
		{
			List<Component> l = new List<Component>();
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				if (!includeInactive && !t.m_gameObject.activeInHierarchy) continue;
				l.AddRange(t.m_gameObject.GetComponents(type));
			}
			return l.ToArray();
		}

		// ---- messages ----
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!EngineLoop.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool any = false;
			for (Transform t = m_transform; t != null; t = t.m_parent) any |= EngineLoop.Send(t.m_gameObject, methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			if (!Broadcast(methodName, parameter) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		bool Broadcast(string methodName, object parameter)
		{
			if (!activeInHierarchy) return false;
			bool any = EngineLoop.Send(this, methodName, parameter);
			foreach (Transform ch in m_transform.m_children.ToArray()) any |= ch.m_gameObject.Broadcast(methodName, parameter);
			return any;
		}

		// ---- finding ----
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (name.Contains("/"))
			{
				bool rooted = name[0] == '/';
				string path = rooted ? name.Substring(1) : name;
				int slash = path.IndexOf('/');
				string first = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject g in AllActive())
				{
					if (g.name != first || (rooted && g.m_transform.m_parent != null)) continue;
					if (slash < 0) return g;
					Transform t = g.m_transform.Find(path.Substring(slash + 1));
					if (t != null && t.m_gameObject.activeInHierarchy) return t.m_gameObject;
				}
				return null;
			}
			foreach (GameObject g in AllActive()) if (g.name == name) return g;
			return null;
		}
		static List<GameObject> AllActive()
		{
			List<GameObject> l = new List<GameObject>();
			foreach (GameObject r in EngineLoop.Roots()) r.AddActive(l);
			return l;
		}
		void AddActive(List<GameObject> l)
		{
			if (!activeInHierarchy) return;
			l.Add(this);
			foreach (Transform ch in m_transform.m_children) ch.m_gameObject.AddActive(l);
		}
	}

	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}
