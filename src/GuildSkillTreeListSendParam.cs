/// <summary>
/// Request body selecting which skill tree board to list.
/// </summary>
public class GuildSkillTreeListSendParam
{
	public int boardNo;
}
