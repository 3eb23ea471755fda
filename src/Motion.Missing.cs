public partial class Motion
{
	/// <summary>
	/// モーションリスト（GetMotionNameWithMotionList）の番号
	/// </summary>
	public static class Type
	{
		/// <summary>
		/// Index into the motion list; as a const, its value is compiled into every caller.
		/// </summary>
		public const int APPEAR = 0;	// 値は src/ から不明
	}
}
