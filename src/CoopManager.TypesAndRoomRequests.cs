/*
 * Holds CoopManager's status enums, callback delegates, slot and client records, and the
 * coroutines that send room requests to the server: join a random quest room, cancel a room,
 * leave, and update a deck. Each request coroutine builds a request model, waits on
 * NetworkManager.RequestCoroutine, then branches on the returned error. On success it fills the
 * shared room state (slots, RoomInfo, publish info, client info) and opens the WebSocket. On
 * failure it opens a dialog whose callback either retries through the public wrapper or passes the
 * error to onComplete. Small helpers build the room-leave, suspend, resume, match-confirm and
 * status packets that go out through the room send methods.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExEnumerable = System.Linq.Enumerable;
using System.Net.Sockets;

/// <summary>
/// CoopManager.
/// </summary>
public partial class CoopManager : Singleton<CoopManager> {
	/// <summary>ステータス.</summary>
	public enum ClientStatus {
		/// <summary>なし.</summary>
		NONE,
		/// <summary>確認待ち.</summary>
		WAIT,
		/// <summary>準備完了.</summary>
		READY,
		/// <summary>開始.</summary>
		START,
		/// <summary>GimmickSetup</summary>
		SETTING_MONSTER,
		SETTING_MAP,
		SETTING_OBJECT,
		SETTING_FIELD,
		SETTING_PLAYER,
		SYNC_COMPLETE,
		/// <summary>ゲーム中.</summary>
		PLAY_INGAME,
		/// <summary>クリア.</summary>
		CLEAR,
		/// <summary>離脱.</summary>
		LEAVE
	}
	/// <summary>AutoLogin用の接続状態.</summary>
	public enum RoomStatus {
		NONE,
		LOBBY,
		MATCH
	}
	public delegate bool OnReciveInvokeMatchPacketHandler();
	public delegate void OnInvokeMatchStartHandler();
	public delegate void OnConfirmEventHandler();

	/// <summary>
	/// SlotInfo.
	/// </summary>
	public class SlotInfo {
		/// <summary>
		/// One room member slot: its server-side status, the member's ClientInfo (null while
		/// empty), a lobby Player object, a continue token and a flag for agreeing to another
		/// round.
		/// </summary>
		public RoomModel.SlotInfo.Status status = RoomModel.SlotInfo.Status.NONE;
		public ClientInfo clientInfo = null;
		public Player lobbyPlayer = null;
		public string continueToken = null;
		public bool rensenOk = false;
	}

	/// <summary>
	/// プレイヤーソロプレイ2P希望.
	/// </summary>
	public enum GameType {
		Coop4,
		Coop2p,
		Single2p
	}

	/// <summary>
	/// マルチプレイのランダム参加のリクエスト.
	/// </summary>
	/// <returns>The coroutine join room random quest.</returns>
	IEnumerator RequestCoroutineJoinRoomRandomQuest(
		int hard, int questId, bool isMutualFollow, RoomModel.SlotInfo.Status slotStatus, System.Action<App.Network.Error>onComplete
	) {
		// AssetBundleのバージョンチェック
		bool IsValidAssetBundle = false;
		// The join only goes ahead if the startup asset bundle check reports valid. Otherwise the
		// coroutine ends without calling onComplete, so the caller gets no callback.
		yield return StartCoroutine(Singleton<GlobalDataManager>.I.assetVersionCheck.CheckVersionStartupDownloadBundles(
			this, (bool isValid) => { IsValidAssetBundle = isValid; })
		);
		// AssetBundleの更新をしないなら終了
		if( !IsValidAssetBundle ) {
			yield break;
		}

		RoomModel.RequestJoinRandomQuest requestData = new RoomModel.RequestJoinRandomQuest();
		requestData.isRandom = true;
		requestData.isMutualFollow = isMutualFollow;
		requestData.hard = hard;
		requestData.questId = questId;
		// The server takes the game type as its integer enum value, for example Coop2p is sent as
		// 1.
		requestData.gameType = (int)this.gameType;

		RoomModel resultData = null;
		// resultData is set by the callback and only read once the request coroutine has finished.
		yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<RoomModel.RequestJoinRandomQuest, RoomModel>(
			RoomModel.RequestJoinRandomQuest.path, requestData, (ret) => { resultData = ret; }, string.Empty
		));
		
		App.Network.Error resultError = resultData.Error;

		// エラーの場合はダイアログ表示
		switch( resultError ) {
		case App.Network.Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY:
			string msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_COOP_SEARCH_NOT_FOUND_LOBBY);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, (Dialog.Result sel) => {
				Util.SafeInvoke(onComplete, resultData.Error);
			});
			break;
		// No dialog here: the error goes straight to onComplete so the caller can decide what to
		// do next.
		case App.Network.Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY_TRY_CREATE:
			Util.SafeInvoke(onComplete, resultData.Error);
			break;
		case App.Network.Error.ERR_QUEST_REQUIRE_VIOLATE:
			string emsg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_REQUIRE_VIOLATE);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, emsg, (Dialog.Result sel) => {
				Util.SafeInvoke(onComplete, resultData.Error);
			});
			break;
		case App.Network.Error.ERR_QUEST_RESTRICT_VIOLATE:
			// The dialog text uses the quest's restrict text when the response carries one, and
			// the generic restrict message otherwise. The deck-change question is then added after
			// a blank line.
			string message = string.Empty;
			QuestRestrict questRestrict = null;
			if ((resultData.result != null) && (resultData.result.questInfo != null))
			{
				questRestrict = resultData.result.questInfo.restrict;
			}
			if ((questRestrict != null) && !string.IsNullOrEmpty(questRestrict.text))
			{
				message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE_TEXT), questRestrict.text);
			}
			else
			{
				message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE);
			}
			message = message + "\n\n" + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONFIRM_DECK_CHANGE);

			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, (Dialog.Result sel) =>
			{
				// Yes opens the unit edit list, and if that fails it returns to the Inn scene.
				// Neither branch calls onComplete; only No reports the error.
				if (sel == Dialog.Result.Yes)
				{
					if (Singleton<OutGameManager>.I.CurrentGroup.OpenUnitEditList(UIController.PortalUnitEditState.Select2, () => { }))
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						UI_WaitStatusDialog.CloseWaitStatusDialog();
					}
					else
					{
						// ホーム画面へ戻る
						SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
					}
				}
				else
				{
					onComplete.Invoke(resultData.Error);
				}
			});
			break;
		default:
			switch (resultData.Error) {
			// The order matters here. Slots are cleared before RoomInfo is replaced. SetPubishInfo
			// with true resets publish state before applying the new values. UpdateClientInfo runs
			// only after RoomInfo holds the new lobby.
			case App.Network.Error.None:
				// クリア
				ClearAllSlotInfo();
				// 自分の情報を格納
				this.RoomInfo = resultData.result;
				// The kick timings change only when the response includes selfKick; otherwise the
				// earlier values stay.
				if( resultData.result.selfKick != null ) {
					this.selfKickDisconnectTime = resultData.result.selfKick.disconnect;
					this.selfKickWarningTime = resultData.result.selfKick.alert;
				}
				// The serialization choice must be set before the socket connects so every packet
				// uses the room's encoding.
				Singleton<ValnetixWebSocket>.I.useMsgPack = this.RoomInfo.isUseMessagePack;
				SetPubishInfo(resultData.result.publishInfo, true);
				UpdateClientInfo();

				//招待クエストダウンロードデータ維持用
				GlobalDataManager globalData = Singleton<GlobalDataManager>.I;
				globalData.m_CurrentQuest = resultData.result.questInfo;
				globalData.SetQuestSpTipsGroups();

				// ソケットに接続
				yield return StartCoroutine(RequestCoroutineConnect(
					this.RoomInfo.userLobby.wsHost, this.RoomInfo.userLobby.wsPorts,
					GetLocalAccessId(), GetLocalClientInfo().slotIndex
				));
				isCodeRequest = false;
				// スタンプ取得
				if ( Singleton<StampManager>.IsValid() ) {
					List<StampData.Param> stampList = CreateStampData(RoomInfo.userLobby.slotInfos);
					yield return StartCoroutine(StampManager.I.RequestLoadStamp(stampList));
				}
				// JOIN送信
				if (Singleton<ValnetixWebSocket>.I.IsConnected()) {
					Coop_Model_RoomJoin joinPacket = new Coop_Model_RoomJoin();
					joinPacket.roomId = GetRoomId();
					SendRoomJoin_JoinRoom(joinPacket, onComplete);
				}
				else {
					onComplete.Invoke(App.Network.Error.ERR_UNKNOWN);
				}
				break;
			//		マルチ失敗時のエラー処理
			case App.Network.Error.ERR_COOP_PUBLISH_ERR_NO_EXIST_QUEST:
				string msgNoExistQuest = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_COOP_PUBLISH_ERR_NO_EXIST_QUEST);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msgNoExistQuest, (Dialog.Result sel) => {
					if (onComplete != null) {
						onComplete.Invoke(resultData.Error);
					}
				});
				break;
			case App.Network.Error.ERR_COOP_APPLY_ERR_ALREADY_NO_SLOT:
				string msgAlreadyNoSlot = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_COOP_APPLY_ERR_ALREADY_NO_SLOT);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msgAlreadyNoSlot, (Dialog.Result sel) => {
					if (onComplete != null) {
						onComplete.Invoke(resultData.Error);
					}
				});
				break;
			// For any other error, Yes retries the whole join through JoinRoomRandomQuest with the
			// same arguments, and No passes the error on.
			default:
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, resultError, (Dialog.Result sel) => {
					if (sel == Dialog.Result.Yes) {
						JoinRoomRandomQuest(hard, questId, isMutualFollow, slotStatus, onComplete);
					}
					else {
						if (onComplete != null) {
							onComplete(resultData.Error);
						}
					}
				});
				break;
			}		
			
			break;
		}
	}

	/// <summary>
	/// ルーム取消しのリクエスト.
	/// </summary>
	/// <returns>The coroutine cancel.</returns>
	IEnumerator RequestCoroutineCancel(System.Action<bool> onComplete) {
		// Sends the server leave request first. Then, if the socket is still open, it broadcasts a
		// RoomLeave that carries the self-kick flag, waits for that send, and closes through
		// RequestCoroutineLeave. The server's result is only checked at the end.
		RoomModel.RequestLeave requestData = new RoomModel.RequestLeave();
		requestData.id = RoomInfo.userLobby.id;
		requestData.gameType = (int)this.gameType;

		BaseModel resultData = null;
		yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<RoomModel.RequestLeave, BaseModel>(
			RoomModel.RequestLeave.path, requestData, (ret) => { resultData = ret; }, string.Empty
		));

		if (Singleton<ValnetixWebSocket>.I.IsConnected()) {
			Coop_Model_RoomLeave model = new Coop_Model_RoomLeave();
			model.token = GetLocalAccessId();
			model.kick = this.isSelfKick;
			int sendId = SendRoomPacketBroadcast(model, true, false);
			// Waits one frame at a time until the leave packet is sent. The loop also exits if the
			// connection drops, so it cannot spin forever on a dead socket.
			while (Singleton<ValnetixWebSocket>.I.IsCompleteSend(sendId) == false && Singleton<ValnetixWebSocket>.I.IsConnected()) {
				yield return new WaitForEndOfFrame();
			}
			yield return StartCoroutine(RequestCoroutineLeave(null));
		}

		// A missing lobby counts as a successful cancel, the same as None. Any other error offers
		// a retry through CancelRoom.
		switch (resultData.Error) {
		case App.Network.Error.None:
		case App.Network.Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY:
			if( onComplete != null ) {
				onComplete(true);
			}
			break;
		default:
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, resultData.Error, (Dialog.Result sel) => {
				if (sel == Dialog.Result.Yes) {
					CancelRoom(onComplete);
				}
				else {
					if( onComplete != null ) {
						onComplete(false);
					}
				}
			});
			break;
		}
	}
		
	/// <summary>退室処理.</summary>
	IEnumerator RequestCoroutineLeave(System.Action onLeave) {
		// Stops the status polling before the socket is closed. onLeave runs after the close but
		// before Clear, so it can still read room state.
		StopCoroutine("RequestCoroutineMonitorConnection");
		yield return StartCoroutine(RequestCoroutineClose((ushort)WebSocketSharp.CloseStatusCode.Normal, "Bye!"));
		if (onLeave != null) {
			onLeave();
		}
		Clear();
		yield return null;
	}


	/// <summary>
	/// デッキ更新のリクエスト.
	/// </summary>
	/// <returns>The coroutine update deck.</returns>
	IEnumerator RequestCoroutineUpdateDeck(ulong ueId, System.Action<bool> onComplete) {

		CoopUpdateDeckSendParam requestData = new CoopUpdateDeckSendParam();
		// The equipment id travels as a decimal string, for example 1234 becomes "1234".
		requestData.ueid = ueId.ToString();

		yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<CoopUpdateDeckSendParam, CoopUpdateDeck>(
			CoopUpdateDeck.URL,
			requestData,
			delegate(CoopUpdateDeck ret)
			{
				switch (ret.Error) {
				case App.Network.Error.None:
					if (onComplete != null) {
						onComplete(true);
					}
					break;
				// A host who is already playing blocks the deck update, but after the notice the
				// result is still reported as true.
				case App.Network.Error.ERR_DECK_NOT_UPDATE_BY_HOST_PLAYING:
					Singleton<UIManager>.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_DECK_NOT_UPDATE_BY_HOST_PLAYING), null);
					if ( onComplete != null ) {
						onComplete(true);
					}
					break;
				default:
					// Other errors offer a retry through UpdateDeck, and declining reports false.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) => {
						if (sel == Dialog.Result.Yes) {
							UpdateDeck(ueId, onComplete);
						}
						else {
							if( onComplete != null ) {
								onComplete(false);
							}
						}
					});
					break;
				}
				return;
			},
			string.Empty
		));
	}

	/// <summary>
	/// 接続監視処理.
	/// </summary>
	/// <returns>The coroutine monitor connection.</returns>
	IEnumerator RequestCoroutineMonitorConnection() {
		// Sends a room status request about every five seconds. Connection is checked only at the
		// top of the loop, before each wait.
		while (Singleton<ValnetixWebSocket>.I.IsConnected()) {
			// 5秒間隔で送信
			yield return new WaitForSeconds(5f);
			Coop_Model_RoomStatusRequest model = new Coop_Model_RoomStatusRequest();
			model.RoomId = GetRoomId();
			SendTo("                                ", model);
		}
	}


	/// <summary>
	/// Builds a RoomLeave aimed at this manager and addressed from and to the local client, so it
	/// can be handled locally. token names the client who is leaving.
	/// </summary>
	public Coop_Model_RoomLeave CreateLoopBackRoomLeavePacket(string accessId) {
		Coop_Model_RoomLeave model = new Coop_Model_RoomLeave();
		model.dest_object_id = (int)Coop_Model_Base.DEST_OBJECT_ID.COOP_MANAGER_ID;
		model.from_user_id = GetLocalAccessId();
		model.to_user_id = GetLocalAccessId();
		model.token = accessId;
		model.kick = isSelfKick;
		return model;
	}
	/// <summary>
	/// Suspend and resume packets use the same fixed to_user_id literal as the status request
	/// above.
	/// </summary>
	static public Coop_Model_Suspend CreateSuspendPacket() {
		Coop_Model_Suspend model = new Coop_Model_Suspend();
		model.to_user_id = "                                ";
		return model;
	}
	static public Coop_Model_Resume CreateResumePacket() {
		Coop_Model_Resume model = new Coop_Model_Resume();
		model.to_user_id = "                                ";
		return model;
	}

	#region マッチ確認制御

	/// <summary>
	/// マッチ開始したことを了承するパケットを送信.
	/// </summary>
	public void PrepareInvokeMatch() {
		// The waiting-for-accept flag is set before the confirm is broadcast.
		isWaitingAccept = true;
		SendConfirmPacket();
	}


	// マッチ確認パケットを送信
	void SendConfirmPacket(string accessId = "") {
		// An empty or null accessId broadcasts the confirm to the room; any other value sends it
		// to that one client only.
		Coop_Model_MatchConfirm model = new Coop_Model_MatchConfirm();
		if (string.IsNullOrEmpty(accessId)) {
			CoopManager.I.SendRoomPacketBroadcast(model);
		}
		else {
			CoopManager.I.SendRoomPacketTo(accessId, model);
		}
	}

	// 自身のステータスを返送
	int SendLocalClientStatus(string accessId) {
		// Returns the send id from SendRoomPacketTo, which can be polled with IsCompleteSend the
		// way the cancel coroutine does.
		Coop_Model_ClientStatus model = new Coop_Model_ClientStatus();
		model.status = (int)GetLocalClientInfo().status;
		return CoopManager.I.SendRoomPacketTo(accessId, model);
	}
	// 自身のステータスを返送
	int SendLocalClientEditStatus(string accessId) {
		Coop_Model_ClientEditStatus model = new Coop_Model_ClientEditStatus();
		model.status = (int)GetLocalClientInfo().editStatus;
		return CoopManager.I.SendRoomPacketTo(accessId, model);
	}
	#endregion

	/// <summary>
	/// クライアント情報.
	/// </summary>
	public class ClientInfo {
		/// <summary>
		/// One member's profile, follow flags and gear. equipment, card, weapon and
		/// equippedAccessories describe the current unit, and the arrays below hold the candidates
		/// used while editing.
		/// </summary>
		public bool isOwner; // ホスト
		public string accessId = string.Empty;
		public int userId = 0;
		public int slotIndex = 0;
		public ClientStatus status = ClientStatus.NONE;
		public string userName;
		public int level = 0;
		public int bpLevel = 0;
		public string bpName;
		public string message = string.Empty;
		public RoomModel.Equipment equipment = null;
		public CardModel.Param card = null;
		public WeaponModel.Param weapon = null;
		public List<AccessoryModel.Param> equippedAccessories = null;
		public UnitExBoardModel exboard = new UnitExBoardModel();
		// 絆エフェクト
		public int resonanceEffectId = -1;
		public string resonanceSEName = string.Empty;
		public EmblemModel.Info emblem = null;
		public bool isFollowing	= false;	// フォローしている
		public bool isFollower	= false;	// フォローされている
		public bool isMutualFollow = false;	// フォロー
		public Coop_Model_ClientEditStatus.StatusType editStatus;	// 編集中
		public int continueCount = 0;
		// 編成中制御用データ
		public RoomModel.Equipment[] equipments;
		public CardModel.Param[] cards;
		public WeaponModel.Param[] weapons;
		public AccessoryModel.Param[] accessories;
		public ExBoardModel.Param[] fragments;

		/// <summary>
		/// Builds a new unit from equipment's ids and the gear attached to this client, so
		/// equipment must not be null.
		/// </summary>
		public UnitModel.Param UnitParam {
			get {
				UnitModel.Param ret = new UnitModel.Param {
					ueId = equipment.eid,
					ucId = equipment.ucid,
					uwId = equipment.uwid,
				};
				ret.SetUaIds(equipment.CreateUaIdArray());
				ret.Card = card;
				ret.Weapon = weapon;
				ret.Accessories = equippedAccessories;
				ret.ExBoard = exboard;
				return ret;
			}
		}
		
		/// <summary>
		/// Builds one unit per equipments entry by looking up its card, weapon, accessories and
		/// ex-board pieces in this client's arrays. A weapon is only looked up when the card is
		/// found. Ex-board slots whose fragment is missing stay unset.
		/// </summary>
		public UnitModel.Param[] UnitParams {
			get {
				UnitModel.Param[] ret = new UnitModel.Param[equipments.Length];
				for (int i=0; i<ret.Length; ++i) {
					UnitModel.Param param = new UnitModel.Param {
						ueId = equipments[i].eid,
						ucId = equipments[i].ucid,
						uwId = equipments[i].uwid,
					};
					param.SetUaIds(equipments[i].CreateUaIdArray());
					param.Card = GetCard(param.ucId);
					param.Weapon = (param.Card != null) ? GetWeapon(param.uwId, param.Card.WeaponType) : null;
					param.Accessories = GetAccessories(equipments[i].CreateUaIdArray());

					if( param.Card != null ) {
						for (int j = 0; j < UnitExBoardModel.SlotNum; j++) {
							ExBoardModel.Param exboardParam = GetExBoard(param.Card.GetEquipExBoardId(j).ToString());
							if( exboardParam != null) {
								param.ExBoard.SetExBoard(j, exboardParam);
							}
						}
					}
					ret[i] = param;
				}
				return ret;
			}
		}

		/// <summary>
		/// Linear search by uwId. When nothing matches, or weapons is null, it falls back to the
		/// default weapon for the given type.
		/// </summary>
		public WeaponModel.Param GetWeapon(string uwId, Refer.WeaponType weaponType) {
			if(weapons != null) {
				foreach(var weapon in weapons) {
					if( weapon.uwId == uwId ) {
						return weapon;
					}
				}
			}
			return WeaponModel.GetDefaultWeapon(weaponType);
		}
	
		/// <summary>
		/// Keeps each accessory whose uaId appears in uaIds. The result follows the accessories
		/// array order, a repeated id in uaIds adds nothing extra, and null accessories gives an
		/// empty list.
		/// </summary>
		public List<AccessoryModel.Param> GetAccessories(string[] uaIds) {
			List<AccessoryModel.Param> ret = new List<AccessoryModel.Param>();
			if (accessories == null) {
				return ret;
			}
			int num = accessories.Length;
			for (int i=0; i<num; ++i) {
				// アクセサリーIDから要求との整合性確認
				AccessoryModel.Param accessory = accessories[i];
				if (System.Array.Find(uaIds, delegate(string id) { return (id == accessory.uaId); }) != null) {
					ret.Add(accessory);
				}
			}
			return ret;
		}
		
		/// <summary>
		/// Returns the first fragment whose ufId matches, or null.
		/// </summary>
		public ExBoardModel.Param GetExBoard(string ufid) {
			if (fragments != null) {
				foreach(var fragment in fragments) {
					if (fragment.ufId == ufid ) {
						return fragment;
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Returns the first card whose ucId matches, or null.
		/// </summary>
		public CardModel.Param GetCard(string ucId) {
			if (cards != null) {
				foreach(var card in cards) {
					if (card.ucId == ucId ) {
						return card;
					}
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Empty slots are skipped, and the first slot whose client has this userId wins.
	/// </summary>
	public SlotInfo GetSlot(int userId) {
		foreach (SlotInfo slot in SlotList) {
			if (slot.clientInfo != null && slot.clientInfo.userId == userId) {
				return slot;
			}
		}
		return null;
	}
	public SlotInfo GetMySlot() {
		return GetSlot(Singleton<GlobalDataManager>.I.m_Player.info.id);
	}
	/// <summary>
	/// インゲンにはじめる.
	/// </summary>
	void StartInGame() {
		// Drops other players' stamps, passes the quest data on to GlobalDataManager, then changes
		// to the in-game scene.
		StampManager.I.UnloadOtherIngameStamp();

		// データ更新
		GlobalDataManager.I.m_CurrentGeneratedQuest = this.QuestData;

		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.GoToInGame, true);
	}

	/// <summary>
	/// ホストプレイヤーかどうか.
	/// </summary>
	/// <returns><c>true</c> if this instance is host player; otherwise, <c>false</c>.</returns>
	public bool IsHostPlayer() {
		// Returns false when either singleton is gone; otherwise it compares the lobby host id
		// with the local player id.
		if (Singleton<CoopManager>.IsValid() == false || Singleton<GlobalDataManager>.IsValid() == false) {
			return false;
		}
		return (RoomInfo.userLobby.hostUserId == Singleton<GlobalDataManager>.I.m_Player.info.id);
	}

	/// <summary>
	/// 他の人向け（公開中）のセットアップ.
	/// </summary>
	/// <param name="publishInfo">Publish info.(nullで公開状態を無効化にする）</param>
	/// <param name="clearFlag">公開出来る人を明示するようにするかどうか</param>
	public void SetPubishInfo(RoomModel.PublishInfo publishInfo, bool clearFlag = true) {
		// With clearFlag set, a null publishInfo leaves every slot unpublished. Only slots 1 to 3
		// are written; index 0 is not touched here.
		if (clearFlag) {
			ClearAllPublishInfo();
		}
		if(publishInfo == null) {
			return;
		}

		slotPublish[1] = publishInfo.slotState1;
		slotPublish[2] = publishInfo.slotState2;
		slotPublish[3] = publishInfo.slotState3;
		availableNum = publishInfo.availableNum;
	}

	/// <summary>
	/// 招待リンク使用済に合わせて、残留している招待リンクを削除する.
	/// </summary>
	public void	DeleteInviteCodeMine()
	{
		// Returns early unless there is a lobby with an invite link, the portal tutorial step is
		// enabled, and the app was started with the invite argument.
		if ( CoopManager.I.RoomInfo == null 
		  || CoopManager.I.RoomInfo.userLobby == null
		  || CoopManager.I.RoomInfo.userLobby.isExistInviteLink() == false
		  || GlobalDataManager.I.m_Tutorial.IsEnablePortal() == false 
		  || GlobalDataManager.I.m_AppArgKeys.ContainsKey(GlobalDataManager.APPARGKEY_INVITETOMULTI) == false )
		{
			return;
		}
		// The app argument supplies the PlayerPrefs key. The saved value is treated as used once
		// the lobby's link contains it, so it is then deleted and the menu badges are refreshed.
		string key = GlobalDataManager.I.m_AppArgKeys[GlobalDataManager.APPARGKEY_INVITETOMULTI];
		string value = PlayerPrefs.GetString(key);
		if ( string.IsNullOrEmpty(value) )
		{
			return;
		}
		string inviteLink = CoopManager.I.RoomInfo.userLobby.inviteLink;
		if ( inviteLink.IndexOf(value) >= 0 )
		{
			PlayerPrefs.DeleteKey(key);
			if ( Singleton<OutGameManager>.IsValid() )
			{
				Singleton<OutGameManager>.I.Menu.RefreshBottomMenuNotificationIcons();
			}
		}
	}
}
