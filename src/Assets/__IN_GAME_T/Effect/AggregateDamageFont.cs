/*
 * Animates one aggregated damage number and owns two optional children borrowed from the object
 * cache: an element damage font and a hit counter. SetupNormal cancels stored tweens, resets the
 * transforms, initializes the digits and then takes one of two paths. The Bad path shakes, drifts
 * down and greys the number, then squashes it flat. The other path pops the number from an
 * enlarged size, may flash it yellow, then fades it out. Both end in Release, which returns the
 * children to the cache. OnUpdateChildren runs alongside these tweens to keep the children placed.
 */
using UnityEngine;

/// <summary>
/// まとめダメージフォント
/// </summary>
public class AggregateDamageFont : DamageFontBase
{
    HitCounter hitCounter;
    ElementDamageFont elementDamageFont;

    /// <summary>
    /// Kept apart from the stored tweens so a later CreateNormal can cancel just the yellow flash
    /// before starting another.
    /// </summary>
    LWTween goodColorTween;

    /// <summary>
    /// Set to 1 by Reset and to 1 - value during the erase fade, so readers see the fade's
    /// progress.
    /// </summary>
    public float currentAlpha { get; private set; }

    /// <summary>
    /// 通常のセットアップ
    /// </summary>
    public void SetupNormal(int damage_value, Vector3 start_pos, Vector3 attacker_pos, Vector3 offset2D, DamageData.Efficacy damageEfficacy, ColorType colorType, bool doAggregateDigit, bool doAggregateCritical, int attackerTeamId)
    {
        // Old tweens must die first, or their callbacks could move, recolor or release a font that
        // was just reused.
        RemoveStoredTweens();

        Reset();

        Initialize(false, damage_value, damageEfficacy, colorType, doAggregateDigit, attackerTeamId);

        CreateNormal(damage_value, start_pos, attacker_pos, offset2D, damageEfficacy, colorType, doAggregateCritical);
    }

    /// <summary>
    /// 属性のセットアップ
    /// </summary>
    public void SetupElement(int damage_value, DamageData.Efficacy damageEfficacy, ColorType colorType, bool doAggregateDigit, int attackerTeamId)
    {
        // The element font is borrowed once and reused on later calls until Release returns it.
        // Parenting it here makes it move with this font.
        if (elementDamageFont == null)
        {
            CachedObject obj = Singleton<CachedObjectManager>.I.BorrowObject(Resources.Load("Common/Prefabs/ElementDamageFont") as GameObject);

            elementDamageFont = obj.GetComponent<ElementDamageFont>();

            float panelWidth = Singleton<InGameManager>.I.InGameUI.panelWidth;

            elementDamageFont.panelWidth = panelWidth;
            elementDamageFont.transform.parent = transform;
        }

        elementDamageFont.Setup(damage_value, damageEfficacy, colorType, this, doAggregateDigit, attackerTeamId);
    }

    /// <summary>
    /// HITカウンターのセットアップ
    /// </summary>
    public void SetupHitCounter(int count)
    {
        // As with the element font, it is borrowed only once. SetHost and SetNumber run on every
        // call, so a repeated call just updates the shown count.
        if (hitCounter == null)
        {
            CachedObject obj = Singleton<CachedObjectManager>.I.BorrowObject(Resources.Load("Common/Prefabs/HitCounter") as GameObject);

            obj.transform.parent = transform;
            obj.transform.localScale = Vector3.one;
            obj.gameObject.SetActive(true);

            hitCounter = obj.GetComponent<HitCounter>();
        }

        hitCounter.SetHost(this);
        hitCounter.SetNumber(count);
    }

