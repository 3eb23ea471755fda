/// <summary>
/// Holds one character's line: name, comment text, and the chara, comment and voice asset names.
/// </summary>
public class QuestResultTalk
{
	public string					charaAsset;
	public string					commentAsset;
	public string					charaName;
	public string					comment;
	public string					voiceAsset;
}
