/*
 * Drives the jukebox screen. Open stores an optional close callback, fills the two title labels
 * from the message table and starts a coroutine. That coroutine loads a purchase sound and the
 * jukebox atlas with this component as owner, then activates and opens the album list. OnClose
 * first restores the BGM through the album list and then calls Close. Close runs the callback,
 * hides the album, music and purchase views and this object, and passes this same owner to Unload.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// <see cref="UI_JukeBox">UI JukeBox制御のスクリプトです。</see>
/// </summary>
public class UI_JukeBox : MonoBehaviour {

	/// <summary>タイトルを指定します。</summary>
	[SerializeField] UILabel m_Title;
	/// <summary>サブタイトルを指定します。</summary>
	[SerializeField] UILabel m_SubTitle;
	/// <summary>【Town BGM】再生中のBGM名を指定します。</summary>
	[SerializeField] UILabel m_PlayingBGMNameLabel;
	/// <summary>アルバム リスト制御のスクリプトを指定します。</summary>
	[SerializeField] AlbumList m_AlbumList;
	/// <summary>楽曲 リスト制御のスクリプトを指定します。</summary>
	[SerializeField] MusicList m_MusicList;
	/// <summary>トライアルの購入UIのゲームオブジェクトを指定します。</summary>
	[SerializeField] GameObject m_PurchaseUI;
	/// <summary>全体で利用するアトラスを指定します。</summary>
	public UIAtlas m_JukeBoxAtlas;
	
	/// <summary>キャンセル時の処理を保持します。</summary>
	System.Action m_OnClose;
	/// <summary>バックキー を有効/無効 化します。</summary>
	[SerializeField] UIKeyBinding m_RootKeybinding;

	/// <summary>
	/// 開きます。
	/// </summary>
	public void Open( System.Action onClose = null ) {
		// The callback is kept until Close, which invokes it before hiding anything; a null
		// callback is skipped.
		m_OnClose = onClose;

		// タイトル
		m_Title.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.JUKEBOX_TITLE );
		// サブタイトル
		m_SubTitle.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.JUKEBOX_BGM_TITLE_SUB );

		// Loading runs as a coroutine, so Open returns at once and the album list appears only
		// after both loads have returned.
		StartCoroutine( Open_Imp() );
	}

	/// <summary>
	/// 初期化を行います。
	/// </summary>
	/// <returns>コルーチン.</returns>
	IEnumerator Open_Imp() {
		// The frontal collider stays raised during both loads and is lowered inside the atlas
		// callback, whatever result comes back.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		// Preloads the SE that UI_PurchaseWithResources plays by the same name after a successful
		// purchase.
		yield return StartCoroutine( Singleton<ResourceManager>.I.LoadAsync(
			AssetModel.Sound.GetAssetPath( "dl_jukebox_buy" )
		,	this
		) );

		yield return StartCoroutine( Singleton<ResourceManager>.I.LoadAsync(
			"Town/Atlases/JukeBox/JukeBoxAtlas.prefab"
		,	this
		,	( ret ) => {
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				// On success the UIAtlas component is taken from the loaded prefab into
				// m_JukeBoxAtlas. On any error a Yes/No dialog appears: Yes restarts this whole
				// coroutine, and No changes to the Fatal out-game scene.
				switch( ret.Error ) {
				case App.Network.Error.None:
					m_JukeBoxAtlas = ( ret.asset as GameObject ).GetComponent<UIAtlas>();

					break;
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, ( ans ) => {
						if( ans == Dialog.Result.Yes ) {
							StartCoroutine(Open_Imp());
						} else {
							SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
						}
					} );
					break;
				}
			}
		) );

		// These lines run after the atlas load returns, whatever its result; a retry from the
		// error dialog runs both loads and these two calls again.
		m_AlbumList.gameObject.SetActive( true );
		m_AlbumList.Open();
	}

	/// <summary>
	/// 【Town BGM】 再生中のBGMを初期化します。
	/// </summary>
	public void OmBGMReset() {
		// 確認ダイアログ
		Singleton<UIManager>.I.CommonUI.OpenDialog(
			Dialog.Type.YesNo
		,	Singleton<MessageManager>.I.GetMessage( Message.Common_msg.JUKEBOX_TOWN_BGM_RESET_QUESTION )
		,	( ret ) => {
				// Only a Yes answer resets. The music list's select buttons are turned off and the
				// album list receives -1, 0 and an empty name before the completion dialog opens.
				if( ret == Dialog.Result.Yes ) {
					m_MusicList.MusicSelectButtonSetActive( false );
					m_AlbumList.SetPlayingBGM( -1, 0, string.Empty );

					// ダイアログ
					// 初期化を完了しました。
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.OK
					,	Singleton<MessageManager>.I.GetMessage( Message.Common_msg.JUKEBOX_TOWN_BGM_RESET )
					,	null
					);
				}
			}
		);
	}

	/// <summary>
	/// 楽曲タイトルを設定します。
	/// </summary>
	/// <param name="title">タイトル.</param>
	public void SetTitle( string title ) {
		// BGM識別名が登録されていない場合は、規定のテキストを設定する。
		m_PlayingBGMNameLabel.text = ( ! string.IsNullOrEmpty( title ) ) ? title : Singleton<MessageManager>.I.GetMessage( Message.Common_msg.JUKEBOX_BGM_TITLE_DEFAULT );
	}

	/// <summary>
	/// BGMを戻して閉じます。
	/// </summary>
	public void OnClose()
	{
		// The BGM is restored here before closing; calling Close directly skips this step.
		m_AlbumList.ResetBGM();
		Close();
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close() {
		if( m_OnClose != null ) {
			m_OnClose();
		}

		m_AlbumList.gameObject.SetActive(false);
		m_MusicList.gameObject.SetActive( false );
		m_PurchaseUI.SetActive( false );
		gameObject.SetActive( false );
		// Gives Unload the same owner that Open_Imp passed to LoadAsync.
		Singleton<ResourceManager>.I.Unload( this );
	}

	/// <summary>
	/// バックキー を有効/無効 化します。
	/// </summary>
	/// <param name="isEnable">「true」有効</param>
	public void SetBackKeyEnable( bool isEnable )
	{
		m_RootKeybinding.enabled = isEnable;
	}

}