    /// <summary>
    /// 通常の生成
    /// </summary>
    void CreateNormal(int damage_value, Vector3 start_pos, Vector3 attacker_pos, Vector3 offset2D, DamageData.Efficacy damageEfficacy, ColorType colorType, bool doAggregateCritical)
    {
        LWTween tween = null;

        // ダメージ色がBadなら左右に揺れながら下に行き、それ以外なら吹き出しに出る
        damageEfficacy = ValidateEfficacy(colorType, damageEfficacy);

        // The efficacy returned by ValidateEfficacy may differ from the caller's, and it alone
        // selects the path.
        if (damageEfficacy == DamageData.Efficacy.Bad)
        {
            ////////////
            // Bad

            numbersParent.localScale = Vector3.one * baseScale * baseScale;

            // The digits were just scaled to baseScale squared. The start position is saved so
            // OnUpdateBad can shake around its original x.
            backupLocalPos = transform.localPosition;

            Vector3 endPos = transform.localPosition;
            endPos.y -= 20.0f;

            // The three tweens share one length. Only this move tween has a completion callback,
            // which starts the squash in OnCompleteMoveBad.
            tween = Singleton<LWTweenManager>.I.AddTween(0.0f, 1.0f, DamageFontBase.TWEEN_LENGTH_BAD, 0f, new LWTween.Ease(LWTween.EaseType.easeInQuad), LWTween.MoveTo(transform, endPos, true), OnCompleteMoveBad);
            StoreTween(tween);

            tween = Singleton<LWTweenManager>.I.AddTween(0.0f, 1.0f, DamageFontBase.TWEEN_LENGTH_BAD, 0f, new LWTween.Ease(LWTween.EaseType.easeInQuad), OnUpdateBad, null);
            StoreTween(tween);

            tween = Singleton<LWTweenManager>.I.AddTween(0.0f, 1.0f, DamageFontBase.TWEEN_LENGTH_BAD, 0f, new LWTween.Ease(LWTween.EaseType.easeInQuad), OnUpdateChildren, null);
            StoreTween(tween);
        }
        else
        {
            ////////
            // Normal or Great or Good

            // 吹き出し

            Vector3 attacker_scrPos = Singleton<CameraManager>.I.root3D.camera.WorldToScreenPoint(attacker_pos);

            Vector3 start_scrPos = Singleton<CameraManager>.I.root2D.camera.WorldToScreenPoint(start_pos);
            attacker_scrPos.z = start_pos.z;
            Vector3 endPos = start_scrPos + (start_scrPos - attacker_scrPos).normalized * 10f;
            float width = GetWidth() * 0.5f;

            if (endPos.x < width)
            {
                endPos.x = width;
            }
            else if (panelWidth - width < endPos.x)
            {
                endPos.x = panelWidth - width;
            }

            endPos += offset2D;

            endPos = Singleton<CameraManager>.I.root2D.camera.ScreenToWorldPoint(endPos);

            // This tween only updates the children each frame. Its completion starts the fade, so
            // its length sets how long the number stays fully visible.
            tween = Singleton<LWTweenManager>.I.AddTween(0.0f, 1.0f, DamageFontBase.TWEEN_LENGTH_MOVE_NORMAL, 0f, new LWTween.Ease(LWTween.EaseType.easeInQuad), OnUpdateChildren, OnCompleteMove);
            StoreTween(tween);

            // ドカン

            numbersParent.localScale = Vector3.one * baseScale * (doAggregateCritical ? 1.5f : 1.25f);

            // Shrinks from 1.5x baseScale (critical) or 1.25x back to baseScale in 30% of the move
            // time. With baseScale 1 it goes from 1.5 to 1.
            tween = Singleton<LWTweenManager>.I.AddTween(0.0f, 1.0f, DamageFontBase.TWEEN_LENGTH_MOVE_NORMAL * 0.3f, 0f, new LWTween.Ease(LWTween.EaseType.easeInBack), LWTween.ScaleTo(numbersParent, Vector3.one * baseScale));
            StoreTween(tween);

            // グッド色

            if (damageEfficacy == DamageData.Efficacy.Great || damageEfficacy == DamageData.Efficacy.Excellent)
            {
                // Removing the previous flash keeps two color tweens from writing the digits at
                // once.
                if (goodColorTween != null)
                {
                    Singleton<LWTweenManager>.I.RemoveTween(goodColorTween);
                    goodColorTween = null;
                }

                // Fades from yellow to baseColor over the full move time.
                goodColorTween = Singleton<LWTweenManager>.I.AddTween(0.0f, 1.0f, DamageFontBase.TWEEN_LENGTH_MOVE_NORMAL, 0f, new LWTween.Ease(LWTween.EaseType.easeInQuad), OnUpdateGood);
            }
        }

        // Runs after either path has set its start scale and replaces it with 3x baseScale, which
        // then eases back to baseScale over the full move time.
        if (colorType == ColorType.Judgment)
        {
            ////////
            // 判定表示

            numbersParent.localScale = Vector3.one * baseScale * 3.0f;

            LWTween tween2 = Singleton<LWTweenManager>.I.AddTween(0.0f, 1.0f, DamageFontBase.TWEEN_LENGTH_MOVE_NORMAL, 0f, new LWTween.Ease(LWTween.EaseType.easeInCirc), LWTween.ScaleTo(numbersParent, Vector3.one * baseScale));
            StoreTween(tween2);
        }
    }

