/*
 * Adapts the infinite-mode unit picker to a fixed-party dungeon. SetParyFixDungeionInfo must run
 * first: it supplies the party whose deck, restriction and event deck id the overrides read, the
 * rental units and the callback that saves the party. SetRentalInfo supplies rental cards and
 * weapons, which RefreshUnitData reapplies after every base refresh. Rental cards are kept out of
 * the stock list, there is no cost check, and each restriction marker is reset to NONE.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UI_PartyFixDungeonUnitSelectList : UI_InfiniteUnitSelectList
{
	//ダンジョン情報
	private DungeonDeckListModel.DungeonPartyInfo m_dungeonInfo = null;
	//編成完了時処理
	private System.Action<int, List<UnitModel.Param>, System.Action<bool>> OnPartyUpdate = null;
	//レンタル貸し出しユニット
	private List<UnitModel.Param> m_rentalAbleUnit = null;

	//レンタル　カード
	private	List<CardModel.Param>	m_rentalCardList = null;
	//レンタル　ボーガン
	private List<WeaponModel.Param>	m_rentalWeaponList = null;

	/// <summary>
	/// デッキ取得
	/// </summary>
	protected override DeckModel.Param GetDeckModel( int _deckNo )
	{
		//情報チェック
		if( m_dungeonInfo == null ){
			// Ignores _deckNo: the dungeon party has a single deck.
			return null;
		}
		return m_dungeonInfo.Deck;
	}

	/// <summary>
	/// 編成情報を設定
	/// </summary>
	/// <param name="_info">編成情報</param>
	public void SetParyFixDungeionInfo( DungeonDeckListModel.DungeonPartyInfo _info, List<UnitModel.Param> _rentalUnits, System.Action<int, List<UnitModel.Param>, System.Action<bool>> _onPartyUpdate )
	{
		//情報設定
		m_dungeonInfo = _info;

		//チーム名を設定
		m_LabelParty.text = m_dungeonInfo.deckNameList;

		//貸出可能リストを設定
		m_rentalAbleUnit = _rentalUnits;

		//編成完了時処理
		OnPartyUpdate = _onPartyUpdate;
	}

	/// <summary>
	/// レンタル可能な入口のパーティー
	/// </summary>
	public void SetRentalInfo( List<CardModel.Param> _cards, List<WeaponModel.Param> _weapons )
	{
		m_rentalCardList	= _cards;
		m_rentalWeaponList	= _weapons;
	}

	/// <summary>
	/// デッキの設定
	/// </summary>
	/// <param name="deckNo">デッキ番号（０～）.</param>
	protected override void SetDeckNo( int deckNo )
	{
		//情報チェック
		if( m_dungeonInfo == null ){
			return;
		}

		//デッキ情報がなかったら終了
		DeckModel.Param info = m_dungeonInfo.deck.FirstOrDefault();
		if( info == null ){
			return;
		}

		//塊表示をデッキの中身を参照して再設定
		foreach( var pair in m_SelectUnits.Select( ( v, i ) => new { v = v, i = i } ) )
		{
			// Every slot is cleared first so slots absent from the deck do not keep units from an
			// earlier deck.
			m_SelectUnits[pair.i] = null;
		}
		
		foreach( UnitModel.Param model in info.units )
		{
			if( model.order != -1 ) {
				// Order is the slot index; units with order -1 are not placed.
				m_SelectUnits[model.order] = model;
			}
		}
	}

	/// <summary>
	/// 編成中ユニットを更新
	/// </summary>
	protected override void UpdateSelectItems()
	{
		// パーティ更新
		base.UpdateSelectItems();

		//編成済みは制限リストを「選択不能」に変更する
		//※ このシーンで持っている編成情報が最新情報
		//(ソート、フィルター毎のカウントその他は、根本的な常設モードの仕様が必要)
		foreach( var pair in m_SlotUnits.Select( ( v, i ) => new { v = v, i = i } ) ){
			// Resets the marker at each slot index to NONE after the base update.
			m_DeckRestrictList[pair.i].SwitchMode( UI_InfiniteRestrictItem.Mode.NONE, true );
		}

		//所持ユニット数を更新
		List<UnitModel.Param> stocks = m_StockUnits.FindAll( o => o.IsRentalCard == false );
		// Counts owned units only, leaving rental cards out of the number.
		m_LabelUnitNum.text = string.Format( "{0}", stocks.Count );
		//編成完了ボタンの選択可能状態を更新
		//状態
		bool isEnable = IsValidSelectUnits() || Util.Size( m_rentalAbleUnit ) > 0;
		m_ButtonOK.collider.enabled = isEnable;
		m_ButtonOK.isEnabled = isEnable;
	}

	/// <summary>
	/// 必要コストチェック
	/// </summary>
	/// <returns></returns>
	protected override bool IsValidCost()
	{
		//クエスト編成ではコストの制限はない
		return true;
	}

	/// <summary>
	/// デッキ更新リクエストを送信
	/// </summary>
	/// <param name="units"></param>
	/// <param name="onComplete"></param>
	protected override void RequestDeckUpdate( UnitModel.Param[] units, System.Action<bool> onComplete )
	{
		// DungeonPartyInfoのデッキ情報を更新する
		OnPartyUpdate( m_dungeonInfo.eventDeckId, units.ToList(), onComplete );
	}

	/// <summary>
	/// ユニット一覧表示フィルタ（制限関連）
	/// </summary>
	protected override bool FilterUnit( UnitModel.Param u )
	{
		//レンタルカードは上書きされていまい、修正が必要なので、ここでは処理を通さない
		if( u.IsRentalCard == true ){
			// Rental cards are left out of the stock list entirely, before the base filter runs.
			return false;
		}
		return base.FilterUnit( u );
	}

	/// <summary>
	/// 現在の制限情報を取得する
	/// </summary>
	/// <returns>制限情報</returns>
	protected override QuestRestrict CurrentRestrict() 
	{
		//編成制限が設定されている場合それを、なければ基底クラスから（※通常はクラスアップ経路等に使われているはず）
		if( m_dungeonInfo == null ) {
			return base.CurrentRestrict();
		}
		// The party's own restriction replaces the base one once a party is set.
		return m_dungeonInfo.restrict;
	}

	/// <summary>
	/// 選択できるユニットかチェック
	/// </summary>
	/// <param name="item"></param>
	/// <returns></returns>
	protected override UI_UnitSelectList.Error IsSelectableItem( UI_UnitListItem item ) 
	{
		if( IsSelectedUnitItem( item ) ) {
			return UI_UnitSelectList.Error.AlreadySelected;
		}
		//制限リストのチェック
		if( RestrictFilterUnit( item.m_Unit, null ) == true ) {
			// Units that fail the restriction filter are refused with IsImmportant.
			return UI_UnitSelectList.Error.IsImmportant;
		}
		return UI_UnitSelectList.Error.None;
	}

	/// <summary>通常クエストとパーティーの連動チェックは行わない</summary>
	protected override bool IsInExploreUnit( UI_UnitListItem src, UI_UnitListItem dst )
	{
		//編成中の移動でもチェック入れない
		return false;
	}

	/// <summary>
	/// ユニットデータ再取得
	/// </summary>
	protected override void RefreshUnitData()
	{
		//まず再取得して整合性を取る
		base.RefreshUnitData();

		//レンタル分データを追加設定
		UI_PartyFixDungeon.SetupRentalCard( m_rentalCardList,m_rentalWeaponList, m_dungeonInfo.deck );
	}

	/// <summary>
	/// 制限情報を更新
	/// </summary>
	/// <remarks>Deck情報を元に制限情報（色抜き・回転表示など）を更新します</remarks>
	protected override void UpdateRestrict()
	{
		// パーティ内ユニットと制限情報を同期
		for( int i = 0; i < m_StockUnitListItems.Count; i++ )
		{
			// Skips empty items, items without a unit and missing restriction entries, so the two
			// lists are matched index by index.
			if( m_StockUnitListItems[i] == null ) continue;
			if( m_StockUnitListItems[i].m_Unit == null ) continue;
			if( m_StockUnitRestrictList[i] == null ) continue;

			//制限情報のモデルを最新にする。その他情報を、編成条件に合わせて切り替える
			m_StockUnitRestrictList[i].UpdateUnitData( m_StockUnitListItems[i].m_Unit );
			m_StockUnitRestrictList[i].SwitchMode( UI_InfiniteRestrictItem.Mode.NONE, true );
		}
	}
}
