/*
 * Payload classes for user actions in the Coop portal, each derived from ViewEventBase and sent by
 * a view through m_Manager.SendViewEvent, as InputNumberView and JoinSelectorView do for join
 * mode, room number and quest choices. Each class overrides GetEventId to return one fixed
 * ViewEventId, so a receiver can switch on the id and then cast to the concrete type to read its
 * data. Most store their constructor arguments in properties with private setters, while
 * RequestInitialTransformViewEvent exposes a public field instead. Some events carry a completion
 * delegate beside their data, so the sender passes a callback along with the request.
 */
using UnityEngine;
using System;

namespace CoopPortal
{
	/// <summary>
	/// Coopポータル専用のユーザーイベント.
	/// </summary>

	/// <summary>
	/// クエスト選択.
	/// </summary>
	public class SelectQuestViewEvent : ViewEventBase
	{
		public SelectQuestViewEvent(int questId)
		{
			QuestId = questId;
		}

		public int QuestId { get; private set; }

		public override ViewEventId GetEventId() { return ViewEventId.SelectQuest; }
	}

	/// <summary>
	/// 現在地カテゴリー選択.
	/// </summary>
	public class SelectLocationCategoryViewEvent : ViewEventBase
	{
		public SelectLocationCategoryViewEvent(int categoryId)
		{
			CategoryId = categoryId;
		}

		public int CategoryId { get; private set; }

		public override ViewEventId GetEventId() { return ViewEventId.SelectLocationListCategory; }
	}

	/// <summary>
	/// 現在地選択.
	/// </summary>
	public class SelectLocationViewEvent : ViewEventBase
	{
		public SelectLocationViewEvent(int locationId)
		{
			LocationId = locationId;
		}

		public int LocationId { get; private set; }

		public override ViewEventId GetEventId() { return ViewEventId.SelectLocation; }
	}

	/// <summary>
	/// ポータル接続選択.
	/// </summary>
	public class SelectJoinModeViewEvent : ViewEventBase
	{
		public SelectJoinModeViewEvent(PortalModel.JoinMode joinMode)
		{
			JoinMode = joinMode;
		}

		/// <summary>
		/// JoinSelectorView sends CreateRoom, PublicRoom, RandomRoom, SpecificRoom or FollowerRoom
		/// from its buttons, while InputNumberView sends None from its back button.
		/// </summary>
		public PortalModel.JoinMode JoinMode { get; private set; }

		public override ViewEventId GetEventId() { return ViewEventId.SelectJoinMode; }
	}

	/// <summary>
	/// 部屋番号による共闘選択.
	/// 公開設定のルーム選択.
	/// </summary>
	public class SelectJoinRoomViewEvent : ViewEventBase
	{
		public enum SelectType
		{
			RoomNo,
			PublicRoom,
		}

		public SelectJoinRoomViewEvent(SelectType type, string code)
		{
			Type = type;

			// The single code argument goes into exactly one property: RoomNo for
			// SelectType.RoomNo and InviteCode for PublicRoom, and the other stays null. For
			// example, InputNumberView sending RoomNo with "12345" gives RoomNo "12345" and
			// InviteCode null, so a reader must check Type before choosing which property to read.
			if (type == SelectType.RoomNo)
				RoomNo = code;
			else
				InviteCode = code;
		}

		public SelectType Type { get; private set; }
		public string RoomNo { get; private set; }
		public string InviteCode { get; private set; }

		public override ViewEventId GetEventId() { return ViewEventId.SelectJoinRoom; }
	}

	/// <summary>
	/// ルームフィルターの更新.
	/// </summary>
	public class UpdateRoomFilterViewEvent : ViewEventBase
	{
		public enum UpdateType
		{
			UserFilter,
			VolatileFilter,
		}

		public UpdateRoomFilterViewEvent(UpdateType type, int filterTags, int locationId, int[] questIdList)
		{
			Type = type;
			FilterTags = filterTags;
			LocationId = locationId;
			// The array reference is kept as passed, so the event shares it with the sender and
			// sees any later change to its elements.
			QuestIdList = questIdList;
		}

		public override ViewEventId GetEventId() { return ViewEventId.UpdateRoomFilter; }
		public UpdateType Type { get; private set; }
		public int FilterTags { get; private set; }
		public int LocationId { get; private set; }
		public int[] QuestIdList { get; private set; }
	}

	/// <summary>
	/// ルームのクエスト変更.
	/// </summary>
	public class UpdateRoomQuestChangeViewEvent : ViewEventBase
	{
		/// <summary>
		/// The arguments run location, difficulty, quest, which differs from the property order
		/// below. Callers passing positional ints must keep this order, since swapping difficulty
		/// and questId would still compile.
		/// </summary>
		public UpdateRoomQuestChangeViewEvent(int locationId, int difficulty, int questId, Action<App.Network.Error> onComplete)
		{
			LocationId = locationId;
			QuestID = questId;
			Difficulty = difficulty;
			OnComplete = onComplete;
		}

