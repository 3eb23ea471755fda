public partial class SkillTreeListModel
{
	// アビリティ（スキルツリーの1マス）
	public class Ability
	{
		// 習得状態（Skill.LearnStatusIndex と同じ値）
		public enum LearnStatus
		{
			LOCK = 0,
			LEARNABLE = 1,
			LEARNED = 2,
		}
	}
}
