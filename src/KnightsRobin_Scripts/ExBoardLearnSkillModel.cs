/*
 * Describes the skill-learning exchange for EX boards: three endpoint paths, one shared response
 * holding updated fragments, items and user status, and three send shapes.
 */
using System.Collections.Generic;

/// <summary>
/// スキル学習
/// </summary>
public class ExBoardLearnSkillModel : BaseModel
{
	/// <summary>
	/// 受信
	/// </summary>
	public class Param
	{
		public List<ExBoardModel.Param> fragments = new List<ExBoardModel.Param>();
		public List<ItemModel.Param> afterItems = new List<ItemModel.Param>();
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
	}
	
	public static string URL = "ajax/fragment/learnskill";
	public static string URL2 = "ajax/fragment/learnskills";
	public static string URL_ALL = "ajax/fragment/learnskillall";
	
	public Param result = new Param();
}

/// <summary>
/// スキル学習：送信
/// </summary>
public class ExBoardLearnSkillSendParam
{
	public string ufId = string.Empty;
	public int no;
	public int useCrystalFlag;
	public int nowCrystal;
	
	public ExBoardLearnSkillSendParam() {}
}

/// <summary>
/// スキル学習：送信
/// </summary>
public class ExBoardLearnSkillsSendParam
{
	public string ufId = string.Empty;
	/// <summary>
	/// Unlike ExBoardLearnSkillSendParam, which carries a single no, this carries an array nos for
	/// several entries; nos stays null until assigned.
	/// </summary>
	public int[] nos;
	public int useCrystalFlag;
	public int nowCrystal;
	
	public ExBoardLearnSkillsSendParam() {}
}

/// <summary>
/// スキル学習：送信
/// </summary>
public class ExBoardLearnSkillAllSendParam
{
	public string ufId = string.Empty;

	public int[] nos;
	/// <summary>
	/// Here an item type takes the place of the crystal flag and crystal count used by the other
	/// two send shapes.
	/// </summary>
	public int useItemType;
	
	public ExBoardLearnSkillAllSendParam() {}
}
