// A stand-in for the Unity engine (not Unity itself): navigation agents and cloth as holders of their values.
// There is no navigation mesh and no cloth simulation.
namespace UnityEngine
{
	public sealed class NavMeshAgent : Behaviour
	{
		/// <summary>
		/// This is always false in this stub, which has no nav mesh. Unity reports whether the
		/// agent is currently on an off-mesh link.
		/// </summary>
		public bool isOnOffMeshLink { get { return false; } }
	}

	public class InteractiveCloth : Component
	{
		public Vector3 externalAcceleration { get; set; }
	}
}

namespace UnityEngine
{
	public class UnityException : System.Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
	}

	// 詳細度の切り替え: 描き分ける装置がないので、強制した段階を持つだけ
	public class LODGroup : Component
	{
		public int forcedLOD { get; private set; } = -1;
		/// <summary>
		/// ForceLOD only records the index here, while Unity changes which level is drawn.
		/// </summary>
		public void ForceLOD(int index) { forcedLOD = index; }
	}

	public enum ColorSpace { Uninitialized = -1, Gamma = 0, Linear = 1 }
	public enum LightmapsMode { NonDirectional = 0, CombinedDirectional = 1, SeparateDirectional = 2, Single = 0, Dual = 1, Directional = 2 }

	public sealed class LightmapData
	{
		public Texture2D lightmapFar { get; set; }
		public Texture2D lightmapNear { get; set; }
	}

	public sealed class LightmapSettings
	{
		public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
		public static LightmapsMode lightmapsMode { get; set; }
		public static ColorSpace bakedColorSpace { get; set; }
	}

	// 即時描画命令: 描く装置がないので何もしない
	public sealed class GL
	{
		public const int QUADS = 7;
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Color(Color c) { }
		public static void TexCoord2(float x, float y) { }
		public static void Vertex3(float x, float y, float z) { }
	}
}

namespace UnityEngine.Rendering
{
	public enum CompareFunction { Disabled = 0, Never = 1, Less = 2, Equal = 3, LessEqual = 4, Greater = 5, NotEqual = 6, GreaterEqual = 7, Always = 8 }
}
