// A stand-in for the Unity engine (not Unity itself): the frame loop that drives the scene. Stand-in only:
// a start program or a test calls EngineLoop.RunFrame()/RunFrames(n) to run the game frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		/// <summary>Seconds that one RunFrame advances the clock by.</summary>
		public static float frameTime = 1f / 60f;

		static readonly List<GameObject> s_roots = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> s_pendingStart = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly HashSet<GameObject> s_kept = new HashSet<GameObject>();
		static readonly List<Action> s_nextFrame = new List<Action>();
		static readonly Dictionary<(Type, string, int, Type), MethodInfo> s_methods = new Dictionary<(Type, string, int, Type), MethodInfo>();

		sealed class InvokeEntry { public MonoBehaviour owner; public string name; public float time; public float rate; }

		public static void RunFrames(int n) { for (int i = 0; i < n; i++) RunFrame(); }

		public static void RunFrame()
		{
			// The clock always advances by the fixed frameTime, while in Unity Time.deltaTime
			// follows the real time each frame takes.
			Time.Advance(frameTime);
			Action[] pending = s_nextFrame.ToArray();
			s_nextFrame.Clear();
			foreach (Action a in pending) Guard(a);
			RunStarts();
			// FixedUpdate runs exactly once per RunFrame in this stub, while Unity runs it on its
			// own fixed timestep, so zero or several times in one rendered frame.
			foreach (MonoBehaviour mb in Snapshot()) if (Runnable(mb)) Call(mb, "FixedUpdate");
			Physics.StepTriggers();
			StepCoroutines(1);
			RunStarts();
			foreach (MonoBehaviour mb in Snapshot()) if (Runnable(mb)) Call(mb, "Update");
			RunInvokes();
			StepCoroutines(0);
			foreach (MonoBehaviour mb in Snapshot()) if (Runnable(mb)) Call(mb, "LateUpdate");
			StepCoroutines(2);
			ProcessDestroys();
			Input.EndFrame();
		}

		/// <summary>Runs an action at the start of the next frame (used for scene loads).</summary>
		internal static void NextFrame(Action a) { s_nextFrame.Add(a); }

		static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e); }
		}

		static MonoBehaviour[] Snapshot() { return s_behaviours.ToArray(); }
		static bool Runnable(MonoBehaviour mb) { return !mb.m_destroyed && mb.m_started && mb.enabled && mb.m_gameObject.activeInHierarchy; }

		static void RunStarts()
		{
			while (s_pendingStart.Count > 0)
			{
				MonoBehaviour[] list = s_pendingStart.ToArray();
				s_pendingStart.Clear();
				foreach (MonoBehaviour mb in list)
				{
					mb.m_startQueued = false;
					if (mb.m_destroyed || mb.m_started || !mb.isActiveAndEnabled) continue;
					mb.m_started = true;
					Call(mb, "Start");
				}
			}
		}

		// ---- scene roots ----
		internal static void AddRoot(GameObject g) { if (!s_roots.Contains(g)) s_roots.Add(g); }
		internal static void RemoveRoot(GameObject g) { s_roots.Remove(g); }
		internal static int RootIndex(GameObject g) { return s_roots.IndexOf(g); }
		internal static GameObject[] Roots() { return s_roots.ToArray(); }
		internal static void KeepOnLoad(Object target)
		{
			GameObject g = target as GameObject ?? (target as Component)?.m_gameObject;
			if (g != null) s_kept.Add(g.transform.root.m_gameObject);
		}
		/// <summary>Destroys every root object not kept by DontDestroyOnLoad (a non-additive scene load).</summary>
		internal static void UnloadScene()
		{
			foreach (GameObject g in s_roots.ToArray())
				if (!s_kept.Contains(g)) DestroyNow(g);
		}

		// ---- activation ----
		internal static void OnComponentAdded(Component c)
		{
			if (c is MonoBehaviour mb) s_behaviours.Add(mb);
			if (c is Behaviour b && c.m_gameObject.activeInHierarchy) Activate(b);
		}
		internal static void Register(MonoBehaviour mb) { s_behaviours.Add(mb); }
		/// <summary>A prefab's placeholder (an asset: never awake, run or found) leaves the scene's lists, so that the frames
		/// and the finds do not walk the prefabs loaded so far.</summary>
		internal static void Release(GameObject asset)
		{
			HashSet<MonoBehaviour> gone = new HashSet<MonoBehaviour>();
			Release(asset, gone);
			s_behaviours.RemoveAll(gone.Contains);
		}
		static void Release(GameObject g, HashSet<MonoBehaviour> gone)
		{
			g.Unlist();
			foreach (Component c in g.m_components)
			{
				c.Unlist();
				if (c is MonoBehaviour mb) gone.Add(mb);
			}
			foreach (Transform ch in g.m_transform.m_children) Release(ch.m_gameObject, gone);
		}

		static void Activate(Behaviour b)
		{
			if (!b.m_awoken)
			{
				b.m_awoken = true;
				if (b is MonoBehaviour mb) Call(mb, "Awake");
			}
			if (b.enabled && !b.m_destroyed && b.m_gameObject.activeInHierarchy) OnBehaviourEnabled(b);
		}

		internal static void Propagate(GameObject go, bool now)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				if (c.m_destroyed || !(c is Behaviour b)) continue;
				if (now) { if (go.activeInHierarchy) Activate(b); }
				else if (b.m_awoken && b.enabled)
				{
					OnBehaviourDisabled(b);
					if (b is MonoBehaviour mb) StopCoroutines(mb, x => true);
				}
				else if (b is MonoBehaviour mb2) StopCoroutines(mb2, x => true);
			}
			foreach (Transform ch in go.m_transform.m_children.ToArray())
				if (ch.m_gameObject.activeSelf && !ch.m_destroyed) Propagate(ch.m_gameObject, now);
		}

		internal static void OnBehaviourEnabled(Behaviour b)
		{
			if (!(b is MonoBehaviour mb)) return;
			Call(mb, "OnEnable");
			if (!mb.m_started && !mb.m_startQueued && !mb.m_destroyed) { mb.m_startQueued = true; s_pendingStart.Add(mb); }
		}
		internal static void OnBehaviourDisabled(Behaviour b)
		{
			if (b is MonoBehaviour mb) Call(mb, "OnDisable");
		}

		// ---- destroying ----
		internal static void ScheduleDestroy(Object obj, float t)
		{
			s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, t)));
		}
		static void ProcessDestroys()
		{
			float now = Time.time;
			for (int pass = 0; pass < 8 && s_destroyQueue.Count > 0; pass++)
			{
				List<Object> due = new List<Object>();
				s_destroyQueue.RemoveAll(kv => { if (kv.Value <= now) { due.Add(kv.Key); return true; } return false; });
				if (due.Count == 0) break;
				foreach (Object o in due) if (Object.Alive(o)) DestroyNow(o);
			}
		}
		internal static void DestroyNow(Object obj)
		{
			if (obj is GameObject g) DestroyGameObject(g);
			else if (obj is Transform t) Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead: " + t.name);
			else if (obj is Component c) DestroyComponent(c, true);
			else obj.OnDestroyObject();
		}
		static void DestroyGameObject(GameObject g)
		{
			if (g.m_destroyed) return;
			if (g.activeInHierarchy) Propagate(g, false);
			Transform tr = g.m_transform;
			if (tr.m_parent != null) tr.m_parent.m_children.Remove(tr); else s_roots.Remove(g);
			s_kept.Remove(g);
			MarkDestroyed(g);
		}
		static void MarkDestroyed(GameObject g)
		{
			foreach (Component c in g.m_components.ToArray()) if (!(c is Transform)) DestroyComponent(c, false);
			foreach (Transform ch in g.m_transform.m_children.ToArray()) MarkDestroyed(ch.m_gameObject);
			g.m_transform.OnDestroyObject();
			g.OnDestroyObject();
		}
		static void DestroyComponent(Component c, bool remove)
		{
			if (c.m_destroyed) return;
			if (c is Behaviour b)
			{
				if (remove && b.m_awoken && b.enabled && c.m_gameObject.activeInHierarchy) OnBehaviourDisabled(b);
				if (b.m_awoken && c is MonoBehaviour mb0) Call(mb0, "OnDestroy");
			}
			if (c is MonoBehaviour mb)
			{
				StopCoroutines(mb, x => true);
				CancelInvoke(mb, null);
				s_behaviours.Remove(mb);
			}
			if (remove) c.m_gameObject.m_components.Remove(c);
			c.OnDestroyObject();
		}

		// ---- messages by reflection ----
		internal static MethodInfo FindMethod(Type type, string name, int argCount) { return FindMethod(type, name, argCount, typeof(MonoBehaviour)); }
		internal static MethodInfo FindMethod(Type type, string name, int argCount, Type stopAt)
		{
			(Type, string, int, Type) key = (type, name, argCount, stopAt);
			if (s_methods.TryGetValue(key, out MethodInfo found)) return found;
			found = null;
			for (Type t = type; t != null && t != stopAt && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n == argCount || (argCount < 0 && n <= 1)) { found = m; break; }
				}
			}
			s_methods[key] = found;
			return found;
		}

		/// <summary>Calls a parameterless message (Awake, Update, ...); an IEnumerator result runs as a coroutine.</summary>
		internal static void Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, 0);
			if (m == null) return;
			object r = Invoke(mb, m, null);
			// Any message that returns an IEnumerator, Update included, is run here as a
			// coroutine, while Unity accepts only some messages as coroutines, Start among them,
			// and reports an error for Update.
			if (r is IEnumerator e && !mb.m_destroyed) StartCoroutine(mb, e, null);
		}

		static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try { return m.Invoke(mb, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}

		/// <summary>Calls a method by name with zero or one argument; returns its result.</summary>
		internal static object CallByName(MonoBehaviour mb, string name, object value, bool logMissing)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, -1);
			if (m == null)
			{
				if (logMissing) Debug.LogError("Method " + name + " not found on " + mb.GetType().Name);
				return null;
			}
			return Invoke(mb, m, m.GetParameters().Length == 1 ? new object[] { value } : null);
		}

		internal static bool Send(GameObject go, string name, object value)
		{
			bool any = false;
			foreach (Component c in go.m_components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.m_destroyed) continue;
				MethodInfo m = FindMethod(mb.GetType(), name, -1);
				if (m == null) continue;
				any = true;
				object r = Invoke(mb, m, m.GetParameters().Length == 1 ? new object[] { value } : null);
				if (r is IEnumerator e && !mb.m_destroyed && go.activeInHierarchy) StartCoroutine(mb, e, null);
			}
			return any;
		}

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name);
				if (t != null) return t;
			}
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types) if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t)) return t;
			}
			return null;
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (mb.m_destroyed || !mb.m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { m_owner = mb, m_routine = routine, m_methodName = methodName };
			co.m_stack.Push(routine);
			s_coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> match)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
				if (co.m_owner == (object)mb && match(co)) Finish(co);
		}
		static void Finish(Coroutine co) { co.m_done = true; co.m_stack.Clear(); s_coroutines.Remove(co); }

		static void Step(Coroutine co)
		{
			while (!co.m_done)
			{
				if (co.m_stack.Count == 0) { Finish(co); return; }
				IEnumerator top = co.m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Finish(co); return; }
				if (co.m_done) return;
				if (!more) { co.m_stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { co.m_stack.Push(nested); continue; }
				if (y is WaitForSeconds w) y = new TimeWait { until = Time.time + w.m_seconds };
				co.m_wait = y;
				co.m_waitFrame = Time.frameCount;
				return;
			}
		}
		sealed class TimeWait { public float until; }

		// phase 0: after Update, 1: after FixedUpdate, 2: end of frame
		static void StepCoroutines(int phase)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_done) continue;
				if (co.m_owner.m_destroyed) { Finish(co); continue; }
				object w = co.m_wait;
				bool ready;
				if (w is WaitForFixedUpdate) ready = phase == 1;
				else if (w is WaitForEndOfFrame) ready = phase == 2;
				else if (phase != 0) ready = false;
				else if (w is TimeWait tw) ready = Time.time >= tw.until && Time.frameCount > co.m_waitFrame;
				else if (w is Coroutine other) ready = other.m_done;
				else if (w is IAwaitable a) ready = a.IsReady;
				else ready = Time.frameCount > co.m_waitFrame;
				if (ready) Step(co);
			}
		}

		// ---- Invoke ----
		internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate)
		{
			s_invokes.Add(new InvokeEntry { owner = mb, name = name, time = Time.time + Math.Max(0f, time), rate = rate });
		}
		internal static void CancelInvoke(MonoBehaviour mb, string name)
		{
			s_invokes.RemoveAll(e => e.owner == (object)mb && (name == null || e.name == name));
		}
		internal static bool IsInvoking(MonoBehaviour mb, string name)
		{
			return s_invokes.Exists(e => e.owner == (object)mb && (name == null || e.name == name));
		}
		static void RunInvokes()
		{
			foreach (InvokeEntry e in s_invokes.ToArray())
			{
				if (!s_invokes.Contains(e) || Time.time < e.time) continue;
				if (e.owner.m_destroyed) { s_invokes.Remove(e); continue; }
				if (e.rate > 0f) e.time += e.rate; else s_invokes.Remove(e);
				CallByName(e.owner, e.name, null, true);
			}
		}
	}
}
