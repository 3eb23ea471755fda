/*
 * Shows a small pop-up menu beside a message on the board, with buttons to view the poster's
 * profile, visit their guild and send a guild invitation. OpenSubMenu stores the message entry in
 * BoardMessage, and every button handler reads it, so OpenSubMenu must run before any click. The
 * profile button builds a detail dialog as a child of this menu and wires its follow and unfollow
 * buttons to ExecFollow and ExecUnfollow. Those two call the server and update both the dialog's
 * FriendInfo and BoardMessage. The guild and scout buttons pass BoardMessage to the board or to a
 * newly built invitation screen.
 */
using UnityEngine;
using System;
using App.Network;

public class UI_BoardSubMenu : MonoBehaviour {
	[SerializeField]
	public UILabel m_LabelUserName;

	[SerializeField]
	UISprite m_Background;

	[SerializeField]
	UIButton m_ProfileButton;

	[SerializeField]
	UIButton m_GuildButton;

	[SerializeField]
	UIButton m_ScoutButton;

	[SerializeField]
	public BoardMessageModel.Param BoardMessage;

	public Action m_GuildCloseCallBack;

	private bool m_IsMasterUser = false;

	/// <summary>
	/// Parents the menu under the UI_Board found beneath the system GUI camera and plays a 0.3
	/// second grow animation; onComplete, if given, runs when that animation ends.
	/// </summary>
	public void OpenSubMenu(BoardMessageModel.Param parent, Action onComplete = null) {

		// データ設定
		BoardMessage = parent;

		// ユーザ名を更新
		m_LabelUserName.text = BoardMessage.userInfo.name;

		// 親にくっつける
		gameObject.transform.parent = Singleton<UIManager>.I.SystemGUICamera.GetComponentInChildren<UI_Board>().gameObject.transform;
		// Scale is reset to one before ScaleFrom, because ScaleFrom animates from zero back to
		// whatever scale the object holds at that moment.
		gameObject.transform.localScale = Vector3.one;
		gameObject.transform.localPosition = new Vector3( 150, 0, 0 );
		// When the menu is already active, turning it off and on again runs its components'
		// disable and enable callbacks once more.
		gameObject.SetActive( false );
		gameObject.SetActive( true );

		// 展開アニメーション
		iTween.ScaleFrom(
			gameObject,
			iTween.Hash(
				"scale", Vector3.zero,
				"isLocal", true,
				"time", 0.3f,
				"delay", 0.0f,
				"oncomplete", new Action( () => {
					if ( onComplete != null ) {
						onComplete();
					}
				})
			)
		);
	}

	/// <summary>
	/// ポップアップを閉じる
	/// </summary>
	public void CloseSubMenu() {
		// Destroying the menu also destroys any open friend detail dialog, because that dialog is
		// parented under this object.
		Destroy( gameObject );
	}

	public void OnClickProfile() {
		// A fresh FriendInfo is filled from the board entry on every click, so the follow state it
		// shows comes from BoardMessage.following, which ExecFollow and ExecUnfollow keep current.
		FriendInfo friendInfo = new FriendInfo();
		friendInfo.card = BoardMessage.card;
		friendInfo.equipment = BoardMessage.equipment;
		friendInfo.following = BoardMessage.following;
		friendInfo.userInfo = BoardMessage.userInfo;
		friendInfo.userStatus = BoardMessage.userStatus;
		friendInfo.weapon = BoardMessage.weapon;

		OpenFriendDetailDialog( friendInfo );
	}

	public void OnClickGuild() {

		// ギルド解放レベルを満たしていない
		if ( Singleton<GlobalDataManager>.I.m_Player.status.level < 1) {
			
			string message = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.MENU_RANK_LACK );
			// The rank-lack message template gets the required level, 1, as its format argument.
			string errorMessage = string.Format( message, 1 );

			UI_WaitStatusDialog.OpenWaitStatusDialog( errorMessage, 1f );
			return;
		}

