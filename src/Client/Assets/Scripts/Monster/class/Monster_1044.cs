/*
 * Extends Monster_1036 with a last attack that keeps the monster alive at 1 HP. Falling below 30%
 * HP, or a killing blow, sets the IsLastAttack AI parameter. Death is held off until the last
 * attack has started and that parameter is false again. The base's skill-weight and parameter
 * updates are disabled.
 */
using UnityEngine;

/// <summary>
/// HP減少時に最後の一撃を放つモンスター
/// </summary>
public class Monster_1044 : Monster_1036
{
	public override string AppearActionSkillAnimationName { get { return "anm_11044500"; } }
	public override string AppearActionSkillActionName { get { return "act_11044500"; } }

	#region // AI parameter

	private AISystem.BoolParameter IsLastAttack = null;
	private bool isLastAttackFinish = false;

	#endregion

	public override void Death()
	{
		// On the first lethal call, HP is set back to 1 and the last attack begins; while
		// IsLastAttack stays true, later lethal calls keep HP at 1.
		if (isLastAttackFinish == false)
		{
			Hp = 1;
			PlayLastAttack();
		}
		else if (IsLastAttack != null && IsLastAttack.Value == true)
		{
			Hp = 1;
		}
		else
		{
			base.Death();
		}
	}

	public override bool IsDead()
	{
		// Last Attack前は死なない
		if (isLastAttackFinish == false)
		{
			return false;
		}
		return base.IsDead();
	}

	protected override void OnPreAppearAction()
	{
		base.OnPreAppearAction();

		if (aiRuntimeController != null)
		{
			IsLastAttack = aiRuntimeController.controller.GetParameter<AISystem.BoolParameter>("IsLastAttack");
			if (IsLastAttack != null)
			{
				IsLastAttack.Value = false;
			}
		}

		isLastAttackFinish = false;
	}

	protected override int SetSkillWeight(int skillNo)
	{
		eSkillNo eventNo = (eSkillNo)skillNo;
		switch (eventNo)
		{
			case eSkillNo.LightAttack:
				return 70;     // 威力低攻撃の使用率

			case eSkillNo.DrainAttack:
				return 30;     // ドレイン攻撃の使用率

			default:
				return 0;
		}
	}

	protected override void Update()
	{
		// 最後の一撃チェック、残りHP30%未満で発動する
		if (isLastAttackFinish == false && MaxHp * 0.3f > Hp)
		{
			PlayLastAttack();
		}

		base.Update();
	}

	protected override void Start()
	{
		base.Start();
		if (aiRuntimeController != null)
		{
			IsLastAttack = aiRuntimeController.controller.GetParameter<AISystem.BoolParameter>("IsLastAttack");
			if (IsLastAttack != null)
			{
				IsLastAttack.Value = false;
			}
		}
		auraEffectId = 7682; // aura
		powerUpEffectId = -1;
	}

	protected override void UpdateSkillWeight()
	{
	}

	protected override void UpdateParameter()
	{
	}

	private void PlayLastAttack()
	{
		if (IsLastAttack != null)
		{
			IsLastAttack.Value = true;
		}
		isLastAttackFinish = true;
	}
}
