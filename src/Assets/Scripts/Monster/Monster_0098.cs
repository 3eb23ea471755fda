/*
 * Defines a guard golem built on Monster_0003 that blocks frontal hits with a shield. Start sets
 * both the shield-active and guard-enable parameters to true. While the shield is active, walking
 * uses a motion-list entry. DamageProcess zeroes and marks a hit as guarded when the attack is not
 * from behind, the monster is not bound, and both parameters are true. IsEnableGuard always
 * returns false, so this is the only guard path.
 */
using UnityEngine;


/// <summary>
/// 98 ガードゴーレム
/// </summary>
public class Monster_0098 : Monster_0003
{
	#region local
	/// <summary>
	/// Both parameters must be true to guard. The shield flag also selects the walk motion.
	/// </summary>
	private static readonly string PARAM_KEY_SHIELD_ACTIVE		= "IsShieldActive";
	private static readonly string PARAM_KEY_ENABLE_GUARD		= "IsGuardEnable";
	#endregion

	#region MonoBehaviour
	protected override void Start()
	{
		base.Start();

		this.SetParameterBool(PARAM_KEY_SHIELD_ACTIVE, true);
		this.SetParameterBool(PARAM_KEY_ENABLE_GUARD, true);
	}
	#endregion

	#region Motion
	public override void PlayMotionWalk()
	{
		if (!this.GetParameter<bool>(PARAM_KEY_SHIELD_ACTIVE))
		{
			// Without the shield, the plain motion lookup is used; with it, entry 18 of the motion
			// list is used.
			this.currentAnimationName = GetMotionName(1);
		}
		else
		{
			this.currentAnimationName = GetMotionNameWithMotionList(18);
		}

		Motion.CrossFade(animation, currentAnimationName);
	}

	protected override string GetStealthWalkAnimationName(bool isRight)
	{
		return isRight ? this.GetMotionNameWithMotionList(8) : this.GetMotionNameWithMotionList(7);
	}
	#endregion

	#region Damage
	protected override void DamageProcess(GameObject hitObj, StageObject attacker, AttackTable.HitData hit, StatusData status, DamageData damage)
	{
		// The hit is zeroed before the base call, so the base processing sees it already guarded.
		if (this.IsEnableGuardOnDamageProcess(damage))
		{
			damage.IsGuard = true;
			damage.DamageValue = 0;
			damage.ElementDamageValue = 0;
		}

		base.DamageProcess(hitObj, attacker, hit, status, damage);
	}

	/// <summary>
	/// ガードできる条件か？
	/// </summary>
	protected bool IsEnableGuardOnDamageProcess(DamageData damage)
	{
		// 後ろからの攻撃はガードできない
		if (damage.Attacker != null && CharacterUtility.IsBack(damage.Attacker, this))
		{
			return false;
		}
		
		// スロウ、スタンなどがかかっている場合はガードすることはできない
		if (this.IsBindStatus())
		{
			return false;
		}
		
		// シールド展開中フラグ
		if (!this.GetParameter<bool>(PARAM_KEY_ENABLE_GUARD))
		{
			return false;
		}

		if (!this.GetParameter<bool>(PARAM_KEY_SHIELD_ACTIVE))
		{
			return false;
		}
		
		return true;
	}

	protected override bool IsEnableGuard(DamageData damage)
	{
		// これ以上のガード処理は通らない
		return false;
	}
	#endregion

	#region LowMonster
	/// <summary>
	/// Action object names this monster always runs, through ForceExecActionObjectName.
	/// </summary>
	static readonly string[] execActionObjectName = {"パーツ表示切替", "モンスターパラメータBool設定"};
	public override string[] ForceExecActionObjectName() { return execActionObjectName; }
	#endregion
}
