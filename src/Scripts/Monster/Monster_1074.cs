/// <summary>
/// Plays the appear skill when appeal starts and forces idle when it stops, each only if an appear
/// skill id above 0 exists. StartCombinationSkill raises OnStartCombinationSkill so that subscribed
/// children, such as Monster_1075, attack together, and ForceExecActionObjectName hands its fixed
/// name list to the AI side.
/// </summary>
public class Monster_1074 : MiddleMonster
{
	public System.Action OnStartCombinationSkill;	// 一緒に攻撃するための処理(子が監視する)

	// 強制的に表示、非表示処理などを実行するリスト.
	string[] execActionObjectName =
	{
		"SetShowRender", "SetHitMode", "SetTargetable", "PopEnemy", "SetPopEnemy", "SetPopEnemyNode", "SetPopEnemyDependHP", "EndCatch",
	};

	// 登場演出開始.
	public override void StartAppeal()
	{
		// 登場演出がある.
		int EnemySkill_APPEAR = GetEnemySkillId_Appear();
		if( EnemySkill_APPEAR > 0 )
		{
			Skill( EnemySkill_APPEAR );
		}
	}

	// 登場演出終了.
	public override void StopAppeal()
	{
		// 登場演出がある.
		int EnemySkill_APPEAR = GetEnemySkillId_Appear();
		if( EnemySkill_APPEAR > 0 )
		{
			// 強制的に待機状態に.
			Idle( false );
		}
	}

	// 一緒に攻撃する処理.
	void StartCombinationSkill( )
	{
		// The delegate is null while no child has subscribed, and invoking it then would throw.
		if( OnStartCombinationSkill != null )
		{
			OnStartCombinationSkill( );
		}
	}

	/// <summary>
	/// AIContorllerで参照を取得したくないオブジェクト名リスト(Animationのイベントで実行されるようになるもの).
	/// </summary>
	public override string[] ForceExecActionObjectName()
	{
		return execActionObjectName;
	}
}
