using UnityEngine;

/// <summary>
/// インゲーム管理クラス
/// </summary>
public partial class InGameManager : Singleton<InGameManager>
{
	#region 定数

	/// <summary>ロゴの種別</summary>
	public enum LogoType
	{
		/// <summary>任務開始</summary>
		MissionStart,

		/// <summary>任務達成</summary>
		MissionComplete,

		/// <summary>任務失敗</summary>
		MissionFailed,

		/// <summary>ボス出現</summary>
		BossApper,

		/// <summary>勝利</summary>
		Victory,

		/// <summary>ミッション完了</summary>
		Finish,

		/// <summary>レーシングゴール</summary>
		RacingGoal,

		/// <summary>次ステージへ</summary>
		DungeonNext,

		/// <summary>トーナメント開始</summary>
		TournamentStart
	}

	/// <summary> クエストID </summary>
	public enum QuestLogoID
	{
		/// <summary>
		/// Numbered from 0, unlike QuestLogoType which starts at 1, so default(QuestLogoID) is
		/// Normal.
		/// </summary>
		Normal = 0,			//!< 通常
		/// <summary>
		/// The value is explicit, so reordering or inserting members does not renumber it.
		/// </summary>
		ElectricSpace = 1,	//!< 伝脳
	}


	/// <summary>
	/// クエストロゴの種別
	/// </summary>
	public enum QuestLogoType
	{
		/// <summary>イベント開始</summary>
		Start = 1,

		/// <summary>ボスステージ</summary>
		BossAppear,

		/// <summary>完了</summary>
		Complete,

		/// <summary>失敗</summary>
		Failed,

		/// <summary>勝利</summary>
		Victory,
	}
	#endregion
}
