// A stand-in for the camera image effects that src/ puts on its cameras (not their code): each is
// a component that holds its settings and its shader. The engine stand-in draws no image, so
// there is no picture for them to blur; switching them on and off works as for any component.
using UnityEngine;

public class BlurEffect : MonoBehaviour
{
	/// <summary>Blur passes.</summary>
	public int iterations = 3;
	/// <summary>How far apart each pass samples.</summary>
	public float blurSpread = 0.6f;
	public Shader blurShader;
}

public class VariableDivisionSizeBlur : MonoBehaviour
{
	public int iterations = 3;
	public float blurSpread = 0.6f;
	/// <summary>By how much the picture is made smaller before blurring.</summary>
	public int blurSizeDivine = 4;
	public Shader blurShader;
}

public class MotionBlur : MonoBehaviour
{
}
