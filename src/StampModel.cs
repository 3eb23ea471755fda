/*
 * Models the stamp list: the reply holds the lobby deck, the in-game deck and all owned stamps,
 * and the send form carries id arrays for both decks. Static helpers build icon and large image
 * paths from either a name or a numeric id.
 */
using System.Collections.Generic;

/// <summary>
/// スタンプ一覧モデル
/// </summary>
public class StampModel : BaseModel
{
	#region - クラスープロパティ -

	// 受信パラメータ
	public class Param
	{
		/// <summary>
		/// ロビー設定中のスタンプリスト // スタンプデッキのスタンプリスト
		/// </summary>
		public List<StampReceiveParam> stampDeck = new List<StampReceiveParam>() ;

		/// <summary>
		/// Another name for stampDeck: both read and write the same list.
		/// </summary>
		public List<StampReceiveParam> lobbyStampDeck
		{
			get { return stampDeck; }
			set { stampDeck = value; }
		}

		/// <summary>
		/// ゲーム中設定中のスタンプリスト
		/// </summary>
		public List<StampReceiveParam> ingameStampDeck = new List<StampReceiveParam>() ;

		/// <summary>
		/// 所持スタンプ一覧
		/// </summary>
		public List<StampReceiveParam> stampList = new List<StampReceiveParam>() ;
	}

	// スタンプ一覧受信パラメータ
	public class StampReceiveParam
	{
		/// <summary>
		/// ユーザースタンプID
		/// </summary>
		public int ustId ;

		/// <summary>
		/// スタンプID
		/// </summary>
		public int stId ;

		/// <summary>
		/// スタンプ画像パス
		/// </summary>
		public string img ;

		/// <summary>
		/// スタンプ発声SE
		/// </summary>
		public string se ;

		/// <summary>
		/// スタンプ名称
		/// </summary>
		public string name ;
	}

	/// <summary>
	/// スタンプ一覧送信パラメータ
	/// </summary>
	public class StampSendParam
	{
		// ユーザースタンプID一覧（クエスト/拠点用）
		public int[] stIds ;

		// ゲーム中スタンプ一覧
		public int[] igStIds ;
	}

	/// <summary>
	/// Starts with empty lists, so decks read before a reply are empty, not null.
	/// </summary>
	public Param result = new Param() ;

	#endregion

	#region - API -

	/// <summary>
	/// Reads all stamps; SET_DECK_URL below saves the decks.
	/// </summary>
	public static string GET_LIST_URL = "ajax/stamp/alllist";

	// 設定
	public static string SET_DECK_URL = "ajax/stamp/updatedeck";

	#endregion

	#region - パス -

	public static string GetStampImagePath( string path )
	{
		return "Stamp/Icon/" + path + ".png" ;
	}

	public static string GetStampImagePath( int id )
	{
		// Pads the id to eight digits: 123 gives "Stamp/Icon/stp_00000123.png".
		return string.Format( "Stamp/Icon/stp_{0:D8}.png", id ) ;
	}

	public static string GetStampRewardImagePath( int id )
	{
		// Same padding for the large image: 123 gives "Stamp/Image/stp_00000123_l.png".
		return string.Format( "Stamp/Image/stp_{0:D8}_l.png", id ) ;
	}

	public static string GetStampRewardImagePath( string path )
	{
		// Name form of the large image: "abc" gives "Stamp/Image/abc_l.png".
		return string.Format( "Stamp/Image/" + path + "_l.png" ) ;
	}

	#endregion
}
