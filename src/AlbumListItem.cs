/*
 * Shows one jukebox album as a list entry. It loads the album's cover texture, turns status icons
 * on or off (new, complete, and the two playing icons), and shades and scales itself from a
 * position value it is given. Clicks either open a "not open" dialog for locked albums or pass the
 * album to the parent list. Open stores the parent and then runs Setup. Setup's coroutine replaces
 * the texture and then refreshes the icons. UpdateCondition, UpdateDepth and UpdateStatus can then
 * be called at any time to restyle the entry.
 */
using UnityEngine;
using System;
using System.Collections;

public class AlbumListItem : MonoBehaviour
{
    [SerializeField]
    private UITexture m_Texture;
    [SerializeField]
    private UISprite m_IconNew;
    [SerializeField]
    private UISprite m_IconComplete;
    [SerializeField]
    private UISprite m_IconPlayingUp;
    [SerializeField]
    private UISprite m_IconPlayingBottom;
    [SerializeField]
    private UIButton m_Button;

    /// <summary>
    /// Only Open sets this; calling Setup alone keeps the previous parent, and OnSelect uses it for
    /// every status other than Lock.
    /// </summary>
    private AlbumList m_ParentList;
    private JukeBoxAlbumListModel.Album m_AlbumInfo;

    /// <summary>
    /// Path of the cover currently loaded for this object; empty means nothing has been loaded yet,
    /// so there is nothing to unload.
    /// </summary>
    private string m_TexturePath = string.Empty;
    private readonly string SPRITE_NAME_ICN_COMPLETE = "icn_complete";
    private readonly string SPRITE_NAME_ICN_PLAYING_UP = "icn_albumplaying_up";
    private readonly string SPRITE_NAME_ICN_PLAYING_BOTTOM = "icn_albumplaying_bottom";

    /// <summary>
    /// Write-only switch for whether the entry's button accepts clicks.
    /// </summary>
    public bool IsEnableOpen
    {
        set { m_Button.isEnabled = value; }
    }

    /// <summary>
    /// Gives the complete and playing icons this atlas and their fixed sprite names; m_IconNew
    /// keeps its own atlas and sprite.
    /// </summary>
    public void SetAtlas(UIAtlas atlas)
    {
        m_IconComplete.atlas = atlas;
        m_IconComplete.spriteName = SPRITE_NAME_ICN_COMPLETE;
        
        m_IconPlayingUp.atlas = atlas;
        m_IconPlayingUp.spriteName = SPRITE_NAME_ICN_PLAYING_UP;
        
        m_IconPlayingBottom.atlas = atlas;
        m_IconPlayingBottom.spriteName = SPRITE_NAME_ICN_PLAYING_BOTTOM;
    }

    public void Open(AlbumList parentList, JukeBoxAlbumListModel.Album albumInfo)
    {
        m_ParentList = parentList;
        Setup(albumInfo);
    }

    public void Setup(JukeBoxAlbumListModel.Album albumInfo)
    {
        StartCoroutine(Setup_Imp(albumInfo));
    }

    private IEnumerator Setup_Imp(JukeBoxAlbumListModel.Album albumInfo)
    {
        // リソースの破棄
        if (!string.IsNullOrEmpty(m_TexturePath))
        {
            // Releases the previous cover under the same owner before the path is overwritten, so
            // repeated Setup calls do not keep old textures loaded for this object.
            Singleton<ResourceManager>.I.Unload(m_TexturePath, gameObject);
        }

        m_AlbumInfo = albumInfo;

        // 画像のセットアップ
        m_TexturePath = m_AlbumInfo.GetImgPath();

        // Waits for the load to finish; if the asset or its content is null, the callback returns
        // and mainTexture keeps whatever it held before.
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(m_TexturePath, gameObject, delegate (AssetModel asset)
        {
            if (asset == null || asset.asset == null)
            {
                return;
            }

            m_Texture.mainTexture = (asset.asset as Texture2D);
        }));

        // Resets the tint to opaque white after loading, which undoes any earlier UpdateCondition
        // shading until it is called again.
        m_Texture.color = Color.white;

        // アイコンのセットアップ

