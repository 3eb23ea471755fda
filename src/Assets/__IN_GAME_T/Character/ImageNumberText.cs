/*
 * Shows an integer as a row of pooled ImageNumber digits borrowed from CachedObjectManager.
 * SetupNumbers releases the current digits and calls the static PlaceNumbers. PlaceNumbers lays
 * the digits out left to right, optionally with a gap before each group of three counted from the
 * right, then centers the row on the parent and adds the digits to the given list. SetColor works
 * on that list, and ReleaseNumbers gives each digit back and empties it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 画像の数字(ImageNumber)を並べて数値を表示する
/// </summary>
public class ImageNumberText : MonoBehaviour
{
    private const string IMAGE_NUMBER_PATH = "Common/Prefabs/ImageNumber";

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

    protected List<ImageNumber> numbers = new List<ImageNumber>();

    public virtual void Start()
    {
    }

    /// <summary>
    /// value を数字画像で並べる (中央揃え)
    /// </summary>
    /// <param name="isPlus">回復などの加算表示 (位置は呼び出し側で合わせる)</param>
    /// <param name="value">表示する値</param>
    /// <param name="doAggregateDigit">3桁ごとに区切って表示する</param>
    protected void SetupNumbers(bool isPlus, int value, bool doAggregateDigit)
    {
        ReleaseNumbers();
        // isPlus is not used for the layout here; the sign is never drawn.
        PlaceNumbers(numbers, numbersParent, value, doAggregateDigit, digitWidth, groupSpace);
    }

    /// <summary>
    /// value の数字画像を借りて parent の下に中央揃えで並べ、numbers に足す. 並べた幅を返す
    /// </summary>
    internal static float PlaceNumbers(List<ImageNumber> numbers, Transform parent, int value, bool doAggregateDigit, float digitWidth, float groupSpace)
    {
        // Uses the absolute value, so negative numbers show without a minus.
        string digits = Mathf.Abs(value).ToString();
        float[] xs = new float[digits.Length];
        float x = 0f;
        for (int i = 0; i < digits.Length; i++)
        {
            xs[i] = x;
            x += digitWidth;
            // rest counts the digits still to the right; with grouping, 1234567 gets gaps after 1
            // and after 4.
            int rest = digits.Length - 1 - i;
            if (doAggregateDigit && rest > 0 && rest % 3 == 0)
            {
                x += groupSpace;
            }
        }
        // Centers the first and last digit centers. Example with 3 digits of width 24 and no gaps:
        // x = 72 and the offset is 24, so the digits sit at -24, 0 and 24.
        float offset = (x - digitWidth) * 0.5f;

        for (int i = 0; i < digits.Length; i++)
        {
            CachedObject obj = Singleton<CachedObjectManager>.I.BorrowObject(Resources.Load(IMAGE_NUMBER_PATH) as GameObject);
            ImageNumber number = obj as ImageNumber;
            number.transform.parent = parent;
            number.transform.localScale = Vector3.one;
            number.transform.localPosition = new Vector3(xs[i] - offset, 0f, 0f);
            // A character minus '0' gives that digit's value, 0 to 9.
            number.Setup(digits[i] - '0');
            numbers.Add(number);
        }
        // The width returned includes the last digit and any group gaps.
        return x;
    }

    public void SetColor(Color color)
    {
        for (int i = 0; i < numbers.Count; i++)
        {
            numbers[i].SetColor(color);
        }
    }

    protected void ReleaseNumbers()
    {
        for (int i = 0; i < numbers.Count; i++)
        {
            // Hands each digit back to the pool; the list is then emptied so no released object is
            // reused here.
            numbers[i].Release();
        }
        numbers.Clear();
    }
}
