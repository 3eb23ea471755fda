/*
 * Builds the scrollable vote match-up list. There is one tab per section, and each section shows
 * either its current round or its decided past rounds. ChangeView builds m_List from the master
 * data. SetupMatchUpList then reuses or instantiates rows, refreshes each one, stacks them in the
 * scroll view and sizes the panel clip. Tab, date and result buttons stay disabled until every row
 * reports its icon load through OnLoadEnd. Show reveals the rows one after another and keeps the
 * panel dirty while any entry animation runs. Tapping a row writes its section and match-up into
 * the shared work and calls the select delegate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UI_VoteMatchUpListView : UI_VoteMatchUpViewBase {
	#region constants

	const string ROUND_BG_SPRITE_NAME_IN_SESSION	= "vote_tab_base_01";
	const string ROUND_BG_SPRITE_NAME_RESULTS		= "vote_tab_base_02";
	const string LIST_ITEM_PREFAB_PATH				= "UI/Prefabs/Vote/UI_VoteMatchUpListItem";

	static readonly Vector3 VectorOne = Vector3.one;
	static readonly Color SECTION_TEXT_COLOR_SELECTED	= new Color( 255 / 255f, 255 / 255f, 255 / 255f, 255 / 255f );
	static readonly Color SECTION_TEXT_COLOR_DESELECTED	= new Color(  89 / 255f,  57 / 255f,   8 / 255f, 255 / 255f );

	#endregion //constants

	#region types

	/// <summary>
	/// UIデータクラス
	/// </summary>
	class ViewInfo {
		public List< VoteTournamentModel.TournamentInfo > Tournaments;
	}

	#endregion // types

	#region Serialize members

	[SerializeField]
	UIScrollView m_ScrollView;
	[SerializeField]
	UIPanel m_Panel;

	[SerializeField]
	UIButton[]	m_TabButtons;
	[SerializeField]
	UISprite[]	m_TabButtonBGs;
	[SerializeField]
	UILabel[]	m_SectionLabels;
	[SerializeField]
	GameObject	m_TabCursor;
	[SerializeField]
	UIButton[]	m_SwitchDateButtons;
	[SerializeField]
	GameObject[] m_DateDecorationSprites;

	[SerializeField]
	UILabel m_RoundLabel;
	[SerializeField]
	GameObject m_RoundNameBGSprite;

	[SerializeField]
	UISprite m_HeaderSprite;
	[SerializeField]
	UIButton m_ResultButton;
	/// <summary>
	/// Delay before each row's reveal; with ten rows at 0.1, the last row starts after one second.
	/// </summary>
	[SerializeField]
	float m_WaitTimePerItem = 0.1f;
	/// <summary>
	/// Pool of rows. It grows when a list needs more rows and is emptied only on destroy.
	/// </summary>
	List< UI_VoteMatchUpListItem > m_MatchUpItemList = new List< UI_VoteMatchUpListItem >();

	#endregion // Serialize members

	#region members

	/// <summary>
	/// One ViewInfo per section, in the same order as the master data's sectionList.
	/// </summary>
	List< ViewInfo > m_List;
	int m_SectionIndex;
	int m_RoundIndex;

	VoteTournamentWork m_Work;

	bool m_IsResultList;

	System.Action m_OnSelectMatchUp;
	System.Action m_OnBackButton; 

	/// <summary>
	/// Number of pooled rows used by the current list.
	/// </summary>
	int m_VisibleItemCount;
	/// <summary>
	/// Rows whose entry animation has not yet ended. Update marks the panel dirty while this is
	/// above zero.
	/// </summary>
	int m_AnimatedListItemCount;

	/// <summary>
	/// Rows whose icon load has not yet reported. The switch buttons re-enable when this reaches
	/// zero.
	/// </summary>
	int m_LoadWaitCount;
	#endregion // members

	#region implements

	/// <summary>
	/// 各種コールバックをセットします
	/// </summary>
	/// <param name="onSelectMatchUp">マッチアップが選択されたとき</param>
	/// <param name="onBackButton">戻るボタンが選ばれたとき</param>
	public void SetDelegates( System.Action onSelectMatchUp, System.Action onBackButton ) {
		m_OnSelectMatchUp = onSelectMatchUp;
		m_OnBackButton    = onBackButton;
	}

	/// <summary>
	/// アイテムを生成します
	/// </summary>
	/// <param name="count">生成する個数</param>
	public void CreateListItems( VoteTournamentWork work, int count ) {
		for ( int i = 0; i < count; ++i ) {
			// Loads the prefab and parents the clone under this view. The clone is hidden until a
			// list uses it.
			var cloned = Instantiate( Resources.Load( LIST_ITEM_PREFAB_PATH ) ) as GameObject;
			cloned.transform.SetParent( transform );
			var item = cloned.GetComponent< UI_VoteMatchUpListItem >();
			m_MatchUpItemList.Add( item );
			item.Setup();
			// With no valid asset path the row gets no animation, and its PlayRootInAnimation
			// becomes a no-op.
			if ( work.MasterData.IsAssetPathValid ) {
				item.SetRootInAnimation( Singleton< ResourceManager >.I.Load( work.MasterData.ListAnimationAssetPath ) as AnimationClip );
			}
			cloned.SetActive( false );
		};
	} // CreateListItems

	/// <summary>
	/// アイテムを表示停止し、親を自身に戻す
	/// </summary>
	void CleanUpListItems() {
		for ( int i = 0; i < m_MatchUpItemList.Count; ++i ) {
			// Moves each row back under this view and detaches it from the scroll view before a
			// rebuild.
			m_MatchUpItemList[ i ].transform.SetParent( transform, false );
			m_MatchUpItemList[ i ].SetScrollView( null );
			m_MatchUpItemList[ i ].gameObject.SetActive( false );
		};
	} // CleanUpListItems

	/// <summary>
	/// アイテムを破棄します
	/// </summary>
	void DestroyListItems() {
		for ( int i = 0; i < m_MatchUpItemList.Count; ++i ) {
			Destroy( m_MatchUpItemList[ i ] );
		};
		m_MatchUpItemList.Clear();
	} // DestroyListItems

	/// <summary>
	/// セットアップし、アイテムを表示する
	/// </summary>
	/// <param name="work">一覧情報をセットしたワーク</param>
	/// <param name="isResultList">結果一覧かどうか</param>
	public void Setup( VoteTournamentWork work, bool isResultList ) {
		m_Work = work;
		// The in-progress view starts at the selected section and round 0. The result view starts
		// at section 0 and the last result round minus one; for example, 3 gives index 2.
		ChangeView( isResultList, !isResultList ? m_Work.SelectedSectionIndex : 0, !isResultList ? 0 : m_Work.CalcLastResultRound() - 1 );
	} // Setup

	/// <summary>
	/// 表示を変更します
	/// </summary>
	/// <param name="isResultList">結果一覧であるかどうか</param>
	/// <param name="sectionIndex">選択するセクション</param>
	/// <param name="roundIndex">選択するラウンド</param>
	void ChangeView( bool isResultList, int sectionIndex, int roundIndex ) {
		m_IsResultList = isResultList;
		m_List = new List< ViewInfo >( m_Work.MasterData.sectionList.Count );
		// True only for a result list whose chosen section has more than one history entry. It
		// shows or hides the date buttons on every section alike.
		var isHistoryNotEmpty = isResultList && m_Work.MasterData.sectionList[ sectionIndex ].historyList.Count > 1;
		for ( var i = 0; i < m_Work.MasterData.sectionList.Count; ++i ) {
			var list = new ViewInfo();
			if ( isResultList ) { // 結果一覧表示
				list.Tournaments = m_Work.MasterData.sectionList[ i ].historyList;
			} else { // 途中経過一覧の各組の参加者たちの表示専用データをセットし
				// The in-progress view has a single round per section, so roundIndex must be 0
				// here.
				list.Tournaments = new List< VoteTournamentModel.TournamentInfo > () { m_Work.MasterData.sectionList[ i ].current }; // 勝者は未定のため対象組の情報のみとする
			}
			m_List.Add( list );

			// 各セクション名を設定
			m_SectionLabels[ i ].text = m_Work.MasterData.sectionList[ i ].sectionName;

			// 日付範囲の飾りを非表示に
			m_DateDecorationSprites[ i ].SetActive( !isResultList );
			// 日付切り替えボタンが非表示に
			m_SwitchDateButtons[ i ].gameObject.SetActive( isHistoryNotEmpty );
		}

		// 切り替えつつ、ボタン、投票記憶数ヘッダー画像
		m_RoundNameBGSprite.SetActive( isResultList );
		m_HeaderSprite.spriteName = ( !isResultList ) ? ( ROUND_BG_SPRITE_NAME_IN_SESSION ) : ( ROUND_BG_SPRITE_NAME_RESULTS );
		// The result button appears only in the in-progress view, and only when HasResultRound is
		// true.
		m_ResultButton.gameObject.SetActive( !isResultList && m_Work.HasResultRound() );

		// セットアップ
		SetupMatchUpList( sectionIndex, roundIndex );
	} // ChangeView

	/// <summary>
	/// リストビューを表示します
	/// </summary>
	public override void Show() {
		// Hides the visible rows, then activates the view before starting the coroutine, since
		// Unity cannot start one on an inactive object.
		for ( int i = 0; i < m_VisibleItemCount; ++i ) {
			m_MatchUpItemList[ i ].gameObject.SetActive( false );
		} // for i
		gameObject.SetActive( true );
		StartCoroutine( ExecListAnimation() );
	}
	/// <summary>
	/// リストビューを非表示にします
	/// </summary>
	public override void Hide() {
		gameObject.SetActive( false );
	}

	/// <summary>
	/// リストのアニメーションを中止します
	/// </summary>
	void StopListAnimation() {
		// Stops ExecListAnimation, and resets the counter so Update stops dirtying the panel.
		StopAllCoroutines();
		m_AnimatedListItemCount = 0;
	} // StopListAnimation

	/// <summary>
	/// ラウンド一覧のアイテムを生成し、表示します
	/// </summary>
	void SetupMatchUpList( int sectionIndex, int roundIndex ) {
		// リストの停止
		StopListAnimation();
		// The scroll view stays hidden while the rows are rebuilt.
		m_ScrollView.gameObject.SetActive( false );
		var list = m_List[ sectionIndex ].Tournaments[ roundIndex ].matchUpInfoList;

		// タブを選択されたセクションに合わせて表示
		SetTab( sectionIndex );

		// 対象のラウンド表示
		if ( m_IsResultList ) {
			// 対象のセクションの確定した過去ラウンドの表示
			m_RoundLabel.text = m_Work.MasterData.sectionList[ sectionIndex ].historyList[ roundIndex ].roundName;
		} else {
			// 対象のセクションの開催中ラウンドの表示
			m_RoundLabel.text = m_Work.MasterData.sectionList[ sectionIndex ].current.roundName;
		}
		CleanUpListItems();
		// 表示対象の個数を設定し、
		m_VisibleItemCount = m_LoadWaitCount = list.Count;
		// 個数分のオブジェクトを生成
		int createCount = m_VisibleItemCount - m_MatchUpItemList.Count;
		// Creates only the shortfall; for example, 5 pooled rows and 8 needed gives 3 new ones.
		if ( 0 < createCount ) {
			CreateListItems( m_Work, createCount );
		}

		// スイッチボタンを一旦停止
		SetEnableListSwitchButtons( false );

		var posCache = Vector3.zero;
		// One flag per RoundType value, indexed by the int roundType, so the enum values must run
		// from 0 up.
		bool[] isTypeCache = new bool[ System.Enum.GetValues( typeof( VoteTournamentModel.MatchUpInfo.RoundType ) ).Length ];
		for ( int i = 0; i < m_VisibleItemCount; ++i ) {
			var refreshTarget = m_MatchUpItemList[ i ];
			refreshTarget.SetScrollView( m_ScrollView );
			var tournament = list[ i ].matchUpCharaInfoList;
			var viewData = new List< UI_VoteMatchUpListItem.ViewData >( tournament.Count );
			for ( var j = 0; j < tournament.Count; ++j ) {
				viewData.Add(
					new UI_VoteMatchUpListItem.ViewData {
						card  = m_Work.MasterData.sectionList[ sectionIndex ].FindEntryChracter( tournament[ j ].no ),
						votes = m_IsResultList ? ( tournament[ j ].votes ) : ( tournament[ j ].votes ),
						isWin = tournament[ j ].IsWin,
					}
				);
			} // for j
			// Only the first row of each round type shows a banner. For example, types 2, 2, 3
			// become 2, None, 3.
			var roundType = ( !isTypeCache[ list[ i ].roundType ] ) ? ( list[ i ].roundType ) : ( ( int )VoteTournamentModel.MatchUpInfo.RoundType.None ); // 2人以上同じタイプがいたら、1種類目以外の画像タイプはType0にする
			isTypeCache[ list[ i ].roundType ] = true;
			refreshTarget.Refresh( viewData, m_IsResultList, roundType, OnLoadEnd );
			Vector2 margin = refreshTarget.GetMargin();
			float top = margin.y;
			Vector2 size = refreshTarget.GetSize();
			float bottom = size.y;

			// The layout moves down by the top margin plus half the row height to reach the row's
			// center. bottom holds the full height. For example, margin.y of 10 and height 240
			// place the center at -130.
			posCache.y -= ( top + bottom * .5f );
			var target = refreshTarget.gameObject;
			refreshTarget.gameObject.SetActive( true );
			refreshTarget.SetButtonDelegate( CreateButtonDelegate( sectionIndex, i ) );
			target.transform.SetParent( m_ScrollView.transform, false );
			// Subtracting GetCenter shifts the row down by half the banner height, so the collider
			// area lines up under its banner.
			target.transform.localPosition = posCache - refreshTarget.GetCenter();
			target.transform.localScale = VectorOne;

			// Moves past the lower half and another margin, so each row uses height + 2 ×
			// margin.y; the example row ends at -260.
			posCache.y -= ( bottom * .5f + top );
		}; // for i

		// Visible height is the clip height minus the softness at both edges; for example, 800 - 2
		// × 20 = 760.
		Vector3 contSize   = new Vector3( 0, m_Panel.baseClipRegion.w - m_Panel.clipSoftness.y * 2.0f, 0 );
		// If the stacked height -posCache.y fits inside that height, scrolling is disabled and the
		// clip is centered on the content. Otherwise scrolling is enabled and the clip uses the
		// full visible height.
		Vector3 contCenter = new Vector3( 0, m_Panel.baseClipRegion.y, 0 );

		// 合計サイズが表示サイズ未満であればスクロールなし
		if ( -posCache.y < contSize.y ) {
			// 動かしたコンテンツ分、範囲を狭める
			Util.ClearPanelScroll( m_Panel, -posCache * .5f + contCenter );
			// スクロール可能距離が表示範囲より短いので、スクロールを停止
			m_ScrollView.enabled = false;
		} else {
			m_ScrollView.enabled = true;
			// 動かしたコンテンツ分、範囲を広げる
			Util.ClearPanelScroll( m_Panel, contSize * .5f + contCenter );
		}

		// Stored so the tab and date buttons know the current position.
		m_SectionIndex = sectionIndex;
		m_RoundIndex = roundIndex;

		m_ScrollView.gameObject.SetActive( true );
		m_Panel.SetDirty();
	} // SetupMatchUpList

	/// <summary>
	/// リストのアニメーションを実行する
	/// </summary>
	IEnumerator ExecListAnimation() {
		// Set to the full row count before the first delay, so Update keeps dirtying the panel
		// from the start.
		m_AnimatedListItemCount = m_VisibleItemCount;
		for ( int i = 0; i < m_VisibleItemCount; ++i ) {
			yield return new WaitForSeconds( m_WaitTimePerItem );
			m_MatchUpItemList[ i ].gameObject.SetActive( true );
			// Only the first six rows play the entry sound.
			m_MatchUpItemList[ i ].PlayRootInAnimation( OnListAnimationEnd, ( 6 > i ) );
		} // for
	} // ExecListAnimation
	void OnListAnimationEnd() {
		--m_AnimatedListItemCount;
	}

	void Update() {
		if ( m_AnimatedListItemCount > 0 ) {
			m_Panel.SetDirty();
		}
	} // Update

	void OnLoadEnd() {
		--m_LoadWaitCount;
		// The buttons re-enable once, when the last pending row reports.
		if ( m_LoadWaitCount == 0 ) {
			SetEnableListSwitchButtons( true );
		}
	} // OnLoadEnd

	/// <summary>
	/// ボタンが押されたときのコールバックに挿入するデリゲート
	/// </summary>
	/// <param name="sectionIndex">押された対戦のセクション</param>
	/// <param name="matchUpIndex">押された対戦</param>
	/// <returns>ボタンが押されたときのコールバック</returns>
	System.Action CreateButtonDelegate( int sectionIndex, int matchUpIndex ) {
		// Each row's closure captures its own section and match-up index.
		return () => {
			// 対象の組を記録
			m_Work.SelectedSectionIndex = sectionIndex;
			m_Work.SelectedMatchUpIndex = matchUpIndex;
			// 対象の組を決定して、結果画面へ
			m_OnSelectMatchUp();
		};
	} // CreateButtonDelegate

	/// <summary>
	/// リスト切り替え用ボタンの有効性を変更する
	/// </summary>
	/// <param name="isEnable">有効化するか</param>
	void SetEnableListSwitchButtons( bool isEnable ) {
		// 日付表示エリア切り替えボタンの有効性を設定し
		for ( var i = 0; i < m_TabButtons.Length; ++i ) {
			m_TabButtons[ i ].isEnabled = isEnable;
		}
		for ( var i = 0; i < m_SwitchDateButtons.Length; ++i ) {
			m_SwitchDateButtons[ i ].isEnabled = isEnable;
		}
		// 結果を見るボタンの有効性も設定
		if ( m_ResultButton.gameObject.activeSelf ) {
			m_ResultButton.isEnabled = isEnable;
		}
	} // SetEnableListSwitchButtons

	/// <summary>
	/// ボタンが選択されたとき
	/// </summary>
	/// <param name="go">選択されたオブジェクト</param>
	void OnButton( GameObject go ) {
		switch ( go.name ) {
		case "ButtonTournament" :
			Singleton<NotificationManager>.I.Open( NetworkManager.APP_HOST + m_Work.MasterData.tournamentUrl );
			break;
		case "ButtonTabLeft" :
			// The tabs are fixed to sections 0 and 1 and keep the current round index.
			SetupMatchUpList( 0, m_RoundIndex );
			break;
		case "ButtonTabRight" :
			SetupMatchUpList( 1, m_RoundIndex );
			break;
		case "ButtonSwitchDateNext" :
			// Wraps forward; with 3 rounds, index 2 goes to 0.
			SetupMatchUpList( m_SectionIndex, ( m_RoundIndex + 1 ) % m_List[ m_SectionIndex ].Tournaments.Count );
			break;
		case "ButtonSwitchDatePrev" :
			// Adding Count before subtracting keeps the value non-negative; index 0 of 3 gives (0
			// + 3 - 1) % 3 = 2.
			SetupMatchUpList( m_SectionIndex, ( m_RoundIndex + m_List[ m_SectionIndex ].Tournaments.Count - 1 ) % m_List[ m_SectionIndex ].Tournaments.Count );
			break;
		case "ButtonResult" :
			// Switches to the result view at the last result round.
			ChangeView( true, m_SectionIndex, m_Work.CalcLastResultRound() - 1 );
			break;
		case "ButtonBack" :
			// From a result list before the vote ends, Back returns to the in-progress view;
			// otherwise it calls the back delegate.
			if ( m_IsResultList && !m_Work.IsVoteEnd() ) {
				ChangeView( false, m_SectionIndex, 0 );
			} else {
				Util.SafeInvoke( m_OnBackButton );
			}
			break;
		}
	} // OnButton

	/// <summary>
	/// タブのセクションを変更します
	/// </summary>
	/// <param name="index">オンにするセクションのインデックス</param>
	void SetTab( int index ) {
		for ( var i = 0; i < m_TabButtons.Length; ++i ) {
			// sel is true for the tabs that are not chosen. The chosen tab hides its button, shows
			// its background and turns its label white.
			var sel = i != index;
			m_TabButtons[ i ].gameObject.SetActive( sel );
			m_TabButtonBGs[ i ].enabled = !sel;
			m_SectionLabels[ i ].color = ( !sel )
				? ( SECTION_TEXT_COLOR_SELECTED )
				: ( SECTION_TEXT_COLOR_DESELECTED );
		}

		// Moves the cursor under the chosen tab's parent and centers it there.
		m_TabCursor.transform.SetParent( m_TabButtons[ index ].transform.parent, false );
		m_TabCursor.transform.localPosition = Vector3.zero;
	} // SetTab

	/// <summary>
	/// 破棄します
	/// </summary>
	void OnDestroy() {
		// Releases the pooled rows when the view is destroyed.
		DestroyListItems();
	} // OnDestroy

	#endregion
}
