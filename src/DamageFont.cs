/*
 * Animates one damage number built from per-digit ImageNumber objects held in numbers. Setup
 * chooses a path from the efficacy: Bad shrinks the number, drops it 20 units with a shake and a
 * grey fade, then squashes each digit flat. Other efficacies move it to an offset screen target,
 * and Great or Excellent also shrink it from three times size with a yellow tint, then fade and
 * raise each digit. Each digit's last tween releases that digit in OnCompleteErase, and the whole
 * font is released once numbers is empty. Every tween goes through StoreTween.
 */
using UnityEngine;
using System.Collections.Generic;

public class DamageFont : DamageFontBase
{
    public void Setup(bool isPlus, int damage_value, Vector3 start_pos, Vector3 attacker_pos, Vector3 offset2D, DamageData.Efficacy damageEfficacy, ColorType colorType, bool doAggregateDigit, int attackerTeamId)
    {
        // NOTE: 数値を分割するよりも早く初期化する必要がある書式で始まるコードがある
        Initialize(isPlus, damage_value, damageEfficacy, colorType, doAggregateDigit, attackerTeamId);

        LWTween tween = null;

        // The efficacy returned by ValidateEfficacy, not the one passed in, decides which
        // animation is used.
        damageEfficacy = ValidateEfficacy(colorType, damageEfficacy);

        if (damageEfficacy == DamageData.Efficacy.Bad) {
            // Bad numbers use baseScale squared, so a baseScale of 0.8 gives 0.64.
            transform.localScale = Vector3.one * baseScale * baseScale;
            backupLocalPos = transform.localPosition;
            Vector3 to = transform.localPosition;
            to.y -= 20;

            tween = Singleton<LWTweenManager>.I.AddTween(0, 1f, DamageFontBase.TWEEN_LENGTH_BAD, 0, new LWTween.Ease(LWTween.EaseType.easeInQuad), LWTween.MoveTo(transform, to, true), OnCompleteMoveBad);
            StoreTween(tween);

            tween = Singleton<LWTweenManager>.I.AddTween(0, 1f, DamageFontBase.TWEEN_LENGTH_BAD, 0, new LWTween.Ease(LWTween.EaseType.easeInQuad), OnUpdateBad);
            StoreTween(tween);
        } else {
            Vector3 line_start = Singleton<CameraManager>.I.root3D.camera.WorldToScreenPoint(attacker_pos);
            Vector3 to = Singleton<CameraManager>.I.root2D.camera.WorldToScreenPoint(start_pos);
            line_start.z = start_pos.z;
            to = Singleton<CameraManager>.I.root2D.camera.ScreenToWorldPoint(to);

            // UIの拡大率を考慮して生成位置に加算する
            Vector3 lossyScale = transform.lossyScale;
            to += Vector3.Scale(offset2D, lossyScale);

            if (isPlus) {
                // A plus value is shifted right by half its rendered width, scaled to world units.
                float widthHalf = GetWidth() * 0.5f * lossyScale.x;
                to.x += widthHalf;
            }

            tween = Singleton<LWTweenManager>.I.AddTween(0, 1f, DamageFontBase.TWEEN_LENGTH_MOVE_NORMAL, 0, new LWTween.Ease(LWTween.EaseType.easeOutQuad), LWTween.MoveTo(transform, to, false), OnCompleteMove);
            StoreTween(tween);

            if (damageEfficacy == DamageData.Efficacy.Great || damageEfficacy == DamageData.Efficacy.Excellent) {
                transform.localScale = Vector3.one * baseScale * 3;
                tween = Singleton<LWTweenManager>.I.AddTween(0, 1f, DamageFontBase.TWEEN_LENGTH_MOVE_NORMAL, 0, new LWTween.Ease(LWTween.EaseType.easeInBack), LWTween.ScaleTo(transform, Vector3.one * baseScale), null);
                StoreTween(tween);

                tween = Singleton<LWTweenManager>.I.AddTween(0, 1f, DamageFontBase.TWEEN_LENGTH_MOVE_NORMAL, 0, new LWTween.Ease(LWTween.EaseType.easeInQuad), OnUpdateGood);
                StoreTween(tween);
            } else {
                transform.localScale = Vector3.one * baseScale;
            }
        }

        // Judgment runs after the efficacy branch and overrides its scale with a threefold start
        // that shrinks back to baseScale.
        if (colorType == ColorType.Judgment) {
            transform.localScale = Vector3.one * baseScale * 3;
            tween = Singleton<LWTweenManager>.I.AddTween(0, 1f, DamageFontBase.TWEEN_LENGTH_MOVE_NORMAL, 0, new LWTween.Ease(LWTween.EaseType.easeInCirc), LWTween.ScaleTo(transform, Vector3.one * baseScale), null);
            StoreTween(tween);
        }

        // This check comes last, so elemental colour types always end at plain baseScale,
        // cancelling any threefold start set above.
        if (IsElementalColorType(colorType)) {
            transform.localScale = Vector3.one * baseScale;
        }
    }

