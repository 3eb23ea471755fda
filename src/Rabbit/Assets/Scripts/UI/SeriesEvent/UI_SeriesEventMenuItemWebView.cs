/*
 * A news entry in the series-event menu. It shows a title and, on tap, opens its URL in the
 * notification view after GlobalDataManager.GetNotificationUrl converts it. Close does nothing,
 * and input starts disabled until the menu enables the single collider.
 */
using UnityEngine;

public class UI_SeriesEventMenuItemWebView : MonoBehaviour, ISeriesEventMenuItem {
    [SerializeField]
    private UILabel m_labelTitle;
    [SerializeField]
    private UISprite m_flameSprite;
    [SerializeField]
    private Collider m_collider;
    
    private string m_webViewURL;

    public void Open(SeriesEventModel.IInfo info) {
        // Open expects a WebViewInfo; any other IInfo makes this cast null.
        SeriesEventModel.WebViewInfo webViewInfo = info as SeriesEventModel.WebViewInfo;
        m_webViewURL = webViewInfo.url;
        m_labelTitle.text = webViewInfo.title;

        this.SetInputEnable(false);
    }
    public void OnButton() {
        Singleton<NotificationManager>.I.Open(GlobalDataManager.GetNotificationUrl(m_webViewURL), null);
    }

    public void Close() {

    }

    public void SetAtlas(UIAtlas atlas) {
        m_flameSprite.atlas = atlas;
        // News entries use the atlas's "wflame" frame, while event entries use "eflame".
        m_flameSprite.spriteName = "wflame";
    }

    public void SetInputEnable(bool enable) {
        m_collider.enabled = enable;
    }
}