		OpenFriendGuild();
	}

	public void OnClickScout() {

		// 自分:未加入
		if ( Singleton<GlobalDataManager>.I.m_Player.status.guildId <= 0 ) {
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_GUILD_NOT_JOIN));
			return;
		}

		// 相手と同じギルドに所属している
		if ( Singleton<GlobalDataManager>.I.m_Player.status.guildId == BoardMessage.userStatus.guildId ) {
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_GUILD_SAME_GUILD));
			return;
		}

		// 勧誘メッセージ画面を開く
		OpenScoutSendMessage();
	}

	/// <summary>
	/// フレンド情報ダイアログを開く
	/// </summary>
	/// <param name="friendInfo">情報</param>
	void OpenFriendDetailDialog(FriendInfo friendInfo) {
		
		// フレンド情報ダイアログを建てる
		GameObject friendDetailObj = (GameObject)Instantiate( Resources.Load( "UI/Prefabs/UI_FriendDetail" ) );
		friendDetailObj.transform.parent = this.transform;
		friendDetailObj.transform.position = Vector3.zero;
		friendDetailObj.transform.localScale = Vector3.one;
		friendDetailObj.gameObject.layer = LayerMask.NameToLayer( "SystemGUI" );
		
		// Depthを親よりも浅くならないように調整
		var fdPanel = friendDetailObj.GetComponent< UIPanel >();
		var panel = gameObject.GetComponent< UIPanel >();
		// The dialog's panel sits one above the menu's panel so it draws over the menu; a menu
		// depth of 10 gives the dialog 11.
		fdPanel.depth = panel.depth + 1;

		// 設定
		var friendDetail = friendDetailObj.GetComponent< UI_FriendDetail >();
		friendDetail.Open( friendInfo, null );

		// 共通処理
		friendDetail.m_OnButtonClose = ( _friendDetail ) => {
			// 閉じるアニメーションを実行
			friendDetail.Close( () => {
				// ダイアログを閉じる
				Destroy( friendDetailObj );
			});
		};

		// Follow and unfollow both change the shared friendInfo and then refresh the dialog with
		// UpdateView, so its buttons match the new state.
		friendDetail.m_OnButtonFollow = ( _friendDetail ) => {
			ExecFollow( friendInfo, (FriendInfo _) => {
				friendDetail.UpdateView();
			});
		};
		
		friendDetail.m_OnButtonUnFollow = ( _friendDetail ) => {
			ExecUnfollow( friendInfo, (FriendInfo _) => {
				friendDetail.UpdateView();
			});
		};
	}

	void OpenFriendGuild() {
		
		// ギルド待機画面を開く
		UI_Board board = Singleton<UIManager>.I.SystemGUICamera.GetComponentInChildren<UI_Board>();
		UIPanel panel = gameObject.GetComponent< UIPanel >();
		board.OpenFriendGuild(	BoardMessage );
	}

	void OpenScoutSendMessage() {

		GameObject board = Singleton<UIManager>.I.SystemGUICamera.GetComponentInChildren< UI_Board >().gameObject;
		GameObject uiScoutPrefab = Resources.Load( "UI/Prefabs/UI_ScoutSendMessage" ) as GameObject;
		GameObject uiScoutObject = Instantiate( uiScoutPrefab ) as GameObject;

		uiScoutObject.transform.parent = board.transform;
		uiScoutObject.transform.localScale = Vector3.one;
		uiScoutObject.transform.localPosition = Vector3.zero;

		UI_Scout uiScout = uiScoutObject.GetComponent<UI_Scout>();
		uiScout.Setup();
		// Setup runs before Open. The invitation screen is parented to the board rather than to
		// this menu, so it outlives CloseSubMenu.
		uiScout.Open( BoardMessage, null );
	}

	/// <summary>
	/// フォロー処理
	/// </summary>
	public void ExecFollow( FriendInfo friendInfo, Action<FriendInfo> onComplete ) {
		
		// FrontalCollider stays on for the whole request. It is cleared on success, or when the
		// limit-error dialog is dismissed. On a retry it stays on into the next request.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		FriendFollowSendParam sendParam = new FriendFollowSendParam();
		sendParam.friendUserId = friendInfo.userInfo.id;
		Singleton<NetworkManager>.I.Request<FriendFollowSendParam, FriendFollowModel>(
			 FriendFollowModel.URL, sendParam,
			(FriendFollowModel ret) => {

				switch (ret.Error )
				{
				// When the follow or follower limit is reached, the error is shown with only an OK
				// button and no retry.
				case Error.ERR_FRIEND_FOLLOW_MAX:
				case Error.ERR_FRIEND_FOLLOWER_MAX:

					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, res => {
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					});
					break;

				case Error.None:
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					friendInfo.following = true;
					BoardMessage.following = true;
					onComplete( friendInfo );
					break;

				// Any other error offers a retry, which sends the same request again recursively
				// with the same callback. Declining the retry leaves for the fatal scene.
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel =>
						{
							if (sel == Dialog.Result.Yes)
							{
								ExecFollow( friendInfo, onComplete );
							}
							else
							{
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						});
					break;
				}
			},
			string.Empty
		);
	}

	/// <summary>
	/// Works like ExecFollow but for unfollowing; here the database-write error is the one shown
	/// without a retry.
	/// </summary>
	public void ExecUnfollow( FriendInfo friendInfo, Action<FriendInfo> onComplete ) {

		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		FriendUnfollowSendParam sendParam = new FriendUnfollowSendParam();
		sendParam.friendUserId = friendInfo.userInfo.id;

		Singleton<NetworkManager>.I.Request<FriendUnfollowSendParam, FriendUnfollowModel>(FriendUnfollowModel.URL, sendParam,
			(FriendUnfollowModel ret) =>
			{
				switch (ret.Error)
				{
				case Error.None:
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					friendInfo.following = false;
					BoardMessage.following = false;
					onComplete( friendInfo );
					break;

				case Error.ERR_FRIEND_UNFOLLOW_SET_DB_ERROR:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, res => {
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					});
					break;

				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel =>
						{
							if (sel == Dialog.Result.Yes)
							{
								ExecUnfollow( friendInfo, onComplete );
							}
							else
							{
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						});
					break;
				}
			}, string.Empty
		);
	}
}
