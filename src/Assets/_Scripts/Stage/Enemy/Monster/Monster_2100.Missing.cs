/// <summary>
/// モーションリスト番号
/// </summary>
public partial class Monster_2100
{
	/// <summary>
	/// Motion indexes in declaration order from 0; inserting one shifts later values.
	/// </summary>
	private enum MotionID
	{
		ATK7 = 0,
		ATK8,
		ATK9,
		ATK10,
		ATK11,
		ATK12,
		ATK13,
		SPECIAL1,
		SPECIAL1_RUN,
		FXT_SPECIAL1_RUN,
		SPECIAL2,
		SPECIAL3,
	}
}
