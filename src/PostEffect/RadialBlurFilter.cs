/*
 * Image effect applying a radial blur material. Power and center are pushed into the material on
 * every render, so setter changes apply from the next frame.
 */
using UnityEngine;

public class RadialBlurFilter : MonoBehaviour
{
	Material mat;
	[SerializeField]
	float _power;
	[SerializeField]
	Vector2 _center;

	public float power { set { _power = value; } }
	public Vector2 center { set { _center = value; } }

	void Awake()
	{
		mat = new Material(Shader.Find("Custom/Mobile/ImageEffect/RadialBlurFilter"));
	}

	void OnRenderImage (RenderTexture src, RenderTexture dest) {
		mat.SetFloat("_Power", _power);
		// The center fills x and y of the vector; z and w stay zero.
		mat.SetVector("_Origin", new Vector4(_center.x, _center.y, 0, 0));
        Graphics.Blit(src, dest, mat);
    }
}
