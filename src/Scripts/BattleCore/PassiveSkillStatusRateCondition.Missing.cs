public abstract partial class PassiveSkillStatusRateCondition
{
	/// <summary> カリスマスキル由来の条件か </summary>
	public bool IsCharismaSkill { get { return isCharismaSkill; } }
}
