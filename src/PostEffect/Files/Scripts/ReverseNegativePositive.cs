/*
 * Image effect that creates its material from a shader in Awake, blits every frame through it and
 * destroys it on teardown.
 */
using UnityEngine;

public class ReverseNegativePositive : MonoBehaviour
{
    Material mat;
    void Awake()
    {
        mat = new Material(Shader.Find("Custom/Mobile/ImageEffect/ReverseNagativePositive"));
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
