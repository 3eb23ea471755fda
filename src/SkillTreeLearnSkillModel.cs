using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スキルツリー
/// </summary>
public class SkillTreeLearnSkillModel : BaseModel
{
  /// <summary>
  /// パラメータ
  /// </summary>
  public class Param
  {
    /// <summary>
    /// スキルツリー情報リスト
    /// </summary>
    public List<SkillTreeListModel.Skill> skillTree = new List<SkillTreeListModel.Skill>();

    /// <summary>
    /// Another name for skillTree; both return the same list. The single, multiple and learn-all
    /// requests all reply with this Param.
    /// </summary>
    public List<SkillTreeListModel.Skill> skills { get { return skillTree; } }

    /// <summary>
    /// 所持アイテム
    /// </summary>
    public List<ItemModel.Param> items = new List<ItemModel.Param>();

    /// <summary>
    /// 現在スロットにセットされている上位装備（精霊石）
    /// </summary>
    public AdvancedJobItemModel.Param advancedJobItemInfo = new AdvancedJobItemModel.Param();

    /// <summary>
    /// 手持ちのカード情報リスト
    /// </summary>
    public List<CardModel.Param> cards = new List<CardModel.Param>();

    /// <summary>
    /// ユーザーステータス
    /// </summary>
    public UserStatusModel.Param userStatus = new UserStatusModel.Param();

	/// <summary>
	/// 特化欠片変更後のDeckUserCardDetailAPIデータ
	/// </summary>
	public DeckUserCardDetailModel.CardDetail cardDetail = new DeckUserCardDetailModel.CardDetail();

  }

  /// <summary>
  /// URL
  /// </summary>
  public static string URL = "ajax/skilltree/learnskill";
  /// <summary>
  /// URL
  /// </summary>
  public static string URL2 = "ajax/skilltree/learnskills";
  /// <summary>
  /// URL
  /// </summary>
  public static string URLALL = "ajax/skilltree/learnallskills";

  /// <summary>
  /// 受信パラメータ
  /// </summary>
  public Param result = new Param();
}
