/*
 * Describes the reply to the present receive endpoint at URL. result carries the updated owned
 * cards, weapons, accessories, fragments, units and user status. It also carries the items and
 * jewels that were converted on receipt, and the number of presents taken.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// プレゼント受け取り
public class PresentReceiveModel : BaseModel
{
	// 上限を超えて変換されたアイテム
	public class ConvertInfo
	{
		public string fromItemName;
		public string toItemName;
	}
	public static string URL = "ajax/present/receive";

	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public UserStatusModel.AddParameter addParameter;
		/// <summary>
		/// Holds one entry per item that was turned into another because a limit was reached. The
		/// list starts empty.
		/// </summary>
		public List<PresentReceiveModel.ConvertInfo> convertItem = new List<PresentReceiveModel.ConvertInfo>();
		public List<ConvertJewelModel.Param> convertJewel = new List<ConvertJewelModel.Param>();
		public BaseModel.FooterData footerData;
		/// <summary>
		/// A count of presents handled by this receive request.
		/// </summary>
		public int receivePresentNum;
		public List<UnitModel.Param> units = new List<UnitModel.Param>();
		public List<AccessoryModel.Param> userAccessories = new List<AccessoryModel.Param>();
		public List<CardModel.Param> userCards = new List<CardModel.Param>();
		public List<ExBoardModel.Param> userFragments = new List<ExBoardModel.Param>();
		public UserStatusModel.Param userStatus;
		public List<WeaponModel.Param> userWeapons = new List<WeaponModel.Param>();
	}
}
