/*
 * Stores the player's stamp data: every loaded stamp keyed by stampId together with its texture,
 * the list of stamps the player owns, and two fixed six-slot decks for the lobby and in-game.
 * Decks and the owned list are resolved against the full dictionary, so they share the same Param
 * objects and textures. AddStampData therefore has to run before SetStampDeck or SetMyStampData
 * for the entries to pick up textures. ExtractStampAllList trims the dictionary to a given id list
 * and hands the remaining entries to StampManager to unload. The getters return null or default
 * stamp ids for stamps or slots that are not known.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// スタンプ情報クラス
/// </summary>
public class StampData {

	public class Param
	{
		public int		key;					// 所持スタンプキー
		public int		stampId; 				// スタンプ番号
		public string	stampImg; 				// スタンプ画像名
		public string	seName;					// スタンプ効果音
		public string 	imageFilePath = null;	// APIから受け取ったファイルパス
		public string	seFilePath = null;
		public Texture2D tex;					// テクスチャ

		public Param() { }
		/// <summary>
		/// A null source leaves every field at its default.
		/// </summary>
		public Param( StampModel.StampReceiveParam param){
			if( param == null ) return;
			this.key = param.ustId;
			this.stampId = param.stId;
			this.stampImg = param.img;
			this.seName = param.se;
		}
		
		
	}

	// スタンプ編成デッキタイプ
	public enum DeckType
	{
		Lobby = 1,
		Ingame
	};

	public const int MAX_STAMP_NUM = 6;

    // デッキ編成
	private Param[] m_stampLobbyDeck = new Param[MAX_STAMP_NUM];		// ロビーデッキ
	private Param[] m_stampIngameDeck = new Param[MAX_STAMP_NUM];		// ゲーム中デッキ
	// 自分の所持スタンプ
	private List<Param> m_stampMyList = new List<Param>();
	// 所持・未所持含めた全スタンプ
	private Dictionary<int, Param> m_stampAllList = new Dictionary<int, Param>();
	//---------------------------------
	// 初期化
	//---------------------------------

	/// <summary>
	/// 各種情報をクリア
	/// </summary>
	public void Clear()
	{
		Param[] temp = new Param[MAX_STAMP_NUM];
		// Both decks point at the same empty array until SetStampDeck replaces one of them.
		this.m_stampIngameDeck = this.m_stampLobbyDeck = temp;
		this.m_stampMyList.Clear();
		this.m_stampAllList.Clear();
	}

	/// <summary>
	/// スタンプデッキのセットアップ
	/// </summary>
	public void SetStampDeck( Param[] param, DeckType type ){
		if( param == null ) return ;
		// A deck whose length is not exactly MAX_STAMP_NUM is ignored, and the stored deck stays
		// unchanged.
		if(param.Length != MAX_STAMP_NUM){
			return;
		}
		Param[] deckParam = new Param[MAX_STAMP_NUM];
		for(int i = 0; i < MAX_STAMP_NUM; i++)
		{
			// A loaded entry replaces the incoming one; stamps not yet in the dictionary are kept
			// as given, without a texture.
			if(this.m_stampAllList.ContainsKey(param[i].stampId))
			{
				deckParam[i] = this.m_stampAllList[param[i].stampId];
			} 
			else
			{
				deckParam[i] = param[i];
			}
		}
		switch(type){
		case DeckType.Lobby:
			m_stampLobbyDeck = deckParam;
			break;
		case DeckType.Ingame:
			m_stampIngameDeck = deckParam;
			break;
		}
	}

	/// <summary>
	/// ユーザーのスタンプ情報セット
	/// </summary>
	public void SetMyStampData( List<Param> stampList )
	{
		if( stampList == null ) return ;
		this.m_stampMyList.Clear();

		foreach( Param stampParam in stampList ){
			// Owned stamps not yet in the dictionary are dropped from the owned list.
			if( this.m_stampAllList.ContainsKey(stampParam.stampId ) ){
				this.m_stampMyList.Add( this.m_stampAllList[stampParam.stampId] );
			}
		}
	}

	/// <summary>
	/// スタンプのの全リストをセットアップ
	/// </summary>
	public void AddStampData(AssetsModel asset, List<Param> stampList)
	{
		
		if( stampList == null ) return ;

		foreach( Param stampparam in stampList ){

			AssetModel assetModel = asset.results[stampparam.imageFilePath];
			// Only stamps whose image asset was loaded are stored; an existing entry with the same
			// stampId is overwritten.
			if(assetModel != null)
			{
				stampparam.tex = assetModel.asset as Texture2D;
				if(this.m_stampAllList.ContainsKey(stampparam.stampId))
				{
					this.m_stampAllList[stampparam.stampId] = stampparam;
				} else
				{
					this.m_stampAllList.Add(stampparam.stampId, stampparam);
				}
			}
		}
	}

	/// <summary>
	/// 所持済みスタンプをキャッシュリストに移す
	/// </summary>
	public void ExtractStampAllList(List<int> stampIdList)
	{
		if(Util.Empty(stampIdList))
		{
			return ;
		}
		
		Dictionary<int, Param> updateList = new Dictionary<int, Param>();
		Dictionary<int, Param> clearList = new Dictionary<int, Param>(this.m_stampAllList);

		for(int i = 0; i < stampIdList.Count; i++)
		{
			if(this.m_stampAllList.ContainsKey(stampIdList[i]))
			{
				updateList.Add(stampIdList[i], this.m_stampAllList[stampIdList[i]]);
				clearList.Remove(stampIdList[i]);
			}
		}
		
		// The dictionary is replaced only when at least six listed ids were found. With 10 stored
		// and 7 found, 7 remain and 3 are unloaded. The unmatched entries are passed to Unload in
		// both cases.
		if(updateList.Count >= 6)
		{
			this.m_stampAllList = new Dictionary<int, Param>(updateList);
		}
		
		List<Param> deleteList = new List<Param>(clearList.Values);
		
		Singleton<StampManager>.I.Unload(deleteList);
	}

	/// <summary>
	/// スタンプデッキの取得
	/// </summary>
	public Param[] GetStampDeck( DeckType type ){
		// An unknown deck type returns a fresh array of six nulls.
		Param[] param = new Param[MAX_STAMP_NUM];
		switch(type){
		case DeckType.Lobby:
			param = m_stampLobbyDeck;
			break;
		case DeckType.Ingame:
			param = m_stampIngameDeck;
			break;
		}
		
		return param;
	}
	
	/// <summary>
	/// スタンプ情報のリスト取得
	/// </summary>
	public List<Param> GetMyStampList(){
		//パネルのセットアップ時に参照
		return m_stampMyList;
	}

	/// <summary>
	/// 全スタンプリスト
	/// </summary>
	public List<Param> GetAllStampList(){
		// Returns a copy, so changes to it do not touch the dictionary.
		return new List<Param>(this.m_stampAllList.Values);
	}
	
	/// <summary>
	/// スタンプデッキのスタンプ番号取得
	/// </summary>
	public int[] GetDeckIds( DeckType type ){
		
		Param[] param = GetStampDeck( type );
		int[] ids = new int[MAX_STAMP_NUM];
		for(int i = 0; i < MAX_STAMP_NUM; i++){
			// An empty slot reports id 1.
			if( param[i] == null ){
				// 未設定だった場合はデフォルトスタンプセット
				ids[i] = 1;
			}else{
				ids[i] = param[i].stampId;
			}
		}
		return ids;
	}

	/// <summary>
	/// 指定したスタンプ番号のスタンプ取得
	/// </summary>
	/// <param name="stampId"></param>
	public Texture2D GetStampTex( int stampId ){
		// Unknown or negative ids return null.
		if( !this.m_stampAllList.ContainsKey( stampId ) || stampId < 0 ){
			return null;
		}
		return this.m_stampAllList[stampId].tex;
	}

	/// <summary>
	/// スタンプキャッシュの作成が終了しているか
	/// </summary>
	/// <returns><c>true</c>, if preloaded was ised, <c>false</c> otherwise.</returns>
	/// <param name="stampId">Stamp identifier.</param>
	public bool IsPreloaded( int stampId ){
		// True once AddStampData has stored the stamp with a loaded texture.
		return this.m_stampAllList.ContainsKey( stampId );
	}

	/// <summary>
	/// SE名取得
	/// </summary>
	public string GetSeName( int stampId ){
		if( !this.m_stampAllList.ContainsKey( stampId ) || stampId < 0 ){
			return null;
		}
		return this.m_stampAllList[stampId].seName;
	}

}
