/*
 * Compo data list model; compoWeapons has no initializer and stays null until it is assigned.
 */
using System.Collections.Generic;

public class DeckGetCompoWeaponDataListModel : BaseModel
{
  // リクエストURL保存用変数
  public static string URL = "ajax/deck/getcompoweapondatalist";

  public class Param
  {
    public List<DeckGetCompoWeaponDataModel.NextLevelParam> compoWeapons;
  }

  public Param result = new Param();
}
