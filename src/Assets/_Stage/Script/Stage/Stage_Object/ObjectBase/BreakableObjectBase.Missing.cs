public abstract partial class BreakableObjectBase
{
	/// <summary>
	/// 消滅系攻撃か（攻撃者が配置物を消す状態を持っている）
	/// </summary>
	protected bool IsVanishCollision(AttackCollision ac)
	{
		// An attacker that is not a Character never counts, so the result is false.
		Character chara = ac.Attacker as Character;
		return chara != null && chara.IsStatusActive(Refer.Status.VanishPlacementObject);
	}
}
