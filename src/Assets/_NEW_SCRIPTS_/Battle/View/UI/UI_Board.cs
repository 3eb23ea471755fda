/*
 * Chat board with a global tab and a guild tab. Open activates it and calls ChangeTab, which
 * disables the active tab's button and requests that tab's messages. Each request or post turns on
 * the common front collider, and OnReceiveMessages turns it off. After a failure it opens a Yes/No
 * dialog where Yes repeats the call and No goes to the fatal scene; on success it rebuilds the
 * balloons from the list returned. Posts also return a message list, so the view refreshes from
 * the post reply. OpenFriendGuild fetches the speaker's guild and shows it in a child panel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using App.Network;

/// <summary>
/// 掲示板(チャット). グローバル / ギルドのタブを切り替えてメッセージを表示・投稿する
/// </summary>
public class UI_Board : MonoBehaviour {

	public enum TabType {
		Global,		// グローバルチャット
		Guild,		// ギルドチャット
	}

	private const string TEXT_BALLOON_PATH		= "UI/Prefabs/UI_BoardTextBalloon";
	private const string SYSTEM_BALLOON_PATH	= "UI/Prefabs/UI_BoardSystemMessageBalloon";
	private const string FRIEND_GUILD_PATH		= "UI/Prefabs/UI_FriendGuild";
	/// <summary>
	/// Vertical spacing between balloons, in local units.
	/// </summary>
	private const float BALLOON_INTERVAL		= 140f;
	/// <summary>
	/// Room id sent with every global list request and global post.
	/// </summary>
	private const int GLOBAL_ROOM_ID			= 1;

	[SerializeField]
	UIButton m_GlobalTabButton;

	[SerializeField]
	UIButton m_GuildTabButton;

	[SerializeField]
	UIPanel m_PanelMessageList;

	[SerializeField]
	UIInput m_MessageInput;

	[SerializeField]
	UILabel m_LabelNoMessage;

	private TabType m_TabType = TabType.Global;
	private List<UI_BoardTextBalloon> m_Balloons = new List<UI_BoardTextBalloon>();
	private UI_FriendGuild m_FriendGuild;

	/// <summary>
	/// 指定のタブで開く
	/// </summary>
	public void Open( TabType tabType ) {
		gameObject.SetActive( true );
		ChangeTab( tabType );
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close() {
		ClearBalloons();
		Destroy( gameObject );
	}

	/// <summary>
	/// 発言者のギルド(フレンドギルド)を開く
	/// </summary>
	public void OpenFriendGuild( BoardMessageModel.Param message ) {
		GuildShowSendParam param = new GuildShowSendParam();
		param.guildId = message.guildId;

		// Input stays blocked until the guild reply arrives.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<GuildShowSendParam, GuildShowModel>( GuildShowModel.URL, param, ( GuildShowModel ret ) => {
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if ( ret.Error != Error.None ) {
				// Yes in the error dialog repeats the whole request for the same message.
				ErrorDialog( ret.Error, () => OpenFriendGuild( message ) );
				return;
			}

			// Keeps at most one guild panel open by destroying the old one first.
			if ( m_FriendGuild != null ) {
				Destroy( m_FriendGuild.gameObject );
			}
			GameObject obj = Instantiate( Resources.Load( FRIEND_GUILD_PATH ) ) as GameObject;
			obj.transform.parent = transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			m_FriendGuild = obj.GetComponent<UI_FriendGuild>();
			// Closing the panel destroys it and clears the reference, so the next open starts
			// clean.
			m_FriendGuild.m_OnClose = ( isFinish ) => {
				Destroy( obj );
				m_FriendGuild = null;
			};
			m_FriendGuild.Open( ret.result, gameObject );
		}, string.Empty );
	}

	private void ChangeTab( TabType tabType ) {
		m_TabType = tabType;
		// The active tab's button is disabled, so only the other tab can be clicked.
		m_GlobalTabButton.isEnabled = ( tabType != TabType.Global );
		m_GuildTabButton.isEnabled = ( tabType != TabType.Guild );
		RequestMessages();
	}

	// 表示中タブのメッセージ取得
	private void RequestMessages() {
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		if ( m_TabType == TabType.Global ) {
			BoardListSendParam param = new BoardListSendParam();
			param.roomId = GLOBAL_ROOM_ID;
			param.fromTime = 0;
			Singleton<NetworkManager>.I.Request<BoardListSendParam, BoardListModel>( BoardListModel.URL, param, ( BoardListModel ret ) => {
				// On failure the retry asks again for whichever tab is current at that time.
				OnReceiveMessages( ret.Error, ret.result.messages, RequestMessages );
			}, string.Empty );
		} else {
			BoardGuildListSendParam param = new BoardGuildListSendParam();
			Singleton<NetworkManager>.I.Request<BoardGuildListSendParam, BoardGuildListModel>( BoardGuildListModel.URL, param, ( BoardGuildListModel ret ) => {
				OnReceiveMessages( ret.Error, ret.result.messages, RequestMessages );
			}, string.Empty );
		}
	}

	// 表示中タブへ投稿
	private void RequestPost( string message ) {
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		if ( m_TabType == TabType.Global ) {
			BoardPostSendParam param = new BoardPostSendParam();
			param.roomId = GLOBAL_ROOM_ID;
			param.roomType = (int)BoardMessageModel.BoardType.Global;
			param.message = message;
			Singleton<NetworkManager>.I.Request<BoardPostSendParam, BoardPostModel>( BoardPostModel.URL, param, ( BoardPostModel ret ) => {
				// The retry reposts the same text, which the lambda captures.
				OnReceiveMessages( ret.Error, ret.result.messages, () => RequestPost( message ) );
			}, string.Empty );
		} else {
			BoardGuildPostSendParam param = new BoardGuildPostSendParam();
			param.message = message;
			Singleton<NetworkManager>.I.Request<BoardGuildPostSendParam, BoardGuildPostModel>( BoardGuildPostModel.URL, param, ( BoardGuildPostModel ret ) => {
				OnReceiveMessages( ret.Error, ret.result.messages, () => RequestPost( message ) );
			}, string.Empty );
		}
	}

	private void OnReceiveMessages( Error error, List<BoardMessageModel.Param> messages, Action retry ) {
		// Turned off before the destroyed check, so a board closed mid-request does not leave
		// input blocked.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		if ( this == null ) {
			return;
		}
		if ( error != Error.None ) {
			ErrorDialog( error, retry );
			return;
		}
		CreateBalloons( messages );
	}

	private void ErrorDialog( Error error, Action retry ) {
		Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, error, ( Dialog.Result sel ) => {
			if ( sel == Dialog.Result.Yes ) {
				retry();
			} else {
				SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
			}
		});
	}

	// メッセージの吹き出しを上から並べる
	private void CreateBalloons( List<BoardMessageModel.Param> messages ) {
		ClearBalloons();

		for ( int i = 0; i < messages.Count; i++ ) {
			BoardMessageModel.Param message = messages[i];
			// System messages use their own prefab, but both prefabs are read as
			// UI_BoardTextBalloon.
			string path = ( message.type == (int)BoardMessageModel.MessageType.SystemMessage ) ? SYSTEM_BALLOON_PATH : TEXT_BALLOON_PATH;
			GameObject obj = Instantiate( Resources.Load( path ) ) as GameObject;
			obj.transform.parent = m_PanelMessageList.transform;
			obj.transform.localScale = Vector3.one;
			// Stacks downward from the top, for example the third message (i = 2) sits at y =
			// -280.
			obj.transform.localPosition = Vector3.down * BALLOON_INTERVAL * i;

			UI_BoardTextBalloon balloon = obj.GetComponent<UI_BoardTextBalloon>();
			balloon.SetupInfo( message );
			m_Balloons.Add( balloon );
		}
		// The empty-state label shows only when the list has no balloons.
		m_LabelNoMessage.gameObject.SetActive( m_Balloons.Count <= 0 );
	}

	private void ClearBalloons() {
		foreach ( UI_BoardTextBalloon balloon in m_Balloons ) {
			// Skips balloons already destroyed elsewhere.
			if ( balloon != null ) {
				Destroy( balloon.gameObject );
			}
		}
		m_Balloons.Clear();
	}

	#region Button

	private void OnClickTab( GameObject buttonObj ) {
		Singleton<SoundManager>.I.Play( SoundManager.SE.decide );
		// Any sender other than the guild tab button is treated as the global tab.
		ChangeTab( buttonObj == m_GuildTabButton.gameObject ? TabType.Guild : TabType.Global );
	}

	private void OnClickSend( GameObject buttonObj ) {
		// Trimmed first, so text made only of spaces is never sent.
		string message = m_MessageInput.value.Trim();
		if ( string.IsNullOrEmpty( message ) ) {
			return;
		}
		Singleton<SoundManager>.I.Play( SoundManager.SE.decide );
		// Cleared before the reply; a retry after an error still sends the captured text.
		m_MessageInput.value = string.Empty;
		RequestPost( message );
	}

	private void OnClickClose( GameObject buttonObj ) {
		Singleton<SoundManager>.I.Play( SoundManager.SE.cancel );
		Close();
	}

	#endregion
}