        m_IconNew.gameObject.SetActive(false);
        m_IconComplete.gameObject.SetActive(false);
        SetStatusIcon();
    }

    /// <summary>
    /// アルバムの状態で見た目の更新を行う
    /// </summary>
    public void UpdateCondition(float p)
    {
        p = Mathf.Min(p, 1.0f);
        // Alpha is a parabola clamped to 1 with its lowest point at p=0.25. For example, p=0 gives
        // a=1 and s=1.2; p=0.25 gives a=0.8 and s=1.1; p=0.5 gives a=1 and s=1.0; p=1 gives a=1
        // (2.6 clamped) and s=0.8. Only the upper bound of p is clamped, so a negative p gives a
        // scale above 1.2.
        float a = Mathf.Min( (3.2f*p*p-1.6f*p) + 1f, 1f );
        float s = 1.2f - (0.4f * p);

        transform.localScale = new Vector3(s, s, 1.0f);

        // Grey level falls linearly from 1 at p=0 to 0.5 at p=1, so entries darken as p grows; the
        // cover and all icons share the same tint.
        Color cur_color = new Color(1f - (p*0.5f), 1f - (p*0.5f), 1f - (p*0.5f), a);
        m_Texture.color = cur_color;
        m_IconNew.color = cur_color;
        m_IconPlayingUp.color = cur_color;
        m_IconPlayingBottom.color = cur_color;
        m_IconComplete.color = cur_color;
    }

    /// <summary>
    /// 描画優先度を上書きする
    /// </summary>
    public void UpdateDepth(int depth)
    {
        // The cover draws at depth and every icon at depth+1, so the icons render above the cover;
        // each item therefore uses two consecutive depth values.
        m_Texture.depth = depth;
        depth++;
        m_IconNew.depth = depth;
        m_IconPlayingUp.depth = depth;
        m_IconPlayingBottom.depth = depth;
        m_IconComplete.depth = depth;
    }

    /// <summary>
    /// ステータスが変化している可能性があるのでアイコンを更新する
    /// </summary>
    public void UpdateStatus()
    {
        this.SetStatusIcon();
    }

    /// <summary>
    /// ステータスに合わせてアイコンを更新する
    /// </summary>
    private void SetStatusIcon()
    {
        // Hides every icon first, so icons from an earlier album or status never stay visible.
        this.m_IconNew.gameObject.SetActive(false);
        this.m_IconComplete.gameObject.SetActive(false);
        this.m_IconPlayingUp.gameObject.SetActive(false);
        this.m_IconPlayingBottom.gameObject.SetActive(false);

        // Only New and Complete show an icon; Lock, NotComplete and any other value leave all
        // status icons hidden.
        switch ((JukeBoxAlbumListModel.eStatus) m_AlbumInfo.status)
        {
            case JukeBoxAlbumListModel.eStatus.Lock:
            	break;
            case JukeBoxAlbumListModel.eStatus.New:
                this.m_IconNew.gameObject.SetActive(true);
                break;
            case JukeBoxAlbumListModel.eStatus.Complete:
                this.m_IconComplete.gameObject.SetActive(true);
                break;
            case JukeBoxAlbumListModel.eStatus.NotComplete:
                break;
        }

        // The playing pair is independent of status and can appear together with the new or
        // complete icon.
        if (m_AlbumInfo.isPlaying)
        {
            this.m_IconPlayingUp.gameObject.SetActive(true);
            this.m_IconPlayingBottom.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// クリックイベント
    /// </summary>
    public void OnSelect()
    {
        // The decide sound plays on every click, including for locked albums.
        Singleton<SoundManager>.I.Play(SoundManager.SE.decide, false);
        // Locked albums only show an OK dialog and are not passed to the parent list; values
        // outside the four cases do nothing after the sound.
        switch ((JukeBoxAlbumListModel.eStatus) m_AlbumInfo.status)
        {
            case JukeBoxAlbumListModel.eStatus.Lock:
                Singleton<UIManager>.I.CommonUI.OpenDialog(
                Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.JUKEBOX_ALBUM_NOT_OPEN));
                break;
            case JukeBoxAlbumListModel.eStatus.New:
            case JukeBoxAlbumListModel.eStatus.NotComplete:
            case JukeBoxAlbumListModel.eStatus.Complete:
                m_ParentList.SelectItem(m_AlbumInfo);
                break;
        }
    }
}
