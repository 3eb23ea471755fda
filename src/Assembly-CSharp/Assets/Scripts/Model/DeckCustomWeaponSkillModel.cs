/*
 * Weapon-skill customize model: a request path plus a result with weapons, items, advanced-job
 * item info and money, all non-null from construction.
 */
using System.Collections.Generic;
using System;

// カード編成: 武器スキルカスタマイズ実行モデルクラス
public class DeckCustomWeaponSkillModel : BaseModel
{
  // リクエストURL保存用変数
  public static string URL = "ajax/deck/execombineskill";

  [Serializable]
  public class Param
  {
    public List<WeaponModel.Param>             weapons             = new List<WeaponModel.Param>();
    public List<ItemModel.Param>               items               = new List<ItemModel.Param>();
    public AdvancedJobItemModel.Param          advancedJobItemInfo = new AdvancedJobItemModel.Param();
    public int money;
  }

  public Param result = new Param();
}