		public override ViewEventId GetEventId() { return ViewEventId.UpdateRoomQuestChange; }
		public int LocationId { get; private set; }
		public int Difficulty { get; private set; }
		public int QuestID { get; private set; }
		/// <summary>
		/// Delegate that takes the App.Network.Error result of the quest change. It is stored as
		/// given, so it may be null.
		/// </summary>
		public Action<App.Network.Error> OnComplete { get; private set; }
	}

	/// <summary>
	/// 難易度選択.
	/// </summary>
	public class SelectDifficultViewEvent : ViewEventBase
	{
		public SelectDifficultViewEvent(int difficulty)
		{
			Difficulty = difficulty;
		}

		public int Difficulty { get; private set; }

		public override ViewEventId GetEventId() { return ViewEventId.SelectDifficulty; }
	}

	/// <summary>
	/// 部屋探し要求.
	/// </summary>
	public class RequestOpenOnlineViewEvent : ViewEventBase
	{
		public RequestOpenOnlineViewEvent(OnlineMode onlineMode, RoomTag[] roomTagList)
		{
			OnlineMode = onlineMode;
			RoomTagList = roomTagList;
		}

		// 検索タグリストを送らない場合.
		public RequestOpenOnlineViewEvent(OnlineMode onlineMode)
		{
			OnlineMode = onlineMode;
			// An empty array rather than null, so code reading RoomTagList can iterate it without
			// a null check when no search tags are sent.
			RoomTagList = new RoomTag[0];
		}

		public OnlineMode OnlineMode { get; private set; }
		public RoomTag[] RoomTagList { get; private set; }

		public override ViewEventId GetEventId() { return ViewEventId.RequestOpenOnline; }
	}

	/// <summary>
	/// 部屋探し時に既に入った申請を辞退.
	/// </summary>
	public class RequestLeaveRoomEvent : ViewEventBase
	{
		/// <summary>
		/// Carries no data, so the event id alone identifies the request. The two classes below
		/// follow the same shape.
		/// </summary>
		public RequestLeaveRoomEvent()
		{
		}

		public override ViewEventId GetEventId() { return ViewEventId.RequestLeaveRoom; }
	}

	/// <summary>
	/// 部屋探しでの部屋リストを更新しなおす.
	/// </summary>
	public class RequestRefreshPublicRoomListViewEvent : ViewEventBase
	{
		public RequestRefreshPublicRoomListViewEvent()
		{
		}

		public override ViewEventId GetEventId() { return ViewEventId.RequestRefreshPublicRoomList; }
	}

	/// <summary>
	/// 部屋リーダー側のクエスト変更リクエスト.
	/// </summary>
	public class RequestRoomQuestChangeViewEvent : ViewEventBase
	{
		public RequestRoomQuestChangeViewEvent()
		{
		}

		public override ViewEventId GetEventId() { return ViewEventId.RequestRoomQuestChange; }
	}

	/// <summary>
	/// マッチング要求.
	/// </summary>
	public class RequestInvokeMatch : ViewEventBase
	{
		public RequestInvokeMatch(
			bool isIgnoreUnprepared,
			bool isIgnoreRestrictedMember)
		{
			IsIgnoreUnprepared = isIgnoreUnprepared;
			IsIgnoreRestrictedMember = isIgnoreRestrictedMember;
		}

		public override ViewEventId GetEventId() { return ViewEventId.RequestInvokeMatch; }
		public bool IsIgnoreUnprepared { get; private set; }
		public bool IsIgnoreRestrictedMember { get; private set; }
	}

	/// <summary>
	/// 編成開始演出
	/// </summary>
	public class RequestInitialTransformViewEvent : ViewEventBase
	{
		/// <summary>
		/// Public field rather than a private-set property, so unlike the other callbacks here any
		/// holder of the event can replace it after construction.
		/// </summary>
		public Action OnComplete;

		public RequestInitialTransformViewEvent( Action onComplete )
		{
			OnComplete = onComplete;
		}

		public override ViewEventId GetEventId()
		{
			return ViewEventId.RequestInitialTransform;
		}
	}

	/// <summary>
	/// ユニットの装備編集要求.
	/// </summary>
	public class RequestEditUnitEquipViewEvent : ViewEventBase
	{
		public RequestEditUnitEquipViewEvent(ulong ucid)
		{
			UcID = ucid;
		}

		public override ViewEventId GetEventId() { return ViewEventId.RequestEquipEdit; }
		public ulong UcID { get; private set; }
	}

	/// <summary>
	/// 装備セット編集要求.
	/// </summary>
	public class RequestEquipmentSetEditEvent : ViewEventBase
	{
		public RequestEquipmentSetEditEvent(ulong ucId)
		{
			UcId = ucId;
		}

		public override ViewEventId GetEventId() { return ViewEventId.RequestEquipmentSetEdit; }
		public ulong UcId { get; private set; }
	}

