using System.Collections.Generic;

//=============================================================================
// 現在所属しているエリアの交換所リストを表示するＡＰＩモデル
//=============================================================================

/// <summary>
/// Trade shop list model.
/// </summary>
public class TradeShopListModel : BaseModel
{
	public static string URL = "ajax/city/shoptradelist";

	public Param result = new Param();

	public class Param
	{
		public string title = string.Empty;
		public string timeInfo;
		public List<TradeShopListItemModel.Param> tradeShopItem = new List<TradeShopListItemModel.Param>();
		public List<TradeItemInfo> requirementMyItem = new List<TradeItemInfo>();
	}

	//=========================================================================

	#region // sub parameter

	/// <summary>
	/// 必要なアイテムを特定するのに必要な情報
	/// または、ユーザの所持アイテムを特定するのに必要な情報
	/// </summary>
	public class TradeItemInfo
	{
		/// <summary>
		/// Icon type.
		/// </summary>
		public enum IconType
		{
			/// <summary>
			/// The members number up from 1 in declaration order. Inserting or reordering one
			/// shifts every later value and breaks the mapping to the integer type field.
			/// </summary>
			Card = 1,
			Gold,
			Eather,
			Mate,
			Crystal,
			Weapon,
			Building,
			Item,
			Soul,
			Accessory,
			ExBoard,
			Ticket,
			Stamp,
			ServerLogicOnly,
			AdvancedJobItem,
			PresentTicket,
			Emblem,
		}

		/// <summary>
		/// タイプ
		/// </summary>
		public int type;

		/// <summary>
		/// アイテムのマスタにある場合はアイテムのID
		/// 所持カードだけのパラメタやゴールドのように単純な個数のものにはない場合がある。
		/// </summary>
		public int id;

		/// <summary>
		/// 必要な個数、あるいは所持している個数
		/// </summary>
		public int num;

		/// <summary>
		/// 交換所で実際にＲｅｑするのに必要なエリアＩｄ
		/// エリアが違う場合は再度エリア一覧に戻ればいい
		/// </summary>
		public int areaId;

		/// <summary>
		/// Can use event status.
		/// </summary>
		public bool isEventStatus;

		//====================================================================

		#region // property

		/// <summary>
		/// Gets the item id.
		/// iTypeがItemではなかった場合には必ず-1が入る
		/// </summary>
		/// <value>The i identifier.</value>
		public int iId
		{
			get
			{
				// Only Item yields its id. Every other type returns -1, even when id holds a
				// value.
				switch (iconType)
				{
					case IconType.Item:
						return id;
				}

				// AssetManager上のパスの区分分けにもＵＩ上のハンドリングにも使えないＩＤなので
				return -1;
			}
		}

		/// <summary>
		/// Gets the icon type.
		/// </summary>
		/// <value>The type of the icon.</value>
		public IconType iconType
		{
			get
			{
				// The getter and setter both go through type, so the two views never diverge. An
				// unlisted integer still casts without error.
				return (IconType)type;
			}

			set
			{
				type = (int)value;
			}
		}

		#endregion	// property

		#region // method

		/// <summary>
		/// Gets the x extent string.
		/// </summary>
		/// <returns>The ext string.</returns>
		public string GetExtString(bool isAddSpace)
		{
			// Only Item gets a count prefix, either "x" or "x " when isAddSpace is set. All other
			// types return an empty string.
			string rtn = string.Empty;

			switch (iconType)
			{
				case IconType.Item:
					rtn = "x";
					if (isAddSpace)
					{
						rtn += " ";
					}
					break;
			}

			return rtn;
		}

		#endregion	// method
	}

	#endregion	// sub parameter
}
