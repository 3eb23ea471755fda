//=============================================================================
//　エネミー定義（No.2868）：待機モーション番号
//=============================================================================
public partial class Monster_2868
{
	//! 待機モーション番号（通常待機と、合間の待機）.
	protected static class ActionMode
	{
		/// <summary>
		/// The normal idle uses the default Idle motion id.
		/// </summary>
		public const int IDLE = (int)DefaultMotionId.Idle;
		/// <summary>
		/// The idle between actions uses the Idle1 motion.
		/// </summary>
		public const int INTERVAL = (int)DefaultMotionId.Idle1;
	}
}
