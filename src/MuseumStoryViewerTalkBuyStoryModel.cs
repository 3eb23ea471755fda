/*
 * Request and response for buying a theater story. SendParam names the category, location,
 * difficulty, talk type, quest and the player's current money. The result repeats the location
 * data, lists its quests using the talk list's Item type and returns a refreshed user status.
 */
using System.Collections.Generic;

public class MuseumStoryViewerTalkBuyStoryModel : BaseModel
{
	public const string path = "ajax/theater/buystory";

	public Param result = new Param();

	[System.Serializable]
	public class Param
	{
		public int category = 0;
		public int locationId = 0;
		public int hard = 0;
		public string name = string.Empty;
		public string bgImg = string.Empty;
		public List<MuseumStoryViewerTalkListModel.Item> questListDatas = new List<MuseumStoryViewerTalkListModel.Item>();
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();

		/// <summary>
		/// Builds the path through the area model's event image helper, unlike the talk list model,
		/// which formats a fixed Location folder path.
		/// </summary>
		public string GetImgPath()
		{
			return AreaModel.GetEventImageAssetPath(bgImg);
		}
	}

	public class SendParam
	{
		public int category;
		public int locationId;
		public int hard;
		public int talkType;
		public int questId;
		public int nowMoney;
	}
}
