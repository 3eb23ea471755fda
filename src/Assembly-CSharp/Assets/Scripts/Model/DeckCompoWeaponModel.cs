/*
 * Weapon compo model whose result carries money and one weapon, both present from construction.
 */
using System;

public class DeckCompoWeaponModel : BaseModel
{
  // リクエストURL保存用変数
  public static string URL = "ajax/deck/compoweapon";

  [Serializable]
  public class Param
  {
    public int money;
    public WeaponModel.Param weapon = new WeaponModel.Param();
  }

  public Param result = new Param();
}
