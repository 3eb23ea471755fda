/*
 * Creates or rejoins co-op rooms and turns the server's lobby data into local slot state. Each
 * request coroutine sends an HTTP request through NetworkManager. On success it clears the slots,
 * stores RoomInfo, copies the self-kick timings and the MessagePack flag, and rebuilds the slots
 * with UpdateClientInfo. It then connects the websocket, loads stamps, and sends a room-join
 * packet whose acknowledgement is raced against a timeout coroutine. Server errors open dialogs
 * whose callbacks either report failure through onComplete or retry the same request. RoomInfo,
 * SlotList, NowStatus, gameType and IsRematchOwner are the state these methods share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using App;
using App.Network;
using UnityEngine;

public partial class CoopManager : Singleton<CoopManager>
{
	/// <summary>
	/// Rebuilds the local slot list from RoomInfo.userLobby.slotInfos and does nothing while the
	/// room is in MATCH status. Each slot gets a new SlotInfo that goes through SetSlotInfo, but a
	/// known client's ClientInfo object is reused rather than rebuilt.
	/// </summary>
	private void UpdateClientInfo()
	{
		if (NowStatus == RoomStatus.MATCH)
		{
			return;
		}
		// At most four slots are read. For example, six server slots give num = 4, and two server
		// slots give num = 2, which leaves SlotList entries 2 and 3 untouched.
		int num = Mathf.Min(4, RoomInfo.userLobby.slotInfos.Count);
		for (int i = 0; i < num; i++)
		{
			SlotInfo slotInfo = new SlotInfo();
			RoomModel.SlotInfo.Status status = (RoomModel.SlotInfo.Status)RoomInfo.userLobby.slotInfos[i].status;
			// The continue token is copied from the current slot so that rebuilding a slot does
			// not drop it.
			slotInfo.continueToken = SlotList[i].continueToken;
			// Only WAITING and APPLIED change the slot; any other status leaves SlotList[i] as it
			// was.
			switch (status)
			{
			case RoomModel.SlotInfo.Status.WAITING:
				slotInfo.status = status;
				// A waiting slot has no client, so any previous occupant's info is dropped from
				// this index.
				slotInfo.clientInfo = null;
				SetSlotInfo(slotInfo, i);
				break;
			case RoomModel.SlotInfo.Status.APPLIED:
			{
				RoomModel.UserInfo userInfo = RoomInfo.userLobby.slotInfos[i].userInfo;
				string text = userInfo.token;
				// An applied slot without a token is skipped and keeps its previous contents.
				if (string.IsNullOrEmpty(text))
				{
					break;
				}
				ClientInfo clientInfo = null;
				// An unknown token means a newcomer. If the local client already exists, it tells
				// the newcomer its own status and edit status (only while the socket is connected)
				// and sends a confirm packet while isWaitingAccept is set.
				if (GetClientInfo(text) == null)
				{
					if (GetLocalClientInfo() != null)
					{
						if (Singleton<ValnetixWebSocket>.I.IsConnected())
						{
							SendLocalClientStatus(text);
							SendLocalClientEditStatus(text);
						}
						if (isWaitingAccept)
						{
							SendConfirmPacket(text);
						}
					}
					clientInfo = new ClientInfo();
					clientInfo.isOwner = (RoomInfo.userLobby.hostUserId == userInfo.userId);
					clientInfo.userId = userInfo.userId;
					clientInfo.slotIndex = i;
					clientInfo.accessId = text;
					// The owner's message comes from the lobby's host comment; every other entry
					// takes the comment from the local player's own info.
					clientInfo.message = ((!clientInfo.isOwner) ? Singleton<GlobalDataManager>.I.m_Player.info.comment : RoomInfo.userLobby.hostComment);
					// The owner starts READY, so only non-owners still have to report readiness.
					clientInfo.status = ((!clientInfo.isOwner) ? ClientStatus.WAIT : ClientStatus.READY);
					clientInfo.userName = userInfo.name;
					clientInfo.level = userInfo.level;
					clientInfo.bpLevel = userInfo.bpLevel;
					clientInfo.bpName = userInfo.bpName;
					clientInfo.continueCount = 0;
					clientInfo.resonanceEffectId = RoomInfo.userLobby.slotInfos[i].crdGrpEffct.effectId;
					clientInfo.resonanceSEName = RoomInfo.userLobby.slotInfos[i].crdGrpEffct.seName;
					clientInfo.emblem = userInfo.emblem;
					// The server sends these follow flags as integers, and only the value 1
					// becomes true.
					clientInfo.isFollower = (userInfo.isFollower == 1);
					clientInfo.isFollowing = (userInfo.isFollowing == 1);
					clientInfo.isMutualFollow = (userInfo.isMutualFollow == 1);
				}
				else
				{
					// For an already known client, the existing object is kept and only the
					// resonance effect fields are refreshed here; the equipment fields are
					// overwritten just below.
					clientInfo = SlotList[i].clientInfo;
					clientInfo.resonanceEffectId = RoomInfo.userLobby.slotInfos[i].crdGrpEffct.effectId;
					clientInfo.resonanceSEName = RoomInfo.userLobby.slotInfos[i].crdGrpEffct.seName;
				}
				// Two-player types take the first entry of the user's equipments list and look up
				// the card, weapon and accessories by the ids it holds. Other types read the
				// single equipment, weapon and card fields directly.
				if (gameType == GameType.Coop2p || gameType == GameType.Single2p)
				{
					clientInfo.equipment = userInfo.equipments[0];
					clientInfo.card = userInfo.GetCard(clientInfo.equipment.ucid);
					clientInfo.weapon = userInfo.GetWeapon(clientInfo.equipment.uwid, clientInfo.card.WeaponType);
					clientInfo.equippedAccessories = userInfo.GetAccessories(clientInfo.equipment.CreateUaIdArray());
					// Fills each ex-board slot from 0 to UnitExBoardModel.SlotNum - 1 with the
					// board the card has equipped at that index.
					for (int j = 0; j < UnitExBoardModel.SlotNum; j++)
					{
						ExBoardModel.Param exBoard = userInfo.GetExBoard(clientInfo.card.GetEquipExBoardId(j).ToString());
						clientInfo.exboard.SetExBoard(j, exBoard);
					}
					clientInfo.equipments = userInfo.equipments;
					clientInfo.cards = userInfo.cards;
					clientInfo.weapons = userInfo.weapons;
					clientInfo.accessories = userInfo.accessories;
					clientInfo.fragments = userInfo.fragments;
					// In two-player types, any slot whose user is not the local player becomes the
					// buddy, and its first unit parameters become buddyPlayer. A later matching
					// slot in the same pass overwrites an earlier one.
					if (clientInfo.userId != Singleton<GlobalDataManager>.I.m_Player.info.id)
					{
						Singleton<CoopManager>.I.buddySlot = Singleton<CoopManager>.I.SlotList[i];
						Singleton<CoopManager>.I.buddyPlayer = clientInfo.UnitParams[0];
					}
				}
				else
				{
					clientInfo.equipment = userInfo.equipment;
					clientInfo.weapon = userInfo.weapon;
					clientInfo.equippedAccessories = userInfo.GetCoop4Accessories();
					clientInfo.card = userInfo.card;
					for (int k = 0; k < UnitExBoardModel.SlotNum; k++)
					{
						ExBoardModel.Param exBoard2 = userInfo.GetExBoard(clientInfo.card.GetEquipExBoardId(k).ToString());
						clientInfo.exboard.SetExBoard(k, exBoard2);
					}
				}
				slotInfo.status = status;
				slotInfo.clientInfo = clientInfo;
				// The lobby player object is carried over from the old slot so that its existing
				// presentation survives the rebuild.
				slotInfo.lobbyPlayer = SlotList[i].lobbyPlayer;
				SetSlotInfo(slotInfo, i);
				// Every remote client, whether new or already known, is asked for its status on
				// each pass; the local client is skipped.
				if (GetLocalAccessId() != text)
				{
					Coop_Model_RequestClientStatus coop_Model_RequestClientStatus = new Coop_Model_RequestClientStatus();
					coop_Model_RequestClientStatus.dest_object_id = 1000;
					SendTo(text, coop_Model_RequestClientStatus, false, null);
				}
				break;
			}
			}
		}
	}

	/// <summary>
	/// Counts frame time until ROOM_JOIN_TIMEOUT seconds pass, then calls the join callback with a
	/// null ack, which the callback treats as a failed join. The callback stops this coroutine when
	/// a real ack arrives first.
	/// </summary>
	private IEnumerator CheckTimeoutRoomJoin(Func<Coop_Model_ACK, bool> onCompleteJoin)
	{
		float elapsed = 0f;
		while (elapsed < ROOM_JOIN_TIMEOUT)
		{
			elapsed += Time.deltaTime;
			yield return null;
		}
		onCompleteJoin(null);
	}

	/// <summary>
	/// Sends the room-join packet with an ack required and reports the outcome as a bool. A null
	/// ack (timeout) or a negative ack closes the socket and yields false. A positive ack moves
	/// NowStatus to LOBBY and starts connection monitoring.
	/// </summary>
	private void SendRoomJoin_CreateRoom(Coop_Model_RoomJoin joinPacket, Action<bool> onComplete)
	{
		Coroutine checkTimeoutRoutine = null;
		Func<Coop_Model_ACK, bool> callback = delegate(Coop_Model_ACK ack)
		{
			// Whichever way the callback is reached, the timer is stopped first so it cannot fire
			// a second, null result.
			if (checkTimeoutRoutine != null)
			{
				StopCoroutine(checkTimeoutRoutine);
			}
			if (ack == null)
			{
				Singleton<ValnetixWebSocket>.I.Close(1000, "Bye!");
				if (onComplete != null)
				{
					onComplete(false);
				}
				return true;
			}
			if (ack.positive)
			{
				NowStatus = RoomStatus.LOBBY;
				// Monitoring is started by coroutine name, so it can later be stopped by that same
				// name.
				StartCoroutine("RequestCoroutineMonitorConnection");
			}
			else
			{
				Singleton<ValnetixWebSocket>.I.Close(1000, "Bye!");
			}
			if (onComplete != null)
			{
				onComplete(ack.positive);
			}
			return true;
		};
		// The timer is started and stored before the packet is sent, so the captured
		// checkTimeoutRoutine is already set when the ack callback runs.
		checkTimeoutRoutine = StartCoroutine(CheckTimeoutRoomJoin(callback));
		SendTo(AccessIdUtil.EMPTY_ACCESS_ID, joinPacket, true, callback);
	}

	/// <summary>
	/// Same flow as SendRoomJoin_CreateRoom, but the result is an Error. A positive ack maps to
	/// Error.None; a null or negative ack maps to Error.ERR_UNKNOWN after the socket is closed.
	/// </summary>
	private void SendRoomJoin_JoinRoom(Coop_Model_RoomJoin joinPacket, Action<Error> onComplete)
	{
		Coroutine checkTimeoutRoutine = null;
		Func<Coop_Model_ACK, bool> callback = delegate(Coop_Model_ACK ack)
		{
			if (checkTimeoutRoutine != null)
			{
				StopCoroutine(checkTimeoutRoutine);
			}
			if (ack == null)
			{
				Singleton<ValnetixWebSocket>.I.Close(1000, "Bye!");
				if (onComplete != null)
				{
					onComplete(Error.ERR_UNKNOWN);
				}
				return true;
			}
			if (ack.positive)
			{
				NowStatus = RoomStatus.LOBBY;
				StartCoroutine("RequestCoroutineMonitorConnection");
			}
			else
			{
				Singleton<ValnetixWebSocket>.I.Close(1000, "Bye!");
			}
			if (onComplete != null)
			{
				onComplete((!ack.positive) ? Error.ERR_UNKNOWN : Error.None);
			}
			return true;
		};
		checkTimeoutRoutine = StartCoroutine(CheckTimeoutRoomJoin(callback));
		SendTo(AccessIdUtil.EMPTY_ACCESS_ID, joinPacket, true, callback);
	}

	/// <summary>
	/// Full room creation, including party number, guild flag and user lobby id. When
	/// OutGameManager exists, asset bundles are checked first. A failed check closes the wait
	/// dialog and ends the coroutine without calling onComplete.
	/// </summary>
	private IEnumerator RequestCoroutineCreateRoom(int questId, string partyNumber, RoomModel.SlotInfo.Status slotStatus, bool isEventQuest, bool isGuild, int userLobbyId, bool isPublished, Action<bool> onComplete)
	{
		if (Singleton<OutGameManager>.IsValid())
		{
			bool IsValidAssetBundle = false;
			yield return StartCoroutine(Singleton<GlobalDataManager>.I.assetVersionCheck.CheckVersionStartupDownloadBundles(this, delegate(bool isValid)
			{
				IsValidAssetBundle = isValid;
			}));
			if (!IsValidAssetBundle)
			{
				UI_WaitStatusDialog.CloseWaitStatusDialog();
				yield break;
			}
		}
		int eventDifficulty = 0;
		// The event difficulty stays 0 unless this is an event quest and a current quest is set.
		if (isEventQuest && Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.m_CurrentQuest != null)
		{
			eventDifficulty = Singleton<GlobalDataManager>.I.m_CurrentQuest.hard;
		}
		RoomModel.RequestCreate requestData = new RoomModel.RequestCreate();
		requestData.questId = questId;
		requestData.token = GenerateToken();
		requestData.partyNumber = partyNumber;
		requestData.gameType = (int)gameType;
		// The guild flag is sent as an integer, 1 for guild and 0 otherwise.
		requestData.isGuild = ((!isGuild) ? 0 : 1);
		requestData.userLobbyId = userLobbyId;
		// A published room is sent with mutual-follow off and fixed filter and message-type
		// values; an unpublished request leaves these fields at their defaults.
		if (isPublished)
		{
			requestData.isPublished = true;
			requestData.isMutualFollow = false;
			requestData.filterTag = 1;
			requestData.messageType = 1;
		}
		// Only Single2p sends a real difficulty, and every other type sends -1. For example,
		// Single2p for an event quest whose current quest has hard = 2 sends 2, while a non-event
		// quest sends the last saved difficulty value.
		if (gameType == GameType.Single2p)
		{
			requestData.hard = ((!isEventQuest) ? Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue : eventDifficulty);
		}
		else
		{
			requestData.hard = -1;
		}
		RoomModel resultData = null;
		yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine(RoomModel.RequestCreate.path, requestData, delegate(RoomModel ret)
		{
			resultData = ret;
		}));
		string message = string.Empty;
		// resultData is read as set by the request callback before this line runs.
		switch (resultData.Error)
		{
		case Error.None:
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
			// The socket endpoint and local access id come from the RoomInfo just stored, so this
			// connect step has to follow the assignments and UpdateClientInfo above it.
			yield return StartCoroutine(RequestCoroutineConnect(RoomInfo.userLobby.wsHost, RoomInfo.userLobby.wsPorts, GetLocalAccessId(), GetLocalClientInfo().slotIndex));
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
				// onComplete is not called here; SendRoomJoin_CreateRoom calls it once the join
				// ack arrives or the timeout fires.
				SendRoomJoin_CreateRoom(joinPacket, onComplete);
			}
			else
			{
				// If the socket failed to connect, no join is attempted and creation reports false
				// straight away.
				onComplete(false);
			}
			break;
		case Error.ERR_COOP_TOO_MANY_PARTIES:
			message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_COOP_TOO_MANY_PARTIES);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, delegate
			{
				if (onComplete != null)
				{
					onComplete(false);
				}
			});
			break;
		case Error.ERR_QUEST_COST_OVER:
			message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_COST_OVER);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, delegate
			{
				if (onComplete != null)
				{
					onComplete(false);
				}
			});
			break;
		case Error.ERR_QUEST_RESTRICT_VIOLATE:
		{
			// The restriction text is used only when the result and its quest info are present;
			// otherwise the generic restriction message is shown.
			QuestRestrict questRestrict = null;
			if (resultData.result != null && resultData.result.questInfo != null)
			{
				questRestrict = resultData.result.questInfo.restrict;
			}
			if (questRestrict != null && !string.IsNullOrEmpty(questRestrict.text))
			{
				message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE_TEXT), questRestrict.text);
			}
			else
			{
				message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE);
			}
			message = message + "\n\n" + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONFIRM_DECK_CHANGE);
			// Answering Yes opens the unit edit list when possible and then returns without
			// calling onComplete. If the list cannot be opened, it changes to the Inn scene.
			// Answering No reports false.
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, delegate(Dialog.Result sel)
			{
				if (sel == Dialog.Result.Yes)
				{
					if (Singleton<OutGameManager>.IsValid())
					{
						if (Singleton<OutGameManager>.I.CurrentGroup.OpenUnitEditList(UIController.PortalUnitEditState.Select2, delegate
						{
						}))
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							UI_WaitStatusDialog.CloseWaitStatusDialog();
							return;
						}
					}
					SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
				}
				else
				{
					onComplete(false);
				}
			});
			break;
		}
		case Error.ERR_QUEST_REQUIRE_VIOLATE:
			message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_REQUIRE_VIOLATE);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, delegate
			{
				Util.SafeInvoke(onComplete, false);
			});
			break;
		default:
			// Any other error offers a retry that calls CreateRoom again with the same arguments
			// and false as the last one; declining reports false.
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, resultData.Error, delegate(Dialog.Result sel)
			{
				if (sel == Dialog.Result.Yes)
				{
					CreateRoom(questId, partyNumber, slotStatus, isEventQuest, isGuild, userLobbyId, onComplete, false);
				}
				else
				{
					onComplete(false);
				}
			});
			break;
		}
	}

	/// <summary>
	/// Shorter creation request with no party, guild, lobby id or message type. Unlike the full
	/// overload, it has no ERR_QUEST_REQUIRE_VIOLATE case, so that error falls to the retry dialog.
	/// </summary>
	private IEnumerator RequestCoroutineCreateRoom(int questId, bool isEventQuest, bool isPublished, Action<bool> onComplete)
	{
		if (Singleton<OutGameManager>.IsValid())
		{
			bool IsValidAssetBundle = false;
			yield return StartCoroutine(Singleton<GlobalDataManager>.I.assetVersionCheck.CheckVersionStartupDownloadBundles(this, delegate(bool isValid)
			{
				IsValidAssetBundle = isValid;
			}));
			if (!IsValidAssetBundle)
			{
				UI_WaitStatusDialog.CloseWaitStatusDialog();
				yield break;
			}
		}
		int eventDifficulty = 0;
		if (isEventQuest && Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.m_CurrentQuest != null)
		{
			eventDifficulty = Singleton<GlobalDataManager>.I.m_CurrentQuest.hard;
		}
		RoomModel.RequestCreate requestData = new RoomModel.RequestCreate();
		requestData.questId = questId;
		requestData.token = GenerateToken();
		requestData.gameType = (int)gameType;
		if (isPublished)
		{
			requestData.isPublished = true;
			requestData.isMutualFollow = false;
			requestData.filterTag = 1;
		}
		// Difficulty follows the same rule as the full overload: a real value only for Single2p
		// and -1 for all other types.
		if (gameType == GameType.Single2p)
		{
			requestData.hard = ((!isEventQuest) ? Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue : eventDifficulty);
		}
		else
		{
			requestData.hard = -1;
		}
		RoomModel resultData = null;
		yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine(RoomModel.RequestCreate.path, requestData, delegate(RoomModel ret)
		{
			resultData = ret;
		}));
		string message = string.Empty;
		switch (resultData.Error)
		{
		case Error.None:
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
			yield return StartCoroutine(RequestCoroutineConnect(RoomInfo.userLobby.wsHost, RoomInfo.userLobby.wsPorts, GetLocalAccessId(), GetLocalClientInfo().slotIndex));
			isCodeRequest = false;
			if (Singleton<StampManager>.IsValid())
			{
				List<StampData.Param> stampList = CreateStampData(RoomInfo.userLobby.slotInfos);
				yield return StartCoroutine(Singleton<StampManager>.I.RequestLoadStamp(stampList));
			}
			// As in the full overload, the join result reaches onComplete through the ack callback
			// rather than from this coroutine.
			if (Singleton<ValnetixWebSocket>.I.IsConnected())
			{
				Coop_Model_RoomJoin joinPacket = new Coop_Model_RoomJoin();
				joinPacket.roomId = GetRoomId();
				SendRoomJoin_CreateRoom(joinPacket, onComplete);
			}
			else
			{
				onComplete(false);
			}
			break;
		case Error.ERR_COOP_TOO_MANY_PARTIES:
			message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_COOP_TOO_MANY_PARTIES);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, delegate
			{
				if (onComplete != null)
				{
					onComplete(false);
				}
			});
			break;
		case Error.ERR_QUEST_COST_OVER:
			message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_COST_OVER);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, delegate
			{
				if (onComplete != null)
				{
					onComplete(false);
				}
			});
			break;
		case Error.ERR_QUEST_RESTRICT_VIOLATE:
		{
			QuestRestrict questRestrict = null;
			if (resultData.result != null && resultData.result.questInfo != null)
			{
				questRestrict = resultData.result.questInfo.restrict;
			}
			if (questRestrict != null && !string.IsNullOrEmpty(questRestrict.text))
			{
				message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE_TEXT), questRestrict.text);
			}
			else
			{
				message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE);
			}
			message = message + "\n\n" + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONFIRM_DECK_CHANGE);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, delegate(Dialog.Result sel)
			{
				if (sel == Dialog.Result.Yes)
				{
					if (Singleton<OutGameManager>.IsValid())
					{
						if (Singleton<OutGameManager>.I.CurrentGroup.OpenUnitEditList(UIController.PortalUnitEditState.Select2, delegate
						{
						}))
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							UI_WaitStatusDialog.CloseWaitStatusDialog();
							return;
						}
					}
					SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
				}
				else
				{
					onComplete(false);
				}
			});
			break;
		}
		default:
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, resultData.Error, delegate(Dialog.Result sel)
			{
				if (sel == Dialog.Result.Yes)
				{
					// The retry goes through the short CreateRoom overload, passing false for both
					// trailing flags.
					CreateRoom(questId, onComplete, false, false);
				}
				else
				{
					onComplete(false);
				}
			});
			break;
		}
	}

	/// <summary>
	/// Set to true only by a successful rematch room creation and reset only by ClearRematchOwner.
	/// </summary>
	public bool IsRematchOwner { get; private set; }

	public void ClearRematchOwner()
	{
		IsRematchOwner = false;
	}

	/// <summary>
	/// Requests a rematch room and hands back its invite code. Success sets IsRematchOwner and
	/// passes true with the code. Every failure passes false with an empty string. No socket
	/// connection is made here.
	/// </summary>
	private IEnumerator RequestCoroutineRematchCreateRoom<T>(T sendParam, Action<bool, string> onComplete) where T : RematchModel.SendParam
	{
		RematchModel resultData = null;
		yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine(RematchModel.path, sendParam, delegate(RematchModel ret)
		{
			resultData = ret;
		}));
		string message = string.Empty;
		switch (resultData.Error)
		{
		case Error.None:
			IsRematchOwner = true;
			// The invite code is read from the result only on Error.None, where the result is
			// expected to be present.
			Util.SafeInvoke(onComplete, true, resultData.result.inviteCode);
			break;
		case Error.ERR_QUEST_REQUIRE_VIOLATE:
		{
			string msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_REQUIRE_VIOLATE);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, delegate
			{
				Util.SafeInvoke(onComplete, false, string.Empty);
			});
			break;
		}
		case Error.ERR_COOP_TOO_MANY_PARTIES:
			message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_COOP_TOO_MANY_PARTIES);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, delegate
			{
				if (onComplete != null)
				{
					onComplete(false, string.Empty);
				}
			});
			break;
		case Error.ERR_QUEST_COST_OVER:
			message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_COST_OVER);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, delegate
			{
				if (onComplete != null)
				{
					onComplete(false, string.Empty);
				}
			});
			break;
		case Error.ERR_QUEST_NOT_OPEN:
			message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_REMATCH_QUEST_NOT_OPEN);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, delegate
			{
				if (onComplete != null)
				{
					onComplete(false, string.Empty);
				}
			});
			break;
		default:
			// An unrecognised error offers a retry that calls RematchCreateRoom again with the
			// same send parameters; declining reports false with an empty code.
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, resultData.Error, delegate(Dialog.Result sel)
			{
				if (sel == Dialog.Result.Yes)
				{
					RematchCreateRoom(sendParam, onComplete);
				}
				else
				{
					onComplete(false, string.Empty);
				}
			});
			break;
		}
	}

	/// <summary>
	/// Joins a rematch room by invite code, with no asset bundle check. On success it follows the
	/// same connect-and-join path as room creation, including SendRoomJoin_CreateRoom with a bool
	/// result.
	/// </summary>
	private IEnumerator RequestCoroutineRematchApply(string inviteCode, Action<bool> onComplete)
	{
		RoomModel.RematchApply requestData = new RoomModel.RematchApply();
		requestData.inviteCode = inviteCode;
		RoomModel resultData = null;
		yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine(RoomModel.RematchApply.path, requestData, delegate(RoomModel ret)
		{
			resultData = ret;
		}));
		string message = string.Empty;
		switch (resultData.Error)
		{
		case Error.None:
			ClearAllSlotInfo();
			RoomInfo = resultData.result;
			// The location and quest info for the rematch are taken from the server result and
			// written to GlobalDataManager.
			Singleton<GlobalDataManager>.I.m_CurrentLocation = resultData.result.locationInfo;
			Singleton<GlobalDataManager>.I.m_CurrentQuest = resultData.result.questInfo;
			if (resultData.result.selfKick != null)
			{
				selfKickDisconnectTime = resultData.result.selfKick.disconnect;
				selfKickWarningTime = resultData.result.selfKick.alert;
			}
			Singleton<ValnetixWebSocket>.I.useMsgPack = RoomInfo.isUseMessagePack;
			SetPubishInfo(resultData.result.publishInfo, true);
			// gameType is taken from the result before UpdateClientInfo runs, because that method
			// chooses between two-player and other equipment handling based on gameType.
			gameType = resultData.result.GameType;
			UpdateClientInfo();
			yield return StartCoroutine(RequestCoroutineConnect(RoomInfo.userLobby.wsHost, RoomInfo.userLobby.wsPorts, GetLocalAccessId(), GetLocalClientInfo().slotIndex));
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
				SendRoomJoin_CreateRoom(joinPacket, onComplete);
			}
			else
			{
				onComplete(false);
			}
			break;
		case Error.ERR_COOP_TOO_MANY_PARTIES:
			message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_COOP_TOO_MANY_PARTIES);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, delegate
			{
				if (onComplete != null)
				{
					onComplete(false);
				}
			});
			break;
		case Error.ERR_QUEST_COST_OVER:
			message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_COST_OVER);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, delegate
			{
				if (onComplete != null)
				{
					onComplete(false);
				}
			});
			break;
		case Error.ERR_COOP_NOT_CLEARED_APPEAR_QUEST:
			message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_COOP_NOT_CLEARED_APPEAR_QUEST);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, delegate
			{
				if (onComplete != null)
				{
					onComplete(false);
				}
			});
			break;
		default:
			// An unrecognised error offers a retry that calls RematchApply again with the same
			// invite code; declining reports false.
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, resultData.Error, delegate(Dialog.Result sel)
			{
				if (sel == Dialog.Result.Yes)
				{
					RematchApply(inviteCode, onComplete);
				}
				else
				{
					onComplete(false);
				}
			});
			break;
		}
	}
}
