using UnityEngine;

/// <summary>
/// Sent for a single skill. The multiple-skill form below sends an array of numbers but has the
/// same crystal fields.
/// </summary>
public class SkillTreeLearnSkillSendParam
{
  //スキル番号
  public int no;		
	// 水晶消費フラグ
  public int useCrystalFlag;
	// 現在の水晶数
  public int nowCrystal;
	// 装備精霊石ID
	public string ucId = string.Empty;
}

public class SkillTreeLearnSkillsSendParam
{
  //スキル番号
  public int[] nos;
	// 水晶消費フラグ
  public int useCrystalFlag;
	// 現在の水晶数
  public int nowCrystal;
	// 装備精霊石ID
	public string ucId = string.Empty;
}

/// <summary>
/// The learn-all form pays with an item ID and count instead of the crystal flag and crystal count.
/// </summary>
public class SkillTreeLearnAllSkillSendParam
{
	//スキル番号
  public int[] nos;
	// アイテムID
  public int itemId;
	// 使用アイテム数
  public int itemNum;
	// 装備精霊石ID
	public string ucId = string.Empty;
}
