/*
 * Describes the gold shop listing: result holds the product entries and an optional news banner.
 * The static helpers turn image names from those entries into resource paths under Shop/; each
 * prefixes its folder to the name as given, except GetCountImagePath, which formats an integer
 * into a fixed file name.
 */
using System;
using System.Collections.Generic;

public class UserPurchaseItemListModel : BaseModel
{
    /// <summary>
    /// Declaration order gives Normal 0, Bonus 1, Premium 2.
    /// </summary>
    public enum Type
    {
        Normal,
        Bonus,
        Premium,
    }


    public static string URL = "ajax/gold/purchaseitemlist";

    // リクエストパラメータ
    public class Param
    {
        public class Info
        {
            public string productId = string.Empty;
            public int type;
            public string name = string.Empty;
            public int price;
            public int priceIncludeTax;
            public int crystalNum;
            public string warningText;
            public string bottomText;
            public string url;
            public string iconImg = string.Empty;
            public string offerImage;
            public string titleImage;
            public string confirmText;
            public string mainImage;
            public string buttonImg;
            public int remainNum;
        }

        public class NewsInfo
        {
            public string url = string.Empty;
            public string title = string.Empty;
        }

        /// <summary>
        /// Has no initializer and stays null unless set, unlike shopList.
        /// </summary>
        public NewsInfo newsBanner;

        public List<Info> shopList = new List<Info>();
    }

    public Param result = new Param();

    public static string GetTitleImagePath(string name)
    {
        return "Shop/Title/" + name;
    }

    public static string GetOfferImagePath(string name)
    {
        return "Shop/Offer/" + name;
    }

    public static string GetMainImagePath(string name)
    {
        return "Shop/Main/" + name;
    }

    public static string GetButtonImagePath(string name)
    {
        return "Shop/Button/" + name;
    }

    public static string GetCountImagePath(int count)
    {
        // Pads the count to six digits; for example, 42 becomes Shop/Count/count_000042.png, and
        // -42 is formatted as count_-000042.png.
        return string.Format("Shop/Count/count_{0:D6}.png", count);
    }
}
