/// <summary>
/// User info for helpers, with type defaulting to 1, the value that FriendInfo.isHelper checks for.
/// </summary>
public class HelperUserInfo : UserInfoModel.Param
{
	public int type = 1;
}
