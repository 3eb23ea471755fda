/*
 * Card sell model; its Param extends DeckAllListModel.Param, adding sell and money to the full
 * lists.
 */
using System;

// カード編成: カード売却実行モデルクラス
public class DeckSellCardModel : BaseModel
{
  // リクエストURL保存用変数
  public static string URL = "ajax/deck/sellcard";

  [Serializable]
  public class Param : DeckAllListModel.Param
  {
    public int sell;
    public int money;
  }

  public Param result = new Param();
}
