// A stand-in for the Unity engine (not Unity itself): renderers, materials and shaders as plain holders of
// the values that the game sets and reads back. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material[] m_Materials = new Material[0];
		int m_InstancedFor; // 複製を作った部品の ID (Instantiate の写しは作り直す)

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		/// <summary>
		/// Unity adds " (Instance)" to the name of a material that material or materials copies for
		/// a renderer; this stub's copy keeps the source material's name unchanged.
		/// </summary>
		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
		}
		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; m_InstancedFor = 0; }
		}

		// material / materials はこの描画部品だけの複製を返す (初回に作る)
		void Instantiate()
		{
			if (m_InstancedFor == GetInstanceID()) return;
			for (int i = 0; i < m_Materials.Length; i++)
				if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]);
			m_InstancedFor = GetInstanceID();
		}
		public Material material
		{
			get { Instantiate(); return sharedMaterial; }
			set { sharedMaterial = value; }
		}
		public Material[] materials
		{
			get { Instantiate(); return sharedMaterials; }
			set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; m_InstancedFor = GetInstanceID(); }
		}

		// ワールド空間の境界: メッシュがあればその箱を変換し、なければ位置の一点
		public Bounds bounds
		{
			get
			{
				Transform t = transform;
				if (t == null) return new Bounds();
				Mesh mesh = LocalMesh();
				if (mesh == null) return new Bounds(t.position, Vector3.zero);
				return TransformBounds(mesh.bounds, t.localToWorldMatrix);
			}
		}

		internal virtual Mesh LocalMesh()
		{
			MeshFilter f = GetComponent<MeshFilter>();
			return f != null ? f.sharedMesh : null;
		}

		internal static Bounds TransformBounds(Bounds local, Matrix4x4 m)
		{
			Vector3 c = m.MultiplyPoint3x4(local.center), e = local.extents;
			Vector3 ext = new Vector3(
				Math.Abs(m.m00) * e.x + Math.Abs(m.m01) * e.y + Math.Abs(m.m02) * e.z,
				Math.Abs(m.m10) * e.x + Math.Abs(m.m11) * e.y + Math.Abs(m.m12) * e.z,
				Math.Abs(m.m20) * e.x + Math.Abs(m.m21) * e.y + Math.Abs(m.m22) * e.z);
			return new Bounds(c, ext * 2f);
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get { return (Transform[])m_Bones.Clone(); } set { m_Bones = value != null ? (Transform[])value.Clone() : new Transform[0]; } }
		Transform[] m_Bones = new Transform[0];
		public bool updateWhenOffscreen { get; set; }
		public Bounds localBounds { get; set; }
		internal override Mesh LocalMesh() { return sharedMesh; }
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
	}

	public class ClothRenderer : Renderer { }

	public class Material : Object
	{
		// 値は名前と並べて持つ (Instantiate の写しにもそのまま複製される)
		List<string> m_PropNames = new List<string>();
		List<object> m_PropValues = new List<object>();
		List<string> m_Keywords = new List<string>();
		int m_RenderQueue = -1;

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			if (source == null) return;
			shader = source.shader;
			name = source.name;
			CopyPropertiesFromMaterial(source);
		}

		public Shader shader { get; set; }

		public int renderQueue
		{
			get { return m_RenderQueue >= 0 ? m_RenderQueue : shader != null ? shader.renderQueue : 2000; }
			set { m_RenderQueue = value; }
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

		public string[] shaderKeywords { get { return m_Keywords.ToArray(); } set { m_Keywords.Clear(); if (value != null) m_Keywords.AddRange(value); } }
		public void EnableKeyword(string keyword) { if (!m_Keywords.Contains(keyword)) m_Keywords.Add(keyword); }
		public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }

		// 色と主テクスチャはどの材質にもある。他はシェーダーが不明なので、設定済みのものだけ
		public bool HasProperty(string propertyName)
		{
			// Unity answers from the properties the shader declares; this stub has no shader
			// contents, so it reports _Color and _MainTex for every material and any other name
			// only after a value or its _ST entry has been set.
			return propertyName == "_Color" || propertyName == "_MainTex" || m_PropNames.Contains(propertyName)
				|| m_PropNames.Contains(propertyName + "_ST");
		}
		public bool HasProperty(int nameID) { return HasProperty(Shader.IDToName(nameID)); }

		T Get<T>(string name, T fallback) { int i = m_PropNames.IndexOf(name); return i >= 0 && m_PropValues[i] is T t ? t : fallback; }
		void Set(string name, object value)
		{
			int i = m_PropNames.IndexOf(name);
			if (i >= 0) m_PropValues[i] = value; else { m_PropNames.Add(name); m_PropValues.Add(value); }
		}

		public void SetColor(string name, Color value) { Set(name, value); }
		public void SetColor(int nameID, Color value) { SetColor(Shader.IDToName(nameID), value); }
		public Color GetColor(string name) { return Get(name, name == "_Color" ? Color.white : Color.clear); }
		public Color GetColor(int nameID) { return GetColor(Shader.IDToName(nameID)); }
		public void SetVector(string name, Vector4 value) { Set(name, value); }
		public void SetVector(int nameID, Vector4 value) { SetVector(Shader.IDToName(nameID), value); }
		public void SetFloat(string name, float value) { Set(name, value); }
		public void SetFloat(int nameID, float value) { SetFloat(Shader.IDToName(nameID), value); }
		public float GetFloat(string name) { return Get(name, 0f); }
		public float GetFloat(int nameID) { return GetFloat(Shader.IDToName(nameID)); }
		public void SetInt(string name, int value) { SetFloat(name, value); }
		public void SetInt(int nameID, int value) { SetFloat(nameID, value); }
		public void SetTexture(string name, Texture value) { Set(name, value); }
		public void SetTexture(int nameID, Texture value) { SetTexture(Shader.IDToName(nameID), value); }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }

		// テクスチャのタイル (xy) とずらし (zw) は name_ST に持つ
		Vector4 ST(string name) { return Get(name + "_ST", new Vector4(1f, 1f, 0f, 0f)); }
		public void SetTextureOffset(string name, Vector2 offset) { Vector4 st = ST(name); st.z = offset.x; st.w = offset.y; Set(name + "_ST", st); }
		public Vector2 GetTextureOffset(string name) { Vector4 st = ST(name); return new Vector2(st.z, st.w); }
		public void SetTextureScale(string name, Vector2 scale) { Vector4 st = ST(name); st.x = scale.x; st.y = scale.y; Set(name + "_ST", st); }

		void CopyPropertiesFromMaterial(Material mat)
		{
			if (mat == null) return;
			for (int i = 0; i < mat.m_PropNames.Count; i++) Set(mat.m_PropNames[i], mat.m_PropValues[i]);
			m_Keywords.Clear();
			m_Keywords.AddRange(mat.m_Keywords);
			m_RenderQueue = mat.m_RenderQueue;
		}

		// 描画の準備: 描く装置がないので成功だけ返す
		public bool SetPass(int pass) { return shader != null; }
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
		static readonly List<string> s_Names = new List<string>();
		static readonly Dictionary<string, object> s_Globals = new Dictionary<string, object>();

		Shader() { }

		public int renderQueue { get; private set; } = 2000;

		// シェーダーの中身 (アート) はないので、名前だけを持つ空のシェーダーを返す
		public static Shader Find(string name)
		{
			// Unity returns null for a shader name it does not know; this stub makes one for any
			// non-empty name, with render queue 3000 when the name contains "Transparent" (in any
			// case) and 2000 otherwise.
			if (string.IsNullOrEmpty(name)) return null;
			Shader s;
			if (!s_Shaders.TryGetValue(name, out s) || s == null)
			{
				s = new Shader();
				s.name = name;
				if (name.IndexOf("Transparent", StringComparison.OrdinalIgnoreCase) >= 0) s.renderQueue = 3000;
				s_Shaders[name] = s;
			}
			return s;
		}

		public static int PropertyToID(string name)
		{
			lock (s_Ids)
			{
				int id;
				if (!s_Ids.TryGetValue(name, out id)) { id = s_Names.Count; s_Names.Add(name); s_Ids[name] = id; }
				return id;
			}
		}
		internal static string IDToName(int id) { lock (s_Ids) return id >= 0 && id < s_Names.Count ? s_Names[id] : ""; }

		public static void WarmupAllShaders() { }

		public static void SetGlobalColor(string name, Color value) { s_Globals[name] = value; }
		public static void SetGlobalColor(int nameID, Color value) { SetGlobalColor(IDToName(nameID), value); }
		public static void SetGlobalVector(string name, Vector4 value) { s_Globals[name] = value; }
		public static void SetGlobalVector(int nameID, Vector4 value) { SetGlobalVector(IDToName(nameID), value); }
		public static void SetGlobalFloat(string name, float value) { s_Globals[name] = value; }
		public static void SetGlobalFloat(int nameID, float value) { SetGlobalFloat(IDToName(nameID), value); }
		public static void SetGlobalMatrix(string name, Matrix4x4 value) { s_Globals[name] = value; }
		public static void SetGlobalMatrix(int nameID, Matrix4x4 value) { SetGlobalMatrix(IDToName(nameID), value); }
		public static void SetGlobalTexture(string name, Texture value) { s_Globals[name] = value; }
		public static void SetGlobalTexture(int nameID, Texture value) { SetGlobalTexture(IDToName(nameID), value); }
	}

	public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

	public sealed class RenderSettings
	{
		public static bool fog { get; set; }
		public static Color fogColor { get; set; } = Color.gray;
		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
		public static float fogDensity { get; set; } = 0.01f;
	}

	// 描画命令: 描く装置がないので何もしない
	public sealed class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
	}
}
