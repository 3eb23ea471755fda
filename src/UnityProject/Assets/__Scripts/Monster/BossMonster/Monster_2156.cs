/*
 * A boss whose two bool parameters decide how a hit is treated before the base damage runs. With
 * the first flag set, action-skill hits become guarded hits with zero damage. With only the second
 * flag set, action-skill hits are guarded and all other hits are marked perfect. With neither flag
 * set, damage passes through unchanged.
 */
using UnityEngine;

public class Monster_2156 : BossMonster
{
	private readonly string PARAM_KEY_IS_COUNTER = "ParamKey_IsSkillCounter";
	private readonly string PARAM_KEY_IS_COUNTER_ATTACK = "ParamKey_IsSkillDisable";
	
	private string[] execActionObjectName =
	{
		"SetTargetable",
		"SetHitMode",
		"Visible",
		"SetupRotateSpeed",
		"SetParameterBoolOrdering",
		"モンスターパラメータBool設定"
	};

	public override string[] ForceExecActionObjectName()
	{
		return execActionObjectName;
	}

	protected override void SetupShadow()
	{
		if ( shadows.Count == 0 ) {
			string[] find_object_names =
			{
				"Foot_R",
				"Foot_L",
				"Spine",
				"Hand_L",
				"Hand_R",
				"Head",
			};
			SearchShadows( find_object_names, myTransform, ref shadows );
		}
		base.SetupShadow( 0.4f, false, false );
	}

	public override int Damage( DamageData damage )
	{
		bool isCounter = this.GetParameter<bool>( PARAM_KEY_IS_COUNTER );
		bool isCounterAttack = this.GetParameter<bool>( PARAM_KEY_IS_COUNTER_ATTACK );
		
		// The first flag is checked first, so when both are set the second one has no effect.
		if ( isCounter ) {
			EvaluateSkillGuardData( ref damage );
		} else if ( isCounterAttack ) {
			if ( InGameUtility.IsActionSkill( damage.SkillId ) == true ) {
				EvaluateSkillGuardData( ref damage );
			} else {
				damage.SetPerfect( this );
			}
		}

		return base.Damage( damage );
	}

	private bool EvaluateSkillGuardData( ref DamageData damage )
	{
		// Hits that aren't action skills are left untouched, so under the first flag ordinary hits
		// still deal full damage.
		if ( InGameUtility.IsActionSkill( damage.SkillId ) == false ) {
			return false;
		}

		damage.IsGuard = true;
		damage.DamageValue = 0;
		damage.ElementDamageValue = 0;

		return true;
	}

	protected override bool CanKnockBack()
	{
		if ( StateContext.CurrentState is MonsterStateModeChange ) {
			return false;
		}
		return false;
	}
}
