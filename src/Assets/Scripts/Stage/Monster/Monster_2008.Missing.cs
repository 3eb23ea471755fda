/// <summary>
/// モーション番号（攻撃モード中は act_12008035 と同じく 30 番台の別モーション）
/// </summary>
public partial class Monster_2008
{
	private static class MotionNo
	{
		public const int Idle = (int)DefaultMotionId.Idle;
		public const int Walk = (int)DefaultMotionId.Walk;
		public const int Damage = (int)DefaultMotionId.Damage;
		public const int IdleStun = (int)DefaultMotionId.IdleStan;
		public const int Die = (int)DefaultMotionId.Die;
		/// <summary>
		/// The attack-mode set reuses the default motions shifted by 30: each Act4 constant equals
		/// its default counterpart plus 30, so the two sets differ only by that offset.
		/// </summary>
		public const int Act4Idle = 30 + Idle;
		public const int Act4Walk = 30 + Walk;
		public const int Act4Damage = 30 + Damage;
		public const int Act4IdleStun = 30 + IdleStun;
		public const int Act4Die = 30 + Die;
	}
}
