namespace QuestTypeInterface
{
	/// <summary>
	/// 与ダメージに倍率がかかるクエスト
	/// </summary>
	public interface IDamageUpRatable
	{
		/// <summary>与ダメージ計算倍率</summary>
		int GetDamageUpRate { get; }

		/// <summary>与ダメージ増加判定</summary>
		bool CanDamageUp(int attackerTeamId);
	}
}
