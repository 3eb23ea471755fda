/// <summary>
/// Walks instead of running, and skips the base release when its catch skill (index 6) ends while
/// no action is running.
/// </summary>
public class Monster_1076 : MiddleMonster
{
	private const int SKILL_INDEX_CATCH = 6;

	protected override void OnActionEndRelease(ActionSkillTable.Data skill)
	{
		if (skill != null
			&& this.IsActingAction() == false
			&& this.GetEnemySkillId(SKILL_INDEX_CATCH) == skill.skillId
			)
		{
			return;
		}

		base.OnActionEndRelease(skill);
	}

	public override void PlayMotionRun()
	{
		this.PlayMotionWalk();
	}
}
