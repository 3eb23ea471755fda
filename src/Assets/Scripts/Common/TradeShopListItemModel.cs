using System.Collections.Generic;
//=============================================================================
// 交換所商品の情報を取得するＡＰＩモデル
// 主に交換リストの表示に必要な情報を扱う
//=============================================================================

/// <summary>
/// Trade shop list item model.
/// </summary>
public class TradeShopListItemModel : BaseModel
{
	/// <summary>
	/// Large image type.
	/// </summary>
	public enum LargeImageType
	{
		/// <summary>
		/// Values start at 1 to line up with the integer type field in LargeImageInfo; a 0 matches
		/// no member.
		/// </summary>
		TradeShopLarge = 1,
		Other,
	}

	public Param result = new Param();

	public class Param
	{
		public int id;
		public string itemImage = string.Empty;
		public string itemTitle = string.Empty;
		public string itemDescription = string.Empty;
		public LargeImageInfo largeImage = new LargeImageInfo();
		public List<TradeShopListModel.TradeItemInfo> requirement = new List<TradeShopListModel.TradeItemInfo>();
		public List<TradeShopListModel.TradeItemInfo> eventRequirement = new List<TradeShopListModel.TradeItemInfo>();
		public int restCount;
		public int maxBulkCount;
		public string confirmMsg = string.Empty;
		public WcatDateTime tradeStartTime = new WcatDateTime();
		public WcatDateTime tradeEndTime = new WcatDateTime();

		public string detailUrl = string.Empty;

		//====================================================================

		#region // method

		/// <summary>
		/// Gets the large image path.
		/// </summary>
		/// <returns>The large image path.</returns>
		public string GetLargeImagePath()
		{
			// This GetType is LargeImageInfo's own method and returns the image kind, not the
			// runtime type of the object.
			if (largeImage.GetType() == LargeImageType.TradeShopLarge)
			{
				// The pattern is formatted twice. For example, GetImagePath("{0}_l") gives
				// "TexturesDL/TradeShop/{0}_l.png", and itemImage "abc" then gives
				// "TexturesDL/TradeShop/abc_l.png".
				return string.Format(GetImagePath("{0}_l"), itemImage);
			}

			// Any kind other than TradeShopLarge falls back to the icon type. Soul and any
			// unlisted type return an empty path, so callers must handle an empty string.
			switch (largeImage.GetIconType())
			{
				case TradeShopListModel.TradeItemInfo.IconType.Item:
					return ItemModel.GetLargeImagePath(largeImage.GetItemId());
				case TradeShopListModel.TradeItemInfo.IconType.Accessory:
					return AccessoryModel.GetImagePath(largeImage.GetItemId());
				case TradeShopListModel.TradeItemInfo.IconType.Soul:
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Gets the model path.
		/// </summary>
		/// <returns>The model path.</returns>
		public string GetModelPath()
		{
			// Only Crystal, Weapon and Item have a model. Every other icon type returns an empty
			// string.
			switch (largeImage.GetIconType())
			{
				case TradeShopListModel.TradeItemInfo.IconType.Crystal:
					return "Shop/Prefabs/crystal.prefab";
				case TradeShopListModel.TradeItemInfo.IconType.Weapon:
					return WeaponModel.GetModelPath(largeImage.GetItemId(), false);
				case TradeShopListModel.TradeItemInfo.IconType.Item:
					return ItemModel.GetModelPath(largeImage.GetItemId());
				default:
					return string.Empty;
			}
		}

		#endregion  // method

		public class LargeImageInfo
		{
			/// <summary>
			/// The defaults select TradeShopLarge, so an untouched LargeImageInfo leads to the "_l"
			/// variant of itemImage.
			/// </summary>
			public int type = (int)LargeImageType.TradeShopLarge;
			public int itemType;
			public int itemId;
			public int itemViewType = 1;
			public int itemCategoryGroup = 1;

			//================================================================

			#region // method

			/// <summary>
			/// Gets the type of the large image.
			/// </summary>
			/// <returns>The large image type.</returns>
			public LargeImageType GetType()
			{
				return (LargeImageType)type;
			}

			/// <summary>
			/// Gets the view type.
			/// </summary>
			/// <returns>The view type.</returns>
			public ItemModel.Param.ItemSellViewType GetViewType()
			{
				return (ItemModel.Param.ItemSellViewType)itemViewType;
			}

			/// <summary>
			/// Gets the type of the icon.
			/// </summary>
			/// <returns>The icon type.</returns>
			public TradeShopListModel.TradeItemInfo.IconType GetIconType()
			{
				// The cast has no range check. An itemType outside IconType still converts and
				// ends up in the default branches of the callers above.
				return (TradeShopListModel.TradeItemInfo.IconType)itemType;
			}

			/// <summary>
			/// Gets the category group.
			/// </summary>
			/// <returns>The category group.</returns>
			public ItemModel.Param.CategoryGroup GetCategoryGroup()
			{
                return (ItemModel.Param.CategoryGroup)itemCategoryGroup;
            }

			/// <summary>
			/// Gets the item identifier.
			/// </summary>
			/// <returns>The item identifier.</returns>
			public int GetItemId()
			{
				return itemId;
			}

			#endregion  // method
		}

		/// <summary>
		/// The date is kept as a raw string and is not parsed here.
		/// </summary>
		public class WcatDateTime
		{
			public string date;
			public int timezone_type;
			public string timezone;
		}
	}

	//=========================================================================

	#region // method

	/// <summary>
	/// Gets the image path.
	/// </summary>
	/// <returns>The image path.</returns>
	/// <param name="itemImage">Item image.</param>
	public static string GetImagePath(string itemImage)
	{
		return string.Format("TexturesDL/TradeShop/{0}.png", itemImage);
	}

	#endregion  // method
}
