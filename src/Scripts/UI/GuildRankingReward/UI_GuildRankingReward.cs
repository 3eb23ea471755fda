/*
 * Runs the guild ranking reward screen: Open stores the ranking id, resets the tab state and
 * requests the reward list from the server. A successful response replaces m_RankingRewardParam
 * and rebuilds both lists of prefab rows, ranking rewards and cumulative rewards, under their
 * panels. It then shows the ranking tab. ChangeTab keeps at most one page visible and disables the
 * button of the page on show. Close either hands control to m_OnClose or destroys the screen.
 * FrontalCollider is raised for each request and lowered when it succeeds or fails.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// ギルドランキング報酬画面UIクラス.
/// </summary>
public class UI_GuildRankingReward : MonoBehaviour
{
	#region enum
	/// <summary>
	/// None marks that no tab has been chosen yet; Open sets it so the later ChangeTab(Ranking)
	/// from the response is not skipped by the equality check.
	/// </summary>
	public enum TabType
	{
		None = -1,	// 未設定.
		Ranking,	// ランキング.
		Total,		// 累積.
	}
	#endregion

	#region SerializeField
	// タブボタン.
	[SerializeField] private UIButton 	m_RankingTabButton			= null;		///< ランキングタブボタン.
	[SerializeField] private UIButton 	m_TotalTabButton			= null;		///< 累積タブボタン.
	
	// タブページ.
	[SerializeField] private GameObject m_RankingObj				= null;		///< ランキングページオブジェクト.
	[SerializeField] private GameObject m_TotalObj					= null;		///< 累積報酬ページオブジェクト.

	// リストエリア.
	[SerializeField] private UIPanel 	m_RankingRewardList			= null;		///< ランキング報酬リスト.
	[SerializeField] private UIPanel	m_TotalRewardList			= null;		///< 累積報酬リスト.
	#endregion

	#region private
	/// <summary>
	/// Starts as an empty Param and is replaced as a whole by each successful response.
	/// </summary>
	private GuildRankingRewardListModel.Param	m_RankingRewardParam	= new GuildRankingRewardListModel.Param();		///< ランキング報酬パラメーター.

	private int m_RankingId = 0;																					///< ギルドランキング.
	
	/// <summary>
	/// Holds the tab last applied by ChangeTab; ChangeTab does nothing when asked for this same
	/// value.
	/// </summary>
	private	TabType		m_TabType			= TabType.None;		///< タブタイプ取得.

	private List<UI_GuildRankingRewardListItem>	m_RankingRewardListItems	= new List<UI_GuildRankingRewardListItem>();	///< ランキング報酬のリスト.
	private List<UI_GuildRankingTotalRewardListItem>	m_TotalRewardListItems	= new List<UI_GuildRankingTotalRewardListItem>();	///< 累積報酬のリスト.
	#endregion

	#region public
	public Action	m_OnClose					= null;		///< 閉じる時のコールバック.
	#endregion

	#region Monobehaviour functions
	// Use this for initialization
	void Awake()
	{
	}

	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	}

	#endregion

	#region Public functions
	/// <summary>
	/// 開く.
	/// </summary>
	/// <param name="rankingId">ギルドランキングID.</param>
	public void Open( int rankingId)
	{
		this.m_RankingId = rankingId;
		
		// Because the field is set to None just before, the ChangeTab call below returns at its
		// equality check. Pages and buttons keep their current state until the response arrives
		// and selects Ranking.
		this.m_TabType = TabType.None;
		ChangeTab( this.m_TabType );

		// レスポンス取得.
		RequestGuildRankingRewardList(() =>
		{
		});
	}
	
	/// <summary>
	/// 閉じる.
	/// </summary>
	public void Close()
	{
		// With a callback set, it runs once and is cleared, and the screen is not destroyed here;
		// without one, the screen destroys its own GameObject.
		if ( m_OnClose != null )
		{
			m_OnClose();
		  	m_OnClose = null;
		}
		else
		{
			// 破棄.
			Destroy( gameObject );
		}
	}
	#endregion
	
	#region Private functions
	/// <summary>
	/// タブ切り替え.
	/// </summary>
	/// <param name="tabType">タブのタイプ.</param>
	private void ChangeTab(TabType tabType)
	{
		// A click on the tab already shown skips all the work below.
		if( this.m_TabType == tabType ) return;
		
		this.m_TabType = tabType;

		// タブの開閉は一度閉じる.
		this.m_RankingTabButton.collider.enabled	= this.m_RankingTabButton.isEnabled		= true;
		this.m_TotalTabButton.collider.enabled		= this.m_TotalTabButton.isEnabled		= true;

		// At this point both buttons have just been re-enabled and both pages are hidden. The
		// switch then disables only the chosen tab's button and shows its page, so None leaves
		// both pages hidden and both buttons clickable.
		this.m_RankingObj.SetActive( false );
		this.m_TotalObj.SetActive( false );

		switch( tabType )
		{
		case TabType.Ranking:
			// The chained assignment gives isEnabled and the collider the same value, so the tab
			// already shown cannot be clicked.
			this.m_RankingTabButton.collider.enabled= this.m_RankingTabButton.isEnabled		= false;	
			this.m_RankingObj.gameObject.SetActive( true );

			break;
		case TabType.Total:
			this.m_TotalTabButton.collider.enabled	= this.m_TotalTabButton.isEnabled		= false;	
			this.m_TotalObj.gameObject.SetActive( true );

			break;
		}
	}

	/// <summary>
	/// ギルドランキング報酬獲取.
	/// </summary>
	private void RequestGuildRankingRewardList( Action onComplete )
	{
		GuildRankingRewardListSendParam sendParam = new GuildRankingRewardListSendParam();
		sendParam.rankingId = this.m_RankingId;
		// Raised before the request and lowered in both the error branch and the success branch of
		// the response.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		Singleton<NetworkManager>.I.Request(
			GuildRankingRewardListModel.URL,
			sendParam,
			( GuildRankingRewardListModel response ) =>
			{
				var error = response.Error;
				
				if (error != App.Network.Error.None)
				{
					// On error, a Yes/No dialog offers a retry that resends with the same
					// onComplete, while No switches to the fatal scene. onComplete runs only after
					// a successful response.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo
					                                           , response.Error
					                                           , (Dialog.Result sel) =>
					                                           {
						
						if (sel == Dialog.Result.Yes)
						{
							// リトライ.
							RequestGuildRankingRewardList(onComplete);
						}
						else
						{
							// フェイタル.
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					
					// Lowered right after the dialog opens; a retry raises it again through the
					// recursive call.
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					return;
				}

				// パラメーター設定.
				this.m_RankingRewardParam	= response.result;

				// ランキング報酬の生成.
				this.CreateRankingRewardList();

				// 累積報酬の生成.
				this.CreateTotalRewardList();

				// ランキングを開く.
				this.ChangeTab( TabType.Ranking );

				// Both lists are rebuilt and the ranking tab shown before onComplete runs; the
				// collider drops only afterwards.
				onComplete();
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			}
		);
	}

	/// <summary>
	/// ランキング報酬のリストアイテムの削除.
	/// </summary>
	public void DestroyRankingListItem()
	{
		// Entries whose objects were already destroyed compare equal to null in Unity and are
		// skipped.
		this.m_RankingRewardListItems.ForEach( x => {

			if ( x != null )
			{
				Destroy( x.gameObject );
			}

		} );

		// Clearing lets CreateRankingRewardList start again from an empty list.
		this.m_RankingRewardListItems.Clear();
	}

	/// <summary>
	/// ランキング報酬の生成.
	/// </summary>
	private void CreateRankingRewardList()
	{
		// Old rows are destroyed first, so a repeated response replaces the list instead of adding
		// to it.
		this.DestroyRankingListItem();

		int idx	= 0;
		foreach( GuildRankingRewardListModel.Param.RankingReward reward in this.m_RankingRewardParam.rankingRewardList )
		{
			// ランキング報酬のUI生成.
			GameObject rankingRewardItemObj = Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_GuildRankingRewardListItem")) as GameObject;
			rankingRewardItemObj.transform.parent			= m_RankingRewardList.transform;
			rankingRewardItemObj.transform.localScale		= Vector3.one;
			// Rows stack downward 130 units apart from y = 270: index 0 sits at 270, index 1 at
			// 140, index 3 at -120.
			rankingRewardItemObj.transform.localPosition	= Vector3.up * 270f + Vector3.down * 130f * idx;
			
			UI_GuildRankingRewardListItem rankingRewardItemCtrl = rankingRewardItemObj.GetComponent<UI_GuildRankingRewardListItem>();
			rankingRewardItemCtrl.Open( reward );
			this.m_RankingRewardListItems.Add( rankingRewardItemCtrl );

			idx++;
		}
	}

	/// <summary>
	/// 累積報酬のリストアイテムの削除.
	/// </summary>
	public void DestroyTotalListItem()
	{
		this.m_TotalRewardListItems.ForEach( x => {
			
			if ( x != null )
			{
				Destroy( x.gameObject );
			}
			
		} );
		
		this.m_TotalRewardListItems.Clear();
	}


	/// <summary>
	/// 累積報酬の生成.
	/// </summary>
	private void CreateTotalRewardList()
	{
		// Same rebuild rule as the ranking list: old cumulative rows go first.
		this.DestroyTotalListItem();

		int idx	= 0;
		foreach( GuildRankingRewardListModel.Param.TotalReward reward in this.m_RankingRewardParam.totalRewardList )
		{
			// 累積報酬のUI生成.
			GameObject totalRewardItemObj = Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_GuildRankingTotalRewardListItem")) as GameObject;
			totalRewardItemObj.transform.parent				= m_TotalRewardList.transform;
			totalRewardItemObj.transform.localScale			= Vector3.one;
			// Cumulative rows step down 160 units from y = 250: index 0 sits at 250, index 2 at
			// -70.
			totalRewardItemObj.transform.localPosition		= Vector3.up * 250f + Vector3.down * 160f * idx;
			
			UI_GuildRankingTotalRewardListItem totalRewardItemCtrl = totalRewardItemObj.GetComponent<UI_GuildRankingTotalRewardListItem>();
			totalRewardItemCtrl.Open( reward );
			this.m_TotalRewardListItems.Add( totalRewardItemCtrl );
			
			idx++;
		}
	}
	#endregion
	
	
	#region コールバック関数.
	/// <summary>
	/// ランキングタブ.
	/// </summary>
	public void OnClickRankingTabButton()
	{
		this.ChangeTab( TabType.Ranking );
	}
	
	/// <summary>
	/// 累積報酬タブ.
	/// </summary>
	public void OnClickTotalTabButton()
	{
		this.ChangeTab( TabType.Total );
	}

	/// <summary>
	/// 閉じるボタン.
	/// </summary>
	public void OnClickCloseButton()
	{
		this.Close();
	}
	#endregion
}
