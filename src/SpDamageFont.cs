/*
 * A damage number that drifts a short way across the screen from its hit position, fades out, then
 * returns itself through Release. Setup arms it by setting timer to zero, and Update runs only
 * while timer is zero or above. Release sets the timer back to -1 so the pooled object stays idle.
 */
using UnityEngine;

/// <summary>
/// SPダメージの数値フォント. 攻撃された向き(outVec)へ少し飛んで消え、プールへ返る.
/// </summary>
public class SpDamageFont : DamageFontBase
{
    private const float SHOW_TIME = 0.8f;
    private const float FADE_TIME = 0.3f;
    private const float MOVE_LENGTH = 0.05f;

    private float timer = -1f;
    private Vector3 startPos;
    private Vector3 moveDir;

    public void Setup(int damage_value, Vector3 pos, Vector3 outVec, bool doAggregateDigit)
    {
        Initialize(false, damage_value, DamageData.Efficacy.Normal, ColorType.ToEnemy, doAggregateDigit, 0);
        baseColor = new Color(0.6f, 0.3f, 1f);
        SetColor(baseColor);
        cachedTransform.position = pos;
        cachedTransform.localScale = Vector3.one * baseScale;
        startPos = pos;
        // 画面上の向きだけ使う
        moveDir = new Vector3(outVec.x, outVec.y, 0f).normalized;
        // An outVec that points only along depth normalizes to zero, so the number falls downward
        // instead.
        if (moveDir == Vector3.zero) {
            moveDir = Vector3.down;
        }
        timer = 0f;
        gameObject.SetActive(true);
    }

    private void Update()
    {
        if (timer < 0f) {
            return;
        }
        timer += Time.deltaTime;
        float t = Mathf.Clamp01(timer / SHOW_TIME);
        cachedTransform.position = startPos + moveDir * (MOVE_LENGTH * t);
        if (timer > SHOW_TIME) {
            // The number moves for 0.8 s and then fades over 0.3 s. At 0.95 s alpha is 0.5, and at
            // 1.1 s it reaches 0 and Release runs.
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
