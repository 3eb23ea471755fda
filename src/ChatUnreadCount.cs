using System;
using System.Collections.Generic;

/// <summary>
/// チャット未読数（チャットごとの件数）
/// </summary>
[Serializable]
public class ChatUnreadCount : Dictionary<string, int>
{
	/// <summary>全チャットの合計</summary>
	public int getAllCount()
	{
		int count = 0;
		foreach (int n in Values)
		{
			count += n;
		}
		return count;
	}
}
