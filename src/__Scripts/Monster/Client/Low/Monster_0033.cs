/*
 * Lets this monster warp away when hit. The IsWarp property copies its value into the AI's
 * "IsWarp" boolean once that parameter has been fetched. A hit from a visible attacker, one that
 * hasn't been fooled by mimicry, within the warp skill's range turns warping on unless the monster
 * is bound. Any action end or bind status turns it off and makes the monster visible again, and
 * knockback is blocked while warping.
 */
using UnityEngine;
using AISystem;
/// <summary>
/// ワープアクションをするモンスター
/// </summary>
public class Monster_0033 : LowMonster
{
	private const int WARP_SKILL_NO = 3;	// ワープスキル番号
	private EnemyAIController aiController;
	private AIRuntimeController aiRuntimeController;
	private BoolParameter isWarpParameter	= null;
	/// <summary>
	/// Backing value for IsWarp; writing this field directly skips the AI sync.
	/// </summary>
	public bool isWarpValue			= false;

	private float warpSkillDataRange		= 3.0f;

	public bool IsWarp
	{
		get
		{
			return isWarpValue;
		}
		set
		{
			isWarpValue = value;
			// Before the parameter is fetched the value is only stored; Start or Update pushes it
			// later by assigning IsWarp to itself.
			if(null != isWarpParameter)
			{
				isWarpParameter.Value = isWarpValue;
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();

		aiController = controller as EnemyAIController;
		if(null != aiController && null != aiController.aiRuntimeController)
		{
			aiRuntimeController = aiController.aiRuntimeController;
			isWarpParameter = aiRuntimeController.controller.GetParameter("IsWarp") as BoolParameter;
			IsWarp = isWarpValue;
		}

		// Replaces the 3.0 default with the range of enemy skill 3 from the skill table, whether
		// or not the AI is ready.
		warpSkillDataRange = ActionSkillTable.Datas[GetEnemySkillId( WARP_SKILL_NO )].range;
	}

	protected override void Update()
	{
		base.Update();

		if(null == aiRuntimeController)
		{
			aiController = controller as EnemyAIController;
			if(null != aiController && null != aiController.aiRuntimeController && null == aiRuntimeController)
			{
				aiRuntimeController = aiController.aiRuntimeController;
				isWarpParameter = aiRuntimeController.controller.GetParameter("IsWarp") as BoolParameter;
				IsWarp = isWarpValue;
			}
		}
	}
	//ダメージ
	public override int Damage(DamageData damage)
	{
		//攻撃者
		Character c = damage.Attacker as Character;
		if(null != c && c.IsStealth() == false && c.IsMimicry(this) == false)
		{
			//ワープスキルの範囲内であれば
			if(warpSkillDataRange >= damage.Distance && IsBindStatus() == false)
			{
				IsWarp = true;
			}
		}

		return base.Damage(damage);
	}

	//ステータス付与
	public override CharacterStatus AddStatus (CharacterStatus status)
	{
		Refer.Status statusId = (Refer.Status)status.statusId;
		for(int i = 0; i < bindStatuses.Length; i++)
		{
			// The first matching bind status cancels the warp, returns to idle and shows the
			// monster before the status is applied.
			if(statusId == bindStatuses[i])
			{
				Idle(false);
				IsWarp = false;
				Visible(true);
				break;
			}
		}
		return base.AddStatus(status);
	}

	public override void PlayMotionDie()
	{
		// Uses death motion 5 only while visible; while hidden it falls back to the base death
		// motion.
		if(IsVisible)
		{
			currentAnimationName = GetMotionName( 5 );
			Motion.CrossFade( animation, currentAnimationName, -1 );
		}
		else
			base.PlayMotionDie();
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
		// Any action ending clears the warp, not only the warp skill.
		if(IsWarp)
		{//ワープ状態解除
			IsWarp = false;
			Visible(true);
		}
	}
	//ノックバックできるか？
	protected override bool CanKnockBack()
	{
		if(IsWarp) return false;
		return base.CanKnockBack();
	}
}
