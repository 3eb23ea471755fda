/// <summary>
/// Plain request parameters for the quest list call; wid and aid default to 1, and the town mission
/// token to an empty string.
/// </summary>
public class QuestListSendParam
{
	public int hard;
	public int warpId;
	public string ustkn;
	public int wid = 1;
	public int aid = 1;
	public string townMissionAccessToken = string.Empty;

	public QuestListSendParam ()
	{
	}
	
}
