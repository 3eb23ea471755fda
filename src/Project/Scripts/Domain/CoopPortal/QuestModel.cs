/*
 * Wraps one coop quest record for the portal, exposing its IDs, difficulty, talk event and
 * campaign icon, and answering the new, cleared and restriction checks. Location lookups go
 * through the owning ModelManager using the record's listId. ToGlobalQuest turns the record into a
 * global QuestModel.Param and also stores it as GlobalDataManager's current quest.
 * CreateFromGlobalData goes the other way and builds a portal quest from a global param, so a
 * quest can pass in both directions between the two representations.
 */
using System;
namespace CoopPortal
{
  #region Models

  // クエストModelクラス
  public class QuestModel : ModelBase
  {
    // ローカル参照定数
    public const int DefaultQuestId = -1;
    public const int DefaultCampaignIconId = -1;

    public int QuestId { get { return m_QuestData.questId; } }
    public int LocationId { get { return m_QuestData.listId; } }
    public int Difficulty { get { return m_QuestData.difficulty; } }
    public CoopQuestModel.Quest Param { get { return m_QuestData; } }
    /// <summary>
    /// A quest counts as a talk quest only when the record flags it and also names a talk event; a
    /// flagged quest with an empty event name gives false.
    /// </summary>
    public bool IsTalk { get { return m_QuestData.IsTalk && !string.IsNullOrEmpty( TalkEventName ); } }
    public string TalkEventName { get { return m_QuestData.talkEventName; } }

    public string CampaignIconName { get; private set;}

    public int CampaignIconWeight {
      get{
        return m_QuestData.campaignIconWeight;
      }
    }

    public EventModel Event { get { return m_Owner.Event; } }

    // 利用クエストデータ
    CoopQuestModel.Quest m_QuestData;

    // コンストラクタ
    public QuestModel( ModelManager owner, string campaignIconName, CoopQuestModel.Quest data ) : base( owner )
    {
      m_QuestData = data;
      CampaignIconName = campaignIconName;
    }

    // クエストが新着かどうかをキャッシュを考慮して判定します.
    public bool IsNewConsiderCache()
    {
      // Unlike IsNew, which reads only the record's own flag, this defers to the common save
      // data's check for this quest.
      return Singleton<GlobalDataManager>.I.m_CommonSaveData.IsCheckCoopQuestNew( m_QuestData );
    }

    // クエストが新着かどうかを返します.
    public bool IsNew()
    {
      return m_QuestData.IsNew;
    }

    // クエストがクリア済みかどうか
    public bool IsCleared()
    {
      bool ret = false;
      // Both ClearedComplete and ClearedHalfway count as cleared; any other status gives false.
      ret |= ( m_QuestData.QuestStatus == global::QuestModel.Param.Status.ClearedComplete );
      ret |= ( m_QuestData.QuestStatus == global::QuestModel.Param.Status.ClearedHalfway );
      return ret;
    }

    // ロケーション名を取得する
    public string GetLocationName()
    {
      LocationModel location = m_Owner.GetLocation( this.LocationId );
      // Returns an empty string when the owner has no location for listId, while GetLocation below
      // passes that null through.
      if( location == null ){ return string.Empty; }
      return location.Name;
    }

    public LocationModel GetLocation()
    {
      return m_Owner.GetLocation( this.LocationId );
    }

    public bool IsRestrict()
    {
      // A restriction counts only when one is attached and its main type is above NONE, so a
      // record whose restriction type is NONE is unrestricted.
      if( Param.restrict != null && Param.restrict.MainType > QuestRestrict.RestrictMainType.NONE )
      {
        return true;
      }
      return false;
    }

    // Global Quest Data Converter
    public global::QuestModel.Param ToGlobalQuest()
    {
      var model = Singleton<GlobalDataManager>.I;

      // The new object replaces GlobalDataManager's m_CurrentQuest, so calling this changes the
      // global current quest as well as returning it. Only the listed fields are carried over;
      // difficulty, talk data and campaign data are not.
      model.m_CurrentQuest = new global::QuestModel.Param()
      {
        questId                 = Param.questId,
        locationId              = Param.listId,
        name                    = Param.name,
        clearRequirement        = Param.clearRequirement,
        tips                    = Param.tips,
        hcText                  = Param.hcText,
        dispRestCount           = Param.dispRestCount,
        bestPoint               = Param.bestPoint,
        bestPointFormat         = Param.bestPointFormat,
        questDescriptionList    = Param.questDescriptionList,
      };

      global::QuestModel.Param ret = model.m_CurrentQuest;

      if( Param.restrict != null )
      {
        // The restriction is rebuilt as a new QuestRestrict object, so the returned quest does not
        // share the restriction instance held by this record.
        ret.restrict = new QuestRestrict()
        {
          id          = Param.restrict.id,
          mainType    = Param.restrict.mainType,
          subType     = Param.restrict.subType,
          checkVal    = Param.restrict.checkVal,
          text        = Param.restrict.text
        };
      }

      return ret;
    }

    /// <summary>
    /// 自動探索クエストのゴールのQuestModelはこれで作成する.
    /// </summary>
    public static QuestModel CreateFromGlobalData( ModelManager owner, global::QuestModel.Param data )
    {
      // Difficulty is set to 0, and any field not listed keeps its default value.
      var q = new CoopQuestModel.Quest()
      {
        questId                 = data.questId,
        listId                  = data.locationId,
        name                    = data.name,
        clearRequirement        = data.clearRequirement,
        tips                    = data.tips,
        hcText                  = data.hcText,
        dispRestCount           = data.dispRestCount,
        bestPoint               = data.bestPoint,
        bestPointFormat         = data.bestPointFormat,
        questDescriptionList    = data.questDescriptionList,
        difficulty              = 0,
      };

      if( data.restrict != null )
      {
        q.restrict = new QuestRestrict()
        {
          id          = data.restrict.id,
          mainType    = data.restrict.mainType,
          subType     = data.restrict.subType,
          checkVal    = data.restrict.checkVal,
          text        = data.restrict.text
        };
      }

      // The resulting model has an empty campaign icon name.
      return new QuestModel( owner, string.Empty, q );
    }
  }

  #endregion
} // end namespace
