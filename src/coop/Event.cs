/*
 * Defines the event payloads that portal models hand to the view through the model manager. Each
 * type overrides GetEventId to return its own ModelEventId, which is how the events can be told
 * apart. Each one carries the models it concerns, as read-only properties or, for the location
 * list event, as public fields. None of the constructors check their arguments for null.
 */
using UnityEngine;
using CoopPortal;

namespace CoopPortal
{
	public class ChangePortalStateEvent : ModelEventBase
	{
		private StateBase m_NextState;
		private StateBase m_PrevState;

		public ChangePortalStateEvent(StateBase next , StateBase prev)
		{
			m_NextState = next;
			m_PrevState = prev;
		}
		

		public override ModelEventId GetEventId()
		{
			return ModelEventId.ChangePortalState;
		}
		
		// ⇓各stateIdを返す。nullの時無しとして数値を返す
		public CoopStateId NextStateId { get { return (CoopStateId)(m_NextState != null ? m_NextState.GetID() : -1); } }
		public CoopStateId PrevStateId { get { return (CoopStateId)(m_PrevState != null ? m_PrevState.GetID() : -1); } }
		
		// ⇓StateBaseを返す
		public StateBase NextState { get { return m_NextState; } }
		public StateBase PrevState { get { return m_PrevState; } }
	}

	public class ChangeConfigEvent : ModelEventBase
	{
		public ChangeConfigEvent(ConfigModel config)
		{
			Config = config;
		}
		
		public override ModelEventId GetEventId()
		{
			return ModelEventId.ChangeConfig;
		}
		
		public ConfigModel Config { get; private set; }
	}

	/// <summary>
	/// Carries the whole location list together with the shared event model and the category data.
	/// CurrentCategory is a plain int from the sender and is not checked against the category list
	/// here.
	/// </summary>
	public class ChangeLocationListEvent : ModelEventBase 
	{ 
		// LocationList,EventData,CategoryDataList
		public ChangeLocationListEvent(LocationModel[] locationList,EventModel eventData, LocationCategoryData[] categoryDataList,int currentCategory)
		{
			this.LocationList = locationList;
			this.EventData = eventData;
			this.CategoryDataList = categoryDataList;
			this.CurrentCategory = currentCategory ;
		}
		
		public override ModelEventId GetEventId()
		{
			return ModelEventId.ChangeLocationList;
		}
		
		public LocationModel[] LocationList ;
		public EventModel EventData ;
		public LocationCategoryData[] CategoryDataList ;
		public int CurrentCategory ;
	}

	public class ChangeOnlineMode : ModelEventBase
	{
		/// <summary>
		/// Pairs the new online mode with a room tag list, both stored as given.
		/// </summary>
		public ChangeOnlineMode (OnlineMode onlineMode, RoomTag[] roomTagList) {
			this.OnlineMode = onlineMode ;
			this.RoomTagList = roomTagList ;
		}

		public OnlineMode OnlineMode { get; private set; }
		public RoomTag[] RoomTagList { get; private set; }

		public override ModelEventId GetEventId () {
			return ModelEventId.ChangeOnlineMode ;
		}
	}
	
	//　公開されているルームリストの更新
	public class ChangePublicRoomListEvent : ModelEventBase
	{
		public ChangePublicRoomListEvent( PublicRoomModel[] roomList,RoomFilterModel filter )
		{
			RoomList = roomList ;
			Filter = filter ;
		}
		
		public override ModelEventId GetEventId()
		{
			return ModelEventId.ChangePublicRoomList;
		}
		
		public PublicRoomModel[] RoomList { get; private set; }
		public RoomFilterModel Filter { get; private set; }
	}

	public class ChangeQuestViewModeEvent : ModelEventBase {
		public ChangeQuestViewModeEvent(UI_QuestListItem.ViewMode viewMode) {
			this.QuestViewMode = viewMode ;
		}
		public UI_QuestListItem.ViewMode QuestViewMode { get; private set; }

		public override ModelEventId GetEventId () {
			return ModelEventId.ChangeQuestViewMode;
	   }
	}

	// キャラクターの置き換え
	public class ChangeRoomCharacterEvent : ModelEventBase 
	{ 
		public ChangeRoomCharacterEvent(RoomSlotModel slot)
		{
			Slot = slot ;
		}
		
		public override ModelEventId GetEventId()
		{
			return ModelEventId.ChangeRoomCharacter;
		}
		
