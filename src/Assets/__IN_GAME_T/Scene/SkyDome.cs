/*
 * Sets the sky dome material's top and horizon colors through the _TopColor and _HorizonColor
 * shader properties.
 */
using UnityEngine;

// 空のドーム. 天頂と地平の色をマテリアルに渡す
public class SkyDome : MonoBehaviour
{
    public void SetTopColor(Color col)
    {
        renderer.material.SetColor("_TopColor", col);
    }

    public void SetHorizontalColor(Color col)
    {
        renderer.material.SetColor("_HorizonColor", col);
    }
}
