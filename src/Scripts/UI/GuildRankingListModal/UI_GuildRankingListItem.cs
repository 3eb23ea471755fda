/*
 * Fills one row of the guild ranking list from a GuildInfoModel.Param: Open stores the data and
 * SetGuildInfo writes rank, name, points, flag, member count, level, join setting and the master's
 * profile into the serialized widgets. It builds a guild flag from a prefab the first time and
 * reuses it, and spawns a unit icon prefab for the master's unit, parenting both under placeholder
 * objects. SwitchDisplayedInfo toggles between the guild panel and the master panel. The button
 * handler passes the row itself to m_OnButton so the owner can tell which guild was chosen.
 */
using UnityEngine;
using System;

/// <summary>
/// ギルドランキング一覧のアイテムクラス.
/// </summary>
public class UI_GuildRankingListItem : MonoBehaviour
{
	#region enum
	/// <summary>
	/// 表示種別.
	/// </summary>
	public enum DisplayType
	{
		GUILD,				// ギルド表示.
		GUILD_MASTER		// ギルド長表示.
	}
	#endregion

	#region SerializeField
	[SerializeField] private UILabel		m_RankingLabel					= null;		///< ギルド順位ラベル.

	[SerializeField] private GameObject		m_GuildInfoBg					= null;		///< ギルド情報用背景.
	[SerializeField] private GameObject		m_GuildMasterInfoBg				= null;		///< ギルド長情報用背景.
	[SerializeField] private UISprite 		m_ButtonBg						= null;		///< ボタン背景のスプライト.
	[SerializeField] private UISprite 		m_HeaderImage					= null;		///< ヘッダ画像.
	[SerializeField] private UILabel		m_NameLabel						= null;		///< ギルド名ラベル
	[SerializeField] private GameObject		m_FlagImageObj					= null;		///< ギルドフラグ.
	[SerializeField] private UILabel		m_GuildLevelLabel				= null;		///< ギルドレベルラベル.
	[SerializeField] private UILabel		m_MemberNumLabel				= null;		///< メンバー人数ラベル.
	[SerializeField] private UILabel		m_BpLabel						= null;		///< 現在値ラベル.
	[SerializeField] private UILabel		m_AcceptTypeLabel				= null;		///< 募集状態ラベル.
	[SerializeField] private GameObject		m_UnitIconParent				= null;		///< ユニットのアイコンの縮小前置物.
	/// <summary>
	/// Hidden in SetGuildInfo just before the master's unit icon is spawned under m_UnitIconParent.
	/// </summary>
	[SerializeField] private GameObject		m_ObjIconNoUser					= null;		///< ギルド長のユニットのアイコンの置き換え時のダミー.
	[SerializeField] private UILabel		m_MasterNameLabel				= null;		///< ギルド長ネームラベル.
	[SerializeField] private UILabel		m_MasterRankLabel				= null;		///< ギルド長ランクラベル.
	[SerializeField] private UILabel		m_MasterCommentLabel			= null;		///< ギルド長コメントラベル.
	[SerializeField] private UILabel		m_MasterDateLabel				= null;		///< ギルド長更新日時ラベル.
	#endregion

	#region private
	/// <summary>
	/// Created the first time SetGuildInfo runs and reused when the row is filled again.
	/// </summary>
	private UI_GuildFlag m_GuildFlag				= null;		///< ギルドフラグ UI.
	private UI_UnitListItem m_UnitListItem			= null;		///< ユニットリストのアイテムのUI.
	#endregion

	#region public
	/// <summary>
	/// Public so a handler that receives this row through m_OnButton can read the guild it shows.
	/// </summary>
	public GuildInfoModel.Param m_guildInfo			= null;		///< ギルド情報.
	public Action<UI_GuildRankingListItem> m_OnButton	= null;		///< 各種ボタンコールバック.
	#endregion

	#region get,set
	/// <summary>
	/// ユニットリストクラスのUI取得.
	/// </summary>
	private UI_UnitListItem Icon { get { return this.m_UnitListItem; } }
	#endregion

	#region Monobehaviour functions
	/// <summary>
	/// 削除時.
	/// </summary>
	void OnDestroy()
	{
		// Clears the data, icon and callback references held by this row so they are no longer
		// reached through it.
		this.m_guildInfo	= null;
		this.m_UnitListItem = null;
		this.m_OnButton		= null;
	}
	#endregion

	#region Private functions
	/// <summary>
	/// 設定.
	/// </summary>
	/// <param name="guildInfo">ギルド情報.</param>
	public void Open( GuildInfoModel.Param guildInfo )
	{
		this.m_guildInfo = guildInfo;

		// ギルド情報設定.
		SetGuildInfo( this.m_guildInfo );
	}

