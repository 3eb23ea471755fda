/// <summary>
/// 不良隊「ゴロツキ」（モーション番号）
/// </summary>
public partial class Monster_0039
{
	private static class IDX
	{
		public const int WALK = (int)DefaultMotionId.Walk;
		/// <summary>
		/// BACK is a literal number, not taken from DefaultMotionId.
		/// </summary>
		public const int BACK = 11;
	}
}