    void OnCompleteMove()
    {
        transform.rotation = Quaternion.identity;
        int i = 0;
        LWTween tween = null;

        foreach (var number in numbers) {
            ImageNumber currentNumber= number;
            // The delay (numbers.Count - i) * 0.1 makes the last digit in the list start first.
            // With three digits, the delays are 0.3, 0.2 and 0.1.
            tween = Singleton<LWTweenManager>.I.AddTween(0, 1f, DamageFontBase.TWEEN_LENGTH_REMOVE_NORMAL, (numbers.Count - i) * 0.1f, new LWTween.Ease(LWTween.EaseType.easeInQuad), OnUpdateErase, () =>
            {
                OnCompleteErase(currentNumber);
            });
            StoreTween(tween);

            Vector3 lp = number.transform.localPosition;
            // Each digit rises to y = 60 while keeping its x.
            lp.y = 60;
            tween = Singleton<LWTweenManager>.I.AddTween(0, 1f, DamageFontBase.TWEEN_LENGTH_REMOVE_NORMAL, (numbers.Count - i) * 0.1f, new LWTween.Ease(LWTween.EaseType.easeInQuad), LWTween.MoveTo(number.transform, lp, true), null);
            StoreTween(tween);

            i++;
        }
    }

    void OnUpdateBad(float value)
    {
        float isShakeSign = isShake ? 1f : -1f;
        // The sign flips on every call, so x jitters around backupLocalPos with an amplitude of 4
        // * (1 - value). The amplitude is ±2 at value 0.5 and reaches 0 by the end.
        transform.localPosition = new Vector3(backupLocalPos.x + isShakeSign * 4 * (1 - value), transform.localPosition.y, transform.localPosition.z);
        SetColor(Color.Lerp(Color.white, Color.gray, value));
        isShake = !isShake;
    }

    void OnUpdateGood(float value)
    {
        SetColor(Color.Lerp(Color.yellow, baseColor, value));
    }

    void OnCompleteMoveBad()
    {
        transform.rotation = Quaternion.identity;

        int i = 0;
        LWTween tween = null;

        foreach (var number in numbers) {
            Vector3 scale = number.transform.localScale;
            scale.y = 0;

            ImageNumber currentNumber = number;
            // Each digit's y scale shrinks to 0 with the same staggered delays, and then the digit
            // is erased.
            tween = Singleton<LWTweenManager>.I.AddTween(0, 1f, DamageFontBase.TWEEN_LENGTH_REMOVE_BAD, (numbers.Count - i) * 0.1f, new LWTween.Ease(LWTween.EaseType.easeInQuad), LWTween.ScaleTo(number.transform, scale), () =>
            {
                OnCompleteErase(currentNumber);
            });
            StoreTween(tween);

            i++;
        }
    }

    void OnCompleteMoveGreat()
    {
        OnCompleteMove();
    }

    void OnUpdateErase(float value)
    {
        SetAlpha(1f - value);
    }

    void OnCompleteErase(ImageNumber number)
    {
        number.Release();
        // The font itself is released only after its last digit has been removed.
        numbers.Remove(number);

        if (numbers.Count == 0) {
            Release();
        }
    }
}
