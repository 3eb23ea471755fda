/// <summary>
/// Empty request payload for the friend top endpoint; it sends no fields.
/// </summary>
public class FriendTopSendParam
{
}
