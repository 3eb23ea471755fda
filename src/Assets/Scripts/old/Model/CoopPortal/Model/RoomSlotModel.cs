/*
 * This class models one room slot, identified by index. It reads the slot and its client from
 * CoopManager.I's lists, derives readiness, editing and quest-restriction state, and broadcasts
 * room packets for status, edit mode, emotes, movement and stamps. Update drives a
 * RoomSlotEventReporter, which calls OnChangeClient to load stamps and sends its events through
 * the overridden SendEventToView; that method drops events while they are disabled. Edit modes are
 * kept on a stack, so ending an inner edit screen restores the outer mode. Movement packets are
 * limited to one per 0.33 seconds of Time.time, but stop packets are not limited.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CoopPortal
{
	/// <summary>
	/// ルームスロットのモデルクラス
	/// </summary>
	public class RoomSlotModel : ModelBase
	{
		/// <summary>
		/// Minimum Time.time gap, in seconds, between SendPlayerMove packets.
		/// </summary>
		private const float SendPlayerMovePacketInterval = 0.33f;
		private int m_SlotIndex;
		private RoomSlotEventReporter m_EventReporter;
		private float m_LastSendPlayerMovePacketTime;
		private ResonanceEffectData	m_CurrentResonanceEffect;
		private bool m_IsEventEnable;

		/// <summary>
		/// Holds the active edit modes. Start* methods push a mode and End* methods pop it, through
		/// ChangeClientEditStatus.
		/// </summary>
		Stack<Coop_Model_ClientEditStatus.StatusType> m_statusStack = new Stack<Coop_Model_ClientEditStatus.StatusType>();
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="owner">親クラスのインスタンス</param>
		/// <param name="index">スロット番号</param>
		public RoomSlotModel(ModelManager owner, int index)
			: base(owner)
		{
			this.m_SlotIndex = index;
			// Must come after m_SlotIndex is set, because the reporter's constructor reads Client,
			// which resolves the slot through that index.
			this.m_EventReporter = new RoomSlotEventReporter(this);
			m_EventReporter.AddListener(OnChangeClient);
			m_IsEventEnable = true;
		}

		/// <summary>
		/// Highest threshold wins. For example, 30 or more gives Grade4, 25 to 29 gives Grade3, 20
		/// to 24 gives Grade2, 11 to 19 gives Grade1, and 10 gives Normal.
		/// </summary>
		public static UserGrade BpLevelToUserGrade( int bpLevel )
		{
			if(bpLevel >= 30) return UserGrade.Grade4;
			if(bpLevel >= 25) return UserGrade.Grade3;
			if(bpLevel >= 20) return UserGrade.Grade2;
			if(bpLevel >= 11) return UserGrade.Grade1;
			return UserGrade.Normal;
		}

		/// <summary>
		/// スロットのIndexを返す帝
		/// </summary>
		public int SlotIndex
		{
			get
			{
				return this.m_SlotIndex;
			}
		}

		/// <summary>
		/// スロットの情報を返す帝
		/// </summary>
		public CoopManager.SlotInfo Param
		{
			get
			{
				// An index past the end of SlotList yields null instead of throwing.
				if (CoopManager.I.SlotList.Length <= this.m_SlotIndex)
				{
					return null;
				}

				return CoopManager.I.SlotList[this.m_SlotIndex];
			}
		}

		/// <summary>
		/// スロットのクライアント情報を返す帝
		/// </summary>
		public CoopManager.ClientInfo Client
		{
			get
			{
				return this.GetClientInfo();
			}
		}

		/// <summary>
		/// スロットが空かどうか
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				// True both when the slot has no clientInfo and when that access id is not found
				// in ClientList.
				return (this.GetClientInfo() == null);
			}
		}

		/// <summary>
		/// 現在の自分のスロットかどうか
		/// </summary>
		public bool IsMe
		{
			get
			{
				CoopManager.ClientInfo info = CoopManager.I.GetLocalClientInfo();
				return this.IsInSlot(info);
			}
		}

		/// <summary>
		/// スロットの準備が完了しているかどうか
		/// </summary>
		public bool IsReady
		{
			get
			{
				// An empty slot counts as ready here and as waiting in IsWait, so empty slots
				// never hold these checks back.
				if (this.Client == null)
				{
					return true;
				}

				// An editing client is never ready or waiting, whatever its status field says.
				if( this.IsEditing )
				{
					// エディット中のはず！
					return false;
				}

				return ( this.Client.status == CoopManager.ClientStatus.READY );
			}
		}

		/// <summary>
		/// 編集中かどうか？
		/// </summary>
		public bool IsEditing
		{
			get
			{
				if( this.Client == null ) return false;

				// Any edit mode other than NONE counts as editing.
				return !( this.Client.editStatus == Coop_Model_ClientEditStatus.StatusType.NONE );
			}
		}

		/// <summary>
		/// スロット内のクライアントが待機状態かどうか
		/// </summary>
		public bool IsWait
		{
			get
			{
				if (this.Client == null)
				{
					return true;
				}

				if( this.IsEditing )
				{
					// エディット中のばず！
					return false;
				}


				return ( this.Client.status == CoopManager.ClientStatus.WAIT );
			}
		}

		/// <summary>
		/// 発動している共鳴スキルがあるかどうか
		/// </summary>
		public bool HasResonanceEffect
		{
			get
			{
				return ( this.m_CurrentResonanceEffect != null );
			}
		}

		/// <summary>
		/// 発動している共鳴スキルを返す
		/// </summary>
		public ResonanceEffectData ResonanceEffect
		{
			get { return this.m_CurrentResonanceEffect; }
		}

		/// <summary>
		/// ユニットバリデーションのステータス
		/// </summary>
		public ChangeSlotUnitValidateStatus.ValidStatus UnitValidStatus
		{
			get
			{
				return this.GetSlotUnitValidateStatus();
			}
		}

		/// <summary>
		/// リーダーかどうか
		/// </summary>
		public bool IsLeader
		{
			get
			{
				// The leader is always the slot at index 0.
				return this.m_SlotIndex == 0;
			}
		}

		/// <summary>
		/// 選択中のクエスト情報
		/// </summary>
		public QuestModel Quest
		{
			get
			{
				return this.m_Owner.CurrentQuest;
			}
		}

		/// <summary>
		/// このスロットの持ち主が招待できる状態かどうか
		/// バリデーションがNGなら招待できない
		/// </summary>
		public bool CanInvoke
		{
			get
			{
				// Empty slots and slots with nothing to check resolve to None, so they can invite.
				return (this.UnitValidStatus != ChangeSlotUnitValidateStatus.ValidStatus.Restricted);
			}
		}

		/// <summary>
		/// 現在のデッキユーザー。
		/// </summary>
		public DeckModel CurrentDeck
		{
			get
			{
				return this.m_Owner.User.GetCurrentDeck();
			}
		}

		/// <summary>
		/// While disabled, the reporter still updates its remembered values, so changes made during
		/// that time are not sent again after re-enabling.
		/// </summary>
		public void SetEventEnable(bool isEnable)
		{
			this.m_IsEventEnable = isEnable;
		}

		/// <summary>
		/// 更新処理。
		/// </summary>
		public override void Update()
		{
			this.m_EventReporter.Update();
		}

		/// <summary>
		/// スロットの誰かが変わった場合の処理
		/// </summary>
		private void OnChangeClient()
		{
			this.LoadStamp();
		}

		/// <summary>
		/// スタンプのロード
		/// </summary>
		private void LoadStamp()
		{
			var stampList = this.GetStampList();
			// The load runs as a coroutine on the ModelManager, and it is started even with an
			// empty list.
			this.m_Owner.StartCoroutine(StampManager.I.RequestLoadStamp(stampList));
		}

		/// <summary>
		/// スタンプを取得
		/// </summary>
		private List<StampData.Param> GetStampList()
		{
			// An empty list is returned whenever room, lobby or slot data is missing, or when the
			// index is beyond slotInfos.
			var stampList = new List<StampData.Param>();
			if (!this.m_Owner.HasRoom)
			{
				return stampList;
			}

			if (this.m_Owner.Room.Param == null)
			{
				return stampList;
			}

			if (this.m_Owner.Room.Param.userLobby == null)
			{
				return stampList;
			}

			if (this.m_Owner.Room.Param.userLobby.slotInfos.Count <= this.m_SlotIndex)
			{
				return stampList;
			}

			return CoopManager.I.CreateStampData(this.m_Owner.Room.Param.userLobby.slotInfos[this.m_SlotIndex]);
		}

		/// <summary>
		/// ユニットを取得
		/// </summary>
		/// <returns>設定しているユニットの情報</returns>
		public UnitModel GetUnit()
		{
			if (this.Client == null)
			{
				return null;
			}

			if (this.Client.UnitParam == null)
			{
				return null;
			}

			// Looks up the unit by UcId in the local user's unit list. It returns null when there
			// is no client or unit.
			return this.m_Owner.User.UnitList.GetUnit(this.Client.UnitParam.UcId);
		}

		/// <summary>
		/// 準備完了状態に変更する。
		/// </summary>
		/// <param name="isPrepared">
		/// true : 準備完了
		/// false : 未準備
		/// </param>
		public void ChangePrepared(bool isPrepared)
		{
			// An empty slot is left untouched and no packet is sent.
			if (this.IsEmpty)
			{
				return;
			}

			if (isPrepared)
			{
				// Sets the status locally before broadcasting. The reporter picks up the change
				// and sends a client status event.
				this.Client.status = CoopManager.ClientStatus.READY;
			}
			else
			{
				this.Client.status = CoopManager.ClientStatus.WAIT;
			}
			SendClientStatus();
		}

		/// <summary>
		/// ルーム内の他のクライアントに自分のクライアント情報を送信するクラス。
		/// </summary>
		public void SendClientStatus()
		{
			var param = new Coop_Model_ClientStatus();
			// Reads Client directly, so callers must make sure the slot is not empty.
			param.status = (int)this.Client.status;
			CoopManager.I.SendRoomPacketBroadcast(param, true, false);
		}

		/// <summary>
		/// ルーム内の他のクライアントに自分のクライアントエディットモードを送信するクラス。
		/// </summary>
		/// <param name="status">送信するエディットモードタイプ。</param>
		private void ChangeClientEditStatus(Coop_Model_ClientEditStatus.StatusType status)
		{
			// For example, Start DECK pushes and sends DECK; Start EQUIP pushes and sends EQUIP.
			// The first End pops EQUIP and sends the DECK beneath it. The second End pops DECK,
			// finds the stack empty and sends NONE. A NONE sent with an empty stack stays NONE.
			if (status == Coop_Model_ClientEditStatus.StatusType.NONE)
			{
				if ( 0 < m_statusStack.Count )
				{
					m_statusStack.Pop();
					if ( 0 < m_statusStack.Count )
					{
						status = m_statusStack.Peek();
					}
				}
			}
			else
			{
				m_statusStack.Push(status);
			}

			var param = new Coop_Model_ClientEditStatus();
			param.Status = status;
			CoopManager.I.SendRoomPacketBroadcast(param, true, true);

		}


		/// <summary>
		/// 送られてきたエモートタイプを送信する。
		/// </summary>
		/// <param name="emotionType">エモートのタイプ</param>
		public void SendEmotion(Refer.EmotionType emotionType)
		{
			// Returns without sending if the socket is invalid or not connected.
			if (!ValnetixWebSocket.IsValid())
			{
				return;
			}

			if( !ValnetixWebSocket.I.IsConnected() )
			{
				return;
			}

			var param = new Coop_Model_ClientAction();
			param.actionId = (int)emotionType;
			CoopManager.I.SendRoomPacketBroadcast(param, true, true);
		}

		/// <summary>
		/// 他のクライアントに移動処理を送信
		/// </summary>
		/// <param name="direction">方向</param>
		/// <param name="speed">移動スピード</param>
		/// <param name="position">現在地</param>
		public void SendPlayerMove(Vector3 direction, float speed, Vector3 position)
		{
			if (!this.CanSendPlayerMovePacket())
			{
				return;
			}

			// The time is recorded before sending, so a rejected or failed send still starts a new
			// interval.
			this.m_LastSendPlayerMovePacketTime = Time.time;

			var param = new Coop_Model_PortalPlayerMove(true, direction, speed, position, this.Client.accessId);
			CoopManager.I.SendRoomPacketBroadcast(param, true, false);
		}

		/// <summary>
		/// 他のクライアントに停止処理を送信
		/// </summary>
		/// <param name="direction">方向</param>
		/// <param name="speed">移動スピード</param>
		/// <param name="position">現在地</param>
		public void SendPlayerStop(Vector3 direction, float speed, Vector3 position)
		{
			if (!ValnetixWebSocket.IsValid())
			{
				return;
			}

			if( !ValnetixWebSocket.I.IsConnected() )
			{
				return;
			}

			if (this.IsEmpty)
			{
				return;
			}

			var param = new Coop_Model_PortalPlayerMove(false, direction, speed, position, this.Client.accessId);
			CoopManager.I.SendRoomPacketBroadcast(param, true, false);
		}

		/// <summary>
		/// 他のクライアントに移動情報を送信して良いかのチェック
		/// </summary>
		/// <returns>
		/// true : 送信OK
		/// false : 送信NG
		/// </returns>
		private bool CanSendPlayerMovePacket()
		{
			if (!ValnetixWebSocket.IsValid())
			{
				return false;
			}

			if( !ValnetixWebSocket.I.IsConnected() )
			{
				return false;
			}

			if (this.IsEmpty)
			{
				return false;
			}

			// The last send time starts at 0. For example, if the last send was at 1.00, a call at
			// 1.20 gives 0.20, which is rejected, while a call at 1.40 gives 0.40, which is sent.
			var deltaTime = Time.time - this.m_LastSendPlayerMovePacketTime;
			return deltaTime >= SendPlayerMovePacketInterval;
		}

		/// <summary>
		/// スタンプを送信する
		/// </summary>
		/// <param name="stampId">スタンプID</param>
		public void SendStamp(int stampId)
		{
			if (StampManager.IsValid())
			{
				StampManager.I.SendRoomStampPacket(stampId);
			}
		}

		/// <summary>
		/// クライアントがこのスロットにいるかのチェック
		/// </summary>
		/// <param name="info">クライアント情報</param>
		/// <returns>
		/// true : いる
		/// false : いない
		/// </returns>
		private bool IsInSlot(CoopManager.ClientInfo info)
		{
			if (this.Client == null)
			{
				return false;
			}

			if (info == null)
			{
				return false;
			}

			return (this.Client.accessId == info.accessId);
		}

		/// <summary>
		/// スロットにいるクライアント情報を取得
		/// </summary>
		/// <returns>クライアント情報</returns>
		private CoopManager.ClientInfo GetClientInfo()
		{
			if (CoopManager.I.ClientList == null)
			{
				return null;
			}

			if (this.Param == null || this.Param.clientInfo == null)
			{
				return null;
			}

			// Linear search that returns the first client whose access id matches the slot's
			// clientInfo. Null entries are skipped.
			for (int i = 0; i < CoopManager.I.ClientList.Length; i++)
			{
				CoopManager.ClientInfo info = CoopManager.I.ClientList[i];
				if (info == null)
				{
					continue;
				}

				if (this.Param.clientInfo.accessId == info.accessId)
				{
					return info;
				}
			}

			return null;
		}

		/// <summary>
		/// 発動している共鳴スキルをセットする。
		/// </summary>
		public void SetResonanceEffect( ResonanceEffectData data )
		{
			// No event is sent here. The reporter compares EffectId on the next Update and
			// notifies the view.
			this.m_CurrentResonanceEffect = data;
		}

		/// <summary>
		/// 発動している共鳴スキルをクリアする。
		/// </summary>
		public void ClearResonanceEffect()
		{
			this.m_CurrentResonanceEffect = null;
		}

		/// <summary>
		/// イベントが有効な場合のみViewにイベントを送る。
		/// </summary>
		/// <param name="ev">送信するイベント</param>
		public override void SendEventToView(ModelEventBase ev)
		{
			if (!this.m_IsEventEnable)
			{
				return;
			}

			base.SendEventToView(ev);
		}

		/// <summary>
		/// 自分から見たスロットのバリデーションステータスをスロットに送信するクラス
		/// </summary>
		public void ForceUpdateSlotUnitValidStatus()
		{
			if (this.m_EventReporter == null)
			{
				return;
			}

			// Lets callers run the validation check outside Update. An event is still sent only
			// when the status differs from the last one stored.
			this.m_EventReporter.SendValidQuestRestrictIfNeed();
		}

		/// <summary>
		/// ユニットバリデーションのステータスを返す
		/// </summary>
		/// <returns>ユニットバリデーションのステータス</returns>
		private ChangeSlotUnitValidateStatus.ValidStatus GetSlotUnitValidateStatus()
		{
			// Passing the restriction maps to None, and failing it maps to Restricted.
			if (this.IsValidQuestRestrict())
			{
				return ChangeSlotUnitValidateStatus.ValidStatus.None;
			}
			else
			{
				return ChangeSlotUnitValidateStatus.ValidStatus.Restricted;
			}
		}

		/// <summary>
		/// ズロットが制限バリデーション時の制限を守っているかどうか。
		/// </summary>
		/// <returns>
		/// true : 守ってる
		/// false : 守ってない
		/// </returns>
		private bool IsValidQuestRestrict()
		{
			// Every early return here reports "not restricted": empty slot, no room, room leaving
			// or left, no deck, no selected quest, no restriction, or a MainType of NONE or lower.
			if (this.IsEmpty)
			{
				return true;
			}

			if (!this.m_Owner.HasRoom)
			{
				return true;
			}

			if (this.m_Owner.Room.IsLeaved || this.m_Owner.Room.IsLeaving)
			{
				return true;
			}

			DeckModel deck = this.m_Owner.User.GetCurrentDeck();
			if (deck == null)
			{
				return true;
			}

			if (!this.m_Owner.HasSelectQuest)
			{
				return true;
			}

			// HasSelectQuest was checked just above, so CurrentQuest is used without a null check.
			CoopQuestModel.Quest quest = this.m_Owner.CurrentQuest.Param;
			if (quest.restrict == null)
			{
				return true;
			}

			if (quest.restrict.MainType <= QuestRestrict.RestrictMainType.NONE)
			{
				return true;
			}

			// メインキャラの判定
			global::UnitModel.Param mainUnit = this.Client.UnitParam;

			// バリデーションNGだったら
			if (quest.restrict.IsUnitRestricted(mainUnit, deck.Param))
			{
				return false;
			}

			// ２人プレイの時
			if (this.m_Owner.Room.IsCoop4)
			{
				return true;
			}

			// それ以外のキャラのチェック
			global::UnitModel.Param[] subUnits = this.Client.UnitParams;
			if (subUnits == null)
			{
				return true;
			}

			// Any one restricted sub unit fails the whole slot.
			for (int i = 0; i < subUnits.Length; i++)
			{
				global::UnitModel.Param subUnit = subUnits[i];
				if (quest.restrict.IsUnitRestricted(subUnit, deck.Param))
				{
					return false;
				}
			}

			return true;
		}

		#region キャラ設定
		/// <summary>
		/// キャラ設定クラスを開く許可を送る
		/// </summary>
		public void StartEditCharacter()
		{
			// The edit mode is pushed and broadcast first. The view then receives a
			// ChangeDeckLockEvent whose first argument is false here and true in EndEditCharacter.
			this.ChangeClientEditStatus(Coop_Model_ClientEditStatus.StatusType.CHARACTER);
			this.SendEventToView(new ChangeDeckLockEvent(false, this.m_Owner.User.UnitList, Client.UnitParam, false));
		}

		/// <summary>
		/// キャラ設定クラスを開く許可をやめる
		/// </summary>
		public void EndEditCharacter()
		{
			this.ChangeClientEditStatus(Coop_Model_ClientEditStatus.StatusType.NONE);
			this.SendEventToView(new ChangeDeckLockEvent(true, this.m_Owner.User.UnitList, Client.UnitParam, false));
		}
		#endregion

		#region デッキ設定
		/// <summary>
		/// デッキ設定クラスを開く許可を送る
		/// </summary>
		public void StartEditDeck( bool isCoop2p = false )
		{
			this.ChangeClientEditStatus(Coop_Model_ClientEditStatus.StatusType.DECK);
			this.SendEventToView(new ChangeDeckLockEvent(false, this.m_Owner.User.UnitList, Client.UnitParam, isCoop2p));
		}

		/// <summary>
		/// デッキ設定クラスを開く許可をやめる
		/// </summary>
		public void EndEditDeck( bool isCoop2p = false )
		{
			// User data is refreshed before the lock event, so the event carries the updated
			// UnitList.
			this.m_Owner.User.RefreshAllData();
			this.ChangeClientEditStatus(Coop_Model_ClientEditStatus.StatusType.NONE);
			this.SendEventToView(new ChangeDeckLockEvent(true, this.m_Owner.User.UnitList, Client.UnitParam, isCoop2p));
		}
		#endregion
		#region 装備設定
		/// <summary>
		/// 装備変更を開く許可を送る
		/// </summary>
		/// <param name="ucId">装備ユニットのUcId</param>
		public void StartEditEquip(ulong ucId)
		{
			this.ChangeClientEditStatus(Coop_Model_ClientEditStatus.StatusType.EQUIP);
			// GetUnit(ucId) is dereferenced directly, so the unit must exist in the user's list.
			this.SendEventToView(new ChangeUnitEquipLockEvent(false, this.m_Owner.User.UnitList.GetUnit(ucId).Param, this.m_Owner.User));
		}

		/// <summary>
		/// 装備変更を開く許可をやめる
		/// </summary>
		/// <param name="ucId">装備ユニットのUcId</param>
		public void EndEditEquip(ulong ucId)
		{
			this.ChangeClientEditStatus(Coop_Model_ClientEditStatus.StatusType.NONE);
			this.SendEventToView(new ChangeUnitEquipLockEvent(true, this.m_Owner.User.UnitList.GetUnit(ucId).Param, this.m_Owner.User));
		}
		#endregion

		#region 装備セット設定
		/// <summary>
		/// 装備セット変更を開く許可を送る
		/// </summary>
		/// <param name="ucId">装備ユニットのUcId</param>
		public void StartEditEquipmentSet(ulong ucId)
		{
			this.ChangeClientEditStatus(Coop_Model_ClientEditStatus.StatusType.EQUIPMENT_SET);
			this.SendEventToView(new ChangeUnitEquipmentSetLockEvent(false, this.m_Owner.User.UnitList.GetUnit(ucId).Param));
		}
		/// <summary>
		/// 装備セット変更を開く許可をやめる
		/// </summary>
		/// <param name="ucId">装備ユニットのUcId</param>
		public void EndEditEquipmentSet(ulong ucId)
		{
			this.ChangeClientEditStatus(Coop_Model_ClientEditStatus.StatusType.NONE);
			this.SendEventToView(new ChangeUnitEquipmentSetLockEvent(true, this.m_Owner.User.UnitList.GetUnit(ucId).Param));
		}
		#endregion

		#region 編集操作依頼
		/// <summary>
		/// 武器情報を変更する。
		/// </summary>
		/// <param name="uwid">変更後の武器ID</param>
		/// <param name="onComplete">変更後のコールバック</param>
		public void UpdateWeapon(ulong uwid, System.Action onComplete)
		{
			var param = new DeckUpdateEquipmentSendParam();

			// Uses the current client's unit, so the slot must not be empty.
			param.ueid = this.Client.UnitParam.ueId;
			param.uwid = uwid.ToString();
			UnitModel.RequestWeaponUpdate(param, success =>
			{
				// These steps run whatever success is. Writing Weapon back onto the client's unit
				// lets the reporter detect an appearance id change on its next Update.
				this.m_Owner.User.RefreshAllData();

				var weapon = this.m_Owner.User.WeaponList.GetWeapon(uwid);
				if (weapon != null)
				{
					Client.UnitParam.Weapon = weapon.Param;
				}
				Util.SafeInvoke(onComplete);
			});
		}

		/// <summary>
		/// アクセサリ情報を変更する
		/// </summary>
		/// <param name="uaIds">変更後のアクセサリ一覧</param>
		/// <param name="onComplete">変更後のコールバック</param>
		public void UpdateAccessory(string[] uaIds, System.Action<bool> onComplete)
		{
			var param = new DeckUpdateAttachmentSendParam();

			param.ueid = this.Client.UnitParam.ueId;
			param.uaids = uaIds;
			UnitModel.RequestAccessoryUpdate(param, success =>
				{
					this.m_Owner.User.RefreshAllData();
					// Accessories are replaced from the refreshed list, and onComplete receives
					// the request's success flag.
					Client.UnitParam.Accessories = this.m_Owner.User.AccessoryList.GetGlobalAccessoryModels(uaIds);
					Util.SafeInvoke(onComplete, success);
				});
		}
		#endregion
	}
}
