/*
 * Request and response shapes for buying a jukebox track. SendParam carries the musicId, and
 * result returns the updated user status, item list and advanced job item.
 */
using System.Collections.Generic;

public class JukeBoxBuyMusicModel : BaseModel
{
	public const string path = "ajax/jukebox/buymusic";

	public JukeBoxBuyMusicModel.Param result = new JukeBoxBuyMusicModel.Param();

	public class Param
	{
		public UserStatusModel.Param userStatus;

		public List<ItemModel.Param> itemList;

		public AdvancedJobItemModel.Param advancedJobItem;
	}

	public class SendParam
	{
		public int musicId;
	}
}
