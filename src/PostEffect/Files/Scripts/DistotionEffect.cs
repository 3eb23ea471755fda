/*
 * Image effect that blits each frame through a distortion material with a settable warp texture
 * and power. The material is created from a shader when none is assigned and destroyed with the
 * component.
 */
using UnityEngine;

public class DistotionFilter : MonoBehaviour
{
    [SerializeField]
    Material mat;

    public void SetDistotionTexture(Texture2D tex)
    {
        // Calls are ignored while no material exists.
        if (mat != null)
        {
            mat.SetTexture("_WarpTex", tex);
        }
    }

    public void SetPower(float power)
    {
        if (mat != null)
        {
            mat.SetFloat("_Power", power);
        }
    }

    void Awake()
    {
        if (mat == null)
        {
            mat = new Material(Shader.Find("Custom/Mobile/ImageEffect/Distotion"));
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
