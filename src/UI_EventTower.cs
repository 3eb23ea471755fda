/*
 * Sets up the tower event screen: the current location's name, a banner texture loaded from the
 * location's buttonName, and quest list items stacked in a scroll view. The banner path is kept so
 * OnDestroy can unload it with this object as owner, matching the load.
 */
using UnityEngine;

public class UI_EventTower : MonoBehaviour
{
    [SerializeField]
    UIButton m_helpButton;

    [SerializeField]
    UI_EventTowerName m_towerName;

    public static readonly Vector3 LocationImagePos = new Vector3(0f, 168f, 0f);

    [SerializeField]
    UITexture m_banner;

    [SerializeField]
    UIPanel m_questList;

    [SerializeField]
    UIScrollView m_scrollView;

    string m_assetPath;

    UI_Area m_areaUI;

    public void Setup(UI_Area _areaUI)
    {
        m_areaUI = _areaUI;
        m_towerName.SetName(Singleton<GlobalDataManager>.I.m_CurrentLocation.name);

        // The path is stored even when empty, so the check in OnDestroy also covers a location
        // without a banner.
        if (!string.IsNullOrEmpty(m_assetPath = Singleton<GlobalDataManager>.I.m_CurrentLocation.buttonName))
        {
            Singleton<ResourceManager>.I.LoadAsyncRequest(m_assetPath, this, asset =>
            {
                var texture = asset.asset as Texture2D;
                if (texture != null)
                {
                    m_banner.mainTexture = texture;
                    // Resizes the widget to the loaded texture's pixel size.
                    m_banner.MakePixelPerfect();
                }
            }, is_caching: true, is_cache_clear: false, is_non_cache_load: true);
        }
    }

    public void SetQuestListItem(int index, UI_QuestListItem item)
    {
        item.transform.parent = m_questList.transform;
        // Items stack downward 220 units apart from y 400: index 0 sits at 400 and index 2 at -40.
        item.transform.localPosition = new Vector3(0f, 400f - 220f*index, 0f);
        var dragScrollView = item.GetComponentInChildren<UIDragScrollView>();
        if (dragScrollView != null)
        {
            // Linking the item's drag handler to this scroll view lets drags on the item scroll
            // the list.
            dragScrollView.scrollView = m_scrollView;
        }
    }

    #region unity callbacks
    void OnDestroy()
    {
        // Skipped when no banner path was set or when the resource manager is already gone.
        if (!string.IsNullOrEmpty(m_assetPath) && Singleton<ResourceManager>.IsValid())
        {
            Singleton<ResourceManager>.I.Unload(m_assetPath, this);
        }
    }
    #endregion

    #region UI callbacks
    void OnButtonHelp()
    {
        UI_EventTowerDialog.Open(m_areaUI, null);
    }
    #endregion
}
