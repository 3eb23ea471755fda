/*
 * Holds the client-side state of a co-op portal room and drives its lifecycle: four slot models,
 * CoopManager match and packet callbacks, periodic room-info refresh, quest changes and leaving.
 * The constructor subscribes to CoopManager events and the owner's scene-change listener, and
 * OnDestroy removes those subscriptions and cancels the room unless the game has started. Param
 * reads CoopManager.I.RoomInfo on every access, so RefreshRoomInfo always pushes the latest
 * fetched state into event data, slot resonance effects and view events. Leaving runs once:
 * m_Leaving and then m_Leaved block repeat calls, and SetEventEnable(false) mutes this model and
 * every slot before the cancel request. A quest change on the calling side goes through a server
 * request, a local selection update and a packet handshake that other members answer with an ack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using App.Network;
using Assets.App.Scripts.UI.Coop.Model;
using UnityEngine;

namespace CoopPortal
{
	/// <summary>
	/// ルーム管理情報
	/// </summary>
	public class RoomModel : ModelBase
	{
		/// <summary>
		/// Gate checked by SendEventToView; it starts true, LeaveRoom and OnInGameStart set it
		/// false, and nothing in this class sets it back to true.
		/// </summary>
		private bool m_IsEventEnable = true;
		/// <summary>ルーム情報</summary>
		public global::RoomModel.Param Param { get { return CoopManager.I.RoomInfo; } }
		/// <summary>スロットリスト</summary>
		public RoomSlotModel[] SlotList { get { return m_SlotList; } }
		/// <summary>クエスト情報</summary>
		public QuestModel Quest { get { return m_Owner.CurrentQuest; } }
		/// <summary>マッチ</summary>
		public bool IsCoop4 { get { return CoopManager.I.IsCoop4; } }
		/// <summary>マッチ</summary>
		public bool IsCoop2p { get { return CoopManager.I.IsCoop2p; } }
		/// <summary>自動マッチング</summary>
		public bool IsAutoMatchingOpen { get { return CoopManager.I.isAutoMatchingOpen; } }
		/// <summary>ルームオーナー</summary>
		public bool IsRoomOwner { get { return CoopManager.I.IsRoomOwnerWithoutConnectCheck(); } }
		/// <summary>フィルタータグリスト</summary>
		public RoomTag[] RoomTagList { get { return RoomFilterModel.IntToArray(Param.userLobby.filterTag); } }
		/// <summary>オンラインモード</summary>
		public OnlineMode OnlineMode { get { return m_CurrentOnlineMode; } }
		/// <summary>接続しているか</summary>
		public bool IsConnect { get { return ValnetixWebSocket.IsValid() && ValnetixWebSocket.I.IsConnected(); } }
		/// <summary>退出が完了しているか</summary>
		public bool IsLeaved { get { return m_Leaved ; } }
		/// <summary>退出中か</summary>
		public bool IsLeaving { get { return m_Leaving; } }
		/// <summary>光の欠片のパス</summary>
		public string CampaignStampPath { get { return GetCampaignStampPath(); } }
		
		/// <summary>
		/// Locations returned by the change-quest-list request; cleared by StartQuestChange,
		/// replaced through an out parameter in OnCompleteRequestChangeQuestList, and searched by
		/// _UpdateQuestImpl before it falls back to the owner's full location lookup.
		/// </summary>
		private List<LocationModel> m_ChangeLocationList = new List<LocationModel>();

		/// <summary>スロット情報</summary>
		private RoomSlotModel[] m_SlotList;
		/// <summary>現在のオンラインモード</summary>
		private OnlineMode m_CurrentOnlineMode;

		/// <summary>ゲーム開始しているか</summary>
		private bool m_IsStartInGame;

		/// <summary>退出リクエスト済み</summary>
		private bool m_Leaving;
		/// <summary>退出済み</summary>
		private bool m_Leaved;

		/// <summary>自動更新開始済み</summary>
		private bool m_IsStartRefreshRoomInfo;
		/// <summary>
		/// Counts StopRefreshRoomInfo calls not yet balanced by StartRefreshRoomInfo. Example: two
		/// stops leave 2; the first start lowers it to 1 and returns, and the second start lowers
		/// it to 0 and restarts the refresh.
		/// </summary>
		private int m_RefreshRoomStopCount;

		//プレイに必要な情報
		public LocationModel Location { get { return m_Owner.CurrentLocation; } }
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public RoomModel(ModelManager owner, OnlineMode mode) : base(owner)
		{
			m_CurrentOnlineMode = mode;

			// Always four slots, whatever the match size; each slot model receives its index.
			m_SlotList = new RoomSlotModel[4];
			for (int i = 0; i < m_SlotList.Length; ++i) {
				m_SlotList[i] = new RoomSlotModel(owner, i);
			}

			// OnDestroy removes these three subscriptions and the scene-change listener added
			// below.
			CoopManager.I.OnInvokeMatch += OnInGameStart;
			CoopManager.I.OnReciveInvokeMatchPacket += OnReciveInvokeMatchPacketForGuest;
			CoopManager.I.AddRecvPacketListener(OnRecvPacket);
			
			// Runs once at construction, before any auto refresh, so the view gets a
			// RefreshRoomInfoEvent and slots get resonance data straight away.
			RefreshRoomInfo();

			m_Owner.SceneChangeListener.Add(OnChangeOutGameScene);
		}

		private bool IsCheckReady
		{
			// Readiness is checked only for lobbies whose createPartyVersion is 1 or more; at 0,
			// InvokeMatch starts without looking at client status.
			get { return Param.userLobby.createPartyVersion >= 1; }
		}

		public bool HasRoomAssetPath
		{
			// Checks Param for null; RoomAssetPath reads Param without that check, so this is the
			// test to make first.
			get { return Param != null && !string.IsNullOrEmpty(Param.roomAssetPath); }
		}

		public string RoomAssetPath
		{
			get { return Param.roomAssetPath; }
		}

		/// <summary>
		/// 削除
		/// </summary>
		public void OnDestroy()
		{
			m_Owner.SceneChangeListener.Remove(OnChangeOutGameScene);
			if (CoopManager.IsValid())
			{
				CoopManager.I.OnInvokeMatch -= OnInGameStart;
				CoopManager.I.OnReciveInvokeMatchPacket -= OnReciveInvokeMatchPacketForGuest;
				CoopManager.I.RemoveRecvPacketListener(OnRecvPacket);
				if (!m_IsStartInGame) {	//ゲーム開始してたらキャンセルしない
					// Passes no callback, so nothing runs when the cancel finishes.
					CoopManager.I.CancelRoom(null);
				}
			}
		}

		/// <summary>
		/// モデルイベントをビューに送る処理
		///
		/// Viewの表示用処理を走らせているフレームは
		/// 前のフレーム操作を元に表示を行っているため、
		/// 即呼び出すのはよくない
		/// </summary>
		public override void SendEventToView(ModelEventBase ev)
		{
			// Events sent while disabled are dropped, not queued.
			if (!m_IsEventEnable) {
				return;
			}
			base.SendEventToView(ev);
		}

		/// <summary>
		/// フレーム処理
		/// </summary>
		public override void Update()
		{
			if (SlotList != null)
			{
				for (int i = 0; i < m_SlotList.Length; i++)
				{
					m_SlotList[i].Update();
				}
			}
			// Automatic leave for a guest whose socket is gone; m_Leaving is set at once inside
			// LeaveRoom, so this fires at most once.
			if (IsNeedLeave())
			{
				LeaveRoom();
			}
		}

		/// <summary>
		/// True only if the room is not left or being left, the socket is not connected, and this
		/// client is not the owner; the owner never leaves through this path.
		/// </summary>
		private bool IsNeedLeave()
		{
			if (m_Leaved)
			{
				return false;
			}
			if (m_Leaving)
			{
				return false;
			}
			if (IsConnect)
			{
				return false;
			}
			if (IsRoomOwner)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Only PORTAL_QUEST_CHANGE is handled here; Handshake adds its own listener, so such
		/// packets reach both.
		/// </summary>
		private void OnRecvPacket(Coop_Model_Base model)
		{
			switch (model.packet_type)
			{
				case PACKET_TYPE.PORTAL_QUEST_CHANGE:
					var packet = (Coop_Model_PortalQuestChange) model;
					OnRecvQuestChangePacket(packet);
					break;
			}
		}

		/// <summary>
		/// 自身のスロットモデルを取得
		/// </summary>
		public RoomSlotModel GetLocalSlotModel()
		{
			// Returns the first slot flagged IsMe, or null when none is.
			for (int i = 0; i < SlotList.Length; ++i)
			{
				var model = SlotList[i];
				if (model.IsMe)
				{
					return model;
				}
			}

			return null;
		}

		/// <summary>
		/// 部屋主のスロットモデルを取得
		/// </summary>
		public RoomSlotModel GetLeaderSlot()
		{
			for (int i = 0; i < SlotList.Length; ++i)
			{
				var model = SlotList[i];
				if (model.IsLeader)
				{
					return model;
				}
			}

			return null;
		}

		/// <summary>
		/// 開始
		/// </summary>
		public void InvokeMatch(bool isIgnoreUnpreparedClient, bool isIgnoreRestrictMember)
		{
			// Checks run in order: local slot permission, restricted members, lobby version, then
			// readiness. Each failing check sends its status event and returns without starting.
			RoomSlotModel slot = GetLocalSlotModel();
			if (!slot.CanInvoke)
			{
				SendEventToView(new InvokeMatchEvent(InvokeMatchEvent.StatusType.Restricted));
				return;
			}

			if (HasRestricedClient() && !isIgnoreRestrictMember)
			{
				SendEventToView(new InvokeMatchEvent(InvokeMatchEvent.StatusType.HasRestrictedMember));
				return;
			}

			// Older lobbies start through InvokeMatchStart; newer ones pass the ready check and
			// then call PrepareInvokeMatch.
			if (!IsCheckReady)
			{
				SendEventToView(new InvokeMatchEvent(InvokeMatchEvent.StatusType.Invoke));
				CoopManager.I.InvokeMatchStart();
				return;
			}

			// Passing true for isIgnoreUnpreparedClient skips this check and goes on to
			// PrepareInvokeMatch.
			if (HasUnpreparedClient() && !isIgnoreUnpreparedClient)
			{
				SendEventToView(new InvokeMatchEvent(InvokeMatchEvent.StatusType.HasUnprepared));
				return;
			}

			SendEventToView(new InvokeMatchEvent(InvokeMatchEvent.StatusType.Invoke));
			CoopManager.I.PrepareInvokeMatch();
		}

		/// <summary>
		/// 未準備プレイヤーがいるか
		/// </summary>
		private bool HasUnpreparedClient()
		{
			// Only APPLIED slots count. Example: three applied slots with two READY clients gives
			// 2 < 3, so the result is true.
			int applidCount = SlotList.Where(slot => slot.Param.status == global::RoomModel.SlotInfo.Status.APPLIED).Count();
			int readyCount = SlotList.Where(slot => slot.Param.status == global::RoomModel.SlotInfo.Status.APPLIED && slot.Client.status == CoopManager.ClientStatus.READY).Count();
			return readyCount < applidCount;
		}

		private bool HasRestricedClient()
		{
			// True when any slot's unit status is Restricted.
			bool ret = SlotList.Where(slot => slot.UnitValidStatus == ChangeSlotUnitValidateStatus.ValidStatus.Restricted).Any();
			return ret;
		}

		/// <summary>
		/// ルーム情報の自動更新を開始する
		/// </summary>
		public void StartRefreshRoomInfo()
		{
			// No-op while disconnected or after the game has started; these checks come before the
			// stop counter, so they do not lower it.
			if (!IsConnect)
			{
				return;
			}

			if (m_IsStartInGame)
			{
				return;
			}

			if (m_RefreshRoomStopCount > 0)
			{
				--m_RefreshRoomStopCount;
				if (m_RefreshRoomStopCount > 0)
				{
					return;
				}
			}

			// Prevents a second registration with CoopManager while a refresh is already running.
			if (m_IsStartRefreshRoomInfo)
			{
				return;
			}
			m_IsStartRefreshRoomInfo = true;

			CoopManager.I.IsCoop = true;
			// Each refresh result arrives at OnAutoRefreshedRoomInfo; IsCoop is set true first.
			CoopManager.I.StartRefreshRoomInfo(OnAutoRefreshedRoomInfo, 0f);
		}

		/// <summary>
		/// ルーム情報の自動更新を停止する
		/// </summary>
		public void StopRefreshRoomInfo()
		{
			// Increments even when no refresh was running, so every stop needs a matching start
			// before refreshing resumes.
			++m_RefreshRoomStopCount;

			m_IsStartRefreshRoomInfo = false;
			CoopManager.I.StopRefreshRoomInfo();
		}

		/// <summary>
		/// ルーム情報を更新
		/// </summary>
		public void UpdateRoomInfo(Action<bool> onComplete)
		{
			CoopManager.I.UpdateRoomInfo(onComplete);
		}

		/// <summary>
		/// Waits one frame at a time until UpdateRoomInfo reports back, then hands the success flag
		/// to onComplete.
		/// </summary>
		public IEnumerator UpdateRoomInfoCoroutine(Action<bool> onComplete)
		{
			bool isFinished = false;
			bool isSuccess = false;
			UpdateRoomInfo((success) =>
			{
				isFinished = true;
				isSuccess = success;
			});
			while (!isFinished)
			{
				yield return null;
			}
			onComplete.SafeInvoke(isSuccess);
		}

		/// <summary>
		/// キャラクターを変更できるかどうか
		/// </summary>
		public bool CanEditEquipment()
		{
			// Unrestricted quests always allow editing. A restricted quest needs the CoopManager
			// flag, a main type other than WEAPON_UNIQUE_ONLY, and a 4-player coop. Example:
			// restricted, flag on, another type, 2-player gives false.
			if (Quest.IsRestrict())
			{
				// キャラ変更できないクエストを絞る
				if (!CoopManager.I.isEnableChangeCharaInRestrictedQuest)
				{
					return false;
				}

				switch (Quest.Param.restrict.MainType)
				{
					case QuestRestrict.RestrictMainType.WEAPON_UNIQUE_ONLY:
						return false;
					default:
						break;
				}

				if (!CoopManager.I.IsCoop4)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// ルームから退出する
		/// </summary>
		public void LeaveRoom(System.Action onComplete = null)
		{
			// Both flags block re-entry, so repeated Update or callback triggers run the leave
			// only once.
			if (m_Leaved || m_Leaving)
			{
				return;
			}
			m_Leaving = true;

			// Auto refresh stops and events are muted before the cancel, so no refresh result or
			// model event reaches the view while leaving.
			StopRefreshRoomInfo();
			SetEventEnable(false);

			CoopManager.I.DeleteInviteCodeMine();

			StampManager.I.InitStamps();

			// The frontal collider stays on for the duration of the cancel request and is turned
			// off in its callback.
			m_Owner.SetFrontalCollider(true);

			CoopManager.I.IsCoop = false;
			// The callback runs OnCompleteCancelRoom whether or not the cancel succeeded.
			CoopManager.I.CancelRoom(delegate(bool isSuccess)
			{
				m_Owner.SetFrontalCollider(false);
				OnCompleteCancelRoom(isSuccess);
				onComplete.SafeInvoke();
			});
		}

		/// <summary>
		/// Runs on both success and failure: clears the owner's room, unsubscribes through
		/// OnDestroy, then marks the room as left.
		/// </summary>
		private void OnCompleteCancelRoom(bool isSuccess)
		{
			m_Owner.ClearRoom();
			OnDestroy();

			m_Leaved = true;

            SendEventToView(new LeaveRoomEvent());
		}

		/// <summary>
		/// モデルイベント送信有効設定
		/// </summary>
		private void SetEventEnable(bool isEnable)
		{
			// Applies the same flag to every slot, so slot models go quiet along with this model.
			m_IsEventEnable = isEnable;
			for (int i = 0; i < SlotList.Length; ++i)
			{
				SlotList[i].SetEventEnable(isEnable);
			}
		}

		/// <summary>
		/// ルーム情報を更新
		/// </summary>
		private void RefreshRoomInfo()
		{
			// Event data is parsed from Param and the raid boss and campaign message are updated
			// before the view hears of the refresh; resonance effects are synced last.
			m_Owner.Event.Parse(Param);
			UpdateEventRaidBossData();
			UpdateEventCampaignMessageData();
			SendEventToView(new RefreshRoomInfoEvent(this));

			SetResonanceDataToSlot();
		}

		private void SetResonanceDataToSlot()
		{
			if (!CoopManager.IsValid())
			{
				return;
			}
			if (CoopManager.I.RoomInfo == null)
			{
				return;
			}

			// For each slot: an empty slot or a client effect id of 0 or less clears any effect; a
			// slot with no effect gets one; an existing effect is replaced only when the id
			// differs. Example: slot shows 5 and client reports 7, so it is replaced; if the
			// client reports 5, nothing changes.
			for (int i = 0; i < SlotList.Length; i++)
			{
				RoomSlotModel slotModel = SlotList[i];

				if (slotModel.IsEmpty)
				{
					if (slotModel.HasResonanceEffect)
					{
						slotModel.ClearResonanceEffect();
					}
					continue;
				}

				CoopManager.ClientInfo client = slotModel.Client;
				bool hasResonanceEffect = client.resonanceEffectId > 0;
				if (!hasResonanceEffect)
				{
					if (slotModel.HasResonanceEffect)
					{
						slotModel.ClearResonanceEffect();
					}
					continue;
				}

				bool hasSlotResonanceEffect = slotModel.HasResonanceEffect;
				if (!hasSlotResonanceEffect)
				{
					slotModel.SetResonanceEffect(new ResonanceEffectData(client.resonanceEffectId, client.resonanceSEName));
					continue;
				}

				bool isDiff = slotModel.ResonanceEffect.EffectId != client.resonanceEffectId;
				if (!isDiff)
				{
					continue;
				}

				slotModel.SetResonanceEffect(new ResonanceEffectData(client.resonanceEffectId, client.resonanceSEName));
			}
		}

		/// <summary>
		/// オンラインを開く
		/// </summary>
		public void OpenOnline(OnlineMode onlineMode, RoomTag[] roomTags)
		{
			// Follower mode is sent as a flag, and the tags are packed into one int by
			// RoomFilterModel.
			bool isFollower = (onlineMode == OnlineMode.Follower);
			int filter = RoomFilterModel.ArrayToInt(roomTags);

			m_Owner.SetFrontalCollider(true);
			// Refresh stays stopped during the request; only the success path calls
			// StartRefreshRoomInfo, which lowers the stop counter again.
			StopRefreshRoomInfo();
			CoopManager.I.OpenOnline(Param.userLobby.id, filter, isFollower, delegate(Error error)
			{
				m_Owner.SetFrontalCollider(false);
				if (error != Error.None)
				{
					// Any error from opening or from the re-fetch goes to the Fatal scene.
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				}
				else
				{
					UpdateRoomInfo(delegate(bool success)
					{
						if (success)
						{
							StartRefreshRoomInfo();
							// The mode changes only after the room info has been fetched again
							// successfully.
							m_CurrentOnlineMode = onlineMode;
							SendEventToView(new ChangeOnlineMode(onlineMode, RoomTagList));
						}
						else
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
				}
			});
		}

		/// <summary>
		/// クエストに出発する時のキャラクター位置を同期する
		/// </summary>
		public void SyncInitialCharaPosition(Action<bool> onComplete)
		{
			var packet = Coop_Model_PortalPlayerPosition.GetRequest();
			// Waits up to 3 seconds for every other member; each reply goes to
			// OnRecvInitialCharaPosition.
			m_Owner.StartCoroutine(Handshake(packet, PACKET_TYPE.PORTAL_PLAYER_POSITION, 3.0f, OnRecvInitialCharaPosition, onComplete));
		}
		/// <summary>
		/// クエストに出発する時のキャラクター位置を同期する
		/// </summary>
		private void OnRecvInitialCharaPosition(RoomSlotModel slot, Coop_Model_Base model)
		{
			var packet = model as Coop_Model_PortalPlayerPosition;
			// A None reply sends no event, but Handshake has already removed that slot from its
			// waiting list.
			if (packet.SyncType == Coop_Model_PortalPlayerPosition.Type.None)
			{
				return;
			}
			bool isSuccess = (packet.SyncType == Coop_Model_PortalPlayerPosition.Type.Success);
			SendEventToView(new SyncCompleteInitialCharaPosition(isSuccess, slot, packet.Position, packet.Direction));
		}

		/// <summary>
		/// パケットを送信し、他のメンバーからの応答を待つ
		/// </summary>
		private IEnumerator Handshake<T>(T sendPacket, PACKET_TYPE ackPacketType, float timeOut, Action<RoomSlotModel, Coop_Model_Base> onCheck, Action<bool> onComplete) where T : Coop_Model_Base
		{
			// Snapshot of occupied slots other than this client's; the handshake ends when this
			// list is empty.
			var toList = SlotList.Where(s => !s.IsEmpty && !s.IsMe).ToList();
			Action<Coop_Model_Base> onRecvPacket = model =>
			{
				if (model != null && model.packet_type == ackPacketType)
				{
					// Matches the sender by accessId; a slot is removed as soon as it answers, so
					// duplicate acks are ignored.
					var all = toList.Where(s => !s.IsEmpty && s.Client.accessId == model.from_user_id);
					if (all.Any())
					{
						var slot = all.First();
						toList.Remove(slot);
						onCheck.SafeInvoke(slot, model);
					}
				}
			};
			CoopManager.I.AddRecvPacketListener(onRecvPacket);

			int result = CoopManager.I.SendRoomPacketBroadcast(sendPacket, true);
			// A negative send result fails at once, removing the listener first so it does not
			// outlive the coroutine.
			if (result < 0)
			{
				CoopManager.I.RemoveRecvPacketListener(onRecvPacket);
				onComplete.SafeInvoke(false);
				yield break;
			}

			float timer = timeOut;
			bool isTimeOut = false;
			while (toList.Count > 0)
			{
				// A timeOut of 0 or less disables the timer, so the loop waits until every member
				// answers or leaves. Example: 3.0 seconds at 60 fps is about 180 frames.
				if (timeOut > 0.0f)
				{
					if (timer <= 0.0f)
					{
						isTimeOut = true;
						break;
					}
					timer -= Time.deltaTime;
				}

				//メンバー抜けた
				var deleteList = toList.Where(s => s.IsEmpty).ToArray();
				for (int i = 0; i < deleteList.Length; i++)
				{
					toList.Remove(deleteList[i]);
				}

				yield return null;
			}

			CoopManager.I.RemoveRecvPacketListener(onRecvPacket);
			// Reports failure only on timeout; members who left do not cause failure.
			onComplete.SafeInvoke(!isTimeOut);
		}

		/// <summary>
		/// クエストを変更を開始
		/// </summary>
		public void StartQuestChange()
		{
			// Clears the previous list so stale locations are not searched while the request is
			// pending.
			m_ChangeLocationList.Clear();
			RequestChangeQuestList(OnCompleteRequestChangeQuestList);
		}
		private void OnCompleteRequestChangeQuestList(CoopQuestModel.Param param)
		{
			// Null means the user declined a retry; this sends the same lock event that
			// EndQuestChange sends.
			if (param == null)
			{
				m_Owner.SendEventToView(new ChangeRoomQuestLockEvent(true, null));
				return;
			}
			List<QuestModel> qeustModelList;
			List<DifficultModel> difficultModelList;
			// Replaces m_ChangeLocationList; the parsed quest and difficulty lists are not kept.
			m_Owner.ParseCoopQuestList(param, out m_ChangeLocationList, out qeustModelList, out difficultModelList);
			m_Owner.SendEventToView(new ChangeRoomQuestLockEvent(false, m_ChangeLocationList.ToArray()));
		}

		/// <summary>
		/// クエスト一覧を取得
		/// </summary>
		private void RequestChangeQuestList(Action<CoopQuestModel.Param> onComplete)
		{
			m_Owner.StartCoroutine(_RequestChangeQuestList(onComplete));
		}
		private IEnumerator _RequestChangeQuestList(Action<CoopQuestModel.Param> onComplete)
		{
			var send = new CoopChangeQuestListModel.SendParam();
			send.lobbyId = Param.userLobby.id;

			CoopChangeQuestListModel result = null;
			bool isFinished = false;
			NetworkManager.I.Request<CoopChangeQuestListModel.SendParam, CoopChangeQuestListModel>( "ajax/coop2/change-quest-list", send, ret =>
			{
				isFinished = true;
				result = ret;
			});
			while (!isFinished)
			{
				yield return null;
			}
			
			App.Network.Error error = result.Error;
			if (error == Error.None)
			{
				onComplete(result.result);
				yield break;
			}

			// On error the user picks Yes to start a fresh request coroutine, or No to pass null
			// to onComplete.
			UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, result.Error, (sel) =>
			{
				if (sel == Dialog.Result.Yes)
				{
					RequestChangeQuestList(onComplete);
				}
				else
				{
					onComplete(null);
				}
			});
		}
		
		/// <summary>
		/// クエストを変更
		/// </summary>
		public void UpdateQuest(int locationId, int difficulty, int questId, Action<bool> onComplete)
		{
			// Chain: server change request, local selection update, then a handshake with the
			// other members; the End event is sent only after the handshake.
			m_Owner.SendEventToView(new ChangeRoomQuest(ChangeRoomQuest.ChangeStatus.Changing, this));
			RequestQuestChange(questId, delegate (bool ret)
			{
				if (ret)
				{
					// SyncQuestChange runs whatever result UpdateQuestImpl reports.
					UpdateQuestImpl(locationId, difficulty, questId, delegate (bool result)
					{
						SyncQuestChange(locationId, difficulty, questId, delegate(bool success)
						{
							m_Owner.SendEventToView(new ChangeRoomQuest(ChangeRoomQuest.ChangeStatus.End, this));
							onComplete.SafeInvoke(success);
						});
					});
				}
				else
				{
					// On server failure no End event is sent, only false.
					onComplete.SafeInvoke(false);
				}
			});
		}
		private void UpdateQuestImpl(int locationId, int difficulty, int questId, Action<bool> onComplete)
		{
			m_Owner.StartCoroutine(_UpdateQuestImpl(locationId, difficulty, questId, onComplete));
		}
		private void RequestQuestChange(int questId, Action<bool> onComplete)
		{
			m_Owner.StartCoroutine(_RequestQuestChange(questId, onComplete));
		}
		private IEnumerator _RequestQuestChange(int questId, Action<bool> onComplete)
		{
			var send = new CoopChangeQuestModel.SendParam();
			send.lobbyId = Param.userLobby.id;
			send.questId = questId;

			CoopChangeQuestModel result = null;
			bool isFinished = false;
			NetworkManager.I.Request<CoopChangeQuestModel.SendParam, CoopChangeQuestModel>("ajax/coop2/change-quest", send, ret =>
			{
				isFinished = true;
				result = ret;
			});
			while (!isFinished)
			{
				yield return null;
			}
			switch (result.Error)
			{
				case Error.None:
					onComplete(true);
					break;
				// Some member has not unlocked the quest: an OK dialog, then false, with no retry.
				case Error.ERR_COOP_EXIST_CANNOT_PLAY_USER:
					var msg = "対象のクエストが解放されていないメンバーがいます。";
					UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, (sel) =>
					{
						onComplete(false);
					});
					break;
				default:
					UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, result.Error, (sel) =>
					{
						if (sel == Dialog.Result.Yes)
						{
							RequestQuestChange(questId, onComplete);
						}
						else
						{
							onComplete(false);
						}
					});
					break;
			}
		}
		private IEnumerator _UpdateQuestImpl(int locationId, int difficulty, int questId, Action<bool> onComplete)
		{
			// Choosing the current quest succeeds without changing the selection.
			if (questId == Quest.QuestId)
			{
				onComplete.SafeInvoke(true);
				yield break;
			}

			//引数が一致するLocationModelを探す 見つからなかったら全体から探す
			var location = m_ChangeLocationList.Where(l => l.LocationData.locationId == locationId).FirstOrDefault();
			if (location == null)
			{
				location = m_Owner.GetLocation(locationId);
			}
			if (location != null)
			{
				//module内に同じQuestIdがあった場合の処理
				m_Owner.SetSelectLocation(location, true);
				// The difficulty and quest are looked up inside the found location.
				var diifficultModel = location.GetDifficultModel(difficulty);
				m_Owner.SetSelectDifficulty(diifficultModel);
				m_Owner.SetSelectQuest(diifficultModel.GetQuest(questId), true);

				//スロットリストのイベントを発火させたいので更新
				for (int i = 0; i < SlotList.Length; ++i) {
					// Forces every slot to recheck its unit status so slot events fire for the new
					// quest.
					SlotList[i].ForceUpdateSlotUnitValidStatus();
				}

				onComplete.SafeInvoke(true);
				yield break;
			}

			//module内に同じQuestIdが無い場合の処理
			//全くの別クエスト
			var requestData = new global::RoomModel.RequestRoomInfo();
			requestData.id = Param.userLobby.id;
			requestData.gameType = (int) CoopManager.I.gameType;
			// Sends the current QuestId with the lobby id; the target quest is then read from the
			// response's changeInfo.
			requestData.questId = Quest.QuestId;
			CoopManager.I.RefreshRoomInfoOnce(requestData, delegate(global::RoomModel ret)
			{
				if (ret.Error == Error.None)
				{
					var changeInfo = ret.result.userLobby.changeInfo;

					//Questがのみのオブジェクト 突貫なので大丈夫なのか気になる
					var questModel = new QuestModel(m_Owner, string.Empty, changeInfo.coopQuest);
					// Builds a difficulty holding only the returned quest, with locationId and
					// difficulty taken from the arguments.
					var diifficultModel = new DifficultModel(m_Owner, locationId, difficulty, 0, new QuestModel[] { questModel });
					LocationModel newLocation = null;
					//Locationがのみのオブジェクト 突貫なので大丈夫なのか気になる
					if (changeInfo.coopList != null)
					{
						newLocation = new LocationModel(m_Owner, changeInfo.coopList, new DifficultModel[] { diifficultModel });
					}
					else
					{
						newLocation = new LocationModel(m_Owner, changeInfo.coopEventList, new DifficultModel[] { diifficultModel });
					}
					

					m_Owner.SetSelectLocation(newLocation, true);
					m_Owner.SetSelectDifficulty(diifficultModel);
					m_Owner.SetSelectQuest(questModel, true);

					//スロットリストのイベントを発火させたいので更新
					for (int i = 0; i < SlotList.Length; ++i) {
						SlotList[i].ForceUpdateSlotUnitValidStatus();
					}

					onComplete.SafeInvoke(true);
				}
				else
				{
					// A failed fetch leaves the selection unchanged.
					onComplete.SafeInvoke(false);
				}
			});
		}

		/// <summary>
		/// クエスト変更を同期する
		/// </summary>
		private void SyncQuestChange(int locationId, int difficulty, int questId, Action<bool> onComplete)
		{
			// A timeout of 0 makes the handshake wait with no limit for a Request ack from every
			// other member, with no per-reply check.
			var packet = new Coop_Model_PortalQuestChange(Coop_Model_PortalQuestChange.Type.Request, locationId, difficulty, questId);
			m_Owner.StartCoroutine(Handshake(packet, PACKET_TYPE.PORTAL_QUEST_CHANGE, 0.0f, null, onComplete));
		}

		private void OnRecvQuestChangePacket(Coop_Model_PortalQuestChange packet)
		{
			// Only Request packets are handled; Ack packets fall through here and are consumed by
			// the Handshake listener.
			if (packet.SyncType != Coop_Model_PortalQuestChange.Type.Request)
			{
				return;
			}

			// The room owner ignores change requests.
			if (IsRoomOwner)
			{
				return;
			}

			UpdateQuestImpl(packet.LocationId, packet.Difficulty, packet.QuestId, delegate(bool success)
			{
				if (success)
				{
					var ack = new Coop_Model_PortalQuestChange(Coop_Model_PortalQuestChange.Type.Ack, packet.LocationId, packet.Difficulty, packet.QuestId);
					// The ack goes only to the sender of the request.
					CoopManager.I.SendRoomPacketTo(packet.from_user_id, ack, true);

					m_Owner.SendEventToView(new ChangeRoomQuest(ChangeRoomQuest.ChangeStatus.End, this));
				}
				else
				{
					// A guest that cannot apply the change leaves the room.
					LeaveRoom();
				}
			});
		}

		/// <summary>
		/// クエスト変更を終了
		/// </summary>
		public void EndQuestChange()
		{
			m_Owner.SendEventToView(new ChangeRoomQuestLockEvent(true, null));
		}

		/// <summary>
		/// キャラクターモデルを生成
		/// </summary>
		public void CreateCharacterModel()
		{
			m_Owner.SendEventToView(new CreateCharacterModelEvent());
		}

		/// <summary>
		/// 自動更新が完了した時のレスポンス
		/// </summary>
		private void OnAutoRefreshedRoomInfo(Error error)
		{
			// None refreshes the room; an already-cancelled room shows a dialog, leaves through
			// CoopManager, then leaves locally; the not-applied and lobby-not-found cases show a
			// disconnect dialog and leave. Other errors are ignored.
			switch (error)
			{
			case Error.None:
				RefreshRoomInfo();
				break;
			case Error.ERR_COOP_CANCEL_ALREADY:
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, MessageManager.I.GetMessage(Message.Common_msg.PORTAL_WARNING_DISSOLUTION), delegate(Dialog.Result ret)
				{
					CoopManager.I.LeaveRoom(delegate() { LeaveRoom(); });
				});
				break;
			case Error.ERR_COOP_CHECK_NOT_APPLIED:
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, MessageManager.I.GetMessage(Message.Common_msg.PORTAL_WARNING_DISCONNECT), delegate(Dialog.Result ret)
				{
					LeaveRoom();
				});
				break;
			case Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY:
				UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK, MessageManager.I.GetMessage(Message.Common_msg.PORTAL_WARNING_DISCONNECT), delegate(Dialog.Result ret)
				{
					LeaveRoom();
				});
				break;
			}
		}

		/// <summary>
		/// クライアント側の開始を受信
		/// </summary>
		private bool OnReciveInvokeMatchPacketForGuest()
		{
			// A guest whose own slot cannot start rejects the match by returning false and leaves.
			var slot = GetLocalSlotModel();
			if (!slot.CanInvoke)
			{
				LeaveRoom();
				return false;
			}
			return true;
		}

		/// <summary>
		/// ゲームが開始した時
		/// </summary>
		private void OnInGameStart()
		{
			// Stops the refresh and marks the game as started, so OnDestroy skips CancelRoom and a
			// scene change does not leave the room.
			StopRefreshRoomInfo();

			m_IsStartInGame = true;
			// LastOnlineMode is kept if already Random; otherwise it is set to this room's mode.
			if (CoopManager.I.LastOnlineMode != OnlineMode.Random) {
				CoopManager.I.LastOnlineMode = OnlineMode;
			}

			// A quest flagged IsAlone with only one player becomes single play and stops the
			// match.
			if (m_Owner.CurrentQuest.Param.IsAlone && CoopManager.I.IsSinglePlayer())
			{
				CoopManager.I.IsSinglePlay = true;
				CoopManager.I.StopMatch(null);
			}
			else
			{
				CoopManager.I.IsSinglePlay = false;
			}

			// Only guests send the Invoke event here; the owner sent it from InvokeMatch.
			if (!IsRoomOwner) {
				SendEventToView(new InvokeMatchEvent(InvokeMatchEvent.StatusType.Invoke));
			}
			SetEventEnable(false);
		}

		private void OnChangeOutGameScene(SceneChangeListener.OnComplete onComplete)
		{
			// After the game starts the scene change continues at once; before that it waits for
			// LeaveRoom to finish.
			if (m_IsStartInGame)
			{ 
				if (onComplete != null)
				{
					onComplete();
				}
			}
			else
			{
				LeaveRoom(() =>
				{
					if (onComplete != null)
					{
						onComplete();
					}
				});
			}
		}

		/// <summary>
		/// ＲＡＩＤボスデータ更新
		/// </summary>
		private void UpdateEventRaidBossData()
		{
			// Nothing is updated unless the owner's event data has a raid boss.
			if (!m_Owner.Event.HasRaidBoss)
			{
				return;
			}
			m_Owner.Event.RaidBoss.UpdateRaidBossData(Param.raidBoss);
		}
		/// <summary>
		/// ＲＡＩＤボスデータ取得
		/// </summary>
		public EventRaidBossData GetRaidBossData()
		{
			if (!m_Owner.Event.HasRaidBoss)
			{
				return null;
			}
			var data = m_Owner.Event.RaidBoss;
			return data;
		}

		/// <summary>
		/// 月齢ボスイベントデータを取得
		/// </summary>
		public EventMonthlyBossData GetMonthlyBossData()
		{
			if (Location == null)
			{
				return null;
			}
			var data = m_Owner.Event.MonthlyBoss;
			if(data == null)
			{
				return null;
			}
			// Returned only when the monthly boss's location matches the current location.
			return (data.Data.locationId == Location.LocationData.locationId) ? data : null;
		}

		/// <summary>
		/// キャンペーンメッセージ更新
		/// </summary>
		private void UpdateEventCampaignMessageData()
		{
			// Skipped when no campaign message object exists.
			if (m_Owner.Event.CampaignMessage != null)
			{
				m_Owner.Event.CampaignMessage.Update(Param.campaignMessageData);
			}
		}
		/// <summary>
		/// キャンペーンメッセージデータ取得
		/// </summary>
		public EventCampaignMessageData GetCampaignMessageData()
		{
			EventCampaignMessageData data = m_Owner.Event.CampaignMessage;
			return data;
		}

		/// <summary>
		/// 光の欠片のパス取得
		/// </summary>
		private string GetCampaignStampPath()
		{
			// Returns null when any of lobby, location, quest, stamp path or stamp name is
			// missing. Only CampaignStampName goes into the result, e.g. name A gives
			// Location/CoopEventStamp/Room/A.
			if (Param.userLobby == null)
			{
				return null;
			}

			if (Location == null)
			{
				return null;
			}

			if (this.Quest == null)
			{
				return null;
			}
			if (string.IsNullOrEmpty(Location.DifficultCampaignStampPath))
			{
				return null;
			}
			if (string.IsNullOrEmpty(Location.CampaignStampName))
			{
				return null;
			}

            return string.Format("Location/CoopEventStamp/Room/{0}", Location.CampaignStampName);
		}

	}
}
