/*
 * Base for floating damage and heal numbers. Initialize stores the value and color type, lays out
 * digit images through ImageNumberText.PlaceNumbers (which returns the laid-out width), and tints
 * them with the color for that type. Subclasses record their tweens through StoreTween. Release
 * then removes those tweens from LWTweenManager, frees the digits, resets the value and notifies
 * the owner once, before the base release.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ダメージ・回復の数値フォントの基底. 数字画像(ImageNumber)を並べ、色と動き(LWTween)を管理する.
/// </summary>
public class DamageFontBase : CachedObject
{
    /// <summary>フォント色の種類</summary>
    public enum ColorType
    {
        ToEnemy,    // 敵へのダメージ
        ToUser,     // 味方へのダメージ
        Poison,     // 毒
        Bee_Infest, // 蜂
        Burning,    // 炎上
        Judgment,   // 判定（防衛対象）
        Fire,
        Water,
        Thunder,
        Light,
        Dark,
    }

    public const float TWEEN_LENGTH_MOVE_NORMAL = 0.5f;
    public const float TWEEN_LENGTH_REMOVE_NORMAL = 0.3f;
    public const float TWEEN_LENGTH_BAD = 0.6f;
    public const float TWEEN_LENGTH_REMOVE_BAD = 0.3f;

    // 数字を並べる親
    [SerializeField]
    protected Transform numbersParent;

    [SerializeField]
    protected float baseScale = 1f;

    // 1桁の幅
    [SerializeField]
    protected float digitWidth = 24f;

    // 3桁ごとに空ける幅 (桁まとめ表示時)
    [SerializeField]
    protected float groupSpace = 8f;

    /// <summary>画面(パネル)の幅. はみ出さないように使う</summary>
    public float panelWidth;

    /// <summary>
    /// Digit images currently placed. Before new digits are laid out, each one is released and the
    /// list is cleared, so reusing the font never stacks old digits.
    /// </summary>
    protected List<ImageNumber> numbers = new List<ImageNumber>();
    protected Vector3 backupLocalPos;
    protected bool isShake;
    protected Color baseColor = Color.white;
    protected ColorType colorType;
    protected int attackerTeamId;

    /// <summary>
    /// Unscaled width from PlaceNumbers. GetWidth multiplies it by baseScale, so a width of 72 with
    /// a scale of 1.5 gives 108.
    /// </summary>
    private float width;
    private List<LWTween> storedTweens = new List<LWTween>();
    private Transform m_cachedTransform;
    private IDamageFontOwner owner;

    public Transform cachedTransform
    {
        get
        {
            // The transform is looked up on first use and kept afterwards.
            if (m_cachedTransform == null) {
                m_cachedTransform = transform;
            }
            return m_cachedTransform;
        }
    }

    /// <summary>表示している値</summary>
    public int value { get; protected set; }

    /// <summary>
    /// 数値・色を設定して数字画像を並べる
    /// </summary>
    protected void Initialize(bool isPlus, int damage_value, DamageData.Efficacy damageEfficacy, ColorType colorType, bool doAggregateDigit, int attackerTeamId)
    {
        this.value = damage_value;
        this.colorType = colorType;
        this.attackerTeamId = attackerTeamId;
        // Without an assigned parent, the digits go under this object's own transform.
        if (numbersParent == null) {
            numbersParent = cachedTransform;
        }
        SetupNumbers(damage_value, doAggregateDigit);
        // The color is applied after the digits exist, because SetColor only tints images already
        // in numbers.
        baseColor = GetColor(colorType);
        SetColor(baseColor);
    }

    private void SetupNumbers(int damage_value, bool doAggregateDigit)
    {
        ReleaseNumbers();

        width = ImageNumberText.PlaceNumbers(numbers, numbersParent, damage_value, doAggregateDigit, digitWidth, groupSpace);
    }

    protected void ReleaseNumbers()
    {
        for (int i = 0; i < numbers.Count; i++) {
            numbers[i].Release();
        }
        numbers.Clear();
    }

    /// <summary>並べた数字の幅（拡大率込み）</summary>
    public float GetWidth()
    {
        return width * baseScale;
    }

    public static Color GetColor(ColorType colorType)
    {
        // ToEnemy has no case of its own and, like any unlisted value, falls through to white.
        switch (colorType) {
        case ColorType.ToUser:     return Color.red;
        case ColorType.Poison:     return Color.magenta;
        case ColorType.Bee_Infest: return Color.yellow;
        case ColorType.Burning:    return new Color(1f, 0.5f, 0f);
        case ColorType.Judgment:   return Color.cyan;
        case ColorType.Fire:       return new Color(1f, 0.3f, 0.2f);
        case ColorType.Water:      return new Color(0.3f, 0.6f, 1f);
        case ColorType.Thunder:    return new Color(1f, 0.9f, 0.2f);
        case ColorType.Light:      return new Color(1f, 1f, 0.8f);
        case ColorType.Dark:       return new Color(0.6f, 0.3f, 0.9f);
        default:                   return Color.white;
        }
    }

    /// <summary>属性の色か</summary>
    public static bool IsElementalColorType(ColorType colorType)
    {
        switch (colorType) {
        case ColorType.Fire:
        case ColorType.Water:
        case ColorType.Thunder:
        case ColorType.Light:
        case ColorType.Dark:
            return true;
        }
        return false;
    }

    /// <summary>状態異常・判定などの特別な色か（効き具合の演出をしない）</summary>
    public static bool IsSpecialColorType(ColorType colorType)
    {
        switch (colorType) {
        case ColorType.Poison:
        case ColorType.Bee_Infest:
        case ColorType.Burning:
        case ColorType.Judgment:
            return true;
        }
        return false;
    }

    /// <summary>色の種類に合わせた効き具合（特別な色は通常扱い）</summary>
    protected DamageData.Efficacy ValidateEfficacy(ColorType colorType, DamageData.Efficacy damageEfficacy)
    {
        // Poison with any efficacy is shown as Normal, for example. Elemental and plain colors
        // keep the efficacy they were given.
        return IsSpecialColorType(colorType) ? DamageData.Efficacy.Normal : damageEfficacy;
    }

    public void SetColor(Color color)
    {
        for (int i = 0; i < numbers.Count; i++) {
            numbers[i].SetColor(color);
        }
    }

    public void SetAlpha(float alpha)
    {
        // Alpha is applied to a copy of baseColor, so any other tint set earlier through SetColor
        // is replaced by the base color.
        Color c = baseColor;
        c.a = alpha;
        SetColor(c);
    }

    /// <summary>このフォントを使っている側（返却を知らせる）</summary>
    public void SetOwner(IDamageFontOwner owner)
    {
        this.owner = owner;
    }

    /// <summary>動きを覚えておく（Release で止める）</summary>
    protected void StoreTween(LWTween tween)
    {
        // Null tweens are ignored.
        if (tween != null) {
            storedTweens.Add(tween);
        }
    }

    protected void RemoveStoredTweens()
    {
        // When the tween manager is gone, the stored tweens are only forgotten. The list is
        // cleared either way, so a reused font starts empty.
        if (Singleton<LWTweenManager>.IsValid()) {
            for (int i = 0; i < storedTweens.Count; i++) {
                Singleton<LWTweenManager>.I.RemoveTween(storedTweens[i]);
            }
        }
        storedTweens.Clear();
    }

    public override void Release()
    {
        RemoveStoredTweens();
        ReleaseNumbers();
        value = 0;
        if (owner != null) {
            // The owner field is cleared before NotifyRelease, so a second Release, even one
            // reached from inside the notification, does not notify again.
            var o = owner;
            owner = null;
            o.NotifyRelease();
        }
        // The base release runs last, after the digits and tweens are gone.
        base.Release();
    }
}
