/// <summary>
/// 攻撃対象 (HitData.target の値)
/// </summary>
public static class HitTarget
{
	public const int Enemy = (int)Refer.AttackTarget.Enemy;					// 敵
	public const int Monster = (int)Refer.AttackTarget.FriendAndReservesWithoutMyself + 1;	// 値は src/ から不明
}
