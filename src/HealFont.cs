/*
 * Shows a heal number in FontColor (green unless a subclass overrides it) that rises and fades
 * before going back to the pool. Setup sets the timer to 0. Update then lifts the number up to
 * 0.05 units over 1 s, fades its alpha over the next 0.3 s and calls Release. Release sets the
 * timer back to -1, so Update goes idle and ReSetup knows nothing is showing.
 */
using UnityEngine;

/// <summary>
/// HP回復の数値フォント. 回復位置に出て上へ浮かび、消えたらプールへ返る.
/// 表示中に続けて回復したら値を足して出し直す.
/// </summary>
public class HealFont : DamageFontBase
{
    private const float SHOW_TIME = 1.0f;
    private const float FADE_TIME = 0.3f;
    private const float RISE_HEIGHT = 0.05f;

    private float timer = -1f;
    private Vector3 startPos;

    protected virtual Color FontColor { get { return Color.green; } }

    /// <summary>値を出す（前の表示は消す）</summary>
    public void Setup(int heal_value, Vector3 pos, bool doAggregateDigit)
    {
        Initialize(true, heal_value, DamageData.Efficacy.Normal, ColorType.ToEnemy, doAggregateDigit, 0);
        baseColor = FontColor;
        SetColor(baseColor);
        cachedTransform.position = pos;
        cachedTransform.localScale = Vector3.one * baseScale;
        startPos = pos;
        timer = 0f;
        gameObject.SetActive(true);
    }

    /// <summary>表示中なら値を足して出し直す</summary>
    public void ReSetup(int heal_value, Vector3 pos, bool doAggregateDigit)
    {
        // While the number is still visible, the heals add up. For example, with 30 showing, a new
        // heal of 20 restarts the display at 50.
        int total = (timer >= 0f) ? value + heal_value : heal_value;
        Setup(total, pos, doAggregateDigit);
    }

    private void Update()
    {
        if (timer < 0f) {
            return;
        }
        timer += Time.deltaTime;
        float t = Mathf.Clamp01(timer / SHOW_TIME);
        cachedTransform.position = startPos + Vector3.up * (RISE_HEIGHT * t);
        if (timer > SHOW_TIME) {
            float a = 1f - Mathf.Clamp01((timer - SHOW_TIME) / FADE_TIME);
            SetAlpha(a);
            if (a <= 0f) {
                Release();
            }
        }
    }

    public override void Release()
    {
        timer = -1f;
        base.Release();
    }
}