		public RoomSlotModel Slot { get; private set; }
	}
	
	public class ChangeRoomCharacterWeaponEvent : ModelEventBase 
	{ 
		public ChangeRoomCharacterWeaponEvent(RoomSlotModel slot)
		{
			Slot = slot ;
		}
		
		public override ModelEventId GetEventId()
		{
			return ModelEventId.ChangeRoomCharacterWeapon;
		}
		
		public RoomSlotModel Slot { get; private set; }
	}


	/// <summary>
	/// Carries the filter and the location list alongside the lock flag, so one event describes the
	/// whole filter state.
	/// </summary>
	public class ChangeRoomFilterLockEvent : ModelEventBase
	{
		public ChangeRoomFilterLockEvent( bool isLock, RoomFilterModel filter, LocationModel[] locationList )
		{
			IsLock = isLock ;
			Filter = filter ;
			LocationList = locationList ;
		}

		public override ModelEventId GetEventId()
		{
			return ModelEventId.ChangeRoomFilterLock;
		}

		public bool IsLock { get; private set; }
		public RoomFilterModel Filter { get; private set; }
		public LocationModel[] LocationList { get; private set; }
	}
	
	/// <summary>
	/// Status tells a quest change in progress from a finished one; Room is the room model passed
	/// by the sender.
	/// </summary>
	public class ChangeRoomQuest : ModelEventBase {
		public ChangeRoomQuest(ChangeStatus status, RoomModel room) {
			this.Room = room ;
			this.Status = status ;
		}
		
		public RoomModel Room { get; private set; }
		public ChangeStatus Status { get ; private set; }
		
		/// <summary>
		/// The explicit values 0 and 1 keep the numbering fixed even if the members are reordered.
		/// </summary>
		public enum ChangeStatus {
			Changing = 0, 	// 開始
			End = 1, 		// 終了（変更成功）
		}
		
		public override ModelEventId GetEventId()
		{
			return ModelEventId.ChangeRoomQuest;
		}
	}
	
	public class ChangeRoomQuestLockEvent : ModelEventBase
	{
		public ChangeRoomQuestLockEvent( bool isLock, LocationModel[] locationList )
		{
			IsLock = isLock ;
			LocationList = locationList ;
		}
		
		public override ModelEventId GetEventId()
		{
			return ModelEventId.ChangeRoomQuestLock;
		}
		
		public bool IsLock { get; private set; }
		public LocationModel[] LocationList { get; private set; }
	}



	public class ChangeRoomSlotClient : ModelEventBase
	{
		public ChangeRoomSlotClient(RoomSlotModel slot){
			Slot = slot ;
		}
		
		public override ModelEventId GetEventId()
		{
			return ModelEventId.ChangeRoomSlotClient ;
		}
		
		public RoomSlotModel Slot { get; private set; }
	}

	public class ChangeRoomSlotClientStatus : ModelEventBase
	{
		public ChangeRoomSlotClientStatus(RoomSlotModel slot)
		{
			Slot = slot ;
		}
		
		public override ModelEventId GetEventId()
		{
			return ModelEventId.ChangeRoomSlotClientStatus ;
		}
		
		public RoomSlotModel Slot { get; private set; }
	}

	public class ChangeRoomSlotStatusEvent : ModelEventBase
	{
		public ChangeRoomSlotStatusEvent(RoomSlotModel slot)
		{
			Slot = slot ;
		}
		
		public override ModelEventId GetEventId()
		{
			return ModelEventId.ChangeRoomSlotStatus ;
		}
		
		public RoomSlotModel Slot { get; private set; }
	}

	/// <summary>
	/// Pairs the slot with the effect to play, held as a separate ResonanceEffectData object.
	/// </summary>
	public class ChangeSlotResonanceSkillEvent : ModelEventBase
	{
		private RoomSlotModel m_Slot;
		private ResonanceEffectData m_Effect;

		public ChangeSlotResonanceSkillEvent(RoomSlotModel slot , ResonanceEffectData effectData )
		{
			m_Slot = slot;
			m_Effect = effectData;
		}
		
		public override ModelEventId GetEventId()
		{
			return ModelEventId.ChangeSlotResonanceSkill ;
		}
		
		public RoomSlotModel Slot { get { return m_Slot; } }
		public ResonanceEffectData EffectData { get { return m_Effect; } }
	}

