//--------------------------------------------------------------------------------
// Monster_2144.cs
//--------------------------------------------------------------------------------
using System.Collections.Generic;

/// <summary>
/// バリアを持つ兵
/// </summary>
public class Monster_2144 : BossMonster
{
	/// <summary> バリアに使用するHitData / アビリティ都合上使う事になった </summary>
	private AttackTable.HitData m_barrierHitData;
	/// <summary> Bot-AI用、残りの敵の数 </summary>
	private AISystem.IntParameter enemyCount;
	/// <summary> AIController変数名 </summary>
	private static readonly string AI_PARAM_STAGE_ENEMY_COUNT = "StageValidEnemyCount";

	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Start()
	{
		base.Start();

		// The barrier is applied after base setup, so it is active as soon as the monster starts.
		ApplyBarrier();
	}

	/// <summary>
	/// AI情報の取得
	/// </summary>
	private void FetchAIInfo()
	{
		AIRuntimeController ctrl = MyEnemyAIRuntimeController;
		// Without a runtime controller, enemyCount stays null and UpdateEnemyCountWithAiParam does
		// nothing.
		if ( ctrl == null ) return;
		
		//--Var--//
		enemyCount = ( (AISystem.IntParameter)ctrl.controller.GetParameter( AI_PARAM_STAGE_ENEMY_COUNT ) );

		//--Init--//
		if ( null != enemyCount
		  )	enemyCount.Value = 0;
	}

	/// <summary>
	/// 行動セットアップ（上書き）
	/// </summary>
	public override void SetupBehaviour()
	{
		base.SetupBehaviour();

		// 設定はJSONにあるのでその設定を適応させたいだけ
		behaviourAbsorbBuff = CreateBehaviour( MonsterBehaviour.BehaviourType.AbsorbBuff ) as MonsterBehaviourAbsorbBuff;
	}


	/// <summary>
	/// 影のセットアップ
	/// </summary>
	protected override void SetupShadow()
	{
		// Shadow transforms are searched only while the list is empty, so earlier entries are kept
		// as they are.
		if( shadows.Count == 0 )
		{
			string[] names			= { "Root", "Head" };
			SearchShadows( names, myTransform, ref shadows );
		}
		base.SetupShadow( 1.5f, false, false );
	}

	/// <summary>ダメージモーション（待機モーションで代用）</summary>
	public override void PlayMotionDamage()
	{ PlayMotionIdle(); }

	/// <summary>
	/// バリアのエフェクトID
	/// </summary>
	public override int[] GetBarrierEffectIds()
	{
		return new int[] { 1950, 1951, 1952 };
	}

	private void ApplyBarrier()
	{
		// The hit data is looked up once, from hit 0 of the appear skill, and cached. If none is
		// found, no barrier status is added.
		if ( null == m_barrierHitData
		  ) m_barrierHitData	= CharacterUtility.GetHitData( GetEnemySkillId_Appear(), 0 );

		if( m_barrierHitData == null )
		{
			return;
		}

		// The status is built from that hit data and added only if one was produced.
		CharacterStatus status = SetupStatusImpl( this, m_barrierHitData );
		if( null != status )
		{
			AddStatus( status );
		}
	}

	private void UpdateEnemyCountWithAiParam()
	{
		if ( null != enemyCount
		  )
		{
			List<Character> enemies = Singleton<CharacterManager>.I.GetEnemies( false );
			// Counts living enemies other than this one: with four enemies, one of them this
			// object and one dead, the parameter becomes 2.
			enemies				    = enemies.FindAll( ( chara ) => {
				if ( null == chara || chara.IsDead() ) return( false );
				if ( chara == this ) return( false );
				return( true );
			} );
			enemyCount.Value	    = Util.Size( enemies );
		}
	}
}
