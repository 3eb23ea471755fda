/*
 * Compo data model; NextLevelParam holds a weapon's level, cost and atk/def/hit/agi values and is
 * reused by the list model.
 */
using System;

public class DeckGetCompoWeaponDataModel : BaseModel
{
  // リクエストURL保存用変数
  public static string URL = "ajax/deck/getcompoweapondata";

  public class Param
  {
    public NextLevelParam compoWeapon;
  }

  [Serializable]
  public class NextLevelParam
  {
    public int wId;
    public int level;
    public int cMoney;
    public int atk;
    public int def;
    public int hit;
    public int agi;
  }

  public Param result = new Param();
}
