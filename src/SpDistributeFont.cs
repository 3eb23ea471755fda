using UnityEngine;

/// <summary>
/// SP分配の数値フォント（HealFont と同じ動きで色違い）
/// </summary>
public class SpDistributeFont : HealFont
{
    /// <summary>
    /// Only the color differs from HealFont; the motion is inherited.
    /// </summary>
    protected override Color FontColor { get { return new Color(1f, 0.85f, 0.3f); } }
}
