// A stand-in for the Unity engine (not Unity itself): Transform, the parent/children tree and placement of a GameObject.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();

		internal Transform() { }

		public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
		public int childCount { get { return m_children.Count; } }
		public Transform GetChild(int index) { return m_children[index]; }
		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

		public void SetParent(Transform parent) { SetParent(parent, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_parent) return;
			for (Transform t = p; t != null; t = t.m_parent) if (t == this) return;
			GameObject go = m_gameObject;
			bool was = go.activeInHierarchy;
			BeforeReparent(worldPositionStays);
			if (m_parent != null) m_parent.m_children.Remove(this); else EngineLoop.RemoveRoot(go);
			m_parent = p;
			if (p != null) p.m_children.Add(this); else EngineLoop.AddRoot(go);
			AfterReparent(worldPositionStays);
			bool now = go.activeInHierarchy;
			if (was != now) EngineLoop.Propagate(go, now);
		}
		partial void BeforeReparent(bool worldPositionStays);
		partial void AfterReparent(bool worldPositionStays);


		// "a/b/c" のパスで子孫を探す (非アクティブも含む)
		public Transform Find(string n)
		{
			if (n == null) return null;
			Transform cur = this;
			foreach (string part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform c in cur.m_children) if (c.m_gameObject.name == part) { next = c; break; }
				if (next == null) return null;
				cur = next;
			}
			return cur;
		}
		public Transform FindChild(string n) { return Find(n); }

		public int GetSiblingIndex() { return m_parent != null ? m_parent.m_children.IndexOf(this) : EngineLoop.RootIndex(m_gameObject); }
		public void SetSiblingIndex(int index)
		{
			// Root objects stay where they are, even though GetSiblingIndex reports a root's place
			// through EngineLoop. In Unity, SetSiblingIndex on a root reorders it among the
			// scene's root objects.
			if (m_parent == null) return;
			List<Transform> l = m_parent.m_children;
			l.Remove(this);
			l.Insert(Math.Max(0, Math.Min(index, l.Count)), this);
		}
	}
}

namespace UnityEngine
{
	// 位置・回転・拡大 (ローカル値を持ち、ワールド値は親をたどって求める)
	public partial class Transform
	{
		Vector3 m_localPosition = Vector3.zero;
		Quaternion m_localRotation = Quaternion.identity;
		Vector3 m_localScale = Vector3.one;
		Vector3 m_savedPosition, m_savedScale;
		Quaternion m_savedRotation;

		/// <summary>
		/// This flag is set only by the three local setters below, which the world setters,
		/// Translate, Rotate and the reparent steps all go through. Moving a parent leaves its
		/// children's flags untouched, whereas Unity also raises the flag on children whose world
		/// pose changes.
		/// </summary>
		public bool hasChanged { get; set; }
		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; hasChanged = true; } }
		public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; hasChanged = true; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; hasChanged = true; } }
		public Vector3 localEulerAngles { get { return m_localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return m_parent != null ? m_parent.TransformPoint(m_localPosition) : m_localPosition; }
			set { localPosition = m_parent != null ? m_parent.InverseTransformPoint(value) : value; }
		}
		public Quaternion rotation
		{
			get { return m_parent != null ? m_parent.rotation * m_localRotation : m_localRotation; }
			set { localRotation = m_parent != null ? Quaternion.Inverse(m_parent.rotation) * value : value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return m_parent != null ? Vector3.Scale(m_parent.lossyScale, m_localScale) : m_localScale; } }

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(m_localPosition, m_localRotation, m_localScale);
				return m_parent != null ? m_parent.localToWorldMatrix * m : m;
			}
		}

		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(b.x != 0f ? a.x / b.x : 0f, b.y != 0f ? a.y / b.y : 0f, b.z != 0f ? a.z / b.z : 0f); }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, p);
			return m_parent != null ? m_parent.TransformPoint(q) : q;
		}
		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = m_parent != null ? m_parent.InverseTransformPoint(p) : p;
			return Div(Quaternion.Inverse(m_localRotation) * (q - m_localPosition), m_localScale);
		}
		public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 TransformDirection(float x, float y, float z) { return TransformDirection(new Vector3(x, y, z)); }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
		public void Translate(Vector3 translation, Space relativeTo) { position += relativeTo == Space.World ? translation : TransformDirection(translation); }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
		public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }
		public void Translate(Vector3 translation, Transform relativeTo) { position += relativeTo != null ? relativeTo.TransformDirection(translation) : translation; }

		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
		public void Rotate(Vector3 eulers, Space relativeTo) { Turn(Quaternion.Euler(eulers), relativeTo); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }
		public void Rotate(float x, float y, float z, Space relativeTo) { Rotate(new Vector3(x, y, z), relativeTo); }
		public void Rotate(Vector3 axis, float angle) { Turn(Quaternion.AngleAxis(angle, axis), Space.Self); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo) { Turn(Quaternion.AngleAxis(angle, axis), relativeTo); }
		void Turn(Quaternion q, Space relativeTo)
		{
			if (relativeTo == Space.Self) localRotation = m_localRotation * q;
			else rotation = q * rotation;
		}
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d, worldUp);
		}

		partial void BeforeReparent(bool worldPositionStays)
		{
			if (!worldPositionStays) return;
			m_savedPosition = position; m_savedRotation = rotation; m_savedScale = lossyScale;
		}
		partial void AfterReparent(bool worldPositionStays)
		{
			if (!worldPositionStays) return;
			position = m_savedPosition;
			rotation = m_savedRotation;
			localScale = m_parent != null ? Div(m_savedScale, m_parent.lossyScale) : m_savedScale;
		}
		internal void KeepWorldPoseOf(Transform original)
		{
			m_savedPosition = original.position; m_savedRotation = original.rotation; m_savedScale = original.lossyScale;
			AfterReparent(true);
		}
	}

	public enum Space { World, Self }
}
