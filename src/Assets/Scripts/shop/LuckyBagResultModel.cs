using System;

/// <summary>
/// ラッキーバッグ結果のリスト
/// </summary>
public class LuckyBagResultModel : BaseModel 
{
	/// <summary>
	/// Starts as an empty Param, so result is never null before a response is stored.
	/// </summary>
	public Param result = new Param();

    /// <summary>
    /// jsonを受信するときのURL(JSの相対パスで指定）
    /// </summary>
    public static string URL = "ajax/item/useluckybag";

	public static int LuckyBagCId = 102000;
	
    /// <summary>
    /// LuckyBagを開けたときに排出されるアイテム表示用のPrefab
    /// </summary>
    public static string GetResourcePath(Param param)
    {
        // Gold, Soul and any type without a case return an empty string, meaning there is no
        // prefab to show.
        string path = string.Empty;
        switch (param.ItemType_) {
            // カード
            case Param.ItemType.Card:
                path = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, param.itemId, 0);
                break;
            // 武器
            case Param.ItemType.Weapon:
                path = WeaponModel.GetModelPath(param.itemId, false);
                break;
            // アイテム
            case Param.ItemType.Item:
                // Only viewType 1 uses the large texture. Any other value, including 0 from
                // missing data, loads the 3D model.
                if(param.ItemSellViewType_ == Param.ItemSellViewType.Texture) {
                    path = ItemModel.GetLargeImagePath(param.itemId);
                }
                else {
                    path = ItemModel.GetModelPath(param.itemId);
                }
                break;
            // 装飾品
            case Param.ItemType.Crystal:
                path = "Shop/Prefabs/crystal.prefab";
                break;
            // 金貨
            case Param.ItemType.Gold:
                break;
            // ソウル
            case Param.ItemType.Soul:
                break;
        }

        return path;
    }
	
	[Serializable]
	public class Param
	{
	    /// <summary>
	    /// アイテムの売出情報の表示タイプ(do not change value String)
	    /// </summary>
	    public enum ItemSellViewType {
	        /// <summary>
	        /// 図鑑説明に使うテクスチャ画像
	        /// </summary>
	        Texture = 1,
	        /// <summary>
	        /// 武器のModelデータ
	        /// </summary>
	        Model3D = 2,
	    }
	
		/// <summary>
		/// アイテムの報酬タイプ(do not change value String)
		/// </summary>
		public enum ItemType {
			/// <summary>
			/// カード
			/// </summary>
			Card = 1,
			/// <summary>
			/// 金貨
			/// </summary>
			Gold = 2,
			/// <summary>
			/// エーテル
			/// </summary>
			Eather = 3,
			/// <summary>
			/// 伝達石
			/// </summary>
			Mate = 4,
			/// <summary>
			/// クリスタル
			/// </summary>
			Crystal = 5,
			/// <summary>
			/// 武器
			/// </summary>
			Weapon = 6,
			/// <summary>
			/// 施設
			/// </summary>
			Building = 7,
			/// <summary>
			/// アイテム
			/// </summary>
			Item = 8,
			/// <summary>
			/// ソウル
			/// </summary>
			Soul = 9,
			/// <summary>
			/// 装飾品
			/// </summary>
		 	Accessory = 10
		}

        /// <summary>
        /// Fixed comma, unlike the Catora Info, whose delimiter comes with the data.
        /// </summary>
        private const char delimiter = ',';

        public int rank;

        public string name;

        public int type;

        /// <summary>
        /// アイテム売出情報の型
        /// </summary>
        public ItemSellViewType ItemSellViewType_
        {
            get { return (ItemSellViewType)viewType; }
        }

        /// <summary>
        /// アイテムタイプ
        /// </summary>
        public ItemType ItemType_ 
        {
            // Unchecked cast: an unknown type int falls through GetResourcePath to an empty path.
            get { return (ItemType)type; }
        }

        /// <summary>
        /// 刻印値
        /// </summary>
        public string value;

        /// <summary>
        /// アイテム売出情報の詳細タイプ
        /// </summary>
        public int viewType;

        /// <summary>
        /// アイテムID
        /// </summary>
        public int itemId
        {
            get 
            {
                // value is the item id, optionally followed by ",n"; for example, "5001,3" gives
                // 5001. A null value or a non-numeric first segment throws.
                var strs = value.Split (new char[] { delimiter });
                return int.Parse (strs[0]);
            }
        }
        
        /// <summary>
        /// OptionalParam
        /// </summary>
        public int OptionalParam
        {
            get 
            {
                // Second comma segment if present, otherwise 1; "5001,3" gives 3 and "5001" gives
                // 1.
                var strs = value.Split (new char[] { delimiter });
                if (strs.Length > 1) {
                    return int.Parse(strs[1]);
                }

                return 1;
            }
        }
	}
    
    public class RequestUse {
        public int iId;
    }
}
