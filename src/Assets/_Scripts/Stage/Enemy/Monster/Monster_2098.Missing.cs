/// <summary>
/// モーションリスト番号
/// </summary>
public partial class Monster_2098
{
	/// <summary>
	/// Motion list indexes in declaration order, with ATK1 at 0.
	/// </summary>
	private enum MotionListID
	{
		ATK1 = 0,
		ATK6,
		ATK7,
		ATK8,
		FXT_SPECIAL2,
		FXT_SPECIAL4,
	}
}
