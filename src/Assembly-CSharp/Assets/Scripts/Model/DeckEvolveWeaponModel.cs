/*
 * Weapon evolve model: the result holds items, advanced-job info, the evolved weapon, money and
 * achievements.
 */
using System;
using System.Collections.Generic;

public class DeckEvolveWeaponModel : BaseModel
{
  // リクエストURL保存用変数
  public static string URL = "ajax/deck/evolveweapon";

  [Serializable]
  public class Param
  {
	public List<ItemModel.Param>              items               = new List<ItemModel.Param>();
	public AdvancedJobItemModel.Param         advancedJobItemInfo = new AdvancedJobItemModel.Param();
    public WeaponModel.Param                  weapon              = new WeaponModel.Param();
    public int money;
	/// <summary>
	/// Starts as an empty list, so reading it without an assignment sees no achievements rather
	/// than null.
	/// </summary>
	public List<AchievementModel.Param> achievements = new List<AchievementModel.Param>();
  }

  public Param result = new Param();
}
