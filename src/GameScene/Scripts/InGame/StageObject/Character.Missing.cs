/// <summary>
/// キャラクター（ピースが使うが、どのピースにも無かったメンバー）
/// </summary>
public partial class Character : StageObject
{
	/// <summary> 怯みの大きさ（StatusAilmentsBlock.knockBack の添字） </summary>
	public enum KnockBackType
	{
		Small = 0,	// 小怯み
		Middle,		// 中怯み
		Large,		// 大怯み
	}

	/// <summary> スキルストック使用時の回復設定（データの値をそのまま持つ） </summary>
	public enum EnableRecoveryStauts
	{
		None = 0,				// 何もなし
		AllEnable,				// 全て回復
		BadStatus,				// 状態異常のみ
		BuffStatus,				// バフ効果のみ
		PossessionBadStatus,	// 所持している状態異常のみ
		FlagBadStatus,			// 状態異常フラグ
		FlagDebuffEffect,		// デバフ効果
	}
}
