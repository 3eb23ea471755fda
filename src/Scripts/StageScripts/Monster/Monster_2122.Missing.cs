/// <summary>
/// モーションリスト番号（HandMotionIndex の後に並ぶ攻撃モーション）
/// </summary>
public partial class Monster_2122
{
	private enum MotionIndex
	{
		/// <summary>
		/// The following members count on from 3: HAND_BIG2 is 4, through HAND_TWIN2 at 8.
		/// </summary>
		HAND_BIG = 3,
		HAND_BIG2,
		HAND_LIGHT,
		HAND_LIGHT2,
		HAND_TWIN,
		HAND_TWIN2,
	}
}