	/// <summary>
	/// Immutable pair of an effect id and the SeName string, both fixed at construction.
	/// </summary>
	public class ResonanceEffectData
	{
		private int m_EffectId;
		private string m_SeName;
		
		public ResonanceEffectData( int effectId , string seName )
		{
			m_EffectId = effectId;
			m_SeName = seName;
		}
		
		public int EffectId { get { return m_EffectId; } }
		public string SeName { get { return m_SeName; } }
	}
	
	public class ChangeSlotUnitValidateStatus : ModelEventBase
	{
		// 制限なし、制限ありの２状態
		public enum ValidStatus
		{
			None,
			Restricted
		}
		
		public ChangeSlotUnitValidateStatus(RoomSlotModel slot , ValidStatus status)
		{
			Slot = slot ;
			Status = status ;
		}
		
		public override ModelEventId GetEventId()
		{
			return ModelEventId.ChangeSlotUnitValidateStatus ;
		}
		
		public RoomSlotModel Slot { get; private set; }
		public ValidStatus Status { get; private set; }
	}


	// デッキロックイベント
	public class ChangeDeckLockEvent : ModelEventBase
	{
		/// <summary>
		/// RoomUnit is optional, and IsInRoom is derived from it, so passing null makes IsInRoom
		/// false.
		/// </summary>
		public ChangeDeckLockEvent(bool isLock, UnitModelList unitList, global::UnitModel.Param unit, bool isCoop2p)
		{
			IsLock = isLock;
			UnitList = unitList;
			RoomUnit = unit;
			IsCoop2p = isCoop2p;
		}
		
		public override ModelEventId GetEventId()
		{
			return ModelEventId.ChangeDeckLock;
		}

		public bool IsLock { get; private set; }
		
		public UnitModelList UnitList { get; private set; }
		public global::UnitModel.Param RoomUnit { get; private set; }
		public bool IsInRoom { get { return RoomUnit != null; } }
		
		public bool IsCoop2p { get; private set; }
	}

	// 武器
	public class ChangeUnitEquipWeaponEvent : ModelEventBase 
	{ 
		/// <summary>
		/// Keeps both the new and the previous weapon so a receiver can tell what was replaced.
		/// </summary>
		public ChangeUnitEquipWeaponEvent(UnitModel unit, WeaponModel weapon, WeaponModel prevWeapon)
		{
			Unit = unit ;
			Weapon = weapon ;
			PrevWeapon = prevWeapon ;
		}
		public override ModelEventId GetEventId()
		{
			return ModelEventId.ChangeUnitEquipWeapon;
		}

		public UnitModel Unit { get; private set; }
		public WeaponModel Weapon { get; private set; }
		public WeaponModel PrevWeapon { get; private set; }
	}
	
	/// <summary>
	/// Unlike the equipment-set variant, this event holds the user model and reads the unit, weapon
	/// and deck lists from it on each property read. The lists therefore reflect the user's state
	/// when they are read, not when the event was created.
	/// </summary>
	public class ChangeUnitEquipLockEvent : ModelEventBase 
	{ 
		public ChangeUnitEquipLockEvent(bool isLock, global::UnitModel.Param unit, UserModel user)
		{
			IsLock = isLock;
			UnitPram = unit;
			m_User = user;
		}
		public override ModelEventId GetEventId()
		{
			return ModelEventId.ChangeUnitEquipLock;
		}
		
		public bool IsLock { get; private set; }
		public UnitModelList UnitList { get { return m_User.UnitList; } }
		public global::UnitModel.Param UnitPram { get; private set; }
		public WeaponModelList WeaponList { get { return m_User.WeaponList; } }
		public DeckModelList DeckList { get { return m_User.DeckList; } }

		//________________________________________________________ private items
		private UserModel m_User;
		private ulong m_UcId;
		
	}
	
	/// <summary>
	/// Carries only the lock flag and the unit, without the user lists of ChangeUnitEquipLockEvent.
	/// </summary>
	public class ChangeUnitEquipmentSetLockEvent : ModelEventBase 
	{ 
		public ChangeUnitEquipmentSetLockEvent(bool isLock, global::UnitModel.Param unit)
		{
			IsLock = isLock;
			UnitPram = unit;
		}
		public override ModelEventId GetEventId()
		{
			return ModelEventId.ChangeUnitEquipmentSetLock;
		}
		
		public bool IsLock { get; private set; }
		public global::UnitModel.Param UnitPram { get; private set; }

		private ulong m_UcId;
	}
}
