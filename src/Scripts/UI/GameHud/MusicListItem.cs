/*
 * Shows one song row and forwards taps to its parent MusicList. Setup binds the song and the
 * parent and hooks the button click once. UpdateStatus, called by the list, toggles the new, lock,
 * playing and town-BGM icons from the song's status and the flag it is given.
 */
using UnityEngine;

/// <summary>
/// <see cref="MusicListItem">楽曲 リストの1曲分のスクリプトです。</see>
/// </summary>
public class MusicListItem : MonoBehaviour {
	/// <summary>曲名を指定します。</summary>
	[SerializeField] private UILabel m_Name;
	/// <summary>「NEW」アイコンを指定します。</summary>
	[SerializeField] private UISprite m_IconNew;
	/// <summary>未購入（鍵）アイコンを指定します。</summary>
	[SerializeField] private UISprite m_IconLock;
	/// <summary>再生中アイコンを指定します。</summary>
	[SerializeField] private UISprite m_IconPlaying;
	/// <summary>町のBGMに設定中のアイコンを指定します。</summary>
	[SerializeField] private UISprite m_IconTownBGM;
	/// <summary>選択ボタンを指定します。</summary>
	[SerializeField] private UIButton m_Button;

	/// <summary>親のリストを保持します。</summary>
	private MusicList m_ParentList;
	/// <summary>クリックを登録済みか</summary>
	private bool m_IsRegistered;

	/// <summary>楽曲情報</summary>
	public JukeBoxMusicListModel.Music Music { get; private set; }

	/// <summary>選択できるか</summary>
	public bool IsEnableSelect {
		// Selection is blocked by disabling the button itself; the property has no getter.
		set { m_Button.isEnabled = value; }
	}

	/// <summary>
	/// 楽曲情報を設定します。
	/// </summary>
	public void Setup( MusicList parentList, JukeBoxMusicListModel.Music music ) {
		m_ParentList = parentList;
		Music = music;
		m_Name.text = music.name;
		// The guard keeps repeated Setup calls on the same row from adding OnClick to the button
		// twice.
		if( ! m_IsRegistered ) {
			EventDelegate.Add( m_Button.onClick, OnClick );
			m_IsRegistered = true;
		}
	}

	/// <summary>
	/// 楽曲の状態で表示を更新します。
	/// </summary>
	/// <param name="isTownBGM">町のBGMに設定中か.</param>
	public void UpdateStatus( bool isTownBGM ) {
		// Status holds a single value, so at most one of the New and Lock icons shows.
		m_IconNew.gameObject.SetActive( Music.Status == JukeBoxMusicListModel.eStatus.New );
		m_IconLock.gameObject.SetActive( Music.Status == JukeBoxMusicListModel.eStatus.Lock );
		m_IconPlaying.gameObject.SetActive( Music.isPlaying );
		m_IconTownBGM.gameObject.SetActive( isTownBGM );
	}

	/// <summary>
	/// 選択ボタン押下時の処理を行います。
	/// </summary>
	public void OnClick() {
		m_ParentList.SelectItem( this );
	}
}
