using UnityEngine;

/// <summary>
/// 画像の数字1桁 (Common/Prefabs/ImageNumber). CachedObjectManager から借りて使い、Release で返す
/// </summary>
public class ImageNumber : CachedObject
{
    [SerializeField]
    private UISprite m_Sprite;

    // スプライト名は prefix + 数字
    [SerializeField]
    private string m_SpritePrefix = "num_";

    /// <summary>
    /// 表示する数字(0-9)
    /// </summary>
    public void Setup(int number)
    {
        // Out-of-range values are clamped: 12 shows digit 9 and -3 shows digit 0. With the default
        // prefix, 7 becomes sprite "num_7".
        m_Sprite.spriteName = m_SpritePrefix + Mathf.Clamp(number, 0, 9).ToString();
        gameObject.SetActive(true);
    }

    public void SetColor(Color color)
    {
        m_Sprite.color = color;
    }
}
