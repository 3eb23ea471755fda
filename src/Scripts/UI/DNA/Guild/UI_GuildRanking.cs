/*
 * Drives a guild ranking screen with two views: a ranking view holding Guild, Player and Rule
 * tabs, and a detail view for a single guild. Open stores the join flag and guild object, then
 * calls InitializeView, which renders a not-open state. RequestRankingList then fetches the
 * ranking data, stores it in m_RankingListInfo and m_EventStatus, and re-renders the current tab
 * through ChangeRankingType. Each tab builds its rows from that data once and keeps them until
 * another tab is chosen, when DestroyOtherRankingPanels frees the rest. Selecting a guild row
 * calls RequestGuildInfo, which swaps to the detail view until its back action returns.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using App.Network;

/// <summary>
/// ギルドランキングTOP画面UI
/// </summary>
public class UI_GuildRanking : MonoBehaviour
{
	/// <summary>
	/// Selects which of m_RankingObj and m_DetailObj ChangeInfoType shows.
	/// </summary>
	private enum InfoType
	{
		Ranking,
		Detail,
	}
	
	/// <summary>
	/// Selects which tab ChangeRankingType renders and which built list DestroyOtherRankingPanels
	/// keeps.
	/// </summary>
	private enum RankingType
	{
		Guild,
		Player,
		Rule,
	}

	//---------------------------------------------
	[SerializeField]
	private GameObject m_RankingObj;
	
	[SerializeField]
	private GameObject m_DetailObj;

	[SerializeField]
	private UIButton m_GuildTabButton;

	[SerializeField]
	private UIButton m_PlayerTabButton;

	[SerializeField]
	private UIButton m_RuleTabButton;

	[SerializeField]
	public UITexture m_CommingSoonBannerTexture;

	[SerializeField]
	public UITexture m_EventBannerTexture;

	[SerializeField]
	private UIButton m_RewardButton;

	[SerializeField]
	private GameObject m_RemainTime;

	[SerializeField]
	private UILabel m_RemainTitleLabel;

	[SerializeField]
	private UILabel m_RemainTimeLabel;

	[SerializeField]
	private GameObject m_ContentsObj;

	[SerializeField]
	private GameObject m_GuildListObj;

	[SerializeField]
	private GameObject m_PlayerListObj;

	[SerializeField]
	private GameObject m_RuleListObj;

	[SerializeField]
	private UIPanel m_GuildPanelItemList;

	[SerializeField]
	private UIPanel m_PLayerPanelItemList;

	[SerializeField]
	private UIPanel m_RulePanelItemList;

	[SerializeField]
	private UILabel m_GuildNotFoundLabel;

	[SerializeField]
	private UILabel m_PlayerNotFoundLabel;

	[SerializeField]
	private UILabel m_AggregatingLabel;

	[SerializeField]
	private UILabel m_NotOpenLabel;

	[SerializeField]
	private UIButton m_ChangeInfoButton;

	[SerializeField]
	private GameObject m_RewardBg;

	[SerializeField]
	private GameObject m_NextTotalRewardObj;

	[SerializeField]
	private GameObject m_NextTotalRewardIconBgObj;

	[SerializeField]
	private UILabel m_NextTotalPointLabel;

	[SerializeField]
	private UISlider m_NextTotalRewardSlider;

	[SerializeField]
	private UILabel m_RankingEndedLabel;

	// ギルド情報画面(登録済みギルド用)
	private UI_GuildShowInfo m_GuildShowInfo;

	/// <summary>
	/// Row components for the Guild tab. CreateGuildList clears and refills them, and
	/// OnClickChangeInfoButton reads them to switch each row's displayed info.
	/// </summary>
	private List<UI_GuildRankingListItem>	m_GuildListItems = new List<UI_GuildRankingListItem>();

	private List<UI_UserGuildListItem>		m_UserGuildListItems = new List<UI_UserGuildListItem>();
	
	private List<UI_GuildRankingRuleListItem>	m_GuildRankingRuleListItems = new List<UI_GuildRankingRuleListItem>();

	/// <summary>
	/// Stays null until a RequestRankingList call succeeds. Every read of it in ChangeRankingType
	/// comes after the NotOpen early return, and InitializeView forces that status before any data
	/// exists.
	/// </summary>
	private GuildRankingListModel.Param	m_RankingListInfo;

	private GameObject					m_GuildObj;
	
	private List<GuildInfoModel.Param>	m_GuildInfoList;
	
	/// <summary>
	/// Copied from m_RankingListInfo.eventStatus once data arrives. It decides which labels, colors
	/// and tab contents ChangeRankingType shows.
	/// </summary>
	private GuildInfoHelper.GuildEventStatus	m_EventStatus;

	/// <summary>
	/// Chooses between the Join and View modes of the detail screen in RequestGuildInfo.
	/// </summary>
	private bool 						m_CanJoin = false;
	
	private InfoType					m_InfoType;

	private RankingType					m_RankingType;

	/// <summary>
	/// Current toggle state of the info-switch button for each tab. Each press flips it between two
	/// values and pushes the new value to every row.
	/// </summary>
	private UI_GuildRankingListItem.DisplayType 	m_CurrentGuildDisplayType;

	private UI_UserGuildListItem.DisplayType 	m_CurrentUserDisplayType;
	
	/// <summary>
	/// Handed on to each detail screen that RequestGuildInfo creates.
	/// </summary>
	public Action<bool> 					m_OnClose;
	
	/// <summary>
	/// Set true once the matching tab's rows are built, so rendering the same tab again skips the
	/// rebuild. DestroyOtherRankingPanels resets it when it frees that list.
	/// </summary>
	private bool						m_GuildListInitialized = false;
	private bool						m_UserGuildListInitialized = false;
	private bool						m_GuildRankingRuleListInitialized = false;
	

	//---------------------------------------------

	void Awake()
	{
	}

	/// <summary>
	/// Frees all three row lists, then has ResourceManager unload by this owner, which is the same
	/// owner the banner load passes.
	/// </summary>
	void OnDestroy()
	{
		DestroyGuildListItem();
		DestroyUserGuildListItem();
		DestroyGuildRankingRuleListItem();

		if( Singleton<ResourceManager>.IsValid() == true )
		{
			Singleton<ResourceManager>.I.Unload( this );
		}

		m_GuildShowInfo					= null;
		m_RankingListInfo					= null;
		m_GuildObj							= null;
		m_OnClose							= null;
	}


	/// <summary>
	/// Must come before RequestRankingList, since InitializeView resets the status and the tab.
	/// guildObj is only stored here and passed on to the detail screen.
	/// </summary>
	public void Open( bool canJoin, GameObject guildObj )
	{
		m_CanJoin = canJoin;
		m_GuildObj = guildObj;
		
		InitializeView();
	}

	public void InitializeView()
	{
		m_CurrentGuildDisplayType 	= UI_GuildRankingListItem.DisplayType.GUILD;
		m_CurrentUserDisplayType 	= UI_UserGuildListItem.DisplayType.GUILD;
		
		m_InfoType = InfoType.Ranking;
		// The Player tab is the default. The later ranking response re-renders whichever tab
		// m_RankingType holds at that time.
		m_RankingType = RankingType.Player;
		
		m_CommingSoonBannerTexture.gameObject.SetActive(false);
		m_EventBannerTexture.gameObject.SetActive(false);
		// Forcing NotOpen makes the ChangeRankingType call below stop at its early return, so it
		// never reads m_RankingListInfo before the data exists.
		m_EventStatus = GuildInfoHelper.GuildEventStatus.NotOpen;

		ChangeInfoType(m_InfoType);
		ChangeRankingType(m_RankingType);
	}

	public void Close()
	{
	}
	
	public void DestroyGuildListItem()
	{
		m_GuildListItems.ForEach( x =>
		{
			if( x != null )
			{
				x.m_OnButton = null;
				// DestroyImmediate removes the row at once, so the list can be cleared and rebuilt
				// within the same frame. The callback is dropped first so the destroyed row keeps
				// no reference back to this screen.
				GameObject.DestroyImmediate( x.gameObject );
			}
		});
		
		m_GuildListItems.Clear();
		
		// 強制メモリ解放
		GC.Collect();
	}

	public void DestroyUserGuildListItem()
	{
		m_UserGuildListItems.ForEach( x =>
		                              {
			if( x != null )
			{
				x.m_OnButton = null;
				GameObject.DestroyImmediate( x.gameObject );
			}
		});
		
		m_UserGuildListItems.Clear();
		
		// 強制メモリ解放
		GC.Collect();
	}

	/// <summary>
	/// Unlike the other two lists, rule rows have no button callback to detach.
	/// </summary>
	public void DestroyGuildRankingRuleListItem()
	{
		m_GuildRankingRuleListItems.ForEach( x =>
		{
			if( x != null )
			{
				GameObject.DestroyImmediate( x.gameObject );
			}
		});
		
		m_GuildRankingRuleListItems.Clear();
	}

	/// <summary>
	/// Keeps only the given tab's list and frees any other list that was built, resetting its flag
	/// so it is rebuilt from m_RankingListInfo when that tab opens again. Example: going from Guild
	/// to Rule frees the guild rows, and leaves the player list untouched if it was never built.
	/// </summary>
	private void DestroyOtherRankingPanels(RankingType rankingType)
	{
		if( m_GuildListInitialized == true && rankingType != RankingType.Guild )
		{
			DestroyGuildListItem();
			m_GuildListInitialized = false;
		}

		if( m_UserGuildListInitialized == true && rankingType != RankingType.Player )
		{
			DestroyUserGuildListItem();
			m_UserGuildListInitialized = false;
		}

		if( m_GuildRankingRuleListInitialized == true && rankingType != RankingType.Rule )
		{
			DestroyGuildRankingRuleListItem();
			m_GuildRankingRuleListInitialized = false;
		}
	}
	


	/// <summary>
	/// Rebuilds the guild rows from scratch, one prefab instance per entry in list order, after
	/// resetting the scroll to the top. An empty list yields no rows, and ChangeRankingType reports
	/// that through the not-found label.
	/// </summary>
	private void CreateGuildList(List<GuildInfoModel.Param> guildInfoList)
	{
		DestroyGuildListItem();
		
		Util.ClearPanelScroll(m_GuildPanelItemList, Vector3.zero);
		
		int i = 0;
		foreach( GuildInfoModel.Param info in guildInfoList )
		{
			GameObject go = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_GuildRankingListItem")) as GameObject;
			go.transform.parent = m_GuildPanelItemList.transform;
			go.transform.localScale = Vector3.one;
			// Rows step 130 units down from y=215, so the third row (i=2) sits at 215-260=-45.
			go.transform.localPosition = Vector3.up * 215.0f + Vector3.down * 130.0f * i;
			
			UI_GuildRankingListItem item = go.GetComponent<UI_GuildRankingListItem>();
			
			item.Open( info );
			item.m_OnButton = OnSelectGuildListItem;
			
			m_GuildListItems.Add( item );
			
			i ++;
		}
	}

	private void CreateUserGuildList(List<UserGuildInfoModel.Param> userGuildInfoList)
	{
		DestroyUserGuildListItem();
		
		Util.ClearPanelScroll(m_PLayerPanelItemList, Vector3.zero);

		GuildInfoHelper.GuildEventStatus eventStatus = (GuildInfoHelper.GuildEventStatus)m_RankingListInfo.eventStatus;
		// Rows receive true while the event is Open or Finished. Counting, which still builds the
		// rows, gives false.
		bool convocening = (eventStatus == GuildInfoHelper.GuildEventStatus.Open || eventStatus == GuildInfoHelper.GuildEventStatus.Finished);

		int i = 0;
		foreach( UserGuildInfoModel.Param info in userGuildInfoList )
		{
			GameObject go = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_UserGuildListItem")) as GameObject;
			go.transform.parent = m_PLayerPanelItemList.transform;
			go.transform.localScale = Vector3.one;
			// Rows step 140 units down from y=150, so i=2 lands at 150-280=-130.
			go.transform.localPosition = Vector3.up * 150.0f + Vector3.down * 140.0f * i;
			
			UI_UserGuildListItem item = go.GetComponent<UI_UserGuildListItem>();

			item.Open( info , convocening );
			item.m_OnButton = OnSelectUserGuildListItem;
			
			m_UserGuildListItems.Add( item );

			i ++;
		}
	}

	private void CreateGuildRankingRuleList(List<string> ruleImgList)
	{
		DestroyGuildRankingRuleListItem();
		
		Util.ClearPanelScroll(m_RulePanelItemList, Vector3.zero);
		
		int i = 0;
		foreach( string info in ruleImgList )
		{
			GameObject go = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_GuildRankingRuleListItem")) as GameObject;
			go.transform.parent = m_RulePanelItemList.transform;
			go.transform.localScale = Vector3.one;
			// Rule images step 550 units down from y=5, so the second image (i=1) sits at -545.
			go.transform.localPosition = Vector3.up * 5.0f + Vector3.down * 550.0f * i;

			UI_GuildRankingRuleListItem item = go.GetComponent<UI_GuildRankingRuleListItem>();
			
			item.Open( info );

			m_GuildRankingRuleListItems.Add( item );

			i ++;
		}
		
	}

	/// <summary>
	/// Fetches the ranking data, stores it and re-renders the current tab. Once the event has
	/// opened, it also builds the reward icon and loads the banner. onComplete runs only on
	/// success, after all of this work.
	/// </summary>
	public void RequestRankingList(Action onComplete)
	{
		GuildRankingListSendParam sendParam = new GuildRankingListSendParam();

		// Blocks input while the request is pending. The callback clears the block on both the
		// success and error paths.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		
		Singleton<NetworkManager>.I.Request<GuildRankingListSendParam, GuildRankingListModel>(GuildRankingListModel.URL, sendParam,
            (GuildRankingListModel ret) =>
			{
                // On error, a Yes/No dialog offers a retry with the same onComplete. Any other
                // answer leaves for the fatal scene.
                if( ret.Error != App.Network.Error.None )
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error,
						( Dialog.Result sel ) =>
						{
							if( sel == Dialog.Result.Yes )
							{
								RequestRankingList(onComplete);
							}
							else
							{
								SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
							}
						});
				}
				else
				{
					// The status must be stored before ChangeRankingType runs, because it reads
					// both fields.
					m_RankingListInfo = ret.result;
					m_EventStatus = (GuildInfoHelper.GuildEventStatus)m_RankingListInfo.eventStatus;
					ChangeRankingType(m_RankingType);

					if( m_EventStatus == GuildInfoHelper.GuildEventStatus.NotOpen )
					{
						// A not-open status shows only the coming-soon banner, and skips the
						// reward icon and event banner.
						m_CommingSoonBannerTexture.gameObject.SetActive(true);
					}
					else
					{
						// ランキング報酬アイコン生成
						GameObject	objNextTotalRewardIcon	= GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_TownMissionIcon")) as GameObject;
						objNextTotalRewardIcon.transform.parent = m_NextTotalRewardIconBgObj.transform;
						objNextTotalRewardIcon.transform.localPosition = Vector3.zero;
						objNextTotalRewardIcon.transform.localScale = Vector3.one;
						GlobalDataManager.Item		item	= new GlobalDataManager.Item();
						UI_TownMissionIcon			icon	= objNextTotalRewardIcon.GetComponent<UI_TownMissionIcon>();
						// A nonzero box rarity shows a summary icon whose dialog lists all
						// rewards. Otherwise the first reward alone is shown, and with no rewards
						// the icon keeps its prefab state.
						if( ret.result.nextTotalReward.boxRarity != 0 )
						{
							icon.setSumIcon( ret.result.nextTotalReward.boxRarity );
							icon.setDialogInfo( string.Empty, string.Empty, ret.result.nextTotalReward.rewards, null );
						}
						else if( 0 < ret.result.nextTotalReward.rewards.Count )
						{
							item	= ret.result.nextTotalReward.rewards[0];
							icon.setIcon( item, true );
						}

						// イベントバナー読み込み
						string bannerFilePath = "Guild/" + m_RankingListInfo.bannerImg + ".png";
						// The banner name from the response becomes a path under Guild/ with a
						// .png suffix. The request passes this component as owner, the same object
						// OnDestroy hands to Unload.
						Singleton<ResourceManager>.I.LoadAsyncRequest( bannerFilePath, this, ( asset ) =>
						{           
							// Unity's null check also fails for a destroyed texture, so a load
							// that finishes after the screen is gone does nothing.
							if( m_EventBannerTexture != null )
							{
								m_EventBannerTexture.mainTexture = asset.asset as Texture2D;
								m_EventBannerTexture.gameObject.SetActive(true);
							}
						}, true, false , true );
					}
					
					onComplete();
				}

				// Also runs on the error path once the dialog has been requested. A retry sets the
				// block again.
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			}, string.Empty);
	}


	///  <summary>
	///  ギルド情報を取得
	///  </summary>
	public void RequestGuildInfo( int guildId, Action onComplete )
	{
		// Fetches one guild by id and replaces the detail view with a fresh UI_GuildShowInfo built
		// from the result. Error handling works as in RequestRankingList.
		GuildShowSendParam sendParam = new GuildShowSendParam();
		sendParam.guildId = guildId;
		
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		Singleton<NetworkManager>.I.Request<GuildShowSendParam, GuildShowModel>(
            GuildShowModel.URL, sendParam,
            ( GuildShowModel ret ) =>
			{
                if( ret.Error != App.Network.Error.None )
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error,
						( Dialog.Result sel ) =>
						{
							if( sel == Dialog.Result.Yes )
							{
								RequestGuildInfo(guildId, onComplete);
							}
							else
							{
								SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
							}
						});
				}
				else
				{
					GuildShowModel.Param guildInfo = ret.result;
					m_InfoType = InfoType.Detail;
					ChangeInfoType(m_InfoType);
					
					// Only one detail screen exists at a time, so the previous instance is
					// destroyed before the new one takes its place.
					if( m_GuildShowInfo != null )
					{
						Destroy(m_GuildShowInfo.gameObject);
						m_GuildShowInfo = null;
					}
					
					// このギルドの情報画面
					GameObject go = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_GuildShowInfo")) as GameObject;
					go.transform.parent = m_DetailObj.transform;
					go.transform.localScale = Vector3.one;
					go.transform.localPosition = Vector3.zero;
					m_GuildShowInfo = go.GetComponent<UI_GuildShowInfo>();
					// The detail screen's close action goes straight to this screen's owner, while
					// its back action runs OnBackButton to return to the ranking view.
					m_GuildShowInfo.m_OnClose = m_OnClose;
					m_GuildShowInfo.m_OnBack = OnBackButton;
					if( m_CanJoin == true )
					{
						m_GuildShowInfo.Open(UI_GuildShowInfo.ViewMode.Join, m_GuildObj, guildInfo , true);
					}
					else
					{
						m_GuildShowInfo.Open(UI_GuildShowInfo.ViewMode.View, m_GuildObj, guildInfo , true);
					}
					
					onComplete();
				}

				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			}, string.Empty);
	}

	/// <summary>
	/// 画面切り替え
	/// </summary>
	private void ChangeInfoType(InfoType infoType)
	{
		// Both views are hidden first so that exactly one is active afterwards.
		m_RankingObj.SetActive(false);
		m_DetailObj.SetActive(false);

		switch (infoType)
		{
			case InfoType.Ranking:
			{
				m_RankingObj.SetActive(true);
			}
			break;
			
			case InfoType.Detail:
			{
				m_DetailObj.SetActive(true);
			}
			break;
		}
	}



	/// <summary>
	/// 画面切り替え
	/// </summary>
	private void ChangeRankingType(RankingType infoType)
	{
		// Everything that differs by status is hidden first, so each path below turns on only what
		// it needs.
		m_RewardButton.gameObject.SetActive(false);
		m_RemainTime.SetActive(false);
		m_NotOpenLabel.gameObject.SetActive(false);
		m_GuildTabButton.gameObject.SetActive(false);
        m_PlayerTabButton.gameObject.SetActive(false);
        m_RuleTabButton.gameObject.SetActive(false);

		//主催イベント未開催状態
		if( m_EventStatus == GuildInfoHelper.GuildEventStatus.NotOpen )
		{
			// Hiding m_ContentsObj hides the lists too, and the tab buttons stay hidden from the
			// reset above.
			m_ContentsObj.SetActive(false);
			m_NotOpenLabel.gameObject.SetActive(true);
			return;
		}
		
		m_ContentsObj.SetActive(true);
		m_RemainTime.SetActive(true);

		Color color;
		// Open shows the server's remaining time in white, while Counting and Finished show "End"
		// in red. All three show the reward button.
		switch( m_EventStatus )
		{
			case GuildInfoHelper.GuildEventStatus.Open:
				//開催中
				m_RewardButton.gameObject.SetActive(true);
				color = new Color(1,1,1);
				m_RemainTitleLabel.color = color;
				m_RemainTimeLabel.color = color;
				m_RemainTimeLabel.text = m_RankingListInfo.remainTime;
				break;
			case GuildInfoHelper.GuildEventStatus.Counting:
				m_RewardButton.gameObject.SetActive(true);
				color = new Color(1,0,0);
				m_RemainTitleLabel.color = color;
				m_RemainTimeLabel.color = color;
				m_RemainTimeLabel.text = "End";
				break;
			case GuildInfoHelper.GuildEventStatus.Finished:
				m_RewardButton.gameObject.SetActive(true);
				color = new Color(1,0,0);
				m_RemainTitleLabel.color = color;
				m_RemainTimeLabel.color = color;
				m_RemainTimeLabel.text = "End";
				break;
		}

        m_GuildTabButton.gameObject.SetActive(true);
        m_PlayerTabButton.gameObject.SetActive(true);
        m_RuleTabButton.gameObject.SetActive(true);
        m_ChangeInfoButton.gameObject.SetActive(false);
        m_GuildListObj.gameObject.SetActive(false);
        m_PlayerListObj.gameObject.SetActive(false);
        m_RuleListObj.gameObject.SetActive(false);
        m_AggregatingLabel.gameObject.SetActive(false);
        m_GuildNotFoundLabel.gameObject.SetActive(false);
        m_PlayerNotFoundLabel.gameObject.SetActive(false);

		// Runs before the switch so the chosen tab's list survives, if already built, while the
		// others are freed.
		DestroyOtherRankingPanels(infoType);

		switch (infoType)
		{
			case RankingType.Guild:
			{
				//ギルドランキングリスト生成
				if( m_GuildListInitialized == false )
				{
					// Built only on the first render of this tab since it was last freed. Later
					// renders reuse the rows.
					CreateGuildList(m_RankingListInfo.guildList);
					m_GuildListInitialized = true;
				}

                // The active tab's button is disabled and its collider turned off so it cannot be
                // pressed again. The other two buttons are enabled.
                m_GuildTabButton.collider.enabled = false;
                m_GuildTabButton.isEnabled = false;
                m_PlayerTabButton.collider.enabled = true;
                m_PlayerTabButton.isEnabled = true;
                m_RuleTabButton.collider.enabled = true;
                m_RuleTabButton.isEnabled = true;

                m_GuildListObj.gameObject.SetActive(true);
                m_GuildPanelItemList.gameObject.SetActive(false);

				// While counting, the rows stay hidden behind the aggregating label and the
				// info-switch button stays off.
				if(m_EventStatus == GuildInfoHelper.GuildEventStatus.Counting)
				{
					m_AggregatingLabel.gameObject.SetActive(true);
				}
				else
				{
	                m_GuildPanelItemList.gameObject.SetActive(true);
	                m_ChangeInfoButton.gameObject.SetActive(true);
					// The not-found label shows only when the list produced zero rows.
					m_GuildNotFoundLabel.gameObject.SetActive((m_GuildListItems.Count <= 0));
				}
			}
			break;

			case RankingType.Player:
			{
				//ユーザーギルドランキングリスト生成
				if( m_UserGuildListInitialized == false )
				{
					CreateUserGuildList(m_RankingListInfo.userGuildList);
					m_UserGuildListInitialized = true;
				}
				
                m_GuildTabButton.collider.enabled = true;
                m_GuildTabButton.isEnabled = true;
                m_PlayerTabButton.collider.enabled = false;
                m_PlayerTabButton.isEnabled = false;
                m_RuleTabButton.collider.enabled = true;
                m_RuleTabButton.isEnabled = true;

                m_PlayerListObj.gameObject.SetActive(true);
                m_PLayerPanelItemList.gameObject.SetActive(false);
                m_RewardBg.gameObject.SetActive(false);

				if(m_EventStatus == GuildInfoHelper.GuildEventStatus.Counting)
				{
					m_AggregatingLabel.gameObject.SetActive(true);
				}
				else
				{
	                m_PLayerPanelItemList.gameObject.SetActive(true);
					m_ChangeInfoButton.gameObject.SetActive(true);
					m_PlayerNotFoundLabel.gameObject.SetActive((m_UserGuildListItems.Count <= 0));

                    m_RewardBg.gameObject.SetActive(true);

					if(m_EventStatus == GuildInfoHelper.GuildEventStatus.Finished)
					{	//集計後
						// After the ranking ends, the ended label replaces the next-reward
						// progress.
						m_RankingEndedLabel.gameObject.SetActive(true);
						m_NextTotalRewardObj.SetActive(false);
					}
					else
					{	//開催中
						m_RankingEndedLabel.gameObject.SetActive(false);
						m_NextTotalRewardObj.SetActive(true);
						// A zero target skips the division and only zeroes the slider. Example:
						// currentPoint 30 out of point 120 gives the label "30/120" and a slider
						// value of 0.25.
						if(m_RankingListInfo.nextTotalReward.point != 0)
						{
							m_NextTotalPointLabel.text = m_RankingListInfo.nextTotalReward.currentPoint + "/" + m_RankingListInfo.nextTotalReward.point;
							m_NextTotalRewardSlider.value = (float)m_RankingListInfo.nextTotalReward.currentPoint / (float)m_RankingListInfo.nextTotalReward.point;
						}
						else
						{
							m_NextTotalRewardSlider.value = 0.0f;
						}
					}
				}
			}
			break;
			
			case RankingType.Rule:
			{
				if( m_GuildRankingRuleListInitialized == false )
				{
					CreateGuildRankingRuleList(m_RankingListInfo.ruleImgList);
					m_GuildRankingRuleListInitialized = true;
				}
				
				m_GuildTabButton.collider.enabled = true;
				m_GuildTabButton.isEnabled = true;
				m_PlayerTabButton.collider.enabled = true;
				m_PlayerTabButton.isEnabled = true;
                m_RuleTabButton.collider.enabled = false;
                m_RuleTabButton.isEnabled = false;

                // The Rule tab ignores Counting and shows its images in every status past NotOpen.
                m_RuleListObj.gameObject.SetActive(true);
                m_RulePanelItemList.gameObject.SetActive(true);
            }
            break;
		}
    }



    /// <summary>
    /// ギルドリストアイテム選択
    /// </summary>
    private void OnSelectGuildListItem( UI_GuildRankingListItem item )
    {
        // Opens the detail view for the chosen row's guild id. Nothing else runs after it
        // completes.
        RequestGuildInfo( item.m_guildInfo.id, () =>
        {
        });
    }

	/// <summary>
	/// ユーザーギルドリストアイテム選択
	/// </summary>
	private void OnSelectUserGuildListItem( UI_UserGuildListItem item )
	{
	}


	/// <summary>
	/// ギルドタブボタン
	/// </summary>
	private void OnClickGuildButton( GameObject buttonObj )
	{
		// Each tab handler stores its choice before rendering, so a later ranking response
		// re-renders the same tab.
		m_RankingType = RankingType.Guild;
		ChangeRankingType(m_RankingType);
	}
	
	/// <summary>
	/// プレイヤータブボタン
	/// </summary>
	private void OnClickPlayerButton( GameObject buttonObj )
	{
		m_RankingType = RankingType.Player;
		ChangeRankingType(m_RankingType);
	}

	/// <summary>
	/// ルールボタン
	/// </summary>
	private void OnClickRuleButton( GameObject buttonObj )
	{
		m_RankingType = RankingType.Rule;
		ChangeRankingType(m_RankingType);
	}
	
	/// <summary>
	/// 報酬ボタン
	/// </summary>
	private void OnClickRewardButton(GameObject buttonObj)
	{
		// A rankingId of zero is treated as no event held, and no reward screen opens.
		if( m_RankingListInfo.rankingId == 0 )
		{
			//イベントが未開催
			return;
		}
		//報酬一覧画面表示
		GameObject goReward = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_GuildRankingReward")) as GameObject;
		goReward.transform.parent = this.gameObject.transform;
		goReward.transform.localScale = Vector3.one;
		goReward.transform.localPosition = Vector3.zero;
		
		UI_GuildRankingReward reward = goReward.GetComponent<UI_GuildRankingReward>();
		// The reward screen is parented to this screen and given the current ranking id.
		reward.Open( m_RankingListInfo.rankingId );


	}
	
	/// <summary>
	/// 画面切り替えボタン
	/// </summary>
	private void OnClickChangeInfoButton(GameObject buttonObj)
	{
		switch( m_RankingType )
		{
		    case RankingType.Guild:
			{
				// Flips between GUILD and GUILD_MASTER, then applies the new value to every
				// existing row.
				if(m_CurrentGuildDisplayType == UI_GuildRankingListItem.DisplayType.GUILD)
				{
					//現在のギルド表示から切り替える情報を変更
					m_CurrentGuildDisplayType = UI_GuildRankingListItem.DisplayType.GUILD_MASTER;
				}
				else
				{
					//現在のギルド以外の表示から切り替える情報を変更
					m_CurrentGuildDisplayType = UI_GuildRankingListItem.DisplayType.GUILD;
				}
				foreach( UI_GuildRankingListItem item in m_GuildListItems )
				{
					item.SwitchDisplayedInfo(m_CurrentGuildDisplayType);
				}
			}
			break;
			
		    case RankingType.Player:
			{
				if(m_CurrentUserDisplayType == UI_UserGuildListItem.DisplayType.GUILD)
				{
					//現在のギルド表示からプロフィールに切り替える情報を変更
					m_CurrentUserDisplayType = UI_UserGuildListItem.DisplayType.PROFILE;
				}
				else
				{
					//現在のギルド以外の表示から切り替える情報を変更
					m_CurrentUserDisplayType = UI_UserGuildListItem.DisplayType.GUILD;
				}
				// Player rows flip between GUILD and PROFILE in the same way.
				foreach( UI_UserGuildListItem item in m_UserGuildListItems )
				{
					item.SwitchDisplayedInfo(m_CurrentUserDisplayType);
				}
			}
			break;

		    // The Rule tab has no alternate info and ignores the button.
		    case RankingType.Rule:
			break;
		}
	}
	/// <summary>
	/// 戻るボタン
	/// </summary>
	private void OnBackButton()
	{
		// Returns to the ranking view. The detail screen stays under m_DetailObj, hidden, until
		// the next RequestGuildInfo replaces it.
		m_InfoType = InfoType.Ranking;
		ChangeInfoType(m_InfoType);
	}
}
