/*
 * Event banner header. Setup hides the header when there is no data or no banner image; otherwise
 * it loads the banner asynchronously. It shows the news button only when a news URL exists,
 * binding m_OnButton to open that URL.
 */
using UnityEngine;

public class UI_ExploreEventHeader : MonoBehaviour
{
    [SerializeField]
    UITexture textureBanner;
    [SerializeField]
    GameObject btnNews;

    public System.Action<UI_ExploreEventHeader> m_OnButton;

    public void Setup(ExploreListModel.Param.ListData p)
    {
        if (p == null || p.bannerImg == string.Empty)
        {
            this.gameObject.SetActive(false);
            return;
        }
        this.gameObject.SetActive(true);

        textureBanner.mainTexture = null;
        // The texture is cleared first so an older banner does not stay visible while the new one
        // loads.
        Singleton<ResourceManager>.I.LoadAsyncRequest(p.PathBannerImg, this, (asset) =>
        {
            if (textureBanner != null)
            {
                textureBanner.mainTexture = asset.asset as Texture2D;
            }
            textureBanner.MakePixelPerfect();

        }, true, false, true);

        //お知らせボタン
        if (p.newsUrl != string.Empty)
        {
            btnNews.SetActive(true);
            // The URL is APP_HOST followed by the relative news path, then passed through
            // ReplaceUrl; it is captured once per Setup.
            var url = Singleton<NotificationManager>.I.ReplaceUrl(NetworkManager.APP_HOST + p.newsUrl);
            m_OnButton = (UI_ExploreEventHeader b) =>
            {
                Singleton<NotificationManager>.I.Open(url, null);
            };
        }
        else
        {
            btnNews.SetActive(false);
        }
    }

    public void OnButton(GameObject buttonObj)
    {
        // The button is matched by its GameObject name, so renaming that object in the scene stops
        // the news handler from firing.
        switch (buttonObj.name)
        {
            case "Sprite (btn_news)":
                if (m_OnButton != null) m_OnButton(this);
                break;
        }

    }
}
