/*
 * Adds the quest game score to InGameManager, taken from the quest-type event controller's
 * listener: 0 without a controller or listener, the HitScoreAttack UI's own Score for that
 * listener type, otherwise the listener's LastScore.
 */
using System;

/// <summary>
/// インゲームマネージャー（ピースが使うが、どのピースにも無かったメンバー）
/// </summary>
public partial class InGameManager : Singleton<InGameManager>
{
	/// <summary> リトライ時のバージョンチェック完了コールバック（一度だけ作って使い回す） </summary>
	private static Action<bool> fai;

	/// <summary> クエストのゲームスコア（クエスト種別イベントが最後に通知したスコア） </summary>
	public int QuestGameScore
	{
		get
		{
			if (QuestTypeEventController == null || QuestTypeEventController.Listener == null)
			{
				return 0;
			}
			// ヒットスコアアタックは自分でスコアを持つ
			UI_InGameHitScoreAttack hitScoreAttack = QuestTypeEventController.Listener as UI_InGameHitScoreAttack;
			if (hitScoreAttack != null)
			{
				return hitScoreAttack.Score;
			}
			return QuestTypeEventController.Listener.LastScore;
		}
	}
}
