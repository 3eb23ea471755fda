/*
 * Builds one entry of the revival gacha list. It holds a banner that forwards taps to the caller
 * and a tinted background. For gachas with exchange tickets it also adds a limit alert and a
 * held-ticket count under their locators. An entry whose open time is later than the current time
 * is shown as coming soon: it is dimmed, its end time is hidden, its coming-soon text is shown,
 * and taps are ignored. Setup returns the background sprite's height so the caller can stack
 * entries.
 */
using UnityEngine;

/// <summary>
/// 復刻ガチャのアイテム
/// </summary>
public class UI_GachaRevivalItem : MonoBehaviour
{
    static Color OPEN_TEXTURE_COLOR = Color.white;
    static Color COMING_SOON_TEXTURE_COLOR = new Color(0.243137f, 0.243137f, 0.243137f, 1.0f); // <- GachaTop.unityあたりから

    [SerializeField]
    UI_GachaEventBanner m_banner;

    [SerializeField]
    UISprite m_bgSprite;

    [SerializeField]
    private Transform m_ticketLimitAlertLocator;
    private UI_GachaTicketLimitAlert m_ticketLimitAlert;

    [SerializeField]
    private Transform m_itemPossessionLocator;
    private UI_GachaItemPossession m_itemPossession;

    [SerializeField]
    UILabel m_comingSoonText;

    public float Setup(GachaRevivalGachaModel model, AssetsModel assets, string currentTime, System.Action<GachaRevivalGachaModel> onButton)
    {
        // This compares two strings, which orders times correctly only when both use the same
        // fixed-width digit format, as the caller's "yyyyMMddHHmm" does.
        bool isComingSoon = (model.openScheduled.CompareTo(currentTime) > 0);
        m_banner.Setup(model, assets, (x) =>
        {
            // The flag is captured at setup, so taps are ignored even when no BoxCollider exists
            // to disable.
            if (isComingSoon) { return; }
            Util.SafeInvoke(onButton, x.model as GachaRevivalGachaModel);
        });

        m_comingSoonText.gameObject.TrySetActive(isComingSoon);

        if (isComingSoon)
        {
            m_bgSprite.color = COMING_SOON_TEXTURE_COLOR;
            m_banner.SetBannerColor(COMING_SOON_TEXTURE_COLOR);
            m_banner.SetActiveTimeIndicator(false);    // 想定終了日時を隠す
            m_comingSoonText.text = model.comingSoonText;

            // タップできなくする
            var boxCollider = this.gameObject.GetComponent<BoxCollider>();
            if (boxCollider != null)
            {
                boxCollider.enabled = false;
            }
        }
        else
        {
            m_bgSprite.color = OPEN_TEXTURE_COLOR;
            m_banner.SetBannerColor(OPEN_TEXTURE_COLOR);
        }

        // Old-style banners hide the background, but the returned height is still taken from it.
        m_bgSprite.gameObject.TrySetActive(!model.IsOldStyleBanner);

        // Both locators start hidden, so gachas without tickets show neither the alert nor the
        // count.
        m_ticketLimitAlertLocator.gameObject.TrySetActive(false);
        m_itemPossessionLocator.gameObject.TrySetActive(false);

        // 交換チケットがある限定ガチャ用のアイテム画像を生成
        if (model.ticketIds.Length > 0)
        {
            m_ticketLimitAlertLocator.gameObject.TrySetActive(true);
            this.RefreshTicketLimitAlert(model);

            m_itemPossessionLocator.gameObject.TrySetActive(true);
            this.RefreshTicketCount(model);
        }

        return m_bgSprite.height;
    }

    /// <summary>
    /// Created once under its locator and set up again with the ticket ids on each call.
    /// </summary>
    private void RefreshTicketLimitAlert(GachaRevivalGachaModel model)
    {
        if (m_ticketLimitAlert == null)
        {
            m_ticketLimitAlert = UI_Util.CreateUI<UI_GachaTicketLimitAlert>(m_ticketLimitAlertLocator, "Gacha/UI_GachaTicketLimitAlert");
        }
        m_ticketLimitAlert.Setup(model.ticketIds);
    }

    /// <summary>
    /// Uses the list-style possession prefab, created once and reused on repeated Setup.
    /// </summary>
    private void RefreshTicketCount(GachaRevivalGachaModel model)
    {
        if (m_itemPossession == null)
        {
            m_itemPossession = UI_Util.CreateUI<UI_GachaItemPossession>(m_itemPossessionLocator, "Gacha/UI_GachaItemPossession_List");
        }
        m_itemPossession.Setup(model.ticketIds);
    }
}
