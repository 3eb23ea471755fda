/// <summary>
/// Request payload that names the user to remove by friendUserId.
/// </summary>
public class FriendDeleteFollowSendParam
{
	public int friendUserId;
}
