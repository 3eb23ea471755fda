/// <summary>
/// 演出まわりの定数
/// </summary>
public static class ProductionConstant
{
	/// <summary>
	/// スコアアタック進捗UIの表示タイプ（LocationModel.ScoreAttackProgressUI.displayType）
	/// </summary>
	public static class ScoreAttackProgressUIDisplayType
	{
		/// <summary>進捗を表示</summary>
		public const int Progress = 0;
		/// <summary>お知らせへのリンクを表示</summary>
		public const int NewsUrl = 1;
	}
}
