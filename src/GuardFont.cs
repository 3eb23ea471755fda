/*
 * Shows a pooled guard label that appears at 1.5x scale, shrinks to normal size over 0.2 s, then
 * hides itself and calls Release once 0.8 s have passed. Start arms the timer at 0, and Init
 * resets it to -1, the value Update treats as idle.
 */
using UnityEngine;

/// <summary>
/// 「ガード」の文字画像. 出た位置で少し大きく出て縮み、しばらくしたらプールへ返る.
/// </summary>
public class GuardFont : CachedObject
{
    private const float SCALE_TIME = 0.2f;
    private const float SHOW_TIME = 0.8f;
    private const float START_SCALE = 1.5f;

    private float timer = -1f;

    public override void Init()
    {
        timer = -1f;
        transform.localScale = Vector3.one;
    }

    public override void Start()
    {
        timer = 0f;
        transform.localScale = Vector3.one * START_SCALE;
    }

    private void Update()
    {
        if (timer < 0f) {
            return;
        }
        timer += Time.deltaTime;
        float t = Mathf.Clamp01(timer / SCALE_TIME);
        transform.localScale = Vector3.one * Mathf.Lerp(START_SCALE, 1f, t);
        if (timer > SHOW_TIME) {
            timer = -1f;
            gameObject.SetActive(false);
            Release();
        }
    }
}
