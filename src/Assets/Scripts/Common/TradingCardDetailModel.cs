//=============================================================================
// /ajax/trading-card/detail
// トレーディングカード 詳細画面ＡＰＩモデル
//=============================================================================

/// <summary>
/// Trading card detail model.
/// </summary>
public class TradingCardDetailModel : BaseModel
{
	public static string URL = "ajax/trading-card/detail";

	public Param result = new Param();

	public class SendParam
	{
		/// <summary>
		/// This carries the id of the card whose detail is requested.
		/// </summary>
		public int tradingCardId;
	}

	public class Param
	{
		public int tradingCardId;
		public string charaName;

		/// <summary>
		/// レンタルカード情報
		/// ※カードごと排出・入手可能か
		///	※有効なデータ：null, 0以上
		///	null:レンタルカード情報なし(0以下)
		///	0以上:レンタルカードあり
		/// </summary>
		public int cardId = -1;

		/// <summary>
		/// レンタルカード情報
		/// rarity：レアリティ
		/// ※有効なデータ：1以上
		/// 1：コモン
		/// 2：アンコモン
		/// 3：レア
		/// 4：スーパーレア
		/// 5：ウルトラレア
		/// 6:レジェンド
		/// </summary>
		public int rarity = -1;

		/// <summary>
		/// ※有効なデータ：1～10
		///	属性
		///  1:火
		///	2:水
		///	3:土
		/// 4:風
		/// 5:光
		/// 6:闇
		/// 7:無
		///	通常攻撃ユニット
		/// 8:火
		/// 9:氷
		///　10:雷
		/// </summary>
		public int elementType = -1;

		/// <summary>
		/// 武器ID
		/// ※有効なデータ：1以上
		/// </summary>
		public int weaponId = -1;

		/// <summary>
		/// Evolution step
		/// 進化段階
		/// 1:通常カード
		/// 2 〜:再覚醒カード
		/// </summary>
		public int evolveStep = -1;


		/// <summary>
		/// 上級職LV
		/// </summary>
		public int advancedJobLevel = -1;

		//=====================================================================

		#region // method

		/// <summary>
		/// Determines whether rental card data.
		/// </summary>
		/// <returns><c>true</c> if has rental card; otherwise, <c>false</c>.</returns>
		public bool HasRentalCard()
		{
			// Any value from 0 upward counts as a rental card, so 0 means one is present. Only
			// negative values mean none.
			return cardId > -1;
		}

		#endregion  // method
	}
}
