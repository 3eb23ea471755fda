/*
 * Response model for running a weapon gacha through the standard, ticket or catora endpoint. It
 * returns the new crystal total, the weapons and items obtained, present counts and the gacha
 * info.
 */
using System;
using System.Collections.Generic;

public class GachaWeaponExeModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public int crystal = -1;

		public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();

		public int gachaEndFlag = 1;

		public List<ItemModel.Param> userItemList = new List<ItemModel.Param>();

		public List<ItemModel.Param> items;

		public int presentNum;

		public int presentCnt;

		public GachaWeaponInfoModel.Param.Info gachaMaster;

		public CampaignGachaInfo campaignGachaInfo;

		public bool EnableRetry
		{
			get
			{
				// True for any nonzero flag. The default of 1 keeps retry enabled until the
				// response sets 0.
				return gachaEndFlag != 0;
			}
		}
	}

	public static readonly string URL = "ajax/gacha/weaponexe";

	public static readonly string URL_TICKET = "ajax/ticket-gacha/weaponexe";

	public static readonly string URL_catora = "ajax/catoragacha/weaponexe";

	public Param result = new Param();
}
