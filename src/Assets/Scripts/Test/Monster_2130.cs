/*
 * Defines a boss that walks wherever it would run, keeps its catch state in slot 0, and skips the
 * base release while its catch skill at index 1 ends. While the guard parameter is true, incoming
 * damage is marked as guarded, both damage values are set to zero and a sound plays before the
 * base Damage runs.
 */
using UnityEngine;

/// <summary>
/// M_2130 YCharaWingSoldier01_G
/// </summary>
public class Monster_2130 : BossMonster
{
	/// <summary>キャッチ攻撃のスキルIndex</summary>
	private const int ATTACK_ID_INDEX_CATCH = 1;

	/// <summary>
	/// 	 EnemyAI用便利機能：EnemyAIからアクションナイで呼び出されるGameObjectの名前の配列。
	/// </summary>
	private string[] execActionObjectName = new string[]
	{
		"SetTargetable",
		"SetHitMode",
		"Visible",
		"SetupRotateSpeed",
		"SetParameterBoolOrdering",
		"モンスターパラメータBool設定"
	};

	public override string[] ForceExecActionObjectName(){ return execActionObjectName; }
	/// <summary>
	/// アドリブ的に追加した互換性の為のモーション.
	/// </summary>
	public override void PlayMotionRun()
	{
		PlayMotionWalk();
	}

	/// <summary>
	/// お持ち帰り中であるかどうかをチェック
	/// </summary>
	public override bool IsCatchTarget()
	{
		return IsCatchTarget( 0 );
	}

	/// <summary>
	/// ターゲットをロストした時のアクション連結
	/// </summary>
	/// <param name="skill">スキル</param>
	protected override void OnActionEndRelease( ActionSkillTable.Data skill )
	{
		if( skill != null )
		{
			int atkAirCatchId = GetEnemySkillId( ATTACK_ID_INDEX_CATCH );

			if( atkAirCatchId == skill.skillId )
			{
				// これらのスキルが再生中はリリースは受け付けない
				return;
			}
		}

		base.OnActionEndRelease( skill );
	}

	private readonly string PARAM_KEY_IS_GUARD = "ParameterKey_IsGuard";

	public override int Damage(DamageData damage)
	{
		// The damage object is changed in place, so base.Damage, and any code that reads the
		// object afterwards, sees zero values and the guard flag.
		if( this.GetParameter<bool>( PARAM_KEY_IS_GUARD ) )
		{
			Singleton<SoundManager>.I.Play( SoundManager.SE.ineffective );
			damage.IsGuard = true;
			damage.DamageValue = 0;
			damage.ElementDamageValue = 0;
		}
		return base.Damage(damage);
	}
}
