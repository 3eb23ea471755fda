
/// <summary>
/// Param adds nothing to UserInfoModel.Param, so result has exactly that shape.
/// </summary>
public class UserBirthdayModel : BaseModel
{
    public static string URL = "ajax/user/birthday";


    // リクエストパラメータ
    public class Param : UserInfoModel.Param
    {

    }
    public Param result = new Param();  // 実際にはUser.Paramが入る
}
