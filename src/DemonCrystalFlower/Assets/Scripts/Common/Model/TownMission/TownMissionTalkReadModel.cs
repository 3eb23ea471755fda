/// <summary>
/// シェアハウスのセリフを既読にする
/// </summary>
public class TownMissionTalkReadModel : BaseModel
{	
	/// <summary>
	/// URL
	/// </summary>
	public static string URL = "ajax/sharehouse/talkread";
}

/// <summary>
/// id is text, matching how TownMissionModel.Param stores mission ids.
/// </summary>
public class TownMissionTalkReadSendParam
{
	public string id;           // ミッションID
	public int abType;		    // AB試験のタイプ

	public int areaId; // エリアID
}
