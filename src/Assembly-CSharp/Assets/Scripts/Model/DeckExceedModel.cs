/*
 * Exceed model: the result holds the card, items, advanced-job info, skill-tree additions, a
 * rainbow-ticket flag and a present count.
 */
using System;
using System.Collections.Generic;

// カード編成: ユニットのエクシード化確定実行モデルクラス
public class DeckExceedModel : BaseModel
{
  // リクエストURL保存用変数
  public static string URL = "ajax/deck/exceed";

  [Serializable]
  public class Param
  {
    /// <summary>
    /// card and exceedAddParams start as null, unlike items and advanced-job info, so callers must
    /// null-check them.
    /// </summary>
    public CardModel.Param card = null;
    public List<ItemModel.Param> items = new List<ItemModel.Param>();
    public AdvancedJobItemModel.Param advancedJobItemInfo = new AdvancedJobItemModel.Param();
    public List<SkillTreeListModel.ExceedAddParam> exceedAddParams = null;
    public bool isGetRainbowTicket = false;
    public int presentNum = 0;

  }

  public Param result = new Param();
}
