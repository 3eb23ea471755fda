/*
 * Runs the client side of a co-op room: it joins or publishes rooms through server requests, polls
 * room info, keeps the slot list of connected clients, and sends and handles room packets over the
 * websocket. The join methods reset NowStatus and hand work to request coroutines.
 * RefreshRoomInfoOnce stores each successful server result in RoomInfo and then refreshes publish
 * and client info, which the owner and access-id lookups read back. Incoming packet handlers find
 * the sender's ClientInfo by access id, update it and report through refreshCallback, which
 * StartRefreshRoomInfo sets and StopRefreshRoomInfo clears. A match starts after a handshake:
 * non-owners answer MatchConfirm with MatchAccept, and the owner starts once every other READY
 * slot's user has accepted.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using App.Network;
using App;
using System;

public partial class CoopManager : Singleton<CoopManager>
{
	// CにスタンプデータをMerge.
	// "サーバから受信したデータ"と"ローカルデータ"で不整合が起きないように上書きする。
	public List<StampData.Param> CreateStampData( List<RoomModel.SlotInfo> slotInfos  )
	{
		List<StampData.Param> ret = new List<StampData.Param>();
		// A null list gives an empty list rather than null; otherwise each slot's params are
		// appended in slot order.
		if( null == slotInfos ) return ret;

		foreach( var slotInfo in slotInfos )
		{
			ret.AddRange( CreateStampData( slotInfo ) );
		}
		return ret;
	}
	
	// CにスタンプデータをMerge.
	// "サーバから受信したデータ"と"ローカルデータ"で不整合が起きないように上書きする。
	public List<StampData.Param> CreateStampData( RoomModel.SlotInfo slotInfo )
	{
		List<StampData.Param> ret = new List<StampData.Param>();
		if( null == slotInfo ) return ret;
		if( null == slotInfo.userInfo ) return ret;

		// Only the local player's own slot writes its lobby and ingame decks into StampManager
		// storage; other players' decks are only turned into params below.
		if( slotInfo.userInfo.userId == GlobalDataManager.I.m_Player.info.id ) 
		{
			//! 受け取ったスタンプデッキをストレージに展開
			Singleton<StampManager>.I.SetStampDeck ( slotInfo.userInfo.lobbyStampDeck, StampData.DeckType.Lobby );
			Singleton<StampManager>.I.SetStampDeck ( slotInfo.userInfo.ingameStampDeck, StampData.DeckType.Ingame );
		}

		//! 貰ったデッキをパラメータに展開
		foreach( StampModel.StampReceiveParam tmpStampData in slotInfo.userInfo.lobbyStampDeck )
		{
			// Lobby deck entries come first in the returned list, followed by the ingame deck
			// entries.
			StampData.Param tmpParam = new StampData.Param( tmpStampData );
			ret.Add( tmpParam );
		}

		// The shared ingame id list is read, extended and assigned back for every slot, not just
		// the local one, and Contains skips ids already present; for example [3,5] plus deck ids 5
		// and 7 becomes [3,5,7].
		List<int> tmpIngameStampAllList = Singleton<StampManager>.I.ingameAllStampIdList;

		foreach( StampModel.StampReceiveParam tmpStampData in slotInfo.userInfo.ingameStampDeck )
		{
			StampData.Param tmpParam = new StampData.Param( tmpStampData );
			ret.Add( tmpParam );
			if( !tmpIngameStampAllList.Contains( tmpParam.stampId ) ) tmpIngameStampAllList.Add( tmpParam.stampId );
		}

		Singleton<StampManager>.I.ingameAllStampIdList = tmpIngameStampAllList;
		return ret;
	}

	public void JoinRoom(int questId,string partyNumber ,RoomModel.SlotInfo.Status slotStatus ,Action<Error> onComplete ,int locationId = -1,int hard = 0)
	{
		// Each join entry point sets NowStatus to NONE before its request coroutine starts; the
		// coroutine does the server work and reports through onComplete.
		NowStatus = RoomStatus.NONE;
		StartCoroutine(RequestCoroutineJoinRoom(questId,partyNumber ,slotStatus ,onComplete ,locationId,hard));
	}

	public void JoinRoomDirect( string partyNumber ,RoomModel.SlotInfo.Status slotStatus ,Action<Error> onComplete )
	{
		NowStatus = RoomStatus.NONE;
		StartCoroutine( RequestCoroutineJoinRoomDirect( partyNumber ,slotStatus ,onComplete ) );
	}

	public void JoinRoomWithCode( string inviteCode, bool isRoomSearch, bool isFriendRoomSearch, bool isRematch, RoomModel.SlotInfo.Status slotStatus ,Action<Error> onComplete )
	{
		NowStatus = RoomStatus.NONE;
		StartCoroutine( RequestCoroutineJoinRoom( inviteCode ,isRoomSearch, isFriendRoomSearch, isRematch, slotStatus ,onComplete ) );
	}

	public void JoinRoomRandomDifficulty( int locationId, int difficulty, RoomModel.SlotInfo.Status slotStatus, Action<Error> onComplete )
	{
		NowStatus = RoomStatus.NONE;
		StartCoroutine( RequestCoroutineJoinRoomRandomDifficulty(locationId, difficulty, slotStatus, onComplete) );
	}

	public void JoinRoomRandomQuest(int hard, int questId, bool isMutualFollow, RoomModel.SlotInfo.Status slotStatus, Action<Error> onComplete)
	{
		NowStatus = RoomStatus.NONE;
		StartCoroutine(RequestCoroutineJoinRoomRandomQuest(hard, questId, isMutualFollow, slotStatus, onComplete));
	}

	public void OpenOnline( string lobbyId ,bool isMutualFollow ,  Action<Error> onComplete = null )
	{
		CoopPublishModel.CoopPublish rp = new CoopPublishModel.CoopPublish();

		rp.lobbyId = lobbyId;
		rp.gameType = (int)gameType;
		rp.isMutualFollow = isMutualFollow;

		Singleton<NetworkManager>.I.Request<CoopPublishModel.CoopPublish, CoopPublishModel>(
			CoopPublishModel.URL,
			rp,
			(ret) =>
			{
				// Publish info is stored, with false as the second argument, before onComplete
				// runs, so the callback sees the updated publish state.
				SetPubishInfo( ret.result.publishInfo ,false);

				Util.SafeInvoke(onComplete, ret.Error);
			}
		);
	}

	public void OpenOnline( string lobbyId ,int filterTag , bool isMutualFollow , Action<Error> onComplete = null )
	{
		CoopPublishModel.CoopPublishWithFilter rp = new CoopPublishModel.CoopPublishWithFilter();

		rp.lobbyId = lobbyId;
		rp.gameType = (int)gameType;
		rp.filterTag = filterTag;
		rp.isMutualFollow = isMutualFollow;

		Singleton<NetworkManager>.I.Request<CoopPublishModel.CoopPublishWithFilter, CoopPublishModel>(
			CoopPublishModel.URL,
			rp,
			(ret) =>
			{
				// The filter variant also records filterTag on the current room's user lobby, so
				// RoomInfo must already be set when the response arrives.
				RoomInfo.userLobby.filterTag = filterTag;
				SetPubishInfo(ret.result.publishInfo ,false);

				Util.SafeInvoke(onComplete, ret.Error);
			}
		);
	}

	public void UpdateRoomInfo(Action<bool> onComplete = null)
	{
		RefreshRoomInfoOnce( (RoomModel roommodel) =>
        {
			// Maps the refresh error to a bool: None gives true; cancel-already shows the
			// dissolution warning, while not-applied and lobby-not-found show the disconnect
			// warning, each then reporting false; any other error offers Yes/No, where Yes retries
			// the whole refresh.
			switch( roommodel.Error )
			{
			case Error.None :
	            if(onComplete != null) onComplete(true);
				break;
			case Error.ERR_COOP_CANCEL_ALREADY:
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.PORTAL_WARNING_DISSOLUTION ), ( Dialog.Result ret ) =>
				{
					if(onComplete != null) onComplete( false );
				}, false );
				break;
			case Error.ERR_COOP_CHECK_NOT_APPLIED:
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.PORTAL_WARNING_DISCONNECT ), ( Dialog.Result ret ) =>
				{
					if(onComplete != null) onComplete( false );
				}, false );
				break;
			case Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY:
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.PORTAL_WARNING_DISCONNECT ), ( Dialog.Result ret ) =>
				{
					if(onComplete != null) onComplete( false );
				}, false );
				break;
			default :
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,roommodel.Error,(Dialog.Result sel) =>
			    {
					if( sel == Dialog.Result.Yes )
					{
						// The retry passes the same onComplete along, so it is called once, after
						// the last attempt.
						UpdateRoomInfo( onComplete );
					}
					else
					{
						if(onComplete != null) onComplete(false);
					}
			    });
				break;
			}
		});
	}

	public void CancelRoom(Action<bool> onComplete)
	{
		// NowStatus is reset even with no room; without RoomInfo nothing is sent and onComplete
		// gets true at once.
		NowStatus = RoomStatus.NONE;
		if( RoomInfo == null )
		{
			if(onComplete != null) onComplete(true);
			return;
		}

		StartCoroutine(RequestCoroutineCancel(onComplete));
	}

	public void LeaveRoom(Action onLeave = null)
	{
		// With no RoomInfo, onLeave runs at once and no leave request is sent.
		if( RoomInfo == null )
		{
			if(onLeave != null) onLeave();
			return;
		}

		StartCoroutine(RequestCoroutineLeave(onLeave));
	}

	public void StartRefreshRoomInfo(Action<Error> callback = null ,float span = 0)
	{
		bAutoRefreshRoomInfo = true;
		refreshCallback = callback;

		// Only a positive span replaces refreshRoomInfoSpan; zero or a negative span keeps the
		// previous interval.
		if( 0 < span )
		{
			refreshRoomInfoSpan = span;
		}

		// Started by name so that StopRefreshRoomInfo can stop it with the same string.
		StartCoroutine( "RefreshRoomInfo" );
	}

	public void StopRefreshRoomInfo()
	{
		// Clearing the flag matters as well as stopping, because a running pass restarts itself
		// only while bAutoRefreshRoomInfo is true.
		bAutoRefreshRoomInfo = false;
		StopCoroutine( "RefreshRoomInfo" );
		refreshCallback = null;
	}

	public void UpdateDeck( ulong ueId , Action<bool> onComplete = null )
	{
		StartCoroutine( RequestCoroutineUpdateDeck( ueId ,onComplete ) );
	}

	public string GetRoomId()
	{
		if( RoomInfo == null )
		{
			// Not being in a room yields an empty string, not null.
			return string.Empty;
		}
		return RoomInfo.userLobby.id;
	}

	public bool IsRoomOwner()
	{
		if( null == RoomInfo ) return false;
		// While the websocket is disconnected, any player who still holds RoomInfo counts as
		// owner; otherwise the lobby host id decides.
		if( !Singleton<ValnetixWebSocket>.I.IsConnected() ) return true;
		return ( RoomInfo.userLobby.hostUserId == GlobalDataManager.I.m_Player.info.id );
	}

	public bool IsRoomOwnerWithoutConnectCheck()
	{
		if( null == RoomInfo ) return false;
		// Unlike IsRoomOwner, this ignores the socket state and also returns false when userLobby
		// is null.
		if (null == RoomInfo.userLobby) return false;
		return ( RoomInfo.userLobby.hostUserId == GlobalDataManager.I.m_Player.info.id );
	}

	public bool IsSinglePlayer()
	{
		// The result is also stored in IsSinglePlay; a slot counts as another player unless it is
		// empty, has no client, is the local access id or has LEAVE status, so the local player
		// plus one LEAVE client still gives true.
		IsSinglePlay = true;
		for( int i = 0; i < SlotList.Length; ++i )
		{
			var slot = SlotList[i];
			if( null == slot ) continue;
			if( null == slot.clientInfo ) continue;
			if( slot.clientInfo.accessId == GetLocalAccessId() ) continue;
			if( slot.clientInfo.status == ClientStatus.LEAVE ) continue;

			IsSinglePlay = false;
			break;
		}
		return IsSinglePlay;
	}

	public int GetAccessUserNum()
	{
		// Uses the same filter as IsSinglePlayer, so the local player is never counted: local plus
		// two active remotes gives 2.
		int ret = 0;
		for( int i = 0; i < SlotList.Length; ++i )
		{
			var slot = SlotList[i];
			if( null == slot ) continue;
			if( null == slot.clientInfo ) continue;
			if( slot.clientInfo.accessId == GetLocalAccessId() ) continue;
			if( slot.clientInfo.status == ClientStatus.LEAVE ) continue;
			
			++ret;
		}
		return ret;
	}

	public string GetOwnerAccessId()
	{
		if( RoomInfo == null )
		{
			return string.Empty;
		}
		
		// Goes through IsRoomOwner, so a disconnected socket makes the local id the owner id;
		// otherwise the first slot whose client has isOwner set wins.
		if( IsRoomOwner() == true )
		{
			return GetLocalAccessId();
		}
		
		foreach( SlotInfo tmp in slotList )
		{
			if( tmp.clientInfo == null )
			{
				continue;
			}
			
			if( tmp.clientInfo.isOwner == true )
			{
				return tmp.clientInfo.accessId;
			}
		}

		return string.Empty;
	}

	public string GetOwnerAccessIdWithoutConnectCheck()
	{
		if (RoomInfo == null)
		{
			return string.Empty;
		}

		// Same lookup as GetOwnerAccessId, but the owner test ignores the socket state.
		if (IsRoomOwnerWithoutConnectCheck() == true)
		{
			return GetLocalAccessId();
		}

		foreach (SlotInfo tmp in slotList)
		{
			if (tmp.clientInfo == null)
			{
				continue;
			}

			if (tmp.clientInfo.isOwner == true)
			{
				return tmp.clientInfo.accessId;
			}
		}

		return string.Empty;
	}

	public string GetLocalAccessId()
	{
		if( RoomInfo == null )
		{
			return string.Empty;
		}

		// The local access id is the token of the server slot whose userId matches the local
		// player, read from RoomInfo rather than from slotList, so it is only known once RoomInfo
		// has been stored.
		foreach( RoomModel.SlotInfo tmp in RoomInfo.userLobby.slotInfos )
		{
			if( tmp.userInfo != null && tmp.userInfo.userId == GlobalDataManager.I.m_Player.info.id )
			{
				return tmp.userInfo.token;
			}
		}
		
		return string.Empty;
	}

	public ClientInfo GetOwnerClientInfo()
	{
		return GetClientInfo( GetOwnerAccessId() );
	}

	public ClientInfo GetLocalClientInfo()
	{
		return GetClientInfo( GetLocalAccessId() );
	}

	public bool IsLocalClient(ClientInfo info)
	{
		return (GetLocalClientInfo().accessId == info.accessId);
	}

	public int GetValidClientCount()
	{
		int ret = 0;

		// Counts every slot that has a client, including the local one and clients in LEAVE
		// status, unlike GetAccessUserNum.
		foreach( SlotInfo info in slotList )
		{
			if( info.clientInfo == null ) continue;
			++ret;
		}
		
		return ret;
	}

	public ClientInfo GetClientInfo(string accessId)
	{
		if( RoomInfo == null )
		{
			return null;
		}
		
		// Returns the first slot whose client has this access id, or null when out of a room or
		// not found.
		foreach( SlotInfo info in slotList )
		{
			if( info.clientInfo == null )
			{
				continue;
			}
			
			if( info.clientInfo.accessId == accessId )
			{
				return info.clientInfo;
			}
		}
		
		return null;
	}
	
	public Player GetClientLobbyPlayer(string accessId)
	{
		if( RoomInfo == null )
		{
			return null;
		}
		
		foreach( SlotInfo info in slotList )
		{
			if( info.clientInfo == null )
			{
				continue;
			}
			
			if( info.clientInfo.accessId == accessId )
			{
				// Returns the slot's lobbyPlayer, which may itself be null.
				return info.lobbyPlayer;
			}
		}
		
		return null;
	}

	public int SendRoomPacketTo<T>(string accessId ,T model ,bool promise = true) where T : Coop_Model_Base
	{
		// Returns -1 outside co-op or when validation fails; a failed check leaves the room, stops
		// polling and switches to the Fatal out-game scene before returning.
		if (IsCoop == false) return -1;

		bool bValid = IsValidSendRoomPacket();

		if( bValid == false )
		{
			LeaveRoom();
			StopRefreshRoomInfo();

			SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
			return -1;
		}

		// Room packets use dest_object_id 1000, while SendRoomStampPacketBroadcast uses 1002.
		model.dest_object_id = 1000;
		return SendTo<T>( accessId ,model ,promise);
	}

	bool IsValidSendRoomPacket()
	{
		// All three must hold: websocket connected, RoomInfo present and a non-empty local access
		// id.
		bool bValid = true;
		bValid &= Singleton<ValnetixWebSocket>.I.IsConnected();
		bValid &= RoomInfo != null;
		bValid &= ! string.IsNullOrEmpty( GetLocalAccessId() );

		return bValid;
	}

	public int SendRoomPacketBroadcast<T>( T model ,bool promise = true , bool loopback = false ) where T : Coop_Model_Base
	{
		if (IsCoop == false) return -1;

		// Same checks as IsValidSendRoomPacket, but short-circuited, and a failure here does not
		// call LeaveRoom before going to Fatal.
		bool bValid = Singleton<ValnetixWebSocket>.I.IsConnected();
		bValid = bValid && ( null != RoomInfo );
		bValid = bValid && ( !string.IsNullOrEmpty( GetLocalAccessId() ) );

		if( !bValid )
		{
			StopRefreshRoomInfo();
			SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
			return -1;
		}

		model.dest_object_id = 1000;

		// Loopback first feeds the packet to the local receive path with from and to set to the
		// local id and p false; these fields are set on the same instance that is then broadcast.
		if( loopback )
		{
			model.from_user_id = GetLocalAccessId();
			model.to_user_id = GetLocalAccessId();
			model.p = false;

			Singleton<ValnetixWebSocket>.I.OnReceivePacket( model );
		}

		return SendBroadcast<T>( model, promise );
	}

	public int SendRoomStampPacketBroadcast<T>( T model, bool promise = true, bool loopback = false ) where T : Coop_Model_Base
	{
		if( IsCoop == false ) return -1;

		bool bValid = Singleton<ValnetixWebSocket>.I.IsConnected();
		bValid = bValid && (null != RoomInfo);
		bValid = bValid && (!string.IsNullOrEmpty(GetLocalAccessId()));

		if (!bValid)
		{
			StopRefreshRoomInfo();
			SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			return -1;
		}

		// Identical to SendRoomPacketBroadcast apart from this destination id.
		model.dest_object_id = 1002;

		if (loopback)
		{
			model.from_user_id = GetLocalAccessId();
			model.to_user_id = GetLocalAccessId();
			model.p = false;

			Singleton<ValnetixWebSocket>.I.OnReceivePacket(model);
		}

		return SendBroadcast<T>(model, promise);
	}

	void RoomClear()
	{
		// Resets all per-room state; a new CoopQuestToken is generated here, so the next match
		// request from InvokeMatchStart carries a fresh token.
		NowStatus = RoomStatus.NONE;
		QuestData = null;
		RoomInfo = null;
		selfKickDisconnectTime = selfKickWarningTime = 0f;

		refreshCallback = null;
		bAutoRefreshRoomInfo = false;
		bRefreshRoomInfoOnce = false;
		isWaitingAccept = false;
		IsDisconnectHost = false;
		IsInGameCleared = false;
		acceptedClientIds.Clear();
		CoopQuestToken = QuestGenerateModel.CreateQuestToken();
		ClearAllSlotInfo();
	}

	void SetClientInfo(ClientInfo setInfo ,int slotIndex)
	{
		// Marks the slot APPLIED and attaches the client; slotIndex must be inside slotList.
		slotList[slotIndex].status = RoomModel.SlotInfo.Status.APPLIED;
		slotList[slotIndex].clientInfo = setInfo;
	}

	void ClearClientInfo(string accessId)
	{
		// Only the first four entries are scanned, and only the first match is cleared.
		for(int i = 0 ; i < 4; ++i)
		{
			if(slotList[i].clientInfo != null && slotList[i].clientInfo.accessId == accessId)
			{
				ClearSlotInfo(i);
				break;
			}
		}
	}

	SlotInfo GetSlotInfo(int slotIndex)
	{
		// An index at or past the end yields null instead of throwing.
		if(slotList.Length <= slotIndex)
		{
			return null;
		}

		return slotList[slotIndex];
	}

	SlotInfo GetSlotInfo(ClientInfo info)
	{
		// Finds the slot by the client's access id, or null if no slot has it.
		return Array.Find(slotList, o=>o.clientInfo != null && o.clientInfo.accessId == info.accessId);
	}

	void SetSlotInfo(SlotInfo setInfo ,int slotIndex)
	{
		if(setInfo.clientInfo != null)
		{
			SetClientInfo(setInfo.clientInfo ,slotIndex);
		}
		slotList[slotIndex] = setInfo;
	}

	void ClearAllSlotInfo()
	{
		// Afterwards the first four entries are non-null, WAITING, with no client and an empty
		// continueToken, because ClearSlotInfo creates missing slots.
		for( int i = 0 ; i < 4; ++i )
		{
			ClearSlotInfo(i);
		}
	}

	void ClearAllPublishInfo()
	{
		for( int i = 0 ; i < 4; ++i )
		{
			ClearPublishInfo(i);
		}
	}

	void ClearSlotInfo(int slotIndex)
	{
		if( slotList[slotIndex] == null )
		{
			slotList[slotIndex] = new SlotInfo();
		}
		slotList[slotIndex].status = RoomModel.SlotInfo.Status.WAITING;
		slotList[slotIndex].clientInfo = null;
		slotList[slotIndex].continueToken = string.Empty;
	}

	void ClearPublishInfo(int slotIndex)
	{
		// Each publish entry is reset to 0.
		slotPublish[slotIndex] = 0;
	}

	bool ProcessRoomClientStatePacket( Coop_Model_ClientStatus statusModel )
	{
		ClientInfo info = GetClientInfo( statusModel.from_user_id );
		
		if( info != null )
		{
			bool bApply = true;
			ClientStatus nextStatus = (ClientStatus)statusModel.status;
			// A client already at SYNC_COMPLETE ignores any later SETTING_* status, so a late
			// setup message cannot move it back; other changes are applied, and the callback fires
			// even for an unknown sender.
			if( info.status == ClientStatus.SYNC_COMPLETE )
			{
				if( nextStatus == ClientStatus.SETTING_FIELD ||
				    nextStatus == ClientStatus.SETTING_MAP ||
				    nextStatus == ClientStatus.SETTING_MONSTER ||
				    nextStatus == ClientStatus.SETTING_OBJECT ||
				    nextStatus == ClientStatus.SETTING_PLAYER )
				{
					bApply = false;
				}
			}

			if( bApply )
			{
				info.status = (ClientStatus)statusModel.status;
			}
		}
		
		if( refreshCallback != null )
		{
			refreshCallback( Error.None );
		}

		return true;
	}

	bool ProcessRoomRequestClientStatePacket( Coop_Model_RequestClientStatus requestStatusModel )
	{
		string accessId = requestStatusModel.from_user_id;
		// Answers a status request by sending both the local status and edit status to the
		// requester; both sends are tried, and success needs neither to return -1.
		int sendResult = SendLocalClientStatus(accessId);
		int sendResult2 = SendLocalClientEditStatus(accessId);
		return ((sendResult != -1) && (sendResult2 != -1));
	}

	bool ProcessRoomClientInfoPacket( Coop_Model_ClientInfo infoModel )
	{
		ClientInfo info = GetClientInfo( infoModel.from_user_id );
		if( info != null )
		{
			// Only the message text is copied from the packet.
			info.message = infoModel.message;
		}
		
		if( refreshCallback != null )
		{
			refreshCallback( Error.None );
		}
		
		return true;
	}

	bool ProcessRoomClientActionPacket( Coop_Model_ClientAction actionModel )
	{
		if(actionModel == null){
			return false;
		}
		string accessId = actionModel.from_user_id;
		// The emotion plays on the sender's slot, with actionId cast straight to EmotionType.
		int slotIndex = GetClientInfo( accessId ).slotIndex;
		PlayEmotion( slotIndex ,(Refer.EmotionType)actionModel.actionId );

		return true;
	}

	bool ProcessRoomMatchConfirmPacket( Coop_Model_MatchConfirm matchConfirmModel )
	{
		// Only non-owners answer MatchConfirm: they broadcast MatchAccept and then raise
		// OnConfirm; the owner ignores the packet.
		if( Singleton<CoopManager>.I.IsRoomOwner() == false )
		{
			Coop_Model_MatchAccept model = new Coop_Model_MatchAccept();
			Singleton<CoopManager>.I.SendRoomPacketBroadcast( model );

			if( OnConfirm != null )
			{
				OnConfirm();
			}
		}

		return true;
	}

	bool ProcessRoomMatchAcceptPacket( Coop_Model_MatchAccept matchAcceptModel )
	{
		if( Singleton<CoopManager>.I.IsRoomOwner() == true )
		{
			// The owner records the accepting client's userId and starts the match as soon as
			// CanInvokeMatch passes, clearing isWaitingAccept so the refresh loop does not start
			// it again.
			string accessId = matchAcceptModel.from_user_id;
			ClientInfo info = GetClientInfo( accessId );
			acceptedClientIds.Add(info.userId);

			bool bCanLaunch = CanInvokeMatch();
			if( bCanLaunch )
			{
				this.isWaitingAccept = false;
				InvokeMatchStart();
			}
		}

		return true;
	}

	bool ProcessRoomClientEditStatusPacket( Coop_Model_ClientEditStatus editStatusModel )
	{
		ClientInfo info = GetClientInfo( editStatusModel.from_user_id );
		// Acts only when the edit status actually changes; no emotion is shown for the local
		// client or in 2p or 4-player co-op modes.
		if( null != info && info.editStatus != editStatusModel.Status )
		{
			info.editStatus = editStatusModel.Status;

			bool bPlayEmotion = !( IsLocalClient( info ) ); //! 自身の編成時にはエモーションを出さない
			bPlayEmotion &= !( IsCoop2p ); //! 2人協力の時はエモーションを出さない
			bPlayEmotion &= !( IsCoop4 ); //! 4人協力の時はエモーションを出さない
			if( bPlayEmotion )
			{
				// The integer Random.Range excludes its upper bound, so one of the values 0, 1 or
				// 2 is chosen.
				Refer.EmotionType emotion = (Refer.EmotionType)UnityEngine.Random.Range( 0, 3 ); //! ランダムで音符か汗か偏編成にんをだす
				PlayEmotion( info.slotIndex, emotion );
			}
		}

		if( refreshCallback != null )
		{
			refreshCallback( Error.None );
		}
		
		return true;
	}

	void PlayEmotion( int slotIndex, Refer.EmotionType emotionType )
	{
		Player player = SlotList[slotIndex].lobbyPlayer;
		// The emotion plays only for an active player that is idle or moving.
		if( CanPlayEmotion( player ) )
		{
			player.PlayEmotion( emotionType, true );
		}
	}

	bool CanPlayEmotion( Player player )
	{
		if( player == null ) return false;
		if( !player.gameObject.activeInHierarchy ) return false;
		if( player.StateContext.CurrentState is CharacterStateIdle ) return true;
		if( player.StateContext.CurrentState is PlayerStateMove ) return true;

		return false;
	}

	bool CanInvokeMatch()
	{
		// True unless some other player's READY slot has no recorded accept; empty slots and other
		// statuses never block. Two READY remotes with one accept gives false, and no other READY
		// slots gives true.
		bool bRet = true;
		
		foreach( RoomModel.SlotInfo info in RoomInfo.userLobby.slotInfos )
		{
			if( info.userInfo == null )
			{
				continue;
			}
			
			if( info.userInfo.userId == GlobalDataManager.I.m_Player.info.id )
			{
			}
			else if( info.status == RoomModel.SlotInfo.Status.READY )
			{
				ClientInfo clientInfo = GetClientInfo( info.userInfo.token );
				if( acceptedClientIds.Contains( clientInfo.userId ) == false )
				{
					bRet = false;
				}
			}
		}

		return bRet;
	}
	
	//! 戦闘開始をコール
	public void InvokeMatchStart()
	{
		// Refreshes room info first, then requests the match with the room id, CoopQuestToken and
		// gameType. On success it broadcasts MatchStart if still connected, raises OnInvokeMatch
		// and enters the game; a failure at either step returns to Area if already there,
		// otherwise Portal.
		UpdateRoomInfo((bool result) =>{

			if( result )
			{
				var requestData = (new QuestGenerateModel.RequestCoop()
				{
					id = RoomInfo.userLobby.id,
					questToken = CoopQuestToken,
					gameType = (int)gameType,
				});

				StartMatch(requestData ,(bool ret)=>{

					if( ret )
					{
						if( Singleton<ValnetixWebSocket>.I.IsConnected() )
						{
							Coop_Model_MatchStart model = new Coop_Model_MatchStart();
							SendRoomPacketBroadcast( model );
						}
						if(OnInvokeMatch != null)OnInvokeMatch();
						StartInGame();
					}
					else
					{
						SceneManager.ChangeOutGame( Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Area ? OutGameManager.Scene.Area: OutGameManager.Scene.Portal );
					}
				});
			}
			else
			{
				SceneManager.ChangeOutGame( Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Area ? OutGameManager.Scene.Area: OutGameManager.Scene.Portal );
			}
		});
	}

	bool ProcessRoomMatchStartPacket( QuestGenerateModel.RequestCoop requestData, Coop_Model_MatchStart matchStartModel )
	{
		// Only non-owners act; OnReciveInvokeMatchPacket can veto by returning false, and the
		// packet is still reported as handled.
		if( IsRoomOwner() == false )
		{
			bool bApply = true;
			if( OnReciveInvokeMatchPacket != null )
			{
				bApply = OnReciveInvokeMatchPacket();
			}

			if( bApply == false )
			{
				return true;
			}

			UpdateRoomInfo((bool result) => {
				
				if( result )
				{
					// Uses the requestData passed in rather than building one, and failures go
					// through OnNetworkErrorOccured.
					StartMatch(requestData, (bool ret)=>{
						
						if( ret )
						{
							if(OnInvokeMatch != null)OnInvokeMatch();
							StartInGame();
						}
						else
						{
							OnNetworkErrorOccured();
						}
					});
				}
				else
				{
					OnNetworkErrorOccured();
				}
			});
		}

		return true;
	}

	private void OnNetworkErrorOccured()
	{
		// Area stays in Area and any other scene goes to Portal, the same rule InvokeMatchStart
		// applies inline.
		if (Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Area)
			SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
		else
			SceneManager.ChangeOutGame(OutGameManager.Scene.Portal);
	}
	public bool ProcessRoomRoomLeavePacket( Coop_Model_RoomLeave disconnectModel )
	{
		// The owner test comes first: the owner leaving reports cancel-already, the local player
		// leaving reports lobby-not-found, and anyone else triggers a refresh whose error is
		// passed on. When the local player is owner, its own leave matches the first branch.
		if( disconnectModel.token == GetOwnerAccessId() )
		{
			if( refreshCallback != null )
			{
				refreshCallback( Error.ERR_COOP_CANCEL_ALREADY );
			}
		}
		else if( disconnectModel.token == GetLocalAccessId() )
		{
			if( refreshCallback != null )
			{
				refreshCallback( Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY );
			}
		}
		else
		{
			RefreshRoomInfoOnce( (RoomModel ret) =>{
				
				if( refreshCallback != null )
				{
					refreshCallback( ret.Error );
				}
			});
		}
		
		return true;
	}

	public string GenerateToken()
	{
		System.Guid guid = System.Guid.NewGuid();
		// Removing the hyphens leaves the 32 hex digits of a new GUID.
		string token = guid.ToString().Replace("-",string.Empty);
		return token;
	}

	IEnumerator RefreshRoomInfo()
	{
		// Each pass sends one refresh without waiting for its reply, waits refreshRoomInfoSpan,
		// and restarts by name only while still in co-op with auto refresh on; the reply also
		// retries a pending match start.
		RefreshRoomInfoOnce( (RoomModel ret) =>{
			
			if( refreshCallback != null )
			{
				refreshCallback( ret.Error );
			}

			if( isWaitingAccept )
			{
				bool bCanLaunch = CanInvokeMatch();
				if( bCanLaunch )
				{
					isWaitingAccept = false;
					InvokeMatchStart();
				}
			}
		});
		
		yield return new WaitForSeconds( refreshRoomInfoSpan );
		
		if( IsCoop && bAutoRefreshRoomInfo )
		{
			StartCoroutine( "RefreshRoomInfo" );
		}
	}

	void RefreshRoomInfoOnce( Action<RoomModel> onComplete = null )
	{
		// RoomInfo must be set; questId stays 0 unless GlobalDataManager is valid and has a
		// current quest.
		RoomModel.RequestRoomInfo requestData = new RoomModel.RequestRoomInfo()
		{
			id = RoomInfo.userLobby.id,
			gameType = (int)gameType,
			questId = 0,
		};
		
		if( GlobalDataManager.IsValid() && GlobalDataManager.I.m_CurrentQuest != null )
		{
			requestData.questId = GlobalDataManager.I.m_CurrentQuest.questId;
		}
		
		RefreshRoomInfoOnce( requestData ,onComplete );
	}

	public void RefreshRoomInfoOnce( RoomModel.RequestRoomInfo requestData, Action<RoomModel> onComplete = null )
	{
		Action<RoomModel> callback = (RoomModel ret)=>
		{
			// Only successful replies update RoomInfo and the derived state, but onComplete
			// receives every reply, failures included. A null selfKick keeps the previous timers,
			// and LastOnlineMode is set to Random but never reset here.
			if( ret.Error == Error.None )
			{
				RoomInfo = ret.result;
				if( ret.result.selfKick != null )
				{
					selfKickDisconnectTime = ret.result.selfKick.disconnect;
					selfKickWarningTime = ret.result.selfKick.alert;
				}

				if( ! IsRoomOwner() && ret.result.userLobby.IsOpendRandom )
				{
					this.LastOnlineMode = CoopPortal.OnlineMode.Random;
				}

				// Publish and client info are updated only after RoomInfo has been replaced with
				// the new result.
				SetPubishInfo(ret.result.publishInfo ,true);
				UpdateClientInfo();
			}

			if( onComplete != null )
			{
				onComplete( ret );
			}
		};
		
		Singleton<NetworkManager>.I.Request<RoomModel.RequestRoomInfo, RoomModel>(
			RoomModel.RequestRoomInfo.path,
			requestData,
			(ret) =>
			{
				callback( ret );
			}
		);
	}
}
