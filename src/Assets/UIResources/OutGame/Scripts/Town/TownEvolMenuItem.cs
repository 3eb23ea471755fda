/*
 * List item for one card in the town awaken/memory menu. Setup stores the card and callbacks,
 * shows the name, hides the icon until it loads, and shows the awaken button only while a next
 * evolve step exists. LoadCharacterIcon runs one icon request at a time with this item as owner.
 * StopLoadIcon clears the loading flag so a late result is ignored, and OnDestroy unloads what was
 * requested. The click handlers pass the card to the stored callbacks with Awake, Memory or as a
 * detail request.
 */
using UnityEngine;
using System;

/// <summary>
/// 街の覚醒/思い出メニューのキャラクターリストアイテム
/// </summary>
public class TownEvolMenuItem : MonoBehaviour
{
    public enum Mode
    {
        Awake,      // 覚醒
        Memory,     // 思い出
    }

    [SerializeField]
    private UILabel m_LabelName;
    [SerializeField]
    private UITexture m_IconTexture;
    [SerializeField]
    private GameObject m_AwakeButton;

    private CardModel.Param m_Card;
    private Action<Mode, CardModel.Param> m_OnStart;
    private Action<CardModel.Param> m_OnDetail;
    private bool m_IsLoadingIcon;

    public void Setup(CardModel.Param card, Action<Mode, CardModel.Param> onStart, Action<CardModel.Param> onDetail)
    {
        m_Card = card;
        m_OnStart = onStart;
        m_OnDetail = onDetail;

        m_LabelName.text = card.name;
        // Stays hidden until LoadCharacterIcon has a texture to show.
        m_IconTexture.gameObject.SetActive(false);
        // 覚醒できる段階が残っているときだけ覚醒ボタン
        m_AwakeButton.SetActive(CardModel.GetNextEvolveStep(card) != CardModel.EvolveStep.None);
    }

    /// <summary>
    /// キャラアイコンの読み込み (表示するときに呼ぶ)
    /// </summary>
    public void LoadCharacterIcon()
    {
        // Needs a card from Setup, and ignores calls while a request is already pending.
        if (m_Card == null || m_IsLoadingIcon)
        {
            return;
        }
        m_IsLoadingIcon = true;
        Singleton<ResourceManager>.I.LoadAsyncRequest(m_Card.GetImagePath(CardModel.Param.ImageKind.Icon), this, (AssetModel asset) => {
            // A cleared flag means StopLoadIcon was called; this == null uses Unity's check for a
            // destroyed item.
            if (!m_IsLoadingIcon || this == null)
            {
                return;
            }
            // Reset before applying, so a later LoadCharacterIcon call can request again.
            m_IsLoadingIcon = false;
            if (asset.asset != null)
            {
                m_IconTexture.mainTexture = asset.asset as Texture2D;
                m_IconTexture.gameObject.SetActive(true);
            }
        });
    }

    /// <summary>
    /// 読み込み中のアイコンを待たない (リストを消すとき)
    /// </summary>
    public void StopLoadIcon()
    {
        m_IsLoadingIcon = false;
    }

    private void OnDestroy()
    {
        if (Singleton<ResourceManager>.IsValid())
        {
            // Releases the icon loaded with this item as owner.
            Singleton<ResourceManager>.I.Unload(this);
        }
    }

    private void OnClickAwake(GameObject button)
    {
        if (m_OnStart != null)
        {
            m_OnStart(Mode.Awake, m_Card);
        }
    }

    private void OnClickMemory(GameObject button)
    {
        if (m_OnStart != null)
        {
            m_OnStart(Mode.Memory, m_Card);
        }
    }

    private void OnClickDetail(GameObject button)
    {
        if (m_OnDetail != null)
        {
            m_OnDetail(m_Card);
        }
    }
}
