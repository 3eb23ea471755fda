//--------------------------------------------------------------------------------
// Monster_2139.cs
//--------------------------------------------------------------------------------

#region using
using UnityEngine;
#endregion

public class Monster_2139 : ObjectMonster 
{
	// パラメータキー
	private const string PARAM_KEY_INVALID_ACTION_SKILL					= "PK_InvalidActionSkill";	// アクションスキルのダメージを無効にするフラグ
	/// <summary>
	/// The motion index that PlayMotionDieLoop plays.
	/// </summary>
	private const int MOTION_ID_DIE_LOOP = 5;

	protected override void Awake()
	{
		base.Awake();

		sizeType = Monster.SizeType.Large;
	}

	protected override void Start() 
	{
		base.Start();

		// The flag starts out true, so action-skill hits are guarded from the first frame. Damage
		// reads it on every hit, so changing the parameter later switches the guard on or off.
		SetParameterBool( PARAM_KEY_INVALID_ACTION_SKILL, true );
	}

	public override bool SetParentMonster( Monster parent, Transform parentTransform )
	{
		base.SetParentMonster( parent, parentTransform );

		// The parent's handler runs when this object dies.
		this.OnDead += parent.OnDeadPopedEnemy;

		return true;
	}

	public override int Damage( DamageData damage )
	{
		// A guarded hit still goes through base.Damage, after the guard sound and effect, with
		// zero damage and element damage and IsGuard set.
		if( GetParameter<bool>( PARAM_KEY_INVALID_ACTION_SKILL ) && IsActionSkill( damage.SkillId ) )
		{
			Singleton<SoundManager>.I.Play( SoundManager.SE.guard, false, 0f );
			base.PlayEffect( EffectManager.Effect.PuzzleSwitchSkillAtk, string.Empty, Vector3.zero );
			damage.IsGuard			= true;
			damage.DamageValue		= 0;
			damage.ElementDamageValue		= 0;
		}

		return base.Damage( damage );
	}

	public override void PlayMotionDieLoop()
	{
		this.currentAnimationName = this.GetMotionName( MOTION_ID_DIE_LOOP );
		Motion.CrossFade( this.animation, this.currentAnimationName, -1.0f );
	}
}
