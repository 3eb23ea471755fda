/*
 * Small element damage number attached to an AggregateDamageFont host. Setup stores the host,
 * initializes the base damage font at 0.7 of baseScale and places it. UpdatePosition keeps it
 * right of and below the origin and copies the host's alpha. Release drops the host, so later
 * UpdatePosition calls do nothing.
 */
using UnityEngine;

/// <summary>
/// まとめダメージフォント(AggregateDamageFont)に添える属性ダメージの数値. 親の数字の右下について動く.
/// </summary>
public class ElementDamageFont : DamageFontBase
{
    private const float SCALE_RATE = 0.7f;

    private AggregateDamageFont host;

    public void Setup(int damage_value, DamageData.Efficacy damageEfficacy, ColorType colorType, AggregateDamageFont host, bool doAggregateDigit, int attackerTeamId)
    {
        this.host = host;
        Initialize(false, damage_value, ValidateEfficacy(colorType, damageEfficacy), colorType, doAggregateDigit, attackerTeamId);
        cachedTransform.localScale = Vector3.one * baseScale * SCALE_RATE;
        gameObject.SetActive(true);
        UpdatePosition();
    }

    /// <summary>親の数字の右下に合わせ、親の透明度に揃える</summary>
    public void UpdatePosition()
    {
        if (host == null) {
            return;
        }
        // x is half its own width plus one digit width, and y is one digit width down.
        cachedTransform.localPosition = new Vector3(GetWidth() * 0.5f + digitWidth, -digitWidth, 0f);
        SetAlpha(host.currentAlpha);
    }

    public override void Release()
    {
        // Cleared before the base release so a pooled instance keeps no link to the old host.
        host = null;
        base.Release();
    }
}
