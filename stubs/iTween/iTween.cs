// A stand-in for iTween, the tweening library (not its code): each tween is an iTween component on
// the GameObject that it drives. Its Update runs once a frame under the engine stand-in, eases the
// value from its start to its end over "time" seconds (after "delay"), calls the onstart/onupdate/
// oncomplete callbacks (a method name sent as a message, or a delegate) and then removes itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
		easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc, linear, spring,
		easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack,
		easeInElastic, easeOutElastic, easeInOutElastic, punch
	}

	public enum LoopType { none, loop, pingPong }

	public delegate void OnUpdateDelegate(float value);

	enum Kind { Move, Scale, Rotate, RotateAdd, RotateBy, Shake, ShakeRotation, Punch, Value, Color }

	// every tween not yet finished, for Stop() and ClearInvalidTweeens()
	static readonly List<iTween> s_tweens = new List<iTween>();

	public string id;
	public string _name;
	public bool isRunning;

	Hashtable m_args;
	Kind m_kind;
	bool m_from, m_local, m_unscaled, m_started, m_stopped, m_paused, m_reverse;
	float m_time, m_delay, m_elapsed;
	EaseType m_ease;
	LoopType m_loop;
	object m_start, m_end, m_value;
	Vector3[] m_path;

	// ---------------------------------------------------------------- starting tweens

	public static Hashtable Hash(params object[] args)
	{
		if (args.Length % 2 != 0)
		{
			Debug.LogError("iTween.Hash: an even number of arguments (name, value, ...) is needed.");
			return null;
		}
		Hashtable h = new Hashtable(args.Length / 2);
		// A repeated name overwrites the earlier value here, whereas iTween's Hash adds each pair
		// with Hashtable.Add, which throws on a repeated key.
		for (int i = 0; i < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void Init(GameObject target) { Launch(target, Hash("from", 0f, "to", 0f, "time", 0f), Kind.Value, false); }

	public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, false); }
	public static void MoveFrom(GameObject target, Vector3 position, float time) { MoveFrom(target, Hash("position", position, "time", time)); }
	public static void MoveFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, true); }

	public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale, false); }
	public static void ScaleFrom(GameObject target, Vector3 scale, float time) { ScaleFrom(target, Hash("scale", scale, "time", time)); }
	public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale, true); }

	public static void RotateTo(GameObject target, Vector3 rotation, float time) { RotateTo(target, Hash("rotation", rotation, "time", time)); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Rotate, false); }
	public static void RotateAdd(GameObject target, Vector3 amount, float time) { RotateAdd(target, Hash("amount", amount, "time", time)); }
	public static void RotateAdd(GameObject target, Hashtable args) { Launch(target, args, Kind.RotateAdd, false); }
	public static void RotateBy(GameObject target, Vector3 amount, float time) { RotateBy(target, Hash("amount", amount, "time", time)); }
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, Kind.RotateBy, false); }

	public static void ShakePosition(GameObject target, Vector3 amount, float time) { ShakePosition(target, Hash("amount", amount, "time", time)); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, Kind.Shake, false); }
	public static void ShakeRotation(GameObject target, Vector3 amount, float time) { ShakeRotation(target, Hash("amount", amount, "time", time)); }
	public static void ShakeRotation(GameObject target, Hashtable args) { Launch(target, args, Kind.ShakeRotation, false); }
	public static void PunchScale(GameObject target, Vector3 amount, float time) { PunchScale(target, Hash("amount", amount, "time", time)); }
	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, Kind.Punch, false); }

	/// <summary>
	/// iTween's ValueTo logs an error and starts no tween when "onupdate", "from" or "to" is
	/// missing. This stub launches the tween anyway. A missing or non-numeric "from" or "to" that
	/// is not one of the paired types eases as 0, so a ValueTo without "from" and "to" runs from 0
	/// to 0.
	/// </summary>
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value, false); }

	public static void ColorTo(GameObject target, Color color, float time) { ColorTo(target, Hash("color", color, "time", time)); }
	public static void ColorTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Color, false); }
	public static void ColorFrom(GameObject target, Color color, float time) { ColorFrom(target, Hash("color", color, "time", time)); }
	public static void ColorFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.Color, true); }

	static void Launch(GameObject target, Hashtable args, Kind kind, bool from)
	{
		if (target == null || args == null) return;
		Hashtable a = new Hashtable(args.Count);
		foreach (DictionaryEntry e in args) a[e.Key.ToString().ToLowerInvariant()] = e.Value;
		iTween t = target.AddComponent<iTween>();
		t.m_args = a;
		t.m_kind = kind;
		t.m_from = from;
		t.id = Guid.NewGuid().ToString("N");
		t._name = a["name"] as string;
		t.m_time = Num(a, "time", 1f);
		t.m_delay = Num(a, "delay", 0f);
		t.m_ease = Parse(a["easetype"], EaseType.easeOutExpo);
		t.m_loop = Parse(a["looptype"], LoopType.none);
		t.m_local = Flag(a, "islocal", kind == Kind.RotateAdd || kind == Kind.RotateBy);
		t.m_unscaled = Flag(a, "ignoretimescale", false);
		t.isRunning = true;
		s_tweens.Add(t);
	}

	// ---------------------------------------------------------------- stopping and asking

	public static void Stop()
	{
		foreach (iTween t in s_tweens.ToArray()) t.Dispose();
	}

	public static void Stop(GameObject target)
	{
		if (target == null) return;
		foreach (iTween t in target.GetComponents<iTween>()) t.Dispose();
	}

	public static void Stop(GameObject target, bool includechildren)
	{
		if (target == null) return;
		foreach (iTween t in includechildren ? target.GetComponentsInChildren<iTween>(true) : target.GetComponents<iTween>()) t.Dispose();
	}

	public static void StopByName(GameObject target, string name)
	{
		if (target == null) return;
		foreach (iTween t in target.GetComponents<iTween>()) if (!t.m_stopped && t._name == name) t.Dispose();
	}

	/// <summary>Stops the named tweens at their end values and runs their oncomplete.</summary>
	public static void StopAndCompleteByName(GameObject target, string name)
	{
		if (target == null) return;
		foreach (iTween t in target.GetComponents<iTween>()) if (!t.m_stopped && t._name == name) t.Complete();
	}

	public static bool IsRunningByName(GameObject target, string name)
	{
		if (target == null) return false;
		foreach (iTween t in target.GetComponents<iTween>()) if (!t.m_stopped && t._name == name) return true;
		return false;
	}

	public static void Pause(GameObject target)
	{
		if (target == null) return;
		foreach (iTween t in target.GetComponents<iTween>()) { t.m_paused = true; t.isRunning = false; }
	}

	/// <summary>Forgets the tweens whose component or GameObject was destroyed.</summary>
	public static void ClearInvalidTweeens()
	{
		s_tweens.RemoveAll(t => t == null || t.m_stopped);
	}

	// ---------------------------------------------------------------- running

	void Update()
	{
		if (m_stopped || m_paused) return;
		float dt = m_unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!m_started)
		{
			m_delay -= dt;
			if (m_delay > 0f) return;
			Begin();
			if (m_stopped) return;
		}
		m_elapsed += dt;
		float p = m_time > 0f ? Mathf.Clamp01(m_elapsed / m_time) : 1f;
		Apply(m_reverse ? 1f - p : p);
		Callback("onupdate");
		if (p < 1f) return;
		if (m_loop == LoopType.none) { Finish(); return; }
		m_elapsed = 0f;
		if (m_loop == LoopType.pingPong) m_reverse = !m_reverse;
		Callback("oncomplete");
	}

	void OnDestroy()
	{
		m_stopped = true;
		isRunning = false;
		s_tweens.Remove(this);
	}

	void Dispose()
	{
		if (m_stopped) return;
		m_stopped = true;
		isRunning = false;
		s_tweens.Remove(this);
		Destroy(this);
	}

	void Finish()
	{
		Dispose();
		Callback("oncomplete");
	}

	void Complete()
	{
		if (!m_started) Begin();
		if (m_stopped) return;
		Apply(m_loop == LoopType.pingPong && m_reverse ? 0f : 1f);
		Finish();
	}

	/// <summary>Takes the start and end values once the delay is over, as the object stands then.</summary>
	void Begin()
	{
		m_started = true;
		// a newer tween of the same kind takes over the object from an older one
		foreach (iTween t in GetComponents<iTween>())
			if (t != this && t.m_started && !t.m_stopped && t.m_kind == m_kind && m_kind != Kind.Value) t.Dispose();

		Hashtable a = m_args;
		Transform tr = transform;
		switch (m_kind)
		{
			case Kind.Move:
			{
				Vector3 cur = m_local ? tr.localPosition : tr.position;
				if (a["path"] is IList list && list.Count > 0)
				{
					List<Vector3> pts = new List<Vector3>();
					if (Flag(a, "movetopath", true)) pts.Add(cur);
					foreach (object o in list) pts.Add(o is Transform pt ? (m_local ? pt.localPosition : pt.position) : (Vector3)o);
					m_path = pts.ToArray();
					if (m_from) Array.Reverse(m_path);
					m_start = m_path[0];
					m_end = m_path[m_path.Length - 1];
				}
				else SetEnds(cur, Target(a, "position", cur, m_local));
				break;
			}
			case Kind.Scale:
			{
				Vector3 cur = tr.localScale;
				SetEnds(cur, Target(a, "scale", cur, true));
				break;
			}
			case Kind.Rotate:
			{
				Vector3 cur = m_local ? tr.localEulerAngles : tr.eulerAngles;
				Vector3 to = Target(a, "rotation", cur, m_local);
				// the short way round on each axis
				to = new Vector3(cur.x + Mathf.DeltaAngle(cur.x, to.x), cur.y + Mathf.DeltaAngle(cur.y, to.y), cur.z + Mathf.DeltaAngle(cur.z, to.z));
				SetEnds(cur, to);
				break;
			}
			case Kind.RotateAdd:
			case Kind.RotateBy:
			{
				Vector3 cur = m_local ? tr.localEulerAngles : tr.eulerAngles;
				Vector3 amount = Amount(a);
				if (m_kind == Kind.RotateBy) amount *= 360f;
				SetEnds(cur, cur + amount);
				break;
			}
			case Kind.Shake:
				m_start = m_local ? tr.localPosition : tr.position;
				m_end = Amount(a);
				break;
			case Kind.ShakeRotation:
				m_start = m_local ? tr.localEulerAngles : tr.eulerAngles;
				m_end = Amount(a);
				break;
			case Kind.Punch:
				m_start = tr.localScale;
				m_end = Amount(a);
				break;
			case Kind.Value:
				m_start = Plain(a["from"]);
				m_end = Plain(a["to"]);
				break;
			case Kind.Color:
			{
				Renderer[] rs = Renderers();
				Color cur = rs.Length > 0 && rs[0].material != null ? rs[0].material.color : Color.white;
				Color to = a["color"] is Color ac ? ac : cur;
				to = new Color(Num(a, "r", to.r), Num(a, "g", to.g), Num(a, "b", to.b), Num(a, "a", to.a));
				if (m_from) { m_start = to; m_end = cur; } else { m_start = cur; m_end = to; }
				break;
			}
		}
		if (a.Contains("speed"))
		{
			float speed = Num(a, "speed", 0f);
			if (speed > 0f) m_time = Distance() / speed;
		}
		if (m_from) Apply(0f);
		else m_value = m_start;
		Callback("onstart");
	}

	void SetEnds(Vector3 cur, Vector3 given)
	{
		if (m_from) { m_start = given; m_end = cur; }
		else { m_start = cur; m_end = given; }
	}

	float Distance()
	{
		if (m_path != null)
		{
			float d = 0f;
			for (int i = 1; i < m_path.Length; i++) d += Vector3.Distance(m_path[i - 1], m_path[i]);
			return d;
		}
		if (m_start is Vector3 s && m_end is Vector3 e) return Vector3.Distance(s, e);
		if (m_start is float fs && m_end is float fe) return Mathf.Abs(fe - fs);
		return 0f;
	}

	void Apply(float p)
	{
		Transform tr = transform;
		switch (m_kind)
		{
			case Kind.Move:
			{
				Vector3 v = m_path != null ? PathPoint(m_path, Ease(m_ease, 0f, 1f, p)) : EaseV((Vector3)m_start, (Vector3)m_end, p);
				if (m_local) tr.localPosition = v; else tr.position = v;
				m_value = v;
				break;
			}
			case Kind.Scale:
				tr.localScale = (Vector3)(m_value = EaseV((Vector3)m_start, (Vector3)m_end, p));
				break;
			case Kind.Rotate:
			case Kind.RotateAdd:
			case Kind.RotateBy:
			case Kind.ShakeRotation:
			{
				Vector3 e = m_kind == Kind.ShakeRotation ? Shaken(p) : EaseV((Vector3)m_start, (Vector3)m_end, p);
				if (m_local) tr.localEulerAngles = e; else tr.eulerAngles = e;
				m_value = e;
				break;
			}
			case Kind.Shake:
			{
				Vector3 v = Shaken(p);
				if (m_local) tr.localPosition = v; else tr.position = v;
				m_value = v;
				break;
			}
			case Kind.Punch:
				tr.localScale = (Vector3)(m_value = (Vector3)m_start + (Vector3)m_end * PunchCurve(p));
				break;
			case Kind.Value:
				m_value = EaseObject(m_start, m_end, p);
				break;
			case Kind.Color:
			{
				Color c = EaseColor((Color)m_start, (Color)m_end, p);
				foreach (Renderer r in Renderers()) if (r.material != null) r.material.color = c;
				m_value = c;
				break;
			}
		}
	}

	// the renderers whose material colour a colour tween sets ("includechildren", true by default)
	Renderer[] Renderers()
	{
		return Flag(m_args, "includechildren", true) ? GetComponentsInChildren<Renderer>() : GetComponents<Renderer>();
	}

	// a random offset within the amount that dies down to nothing at the end
	Vector3 Shaken(float p)
	{
		Vector3 s = (Vector3)m_start, amt = (Vector3)m_end;
		if (p >= 1f) return s;
		float k = 1f - p;
		return s + new Vector3(UnityEngine.Random.Range(-amt.x, amt.x), UnityEngine.Random.Range(-amt.y, amt.y), UnityEngine.Random.Range(-amt.z, amt.z)) * k;
	}

	static float PunchCurve(float p)
	{
		if (p <= 0f || p >= 1f) return 0f;
		return Mathf.Sin(p * Mathf.PI * 6f) * (1f - p) * (1f - p);
	}

	Vector3 EaseV(Vector3 s, Vector3 e, float p)
	{
		return new Vector3(Ease(m_ease, s.x, e.x, p), Ease(m_ease, s.y, e.y, p), Ease(m_ease, s.z, e.z, p));
	}

	Color EaseColor(Color s, Color e, float p)
	{
		return new Color(Ease(m_ease, s.r, e.r, p), Ease(m_ease, s.g, e.g, p), Ease(m_ease, s.b, e.b, p), Ease(m_ease, s.a, e.a, p));
	}

	object EaseObject(object s, object e, float p)
	{
		if (s is Vector3 v1 && e is Vector3 v2) return EaseV(v1, v2, p);
		if (s is Vector2 w1 && e is Vector2 w2) return new Vector2(Ease(m_ease, w1.x, w2.x, p), Ease(m_ease, w1.y, w2.y, p));
		if (s is Color c1 && e is Color c2) return EaseColor(c1, c2, p);
		if (s is Rect r1 && e is Rect r2)
			return new Rect(Ease(m_ease, r1.x, r2.x, p), Ease(m_ease, r1.y, r2.y, p), Ease(m_ease, r1.width, r2.width, p), Ease(m_ease, r1.height, r2.height, p));
		return Ease(m_ease, s is float f1 ? f1 : 0f, e is float f2 ? f2 : 0f, p);
	}

	// Catmull-Rom curve through the points, its parameter spread evenly over the segments
	static Vector3 PathPoint(Vector3[] pts, float t)
	{
		int n = pts.Length - 1;
		if (n <= 0) return pts[0];
		float f = Mathf.Clamp01(t) * n;
		int i = Mathf.Min((int)f, n - 1);
		float u = f - i;
		Vector3 p0 = pts[Mathf.Max(i - 1, 0)], p1 = pts[i], p2 = pts[i + 1], p3 = pts[Mathf.Min(i + 2, n)];
		return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u) + (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
	}

	// ---------------------------------------------------------------- callbacks

	void Callback(string key)
	{
		object cb = m_args[key];
		if (cb == null) return;
		object arg = m_args.Contains(key + "params") ? m_args[key + "params"] : m_value;
		try
		{
			if (cb is Delegate d)
			{
				ParameterInfo[] ps = d.GetType().GetMethod("Invoke").GetParameters();
				if (ps.Length == 0) d.DynamicInvoke();
				else d.DynamicInvoke(Arg(ps[0].ParameterType, arg));
			}
			else if (cb is string method)
			{
				object to = m_args[key + "target"];
				GameObject go = to as GameObject ?? (to as Component)?.gameObject ?? gameObject;
				if (go != null) go.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
			}
		}
		catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
	}

	static object Arg(Type type, object value)
	{
		if (value != null && type.IsInstanceOfType(value)) return value;
		if (value is IConvertible && type.IsPrimitive) return Convert.ChangeType(value, type);
		return type.IsValueType ? Activator.CreateInstance(type) : null;
	}

	// ---------------------------------------------------------------- arguments

	static float Num(Hashtable a, string key, float fallback)
	{
		object v = a[key];
		return v is IConvertible && !(v is string) && !(v is bool) ? Convert.ToSingle(v) : fallback;
	}

	static bool Flag(Hashtable a, string key, bool fallback)
	{
		return a[key] is bool b ? b : fallback;
	}

	static T Parse<T>(object v, T fallback) where T : struct
	{
		if (v is T t) return t;
		if (v is string s && Enum.TryParse(s, true, out T parsed)) return parsed;
		return fallback;
	}

	// numbers become floats, as the tween counts in floats
	static object Plain(object v)
	{
		return v is IConvertible && !(v is string) && !(v is bool) ? (object)Convert.ToSingle(v) : v;
	}

	// a Vector3 or Transform under the key, else the current value with its "x"/"y"/"z" given
	static Vector3 Target(Hashtable a, string key, Vector3 cur, bool local)
	{
		object v = a[key];
		if (v is Vector3 vec) return vec;
		if (v is Transform t)
			return key == "scale" ? t.localScale : key == "rotation" ? (local ? t.localEulerAngles : t.eulerAngles) : (local ? t.localPosition : t.position);
		return new Vector3(Num(a, "x", cur.x), Num(a, "y", cur.y), Num(a, "z", cur.z));
	}

	static Vector3 Amount(Hashtable a)
	{
		return a["amount"] is Vector3 v ? v : new Vector3(Num(a, "x", 0f), Num(a, "y", 0f), Num(a, "z", 0f));
	}

	// ---------------------------------------------------------------- easing curves (start, end, 0..1)

	static float Ease(EaseType type, float s, float e, float v)
	{
		switch (type)
		{
			case EaseType.easeInQuad: return easeInQuad(s, e, v);
			case EaseType.easeOutQuad: return easeOutQuad(s, e, v);
			case EaseType.easeInOutQuad: return easeInOutQuad(s, e, v);
			case EaseType.easeInCubic: return easeInCubic(s, e, v);
			case EaseType.easeOutCubic: return easeOutCubic(s, e, v);
			case EaseType.easeInOutCubic: return easeInOutCubic(s, e, v);
			case EaseType.easeInQuart: return easeInQuart(s, e, v);
			case EaseType.easeOutQuart: return easeOutQuart(s, e, v);
			case EaseType.easeInOutQuart: return easeInOutQuart(s, e, v);
			case EaseType.easeInQuint: return easeInQuint(s, e, v);
			case EaseType.easeOutQuint: return easeOutQuint(s, e, v);
			case EaseType.easeInOutQuint: return easeInOutQuint(s, e, v);
			case EaseType.easeInSine: return easeInSine(s, e, v);
			case EaseType.easeOutSine: return easeOutSine(s, e, v);
			case EaseType.easeInOutSine: return easeInOutSine(s, e, v);
			case EaseType.easeInExpo: return easeInExpo(s, e, v);
			case EaseType.easeOutExpo: return easeOutExpo(s, e, v);
			case EaseType.easeInOutExpo: return easeInOutExpo(s, e, v);
			case EaseType.easeInCirc: return easeInCirc(s, e, v);
			case EaseType.easeOutCirc: return easeOutCirc(s, e, v);
			case EaseType.easeInOutCirc: return easeInOutCirc(s, e, v);
			case EaseType.spring: return spring(s, e, v);
			case EaseType.easeInBounce: return easeInBounce(s, e, v);
			case EaseType.easeOutBounce: return easeOutBounce(s, e, v);
			case EaseType.easeInOutBounce: return easeInOutBounce(s, e, v);
			case EaseType.easeInBack: return easeInBack(s, e, v);
			case EaseType.easeOutBack: return easeOutBack(s, e, v);
			case EaseType.easeInOutBack: return easeInOutBack(s, e, v);
			case EaseType.easeInElastic: return easeInElastic(s, e, v);
			case EaseType.easeOutElastic: return easeOutElastic(s, e, v);
			case EaseType.easeInOutElastic: return easeInOutElastic(s, e, v);
			case EaseType.punch: return s + (e - s) * PunchCurve(v);
			default: return linear(s, e, v);
		}
	}

	// a curve f over 0..1 (f(0)=0, f(1)=1) laid between start and end
	static float Span(float s, float e, float f) { return s + (e - s) * f; }
	// the mirror and the two-halves forms of an ease-in curve
	static float Out(Func<float, float> inCurve, float v) { return 1f - inCurve(1f - v); }
	static float InOut(Func<float, float> inCurve, float v) { return v < 0.5f ? inCurve(v * 2f) * 0.5f : 1f - inCurve((1f - v) * 2f) * 0.5f; }

	static float Quad(float v) { return v * v; }
	static float Cubic(float v) { return v * v * v; }
	static float Quart(float v) { return v * v * v * v; }
	static float Quint(float v) { return v * v * v * v * v; }
	static float Sine(float v) { return 1f - Mathf.Cos(v * Mathf.PI * 0.5f); }
	static float Expo(float v) { return v <= 0f ? 0f : Mathf.Pow(2f, 10f * (v - 1f)); }
	static float Circ(float v) { return 1f - Mathf.Sqrt(Mathf.Max(0f, 1f - v * v)); }
	static float Back(float v) { const float k = 1.70158f; return v * v * ((k + 1f) * v - k); }
	static float BackInOut(float v) { const float k = 1.70158f * 1.525f; return v * v * ((k + 1f) * v - k); }
	static float Bounce(float v) { return 1f - BounceOut(1f - v); }
	static float BounceOut(float v)
	{
		const float n = 7.5625f, d = 2.75f;
		if (v < 1f / d) return n * v * v;
		if (v < 2f / d) { v -= 1.5f / d; return n * v * v + 0.75f; }
		if (v < 2.5f / d) { v -= 2.25f / d; return n * v * v + 0.9375f; }
		v -= 2.625f / d;
		return n * v * v + 0.984375f;
	}
	static float Elastic(float v)
	{
		if (v <= 0f || v >= 1f) return Mathf.Clamp01(v);
		const float period = 0.3f;
		return -Mathf.Pow(2f, 10f * (v - 1f)) * Mathf.Sin((v - 1f - period / 4f) * (2f * Mathf.PI) / period);
	}

	public static float linear(float start, float end, float value) { return Mathf.Lerp(start, end, value); }
	public static float spring(float start, float end, float value)
	{
		float v = Mathf.Clamp01(value);
		// Both ends still come out at start and end, but the shape between them is 1 - (1 - v)² ·
		// cos(2.5πv). That is not iTween's spring formula, which combines a sine with a power of
		// (1 - v), so values partway through a spring tween differ from iTween's.
		return Span(start, end, 1f - (1f - v) * (1f - v) * Mathf.Cos(v * Mathf.PI * 2.5f));
	}
	public static float easeInQuad(float start, float end, float value) { return Span(start, end, Quad(value)); }
	public static float easeOutQuad(float start, float end, float value) { return Span(start, end, Out(Quad, value)); }
	public static float easeInOutQuad(float start, float end, float value) { return Span(start, end, InOut(Quad, value)); }
	public static float easeInCubic(float start, float end, float value) { return Span(start, end, Cubic(value)); }
	public static float easeOutCubic(float start, float end, float value) { return Span(start, end, Out(Cubic, value)); }
	public static float easeInOutCubic(float start, float end, float value) { return Span(start, end, InOut(Cubic, value)); }
	public static float easeInQuart(float start, float end, float value) { return Span(start, end, Quart(value)); }
	public static float easeOutQuart(float start, float end, float value) { return Span(start, end, Out(Quart, value)); }
	public static float easeInOutQuart(float start, float end, float value) { return Span(start, end, InOut(Quart, value)); }
	public static float easeInQuint(float start, float end, float value) { return Span(start, end, Quint(value)); }
	public static float easeOutQuint(float start, float end, float value) { return Span(start, end, Out(Quint, value)); }
	public static float easeInOutQuint(float start, float end, float value) { return Span(start, end, InOut(Quint, value)); }
	public static float easeInSine(float start, float end, float value) { return Span(start, end, Sine(value)); }
	public static float easeOutSine(float start, float end, float value) { return Span(start, end, Out(Sine, value)); }
	public static float easeInOutSine(float start, float end, float value) { return Span(start, end, InOut(Sine, value)); }
	public static float easeInExpo(float start, float end, float value) { return Span(start, end, Expo(value)); }
	public static float easeOutExpo(float start, float end, float value) { return Span(start, end, Out(Expo, value)); }
	public static float easeInOutExpo(float start, float end, float value) { return Span(start, end, InOut(Expo, value)); }
	public static float easeInCirc(float start, float end, float value) { return Span(start, end, Circ(value)); }
	public static float easeOutCirc(float start, float end, float value) { return Span(start, end, Out(Circ, value)); }
	public static float easeInOutCirc(float start, float end, float value) { return Span(start, end, InOut(Circ, value)); }
	public static float easeInBounce(float start, float end, float value) { return Span(start, end, Bounce(value)); }
	public static float easeOutBounce(float start, float end, float value) { return Span(start, end, BounceOut(value)); }
	public static float easeInOutBounce(float start, float end, float value) { return Span(start, end, InOut(Bounce, value)); }
	public static float easeInBack(float start, float end, float value) { return Span(start, end, Back(value)); }
	public static float easeOutBack(float start, float end, float value) { return Span(start, end, Out(Back, value)); }
	public static float easeInOutBack(float start, float end, float value) { return Span(start, end, InOut(BackInOut, value)); }
	public static float easeInElastic(float start, float end, float value) { return Span(start, end, Elastic(value)); }
	public static float easeOutElastic(float start, float end, float value) { return Span(start, end, Out(Elastic, value)); }
	public static float easeInOutElastic(float start, float end, float value) { return Span(start, end, InOut(Elastic, value)); }
}
