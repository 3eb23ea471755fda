/// <summary>
/// モンスターの基本モーション番号（Monster.DefaultMotionId と同じ番号）
/// </summary>
public static class MotionList
{
	/// <summary>
	/// Wait and Name.anmIdle both resolve to the Idle default motion, so either name selects the
	/// same number.
	/// </summary>
	public const int Wait = (int)Monster.DefaultMotionId.Idle;
	/// <summary>
	/// DieLoop reuses the Die motion number; it has no number of its own.
	/// </summary>
	public const int DieLoop = (int)Monster.DefaultMotionId.Die;

	/// <summary> モーション名ごとの番号 </summary>
	public static class Name
	{
		public const int anmIdle = (int)Monster.DefaultMotionId.Idle;
		public const int anmRun = (int)Monster.DefaultMotionId.Run;
		public const int anmGuard = (int)Monster.DefaultMotionId.Guard;
	}
}
