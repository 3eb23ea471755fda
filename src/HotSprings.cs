/*
 * Placement object that heals a player who enters it and, after three seconds of idling inside,
 * puts that player into the hot-springs state. Trigger events reach the same Do handlers in two
 * ways: straight from Unity, or from TriggerObjects through ITriggerReceiver, where a lazily
 * created TriggerEventCompositor decides which to pass on and is ticked in Update. Both paths
 * accept only Player-layer colliders. SetupQuestData can override the recovery amounts and list
 * attacks applied as hits on entry.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HotSprings
	: PlacementObject
	, ITriggerReceiver
{
	//=========================================================================
	///	定数定義
	//=========================================================================
	private const int DEFAULT_HP_RECOVER = 999;
	private const int DEFAULT_SP_RECOVER = 999;
	private const float INTERVAL_TIME = 3.0f;

	//=========================================================================
	///	データ定義
	//=========================================================================
	private int hpRecover = DEFAULT_HP_RECOVER;
	private int spRecover = DEFAULT_SP_RECOVER;

	/// <summary>
	/// Stays null if the quest data has no generate data, which makes OnPlayerEnter skip the hits.
	/// </summary>
	private AttackTable.Data[] m_attackDatas = null;

	/// <summary>
	/// One counter for the whole spring rather than per player.
	/// </summary>
	private float inHotSpringsTime = 0.0f;

	private TriggerEventCompositor m_triggerEventCompositor = null;

	//=========================================================================
	///	ITrigger定義
	//=========================================================================

	void ITriggerReceiver.TriggerEnter( TriggerObject trigger, Collider collider )
	{
		if ( !IsApplicable( collider ) ){
			return;
		}

		AcquireTriggerEventCompositor();
		if ( m_triggerEventCompositor.TriggerEnter( trigger, collider ) ){
			DoTriggerEnter( collider );
		}
	}
	void ITriggerReceiver.TriggerStay( TriggerObject trigger, Collider collider )
	{
		if ( !IsApplicable( collider ) ){
			return;
		}

		AcquireTriggerEventCompositor();
		if ( m_triggerEventCompositor.TriggerStay( trigger, collider ) ){
			DoTriggerStay( collider );
		}
	}
	void ITriggerReceiver.TriggerExit( TriggerObject trigger, Collider collider )
	{
		if ( !IsApplicable( collider ) ){
			return;
		}

		AcquireTriggerEventCompositor();
		if ( m_triggerEventCompositor.TriggerExit( trigger, collider ) ){
			DoTriggerExit( collider );
		}
	}

	//=========================================================================
	///	プロパティ定義
	//=========================================================================
	//逃げ回避対象であるか
	public override bool IsEnabledAvoidAttack{ get { return false; } }

	//=========================================================================
	///	関数定義
	//=========================================================================
	/**
	*	クエストデータ初期設定
	*/
	public override void SetupQuestData( InGameManager.PlacementObject data )
	{
		base.SetupQuestData( data );

		var genData = baseData as InGameManager.PlacementObject;
		if( genData == null ) { return; }
		if( genData.generateData == null ) { return; }

		// Only positive values override, so 0 keeps the 999 default; atk feeds HP recovery and def
		// feeds SP recovery.
		if( 0 < genData.generateData.atk ){
			hpRecover = genData.generateData.atk;
		}
		if( 0 < genData.generateData.def ){
			spRecover = genData.generateData.def;
		}

		// atkId is added only when above 0, then each atkIds entry follows; every id indexes
		// AttackTable.Datas directly.
		var tmpAtkDatas = new List<AttackTable.Data>();
		if( 0 < genData.generateData.atkId ){
			tmpAtkDatas.Add( AttackTable.Datas[genData.generateData.atkId] );
		}
		if( null != genData.generateData.atkIds ){
			tmpAtkDatas.AddRange( genData.generateData.atkIds.Select( (atkId) => { return AttackTable.Datas[atkId]; } ) );
		}
		m_attackDatas = tmpAtkDatas.ToArray();
	}

	private bool IsApplicable( Collider collider )
	{
		return collider.gameObject.layer == LayerMask.NameToLayer( "Player" );
	}

	/**
	*	Collider触れた瞬間処理
	*/
	protected override void OnTriggerEnter( Collider collider )
	{
		if ( !IsApplicable( collider ) ){
			return;
		}

		DoTriggerEnter( collider );
	}
	/// <summary>
	/// The entry sound also plays for mirror and puppet players, but only real players are healed,
	/// hit and have the idle counter reset.
	/// </summary>
	private void DoTriggerEnter( Collider collider )
	{
		Player player = collider.gameObject.GetComponent<Player>();
		if( player == null || player.controller == null ){
			return;
		}
		if( !player.controller.enabled ){
			return;
		}

		Singleton<SoundManager>.I.Play( SoundManager.SE.enterHotSprings );

		if ( player.IsMirror || player.IsPuppet ){
			return;
		}

		OnPlayerEnter( player );
		inHotSpringsTime = 0.0f;
	}

	/**
	*	Collider触れっぱなし処理
	*/
	protected void OnTriggerStay( Collider collider )
	{
		if ( !IsApplicable( collider ) ){
			return;
		}

		DoTriggerStay( collider );
	}
	/// <summary>
	/// Only Idle frames add time, and other states neither add nor reset it: 1.5 s idle, 1 s
	/// moving, then 1.5 s idle reaches 3.0 and switches to CharacterStateInHotSprings, after which
	/// the counter is held at 0.
	/// </summary>
	private void DoTriggerStay( Collider collider )
	{
		Player player = collider.gameObject.GetComponent<Player>();
		if( player == null || player.controller == null ){
			return;
		}
		if( !player.controller.enabled ){
			return;
		}

		if ( player.IsMirror || player.IsPuppet ){
			return;
		}

		if ( player.StateContext.CurrentState.GetID() == (int)Character.StateID.InHotSprings )
		{
			inHotSpringsTime = 0f;
			return;
		}

		if ( player.StateContext.CurrentState.GetID() == (int)Character.StateID.Idle )
		{
			inHotSpringsTime = inHotSpringsTime + Singleton<TimeManager>.I.DeltaTime3D;
		}
		
		if ( HotSprings.INTERVAL_TIME <= inHotSpringsTime )
		{
			CharacterStateInHotSprings state_in_hotsprings = new CharacterStateInHotSprings( player );
			player.StateContext.SetState( state_in_hotsprings, true );
		}
	}
	
	private void OnPlayerEnter( Character player )
	{
		if( Singleton<StageManager>.I.StateContext.CurrentState.GetID() != (int)StageManager.StateID.Playing ) { return; } //初期化中とかは取得してはいけない

		// The coroutine runs on the player's component, so healing continues independently of this
		// object; HP is healed at once and SP 0.4 s later.
		player.StartCoroutine( Recover( player, hpRecover, spRecover ) );

		if ( m_attackDatas == null ){
			return;
		}
		ApplyHits( player );
	}
	/// <summary>
	/// Each attack entry becomes a temporary sure-hit attack box on the StageAction layer,
	/// attributed to this object, applied to the player and then released.
	/// </summary>
	private void ApplyHits( Character player )
	{
		for( int i = 0, cnt = m_attackDatas.Length; i < cnt; ++i ){
			var attackData = m_attackDatas[i];
			var hit_data = AttackCollision.CreateAttackBoxCollision(
				this,
				gameObject,
				attackData, 0,
				Vector3.zero, Vector3.zero,
				System.String.Empty, 1.0f );
			hit_data.SetupAttacker( this );
			hit_data.attack.IsSurehit = true;
			hit_data.gameObject.layer = LayerMask.NameToLayer( "StageAction" );
			player.BeHurt( this.gameObject, hit_data );
			hit_data.Release();
		}
	}

	/**
	*	コルーチン　回復処理
	*/
	IEnumerator Recover( Character player, int hpRecoverVal, int spRecoverVal )
	{
		HealData healData = new HealData( hpRecoverVal, true, null, Refer.AttackTarget.Myself, false, false, true );
		healData.isStopRecoveryLimiter = true;
		SpHealData spHealData = new SpHealData( spRecoverVal, true, Refer.AttackTarget.Myself, player, false );
		spHealData.isStopRecoveryLimiter = true;

        player.Heal( healData );

		yield return new WaitForSeconds( 0.4f );
        player.SpHeal( spHealData );
	}
	/**
	*	Collider離れた瞬間処理
	*/
	protected void OnTriggerExit( Collider collider )
	{
		if ( !IsApplicable( collider ) ){
			return;
		}

		DoTriggerExit( collider );
	}
	private void DoTriggerExit( Collider collider )
	{
		Player player = collider.gameObject.GetComponent<Player>();
		if( player == null || player.controller == null ){
			return;
		}
		if( !player.controller.enabled ){
			return;
		}

		Singleton<SoundManager>.I.Play( SoundManager.SE.enterHotSprings );
	}

	/**
	*	　処理更新
	*/
	protected override void Update()
	{
		base.Update();
		if ( m_triggerEventCompositor != null )
		{
			m_triggerEventCompositor.Update();
		}
	}
	
	/// <summary>
	/// Created on the first receiver event, so a spring fed only by Unity's own callbacks never
	/// allocates one.
	/// </summary>
	private void AcquireTriggerEventCompositor()
	{
		if ( m_triggerEventCompositor != null )
		{
			return;
		}
		
		m_triggerEventCompositor = new TriggerEventCompositor();
	}
}

