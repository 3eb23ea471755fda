/// <summary>
/// インゲームで使われる定義
/// </summary>
public static class InGameDefines
{
	public const int USER_TEAM_ID = 0;
	public const int OPPONENT_TEAM_ID_DEFAULT = 1; // 協力では0以外は対戦相手。現状は1しか有り得ないが、必ずしも1とは限らない事に症に書く。
	
	public static bool IsUserTeam( int teamId)
	{
		return teamId == USER_TEAM_ID;
	}
	
	public static bool IsEnemyTeam( int teamId)
	{
		// Any id of 1 or more counts as an enemy, so third-force ids also pass; negative ids are
		// neither user nor enemy.
		return 1 <= teamId;// 協力では0以外は対戦相手。現状は1しか有り得ないが、必ずしも1とは限らない事に症に書く。
	}
	
	public static bool IsThirdForceTeam( int teamId)
	{
		return 1 < teamId; // 対戦相手(1)でないものは全て第三勢力
	}
}
