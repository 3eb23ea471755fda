/*
 * Shows the selected passive item on a location button. When an item is selected, it shows that
 * item's text and thumbnail; when none is, it shows a fixed text and a no-image icon. Create finds
 * the first selected item in a PassiveItemInfo, instantiates the button under a parent and
 * positions its action button. Start then renders through UpdateView, which locates child widgets
 * under "icon" on demand. Thumbnails load asynchronously, and their path is kept so OnDestroy can
 * unload it.
 */
using System;
using System.Collections;
using UnityEngine;

public class UI_PassiveItemListLocationButton : MonoBehaviour
{

	UI_EventActionButton m_actionButton;
    LocationModel.PassiveItemModel m_selectedItem;
	Transform m_textTrans;
    Transform m_thumbnailTrans;
    Transform m_thumbnailNoImageTrans;
    UITexture m_thumbnail;
    /// <summary>
    /// The last thumbnail path requested. It stays empty until a load starts, and OnDestroy relies
    /// on that to skip unloading.
    /// </summary>
    string m_path = string.Empty;

	public void SetActionButton(UI_EventActionButton actionButton)
	{
		m_actionButton = actionButton;
	}

	public void SetSelectedItem(LocationModel.PassiveItemModel selectedItem)
	{
		m_selectedItem = selectedItem;
	}

	void Start()
	{
		UpdateView();
	}

    /// <summary>
    /// Skips the refresh when the same model instance is passed again. A different instance,
    /// including null, replaces the selection and re-renders.
    /// </summary>
    public void UpdateView(LocationModel.PassiveItemModel selectedItem)
	{
		if (ReferenceEquals(selectedItem, m_selectedItem)) { return; }
		SetSelectedItem(selectedItem);
		UpdateView();
	}

	public void UpdateView()
	{
        // セットアップ
        Setup();

        if (m_selectedItem != null)
		{
			// 前回の効果セット
			if(m_textTrans != null)
			{
				m_textTrans.GetComponent<UILabel>().text = m_selectedItem.text;
				m_textTrans.gameObject.SetActive(true);
			}

            // 効果サムネイル
            if (m_thumbnailTrans != null)
            {
                // The thumbnail object stays hidden until the load callback in LoadThumbnail
                // reactivates it.
                m_thumbnailTrans.gameObject.SetActive(false);
            }
            if (m_thumbnail != null)
            {
                m_thumbnail.mainTexture = null;
                StartCoroutine(LoadThumbnail(m_selectedItem.ImagePath));
            }

            // 効果無し表示
            if (m_thumbnailNoImageTrans != null)
            {
                m_thumbnailNoImageTrans.gameObject.SetActive(false);
            }
		}
		else
		{
			// 効果無し
			if(m_textTrans != null)
			{
				m_textTrans.GetComponent<UILabel>().text = "沒有效果";
				m_textTrans.gameObject.SetActive(true);
			}

            // 効果サムネイル
            if (m_thumbnailTrans != null)
            {
                m_thumbnailTrans.gameObject.SetActive(false);
            }

			// 効果無し表示
			if(m_thumbnailNoImageTrans != null)
			{
                m_thumbnailNoImageTrans.gameObject.SetActive(true);
			}
		}
	}

    /// <summary>
    /// セットアップ
    /// </summary>
    void Setup()
    {
        // Each lookup runs only while its cached transform is null, so missing children are
        // searched for again on every UpdateView. m_thumbnail is re-read from whatever thumbnail
        // transform exists.
        if( m_textTrans == null )
        {
            m_textTrans = transform.Find("icon/Label Text");
        }

        if (m_thumbnailTrans == null)
        {
            m_thumbnailTrans = transform.Find("icon/Thumbnail");
        }
        if(m_thumbnailTrans != null)
        {
            m_thumbnail = m_thumbnailTrans.GetComponent<UITexture>();
        }

        if (m_thumbnailNoImageTrans == null)
        {
            m_thumbnailNoImageTrans = transform.Find("icon/Thumbnail No Image");
        }
    }

    /// <summary>
    /// サムネイル読み込み
    /// </summary>
    IEnumerator LoadThumbnail(string path)
    {
        // Polls each frame until the load callback sets the texture and shows the widget, then
        // unloads the path for this owner.
        bool isSuccess = false;

        m_path = path;
        Singleton<ResourceManager>.I.LoadAsyncRequest(m_path, this, (asset) =>
        {
            m_thumbnail.mainTexture = asset.asset as Texture2D;
            m_thumbnail.gameObject.SetActive(true);
            isSuccess = true;

        }, true);

        while (!isSuccess)
        {
            yield return null;
        }

        Singleton<ResourceManager>.I.Unload(m_path, this);
    }

	/// <summary>
	/// メニュー用ボタン作成
	/// </summary>
	public static UI_PassiveItemListLocationButton Create(LocationModel.PassiveItemInfo param, Transform parentRoot, Vector2 position)
	{
		if(param == null || parentRoot == null) { return null; }

        // 設定されているものを取得
        LocationModel.PassiveItemModel selectedItem = null;
        // Takes the first item that reports IsSelected. With none, the button is built with a null
        // selection and shows the no-effect state.
        for (int i = 0; i < param.itemList.Count; ++i)
        {
            if (param.itemList[i].IsSelected())
            {
                selectedItem = param.itemList[i];
                break;
            }
        }

		UI_PassiveItemListLocationButton butonObj  = UI_Util.CreateUI<UI_PassiveItemListLocationButton>(parentRoot);

		UI_EventActionButton actionButton = butonObj.GetComponent<UI_EventActionButton>();

		butonObj.SetSelectedItem(selectedItem);

		actionButton.SetPosition(position);
		butonObj.SetActionButton(actionButton);

		return butonObj;
	}

	/// <summary>
	/// タップしたときに呼ばれるイベント
	/// </summary>
	/// <param name="onClickEvent"></param>
	public void SetClickEvent( Action onClickEvent )
	{
		// A null event is ignored. m_actionButton is set only by Create or SetActionButton, so one
		// of them must run first.
		if (onClickEvent != null)
		{
			m_actionButton.SetClickEvent(onClickEvent);
		}
	}

    void OnDestroy()
    {
        if (m_thumbnail != null)
        {
            m_thumbnail.mainTexture = null;
        }

        if (Singleton<ResourceManager>.IsValid() && m_path != string.Empty)
        {
            Singleton<ResourceManager>.I.Unload(m_path, this);
        }
    }
}