    /// <summary>
    /// Normal or Great or Good, 動き終わったら消える時のコールバック
    /// </summary>
    void OnCompleteMove()
    {
        // The yellow tween was added with this move tween's length, so it is treated as finished
        // and its reference is dropped.
        goodColorTween = null;

        transform.rotation = Quaternion.identity;

        LWTween tween = null;

        // Fades alpha from 1 to 0, then releases the font and its children.
        tween = Singleton<LWTweenManager>.I.AddTween(0.0f, 1.0f, DamageFontBase.TWEEN_LENGTH_REMOVE_NORMAL, 0f, new LWTween.Ease(LWTween.EaseType.easeInQuad), OnUpdateErase, () => { OnCompleteErase(); });
        StoreTween(tween);

        tween = Singleton<LWTweenManager>.I.AddTween(0.0f, 1.0f, DamageFontBase.TWEEN_LENGTH_REMOVE_NORMAL, 0f, new LWTween.Ease(LWTween.EaseType.easeInQuad), OnUpdateChildren, null);
        StoreTween(tween);
    }

    /// <summary>
    /// Bad, 飛び跳ねてる奴
    /// </summary>
    void OnUpdateBad(float value)
    {
        // The sign flips on every update, so x jumps between +4(1 - value) and -4(1 - value)
        // around the saved x. At value 0.25 the offset is ±3, and it shrinks to 0 at the end.
        float sign = isShake ? 1.0f : -1.0f;

        transform.localPosition = new Vector3(backupLocalPos.x + (sign * 4f * (1.0f - value)), transform.localPosition.y, transform.localPosition.z);

        SetColor(Color.Lerp(Color.white, Color.gray, value));

        isShake = !isShake;
    }

    /// <summary>
    /// Great, グッド色に戻ってく感じ
    /// </summary>
    void OnUpdateGood(float value)
    {
        SetColor(Color.Lerp(Color.yellow, baseColor, value));
    }


    /// <summary>
    /// Bad, 飛び跳ねた後
    /// </summary>
    void OnCompleteMoveBad()
    {
        transform.rotation = Quaternion.identity;

        LWTween tween = null;

        // Keeps the x and z scale and collapses only y, so the number squashes flat before
        // Release.
        Vector3 endScale = numbersParent.localScale;
        endScale.y = 0.0f;

        tween = Singleton<LWTweenManager>.I.AddTween(0.0f, 1.0f, DamageFontBase.TWEEN_LENGTH_REMOVE_BAD, 0f, new LWTween.Ease(LWTween.EaseType.easeInQuad), LWTween.ScaleTo(numbersParent, endScale), () => { OnCompleteErase(); });
        StoreTween(tween);

        tween = Singleton<LWTweenManager>.I.AddTween(0.0f, 1.0f, DamageFontBase.TWEEN_LENGTH_REMOVE_BAD, 0f, new LWTween.Ease(LWTween.EaseType.easeInQuad), OnUpdateChildren, null);
        StoreTween(tween);
    }

    void OnCompleteMoveGreat()
    {
        OnCompleteMove();
    }

    void OnUpdateErase(float value)
    {
        // value 0.4 gives alpha 0.6.
        float alpha = 1f - value;

        SetAlpha(alpha);

        currentAlpha = alpha;
    }

    void OnUpdateChildren(float value)
    {
        // The null checks are needed because the children exist only after SetupElement or
        // SetupHitCounter has been called.
        if (elementDamageFont != null) { elementDamageFont.UpdatePosition(); }
        if (hitCounter != null) { hitCounter.UpdateTransform(); }
    }

    void OnCompleteErase()
    {
        Release();
    }

    void Reset()
    {
        currentAlpha = 1f;
        cachedTransform.localScale = Vector3.one;
        numbersParent.localPosition = Vector3.zero;
        numbersParent.localScale = Vector3.one;
    }

    /// <summary>
    /// The children are released and their fields cleared first, so a reused instance borrows fresh
    /// ones instead of keeping stale references.
    /// </summary>
    public override void Release()
    {
        if (elementDamageFont != null)
        {
            elementDamageFont.Release();
            elementDamageFont = null;
        }

        if (hitCounter != null)
        {
            hitCounter.Release();
            hitCounter = null;
        }

        base.Release();
    }
}
