/*
 * Shows one drop item icon. Ids below COLOR_RUNE_MAX switch on one of the preset rune textures,
 * and other ids load an item image asynchronously through ResourceManager. The loaded asset path
 * is remembered so that the next SetItemIcon call or OnDestroy unloads it.
 */
using UnityEngine;
using System.Collections.Generic;

//探索の詳細画面とマップ画面で使用するアイテムドロップのアイテムのUI処理
public class UI_ExploreDropItem : MonoBehaviour
{
    const int COLOR_RUNE_MAX = 100700;
    [SerializeField]
    List<UITexture> m_TexturesColorRune;
    [SerializeField]
    UITexture m_TextureIcon ;

    string m_pathAsset = string.Empty;

    void OnDestroy()
    {
        ReleaseAsset();
    }

    /// <summary>
    /// Releases the previous asset and hides every rune texture first, so reusing the item never
    /// leaves an older icon showing.
    /// </summary>
    public void SetItemIcon(int itemId)
    {
        ReleaseAsset();
        HideAllTexture();

        SetTexture(itemId);
    }

    protected virtual void SetTexture (int itemId)
    {
        if (itemId < COLOR_RUNE_MAX)
        {
          ShowColorRuneTexture(itemId);
        }
        else
        {
          ShowItemTexture(itemId);
        }
    }

    private void HideAllTexture()
    {
        if (m_TexturesColorRune == null) return;
        m_TexturesColorRune.ForEach(tex => tex.gameObject.SetActive(false));
    }



    private void ShowColorRuneTexture(int itemId)
    {
        int index = 0;

        // The hundreds digit picks the texture; for example, 100320 / 100 = 1003, 1003 % 10 = 3,
        // so index 2. A zero digit gives -1 and shows nothing.
        index =(itemId/100 % 10)-1;

        if (index < 0) return;

        if (m_TexturesColorRune != null && m_TexturesColorRune.Count > index)
        {
            m_TexturesColorRune[index].gameObject.SetActive(true);
        }
    }

    private void ReleaseAsset()
    {
        if(!string.IsNullOrEmpty(m_pathAsset) && Singleton<ResourceManager>.IsValid())
        {
          Singleton<ResourceManager>.I.Unload(m_pathAsset, this);
        }

        m_pathAsset = string.Empty;
    }


    protected void ShowItemTexture(int itemId)
    {
        string path = ItemModel.GetImagePath(itemId);
        // 一旦非表示
        m_TextureIcon.gameObject.SetActive(false);
        // The path is stored before the manager check, so ReleaseAsset later unloads it with this
        // component as owner.
        m_pathAsset = path;
        if(!Singleton<ResourceManager>.IsValid()) return;

        // 画像読み込み
        Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (AssetModel asset) =>
        {
            // The guard covers the component being destroyed before the load finishes and a failed
            // load.
            if (m_TextureIcon != null && asset != null && asset.asset != null)
            {
                m_TextureIcon.gameObject.SetActive(true);
                m_TextureIcon.mainTexture = asset.asset as Texture2D;
            }
        },
        true,
        false,
        true);
    }

}
