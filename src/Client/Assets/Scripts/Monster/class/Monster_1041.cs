/*
 * Defines a shikigami whose enum fixes the skill slots for its appear, return and warp actions,
 * with its own appear animation and action names.
 */
using UnityEngine;

/// <summary>
/// 式神
/// </summary>
public class Monster_1041 : ShikigamiBase
{
	private enum eSkillNo
	{
		AppearAttack = 0,		// 出現時攻撃
		ReturningAttack,		// 帰還時攻撃
		LightAttack,			// 威力低攻撃
		HighAttack,				// 威力高攻撃
		SpecialAttack,			// 式神特別効果付き攻撃
		WarpMove,				// ワープ移動(スキル使用時)
		Max,
	}

	public override string AppearActionSkillAnimationName { get { return "anm_11041500"; } }
	protected override string AppearActionSkillActionName { get { return "act_11041500"; } }
	public override int AppearActionSkillNo { get { return (int)eSkillNo.AppearAttack; } }
	public override int ReturningActionSkillNo { get { return (int)eSkillNo.ReturningAttack; } }
	public override int WarpActionSkillNo { get { return (int)eSkillNo.WarpMove; } }

	protected override int SetSkillWeight(int skillNo)
	{
		eSkillNo eventNo = (eSkillNo)skillNo;
		switch (eventNo)
		{
			case eSkillNo.LightAttack:
				// Random skill selection sees weight only on the light (70) and heavy (30)
				// attacks; the special attack and the appear, return and warp slots return 0.
				return 70;     // 威力低攻撃の使用率

			case eSkillNo.HighAttack:
				return 30;    // 威力高攻撃の使用率

			default:
				return 0;
		}
	}
}