	/// <summary>
	/// ギルド情報設定.
	/// </summary>
	/// <param name="guildInfo">ギルド情報.</param>
	private void SetGuildInfo( GuildInfoModel.Param guildInfo )
	{
		// ギルドフラグ.
		if( this.m_GuildFlag == null )
		{
			// The flag is built only when none exists yet, scaled to 1.2 and centred under
			// m_FlagImageObj; later calls only feed it new data through SetData.
			GameObject guildFlagObj = Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_GuildFlag")) as GameObject;
			guildFlagObj.transform.parent		= m_FlagImageObj.transform;
			guildFlagObj.transform.localScale	= new Vector3( 1.2f, 1.2f, 1.2f );
			guildFlagObj.transform.localPosition= Vector3.zero;
			this.m_GuildFlag					= guildFlagObj.GetComponent<UI_GuildFlag>();
		}
		
		// 自ギルドの場合.
		if ( guildInfo.id == Singleton<GlobalDataManager>.I.m_Player.status.guildId )
		{
			// The player's own guild, matched by guild id, gets a distinct button and header
			// sprite pair; every other guild uses the default pair.
			m_ButtonBg.spriteName	= "pl_nquest_green";
			m_HeaderImage.spriteName= "pl_nquest4";
		}
		else
		{
			m_ButtonBg.spriteName	= "pl_nquest1";
			m_HeaderImage.spriteName= "pl_nquest2";
		}
		
		// 順位.
		if ( guildInfo.currentRanking == 0 )
		{
			// 圏外はハイフン.
			m_RankingLabel.text		= "-";
		}
		else
		{
			// ランキング.
			m_RankingLabel.text		= guildInfo.currentRanking.ToString( "#,0" );
		}
		
		// ギルド名.
		m_NameLabel.text			= guildInfo.name;

		// BP.
		m_BpLabel.text				= guildInfo.currentRankingPoint.ToString( "#,0" );
		
		// フラグ.
		this.m_GuildFlag.SetData( guildInfo.flagAccessory, guildInfo.flagDesign, guildInfo.flagColor );
		
		// メンバー人数.
		m_MemberNumLabel.text		= GuildInfoHelper.GetMemberCount( guildInfo.memberCount, guildInfo.maxMemberCount );
		
		// ギルドレベル.
		m_GuildLevelLabel.text		= guildInfo.level.ToString();
		
		// 参加受け付け設定.
		m_AcceptTypeLabel.text		= GuildInfoHelper.GetAcceptTypeString( (GuildInfoModel.GuildAcceptType)guildInfo.acceptType );
		
		// ギルド長の情報.
		m_MasterNameLabel.text		= guildInfo.masterUser.userInfo.name;
		// The master's level goes into the rank label, and the comment and last-login text are
		// copied as given.
		m_MasterRankLabel.text		= guildInfo.masterUser.userStatus.level.ToString();
		m_MasterCommentLabel.text	= guildInfo.masterUser.userInfo.comment;
		m_MasterDateLabel.text		= guildInfo.masterUser.userInfo.lastLogin;

		// ギルド長のユニットアイコン表示.
		m_ObjIconNoUser.SetActive( false );
		// The master's unit icon is spawned under m_UnitIconParent at unit scale and opened with
		// the master's unit and no extra parameter display; clicks on it go to OnShowDetail.
		GameObject iconObj = Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
		iconObj.transform.parent	= this.m_UnitIconParent.transform;
		iconObj.transform.localScale= Vector3.one;
		iconObj.transform.localPosition = Vector3.zero;
		this.m_UnitListItem			= iconObj.GetComponent<UI_UnitListItem>();
		this.m_UnitListItem.Open( guildInfo.masterUser.Unit, UI_UnitListItem.ParamShowType.None );
		this.m_UnitListItem.m_OnClick = OnShowDetail;
		
		// 表示切り替え.
		SwitchDisplayedInfo( DisplayType.GUILD );
	}
	
	/// <summary>
	/// 表示切替.
	/// </summary>
	/// <param name="displayType">表示タイプ.</param>
	public void SwitchDisplayedInfo( DisplayType displayType )
	{
		// ギルド表示.
		this.m_GuildInfoBg.SetActive( false );
		// Both panels are hidden first so exactly one is active when the switch finishes.
		this.m_GuildMasterInfoBg.SetActive( false );

		switch( displayType )
		{
		case DisplayType.GUILD:
			this.m_GuildInfoBg.SetActive( true );
			break;
		case DisplayType.GUILD_MASTER:
			this.m_GuildMasterInfoBg.SetActive( true );
			break;
		// Any value outside the two members falls back to the guild panel.
		default:
			this.m_GuildInfoBg.SetActive( true );
			break;
		}

	}
	#endregion

	#region コールバック関数
	/// <summary>
	/// ユニット詳細ボタン.
	/// </summary>
	public void OnShowDetail( UI_UnitListItem item )
	{
	}

	/// <summary>
	/// ボタンコールバック.
	/// </summary>
	/// <param name="buttonObj">ボタンオブジェクト.</param>
	private void OnButton( GameObject buttonObj )
	{
		// Passes the row itself so one shared handler knows which guild was pressed; with no
		// callback set, the press does nothing.
		if( m_OnButton != null ) 
		{
			m_OnButton( this );
		}

	}
	#endregion
}
