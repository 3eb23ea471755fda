// タワークエスト
public class TowerAttackModel : BaseModel
{
	// 全フロアクリア（QuestCompleteModel.TowerAttackRewards.allClear）
	public enum AllClear
	{
		None = 0,
		Clear = 1,
	}

	// タイムアタックの評価（UI_Grade.Grade と同じ並び）
	public enum TimeAttackGrade
	{
		G,
		F,
		E,
		D,
		C,
		B,
		A,
		S,
		Ss,
		SsP,
		SsSsP,
		/// <summary>
		/// Num equals the count of grades above, 11, and is not itself a grade.
		/// </summary>
		Num
	}
}
