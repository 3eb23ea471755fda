/*
 * Weapon-combine model: a request path plus a result carrying money, the weapon list, an exp-up
 * flag and weapons grouped by warehouse.
 */
using System;
using System.Collections.Generic;

public class DeckCombineWeaponModel : BaseModel
{
  // リクエストURL保存用変数
  public static readonly string URL = "ajax/deck/combineweapon";

  [Serializable]
  public class Param
  {
    public int money;

    public List<WeaponModel.Param>              weapons       = new List<WeaponModel.Param>();

	public bool isExpUp = false;

    public List<ParamWarehouseWeapons> warehouseList = new List<ParamWarehouseWeapons>();
  }

  /// <summary>
  /// Each entry ties a warehouse id to its own weapon list, which starts empty.
  /// </summary>
  [Serializable]
  public class ParamWarehouseWeapons
  {
    public int id;
    public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();
  }

  public Param result = new Param();
}
