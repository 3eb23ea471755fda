/*
 * Scrolls two texture offsets on the shared material every frame: the main texture by 0.0001 and
 * the mask by half that. Each wraps past 10, and both are reset to zero on destroy. Steps are per
 * frame, not per second.
 */
using UnityEngine;

public class CloudDome : MonoBehaviour
{
    Material material;

    // noise offsetはドーム上空の雲が動く役割を担っているquadを動かすためのもの
    Vector2 _noiseOffset1 = new Vector2();
    Vector2 _noiseOffset2 = new Vector2();

    void Start()
    {
        // sharedMaterial means every renderer using this material scrolls together.
        material = renderer.sharedMaterial;
    }

    // 上空の雲テクスチャをスクロールさせる
    void Update()
    {
        _noiseOffset1.x += 0.0001f; // 最初の奴は結構広い感じなのでスクロール遅め
        // At 0.0001 per frame, a wrap comes after about 100,000 frames; subtracting 10 keeps any
        // remainder.
        if (_noiseOffset1.x > 10.0f)
            _noiseOffset1.x -= 10.0f;

        _noiseOffset2.x += 0.00005f; // 上に行くほどスクロール遅くしたいので半分に

        if (_noiseOffset2.x > 10.0f)
            _noiseOffset2.x -= 10.0f;

        material.SetTextureOffset("_MainTex", _noiseOffset1);
        material.SetTextureOffset("_MaskTex", _noiseOffset2);
    }

    void OnDestroy()
    {
        // シーン上で出すと、Update()でSetTextureOffsetする関係でシーンマネージャ上でプレハブ内のオブジェクトが変更箇所とされてしまう
        // なので元に戻しておく
        material.SetTextureOffset("_MainTex", Vector2.zero);
        material.SetTextureOffset("_MaskTex", Vector2.zero);
    }
}
