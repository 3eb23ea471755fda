using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// スキルツリー
/// </summary>
public partial class SkillTreeListModel : BaseModel
{
  /// <summary>
  /// パラメータ
  /// </summary>
  [System.Serializable]
  public class Param
  {
    /// <summary>
    /// 解放しない運用用フラグ
    /// </summary>
    public bool isAllSkillsOpen = false;

    /// <summary>
    /// 特化ボード
    /// </summary>
    public int exBoardState = 0;

    /// <summary>
    /// 特化進化チュートリアルフラグ
    /// </summary>
    public int exBoardTutorial = 0;

    /// <summary>
    /// スキルツリー情報リスト
    /// </summary>
    public List<Skill> skillTree = new List<Skill>();

    /// <summary>
    /// Alias of skillTree with only a getter; both names read the same list, so assigning skillTree
    /// also changes skills.
    /// </summary>
    public List<Skill> skills { get { return skillTree; } }

   /// <summary>
   /// 特化進化オープンフラグ
   /// </summary>
   public int openExBoard = 0;

	/// <summary>
	/// DeckUserCardDetailModelからコピーしたモデル
	/// </summary>
	public DeckUserCardDetailModel.CardDetail cardDetail = new DeckUserCardDetailModel.CardDetail();

  //特化騎士
  public List<ExceedCost> exceedCost = new List<ExceedCost>();  //リスト
  public ExceedAddParam exceedAddParam = new ExceedAddParam();  //加算用
  public List<ExceedAddParam> exceedAddParams = new List<ExceedAddParam>();     //9連チェックした時に上書き用

  public bool canGetRainbowTicket = false;        //レインボー召喚券が受け取れるかチェック用
  public bool canLvMaxWithoutAwake = false;       //覚醒無しでLVマックスにできるかチェック用
	public bool canUseAllSkillOpenItem = true;
	public int allSkillOpenItemId = 1400000;
	public string allSkillOpenItemHelpUrl = string.Empty;
  public string exBoardNotOpenMsg = string.Empty; //特化進化開放メッセージ
	public List<CardModel.Param> afterCards = new List<CardModel.Param>();
	public List<ExBoardModel.Param> afterFragments = new List<ExBoardModel.Param>();
  }

  /// <summary>
  /// スキル情報
  /// </summary>
  [System.Serializable]
  public class Skill
  {
    /// <summary>
    /// 習得状態
    /// </summary>
    public enum LearnStatusIndex
    {
      /// <summary>
      /// 未取得
      /// </summary>
      Lock,
      /// <summary>
      /// 解除できるが未解除の状態
      /// </summary>
      Learnable,
      /// <summary>
      /// 解除済み
      /// </summary>
      Learned
    }

    /// <summary>
    /// スキルNO
    /// </summary>
    public int no;

    /// <summary>
    /// 習得状況
    /// </summary>
    public int learnStatus;

    /// <summary>
    /// Unchecked cast over learnStatus: Lock is 0, Learnable 1, Learned 2. Any other stored number
    /// gives an unnamed value that IsLearned treats as not learned.
    /// </summary>
    public LearnStatusIndex LearnStatus 
    {
      get { return (LearnStatusIndex)learnStatus; }
      set { learnStatus = (int)value; }
    }

    /// <summary>
    /// 解除情報
    /// </summary>
    [System.Serializable]
    public class LearnCost
    {
      /// <summary>
      /// 必要水晶(コスト)
      /// </summary>
      public int crystalNum;
      /// <summary>
      /// ソウル（暗黒騎士のみ)
      /// </summary>
      public int soul;

      /// <summary>
      /// 必要アイテムリスト
      /// </summary>
      public List<ItemModel.Param> itemCost = new List<ItemModel.Param>();

			/// <summary>
			/// Alias of itemCost with only a getter; both names refer to the same list.
			/// </summary>
			public List<ItemModel.Param> items
			{
				get { return itemCost; }
			}
    }

    /// <summary>
    /// 解除情報
    /// </summary>
    public LearnCost learnCost = new LearnCost();

    /// <summary>
    /// スキル種別（通常, ATK...）
    /// </summary>
    public int type;

    /// <summary>
    /// スキル種別名
    /// </summary>
    public string typeName;

    /// <summary>
    /// 効果タイプ
    /// </summary>
    public int effectType;

    /// <summary>
    /// エフェクトタイプ名
    /// </summary>
    public string effectTypeName;

    /// <summary>
    /// パワーなど効果
    /// </summary>
    public int baseVal;

    /// <summary>
    /// X座標
    /// </summary>
    public int posX;

    /// <summary>
    /// Z座標
    /// </summary>
    public int posZ;

    /// <summary>
    /// 座標
    /// </summary>
    public Vector3 pos { get { return new Vector3(posX, posZ, 0); } }

    /// <summary>
    /// 前提条件
    /// </summary>
    public int prevNo;

    /// <summary>
    /// 習得状態を返す
    /// </summary>
    public bool IsLearned()
    {
      // Learnable also returns false; only Learned counts.
      return LearnStatus == LearnStatusIndex.Learned;
    }
  }

  /// <summary>
  /// 上位ジョブ専用のジョブ特化強化案内用のデータ
  /// </summary>
  [System.Serializable]
  public class ExceedCost
  {
    /// <summary>型種別
    /// 0 : ステータスアップ型
    /// 1 : 薬草
    /// 2 : 追加スキル
    /// </summary>
    public int exceedType;  
    public int iId;               //アイテムマスタID
    public string name;           //アイテム名
    public int num;               //所持数
    public string timeInfo = string.Empty;  //期間限定アイテムの有効時間等
  }
  
  /// <summary>
  /// ジョブ特化加算用データ
  /// </summary>
  [System.Serializable]
  public class ExceedAddParam
  {
    public int hp;
    public int sp;
    public int atk;
    public int def;
    public int hit;
    public int agi;
    public int accessoryNum;      //追加アビリティ0個 ~ 3個
  }

  /// <summary>
  /// URL
  /// </summary>
  public static string URL = "ajax/skilltree/list";

  /// <summary>
  /// 受信パラメータ
  /// </summary>
  public Param result = new Param();
}
