/*
 * A companion of Monster_2149 that picks its slot from its stage AI value: 0 makes it the gold
 * companion and any other value the silver one. On death it frees that slot in the parent and
 * plays the remove effect. Incoming hits are cut to 1, or 2 when critical, and element damage is
 * dropped.
 */
using UnityEngine;

public class Monster_2155 : BossMonster
{
	public static readonly string AddGoldBuffActionName = "act_12155107";
	public static readonly string AddSilverBuffActionName = "act_12155110";
	private static readonly string PrimaryKeyIsReBuff = "ParameterKey_IsReBuff";

	protected Monster_2149 parentMonster;
	
	protected override void Update()
	{
		base.Update();
		controller.targetMode = ControllerBase.TargetMode.NearEnemyCheckCatch;
	}

	public override void PlayMotionRun()
	{
		PlayMotionWalk();
	}
	
	//---------------------------------------------
	// @override:StageObject

	// 制限を受けない
	
	public override string[] ForceExecActionObjectName()
	{
		return new string[]{
			"効果エリア作成",
			"エリア内キャラ効果発動",
			"AddBuffEffect",
		};
	}

	public override bool SetParentMonster(Monster parent, Transform parentTransform)
	{
		// The parent is kept only when it is a Monster_2149; any other parent leaves nothing
		// registered, and true is still returned.
		parentMonster = parent as Monster_2149;
		if ( parentMonster ) {
			int monsterAi = (int)stageEnemyData.param.ai;
			if ( monsterAi == 0 ) {
				parentMonster.SetGoldMonster( this );
			} else {
				parentMonster.SetSilverMonster( this );
			}
		}
		return true;
	}

	public override void Death()
	{
		// The remove effect runs before this companion's slot is cleared, so it also plays on this
		// monster.
		if ( parentMonster ) {
			int monsterAi = (int)stageEnemyData.param.ai;
			if ( monsterAi == 0 ) {
				parentMonster.CreateRemoveBuffEffect();
				parentMonster.RemoveGoldMonster();
			} else {
				parentMonster.CreateRemoveBuffEffect();
				parentMonster.RemoveSilverMonster();
			}
		}
		base.Death();
	}

	public override int Damage( DamageData damage )
	{
		// Example: a normal hit of 350 becomes 1 and a critical 350 becomes 2; a value below 1
		// stays as it is, while element damage is always zeroed.
		if( damage.DamageValue >= 1 )
		{
			if( damage.IsCritical )
			{
				damage.DamageValue = 2;
			}
			else
			{
				damage.DamageValue = 1;
			}
		}
		damage.ElementDamageValue = 0;
		return base.Damage( damage );
	}

	private EffectController CreateEffect( int effectId )
	{
		EffectController controller = Singleton<EffectManager>.I.Create( effectId, myTransform );
		if ( controller == null ) {
			return null;
		}
		controller.Parent = myTransform;
		controller.LocalPosition = Vector3.zero;
		controller.LocalRotation = Quaternion.identity;
		controller.LocalScale = Vector3.one;
		return controller;
	}

	protected override void SetupShadow()
	{
		if ( shadows.Count == 0 ) {
			string[] find_object_names =
			{
				"Root",
			};
			SearchShadows( find_object_names, myTransform, ref shadows );
		}
		base.SetupShadow( 2.0f, false, false );
	}

	public void AddBuffEffect()
	{
		if ( parentMonster ) {
			int monsterAi = (int)stageEnemyData.param.ai;
			if ( monsterAi == 0 ) {
				parentMonster.CreateAddBuffEffect();
			} else {
				parentMonster.CreateAddBuffEffect();
			}
		}
	}

	/// <summary>
	/// Works like the Monster_2149 pair: a second ChangeRotateSpeed before a reset overwrites the
	/// saved speed.
	/// </summary>
	private float? beforeRotateSpeed = null;
	public void ChangeRotateSpeed( float speed )
	{
		beforeRotateSpeed = RotateSpeed;
		RotateSpeed = speed;
	}
	public void ResetRotateSpeed()
	{
		if ( beforeRotateSpeed.HasValue ) {
			RotateSpeed = beforeRotateSpeed.Value;
			beforeRotateSpeed = null;
		}
	}
}
