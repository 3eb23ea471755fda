/*
 * Defines a shikigami with the same skill slots and the same 70/30 light and heavy weighting as
 * the other shikigami, but with no aura effect, its own shadow bones and a rim shader.
 */
using UnityEngine;

/// <summary>
/// 式神
/// </summary>
public class Monster_1042 : ShikigamiBase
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

	public override string AppearActionSkillAnimationName { get { return "anm_11042500"; } }
	protected override string AppearActionSkillActionName { get { return "act_11042500"; } }
	public override int AppearActionSkillNo { get { return (int)eSkillNo.AppearAttack; } }
	public override int ReturningActionSkillNo { get { return (int)eSkillNo.ReturningAttack; } }
	public override int WarpActionSkillNo { get { return (int)eSkillNo.WarpMove; } }

	protected override int SetSkillWeight(int skillNo)
	{
		eSkillNo eventNo = (eSkillNo)skillNo;
		switch (eventNo)
		{
			case eSkillNo.LightAttack:
				return 70;     // 威力低攻撃の使用率

			case eSkillNo.HighAttack:
				return 30;    // 威力高攻撃の使用率

			default:
				return 0;
		}
	}

	/// <summary>
	/// Left empty so that no aura effect is created.
	/// </summary>
	protected override void CreateAuraEffect() { }

	protected override void SetupShadow()
	{
		// Bones are searched only while the shadow list is empty, so repeated setup calls reuse
		// the first result; the SetupShadow(0.5f) call runs every time.
		if (shadows.Count == 0)
		{
			string[] shadow_name =
			{
				"Foot_R",
				"Foot_L",
				"Spine",
				"Hand_L",
				"Hand_R",
				"Head",
			};

			this.SearchShadows(shadow_name, myTransform, ref shadows);
		}

		this.SetupShadow(0.5f);
	}

	public override Shader GetDefaultShader()
	{
		// リムシェーダーを使用
		return Shader.Find("Custom/Outlined/Silhouetted Rim");
	}
}
