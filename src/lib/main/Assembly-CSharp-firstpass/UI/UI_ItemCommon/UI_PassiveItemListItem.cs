/*
 * Renders one passive item row from a LocationModel.PassiveItemModel and reports taps to the
 * owner. Open stores the model and callback, binds the required "Active" child and the optional
 * "Inactive" child through ViewObjects, and shows the view that matches whether the item is
 * acquired while hiding the other. Only the acquired view gets a tap handler, labels, a selection
 * frame and an asynchronously loaded thumbnail. UpdateSelectedStatus can later override the
 * model's selection state, and IsSelected prefers that override.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_PassiveItemListItem : MonoBehaviour
{
    /// <summary>
    /// Caches one view variant's widgets by exact child name directly under a root. A missing child
    /// or component leaves its property null. IsActivated is true once Init has set root, even if
    /// no named child was found.
    /// </summary>
    class ViewObjects
    {
        public const string BG_OBJECT_NAME = "BG";
        public const string NAME_OBJECT_NAME = "Label Name";
        public const string TEXT_OBJECT_NAME = "Label Text";
        public const string THUMBNAIL_OBJECT_NAME = "Thumbnail";
        public const string SELECTED_FRAME_OBJECT_NAME = "Sprite Selected";

        public GameObject root { get; private set; }
        public UISprite spriteBg { get; private set; }
        public UILabel labelName { get; private set; }
        public UILabel labelText { get; private set; }
        public UITexture thumbnail { get; private set; }
        public UISprite spriteSelectedFrame { get; private set; }

        public void Init(Transform rootTrans)
        {
            root = rootTrans.gameObject;

            Transform trans = rootTrans.Find(BG_OBJECT_NAME);
            if( trans != null )
            {
                spriteBg = trans.GetComponent<UISprite>();
            }

            trans = rootTrans.Find(NAME_OBJECT_NAME);
            if (trans != null)
            {
                labelName = trans.GetComponent<UILabel>();
            }

            trans = rootTrans.Find(TEXT_OBJECT_NAME);
            if (trans != null)
            {
                labelText = trans.GetComponent<UILabel>();
            }

            trans = rootTrans.Find(THUMBNAIL_OBJECT_NAME);
            if (trans != null)
            {
                thumbnail = trans.GetComponent<UITexture>();
            }

            trans = rootTrans.Find(SELECTED_FRAME_OBJECT_NAME);
            if (trans != null)
            {
                spriteSelectedFrame = trans.GetComponent<UISprite>();
            }
        }

        public bool IsActivated()
        {
            return (root != null);
        }
    }

    /// <summary>
    /// OnSelect invokes this with this row; a null callback makes taps do nothing.
    /// </summary>
    private Action<UI_PassiveItemListItem> m_OnSelect;
    // ローカルストレージからで上書きされるケースがあるため
    private bool? localSelectedFlg;

    /// <summary>
    /// Null until Open runs; IsSelected, GetHeight, GetBGM and OnDestroy all read it, so Open must
    /// come first.
    /// </summary>
    public LocationModel.PassiveItemModel itemModel { get; private set; }

    /// <summary>
    /// Once UpdateSelectedStatus has stored a value, it wins over the model. For example, after
    /// UpdateSelectedStatus(false) this returns false even when the model reports selected.
    /// </summary>
    public bool IsSelected()
    {
        return localSelectedFlg ?? itemModel.IsSelected();
    }

    /// <summary>
    /// 自身のTransformを返します
    /// </summary>
    public Transform CashedTransform { get; private set; }

    void Awake()
    {
        CashedTransform = transform;
    }

    /// <summary>
    /// Both holders are built here, so they are never null, but they stay unbound until Open finds
    /// their roots.
    /// </summary>
    ViewObjects m_activeObjects   = new ViewObjects();  // 取得済みデータ
    ViewObjects m_inactiveObjects = new ViewObjects();  // 未取得データ

    /// <summary>
    /// Without an "Active" child the whole row is deactivated and neither holder is bound, so
    /// GetHeight then returns 0.
    /// </summary>
    public void Open( LocationModel.PassiveItemModel info, Action<UI_PassiveItemListItem> onSelect)
    {
        itemModel = info;
        m_OnSelect = onSelect;

        // 取得データ取得
        Transform trans = transform.Find("Active");
        if (trans == null)
        {
            // 想定されていないフォーマットのため無効化
            gameObject.SetActive(false);
            return;
        }

        m_activeObjects.Init(trans);

        // 未取得データ取得（無くても良い）
        trans = transform.Find("Inactive");
        if (trans != null)
        {
            m_inactiveObjects.Init(trans);
        }

        // 表示切り替え
        SetActiveView();
        SetInactiveView();
    }

    ViewObjects GetCurrentViewObjects()
    {
        if (itemModel.IsAcquired())
        {
            // 取得済みデータ
            return m_activeObjects;
        }
        else
        {
            // 未取得データ
            return m_inactiveObjects;
        }
    }

    void SetActiveView()
    {
        // データが無ければ何もしない
        if (!m_activeObjects.IsActivated())
        {
            return;
        }

        // When both holders are bound, only one root ends up visible. An unacquired row without
        // "Inactive" shows nothing.
        if (!itemModel.IsAcquired())
        {
            // 未取得なら非表示にして終わり
            m_activeObjects.root.gameObject.SetActive(false);
            return;
        }
        else
        {
            m_activeObjects.root.gameObject.SetActive(true);
        }

        // タップでセットアップされるようにしておく
        var actionButton = gameObject.GetComponent<UI_EventActionButton>();
        // Only acquired rows attach the tap handler, so unacquired rows never reach the select
        // callback from here.
        actionButton.SetClickEvent(OnSelect);
        
        // 名前
        if (m_activeObjects.labelName != null)
        {
            m_activeObjects.labelName.text = itemModel.name;
        }

        // ステータス
        if (m_activeObjects.labelText != null)
        {
            m_activeObjects.labelText.text = itemModel.text;
        }

        // セットアップしているかどうかのフレーム
        if (m_activeObjects.spriteSelectedFrame != null)
        {
            m_activeObjects.spriteSelectedFrame.gameObject.SetActive(itemModel.IsSelected());
        }

        // サムネイル
        if (m_activeObjects.thumbnail != null)
        {
            StartCoroutine(LoadThumbnail(m_activeObjects.thumbnail));
        }
    }

    /// <summary>
    /// サムネイル読み込み
    /// </summary>
    IEnumerator LoadThumbnail(UITexture thumbnail)
    {
        // The widget is cleared and hidden until the load callback assigns the Texture2D and shows
        // it. The loop polls once per frame until that happens, then calls Unload for the path
        // with this component as owner.
        bool isSuccess = false;
        thumbnail.mainTexture = null;
        thumbnail.gameObject.SetActive(false);

        Singleton<ResourceManager>.I.LoadAsyncRequest(itemModel.ImagePath, this, (asset) =>
        {
            thumbnail.mainTexture = asset.asset as Texture2D;
            thumbnail.gameObject.SetActive(true);

            isSuccess = true;

        }, true);

        while (!isSuccess)
        {
            yield return null;
        }

        Singleton<ResourceManager>.I.Unload(itemModel.ImagePath, this);
    }

    void SetInactiveView()
    {
        // データが無ければ何もしない
        if (!m_inactiveObjects.IsActivated())
        {
            return;
        }

        if (itemModel.IsAcquired())
        {
            // 取得済みなら非表示にして終わり
            m_inactiveObjects.root.gameObject.SetActive(false);
            return;
        }
        else
        {
            m_inactiveObjects.root.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// For example, an acquired row whose Active/BG sprite is 120 high returns 120. An unbound
    /// current view, or one without BG, returns 0.
    /// </summary>
    public int GetHeight()
    {
        // 行の高さを取得
        var vo = GetCurrentViewObjects();

        // データが無ければ何もしない
        if (!vo.IsActivated())
        {
            return 0;
        }

        if (vo.spriteBg == null)
        {
            return 0;
        }

        return vo.spriteBg.height;
    }
    
    /// <summary>
    /// 選択された場合
    /// </summary>
    void OnSelect()
    {
        if(m_OnSelect != null)
        {
            m_OnSelect(this);
        }
    }

    /// <summary>
    /// 選択されているかどうかのフレームを変更
    /// </summary>
    public void UpdateSelectedStatus(bool flg)
    {
        // The flag is stored before the early returns, so IsSelected reflects it even when no
        // frame exists.
        localSelectedFlg = flg;

        // データが無ければ何もしない
        if (!m_activeObjects.IsActivated())
        {
            return;
        }

        // セットアップしているかどうかのフレーム
        if (m_activeObjects.spriteSelectedFrame == null)
        {
            return;
        }

        m_activeObjects.spriteSelectedFrame.gameObject.SetActive(flg);
    }

    public string GetBGM()
    {
        return itemModel.bgm;
    }

    public void OnDestroy()
    {
        // Releases the thumbnail path for this owner, but only while
        // Singleton<ResourceManager>.IsValid() is true.
        if (Singleton<ResourceManager>.IsValid())
        {
            Singleton<ResourceManager>.I.Unload(itemModel.ImagePath, this);
        }
    }
}
