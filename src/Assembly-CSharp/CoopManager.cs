/*
 * Joins a co-op room through one of four server requests: by quest and party number, by party
 * number alone, by invite code, or at random by location and difficulty. Each coroutine first
 * waits for the startup asset-bundle version check, then waits for the HTTP join request, then
 * branches on the returned error code. On success it replaces the cached room state (RoomInfo,
 * self-kick times, publish info, client info), connects the WebSocket to the lobby host from the
 * response, sets isCodeRequest, loads stamps if a StampManager exists, and sends the room-join
 * packet, passing onComplete on. Error codes lead to dialogs or to a direct onComplete call, and
 * the default branch offers a retry through the matching Join method.
 */
using System.Collections.Generic;

public partial class CoopManager : Singleton<CoopManager>
{
#region 省略use

	/// <summary>
	/// 部屋に入る
	/// </summary>
	private System.Collections.IEnumerator RequestCoroutineJoinRoom(int questId, string partyNumber, RoomModel.SlotInfo.Status slotStatus, System.Action<App.Network.Error> onComplete, int locationId, int hard)
	{
		// Written by the version-check callback and read once that coroutine has finished; it
		// stays false unless the callback reports true.
		bool IsValidAssetBundle = false;

		// Waits for the startup bundle check to finish before any network request, so the join
		// request is sent only after the check has reported a valid result.
		yield return StartCoroutine
		(Singleton<GlobalDataManager>.I.assetVersionCheck.CheckVersionStartupDownloadBundles
		( this,
		  (isValid) =>
		  {
			IsValidAssetBundle = isValid;
		  }
		));

		// When the check reports false the coroutine ends here without sending the request and
		// without calling onComplete, so the caller gets no callback on this path.
		if (IsValidAssetBundle == false)
		{
			yield break;
		}

		// Builds the join request from the quest id, party number, the current gameType field, the
		// location id and the hard value.
		RoomModel.RequestJoin requestData = new RoomModel.RequestJoin();
		requestData.questId			= questId;
		requestData.partyNumber		= partyNumber;
		requestData.gameType		= ( int )gameType;
		requestData.locationId = locationId;
		requestData.hard = hard;

		// Filled by the response callback; the switch below reads it after the request coroutine
		// has completed.
		RoomModel resultData = null;

		yield return StartCoroutine( Singleton<NetworkManager>.I.RequestCoroutine
		< 
			RoomModel.RequestJoin,
			RoomModel
		>
		(
		    RoomModel.RequestJoin.path,
		    requestData,
		    (RoomModel ret) =>
		    {
				resultData = ret;
		    }
		));

		// Every branch ends the flow in one of four ways: a dialog whose button calls onComplete
		// or the edit list, a direct onComplete call, a retry offer, or, on success, the join
		// packet.
		switch (resultData.Error)
		{
		case App.Network.Error.ERR_QUEST_RESTRICT_VIOLATE:
			{
				// 全滅禁止クエスト
				string message = string.Empty;
				QuestRestrict restrict = null;
				// Both result and questInfo are checked before reading restrict; if either is
				// missing, restrict stays null and the generic message is used.
				if( (resultData.result != null) && (resultData.result.questInfo != null ) )
				{
					restrict = resultData.result.questInfo.restrict;
				}

				// The formatted message carrying the restriction text is used only when that text
				// is non-empty; otherwise the generic restriction message is shown.
				if( ( restrict != null ) && ( string.IsNullOrEmpty( restrict.text ) == false ) )
				{
					message = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE_TEXT ), restrict.text );
				}
				else
				{
					message = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE );
				}

