/// <summary>
/// Plain data for one multiplayer lobby: a host user id, three guest user slots, the quest and
/// location being played, an invite code, a filter tag and a campaign icon. The room list models
/// hold lists of these. The nested classes group the quest, location and icon fields.
/// </summary>
[System.Serializable]
public class LobbyInfo
{
	public class QuestInfo
	{
		public int questId;
		public string name;
		public string clearRequirement;
		public int teamBp;

		public int difficulty;
	}

	public class LocationInfo
	{
		public int locationId;
		public string campaignStampPath = string.Empty;
		public int areaId;
		public string name;
		public string bgImg;
		public string bannerImg;

		public int secretFlag;
	}

	public class CampaignIconInfo
	{
		/// <summary>
		/// Starts at -1, so the value stays -1 unless a real icon id is assigned.
		/// </summary>
		public int campaignIconId = -1;
	}

	public int hostUserId;
	public int guestUserId1;
	public int guestUserId2;
	public int guestUserId3;

	public string bpName;
	public int gameType;

	public QuestInfo questInfo;
	public LocationInfo locationInfo;

	public string inviteCode;

	public int filterTag;

	public CampaignIconInfo campaignIcon;
}
