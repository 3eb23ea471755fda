/*
 * Shows one row of the room list. Setup stores the room and the object to notify, then finds the
 * host among the room's slots by matching userId with hostUserId. It fills the name, level and
 * icon from that host and hides every guest icon. A join press is forwarded with SendMessage as
 * "OnButtonJoin", passing this row's GameObject so the receiver can read RoomInfo.
 */
using UnityEngine;
using System.Collections.Generic;

using App;

/// <summary>
/// ポータル 部屋リストのアイテム
/// </summary>
public class UI_PortalRoomListItem : MonoBehaviour
{
	/// <summary>
	/// 部屋作ったプレイヤーのアイコン
	/// </summary>
	[SerializeField] private UI_PortalPlayerIcon ownerPlayerIcon;

	/// <summary>
	/// 部屋をつくったプレイヤー名
	/// </summary>
	[SerializeField] private UILabel nameLabel;

	/// <summary>
	/// 部屋をつくったプレイヤーのレベル
	/// </summary>
	[SerializeField] private UILabel lvValueLabel;
	
	/// <summary>
	/// プレイヤーのアイコン達
	/// </summary>
	[SerializeField] private List<UI_PortalPlayerIcon> guestPlayerIcons;

	/// <summary>
	/// ボタン押下の通知先
	/// </summary>
	private GameObject callbackObject;


	public RoomModel.UserLobby RoomInfo { get; private set; }

	/// <summary>
	/// 初期化
	/// </summary>
	public void Setup( RoomModel.UserLobby room, GameObject callback )
	{
		RoomInfo = room;
		callbackObject = callback;

		// オーナーのアイコンとかも
		RoomModel.UserInfo hostInfo = this.getHostUserInfo();

		// Setup requires the host to appear in slotInfos, because getHostUserInfo returns null
		// otherwise.
		nameLabel.text = hostInfo.name;
		// The level text is the CMN_LV message, a dot and the level, so level 25 gives the message
		// followed by ".25".
		lvValueLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CMN_LV ) + "." + hostInfo.level.ToString();
		
		ownerPlayerIcon.Setup( hostInfo.card );

		// アイコンを全て見えなくする
		foreach ( UI_PortalPlayerIcon icon in this.guestPlayerIcons )
		{
			icon.gameObject.SetActive( false );
		}
	}

	#region Not UI-Event Methods	

	private void OnButtonJoin()
	{
		if ( callbackObject != null )
		{
			// With no callback object, the press is ignored.
			callbackObject.SendMessage( "OnButtonJoin", this.gameObject );
		}
	}


	// 部屋作成者のユーザ情報を取得
	private RoomModel.UserInfo getHostUserInfo()
	{
		// 部屋作成者のUserIdを渡して、ゲストリストから取り出す
		if ( RoomInfo == null )
		{
			return null;
		}
		foreach ( RoomModel.SlotInfo info in RoomInfo.slotInfos )
		{
			// Returns the first slot whose userId matches hostUserId.
			if ( info.userInfo.userId == RoomInfo.hostUserId )
			{
				return info.userInfo;
			}
		}
		return null;
	}

	#endregion
}
