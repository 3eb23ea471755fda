//--------------------------------------------------
// 本体と合わせて再生するモーション番号（Monster.DefaultMotionId）
public partial class Monster_1023
{
	/// <summary>
	/// Each constant reuses the shared DefaultMotionId value, so these motions keep the common
	/// numbering.
	/// </summary>
	private static class GetMotionID
	{
		public const int Idle = (int)DefaultMotionId.Idle;
		public const int Walk = (int)DefaultMotionId.Walk;
		public const int Damage = (int)DefaultMotionId.Damage;
	}
}
