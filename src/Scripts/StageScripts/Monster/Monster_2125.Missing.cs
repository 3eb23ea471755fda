/// <summary>
/// モーションリスト番号
/// </summary>
public partial class Monster_2125
{
	/// <summary>
	/// These are plain int constants rather than an enum, so they work as indices without casts.
	/// </summary>
	private static class MotionIndex
	{
		public const int ATTACK = 0;
		public const int ATTACK2 = 1;
		public const int ATTACK3 = 2;
		public const int ANGRY_BREATH = 3;
		public const int ANGRY_BLACK_HOLE = 4;
		public const int ANGRY_FLOOD = 5;
	}
}
