/// <summary>
/// キャラクターの所属チーム（StageObject.QuestData.teamID / TeamID、GlobalDataManager.TeamColors の添字）
/// </summary>
public enum TeamType
{
	Player = 0,		// ユーザー側（InGameManager.UserTeamId）
	Enemy = 1,		// 敵
}
