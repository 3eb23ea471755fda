/// <summary>
/// Models the invite-boost call, which sends the area and the money values for skipping the wait,
/// and reads back the same people and renovation shape that the invite-info call returns.
/// </summary>
public class ShareHouseInviteBoostModel : BaseModel
{
    public class SendParam
    {
        public int areaId;
        public int nowMoney;
        public int useMoney;
    }

    public static string URL = "ajax/sharehouse/inviteboost";

    public ShareHouseInviteInfoModel.Param result = new ShareHouseInviteInfoModel.Param();
}
