/*
 * Public room list call: SendData filters by tag, quest ids and location. The result returns
 * lobbies and friend helpers, both starting as empty lists.
 */
using System.Collections.Generic;

public class PublicRoomListModel : BaseModel
{
    public Param result = new Param();

	public static string URL = "ajax/coop2/room-list";

    // リザルト
    public class Param
	{
        public List<LobbyInfo> lobbies = new List<LobbyInfo>();
        public List<HelperInfo> friends = new List<HelperInfo>();
    }

	// 送信データ
	public class SendData
	{

		public int filterTag;
		/// <summary>
		/// Has no initializer, so it stays null unless the caller assigns a list.
		/// </summary>
		public List<int> questIds;
		public int locationId;
	}
}
