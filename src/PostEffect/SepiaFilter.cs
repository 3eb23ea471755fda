/*
 * Image effect blitting each frame through a sepia material, created from a shader only when none
 * is assigned.
 */
using UnityEngine;

public class SepiaFilter : MonoBehaviour
{
	[SerializeField]
	Material mat;

	void Awake()
	{
		if (mat == null)
		{
			mat = new Material(Shader.Find("Custom/Mobile/ImageEffect/Sepia"));
		}
	}
	void OnRenderImage(RenderTexture src, RenderTexture dest)
	{
		Graphics.Blit(src, dest, mat);
	}

	void OnDestroy()
	{
		UnityEngine.Object.Destroy(mat);
	}
}
