/*
 * Shows a dialog for the first entry of a list of passive item infos: it fills the header and
 * message labels, loads the item icon asynchronously and scales the dialog in from zero. When the
 * list is empty, nothing is shown and the close callback runs at once. Pressing the button named
 * "Button OK" reaches Close through OnButton. Close shrinks the dialog, clears the background
 * collider sprite's color and calls the callback stored by Open.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_ResultOpenPassiveItemDialog : MonoBehaviour
{

	[SerializeField]
	private UIButton m_Button;

	// 背景Sprite
	[SerializeField]
	UISprite m_SpriteBG;

	// 背景のコライダー用Sprite
	[SerializeField]
	UISprite m_SpriteBGColider;

	// ダイアログ本体のゲームオブジェクト
	[SerializeField]
	private GameObject m_DialogObj;

	// アイテム一覧リストゲームオブジェクト
	[SerializeField]
	private GameObject m_PlaceList;

	// パッシブアイテム画像
	[SerializeField]
	private UITexture m_TextureIcon;

	// タイトル表示テキスト
	[SerializeField]
	private UILabel m_LabelHeader;

	// 案内文表示テキスト
	[SerializeField]
	private UILabel m_LabelMessage;

	private Vector3	m_ListItemMargin = Vector3.down *  180.0f;

	/// <summary>
	/// Set by Open and invoked either by Close or directly by Open when the list is empty.
	/// </summary>
	private System.Action m_OnClose;

	public class OpenPassiveItemInfo
	{
		public int id;
		public string header;
		public string message;
	}

	/// <summary>
	/// 表示.
	/// </summary>
	public void Open( List<OpenPassiveItemInfo> messageInfos, System.Action onClose )
	{
		m_OnClose = onClose;

		// An empty list shows nothing and hands control straight back through the callback. A null
		// list throws on Count.
		if( messageInfos.Count == 0){

			if( m_OnClose != null ){
				m_OnClose();
			}
			return;

		}

		// Only the first entry is displayed; any later entries in the list are not read here.
		OpenPassiveItemInfo info = messageInfos[0];
		m_LabelHeader.text = info.header;
		m_LabelMessage.text = info.message;

		// パッシブアイテムの設定
		this.SetItem(messageInfos[0]);

		// ダイアログ
		iTween.ScaleFrom (m_DialogObj, iTween.Hash (
		"scale", Vector3.zero, 
		"isLocal", true, 
		"time", 0.5f, 
		"delay", 0.0f,
		"oncomplete",
		new System.Action (() => {} )));

	}

	/// <summary>
	/// 閉じる.
	/// </summary>
	public void Close()
	{
		// ダイアログを小さくしてコールバック呼び出し... 
		iTween.ScaleTo (m_DialogObj, iTween.Hash (
			"scale", Vector3.zero, 
			"isLocal", true, 
			"time", 0.25f, 
			"delay", 0.0f,
			"oncomplete",
			new System.Action (() => {} )));

		// 背景の当たり判定もなくす
		m_SpriteBGColider.color = Color.clear;

		// 完全に閉じるのを待たずにコールバックしちゃう...!
		if( m_OnClose != null ){
			// This runs while the 0.25-second shrink tween is still playing, so the dialog may
			// still be visible when the caller continues.
			m_OnClose();
		}
	}

	/// <summary>
	/// ボタン押下
	/// </summary>
	/// <param name="buttonObj">Button object.</param>
	private void OnButton( GameObject buttonObj ){
		// Buttons are told apart by GameObject name; any name other than "Button OK" is ignored.
		switch( buttonObj.name ){

		case "Button OK":
				this.Close();
			break;
		default:
			break;
		}
	}


	// パッシブアイテムの設定.
	public void SetItem( OpenPassiveItemInfo info ){
		// パス.
		string itemPath = PassiveItemModel.GetImagePath( info.id );
		// The icon stays hidden until the loaded texture is applied, so an earlier image is not
		// shown while loading.
		m_TextureIcon.gameObject.SetActive(false);

		// 画像の取得をお願いする
		Singleton<ResourceManager>.I.LoadAsyncRequest(
			itemPath			// パス.
			, this
			, (asset) =>	{	// アセット取得後の処理
					// The callback may arrive after this component's texture has been destroyed;
					// the check skips applying the asset in that case.
					if ( m_TextureIcon != null )
					{
						// 表示オブジェクトをONに
						m_TextureIcon.gameObject.SetActive(true);
						// 画像をここで適用してあげます
							m_TextureIcon.mainTexture = asset.asset as Texture2D;
					}

				}
		);

	}

}