	/// <summary>
	/// キャラの簡易編成要求.
	/// </summary>
	public class RequestFastEditCharaViewEvent : ViewEventBase
	{
		public RequestFastEditCharaViewEvent(DeckUpdateDeckSendParam _sendParam)
		{
			sendParam = _sendParam;
		}

		public override ViewEventId GetEventId() { return ViewEventId.RequestFastEditChara; }
		public DeckUpdateDeckSendParam sendParam { get; private set; }
		public Action<bool> onComplete { get; private set; }
	}

	/// <summary>
	/// プレイヤー移動の送信.
	/// </summary>
	public class SendPlayerMoveViewEvent : ViewEventBase
	{
		/// <summary>
		/// The arguments are isWalk, direction, speed, position, while the properties are declared
		/// in another order. Direction and Position are both Vector3, so swapping them at a call
		/// site compiles silently.
		/// </summary>
		public SendPlayerMoveViewEvent(bool isWalk, Vector3 direction, float speed, Vector3 position)
		{
			IsWalk = isWalk;
			Direction = direction;
			Speed = speed;
			Position = position;
		}

		public Vector3 Direction { get; private set; }
		public float Speed { get; private set; }
		public Vector3 Position { get; private set; }
		public bool IsWalk { get; private set; }

		public override ViewEventId GetEventId() { return ViewEventId.PlayerMove; }
	}

	/// <summary>
	/// スタンプの送信.
	/// </summary>
	public class SendStampViewEvent : ViewEventBase
	{
		public SendStampViewEvent(int stampId)
		{
			StampId = stampId;
		}

		public int StampId { get; private set; }

		public override ViewEventId GetEventId() { return ViewEventId.SendStamp; }
	}

	/// <summary>
	/// ポータル開始完了.
	/// </summary>
	public class StartPortalCompleteViewEvent : ViewEventBase
	{
		public StartPortalCompleteViewEvent(bool isSuccess)
		{
			IsSuccess = isSuccess;
		}

		public bool IsSuccess { get; private set; }

		public override ViewEventId GetEventId() { return ViewEventId.StartPortalComplete; }
	}

	/// <summary>
	/// イベントリソースデータの更新.
	/// </summary>
	public class UpdateEventResourceDataEvent : ViewEventBase
	{
		/// <summary>
		/// Set only in the constructor and exposed through a getter-only property, so the event
		/// itself never replaces the reference.
		/// </summary>
		private global::LocationModel.EventStatusParam m_EventResourceData;

		public UpdateEventResourceDataEvent(global::LocationModel.EventStatusParam eventResourceData)
		{
			m_EventResourceData = eventResourceData;
		}

		public global::LocationModel.EventStatusParam EventResourceData
		{
			get { return m_EventResourceData; }
		}

		public override ViewEventId GetEventId() { return ViewEventId.UpdateEventResourceData; }
	}

	/// <summary>
	/// ユニットのアクセサリー更新.
	/// </summary>
	public class UpdateUnitAccessoryViewEvent : ViewEventBase
	{
		/// <summary>
		/// UaIDs is a string array kept as passed. OnComplete takes a bool and a ulong, the same
		/// delegate shape that UpdateUnitWeaponViewEvent uses below.
		/// </summary>
		public UpdateUnitAccessoryViewEvent(ulong ucid, string[] uaids, bool isUpdateFavorite, Action<bool, ulong> onComplete)
		{
			UcID = ucid;
			UaIDs = uaids;
			IsUpdateFavorite = isUpdateFavorite;
			OnComplete = onComplete;
		}

		public override ViewEventId GetEventId() { return ViewEventId.UpdateUnitAccessory; }
		public ulong UcID { get; private set; }
		public string[] UaIDs { get; private set; }
		public bool IsUpdateFavorite { get; private set; }
		public Action<bool, ulong> OnComplete { get; private set; }
	}

	/// <summary>
	/// ユニットの武器更新.
	/// </summary>
	public class UpdateUnitWeaponViewEvent : ViewEventBase
	{
		public UpdateUnitWeaponViewEvent(ulong ucid, ulong uwid, bool isAppearanceChanged, Action<bool, ulong> onComplete)
		{
			UcID = ucid;
			UwID = uwid;
			IsAppearanceChanged = isAppearanceChanged;
			OnComplete = onComplete;
		}

		public override ViewEventId GetEventId() { return ViewEventId.UpdateUnitWeapon; }
		public ulong UcID { get; private set; }
		public ulong UwID { get; private set; }
		public bool IsAppearanceChanged { get; private set; }
		public Action<bool, ulong> OnComplete { get; private set; }
	}

	/// <summary>
	/// ユーザーイベントの基底.
	/// </summary>
	public abstract class ViewEventBase
	{
		/// <summary>
		/// Each concrete event returns a constant id here. Two classes returning the same id could
		/// not be told apart by a receiver that switches on it.
		/// </summary>
		public abstract ViewEventId GetEventId();
	}

}
