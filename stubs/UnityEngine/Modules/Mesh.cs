// A stand-in for the Unity engine (not Unity itself): meshes as holders of their vertex data, with the
// plain geometry work (bounds, normals, combining).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector2[] m_UV = new Vector2[0];
		Color[] m_Colors = new Color[0];
		List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
		BoneWeight[] m_BoneWeights = new BoneWeight[0];
		Matrix4x4[] m_Bindposes = new Matrix4x4[0];

		public Mesh() { }

		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; RecalculateBounds(); } }
		public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = value != null ? (Vector2[])value.Clone() : new Vector2[0]; } }
		public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = value != null ? (Color[])value.Clone() : new Color[0]; } }
		public BoneWeight[] boneWeights { get { return (BoneWeight[])m_BoneWeights.Clone(); } set { m_BoneWeights = value != null ? (BoneWeight[])value.Clone() : new BoneWeight[0]; } }
		public Matrix4x4[] bindposes { get { return (Matrix4x4[])m_Bindposes.Clone(); } set { m_Bindposes = value != null ? (Matrix4x4[])value.Clone() : new Matrix4x4[0]; } }
		public int vertexCount { get { return m_Vertices.Length; } }
		public Bounds bounds { get; set; }

		public int subMeshCount
		{
			get { return m_SubMeshes.Count; }
			set { while (m_SubMeshes.Count < value) m_SubMeshes.Add(new int[0]); if (value >= 1 && m_SubMeshes.Count > value) m_SubMeshes.RemoveRange(value, m_SubMeshes.Count - value); }
		}

		public int[] triangles
		{
			get { List<int> all = new List<int>(); foreach (int[] t in m_SubMeshes) all.AddRange(t); return all.ToArray(); }
			// Unlike Unity, this setter has no range check on the indices and does not recalculate
			// the bounds, so the bounds stay as the last vertices assignment left them. Unity
			// rejects an array whose indices point past the vertex count, and recalculates the
			// bounds when triangles are assigned.
			set { m_SubMeshes = new List<int[]> { value != null ? (int[])value.Clone() : new int[0] }; }
		}
		public void Clear()
		{
			m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_UV = new Vector2[0]; m_Colors = new Color[0];
			m_BoneWeights = new BoneWeight[0];
			m_SubMeshes = new List<int[]> { new int[0] };
			bounds = new Bounds();
		}

		/// <summary>
		/// Does nothing here. In Unity this only hints that the mesh will change often and has no
		/// effect on its data.
		/// </summary>
		public void MarkDynamic() { }

		void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
			Vector3 lo = m_Vertices[0], hi = m_Vertices[0];
			foreach (Vector3 v in m_Vertices) { lo = Vector3.Min(lo, v); hi = Vector3.Max(hi, v); }
			Bounds b = new Bounds();
			b.SetMinMax(lo, hi);
			bounds = b;
		}

		// 面の法線を頂点ごとに足して正規化する
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[m_Vertices.Length];
			foreach (int[] tris in m_SubMeshes)
			{
				for (int i = 0; i + 2 < tris.Length; i += 3)
				{
					int a = tris[i], b = tris[i + 1], c = tris[i + 2];
					Vector3 f = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
					n[a] += f; n[b] += f; n[c] += f;
				}
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			m_Normals = n;
		}

		public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) { CombineMeshes(combine, mergeSubMeshes, true); }
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			List<Vector3> verts = new List<Vector3>(), norms = new List<Vector3>();
			List<Vector2> uvs = new List<Vector2>();
			List<Color> cols = new List<Color>();
			List<int[]> subs = new List<int[]>();
			List<int> merged = new List<int>();
			foreach (CombineInstance ci in combine)
			{
				Mesh m = ci.mesh;
				if (m == null) continue;
				int baseIndex = verts.Count;
				Matrix4x4 mat = useMatrices ? ci.transform : Matrix4x4.identity;
				foreach (Vector3 v in m.m_Vertices) verts.Add(mat.MultiplyPoint3x4(v));
				if (m.m_Normals.Length == m.m_Vertices.Length) foreach (Vector3 v in m.m_Normals) norms.Add(mat.MultiplyVector(v).normalized);
				if (m.m_UV.Length == m.m_Vertices.Length) uvs.AddRange(m.m_UV);
				if (m.m_Colors.Length == m.m_Vertices.Length) cols.AddRange(m.m_Colors);
				int[] src = m.m_SubMeshes[Mathf.Clamp(ci.subMeshIndex, 0, m.m_SubMeshes.Count - 1)];
				int[] dst = new int[src.Length];
				for (int i = 0; i < src.Length; i++) dst[i] = src[i] + baseIndex;
				if (mergeSubMeshes) merged.AddRange(dst); else subs.Add(dst);
			}
			m_Vertices = verts.ToArray();
			m_Normals = norms.Count == verts.Count ? norms.ToArray() : new Vector3[0];
			m_UV = uvs.Count == verts.Count ? uvs.ToArray() : new Vector2[0];
			m_Colors = cols.Count == verts.Count ? cols.ToArray() : new Color[0];
			m_SubMeshes = mergeSubMeshes ? new List<int[]> { merged.ToArray() } : (subs.Count > 0 ? subs : new List<int[]> { new int[0] });
			RecalculateBounds();
		}
	}

	// 頂点ごとのボーン4本までの番号と重み
	public struct BoneWeight
	{
		public int boneIndex0 { get; set; }
		public int boneIndex1 { get; set; }
		public int boneIndex2 { get; set; }
		public int boneIndex3 { get; set; }
		public float weight0 { get; set; }
		public float weight1 { get; set; }
		public float weight2 { get; set; }
		public float weight3 { get; set; }
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public int subMeshIndex { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public sealed class MeshFilter : Component
	{
		[SerializeField] Mesh m_Mesh;
		int m_InstancedFor; // 複製を作った部品の ID (Instantiate の写しは作り直す)

		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_InstancedFor = 0; } }

		// mesh はこの部品だけの複製 (初回に作る)
		public Mesh mesh
		{
			get
			{
				if (m_InstancedFor != GetInstanceID())
				{
					Mesh copy = new Mesh();
					if (m_Mesh != null)
					{
						// Unity makes a full copy and names it with " Instance" appended. This
						// copy keeps the source name and goes through CombineMeshes with
						// subMeshIndex 0, so it gets only the first submesh and no bone weights or
						// bindposes.
						copy.name = m_Mesh.name;
						copy.CombineMeshes(new[] { new CombineInstance { mesh = m_Mesh, transform = Matrix4x4.identity } }, false, false);
					}
					m_Mesh = copy;
					m_InstancedFor = GetInstanceID();
				}
				return m_Mesh;
			}
			set { m_Mesh = value; m_InstancedFor = GetInstanceID(); }
		}
	}
}
