/*
 * Holds the exchange shop list that comes back from the call at URL and derives display data from
 * it. The result field wraps a list of Info entries. The two static helpers pick texture or model
 * paths for an entry by its type, through CardModel, WeaponModel and ItemModel. Each Info splits
 * its value string on delimiter to get the item id and an extra number. It folds up to five need
 * id and count pairs into a cached cost list, and compares the user's exchange count with the
 * limit to report availability and remaining stock.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// カトラ交換所アイテムリスト
/// </summary>
public class CatoraShopItemModel : BaseModel
{
    /// <summary>
    /// Starts as an empty Param with an empty list, so reading catoraShopList before any data
    /// arrives gives zero entries rather than null.
    /// </summary>
    public Param result = new Param();
    /// <summary>
    /// jsonを受信するときのURL(JSの相対パスで指定）
    /// </summary>
    public static string URL = "ajax/catorashop/shopitemlist";

    /// <summary>
    /// shopリストのアイテムテクスチャパス
    /// </summary>
    public static List<string> GetImagePath(Param.Info info)
    {
        // Types other than Card, Weapon and Item fall through the switch, so for example Gold (2)
        // returns an empty list, not null.
        List<string> strs = new List<string>();

        switch (info.ItemType)
        {
            // カード画像のアイコン画像
            case Param.TypeIndex.Card:
                // Card entries yield two paths in this order: the icon at index 0 and its mask at
                // index 1.
                strs.Add (CardModel.Param.GetImagePath (CardModel.Param.ImageKind.Icon, info.itemId, 0));
                strs.Add (CardModel.Param.GetIconMaskPath (info.itemId));
                break;
            // 武器画像
            case Param.TypeIndex.Weapon:
                strs.Add (WeaponModel.GetImagePath (info.itemId));
                break;
            // アイテムアイコン
            case Param.TypeIndex.Item:
                strs.Add (ItemModel.GetImagePath (info.itemId));
                break;
        }
        return strs;
    }

    /// <summary>
    /// ショップの詳細画像
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    public static string GetDetailImagePath(Param.Info info)
    {
        // Stays empty for any type the switch does not name, so callers get string.Empty rather
        // than null.
        string strPath = string.Empty;

        switch (info.ItemType)
        {
            // カード画像
            case Param.TypeIndex.Card:
                strPath = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, info.itemId, 0);
                break;
            // 武器画像
            case Param.TypeIndex.Weapon:
                // Weapons use a model path here, while GetImagePath uses an image path for the
                // same weapon id.
                strPath = WeaponModel.GetModelPath(info.itemId, false);
                break;
            // アイテムプレファブ
            case Param.TypeIndex.Item:
                strPath = ItemModel.GetLargeImagePath(info.itemId);
                break;
        }
        return strPath;
    }
	
	/// <summary>
	/// 日時型クラス
	/// </summary>
    [Serializable]
	public class WcatDateTime {
		/// <summary>
		/// The date text is kept exactly as received; nothing in this file parses it or applies the
		/// timezone fields.
		/// </summary>
		public string date;
		public int timezone_type;
		public string timezone;
	}

    /// <summary>
    /// APIの返り値を格納するパラメータクラス
    /// </summary>
    [Serializable]
    public class Param
    {
        /// <summary>
        /// カトラ交換アイテム型クラス
        /// </summary>
        [Serializable]
        public class Info
        {
            /// <summary>
            /// レアリティ
            /// </summary>
            public int rarity;

            /// <summary>
            /// id
            /// </summary>
            public int id;

            /// <summary>
            /// 名前
            /// </summary>
            public string name = string.Empty;

            /// <summary>
            /// 説明
            /// </summary>
            public string description = string.Empty;

            /// <summary>
            /// 刻印閲覧タイプ
            /// </summary>
            public int type;

            /// <summary>
            /// 刻印値タイプ
            /// </summary>
            public int viewType;

            public int refImgId;

            /// <summary>
            /// 刻印値
            /// </summary>
            public string value;

            /// <summary>
            /// 交換回数
            /// </summary>
            public int exchangeNum;

            /// <summary>
            /// 必要アイテム1
            /// </summary>
            public int itemNeed01;

            /// <summary>
            /// 必要アイテム1の個数
            /// </summary>
            public int itemNeedNum01;

            /// <summary>
            /// 必要アイテム2
            /// </summary>
            public int itemNeed02;

            /// <summary>
            /// 必要アイテム2の個数
            /// </summary>
            public int itemNeedNum02;

            /// <summary>
            /// 交換開始日時
            /// </summary>
            public WcatDateTime exchangeStartDateTime = new WcatDateTime ();

            /// <summary>
            /// 交換終了日時
            /// </summary>
            public WcatDateTime exchangeEndDateTime = new WcatDateTime ();

            /// <summary>
            /// アイテムタイプ
            /// </summary>
            public TypeIndex ItemType
            {
                // The cast does not check the number, so a type such as 0 gives an unnamed
                // TypeIndex value, which both path helpers then treat as an unknown type.
                get { return (TypeIndex)type; }
                set { type = (int)value; }
            }

            /// <summary>
            /// 必要アイテム３
            /// </summary>
            public int itemNeed03;

            /// <summary>
            /// 必要アイテム３の個数
            /// </summary>
            public int itemNeedNum03;

            /// <summary>
            /// 必要アイテム４
            /// </summary>
            public int itemNeed04;

            /// <summary>
            /// 必要アイテム４の個数
            /// </summary>
            public int itemNeedNum04;

            /// <summary>
            /// 必要アイテム５
            /// </summary>
            public int itemNeed05;

            /// <summary>
            /// 必要アイテム５の個数
            /// </summary>
            public int itemNeedNum05;

            /// <summary>
            /// Compared with exchangeNum by canExchange and exchangeStock.
            /// </summary>
            public int userExchangeCount;

            /// <summary>
            /// 必要アイテム
            /// </summary>
            private List<ItemModel.Param> _costItems = null;
            
            /// <summary>
            /// The list is built on the first read and then reused, so changes to the itemNeed
            /// fields after that read do not show in it. Example: need01=5/num 3, need02=0,
            /// need03=7/num 2 gives [(5,3),(7,2)]; a zero slot is skipped and later slots are still
            /// checked.
            /// </summary>
            public List<ItemModel.Param> costItems {
                get {
                    // Cache hit: returns the same list instance on every read after the first.
                    if(_costItems != null) { return _costItems; }
                    _costItems = new List<ItemModel.Param>();
                    var tempItem1 = new ItemModel.Param();
                    tempItem1.iId = itemNeed01;
                    tempItem1.num = itemNeedNum01;
                    // Slot one is added even when its id is 0, so the list always holds at least
                    // one entry.
                    _costItems.Add(tempItem1);
                    
                    var tempItem2 = new ItemModel.Param();
                    tempItem2.iId = itemNeed02;
                    tempItem2.num = itemNeedNum02;
                    // Slots two to five are added only when their id is nonzero.
                    if(tempItem2.iId != 0) _costItems.Add(tempItem2);
                    
                    var tempItem3 = new ItemModel.Param();
                    tempItem3.iId = itemNeed03;
                    tempItem3.num = itemNeedNum03;
                    if(tempItem3.iId != 0) _costItems.Add(tempItem3);
                    
                    var tempItem4 = new ItemModel.Param();
                    tempItem4.iId = itemNeed04;
                    tempItem4.num = itemNeedNum04;
                    if(tempItem4.iId != 0) _costItems.Add(tempItem4);
                    
                    var tempItem5 = new ItemModel.Param();
                    tempItem5.iId = itemNeed05;
                    tempItem5.num = itemNeedNum05;
                    if(tempItem5.iId != 0) _costItems.Add(tempItem5);

                    return _costItems;
                }
            }

            /// <summary>
            /// アイテムID
            /// </summary>
            public int itemId
            {
                get
                {
                    // The value is split again on every read, and each character of delimiter
                    // counts as a separator. Example: value "1001,3" with delimiter "," gives
                    // 1001. int.Parse throws if the first part is not an integer.
                    var strs = value.Split(delimiter.ToCharArray());
                    return int.Parse(strs[0]);
                }
            }

            /// <summary>
            /// OptionalParam
            /// </summary>
            public int OptionalParam
            {
                get
                {
                    // Reads the second part of value, so "1001,3" gives 3. Any parts after the
                    // second are ignored.
                    var strs = value.Split(delimiter.ToCharArray());
                    if (strs.Length > 1)
                    {
                        return int.Parse(strs[1]);
                    }
                    
                    // With no second part, as with value "1001", the result defaults to 1.
                    return 1;
                }
            }

            /// <summary>
            /// Passed through ToCharArray, so a multi-character string splits on any one of its
            /// characters.
            /// </summary>
            public string delimiter;

            public bool canExchange
            {
                // Example: exchangeNum 5 and userExchangeCount 5 gives false, while 4 gives true.
                get {return userExchangeCount < exchangeNum;}
            }
            
            public int exchangeStock
            {
                // Not clamped: if userExchangeCount is above exchangeNum, as in 6 against 5, this
                // returns -1.
                get {return exchangeNum - userExchangeCount;}
            }
        }

        /// <summary>
        /// 刻印値タイプ(do not change value String)
        /// </summary>
        public enum TypeIndex
        {
            /// <summary>
            /// カード
            /// </summary>
            Card = 1,

            /// <summary>
            /// 金貨
            /// </summary>
            Gold = 2,

            /// <summary>
            /// Etherバテレン褐紅A型	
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
            /// Building
            /// </summary>
            Building = 7,

            /// <summary>
            /// Item
            /// </summary>
            Item = 8,
            
            /// <summary>
            /// Soul
            /// </summary>
            Soul = 9
        }

        /// <summary>
        /// 交換所アイテムリスト
        /// </summary>
        public List<Info> catoraShopList = new List<Info>();
    }
}
