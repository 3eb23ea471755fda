/*
 * Extends the location data with event-specific fields: advertising and banner images, lock and
 * difficulty flags, and a list of groups that each own a set of quest ids. Integer flags count as
 * set only when they equal 1. The status fields inherited from LocationModel.Param are cast to
 * QuestModel.Param.Status. Group helpers search groupInfoList by group id or by position, and
 * CountOpenEventLocationGroup checks it against a quest list. Asset names become fixed texture or
 * prefab paths without any check for empty names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// ロケーションイベント情報
public class LocationEventModel : BaseModel
{
	public class GroupInfo
	{
		public string bgImg;
		public int id;
		public string locationBgm;

		public List<int> questIds = new List<int>();
	}

	[Serializable]
	public class Param : LocationModel.Param
	{
		public string advertiseImg;
		public PresentModel.Param dungeonReward;
		public int enable;
		/// <summary>
		/// Reads areaId from the LocationModel.Param base class.
		/// </summary>
		public int GetAreaId { get { return areaId; } }

		public string eventGroupAsset;
		public string GetEventGroupAssetPath { get { return string.Format("Event/Group/{0}.prefab", eventGroupAsset); } }

		public string HardAssetPath { get { return string.Format("TexturesDL/Event/Tab/{0}.png", hardTabAssetName); } }
		public string hardTabAssetName;
		/// <summary>
		/// True once groupInfoList holds at least one group.
		/// </summary>
		public bool HasGroupInfo { get { return groupInfoList.Count > 0; } }

		public int hasHardMode;
		public bool HasHardMode { get { return hasHardMode == 1; } }

		public int hasNightmareMode;
		public bool HasNightmareMode { get { return hasNightmareMode == 1; } }


		/// <summary>
		/// A real bool, unlike the integer flags next to it.
		/// </summary>
		public bool isBeginningOpenGroup;


		public int isDungeon;
		public bool IsDungeon { get { return isDungeon == 1; } }

		public int isLockedEvent;
		public bool IsLockedEvent { get { return isLockedEvent == 1; } }

		public int isLockHard;
		public bool IsLockHard { get { return isLockHard == 1; } }

		public int isLockNightmare;
		public bool IsLockNightmare { get { return isLockNightmare == 1; } }

		public string limitTimeInfo;
		public string lockDescription;
		public string lockText;
		public string message;
		public int rankPriority;
		public bool recommendUpdate;
		public int restTime;
		public string stampAsset;

		// クエストが1つでも開放されているグループの数
		public int CountOpenEventLocationGroup(List<QuestModel.Param> quests)
		{
			int count = 0;
			foreach (var group in groupInfoList)
			{
				// A group counts when any quest in the list has a questId among the group's
				// questIds. E.g. groups {1,2} and {3} with quests 2 and 5 give 1. A null quest
				// list gives 0.
				if (quests != null && quests.Exists(q => group.questIds.Contains(q.questId))) count++;
			}
			return count;
		}

		public static string GetAdvertiseImgPath(string name) { return string.Format("TexturesDL/Event/Advertise/{0}.png", name); }
		public static string GetAdvertiseNotFoundImgPath() { return GetAdvertiseImgPath("notfound"); }

		public int areaLocationStatus;
		public QuestModel.Param.Status GetAreaLocationStatus() { return (QuestModel.Param.Status)areaLocationStatus; }

		public string bannerImg;
		public string GetBannerImgPath() { return string.Format("TexturesDL/Event/Banner/{0}.png", bannerImg); }

		public static string GetExclusiveImgPath(string name) { return string.Format("TexturesDL/Event/Exclusive/{0}.png", name); }

		public int GetGroupIndex(int groupId)
		{
			int index = groupInfoList.FindIndex(g => g.id == groupId);
			// An unknown groupId falls back to 0, so it cannot be told apart from the first group.
			return index < 0 ? 0 : index;
		}

		public List<LocationEventModel.GroupInfo> groupInfoList = new List<LocationEventModel.GroupInfo>();
		/// <summary>
		/// An out-of-range index returns null instead of throwing.
		/// </summary>
		public LocationEventModel.GroupInfo GetGroupInfo(int index) { return (index >= 0 && index < groupInfoList.Count) ? groupInfoList[index] : null; }

		public List<int> GetGroupQuestIds(int groupId)
		{
			var info = groupInfoList.Find(g => g.id == groupId);
			// Returns the group's own list, so edits to it change the model; an unknown id gets a
			// new empty list instead.
			return info == null ? new List<int>() : info.questIds;
		}

		public string GetStampPath() { return string.Format("TexturesDL/Event/Stamp/{0}.png", stampAsset); }

		public QuestModel.Param.Status GetStatus() { return (QuestModel.Param.Status)status; }

		/// <summary>
		/// Casts the inherited status code and compares it with New.
		/// </summary>
		public bool IsStatusNew() { return GetStatus() == QuestModel.Param.Status.New; }
		public class DungeonReward
		{
			public int id;
			public int rarity;
			public UI_PresentIcon.IconInfo.Type type;
		}
	}
}
