/*
 * Request payload with the target user ids and an integer cancel value for the favorite update.
 */
using System.Collections.Generic;

public class FriendFavoriteSendParam
{
	public int cancel;

	public List<int> toUserIds = new List<int>();
}
