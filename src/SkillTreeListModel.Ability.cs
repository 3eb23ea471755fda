public partial class SkillTreeListModel
{
	// アビリティ（スキルツリーの1マス）
	public class Ability
	{
		// 習得状態（Skill.LearnStatusIndex の別名）
		public static class LearnStatus
		{
			/// <summary>
			/// Aliases of Skill.LearnStatusIndex values under this list's own names, so LOCKED
			/// compares equal to Lock and LEARNABLE to Learnable.
			/// </summary>
			public const Skill.LearnStatusIndex LOCKED = Skill.LearnStatusIndex.Lock;
			public const Skill.LearnStatusIndex LEARNABLE = Skill.LearnStatusIndex.Learnable;
			public const Skill.LearnStatusIndex LEARNED = Skill.LearnStatusIndex.Learned;
		}
	}
}
