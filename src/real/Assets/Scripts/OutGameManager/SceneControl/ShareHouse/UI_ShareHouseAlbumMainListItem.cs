/*
 * Shows one still in the album grid, as a lock icon or as the still's thumbnail loaded through the
 * texture loader, and reports clicks with the still's data.
 */
using System;
using UnityEngine;

public class UI_ShareHouseAlbumMainListItem : MonoBehaviour 
{
    [SerializeField]
    private UISprite m_LockIcon;

    [SerializeField]
    private UI_ShareHouseTextureLoader m_CharacterRoot;

    private ShareHouseAlbumModel.StillData m_Data;
    private Action<ShareHouseAlbumModel.StillData> m_OnClick;

    public void Setup(ShareHouseAlbumModel.StillData data, Action<ShareHouseAlbumModel.StillData> onClick)
    {
        m_Data = data;
        m_OnClick = onClick;

        // A locked still never starts a thumbnail load; only the lock icon is shown.
        if (data.IsLock)
        {
            m_CharacterRoot.gameObject.SetActive(false);
            m_LockIcon.gameObject.SetActive(true);
        }
        else
        {
            m_CharacterRoot.gameObject.SetActive(true);
            m_LockIcon.gameObject.SetActive(false);
            m_CharacterRoot.Setup(ShareHouseAlbumModel.CreateThumbnailPath(data), false);
        }
    }

    private void OnClick(GameObject button)
    {
        if (m_OnClick != null)
        {
            m_OnClick(m_Data);
        }
    }

    private void OnDestroy()
    {
        m_Data = null;
        m_OnClick = null;
    }
}