				// Appends a blank line and the deck-change question, so the dialog reads:
				// restriction reason, empty line, confirmation.
				message = message + "\n\n" + Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CONFIRM_DECK_CHANGE );
				Singleton<UIManager>.I.CommonUI.OpenDialog
				(
					Dialog.Type.YesNo,
					message,
					(Dialog.Result sel) =>
					{
						if( sel == Dialog.Result.Yes )
						{
							// Yes tries to open the unit edit list in SearchNum state. On true it
							// clears FrontalCollider and closes the wait status dialog; on false
							// it changes to the Inn out-game scene. onComplete is not called on
							// Yes.
							if( Singleton<OutGameManager>.I.CurrentGroup.OpenUnitEditList( UIController.PortalUnitEditState.SearchNum, () => {} ) == true )
							{
								Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
								UI_WaitStatusDialog.CloseWaitStatusDialog();
							}
							else
							{
								SceneManager.ChangeOutGame( OutGameManager.Scene.Inn );
							}
						}
						else
						{
							// No returns the restriction error to the caller.
							onComplete(resultData.Error);
						}
					}
				);
			}
			break;
		// These three codes share one requirement-violation message, and the OK button reports the
		// original code through Util.SafeInvoke.
		case App.Network.Error.ERR_QUEST_ACCESSORY_OVER:
		case App.Network.Error.ERR_QUEST_RETRY_EXIST_LOST_BOOST_TYPE:
		case App.Network.Error.ERR_QUEST_REQUIRE_VIOLATE:
			{
				// アクセサリ所持数上限オーバー
				// リキッドを義務クエストで装備
				// 全滅禁止 特定ドラゴン着用
				string msg = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_QUEST_REQUIRE_VIOLATE );
				Singleton<UIManager>.I.CommonUI.OpenDialog
				(
					Dialog.Type.OK,
					msg,
					(Dialog.Result sel) =>
					{
						Util.SafeInvoke( onComplete, resultData.Error );
					}
				);
			}
			break;

		case App.Network.Error.None:
			{
				// Old slot data is cleared before RoomInfo is replaced, so slots from an earlier
				// room do not mix with the new lobby's slots.
				ClearAllSlotInfo();
				RoomInfo = resultData.result;
				// selfKick is optional; when it is absent the previous disconnect and warning
				// times are left unchanged.
				if (resultData.result.selfKick != null)
				{
					selfKickDisconnectTime = resultData.result.selfKick.disconnect;
					selfKickWarningTime = resultData.result.selfKick.alert;
				}
				// The room response decides whether the WebSocket uses MessagePack, and the flag
				// is set ahead of the connect below.
				Singleton<ValnetixWebSocket>.I.useMsgPack = RoomInfo.isUseMessagePack;
				SetPubishInfo(resultData.result.publishInfo, true);
				// Client info is refreshed from the new RoomInfo before the connect call, which
				// reads the local access id and slot index.
				UpdateClientInfo();
				// Connects to the host and ports named in the room's user lobby and waits for it.
				// Success is checked only afterwards, through IsConnected.
				yield return StartCoroutine(RequestCoroutineConnect(RoomInfo.userLobby.wsHost, RoomInfo.userLobby.wsPorts, GetLocalAccessId(), GetLocalClientInfo().slotIndex));
				// The quest join sets isCodeRequest to true on every success.
				isCodeRequest = true;
				// Stamps for the lobby's slots are loaded only when a StampManager exists, and the
				// join packet waits until that load has finished.
				if (Singleton<StampManager>.IsValid())
				{
					List<StampData.Param> stampList = CreateStampData(RoomInfo.userLobby.slotInfos);
					yield return StartCoroutine(Singleton<StampManager>.I.RequestLoadStamp(stampList));
				}
				// If the socket did not connect, the caller receives ERR_UNKNOWN and no join
				// packet is sent.
				if (Singleton<ValnetixWebSocket>.I.IsConnected())
				{
					Coop_Model_RoomJoin joinPacket = new Coop_Model_RoomJoin();
					joinPacket.roomId = GetRoomId();
					// onComplete is passed on, so on this path the result is reported by
					// SendRoomJoin_JoinRoom and not here.
					SendRoomJoin_JoinRoom(joinPacket, onComplete);
				}
				else
				{
					onComplete(App.Network.Error.ERR_UNKNOWN);
				}
			}
			break;

		// These two codes skip any dialog and go straight back to the caller, with no retry offer.
		case App.Network.Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY:
		case App.Network.Error.ERR_COOP_APPLY_ERR_ALREADY_NO_SLOT:
		{
			// 部屋に入れない、リトライ表示しない
			onComplete(resultData.Error);
		}
		break;

		default:
			{
				// Any other code opens a Yes/No dialog built from the error itself. Yes calls
				// JoinRoom with the same arguments; No reports the error if onComplete is set.
				Singleton<UIManager>.I.CommonUI.OpenDialog
				(
					Dialog.Type.YesNo,
					resultData.Error,
					(Dialog.Result sel) =>
					{
						if (sel == Dialog.Result.Yes)
						{
							JoinRoom(questId, partyNumber, slotStatus, onComplete, locationId, hard);
						}
						else if (onComplete != null)
						{  
							onComplete(resultData.Error);
						}
					}
				);
			}
			break;
		}
		
		yield break;
    }
	/// <summary>
	/// 部屋に入る
	/// </summary>
	private System.Collections.IEnumerator RequestCoroutineJoinRoomDirect(string partyNumber, RoomModel.SlotInfo.Status slotStatus, System.Action<App.Network.Error> onComplete)
	{
		bool IsValidAssetBundle = false;

		yield return StartCoroutine
		(Singleton<GlobalDataManager>.I.assetVersionCheck.CheckVersionStartupDownloadBundles
		( this,
		  (isValid) =>
		  {
			IsValidAssetBundle = isValid;
		  }
		));

		if (IsValidAssetBundle == false)
		{
			yield break;
		}
		

		// Only the party number is sent; the quest, location and game type are taken from the
		// response in the success branch.
		RoomModel.RequestJoinDirect requestData = new RoomModel.RequestJoinDirect();
		requestData.partyNumber = partyNumber;

		RoomModel resultData = null;

		yield return StartCoroutine( Singleton<NetworkManager>.I.RequestCoroutine
		< 
			RoomModel.RequestJoinDirect,
			RoomModel
		>
		(
		    RoomModel.RequestJoinDirect.path,
		    requestData,
		    (RoomModel ret) =>
		    {
				resultData = ret;
		    }
		));
		
		
		// The error handling matches the quest join, including the SearchNum edit list on a
		// restriction error.
		switch (resultData.Error)
		{
		case App.Network.Error.ERR_QUEST_RESTRICT_VIOLATE:
			{
				// 全滅禁止クエスト
				string message = string.Empty;
				QuestRestrict restrict = null;
				if( (resultData.result != null) && (resultData.result.questInfo != null ) )
				{
					restrict = resultData.result.questInfo.restrict;
				}
				
				if( ( restrict != null ) && ( string.IsNullOrEmpty( restrict.text ) == false ) )
				{
					message = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE_TEXT ), restrict.text );
				}
				else
				{
					message = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE );
				}
				
				message = message + "\n\n" + Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CONFIRM_DECK_CHANGE );
				Singleton<UIManager>.I.CommonUI.OpenDialog
					(
						Dialog.Type.YesNo,
						message,
						(Dialog.Result sel) =>
						{
							if( sel == Dialog.Result.Yes )
							{
								if( Singleton<OutGameManager>.I.CurrentGroup.OpenUnitEditList( UIController.PortalUnitEditState.SearchNum, () => {} ) == true )
								{
									Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
									UI_WaitStatusDialog.CloseWaitStatusDialog();
								}
								else
								{
									SceneManager.ChangeOutGame( OutGameManager.Scene.Inn );
								}
							}
							else
							{
								onComplete(resultData.Error);
							}
						}
						);
			}
			break;
		case App.Network.Error.ERR_QUEST_ACCESSORY_OVER:
		case App.Network.Error.ERR_QUEST_RETRY_EXIST_LOST_BOOST_TYPE:
		case App.Network.Error.ERR_QUEST_REQUIRE_VIOLATE:
			{
				// アクセサリ所持数上限オーバー
				// リキッドを義務クエストで装備
				// 全滅禁止 特定ドラゴン着用
				string msg = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_QUEST_REQUIRE_VIOLATE );
				Singleton<UIManager>.I.CommonUI.OpenDialog
					(
						Dialog.Type.OK,
						msg,
						(Dialog.Result sel) =>
						{
							Util.SafeInvoke( onComplete, resultData.Error );
						}
						);
			}
			break;
			
		case App.Network.Error.None:
		{
			ClearAllSlotInfo();
			RoomInfo = resultData.result;
			if (resultData.result.selfKick != null)
			{
				selfKickDisconnectTime = resultData.result.selfKick.disconnect;
				selfKickWarningTime = resultData.result.selfKick.alert;
			}
			// Unlike the quest join, this path stores location, quest and gameType from the
			// server, because the request carried none of them. They are set before the client
			// info update and the connect.
			Singleton<GlobalDataManager>.I.m_CurrentLocation = resultData.result.locationInfo;
			Singleton<GlobalDataManager>.I.m_CurrentQuest = resultData.result.questInfo;
			gameType = resultData.result.GameType;
			Singleton<ValnetixWebSocket>.I.useMsgPack = RoomInfo.isUseMessagePack;
			SetPubishInfo(resultData.result.publishInfo, true);
			UpdateClientInfo();
			yield return StartCoroutine(RequestCoroutineConnect(RoomInfo.userLobby.wsHost, RoomInfo.userLobby.wsPorts, GetLocalAccessId(), GetLocalClientInfo().slotIndex));
			// Direct joins set isCodeRequest to true on every success.
			isCodeRequest = true;
			if (Singleton<StampManager>.IsValid())
			{
				List<StampData.Param> stampList = CreateStampData(RoomInfo.userLobby.slotInfos);
				yield return StartCoroutine(Singleton<StampManager>.I.RequestLoadStamp(stampList));
			}
			if (Singleton<ValnetixWebSocket>.I.IsConnected())
			{
				Coop_Model_RoomJoin joinPacket = new Coop_Model_RoomJoin();
				joinPacket.roomId = GetRoomId();
				SendRoomJoin_JoinRoom(joinPacket, onComplete);
			}
			else
			{
				// A failed socket connect reports ERR_UNKNOWN here as well.
				onComplete(App.Network.Error.ERR_UNKNOWN);
			}
		}
		break;
		
		case App.Network.Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY:
		case App.Network.Error.ERR_COOP_APPLY_ERR_ALREADY_NO_SLOT:
		{
			// 部屋に入れない、リトライ表示しない
			onComplete(resultData.Error);
		}
		break;
		
		default:
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog
				(
					Dialog.Type.YesNo,
					resultData.Error,
					(Dialog.Result sel) =>
					{
						if (sel == Dialog.Result.Yes)
						{
							// The retry calls JoinRoomDirect with the same party number.
							JoinRoomDirect(partyNumber, slotStatus, onComplete);
						}
						else if (onComplete != null)
						{  
							onComplete(resultData.Error);
						}
					}
					);
		}
		break;
		}
		
		yield break;
	}
	/// <summary>
    /// 部屋に入る
    /// </summary>
    private System.Collections.IEnumerator RequestCoroutineJoinRoom(string inviteCode, bool isRoomSearch, bool isFriendRoomSearch, bool isRematch, RoomModel.SlotInfo.Status slotStatus, System.Action<App.Network.Error> onComplete)
    {
		bool IsValidAssetBundle = false;

		yield return StartCoroutine
		(Singleton<GlobalDataManager>.I.assetVersionCheck.CheckVersionStartupDownloadBundles
		( this,
		  (isValid) =>
		  {
			IsValidAssetBundle = isValid;
		  }
		));

		if (IsValidAssetBundle == false)
		{
			yield break;
		}

        RoomModel.RequestJoinWithCode requestData = new RoomModel.RequestJoinWithCode();
		// gameType comes from the current field. isRoomSearch and isRematch are sent as 1 or 0,
		// and isFriendRoomSearch is not sent.
		requestData.inviteMultiCode = inviteCode;
		requestData.gameType = (int)this.gameType;
        requestData.isRoomSearch = isRoomSearch ? 1 : 0;
        requestData.isRematch = isRematch ? 1 : 0;

		RoomModel resultData = null;

		yield return StartCoroutine( Singleton<NetworkManager>.I.RequestCoroutine
		< 
			RoomModel.RequestJoinWithCode,
			RoomModel
		>
		(
		    RoomModel.RequestJoinWithCode.path,
		    requestData,
		    (RoomModel ret) =>
		    {
				resultData = ret;
		    }
		));


		switch (resultData.Error)
		{
		case App.Network.Error.ERR_QUEST_RESTRICT_VIOLATE:
			{
				// 全滅禁止クエスト
				string message = string.Empty;
				QuestRestrict restrict = null;
				if( (resultData.result != null) && (resultData.result.questInfo != null ) )
				{
					restrict = resultData.result.questInfo.restrict;
				}

				if( ( restrict != null ) && ( string.IsNullOrEmpty( restrict.text ) == false ) )
				{
					message = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE_TEXT ), restrict.text );
				}
				else
				{
					message = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE );
				}

				message = message + "\n\n" + Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CONFIRM_DECK_CHANGE );
				Singleton<UIManager>.I.CommonUI.OpenDialog
				(
					Dialog.Type.YesNo,
					message,
					(Dialog.Result sel) =>
					{
						if( sel == Dialog.Result.Yes )
						{
							// Yes first tries the MutualFollowerRoom edit list, then
							// InviteToMulti. Only if both return false does it change to the Inn
							// scene.
							if( Singleton<OutGameManager>.I.CurrentGroup.OpenUnitEditList( UIController.PortalUnitEditState.MutualFollowerRoom, () => {} ) == true )
							{
								Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
								UI_WaitStatusDialog.CloseWaitStatusDialog();
							}
							else if( Singleton<OutGameManager>.I.CurrentGroup.OpenUnitEditList( UIController.PortalUnitEditState.InviteToMulti, () => {} ) == true )
							{
								Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
								UI_WaitStatusDialog.CloseWaitStatusDialog();
							}
							else
							{
								SceneManager.ChangeOutGame( OutGameManager.Scene.Inn );
							}
						}
						else
						{
							onComplete(resultData.Error);
						}
					}
				);
			}
			break;
		case App.Network.Error.ERR_QUEST_ACCESSORY_OVER:
		case App.Network.Error.ERR_QUEST_RETRY_EXIST_LOST_BOOST_TYPE:
		case App.Network.Error.ERR_QUEST_REQUIRE_VIOLATE:
			{
				// アクセサリ所持数上限オーバー
				// リキッドを義務クエストで装備
				// 全滅禁止 特定ドラゴン着用
				string msg = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_QUEST_REQUIRE_VIOLATE );
				Singleton<UIManager>.I.CommonUI.OpenDialog
				(
					Dialog.Type.OK,
					msg,
					(Dialog.Result sel) =>
					{
						Util.SafeInvoke( onComplete, resultData.Error );
					}
				);
			}
			break;

		case App.Network.Error.None:
			{
                ClearAllSlotInfo();
				RoomInfo = resultData.result;
				if (resultData.result.selfKick != null)
				{
					selfKickDisconnectTime = resultData.result.selfKick.disconnect;
					selfKickWarningTime = resultData.result.selfKick.alert;
				}
				// gameType is overwritten with the joined room's type, so code after the join sees
				// the room's type and not the one requested.
				gameType = resultData.result.GameType;
				Singleton<ValnetixWebSocket>.I.useMsgPack = RoomInfo.isUseMessagePack;
                SetPubishInfo(resultData.result.publishInfo, true);
                UpdateClientInfo();
				yield return StartCoroutine(RequestCoroutineConnect(RoomInfo.userLobby.wsHost, RoomInfo.userLobby.wsPorts, GetLocalAccessId(), GetLocalClientInfo().slotIndex));
                // 再挑戦募集だったらランダム以外は部屋コードあり
                if (isRematch) {
                    // Rematch case: Random online mode gives false, and any other mode gives true.
                    if (LastOnlineMode == CoopPortal.OnlineMode.Random) {
                        // ランダムの時は部屋コードなし
                        isCodeRequest = false;
                    } else {
					    isCodeRequest = true;
                    }
                } else {
				    // Non-rematch case: true unless this is a room search that is not a friend
				    // room search. For example, isRoomSearch true with isFriendRoomSearch false
				    // gives false, while isRoomSearch false gives true whatever the friend flag
				    // is.
				    isCodeRequest = ( !isRoomSearch || isFriendRoomSearch );
                }
				if (Singleton<StampManager>.IsValid())
				{
					List<StampData.Param> stampList = CreateStampData(RoomInfo.userLobby.slotInfos);
					yield return StartCoroutine(Singleton<StampManager>.I.RequestLoadStamp(stampList));
				}
				if (Singleton<ValnetixWebSocket>.I.IsConnected())
				{
					Coop_Model_RoomJoin joinPacket = new Coop_Model_RoomJoin();
					joinPacket.roomId = GetRoomId();
					SendRoomJoin_JoinRoom(joinPacket, onComplete);
				}
				else
				{
					onComplete(App.Network.Error.ERR_UNKNOWN);
				}
			}
			break;

		case App.Network.Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY:
		case App.Network.Error.ERR_COOP_APPLY_ERR_ALREADY_NO_SLOT:
		{
			// 部屋に入れない、リトライ表示しない
			onComplete(resultData.Error);
		}
		break;

		default:
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog
				(
					Dialog.Type.YesNo,
					resultData.Error,
					(Dialog.Result sel) =>
					{
						if (sel == Dialog.Result.Yes)
						{
							// The retry calls JoinRoomWithCode with the invite code and all the
							// original flags.
							JoinRoomWithCode(inviteCode, isRoomSearch, isFriendRoomSearch, isRematch, slotStatus, onComplete);
						}
						else if (onComplete != null)
						{  
							onComplete(resultData.Error);
						}
					}
				);
			}
			break;
		}
		
		yield break;	
    }

    /// <summary>
    /// 部屋に入る
    /// </summary>
    private System.Collections.IEnumerator RequestCoroutineJoinRoomRandomDifficulty(int locationId, int difficulty, RoomModel.SlotInfo.Status slotStatus, System.Action<App.Network.Error> onComplete)
    {
		bool IsValidAssetBundle = false;
		
		yield return StartCoroutine
		(Singleton<GlobalDataManager>.I.assetVersionCheck.CheckVersionStartupDownloadBundles
		 ( this,
		   (isValid) =>
		   {
			IsValidAssetBundle = isValid;
		   }
		));
		
		if (IsValidAssetBundle == false)
		{
			yield break;
		}

        // isRandom is always true for this request; gameType comes from the current field.
        RoomModel.RequestJoinRandomDifficulty requestData = new RoomModel.RequestJoinRandomDifficulty();
		requestData.isRandom = true;
		requestData.locationId = locationId;
		requestData.difficulty = difficulty;
		requestData.gameType = (int)this.gameType;
		
		RoomModel resultData = null;
		
		yield return StartCoroutine( Singleton<NetworkManager>.I.RequestCoroutine
		                            < 
			RoomModel.RequestJoinRandomDifficulty,
			RoomModel
		                            >
		                            (
			RoomModel.RequestJoinRandomDifficulty.path,
			requestData,
			(RoomModel ret) =>
			{
				resultData = ret;
			}
		                            ));
		
		
		switch (resultData.Error)
		{
		case App.Network.Error.ERR_QUEST_RESTRICT_VIOLATE:
		{
			// 全滅禁止クエスト
			string message = string.Empty;
			QuestRestrict restrict = null;
			if( (resultData.result != null) && (resultData.result.questInfo != null ) )
			{
				restrict = resultData.result.questInfo.restrict;
			}
			
			if( ( restrict != null ) && ( string.IsNullOrEmpty( restrict.text ) == false ) )
			{
				message = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE_TEXT ), restrict.text );
			}
			else
			{
				message = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE );
			}
			
			message = message + "\n\n" + Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CONFIRM_DECK_CHANGE );
			Singleton<UIManager>.I.CommonUI.OpenDialog
			(
				Dialog.Type.YesNo,
				message,
				(Dialog.Result sel) =>
				{
					if( sel == Dialog.Result.Yes )
					{
						// The restriction branch here opens the edit list in Quest state and
						// otherwise falls back to the Inn scene.
						if( Singleton<OutGameManager>.I.CurrentGroup.OpenUnitEditList( UIController.PortalUnitEditState.Quest, () => {} ) == true )
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							UI_WaitStatusDialog.CloseWaitStatusDialog();
						}
						else
						{
							SceneManager.ChangeOutGame( OutGameManager.Scene.Inn );
						}
					}
					else
					{
						onComplete(resultData.Error);
					}
				}
			);
		}
		break;
		case App.Network.Error.ERR_QUEST_ACCESSORY_OVER:
		case App.Network.Error.ERR_QUEST_RETRY_EXIST_LOST_BOOST_TYPE:
		case App.Network.Error.ERR_QUEST_REQUIRE_VIOLATE:
		{
			// アクセサリ所持数上限オーバー
			// リキッドを義務クエストで装備
			// 全滅禁止 特定ドラゴン着用
			string msg = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_QUEST_REQUIRE_VIOLATE );
			Singleton<UIManager>.I.CommonUI.OpenDialog
			(
				Dialog.Type.OK,
				msg,
				(Dialog.Result sel) =>
				{
					Util.SafeInvoke(onComplete, resultData.Error);
				}
			);
		}
		break;
			
		case App.Network.Error.None:
		{
			ClearAllSlotInfo();
			RoomInfo = resultData.result;
			if (resultData.result.selfKick != null)
			{
				selfKickDisconnectTime = resultData.result.selfKick.disconnect;
				selfKickWarningTime = resultData.result.selfKick.alert;
			}
			Singleton<ValnetixWebSocket>.I.useMsgPack = RoomInfo.isUseMessagePack;
			SetPubishInfo(resultData.result.publishInfo, true);
			UpdateClientInfo();

			// The quest comes from the server response, so it is stored globally and
			// SetQuestSpTipsGroups is called before connecting.
			Singleton<GlobalDataManager>.I.m_CurrentQuest = resultData.result.questInfo;
			Singleton<GlobalDataManager>.I.SetQuestSpTipsGroups();
			
			yield return StartCoroutine(RequestCoroutineConnect(RoomInfo.userLobby.wsHost, RoomInfo.userLobby.wsPorts, GetLocalAccessId(), GetLocalClientInfo().slotIndex));
			// Random joins set isCodeRequest to false on every success.
			isCodeRequest = false;
			if (Singleton<StampManager>.IsValid())
			{
				List<StampData.Param> stampList = CreateStampData(RoomInfo.userLobby.slotInfos);
				yield return StartCoroutine(Singleton<StampManager>.I.RequestLoadStamp(stampList));
			}
			if (Singleton<ValnetixWebSocket>.I.IsConnected())
			{
				Coop_Model_RoomJoin joinPacket = new Coop_Model_RoomJoin();
				joinPacket.roomId = GetRoomId();
				SendRoomJoin_JoinRoom(joinPacket, onComplete);
			}
			else
			{
				onComplete(App.Network.Error.ERR_UNKNOWN);
			}
		}
		break;
		
		// Unlike the other joins, a missing lobby shows an OK dialog with its own message before
		// onComplete is called.
		case App.Network.Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY:
		{
			// 募集見つからなかった
			string msg = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_COOP_SEARCH_NOT_FOUND_LOBBY );
			Singleton<UIManager>.I.CommonUI.OpenDialog
				(
					Dialog.Type.OK,
					msg,
					(Dialog.Result sel) =>
					{
						if (onComplete != null)
						{  
							onComplete(resultData.Error);
						}
					}
				);
		}
		break;
		// A quest missing from the master data gets its own OK dialog, then onComplete.
		case App.Network.Error.ERR_COOP_PUBLISH_ERR_NO_EXIST_QUEST:
		{
			// クエストがマスタに存在しない
			string msgNoExistQuest = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_COOP_PUBLISH_ERR_NO_EXIST_QUEST );
			Singleton<UIManager>.I.CommonUI.OpenDialog
			(
				Dialog.Type.OK,
				msgNoExistQuest,
				(Dialog.Result sel) =>
				{
					if (onComplete != null)
					{  
						onComplete(resultData.Error);
					}
				}
			);
		}
		break;
		// A full room shows its own message here instead of returning silently as the other joins
		// do.
		case App.Network.Error.ERR_COOP_APPLY_ERR_ALREADY_NO_SLOT:
		{
			// 枠数オーバー
			string msgAlreadyNoSlot = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_COOP_APPLY_ERR_ALREADY_NO_SLOT );
			Singleton<UIManager>.I.CommonUI.OpenDialog
			(
				Dialog.Type.OK,
				msgAlreadyNoSlot,
				(Dialog.Result sel) =>
				{
					if (onComplete != null)
					{  
						onComplete(resultData.Error);
					}
				}
			);
		}
		break;
		
		default:
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog
			(
				Dialog.Type.YesNo,
				resultData.Error,
				(Dialog.Result sel) =>
				{
					if (sel == Dialog.Result.Yes)
					{
						// The retry calls JoinRoomRandomDifficulty with the same location and
						// difficulty.
						JoinRoomRandomDifficulty(locationId, difficulty, slotStatus, onComplete);
					}
					else if (onComplete != null)
					{  
						onComplete(resultData.Error);
					}
				}
			);
		}
		break;
		}
		
		yield break;	
    }
#endregion
}
