/*
 * Push switch in a group where turning one switch on turns the other valid members off. Setup
 * parses the ids of other group members from the generate variable. On the first update with stage
 * state id 3, those ids are resolved into switch objects, and a default-on switch turns itself on
 * if no member already is. In co-op the room owner runs this logic as ORIGINAL, and MIRROR copies
 * never validate or invalidate through these methods.
 */
using System.Collections.Generic;
using UnityEngine;

public class GroupingPushSwitch : PushSwitch
{
	/// <summary>
	/// Ids of the other group members. The parser excludes this switch's own id, non-positive ids
	/// and duplicates.
	/// </summary>
	private List<int> grpSwIds = new List<int>(5);

	/// <summary>
	/// Resolved group members, filled once by FirstSetting.
	/// </summary>
	private List<GroupingPushSwitch> grpSwList = new List<GroupingPushSwitch>(5);

	private bool isSettingEnd;

	private bool isDefaultOn;

	protected override void Start()
	{
		// Outside co-op, CoopMode keeps its existing value. Inside co-op it is set before
		// base.Start runs.
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		if (isCoop)
		{
			if (Singleton<CoopManager>.I.IsRoomOwner())
			{
				CoopMode = StageObject.CoopModeType.ORIGINAL;
			}
			else
			{
				CoopMode = StageObject.CoopModeType.MIRROR;
			}
		}
		base.Start();
	}

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		InGameManager.PlacementObject placementObject = baseData as InGameManager.PlacementObject;
		if (placementObject == null || placementObject.generateData == null)
		{
			return;
		}
		grpSwList.Clear();
		grpSwIds.Clear();
		string variable = placementObject.generateData.variable;
		if (string.IsNullOrEmpty(variable))
		{
			return;
		}
		// Entries are separated by '|'. A bare "dfon" marks the switch as default-on, and
		// "swIds:a_b_c" lists the group. For example, "dfon|swIds:3_5_3" on object 5 sets
		// isDefaultOn and yields ids [3]: 5 is its own id and the second 3 is a duplicate.
		foreach (string entry in variable.Split('|'))
		{
			string[] array = entry.Split(':');
			if (array == null)
			{
				continue;
			}
			string key = array[0];
			if (array.Length < 2)
			{
				if (key == "dfon")
				{
					isDefaultOn = true;
				}
				continue;
			}
			string value = array[1];
			if (key != "swIds" || string.IsNullOrEmpty(value))
			{
				continue;
			}
			string[] ids = value.Split('_');
			int result = -1;
			for (int j = 0; j < ids.Length; j++)
			{
				if (int.TryParse(ids[j], out result) && result > 0 && result != objectId && grpSwIds != null && !grpSwIds.Contains(result))
				{
					grpSwIds.Add(result);
				}
			}
		}
	}

	protected override void UpdateSwitchState()
	{
		// isSettingEnd limits FirstSetting to the first update where the stage state id is 3.
		if (!isSettingEnd && Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.StateContext != null && Singleton<StageManager>.I.StateContext.CurrentState != null && Singleton<StageManager>.I.StateContext.CurrentState.GetID() == 3)
		{
			FirstSetting();
			isSettingEnd = true;
		}
		RemoveUserListFromIgnoreCharacter();
	}

	protected void FirstSetting()
	{
		grpSwList = GetGroupSwitchList();
		if (CoopMode != StageObject.CoopModeType.MIRROR)
		{
			bool flag = false;
			if (grpSwList != null)
			{
				for (int i = 0; i < grpSwList.Count; i++)
				{
					if (grpSwList[i] != null && grpSwList[i].IsValid)
					{
						flag = true;
					}
				}
			}
			// If another member is already on, this switch's default-on setting is ignored.
			if (isDefaultOn && !flag)
			{
				IsValid = true;
				ValidateAndOtherInvaid();
			}
		}
	}

	/// <summary>
	/// Turns this switch on and turns off every other group member that is currently valid. On a
	/// mirror it does nothing.
	/// </summary>
	public void ValidateAndOtherInvaid()
	{
		if (CoopMode != StageObject.CoopModeType.MIRROR)
		{
			Validate();
			if (grpSwList != null && grpSwList.Count > 0)
			{
				for (int i = 0; i < grpSwList.Count; i++)
				{
					GroupingPushSwitch groupingPushSwitch = grpSwList[i];
					if (groupingPushSwitch != null && groupingPushSwitch.objectId != objectId && groupingPushSwitch.IsValid)
					{
						groupingPushSwitch.InvalidateByOtherSwitch();
					}
				}
			}
		}
	}

	public void InvalidateByOtherSwitch()
	{
		if (CoopMode != StageObject.CoopModeType.MIRROR)
		{
			Invalidate();
		}
	}

	protected override void OnAddUserValidList()
	{
		base.OnAddUserValidList();
		// A user pressing the switch runs the same exclusive turn-on.
		ValidateAndOtherInvaid();
	}

	protected List<GroupingPushSwitch> GetGroupSwitchList()
	{
		List<GroupingPushSwitch> list = new List<GroupingPushSwitch>();
		if (grpSwIds != null && grpSwIds.Count > 0)
		{
			for (int i = 0; i < grpSwIds.Count; i++)
			{
				int num = grpSwIds[i];
				if (num <= 0 || num == objectId)
				{
					continue;
				}
				// One id can map to several switches. Only GroupingPushSwitch instances are kept,
				// and each only once.
				List<SwitchBase> switchs = Singleton<StageManager>.I.GetSwitchs(num);
				for (int j = 0; j < switchs.Count; j++)
				{
					GroupingPushSwitch groupingPushSwitch = switchs[j] as GroupingPushSwitch;
					if (groupingPushSwitch != null && !list.Contains(groupingPushSwitch))
					{
						list.Add(groupingPushSwitch);
					}
				}
			}
		}
		return list;
	}
}
