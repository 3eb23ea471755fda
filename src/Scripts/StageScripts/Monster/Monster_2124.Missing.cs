/// <summary>
/// モーションリスト番号
/// </summary>
public partial class Monster_2124
{
	private enum MotionIndex
	{
		/// <summary>
		/// Values count up from 0, so EMIT_BIND_WARS is 10 and HAND_WARS_BIG2_NEW is 12.
		/// </summary>
		IDLE_02 = 0,
		WALK_02,
		DAMAGE_02,
		IDLE_STAN_02,
		DIE_02,
		HAND_WARS_BIG,
		HAND_WARS_BIG2,
		MOUTH_WARS_BIG,
		HAND_ANGRY,
		HAND_ANGRY2,
		EMIT_BIND_WARS,
		HAND_WARS_BIG_NEW,
		HAND_WARS_BIG2_NEW,
	}
}
