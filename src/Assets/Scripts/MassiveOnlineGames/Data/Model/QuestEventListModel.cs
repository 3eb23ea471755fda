/*
 * Holds the quest event list response and the types nested in it: events, exclusive quests with
 * their performers, banners, area end locations, route talks and quests split by difficulty.
 * Param's helpers change or read those lists in place. UnlockNpc and the read-flag updates change
 * every matching quest, GetQuestList and GetLocationListCategorized can return the stored list
 * itself, and GetGroupName maps a location to a group through groupingData in two lookups.
 */
using UnityEngine;
using System.Collections.Generic;

using static Refer;

public class QuestEventListModel : BaseModel
{
	public static string URL = "ajax/quest/eventlist";
	
	// ミステリーサークル演出タイプ
	public enum MotionType
	{
		MAN = 0,
		WOMAN,
	}

	public class EventTopBannerInfo
	{
		public int locationId;
		public string advertiseImg = string.Empty;	// バナーのURL
	}

	public class ExclusiveQuestList
	{
		public int locationId;						// ロケーションID
		public List<ExclusiveQuest> questInfo = new List<ExclusiveQuest>(); 	// 限定系クエストに紐づく情報
		public List<PaddockInfo> performerList = new List<PaddockInfo>();		// 会話相手一覧
	}

	public class ExclusiveQuest
	{
		public int type; 		// クエストタイプ
		public string bannerImg;// バナーのURL
		public string assetPrefix;
		public string se; 		// インの演出に使うSE
		public string voice; 	// インの演出に使うボイス
		public string endSe; 	// 選択時の演出に使うSE
		public string commenter;// 解説者
		public QuestModel.Param quest;	// 限定クエストデータ
	}

	public class PaddockInfo
	{
		public int no;
		public int cardId;		// カードID
		public int sex;			// 性別
		public int actionType;	// アクションタイプ
		public int weaponType;	// 武器タイプ
		public string waitType;	// 通常演者演出
		public string voice;	// イン時会話
		public string monitorPath;	// インカメラパス

		/// <summary>
		/// Casts the raw weaponType int straight to the WeaponType enum with no range check.
		/// </summary>
		public WeaponType WeaponType { get { return (WeaponType)weaponType; } }
	}

	public enum ExclusiveType
	{
		NONE = 0,
		VOTE,
		PADDOCK,
		VoteTournament,
	}

	public class AreaEndLocationInfo
	{
		public int areaId;
		public int mode;
		public int locationId;	// ロケーションID
	}

	public class RouteTalkData
	{
		public int locationId;
		public int talkId;
		public string talkScriptName;

		/// <summary>
		/// Ids of the routes tied to this talk, as received.
		/// </summary>
		public List<int> routedIdList = new List<int>();
	}

	public class ReadRouteTalkSendParam
	{
		public int talkId;
		public int route;
	}

	[System.Serializable]
	public class Param
	{
		/// <summary>
		/// Read without a null check by GetGroupName; HasGroupingData reports whether it is set.
		/// </summary>
		public GroupingData groupingData;
		public int rankSortActive;
		public int disappearLinkButton;
		public List<LocationEventModel.Param> events = new List<LocationEventModel.Param>();
		public List<ExclusiveQuestList> exclusiveQuests = new List<ExclusiveQuestList>();
		public List<EventTopBannerInfo> topBannerList = new List<EventTopBannerInfo>();
		public List<AreaEndLocationInfo> areaEndLocationIdList = new List<AreaEndLocationInfo>();
		public List<LocationCategoryData> categoryDataList = new List<LocationCategoryData>();
		public List<RouteTalkData> routeTalkDataList = new List<RouteTalkData>();
		public string jetTravelStampAsset = string.Empty;

		// マップイベント項目
		public List<QuestModel.Param> quests = new List<QuestModel.Param>();
		public List<QuestModel.Param> hardQuests = new List<QuestModel.Param>();
		public List<QuestModel.Param> nmQuests = new List<QuestModel.Param>();

		/// <summary>
		/// EventBannnerのLinkButtonの表示を抑制する設定に従って、有効かどうかを返す
		/// </summary>
		public bool IsEventBannerLinkButtonEnable()
		{
			// Only the value 1 hides the link button; 0, 2 or any other value leaves it enabled.
			return disappearLinkButton != 1;
		}

		/// <summary>
		/// Unlocks the NPC on every quest in the given list whose locationId matches, not just the
		/// first one.
		/// </summary>
		private void UnlockNpc(List<QuestModel.Param> quests, int locationId, int npcUserId)
		{
			foreach (QuestModel.Param q in quests)
			{
				if (q.locationId == locationId)
				{
					q.UnlockNpc(npcUserId);
				}
			}
		}
		/// <summary>
		/// Runs the unlock over the normal, hard and nightmare lists in turn, so one location's NPC
		/// is unlocked at every difficulty.
		/// </summary>
		public void UnlockNpc(int locationId, int npcUserId)
		{
			UnlockNpc(this.quests, locationId, npcUserId);
			UnlockNpc(this.hardQuests, locationId, npcUserId);
			UnlockNpc(this.nmQuests, locationId, npcUserId);
		}

		// ランキングソートが有効化
		public bool IsRankSortActive { get { return rankSortActive == 1; } }

