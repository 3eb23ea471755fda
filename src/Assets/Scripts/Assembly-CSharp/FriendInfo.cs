/*
 * Holds one friend's profile, equipment and social flags, and assembles them into a
 * UnitModel.Param through Unit. Integer flags from the server are exposed as booleans, and each is
 * true only for a specific value. Unit rebuilds its result from the separate card, weapon,
 * accessory and fragment fields on every read.
 */
using System.Collections.Generic;

public class FriendInfo
{
	public HelperUserInfo userInfo = new HelperUserInfo();

	public UserStatusModel.Param userStatus = new UserStatusModel.Param();

	public UnitModel.Param equipment = new UnitModel.Param();

	public CardModel.Param card = new CardModel.Param();

	public WeaponModel.Param weapon = new WeaponModel.Param();

	public bool following;

	public bool follower;

	public int fls;

	public AccessoryModel.Param accessory;

	public AccessoryModel.Param accessory2;

	public AccessoryModel.Param accessory3;

	public AccessoryModel.Param accessory4;

	public AccessoryModel.Param accessory5;

	public EmblemModel.Info emblem;

	public List<ExBoardModel.Param> fragments = new List<ExBoardModel.Param>();

	public UnitExBoardModel exboard = new UnitExBoardModel();

	public int noReadNum;

	public int nobodyState;

	public bool isPermitted = true;

	public string prohibitMessage = string.Empty;

	public int favorite;

	public int isSpoileCard;

	public bool ForceLeaderSkill
	{
		get
		{
			// True only when fls is exactly 1.
			return fls == 1;
		}
	}

	/// <summary>
	/// Keeps slots in order 1 to 5 and drops empty ones, meaning null or aId -1. If all five are
	/// empty, the result is an empty list.
	/// </summary>
	public List<AccessoryModel.Param> CreateAccessoryList()
	{
		List<AccessoryModel.Param> list = new List<AccessoryModel.Param>
		{
			accessory,
			accessory2,
			accessory3,
			accessory4,
			accessory5
		};
		list.RemoveAll((AccessoryModel.Param m) => m == null || m.aId == -1);
		return list;
	}

	/// <summary>
	/// Linear search that returns the first fragment whose ufId string equals ufid. Returns null
	/// when nothing matches or fragments is null.
	/// </summary>
	public ExBoardModel.Param GetExBoard(string ufid)
	{
		if (fragments != null)
		{
			foreach (ExBoardModel.Param fragment in fragments)
			{
				if (fragment.ufId == ufid)
				{
					return fragment;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Each read changes and returns the same equipment object. A missing card or weapon, or one
	/// with an id of 0 or less, is replaced by the card or weapon field. Accessories are rebuilt on
	/// each read, and every ex-board slot is filled by looking up the card's equipped id in
	/// fragments.
	/// </summary>
	public UnitModel.Param Unit
	{
		get
		{
			if (equipment.Card == null || equipment.Card.UcId <= 0)
			{
				equipment.Card = card;
			}
			if (equipment.Weapon == null || equipment.Weapon.UwId <= 0)
			{
				equipment.Weapon = weapon;
			}
			equipment.Accessories = CreateAccessoryList();
			if (equipment.Card != null)
			{
				for (int i = 0; i < UnitExBoardModel.SlotNum; i++)
				{
					ExBoardModel.Param exBoard = GetExBoard(equipment.Card.GetEquipExBoardId(i).ToString());
					equipment.ExBoard.SetExBoard(i, exBoard);
				}
			}
			return equipment;
		}
		set
		{
			equipment = value;
		}
	}

	public bool IsPermitted
	{
		get
		{
			return isPermitted;
		}
	}

	public bool IsFollowMutual
	{
		get
		{
			return following && follower;
		}
	}

	public bool IsNobody
	{
		get
		{
			return nobodyState != 0;
		}
	}

	public bool IsFavorite
	{
		get
		{
			return favorite == 1;
		}
		set
		{
			// Stores 1 or 0, so reading IsFavorite gives back the value that was set.
			favorite = ((!value) ? 0 : 1);
		}
	}

	public bool IsSpoileCard
	{
		get
		{
			return isSpoileCard == 1;
		}
	}

	public bool isHelper
	{
		get
		{
			// HelperUserInfo defaults type to 1, so a newly built FriendInfo reports true here.
			return userInfo.type == 1;
		}
	}
}
