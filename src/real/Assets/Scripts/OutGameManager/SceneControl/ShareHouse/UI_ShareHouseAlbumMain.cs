/*
 * Builds the album's main page: player name and comment, the count of unlocked stills against the
 * total, and a grid with one entry per still. Setup stores the callbacks and the param and calls
 * UpdateList, which rebuilds every grid entry from m_Param.stillList. Selecting an entry passes
 * its StillData to the onSelect callback, and the back button calls onBack. GetCurrentPageDataList
 * returns the same whole list the grid was built from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_ShareHouseAlbumMain : MonoBehaviour
{
    private const string HeroCharaIconImgName = "icn_face_00010_001";

    [SerializeField]
    private UI_ShareHouseTextureLoader m_HeroTexture;

    [SerializeField]
    private UILabel m_UserName;

    [SerializeField]
    private UILabel m_PostCount;

    [SerializeField]
    private GameObject m_OriginItem;

    [SerializeField]
    private UIGrid m_ListGrid;

    [SerializeField]
    private Transform m_ListRoot;

    [SerializeField]
    private UIPanel m_ListPanel;

    [SerializeField]
    private GameObject m_PostRoot;

    [SerializeField]
    private UILabel m_Comment;

    [SerializeField]
    private UILabel m_PostMax;

    private List<UI_ShareHouseAlbumMainListItem> m_ItemList = new List<UI_ShareHouseAlbumMainListItem>();

    private Action m_OnBack;

    private Action<ShareHouseAlbumModel.StillData> m_SelectStill;
    private ShareHouseAlbumModel.Param m_Param;

    public UIPanel ListPanel
    {
        get
        {
            return m_ListPanel;
        }
    }

    public UIGrid Grid
    {
        get
        {
            return m_ListGrid;
        }
    }

    private void Start()
    {
        // The template and the post area stay hidden until Setup fills them.
        m_OriginItem.gameObject.SetActive(false);
        m_PostRoot.SetActive(false);
    }

    public void Setup(ShareHouseAlbumModel.Param param, Action onBack, Action<ShareHouseAlbumModel.StillData> onSelect)
    {
        m_OnBack = onBack;
        m_SelectStill = onSelect;
        m_Param = param;

        m_PostRoot.SetActive(true);

        m_HeroTexture.Setup(UI_ShareHouseUtil.CreateCharacterIconPath(HeroCharaIconImgName), false);
        // Name and comment are set only when player info exists; otherwise the labels keep
        // whatever text they had.
        if (Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.m_Player != null && Singleton<GlobalDataManager>.I.m_Player.info != null)
        {
            m_UserName.text = Singleton<GlobalDataManager>.I.m_Player.info.GetSanitizedName();
            m_Comment.text = Singleton<GlobalDataManager>.I.m_Player.info.comment;
        }
        // 12 stills with 5 locked shows 7 here and 12 as the maximum.
        m_PostCount.text = param.stillList.Where(o => o.IsLock != true).ToArray().Length.ToString();
        m_PostMax.text = param.stillList.Count.ToString();
        UpdateList();
    }

    public List<ShareHouseAlbumModel.StillData> GetCurrentPageDataList()
    {
        // Returns the held list itself, not a copy.
        return m_Param.stillList;
    }

    private void UpdateList()
    {
        ClearList();

        for(int i = 0; i < m_Param.stillList.Count; i++)
        {
            GameObject go = Instantiate(m_OriginItem);
            // The template is deactivated in Start, so each clone has to be activated.
            go.SetActive(true);
            go.transform.SetParent(m_ListRoot, false);
            var item = go.GetComponent<UI_ShareHouseAlbumMainListItem>();
            item.Setup(m_Param.stillList[i], OnSelectStill);

            m_ItemList.Add(item);
        }

        // The grid is laid out once, after every item has been added.
        m_ListGrid.Reposition();
    }

    /// <summary>
    /// The page number is not used; the whole list is rebuilt.
    /// </summary>
    private void OnChangePage(int page)
    {
        UpdateList();
    }

    private void ClearList()
    {
        for(int i = 0; i<m_ItemList.Count;i ++)
        {
            // DestroyImmediate removes the old items at once, so they are gone from m_ListRoot
            // before new items are added and the grid is repositioned.
            DestroyImmediate(m_ItemList[i].gameObject);
        }

        m_ItemList.Clear();
    }

    private void OnSelectStill(ShareHouseAlbumModel.StillData data)
    {
        // A null still is ignored.
        if (m_SelectStill != null && data != null)
        {
            m_SelectStill(data);
        }
    }

    private void OnClickBack(GameObject button)
    {
        Close();
    }

    private void Close()
    {
        if (m_OnBack != null)
        {
            m_OnBack();
        }
    }

    private void OnDestroy()
    {
        m_OnBack = null;
    }

    private void OnClickHelp(GameObject button)
    {
        var area = ((UI_Area)Singleton<OutGameManager>.I.CurrentGroup);

        if (area == null)
        {
            return;
        }

        // Help is ignored while the area's map is under camera control; otherwise it is handed to
        // the area's AreaWVBtn.
        if (area.m_MapInfo.IsCameraControl())
        {
            return;
        }

        if (area.AreaWVBtn != null)
        {
            area.AreaWVBtn.OnButton(this.gameObject);
        }
    }
}
