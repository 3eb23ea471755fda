// A stand-in for the Unity engine (not Unity itself): colliders and rigid bodies hold their shapes and
// settings; Physics answers ray and shape queries from the colliders' world bounds. No simulation runs: once a
// frame a trigger that starts, keeps or stops overlapping another collider (one of the two with a rigid body or a
// character controller) sends OnTriggerEnter / Stay / Exit to both objects, as Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
		public float dynamicFriction { get; set; } = 0.6f;
		public float staticFriction { get; set; } = 0.6f;
		public float bounciness { get; set; }
	}

	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger { get; set; }
		public PhysicMaterial sharedMaterial { get; set; }
		/// <summary>
		/// This returns the shared material itself and creates one only when none is set. Unity
		/// hands back a copy for this collider, so edits here also change every collider that
		/// shares the material.
		/// </summary>
		public PhysicMaterial material { get { return sharedMaterial ?? (sharedMaterial = new PhysicMaterial()); } set { sharedMaterial = value; } }
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		// 形の局所的な箱 (部品ごと)
		internal virtual Bounds LocalBounds() { return new Bounds(); }

		public Bounds bounds
		{
			get
			{
				Transform t = transform;
				return t != null ? Renderer.TransformBounds(LocalBounds(), t.localToWorldMatrix) : new Bounds();
			}
		}

		internal bool Live { get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy; } }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			return Physics.HitBounds(this, ray, maxDistance, 0f, out hitInfo);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override Bounds LocalBounds() { return new Bounds(center, size); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		/// <summary>
		/// The sphere is treated as the cube around it, so rays and overlaps near its corners hit
		/// here even though they would miss the sphere in Unity. Capsule, mesh and character shapes
		/// are boxed the same way.
		/// </summary>
		internal override Bounds LocalBounds() { return new Bounds(center, Vector3.one * (radius * 2f)); }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;
		internal override Bounds LocalBounds()
		{
			Vector3 size = Vector3.one * (radius * 2f);
			size[Mathf.Clamp(direction, 0, 2)] = Mathf.Max(height, radius * 2f);
			return new Bounds(center, size);
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		public bool convex { get; set; }
		internal override Bounds LocalBounds() { return sharedMesh != null ? sharedMesh.bounds : new Bounds(); }
	}

	[Flags]
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	// 移動は変換をそのまま動かす。ぶつかる相手は下だけ: 下へ動くと、真下にあるステージのコライダー (ユーザー層 8 以上の、
	// トリガーでもキャラクターでもないもの。当たらない層の組を除く) の上面に着いて止まる (接地)
	public class CharacterController : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public float slopeLimit { get; set; } = 45f;
		public float stepOffset { get; set; } = 0.3f;
		public bool isGrounded { get; private set; }
		public Vector3 velocity { get; private set; }

		internal override Bounds LocalBounds() { return new Bounds(center, new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f)); }

		/// <summary>
		/// Only downward motion is checked. Sideways and upward motion passes through colliders,
		/// and slopeLimit and stepOffset are unused, whereas Unity blocks and slides the controller
		/// in every direction.
		/// </summary>
		public CollisionFlags Move(Vector3 motion)
		{
			CollisionFlags flags = CollisionFlags.None;
			isGrounded = false;
			if (motion.y < 0f)
			{
				Bounds me = bounds;
				Ray down = new Ray(new Vector3(me.center.x + motion.x, me.min.y, me.center.z + motion.z), Vector3.down);
				foreach (Object o in FindObjectsOfType(typeof(Collider)))
				{
					Collider c = (Collider)o;
					RaycastHit hit;
					if (c.isTrigger || !c.Live || c is CharacterController || c.gameObject.layer < 8 || Physics.GetIgnoreLayerCollision(gameObject.layer, c.gameObject.layer)) continue;
					if (Physics.HitBounds(c, down, -motion.y, 0f, out hit))
					{
						motion.y = -hit.distance;
						flags = CollisionFlags.Below;
						isGrounded = true;
					}
				}
			}
			transform.position += motion;
			float dt = Time.deltaTime;
			velocity = dt > 0f ? motion / dt : Vector3.zero;
			return flags;
		}

		public bool SimpleMove(Vector3 speed)
		{
			// The y speed is dropped and no gravity is added, so the controller never falls. With
			// no downward motion, Move leaves isGrounded false. Unity applies gravity in
			// SimpleMove.
			Move(new Vector3(speed.x, 0f, speed.z) * Time.deltaTime);
			return isGrounded;
		}
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
		FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	public class Rigidbody : Component
	{
		bool m_Sleeping;

		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public RigidbodyConstraints constraints { get; set; }
		public float mass { get; set; } = 1f;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }

		// 力は速度の変化として持つ (動かす物理計算はない)
		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			float m = mass > 0f ? mass : 1f;
			switch (mode)
			{
				case ForceMode.Force: velocity += force / m * Time.fixedDeltaTime; break;
				case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: velocity += force / m; break;
				default: velocity += force; break;
			}
		}

		/// <summary>
		/// This moves the transform at once. Unity moves the body during the next physics step.
		/// </summary>
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
		public void WakeUp() { m_Sleeping = false; }
		public void Sleep() { m_Sleeping = true; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Collider otherCollider { get; internal set; }
	}

	public class Collision
	{
		public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
		public Collider collider { get; internal set; }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
	}

	public class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = -1;

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		static readonly HashSet<long> s_IgnoredPairs = new HashSet<long>();
		static readonly bool[] s_IgnoredLayers = new bool[32 * 32];

		public static void IgnoreCollision(Collider collider1, Collider collider2) { IgnoreCollision(collider1, collider2, true); }
		/// <summary>
		/// The pair is stored under one key with the smaller ID in the high half. Nothing in this
		/// stub reads the set, so trigger messages still pass between the pair, whereas in Unity
		/// the pair stops colliding and triggering.
		/// </summary>
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
		{
			if (collider1 == null || collider2 == null) return;
			int a = collider1.GetInstanceID(), b = collider2.GetInstanceID();
			long key = a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a;
			if (ignore) s_IgnoredPairs.Add(key); else s_IgnoredPairs.Remove(key);
		}
		public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31) return;
			s_IgnoredLayers[layer1 * 32 + layer2] = ignore;
			s_IgnoredLayers[layer2 * 32 + layer1] = ignore;
		}
		static HashSet<KeyValuePair<Collider, Collider>> s_Triggering = new HashSet<KeyValuePair<Collider, Collider>>();

		// 1フレーム分のトリガー: 重なり始め・重なり中・離れたを両方のオブジェクトへ知らせる
		internal static void StepTriggers()
		{
			List<Collider> all = new List<Collider>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider))) if (((Collider)o).Live) all.Add((Collider)o);
			HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
			foreach (Collider t in all)
			{
				if (!t.isTrigger) continue;
				foreach (Collider c in all)
				{
					if (c.gameObject == t.gameObject || (c.isTrigger && now.Contains(new KeyValuePair<Collider, Collider>(c, t)))) continue;
					if (t.attachedRigidbody == null && c.attachedRigidbody == null && !(c is CharacterController)) continue;
					if (GetIgnoreLayerCollision(t.gameObject.layer, c.gameObject.layer) || !t.bounds.Intersects(c.bounds)) continue;
					now.Add(new KeyValuePair<Collider, Collider>(t, c));
				}
			}
			HashSet<KeyValuePair<Collider, Collider>> was = s_Triggering;
			s_Triggering = now;
			foreach (KeyValuePair<Collider, Collider> pair in now) Tell(pair, was.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach (KeyValuePair<Collider, Collider> pair in was) if (!now.Contains(pair) && pair.Key && pair.Value) Tell(pair, "OnTriggerExit");
		}

		static void Tell(KeyValuePair<Collider, Collider> pair, string message)
		{
			if (pair.Key && pair.Value) pair.Key.gameObject.SendMessage(message, pair.Value, SendMessageOptions.DontRequireReceiver);
			if (pair.Key && pair.Value) pair.Value.gameObject.SendMessage(message, pair.Key, SendMessageOptions.DontRequireReceiver);
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2)
		{
			return layer1 >= 0 && layer1 <= 31 && layer2 >= 0 && layer2 <= 31 && s_IgnoredLayers[layer1 * 32 + layer2];
		}

		static IEnumerable<Collider> Colliders(int layerMask)
		{
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = (Collider)o;
				if (c.Live && (layerMask & (1 << c.gameObject.layer)) != 0) yield return c;
			}
		}

		internal static bool HitBounds(Collider c, Ray ray, float maxDistance, float radius, out RaycastHit hit)
		{ return HitBounds(c, ray, maxDistance, radius, Vector3.zero, out hit); }

		// 光線 (半径 radius の球、またはその球を線分 span に沿って伸ばしたカプセルで太らせる) と境界箱の交差
		internal static bool HitBounds(Collider c, Ray ray, float maxDistance, float radius, Vector3 span, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Bounds b = c.bounds;
			if (radius > 0f) b.Expand(radius * 2f);
			b.extents += new Vector3(Math.Abs(span.x), Math.Abs(span.y), Math.Abs(span.z)) * 0.5f;
			float d;
			if (!b.IntersectRay(ray, out d) || d > maxDistance) return false;
			Vector3 p = ray.GetPoint(d);
			// 当たった面の法線: 箱の中心から見て一番外側の軸
			Vector3 rel = p - b.center, e = b.extents, n = Vector3.zero;
			float best = -1f;
			for (int i = 0; i < 3; i++)
			{
				float r = e[i] > 0f ? Math.Abs(rel[i]) / e[i] : 0f;
				if (r > best) { best = r; n = Vector3.zero; n[i] = rel[i] >= 0f ? 1f : -1f; }
			}
			// A ray or sphere that starts inside the box hits at distance 0, with the normal
			// pointing back along the ray. Unity does not report colliders that contain the ray
			// origin or that the sphere already overlaps at its start.
			if (d == 0f) n = -ray.direction;
			hit.point = p - n * (radius + Math.Abs(Vector3.Dot(span, n)) * 0.5f);
			hit.normal = n;
			hit.distance = d;
			hit.collider = c;
			return true;
		}

		static RaycastHit[] CastAll(Ray ray, float radius, float maxDistance, int layerMask) { return CastAll(ray, radius, Vector3.zero, maxDistance, layerMask); }
		static RaycastHit[] CastAll(Ray ray, float radius, Vector3 span, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Colliders(layerMask))
			{
				RaycastHit h;
				if (HitBounds(c, ray, maxDistance, radius, span, out h)) hits.Add(h);
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		static bool CastFirst(Ray ray, float radius, float maxDistance, int layerMask, out RaycastHit hitInfo)
		{
			RaycastHit[] hits = CastAll(ray, radius, maxDistance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction)
		{ RaycastHit h; return CastFirst(new Ray(origin, direction), 0f, Mathf.Infinity, DefaultRaycastLayers, out h); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
		{ RaycastHit h; return CastFirst(new Ray(origin, direction), 0f, maxDistance, DefaultRaycastLayers, out h); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{ RaycastHit h; return CastFirst(new Ray(origin, direction), 0f, maxDistance, layerMask, out h); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
		{ return CastFirst(new Ray(origin, direction), 0f, Mathf.Infinity, DefaultRaycastLayers, out hitInfo); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{ return CastFirst(new Ray(origin, direction), 0f, maxDistance, DefaultRaycastLayers, out hitInfo); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{ return CastFirst(new Ray(origin, direction), 0f, maxDistance, layerMask, out hitInfo); }
		public static bool Raycast(Ray ray)
		{ RaycastHit h; return CastFirst(ray, 0f, Mathf.Infinity, DefaultRaycastLayers, out h); }
		public static bool Raycast(Ray ray, float maxDistance)
		{ RaycastHit h; return CastFirst(ray, 0f, maxDistance, DefaultRaycastLayers, out h); }
		public static bool Raycast(Ray ray, float maxDistance, int layerMask)
		{ RaycastHit h; return CastFirst(ray, 0f, maxDistance, layerMask, out h); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{ return CastFirst(ray, 0f, Mathf.Infinity, DefaultRaycastLayers, out hitInfo); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{ return CastFirst(ray, 0f, maxDistance, DefaultRaycastLayers, out hitInfo); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{ return CastFirst(ray, 0f, maxDistance, layerMask, out hitInfo); }

		public static RaycastHit[] RaycastAll(Ray ray) { return CastAll(ray, 0f, Mathf.Infinity, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return CastAll(ray, 0f, maxDistance, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) { return CastAll(ray, 0f, maxDistance, layerMask); }
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{ return CastAll(new Ray(origin, direction), 0f, maxDistance, layerMask); }

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
		{ return CastFirst(new Ray(start, end - start), 0f, (end - start).magnitude, layerMask, out hitInfo); }
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
		{ RaycastHit h; return Linecast(start, end, out h, layerMask); }

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{ return CastFirst(new Ray(origin, direction), radius, maxDistance, layerMask, out hitInfo); }
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{ return CastFirst(ray, radius, maxDistance, layerMask, out hitInfo); }
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance)
		{ return CastAll(new Ray(origin, direction), radius, maxDistance, DefaultRaycastLayers); }
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
		{ return CastAll(new Ray(origin, direction), radius, maxDistance, layerMask); }
		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance, int layerMask)
		{ return CastAll(ray, radius, maxDistance, layerMask); }

		// カプセル (point1-point2 の線分を radius で太らせたもの) を direction へ動かして最初に当たるもの
		public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			// The capsule becomes a box, grown by the radius and by half the span on each axis.
			// Unity sweeps the exact capsule.
			RaycastHit[] hits = CastAll(new Ray((point1 + point2) * 0.5f, direction), radius, point2 - point1, maxDistance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, AllLayers); }
		/// <summary>
		/// This tests the distance to each collider's world bounds box rather than its shape as
		/// Unity does, so a sphere near a box corner may be reported.
		/// </summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Colliders(layerMask))
				if ((c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius) list.Add(c);
			return list.ToArray();
		}
		public static bool CheckSphere(Vector3 position, float radius) { return CheckSphere(position, radius, DefaultRaycastLayers); }
		public static bool CheckSphere(Vector3 position, float radius, int layerMask) { return OverlapSphere(position, radius, layerMask).Length > 0; }

		// カプセル = 線分 start-end を半径で太らせたもの
		public static bool CheckCapsule(Vector3 start, Vector3 end, float radius) { return CheckCapsule(start, end, radius, DefaultRaycastLayers); }
		/// <summary>
		/// Each bounds box is grown by the radius and tested as a box, so corners count as hits
		/// where Unity's exact capsule would miss.
		/// </summary>
		public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask)
		{
			Vector3 d = end - start;
			float len = d.magnitude;
			foreach (Collider c in Colliders(layerMask))
			{
				Bounds b = c.bounds;
				b.Expand(radius * 2f);
				if (b.Contains(start)) return true;
				float t;
				if (len > 0f && b.IntersectRay(new Ray(start, d), out t) && t <= len) return true;
			}
			return false;
		}
	}
}
