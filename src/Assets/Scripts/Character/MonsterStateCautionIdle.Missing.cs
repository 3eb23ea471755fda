public partial class MonsterStateCautionIdle
{
	// 速度の指定なし: 走る速さで様子見
	public MonsterStateCautionIdle(Character p, float minIdleTime, float maxIdleTime) : this(p, minIdleTime, maxIdleTime, 0f, 0f)
	{
	}
}
