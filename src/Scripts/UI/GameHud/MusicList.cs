/*
 * Drives the song list for one album in the jukebox. Open stores the album and starts a coroutine
 * that clears old rows, fetches the album's songs from the server and builds one MusicListItem per
 * song. A tap on a row comes back through SelectItem. For a locked song it opens the purchase UI
 * and disables the rows; otherwise it previews the song through AlbumList and may show the
 * set-as-town-BGM button. After each change, UpdateItemStatuses refreshes the row icons and asks
 * AlbumList which song is the town BGM. OnClose resets the BGM, hands the list back to AlbumList
 * and hides this panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// <see cref="MusicList">楽曲 リスト制御のスクリプトです。</see>
/// アルバムの楽曲を並べ、試聴・町のBGMへの設定・資材での購入を受け付けます。
/// </summary>
public class MusicList : MonoBehaviour {
	/// <summary>ジュークボックスのスクリプトを指定します。</summary>
	[SerializeField] private UI_JukeBox m_uiJukeBox;
	/// <summary>アルバム リスト制御のスクリプトを指定します。</summary>
	[SerializeField] private AlbumList m_AlbumList;
	/// <summary>資材での購入UIを指定します。</summary>
	[SerializeField] private UI_PurchaseWithResources m_PurchaseUI;
	/// <summary>楽曲1曲分のプレハブを指定します。</summary>
	[SerializeField] private MusicListItem m_ItemPrefab;
	/// <summary>楽曲を並べるグリッドを指定します。</summary>
	[SerializeField] private UIGrid m_Grid;
	/// <summary>スクロールビューを指定します。</summary>
	[SerializeField] private UIScrollView m_Scroll;
	/// <summary>アルバム名を指定します。</summary>
	[SerializeField] private UILabel m_AlbumTitle;
	/// <summary>「町のBGMに設定」ボタンを指定します。</summary>
	[SerializeField] private UIButton m_MusicSelectButton;

	/// <summary>開いているアルバムの情報を保持します。</summary>
	private JukeBoxAlbumListModel.Album m_AlbumInfo;
	/// <summary>アルバムの楽曲一覧を保持します。</summary>
	private JukeBoxMusicListModel.Param m_MusicParam = new JukeBoxMusicListModel.Param();
	/// <summary>並べた楽曲を保持します。</summary>
	private List<MusicListItem> m_Items = new List<MusicListItem>();
	/// <summary>試聴中の楽曲を保持します。</summary>
	private JukeBoxMusicListModel.Music m_SelectMusic;

	/// <summary>
	/// アルバムの楽曲一覧を開きます。
	/// </summary>
	/// <param name="albumInfo">アルバム情報.</param>
	public void Open( JukeBoxAlbumListModel.Album albumInfo ) {
		m_AlbumInfo = albumInfo;
		// Clearing the preview choice keeps OnMusicSelect from applying a song that was picked in
		// a previously opened album.
		m_SelectMusic = null;
		m_AlbumTitle.text = albumInfo.name;
		MusicSelectButtonSetActive( false );
		StartCoroutine( Open_Imp() );
	}

	/// <summary>
	/// 楽曲一覧を取得して並べます。
	/// </summary>
	/// <returns>コルーチン.</returns>
	IEnumerator Open_Imp() {
		// Old rows are removed before the request, so a retry after an error also starts from an
		// empty grid.
		ClearItems();

		JukeBoxMusicListModel.SendParam sendParam = new JukeBoxMusicListModel.SendParam();
		sendParam.albumId = m_AlbumInfo.albumId;

		// The front collider blocks taps during the request and is lowered in the callback on both
		// success and error.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		yield return StartCoroutine( Singleton<NetworkManager>.I.RequestCoroutine<JukeBoxMusicListModel.SendParam, JukeBoxMusicListModel>(
			JukeBoxMusicListModel.path
		,	sendParam
		,	( ret ) => {
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				if( ret.Error == App.Network.Error.None ) {
					m_MusicParam = ret.result;
					CreateItems();
				} else {
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, ( sel ) => {
						if( sel == Dialog.Result.Yes ) {
							// Yes reruns the whole fetch; No leaves for the fatal scene.
							StartCoroutine( Open_Imp() );
						} else {
							SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
						}
					} );
				}
			}
		,	string.Empty
		) );
	}

	/// <summary>
	/// 楽曲を並べます。
	/// </summary>
	private void CreateItems() {
		for( int i = 0; i < m_MusicParam.musicList.Count; ++i ) {
			GameObject newObj = Instantiate( m_ItemPrefab.gameObject ) as GameObject;
			// SetParent with false keeps the prefab's local transform under the grid instead of
			// keeping its world position.
			newObj.transform.SetParent( m_Grid.transform, false );
			newObj.SetActive( true );

			MusicListItem item = newObj.GetComponent<MusicListItem>();
			item.Setup( this, m_MusicParam.musicList[i] );
			m_Items.Add( item );
		}
		// The new rows are laid out and the scroll view is reset before the icons are set.
		m_Grid.Reposition();
		m_Scroll.ResetPosition();
		UpdateItemStatuses();
	}

	/// <summary>
	/// 並べた楽曲を破棄します。
	/// </summary>
	private void ClearItems() {
		for( int i = 0; i < m_Items.Count; ++i ) {
			Destroy( m_Items[i].gameObject );
		}
		m_Items.Clear();
	}

	/// <summary>
	/// 再生中の楽曲を設定します。
	/// </summary>
	/// <param name="albumId">アルバムID.</param>
	/// <param name="id">楽曲.</param>
	public void PlayMusic( int albumId, SoundManager.BGM id ) {
		for( int i = 0; i < m_MusicParam.musicList.Count; ++i ) {
			JukeBoxMusicListModel.Music music = m_MusicParam.musicList[i];
			// Only a song that matches both the album and the id is flagged; a call for a
			// different album clears every flag in this list.
			music.isPlaying = ( albumId == m_MusicParam.albumId && music.MusicId == id );
		}
		UpdateItemStatuses();
	}

	/// <summary>
	/// 楽曲の表示を更新します。
	/// </summary>
	public void UpdateItemStatuses() {
		for( int i = 0; i < m_Items.Count; ++i ) {
			MusicListItem item = m_Items[i];
			// The town-BGM icon comes from AlbumList's check, not from the song data.
			item.UpdateStatus( m_AlbumList.MusicListCheckPlayingMusic( m_MusicParam.albumId, item.Music.MusicId ) );
		}
	}

	/// <summary>
	/// 「町のBGMに設定」ボタンの表示を切り替えます。
	/// </summary>
	/// <param name="isActive">「true」表示.</param>
	public void MusicSelectButtonSetActive( bool isActive ) {
		m_MusicSelectButton.gameObject.SetActive( isActive );
	}

	/// <summary>
	/// 楽曲の選択時の処理を行います（未購入なら購入UI、購入済みなら試聴）。
	/// </summary>
	/// <param name="item">選択した楽曲.</param>
	public void SelectItem( MusicListItem item ) {
		JukeBoxMusicListModel.Music music = item.Music;

		// The rows stay disabled until PurchaseClose enables them again.
		if( music.Status == JukeBoxMusicListModel.eStatus.Lock ) {
			SetItemsEnable( false );
			m_PurchaseUI.gameObject.SetActive( true );
			m_PurchaseUI.Open( music );
			return;
		}

		m_SelectMusic = music;
		m_AlbumList.PlayBGM( m_MusicParam.albumId, music.MusicId );
		// The set button shows only when the previewed song isn't already the town BGM.
		MusicSelectButtonSetActive( ! m_AlbumList.MusicListCheckPlayingMusic( m_MusicParam.albumId, music.MusicId ) );
	}

	/// <summary>
	/// 「町のBGMに設定」ボタン押下時の処理を行います。
	/// </summary>
	public void OnMusicSelect() {
		// There is nothing to apply until a song has been previewed in this list.
		if( m_SelectMusic == null ) {
			return;
		}
		m_AlbumList.MusicListItemSelect( m_MusicParam.albumId, m_SelectMusic );
		MusicSelectButtonSetActive( false );
		UpdateItemStatuses();
	}

	/// <summary>
	/// 購入した楽曲を選択できるようにします。
	/// </summary>
	/// <param name="musicInfo">購入した楽曲.</param>
	public void BuyMusic( JukeBoxMusicListModel.Music musicInfo ) {
		// The bought song is marked New both in this list's copy, matched by musicId, and in the
		// object passed in, which can be a different instance.
		JukeBoxMusicListModel.Music music = m_MusicParam.musicList.Find( o => o.musicId == musicInfo.musicId );
		if( music != null ) {
			music.Status = JukeBoxMusicListModel.eStatus.New;
		}
		musicInfo.Status = JukeBoxMusicListModel.eStatus.New;
		UpdateItemStatuses();
	}

	/// <summary>
	/// 購入UIが閉じた時の処理を行います。
	/// </summary>
	public void PurchaseClose() {
		SetItemsEnable( true );
	}

	/// <summary>
	/// 「戻る」ボタン押下時の処理を行います（試聴をやめてアルバム リストに戻る）。
	/// </summary>
	public void OnClose() {
		m_AlbumList.ResetBGM();
		m_AlbumList.MusicListClose( m_MusicParam );
		// The back key is handed back to the jukebox before this panel hides.
		m_uiJukeBox.SetBackKeyEnable( true );
		gameObject.SetActive( false );
	}

	/// <summary>
	/// 楽曲を選択できるかを切り替えます。
	/// </summary>
	private void SetItemsEnable( bool isEnable ) {
		for( int i = 0; i < m_Items.Count; ++i ) {
			m_Items[i].IsEnableSelect = isEnable;
		}
	}
}
