using System.Collections.Generic;

/// <summary>
/// Trading card list model.
/// </summary>
public class TradingCardListModel : BaseModel
{
	public static string URL = "ajax/trading-card/list";

	public Param result = new Param();

	public class SendParam
	{
		public int page;
		public int sortType;
		public int sortDesc;
	}

	public class Param
	{
		public int page;
		public int maxPage;
		public int maxNum;
		public int num;
		public List<TradingCardInfo> tradingCards = new List<TradingCardInfo>();
		public string helpNewsUrl = string.Empty;
	}

	public class TradingCardInfo
	{
		public int id;
		public int rarity;
		/// <summary>
		/// These flags arrive as integers. Only exactly 1 reads as true; 0, 2 or any other value
		/// reads as false.
		/// </summary>
		public int isNew;
		public int isLock;
		public int hasRentalCard;

		//=====================================================================

		/// <summary>
		/// Determines whether is new.
		/// </summary>
		/// <returns><c>true</c> if is new; otherwise, <c>false</c>.</returns>
		public bool IsNew()
		{
			return isNew == 1;
		}

		/// <summary>
		/// Determines whether is lock.
		/// </summary>
		/// <returns><c>true</c> if is lock; otherwise, <c>false</c>.</returns>
		public bool IsLock()
		{
			return isLock == 1;
		}

		/// <summary>
		/// Determines whether has rental card.
		/// </summary>
		/// <returns><c>true</c> if has rental card; otherwise, <c>false</c>.</returns>
		public bool HasRentalCard()
		{
			return hasRentalCard == 1;
		}
	}
}

//=============================================================================

/// <summary>
/// Trading card list model extension.
/// </summary>
public static class TradingCardListModelExtension
{
	/// <summary>
	/// 一覧リストからサムネイルのパスを作成
	/// </summary>
	/// <returns>サムネイルパスのList</returns>
	/// <param name="tradingCards">一覧リスト</param>
	public static List<string> GetThumbnailAssetsPath(this List<TradingCardListModel.TradingCardInfo> tradingCards)
	{
		// ConvertAll keeps count and order, so each path is index-aligned with its card. An empty
		// list gives an empty list, while a null list throws NullReferenceException.
		return tradingCards.ConvertAll(tradingCardInfo =>
		{
			return AssetModel.TradingCard.GetImagePath(tradingCardInfo.id, false);
		});
	}
}
