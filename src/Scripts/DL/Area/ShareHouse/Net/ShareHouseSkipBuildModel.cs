/*
 * Models the building-boost call, which sends the money to spend and reads back a full share-house
 * status reply.
 */
using UnityEngine;

public class ShareHouseSkipBuildModel : BaseModel {

    public class PostParameter
    {
        public int useMoney;        // 使用予定S-mony
    }

	public static string URL = "ajax/sharehouse/buildingboost";

	public ShareHouseStatusModel.Param result = new ShareHouseStatusModel.Param();
}
