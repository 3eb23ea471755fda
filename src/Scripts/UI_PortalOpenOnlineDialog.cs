/*
 * Dialog for choosing how to open a room slot: random matching, follower matching, an invite
 * posted to the global board, or none. Open syncs the follower button and the toggle with the
 * always-random setting and stores a callback. Every button except the toggle closes the dialog,
 * and Close hands the chosen slot type to that callback.
 */
using UnityEngine;

public class UI_PortalOpenOnlineDialog : MonoBehaviour
{

	// SerializeFields.
	//---------------------------------------------------------------------------------------

	[SerializeField]
	UIButton randomOnlineMatchingButton;

	[SerializeField]
	UIButton mutualFollowMatchingButton;

	[SerializeField]
	UI_Toggle toggleAlwaysOnline;

	/// <summary>
	/// Open does not reset this, so a Close without a button press reports the type chosen last
	/// time.
	/// </summary>
	UI_PortalRoomMenu.OpenSlotType retType;


	/// <summary>
	/// 戻った際に実行するコールバック関数
	/// </summary>
	System.Action<UI_PortalRoomMenu.OpenSlotType> onCallback;

	//! @name この要素の表示
	//---------------------------------------------------------------------------------------
	public void Open(System.Action<UI_PortalRoomMenu.OpenSlotType> callback)
	{
		// With always-random matching on, the follower matching button is disabled, both in its
		// look and for clicks.
		mutualFollowMatchingButton.collider.enabled = ! Singleton<GlobalDataManager>.I.m_Config.isAlwaysRandomMatching;
		mutualFollowMatchingButton.isEnabled = ! Singleton<GlobalDataManager>.I.m_Config.isAlwaysRandomMatching;

		toggleAlwaysOnline.SetValid( Singleton<GlobalDataManager>.I.m_Config.isAlwaysRandomMatching );

		onCallback = callback;

		gameObject.SetActive( true );
	}

	/// <summary>
	/// この要素を非表示
	/// </summary>
    public void Close()
	{
		gameObject.SetActive( false );

		if ( onCallback != null )
		{
			onCallback( retType );
		}
	}


	//! @name Call when unity event.
	//---------------------------------------------------------------------------------------
	void OnButton( GameObject buttonObj )
	{
		// Buttons are told apart by their GameObject name, so a name that matches no case is
		// ignored.
		switch ( buttonObj.name )
		{
		case "RandomMatching":
			retType = UI_PortalRoomMenu.OpenSlotType.RANDOM;
			Close();
			break;
		
		case "FollowRandomMatching":
			retType = UI_PortalRoomMenu.OpenSlotType.FOLLOW;
			Close();
			break;

		case "CloseButton":
			retType = UI_PortalRoomMenu.OpenSlotType.NONE;
			Close();
			break;

		case "GlobeMatching":
			BoardCoopInviteSendParam sendParam = new BoardCoopInviteSendParam();
			sendParam.roomType = (int)BoardMessageModel.BoardType.Global;
			sendParam.roomId = Singleton<GlobalDataManager>.I.m_BoardParameter.globalRoomId;
			sendParam.lobbyId = Singleton<CoopManager>.I.RoomInfo.userLobby.id;
			sendParam.partyId = Singleton<CoopManager>.I.RoomInfo.userLobby.partyNumber;
			sendParam.questId = Singleton<CoopManager>.I.RoomInfo.userLobby.questId;
			sendParam.hard = Singleton<CoopManager>.I.RoomInfo.userLobby.hard;
			sendParam.gt = (int)Singleton<CoopManager>.I.gameType;

			// The dialog closes at once with NONE, without waiting for the response.
			Singleton<NetworkManager>.I.Request(BoardCoopInviteModel.URL, sendParam,
				delegate(BoardCoopInviteModel ret)
				{
					// EmptyModelが返ってくる
				}
				);

			retType = UI_PortalRoomMenu.OpenSlotType.NONE;
			Close();
			break;

		case "ToggleButton":
			// Toggling flips the stored setting and re-syncs the follower button and the toggle,
			// leaving the dialog open.
			Singleton<GlobalDataManager>.I.m_Config.isAlwaysRandomMatching = ! Singleton<GlobalDataManager>.I.m_Config.isAlwaysRandomMatching;

			mutualFollowMatchingButton.collider.enabled = ! Singleton<GlobalDataManager>.I.m_Config.isAlwaysRandomMatching;
			mutualFollowMatchingButton.isEnabled = ! Singleton<GlobalDataManager>.I.m_Config.isAlwaysRandomMatching;

			toggleAlwaysOnline.SetValid( Singleton<GlobalDataManager>.I.m_Config.isAlwaysRandomMatching );
			break;
		}
	}

};
