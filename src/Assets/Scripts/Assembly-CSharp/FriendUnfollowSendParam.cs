/// <summary>
/// Request payload that names the user to unfollow by friendUserId.
/// </summary>
public class FriendUnfollowSendParam
{
	public int friendUserId;
}