		// 限定クエストの読了フラグを更新
		public void UpdateExclusiveTalkReadAfterTalk(int questId)
		{
			// No break after a match, so every exclusive quest entry with this questId gets
			// afterRead set to 1.
			foreach (ExclusiveQuestList exclusiveQuest in this.exclusiveQuests)
			{
				foreach(ExclusiveQuest eq in exclusiveQuest.questInfo)
				{
					if(eq.quest != null && eq.quest.questId == questId)
					{
						eq.quest.afterRead = 1;
					}
				}
			}
		}

		// 限定クエストの会話開始済フラグを更新
		public void UpdateExclusiveTalkReadBeforTalk(int questId)
		{
			// Same full scan as the after-talk update, but sets beforeRead to 1.
			foreach (ExclusiveQuestList exclusiveQuest in this.exclusiveQuests)
			{
				foreach(ExclusiveQuest eq in exclusiveQuest.questInfo)
				{
					if(eq.quest != null && eq.quest.questId == questId)
					{
						eq.quest.beforeRead = 1;
					}
				}
			}
		}

		public List<QuestModel.Param> GetAllDifficultyQuestList(int reqLocationId)
		{
			// Capacity is sized for all three lists at once; the result lists normal, then hard,
			// then nightmare quests for the location.
			List<QuestModel.Param> questList = new List<QuestModel.Param>(this.quests.Count + this.hardQuests.Count + this.nmQuests.Count);
			questList.AddRange(this.quests.FindAll(q => q.locationId == reqLocationId));
			questList.AddRange(this.hardQuests.FindAll(q => q.locationId == reqLocationId));
			questList.AddRange(this.nmQuests.FindAll(q => q.locationId == reqLocationId));
			return questList;
		}

		/// <summary>
		/// Returns the stored list itself rather than a copy, so changes by the caller change this
		/// Param; a difficulty with no case gives null.
		/// </summary>
		public List<QuestModel.Param> GetQuestList(AreaModel.Param.Difficulty difficulty)
		{
			switch(difficulty)
			{
				case AreaModel.Param.Difficulty.Normal: return this.quests;
				case AreaModel.Param.Difficulty.Hard: return this.hardQuests;
				case AreaModel.Param.Difficulty.Nightmare: return this.nmQuests;
			}

			return null;
		}

		public List<QuestModel.Param> GetGroupedQuestList(AreaModel.Param.Difficulty difficulty, List<int> groupQuestIds)
		{
			// Null ids or a difficulty with no case gives null, while an id list that matches
			// nothing gives an empty list.
			if(groupQuestIds != null)
			{
				switch(difficulty)
				{
					case AreaModel.Param.Difficulty.Normal: return this.quests.FindAll(q => groupQuestIds.Contains(q.questId));
					case AreaModel.Param.Difficulty.Hard: return this.hardQuests.FindAll(q => groupQuestIds.Contains(q.questId));
					case AreaModel.Param.Difficulty.Nightmare: return this.nmQuests.FindAll(q => groupQuestIds.Contains(q.questId));
				}
			}

			return null;
		}
		
		public List<LocationEventModel.Param> GetLocationListCategorized(int category)
		{
			// Any category below 1, e.g. 0, returns the stored events list itself, while other
			// values build a new filtered list.
			if ( category < 1 )
			{
				return this.events;
			}

			List<LocationEventModel.Param> param = new List<LocationEventModel.Param>();
			for ( int i = 0;i < this.events.Count;i++ )
			{
				if ( this.events[i].category == category )
				{
					param.Add( this.events[i] );
				}
			}

			return param;
		}

		/// <summary>
		/// LoactionIdから場所をグルーピングするグループ名称を取得する。
		/// </summary>
		/// <returns>
		/// 取得出来たらtrue
		/// </returns>
		public bool GetGroupName(int locationId, out string groupName, out string subGroupName)
		{
			groupName = string.Empty;
			subGroupName = string.Empty;

			int groupId = -1;

			// The first grouping entry that contains the location wins, and its groupName becomes
			// subGroupName.
			foreach ( EventGroupingData data in this.groupingData.eventGroupingData )
			{
				if ( data.locationIds.Contains(locationId) == true )
				{
					subGroupName = data.groupName;
					groupId = data.eventListGroupId;
					break;
				}
			}
			
			// false when no entry matched, or when the matched entry's eventListGroupId is itself
			// negative, e.g. -1.
			if ( groupId < 0 )
			{
				return false;
			}

			// The first wrapping entry listing the group id supplies groupName; if none does,
			// groupName stays empty but the method still returns true.
			foreach ( EventWrappingData data in this.groupingData.eventWrappingData )
			{
				if ( data.eventListGroupIds.Contains(groupId) == true )
				{
					groupName = data.wrapName;
					break;
				}
			}
			
			return true;
		}

		/// <summary>
		/// ロケーショングルーピングデータが存在するかどうか返す
		/// </summary>
		/// <returns></returns>
		public bool HasGroupingData()
		{
			return (groupingData == null) == false;
		}
	}
	
	public class EventGroupingData
	{
		public string groupName;
		public int eventListGroupId;
		public List<int> locationIds = new List<int>();
	}

	public class EventWrappingData
	{
		public string wrapName;
		public List<int> eventListGroupIds = new List<int>();
	}

	public class GroupingData
	{
		public List<EventGroupingData> eventGroupingData = new List<EventGroupingData>();
		public List<EventWrappingData> eventWrappingData = new List<EventWrappingData>();
	}

	public Param result = new Param();
}
