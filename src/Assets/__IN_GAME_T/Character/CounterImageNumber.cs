/*
 * Shows a count as image digits in a fixed white color and, when the object is active in the
 * hierarchy, pops the digit group from half size to full size with a 0.5 s elastic tween. Each
 * Setup first cancels the previous scale tween, so only one tween drives the digits at a time.
 */
using UnityEngine;

/// <summary>
/// カウンター画像数値テキスト
/// </summary>
public class CounterImageNumber : ImageNumberText
{
    private Color fontColor = Color.white;

    LWTween tween;

    public override void Start()
    {
        transform.localScale = Vector3.one * baseScale;
    }

    public void Setup(int count_value)
    {
        SetupNumbers(false, count_value, false);

        SetColor(fontColor);

        // A rapid re-setup must stop the old tween before starting a new one, or two ScaleTo
        // tweens would fight over numbersParent.
        if (tween != null)
        {
            Singleton<LWTweenManager>.I.RemoveTween(tween);
            tween = null;
        }
        
        if(gameObject.activeInHierarchy)
        {
            numbersParent.localScale = Vector3.one;
            Scale();
        }
    }

    void Scale()
    {
        numbersParent.localScale = Vector3.one * 0.5f;

        Vector3 endScale = Vector3.one;

        tween = Singleton<LWTweenManager>.I.AddTween(0.0f, 1.0f, 0.5f, 0f, new LWTween.Ease(LWTween.EaseType.easeOutElastic), LWTween.ScaleTo(numbersParent, endScale));
    }
}
