/*
 * Wraps one public lobby entry together with the helper records of its members, and answers
 * display questions about that room. Host and guest details are found by matching the lobby's user
 * IDs against each helper's userInfo.id. When no helper matches, the getters fall back to an empty
 * string, 0 or null instead of throwing. The banner and campaign stamp paths depend on
 * locationInfo and are empty when it is null, while the quest getters read questInfo without a
 * null check.
 */
using System.Collections.Generic;

namespace CoopPortal
{
  #region Models

  // 公開ルーム情報1件分のModelクラス
  public class PublicRoomModel : ModelBase
  {
    LobbyInfo m_Param;
    HelperInfo[] m_Member;

    /// <summary>
    /// The banner file name is turned into an asset path by AreaModel.GetEventImageAssetPath.
    /// </summary>
    public string BannerImgPath { get{ return ( m_Param.locationInfo != null ) ? AreaModel.GetEventImageAssetPath( m_Param.locationInfo.bannerImg ) : string.Empty; } }
    public int Difficulty { get { return m_Param.questInfo.difficulty; } }
    public string QuestName { get { return m_Param.questInfo.name; } }
    /// <summary>
    /// filterTag is a bit mask and is decoded into the RoomTag values whose bits it shares.
    /// </summary>
    public RoomTag[] RoomTagList { get { return RoomFilterModel.IntToArray( m_Param.filterTag ); } }
    public string InviteCode { get { return m_Param.inviteCode; } }
    /// <summary>
    /// Only gameType 0 counts as Coop4; any other value gives false.
    /// </summary>
    public bool IsCoop4 { get { return m_Param.gameType == 0; } }

    public string CampaignStampPath
    {
      get
      {
        return ( m_Param.locationInfo != null ) ? m_Param.locationInfo.campaignStampPath : string.Empty;
      }
    }

    public PublicRoomModel( ModelManager owner, LobbyInfo lobbyInfo, HelperInfo[] friends ) : base( owner )
    {
      m_Param = lobbyInfo;
      m_Member = friends;
    }

    public string GetHostName()
    {
      // The host is looked up again on each call, so each getter pays its own linear search over
      // the members.
      HelperInfo info = GetHelperInfo( m_Param.hostUserId );
      if( info == null ){ return string.Empty; }
      return info.userInfo.GetSanitizedName();
    }

    public int GetHostRank()
    {
      HelperInfo info = GetHelperInfo( m_Param.hostUserId );
      if( info == null ){ return 0; }
      return info.userStatus.level;
    }

    public string GetHostBPName()
    {
      HelperInfo info = GetHelperInfo( m_Param.hostUserId );
      if( info == null ){ return string.Empty; }
      return info.userStatus.bpName;
    }

    public string GetHostComment()
    {
      HelperInfo info = GetHelperInfo( m_Param.hostUserId );
      if( info == null ){ return string.Empty; }
      return info.userInfo.comment;
    }

    public global::UnitModel.Param GetHostUnit()
    {
      HelperInfo info = GetHelperInfo( m_Param.hostUserId );
      if( info == null ){ return null; }
      return info.Unit;
    }

    /// <summary>
    /// Guest slots are checked in the order 1, 2, 3, and unmatched slots are skipped rather than
    /// padded. A room with only guest 2 present therefore returns a one-element array, and array
    /// indexes do not match slot numbers.
    /// </summary>
    public global::UnitModel.Param[] GetMemberUnitList()
    {
      List<global::UnitModel.Param> list = new List<global::UnitModel.Param>();

      HelperInfo member1 = GetHelperInfo( m_Param.guestUserId1 );
      if( member1 != null ){ list.Add( member1.Unit ); }

      HelperInfo member2 = GetHelperInfo( m_Param.guestUserId2 );
      if( member2 != null ){ list.Add( member2.Unit ); }

      HelperInfo member3 = GetHelperInfo( m_Param.guestUserId3 );
      if( member3 != null ){ list.Add( member3.Unit ); }

      return list.ToArray();
    }

    private HelperInfo GetHelperInfo( int userId )
    {
      // The first matching helper is returned. m_Member must not be null, and each entry needs a
      // userInfo, or the loop throws.
      for( int i = 0 ; i < m_Member.Length ; i++ )
      {
        HelperInfo info = m_Member[i];
        if( info.userInfo.id == userId )
        {
          return info;
        }
      }

      return null;
    }
  }

  #endregion
} // end namespace