/// <summary>
/// On a direct Unity enter by a living player not in an action state, clears statuses, bullets and
/// a passive skill, resets timer skills and reverts a changing changer's sub weapon before the
/// normal entry; enters arriving through ITriggerReceiver call DoTriggerEnter directly and skip
/// this reset.
/// </summary>
public class HotSpringsResetStatus : HotSprings
{
	protected override void OnTriggerEnter( Collider collider )
	{
		if( collider.gameObject.layer == LayerMask.NameToLayer( "Player" ) )
		{
			Player player = collider.gameObject.GetComponent<Player>();
			if( player == null || player.controller == null ){
				return;
			}
			if( !player.controller.enabled ){
				return;
			}

			if( !player.IsDead() && !(player.StateContext.CurrentState is CharacterStateAction) )
			{
				// ２軸ステータス異常解除
				player.RemoveStatusAll();
				player.ReflectStatusRecovery( -2 );

				// 弾を全て除去
				player.RemoveAllBullets( false );

				// パッシブスキル解除
				player.RemovePassiveSkill( 1 );

				// Timerスキルを実行できる状態に戻す
				player.TimerUpParam.ResetTimer( player );

				if (player.IsChangingChanger()) {
					player.ChaingeSubWeaponType(0);
				}
			}

			base.OnTriggerEnter( collider );
		}
	}
}
