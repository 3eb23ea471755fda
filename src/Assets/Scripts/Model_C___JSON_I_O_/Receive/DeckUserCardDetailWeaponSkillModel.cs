/*
 * Response for a card's detail together with its weapon skills. The card part reuses
 * DeckUserCardDetailModel.CardDetail. WeaponDetail lays out four weapon-skill slots as parallel
 * numbered fields, each with an id, a category, a description, an SP cost, a range, cancel,
 * recast, hit and target values.
 */
using System;

public class DeckUserCardDetailWeaponSkillModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public DeckUserCardDetailModel.CardDetail cardDetail = new DeckUserCardDetailModel.CardDetail();

		public DeckUserCardDetailWeaponSkillModel.WeaponDetail weaponDetail = new DeckUserCardDetailWeaponSkillModel.WeaponDetail();
	}

	[Serializable]
	public class WeaponDetail
	{
		public int wsId1;

		/// <summary>
		/// Category -1 is the default for a slot the server does not fill; the same default applies
		/// to categories 2 to 4.
		/// </summary>
		public int wsCategory1 = -1;

		public int wsSubcategory1;

		public string wsDesc1 = string.Empty;

		public int wsSp1;

		public int wsSpType1;

		/// <summary>
		/// Range is a float, while the other numeric values in each slot are ints.
		/// </summary>
		public float wsRange1;

		public int wsCancel1;

		public int wsRecast1;

		public int wsHitFlg1;

		public int wsTarget1;

		public int wsId2;

		public int wsCategory2 = -1;

		public int wsSubcategory2;

		public string wsDesc2 = string.Empty;

		public int wsSp2;

		public int wsSpType2;

		public float wsRange2;

		public int wsCancel2;

		public int wsRecast2;

		public int wsHitFlg2;

		public int wsTarget2;

		public int wsId3;

		public int wsCategory3 = -1;

		public int wsSubcategory3;

		public string wsDesc3 = string.Empty;

		public int wsSp3;

		public int wsSpType3;

		public float wsRange3;

		public int wsCancel3;

		public int wsRecast3;

		public int wsHitFlg3;

		public int wsTarget3;

		public int wsId4;

		public int wsCategory4 = -1;

		public int wsSubcategory4;

		public string wsDesc4 = string.Empty;

		public int wsSp4;

		public int wsSpType4;

		public float wsRange4;

		public int wsCancel4;

		public int wsRecast4;

		public int wsHitFlg4;

		public int wsTarget4;
	}

	public DeckUserCardDetailWeaponSkillModel.Param result = new DeckUserCardDetailWeaponSkillModel.Param();

	public static string URL = "ajax/deck/usercarddetailweaponskill";
}
