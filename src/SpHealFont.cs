using UnityEngine;

/// <summary>
/// SP回復の数値フォント（HealFont と同じ動きで色違い）
/// </summary>
public class SpHealFont : HealFont
{
    /// <summary>
    /// Only the color differs from HealFont; the motion is inherited.
    /// </summary>
    protected override Color FontColor { get { return new Color(0.3f, 0.7f, 1f); } }
}
