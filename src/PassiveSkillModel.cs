/*
 * Passive skill group and subgroup master data, with its data path held in path. Param keeps both
 * lists. It looks groups and subgroups up by id, and returns the subgroups of one group as a slice
 * of the subgroup list. PassiveSkillGroup holds static checks for valid and demerit group ids and
 * builds icon names.
 */
using System.Collections.Generic;

public class PassiveSkillModel : BaseModel
{
	public Param result;

	public static string path = "Data/PassiveSkillGroup.bytes";

	public class PassiveSkillGroup
	{
		private const int InvalidGroupId = 0;
		/// <summary>
		/// A group id of 99 counts as the demerit group.
		/// </summary>
		private const int DemeritGroupId = 99;

		public int groupId;
		public string name;

		public static bool IsDemerit(int groupId)
		{
			return groupId == DemeritGroupId;
		}
		public static bool IsValid(int groupId)
		{
			// Only ids above 0 are valid, so 0 and any negative id fail.
			return InvalidGroupId < groupId;
		}
		public string GetIconPath()
		{
			return GetIconPath(this.groupId);
		}
		public static string GetIconPath(int id)
		{
			// No padding: id 3 gives "icn_group_3".
			return string.Format("icn_group_{0}", id);
		}
	}
	public class PassiveSkillSubGroup
	{
		public int groupId;
		public int subGroupId;
		public string name;
	}
	public class Param
	{
		private bool _initialized;
		/// <summary>
		/// Wraps _initialized. None of the code here sets it, so whatever sets it lives outside
		/// this class.
		/// </summary>
		public bool initilaized
		{
			get
			{
				return _initialized;
			}
			set
			{
				_initialized = value;
			}
		}

		public List<PassiveSkillGroup> passiveSkillGroupMasterArr = new List<PassiveSkillGroup>();

		public List<PassiveSkillSubGroup> passiveSkillSubGroupMasterArr = new List<PassiveSkillSubGroup>();

		public PassiveSkillGroup GetGroupData(int groupId)
		{
			// List.Find returns the first group with that id, or null when none matches.
			return this.passiveSkillGroupMasterArr.Find(group => group.groupId == groupId);
		}

		public PassiveSkillSubGroup GetSubGroupData(int subGroupId)
		{
			// Looks up by subGroupId only, so if two groups share a subGroupId the first one in
			// list order wins.
			return this.passiveSkillSubGroupMasterArr.Find(subGroup => subGroup.subGroupId == subGroupId);
		}

		/// <summary>
		/// 当該グループIDのサブグループ配列を返す
		/// </summary>
		public PassiveSkillSubGroup[] GetSubGroupArr(int groupId)
		{
			// The whole span from the first to the last matching entry is returned, so the group's
			// subgroups must be stored next to each other. Example: groupIds [1,1,2,2,2,3] with
			// groupId 2 give first 2 and last 4, so 3 entries are copied.
			int first = this.passiveSkillSubGroupMasterArr.FindIndex(g => g.groupId == groupId);
			int last = this.passiveSkillSubGroupMasterArr.FindLastIndex(g => g.groupId == groupId);
			// When no entry matches, first is -1 and an empty array is returned. Without this
			// check GetRange would receive -1.
			if (first < 0)
			{
				return new PassiveSkillSubGroup[0];
			}

			PassiveSkillSubGroup[] subGroupArr = this.passiveSkillSubGroupMasterArr.GetRange(first, last - first + 1).ToArray();

			return subGroupArr;
		}

		/// <summary>
		/// サブグループの総数を返す
		/// </summary>
		public int GetAllSubGroupCount()
		{
			return this.passiveSkillSubGroupMasterArr.Count;
		}

		/// <summary>
		/// 全サブグループの番号一覧をリストで返す
		/// </summary>
		public List<int> GetAllSubGroupIds()
		{
			// Copies the ids in list order and keeps duplicates.
			List<int> idList = new List<int>();
			for (int i = 0; i < this.passiveSkillSubGroupMasterArr.Count; ++i)
			{
				idList.Add(this.passiveSkillSubGroupMasterArr[i].subGroupId);
			}
			return idList;
		}
	}
}
