/*
 * Defines two renovation calls: one buys a single item in an area, the other applies a set of item
 * ids to an area. Neither declares a result field.
 */
using UnityEngine;

public class ShareHouseBuyRenovationItemModel : BaseModel
{
    public class SendParam
    {
        public int areaId;
        public int itemId;
    }

    public static string URL = "ajax/sharehouse/buyrenovationitem";
}

public class ShareHouseRenovationModel : BaseModel
{
    public class SendParam
    {
        public int areaId;
        public int[] items;
    }

    public static string URL = "ajax/sharehouse/renovation";
}
