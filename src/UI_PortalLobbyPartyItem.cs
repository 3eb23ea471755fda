/*
 * Shows a party's extra members as small unit icons beneath the player display the base class sets
 * up. Setup takes every unit param after the first. It rebuilds the icons only when their count or
 * any UcId differs from the previous call. ShowSubMembers destroys the old icons, and GenerateIcon
 * loads one icon per unit into the partySubMembers slot with the same index.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Message;

public class UI_PortalLobbyPartyItem : UI_PortalLobbyPlayerItem
{

	[SerializeField] GameObject[] partySubMembers;

	UI_UnitListItem[] subMembers;
	UnitModel.Param[] prevMembers;

	#region Method

	public override void Setup(CoopManager.ClientInfo info)
	{
		base.Setup(info);

		// ToArray never returns null, so the null test only matters for prevMembers, which is null
		// until the first rebuild.
		var members = info.UnitParams.Skip(1).ToArray();
		if (members != null && prevMembers != null 
		    && members.Length == prevMembers.Length)
		{
			var found = false;
			for (int i = 0; i < members.Length; ++i)
			{
				if (members[i].UcId != prevMembers[i].UcId)
				{
					found = true;
					break ;
				}
			}
			if (!found) return ;
		}
		ShowSubMembers(members);
		prevMembers = members;
	}

	void ShowSubMembers(UnitModel.Param[] units)
	{
		if (subMembers != null)
		{
			foreach (var item in subMembers)
			{
				GameObject.Destroy(item.gameObject);
			}
		}
		subMembers = new UI_UnitListItem[units.Length];
		for (int i = 0; i < units.Length; ++i)
		{
			var param = units[i];
			// Each unit index needs a matching partySubMembers entry to parent its icon to.
			var icon = GenerateIcon(param, partySubMembers[i].transform);
			subMembers [i] = icon;
		}
	}

	UI_UnitListItem GenerateIcon( UnitModel.Param unit, Transform parent)
	{
		var go = Instantiate( Resources.Load( "UI/Prefabs/UI_UnitListItem" ) ) as GameObject;
		go.transform.parent = parent;
		go.transform.localScale = Vector3.one * 0.75f;
		go.transform.localPosition = Vector3.zero;
		var icon = go.GetComponent<UI_UnitListItem>();
		icon.Open( 
		          unit
		          ,UI_UnitListItem.ParamShowType.None			
		          ,false
		          ,false
		          ,false
		          ,false
		          ,false
		          ,false
		          ,(List<UnitModel.Param>)null
		          ,QuestModel.Param.TrialNpcIconType.NORMAL
		          ,false
		          ,0 );
		return icon;
	}

	#endregion
}
