/*
 * Result of the mutual-follower room list call: lobbies, campaign icon names, friend helpers and a
 * refreshTime that defaults to 1. Each list starts empty rather than null.
 */
using System.Collections.Generic;
public class MutualFollowerRoomListModel : BaseModel
{
	public Param result = new Param();

	public static string URL = "ajax/coop2/publishlist";

	// リザルト
	public class Param
	{
		public List<LobbyInfo> lobbies = new List<LobbyInfo>();
		public List<string> campaignIconNames = new List<string>();				// キャンペーンアイコン名

		public List<HelperInfo> friends = new List<HelperInfo>();
		public int refreshTime = 1;
	}
}
