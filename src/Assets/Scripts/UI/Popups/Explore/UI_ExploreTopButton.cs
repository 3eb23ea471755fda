/*
 * Fills one explore top button from a list entry. SetUp stores the entry and its event id, and
 * shows or hides the time-limit label. It then either shows the fallback banner text or loads the
 * banner texture asynchronously.
 */
using UnityEngine;

/// <summary>
/// トップボタン
/// </summary>
public class UI_ExploreTopButton : MonoBehaviour
{

    
    [SerializeField]
    public int eventId = 0;
    [SerializeField] UITexture textureBanner;
    [SerializeField] GameObject m_bannerText;
    [SerializeField]
    public UILabel limitTimeInfo = null;

    public ExploreListModel.Param.ListData m_ListData = null;

    /// <summary>
    /// set list to Top_information
    /// </summary>
    public void SetUp(ExploreListModel.Param.ListData ld)
    {
        m_ListData = ld;
        eventId = ld.eventId;

        // An empty time-limit string hides the label rather than showing blank text.
        if (ld.limitTimeInfo != string.Empty)
        {
            limitTimeInfo.text = ld.limitTimeInfo;
            limitTimeInfo.gameObject.SetActive(true);
        }
        else
        {
            limitTimeInfo.gameObject.SetActive(false);
        }



        // With no banner image name, the fallback text stays visible and no texture request is
        // made.
        if (ld == null || ld.bannerImg == string.Empty)
        {
            m_bannerText.SetActive(true);
            return;
        }

    // if banner is not empty, banner displayed, banner text disabled
		m_bannerText.SetActive(false);
        // Clearing the texture first keeps a previous banner from showing while the new one loads.
        textureBanner.mainTexture = null;
        Singleton<ResourceManager>.I.LoadAsyncRequest(
                  ld.PathTopEventBannerImg
                  , this
                  , (asset) =>
                  {
                      // The callback runs later. If the component has been destroyed by then,
                      // Unity's null check skips the assignment.
                      if (textureBanner != null)
                      {
                          textureBanner.mainTexture = asset.asset as Texture2D;
                          textureBanner.MakePixelPerfect();
                          textureBanner.gameObject.SetActive(true);
                      }
                  }
                  , true
                  , false
                  , true
  );
    }
}
