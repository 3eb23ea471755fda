/// <summary>
/// Models the invite-info call for one area; the reply pairs the people-invite data with the
/// renovation data, which are defined alongside.
/// </summary>
public class ShareHouseInviteInfoModel : BaseModel
{
    public class SendParam
    {
        public int areaId;
    }

    public class Param
    {
        public ShareHousePeopleInfo people;
        public ShareHouseRenovationInfo renovation;
    }
    public static string URL = "ajax/sharehouse/inviteinfo";

    public ShareHouseInviteInfoModel.Param result = new ShareHouseInviteInfoModel.Param();
}
