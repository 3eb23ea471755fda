/*
 * Pops an emotion sprite up over a talking character. Emote picks the sprite by name and scales it
 * in with iTween, or hides it for NONE and MAX. The local position is the base position for the
 * character type plus a separate offset. Each setter recomputes that sum, so one can change
 * without losing the other.
 */
using UnityEngine;

/// <summary>
/// 会話キャラの頭上に出す感情演出 (びっくり・汗など)
/// </summary>
public class UI_TalkEmoItem : MonoBehaviour
{
    // 感情ごとのスプライト名は prefix + EmoType (小文字)
    [SerializeField]
    private string m_SpritePrefix = "talk_emo_";

    [SerializeField]
    private UISprite m_EmoSprite = null;

    // キャラタイプ(TalkCharaType)ごとの表示位置
    [SerializeField]
    private Vector3[] m_PositionByCharaType = new Vector3[(int)UI_Talk.TalkCharaType.MAX];

    [SerializeField]
    private float m_PopTime = 0.2f;

    private Vector3 m_BasePosition = Vector3.zero;
    private Vector3 m_Offset = Vector3.zero;

    /// <summary>
    /// 感情演出を出す (NONE で消す)
    /// </summary>
    public void Emote(UI_Talk.EmoType emoType)
    {
        // Any running tween is stopped first, so a quick second call doesn't stack scale
        // animations.
        iTween.Stop(gameObject);
        if (emoType == UI_Talk.EmoType.NONE || emoType == UI_Talk.EmoType.MAX)
        {
            gameObject.SetActive(false);
            return;
        }

        // The name is the prefix plus the lowercased enum name: with the default prefix, a member
        // named ABC gives talk_emo_abc.
        m_EmoSprite.spriteName = m_SpritePrefix + emoType.ToString().ToLower();
        gameObject.SetActive(true);
        // Scale is reset to one before ScaleFrom, which animates from zero up to that scale over
        // m_PopTime.
        transform.localScale = Vector3.one;
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "islocal", true, "time", m_PopTime, "easetype", iTween.EaseType.easeOutBack));
    }

    /// <summary>
    /// 子のレンダラー(エフェクト)の描画順
    /// </summary>
    public void SetRendererQueue(int queue)
    {
        foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
        {
            // Renderer.material returns a per-renderer material instance, so the shared material
            // keeps its queue; inactive children are included.
            r.material.renderQueue = queue;
        }
    }

    /// <summary>
    /// キャラタイプの位置からのずれ (演出ごとの位置合わせ, zero で戻す)
    /// </summary>
    public void SetPositionByOffset(Vector3 offset)
    {
        m_Offset = offset;
        transform.localPosition = m_BasePosition + m_Offset;
    }

    /// <summary>
    /// キャラの種類(背の高さなど)に合わせた位置へ
    /// </summary>
    public void SetPositionByCharaType(UI_Talk.TalkCharaType charaType)
    {
        int index = (int)charaType;
        // A type outside the array leaves both the stored base and the position unchanged.
        if (index >= 0 && index < m_PositionByCharaType.Length)
        {
            m_BasePosition = m_PositionByCharaType[index];
            transform.localPosition = m_BasePosition + m_Offset;
        }
    }
}
