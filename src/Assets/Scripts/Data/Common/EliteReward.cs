/// <summary>
/// Holds one elite-ranking reward as it arrives from the server and presents it through
/// IPresentItemInfo, so it can be shown like any other present item. The kind-specific id
/// properties (fId, cId, wId, iId, aId) return id only when PresentType matches their kind, and -1
/// otherwise. For example, type Card with id 42 gives cId 42 and wId -1. Members with no backing
/// data return string.Empty or -1.
/// </summary>
public class EliteReward : IPresentItemInfo
{
	public int type;

	public int id;

	public int num;

	public int target;

	public int rarity;

	public string name = string.Empty;

	public ulong Id
	{
		get
		{
			// Goes through long before ulong, so a negative id wraps to a very large ulong instead
			// of failing.
			return (ulong)((long)this.id);
		}
	}

	public PresentModel.Param.TypeIndex PresentType
	{
		get
		{
			return (PresentModel.Param.TypeIndex)this.type;
		}
	}

	public int Num
	{
		get
		{
			return this.num;
		}
	}

	public int fId
	{
		get
		{
			if (this.PresentType == PresentModel.Param.TypeIndex.ExBoard) {
				return this.id;
			}
			return -1;
		}
	}

	public int cId
	{
		get
		{
			if (this.PresentType == PresentModel.Param.TypeIndex.Card) {
				return this.id;
			}
			return -1;
		}
	}

	public int wId
	{
		get
		{
			if (this.PresentType == PresentModel.Param.TypeIndex.Weapon) {
				return this.id;
			}
			return -1;
		}
	}

	public int iId
	{
		get
		{
			if (this.PresentType == PresentModel.Param.TypeIndex.Item) {
				return this.id;
			}
			return -1;
		}
	}

	public int aId
	{
		get
		{
			if (this.PresentType == PresentModel.Param.TypeIndex.Accessory) {
				return this.id;
			}
			return -1;
		}
	}

	public string buildingModelId
	{
		get
		{
			return string.Empty;
		}
	}

	public string exboardModelId
	{
		get
		{
			return string.Empty;
		}
	}

	public int Level
	{
		get
		{
			return -1;
		}
	}

	public int sId
	{
		get
		{
			return -1;
		}
	}

	public int Rarity
	{
		get
		{
			return this.rarity;
		}
	}

	public string StampImg
	{
		get
		{
			return string.Empty;
		}
	}

	public string StampName
	{
		get
		{
			return string.Empty;
		}
	}

	public int AdvancedJobItemId
	{
		get
		{
			return -1;
		}
	}
}
