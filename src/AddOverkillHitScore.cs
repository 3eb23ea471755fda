/*
 * Shows a score popup that stays at the projected start point plus a fixed offset, grows along a
 * scale curve, and ends after a fixed lifetime instead of flying to a label. Start reuses the base
 * digit layout and caches the scale span. Update advances the timer, then the position, the
 * curve-driven scale and the inherited color, and raises OnComplete once when time runs out. This
 * Update never calls the base Update, so colorCounter and eraseRate stay at their Start values and
 * the color does not animate.
 */
using UnityEngine;

public class AddOverkillHitScore : AddTimeScore
{
    [SerializeField]
    protected AnimationCurve m_scaleCurve = null;
    [SerializeField]
    protected float m_scaleAnimationSecond = 0.0f;
    /// <summary>
    /// Lifetime in seconds on UI delta time; it is not serialized, and at its default of zero the
    /// popup ends on its first Update.
    /// </summary>
    protected float m_destroySecond = 0.0f;
    public Vector4 m_posOffset = new Vector4(0.0f, 0.0f, 0.0f, 0.0f);   // worldToLocalMatrixでのオフセット指定

    protected float m_timer = 0.0f;
    /// <summary>
    /// Span between paramScaleMin and paramScaleMax, cached in Start; for example 1 and 3 give 2.
    /// </summary>
    protected float m_scaleRate = 0.0f;


    //-------------------------------------------------------------
    // Accessor

    public float ScaleAnimationSecond
    {
        get { return m_scaleAnimationSecond; }
        set { m_scaleAnimationSecond = value; }
    }
    public float DestroySecond
    {
        get { return m_destroySecond; }
        set { m_destroySecond = value; }
    }
    public Vector4 PosOffset
    {
        get { return m_posOffset; }
        set { m_posOffset = value; }
    }


    //-------------------------------------------------------------
    // Function : MonoBehaviour以下

    // 初期化
    public override void Start()
    {
        // AddTimeScoreのStartを呼ぶ
        base.Start();

        // 独自パラメータ初期化
        m_timer = 0.0f;
        // Computed only here, so changing paramScaleMin or paramScaleMax after Start does not
        // change the span.
        m_scaleRate = paramScaleMax - paramScaleMin;
    }

    // 毎フレーム更新
    protected override void Update()
    {
        if (IsEnd)
        {
            return;
        }

        // タイマー更新
        m_timer += Singleton<TimeManager>.I.DeltaTimeUI;
        // The lifetime check comes before layout, so the frame that ends the popup does not move
        // or rescale it.
        if (m_timer >= m_destroySecond)
        {
            // 死亡
            IsEnd = true;
            Util.SafeInvoke<AddTimeScore>(OnComplete, this);
            return;
        }

        // 座標計算
        transform.localPosition = transform.parent.worldToLocalMatrix * Get2DStartPosition() + m_posOffset;

        // 拡大計算
        float scaleRate = System.Math.Min(m_timer, m_scaleAnimationSecond);
        // Elapsed time is capped at m_scaleAnimationSecond, so the curve is sampled over 0..1 and
        // then holds. With min 1, max 3 and a curve value of 0.5, the scale is 0.5*2+1 = 2.
        float scaleVal = m_scaleCurve.Evaluate(scaleRate / m_scaleAnimationSecond) * m_scaleRate + paramScaleMin;
        // The clamp keeps curves that overshoot 0..1 within the min to max scale range.
        scaleVal = Mathf.Clamp(scaleVal, paramScaleMin, paramScaleMax);
        transform.localScale = new Vector3(scaleVal, scaleVal, scaleVal);

        // 色計算
        UpdateColor();
    }
}
