/// <summary>
/// 不良隊 ジャック・ザ・リッパー（モーション番号）
/// </summary>
public partial class Monster_0045
{
	/// <summary> 攻撃モードごとのモーション番号（遠距離は基本モーション、近距離は別モーション） </summary>
	private static class IDX
	{
		public const int IDLE = (int)DefaultMotionId.Idle;
		public const int DAMAGE = (int)DefaultMotionId.Damage;
		public const int STUN = (int)DefaultMotionId.IdleStan;
		public const int DIE = (int)DefaultMotionId.Die;
		/// <summary>
		/// The near variants 11 to 14 pair one to one with IDLE, DAMAGE, STUN and DIE above, in the
		/// same order.
		/// </summary>
		public const int IDLE_NEAR = 11;
		public const int DAMAGE_NEAR = 12;
		public const int STUN_NEAR = 13;
		public const int DIE_NEAR = 14;
	}
}
