/// <summary>
/// 敵スコア値の番号（GetScoreValue1_1 / GetScoreValue1_2 に渡す値の種類）
/// </summary>
public partial class Monster_2104
{
	private static class EnemyScoreIndex
	{
		/// <summary> スコア値1_1：アイテムゲージの閾値1 </summary>
		public const int E_1_1_THRESHOLD_1 = 1;
		/// <summary> スコア値1_2：アイテム取得後の加算値 </summary>
		public const int E_1_2_AFTER_GET_ITEM = 2;
	}
}
