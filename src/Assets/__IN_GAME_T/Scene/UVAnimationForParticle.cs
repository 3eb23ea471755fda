/*
 * Steps a particle material through a uSize by vSize grid of texture tiles over duration seconds,
 * one tile per interval, column by column and then row by row. When loop is on it wraps to the
 * first tile; otherwise it holds the last one. Works in edit mode, but the texture offset is
 * written only while playing.
 */
using UnityEngine;

// パーティクル用。
// ParticleSystemの簡易化を意図した改造

[ExecuteInEditMode]
[RequireComponent(typeof(ParticleSystemRenderer))]
public class UVAnimationForParticle : MonoBehaviour
{
    ParticleSystemRenderer particleRenderer;

    [SerializeField, Tooltip("ループするかどうか")]
    bool loop; // 繰り返しを行うかどうかの変数

    [SerializeField, Tooltip("テクスチャの縦方向の分割数")]
    int uSize = 1; // テクスチャの列方向の分割数

    float uOffset; // UVのUのオフセット量（決まった値になるので保持しておく）
    
    [SerializeField, Tooltip("テクスチャの横方向の分割数")]
    int vSize = 1; // テクスチャの行方向の分割数

    float vOffset; // UVのVのオフセット量（決まった値になるので保持しておく）

    [SerializeField, Tooltip("１ループするのにかかる秒数")]
    float duration = 1; // エフェクト全体の時間

    float timeForTile; // 個別のテクスチャの切り替え時間

    int currentUIndex; // 現在の列数

    int currentVIndex; // 現在の行数

    float timeSinceStart; // スタートしてからの時間

    // Use this for initialization
    void Start()
    {
        // Each tile covers 1/uSize by 1/vSize of the texture. With uSize 4, vSize 2 and duration
        // 1, the offsets are 0.25 and 0.5 and each tile lasts 0.125 s.
        uOffset = 1.0f / uSize; // uのオフセット量をあらかじめ計算.

        vOffset = 1.0f / vSize; // vのオフセット量をあらかじめ計算.

        timeForTile = duration / (uSize * vSize); // テクスチャの切り替え時間.

        timeSinceStart = 0.0f; // スタートしてからの時間.

        particleRenderer = GetComponent<ParticleSystemRenderer>();

        // The tile size is passed to the shader through its own uOffset and vOffset floats.
        particleRenderer.material.SetFloat("uOffset", uOffset);
        particleRenderer.material.SetFloat("vOffset", vOffset);
    }

    // Update is called once per frame
    void Update()
    {
        timeSinceStart += Time.deltaTime;

        // アニメーションが次のフレームに入る瞬間か.
        if (timeSinceStart >= timeForTile * (currentVIndex * uSize + currentUIndex + 1))
        {
            // 現在の列数を１つ増やす.
            currentUIndex++;
            if (currentUIndex >= uSize)
            {
                currentUIndex = 0; // 現在の列数を 0に戻す.

                // 現在の行数を１つ増やす.
                currentVIndex++;
                if (currentVIndex >= vSize)
                {
                    if (loop)
                    {
                        currentVIndex = 0; // 現在の行数を 0に戻す.                
                        // Resetting the time to 0 discards any leftover time past the end of the
                        // cycle.
                        timeSinceStart = 0f;
                    }
                    else
                    {
                        // Without looping it clamps to the last tile. Since time keeps growing,
                        // this branch and the offset write repeat every frame after that.
                        currentVIndex = vSize - 1;
                        currentUIndex = uSize - 1;
                    }
                }
            }

            // オフセットを計算して適用
            if (Application.isPlaying)
            {
                // Renderer.material gives this renderer its own material instance, so other
                // particles sharing the asset are unaffected.
                particleRenderer.material.SetTextureOffset("_MainTex", new Vector2(currentUIndex * uOffset, currentVIndex * vOffset));
            }
        }
    }
}
