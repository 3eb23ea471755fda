/// <summary>
/// Request payload that names the user to follow by friendUserId.
/// </summary>
public class FriendFollowSendParam
{
	public int friendUserId;
}
