/*
 * Request and response for the talk list of one theater location. SendParam selects it by
 * category, location and difficulty. The result carries the location name and background, a sale
 * price, the quests, any rewards handed out and a location-open message. Item.status is an int
 * meant to match StatusType.
 */
using System.Collections.Generic;

public class MuseumStoryViewerTalkListModel : BaseModel
{
	public const string path = "ajax/theater/questlist";

	public Param result = new Param();

	public enum StatusType
	{
		Lock = 0,   //ロック中
		UnLock_Can, //アンロック中 （報酬が受け取れる場合） 
		UnLocked,   //アンロック完了
		Readed,     //既読
		/// <summary>
		/// Follows Readed (3), so it equals 4.
		/// </summary>
		MAX,
	}

	[System.Serializable]
	public class Param
	{
		public int category = 0;
		public int locationId = 0;
		public int hard = 0;
		public string name = string.Empty;
		public string bgImg = string.Empty;
		public int saleMoney = 0;
		public List<Item> questListDatas = new List<Item>();
		public int presentNum = 0;          //プレゼント送信数
		/// <summary>
		/// Each Reward is a type, id and count triple. The list starts empty rather than null.
		/// </summary>
		public List<Reward> retRewards = new List<Reward>();
		public bool isLocationOpen = false;
		public int msgtype = 1;     //エリア開放の情報を表示するなら1, 表示しないなら0
		public string message = string.Empty;

		public string GetImgPath()
		{
			// Example: a bgImg of "abc" gives "Location/abc.png".
			return string.Format("Location/{0}.png", bgImg);
		}
	}

	[System.Serializable]
	public class Item
	{
		public int talkType = 0;
		public int questId = 0;
		public string talkEventNameTitle = string.Empty;
		public string talkEventName = string.Empty;
		public int status;
	}

	[System.Serializable]
	public class Reward
	{
		public int rewardType;
		public int rewardId;
		public int rewardNum;
	}

	public class SendParam
	{
		public int category;
		public int locationId;
		public int hard;
	}
}
