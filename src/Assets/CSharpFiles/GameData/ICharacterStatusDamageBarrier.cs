/// <summary>
/// ダメージ結界系の状態
/// </summary>
public interface ICharacterStatusDamageBarrier {
	/// <summary>結界中はのけぞらない</summary>
	bool IsSuperArmor { get; }

	/// <summary>吹き飛ばされて結界が中断した時</summary>
	void OnKnockBack();
}
