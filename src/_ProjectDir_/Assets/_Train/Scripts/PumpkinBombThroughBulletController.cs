/*
 * A pumpkin bomb that players pass through while being hurt at intervals. OnTriggerEnter records
 * each Player collider as a TargetParam, and OnTriggerExitImpl drops it. Update calls Attack,
 * which for each entry whose interval has elapsed confirms the overlap with OverlapSphere, calls
 * BeHurt and restamps the time. IsValidPlayer stores the found Player in m_PoolPlayer for
 * AddTarget, so they must run in that order. PumpkinBombThroughBulletExtension also destroys the
 * bomb when a PlayerAction attack lists this bullet ID for deletion.
 */
using UnityEngine;
using System.Collections.Generic;


// ■貫通する特殊なパンプキンボム
public class PumpkinBombThroughBulletController : PumpkinBomb

{
    private const int NOT_FOUND = -1;
	/// <summary>
	/// True while at least one target is tracked; Attack returns at once when false.
	/// </summary>
	protected bool m_IsHitMonitor;
	/// <summary>
	/// Set as a side effect of IsValidPlayer and consumed and cleared by AddTarget.
	/// </summary>
	protected Player m_PoolPlayer;
	/// <summary>
	/// Seconds between hits on one player, measured with Time.time.
	/// </summary>
	protected float m_IntervalTime = 1f;
	protected List<TargetParam> m_TargetParam = new List<TargetParam>();

	public PumpkinBombThroughBulletController()
	{
	}

	protected override void Start()
	{
		base.Start();
		attackCollision.isStatusKnockBack = false; //ノックバック設定切る
	}

	protected override void Update()
	{
		base.Update();
		Attack();
	}

    /// <summary>
    /// Creation stamps lastHitTime, so the first hit waits a full interval. Example: entry at t=10
    /// with interval 1 hits after t&gt;11.
    /// </summary>
    public class TargetParam
    {
        public Collider targetCollider;
        public Player targetPlayer;
        public float lastHitTime;

        public TargetParam( Collider _collider, Player _player )
        {
            targetCollider = _collider;
            targetPlayer = _player;
            lastHitTime = Time.time;
        }

        public float GetCurrentTime()
        {
            return Time.time - lastHitTime;
        }
    }

    // ■プレイヤーが接触しているかどうか
    private bool CheckIsInsideByPlayer( TargetParam targetParam )
    {
        Vector3 pos = targetParam.targetPlayer.myTransform.position;
        // 0.2 is added to the controller radius.
        float radius = targetParam.targetPlayer.characterController.radius + 0.2f;

        //  CharacterControllerで書いたら押すと関係なく当たってしまうため、SphereでRayを飛ばす
        Collider[] cols = Physics.OverlapSphere(pos, radius);
        foreach( Collider col in cols ) {
            // True once any overlapping collider belongs to this bomb.
            if( col.gameObject == gameObject ) {
                return true;
            }
        }
        return false;
    }

	// ■プレイヤーにダメージを与える
	private void Attack()
	{
		if( m_IsHitMonitor == false ) return;

		for( int i = 0; i < m_TargetParam.Count; i++ ){

			if( null == m_TargetParam[i] ){
				continue;
			}
			
			// Entries with a null player or a running interval are skipped.
			if( m_TargetParam[i].GetCurrentTime() > m_IntervalTime && null != m_TargetParam[i].targetPlayer ){
				
				// 非アクティブになった場合は撤去
				if( false == m_TargetParam[i].targetCollider.gameObject.activeSelf ){
					// The next entry shifts into this index and is not visited until the next
					// Update.
					RemoveTarget( m_TargetParam[i].targetCollider );
					
				}
				else {
					// プレイヤーが該当コライダーと接触しているかを検知
					if( false == CheckIsInsideByPlayer(m_TargetParam[i]) ) {
						// Without contact the time is not restamped, so the entry is checked again
						// every Update.
						continue;
					}
					
					// プレイヤーにダメージを与える
					m_TargetParam[i].targetPlayer.BeHurt( m_TargetParam[i].targetPlayer.gameObject, attackCollision );
					m_TargetParam[i].lastHitTime = Time.time;
				}
			}
		}
	}

	// ■プレイヤーの衝突有りコライダーを探し出す
	public int FindPlayerColliderIndex( Collider collider )
	{
		// Linear search; NOT_FOUND when absent.
		int hitListLoopTime = m_TargetParam.Count;

		for( int index = 0; index < hitListLoopTime; index++ ){
			if( m_TargetParam[index].targetCollider == collider ){
				return index;
			}
		}
		return NOT_FOUND;
	}

	// ■衝突対象の追加
	private void AddTarget( Collider collider )
	{
        // Duplicates are ignored and m_PoolPlayer is left set.
        if( FindPlayerColliderIndex(collider) != NOT_FOUND ) {
            return;
        }
        TargetParam hit = new TargetParam( collider, m_PoolPlayer );
		m_TargetParam.Add( hit );
		m_PoolPlayer = null;
		m_IsHitMonitor = true;
	}

	// ■衝突対象の撤去
	private void RemoveTarget( Collider collider )
	{
		int hitIndex = FindPlayerColliderIndex( collider );
		if( hitIndex == NOT_FOUND ){
			return;
		}
		m_TargetParam.RemoveAt( hitIndex );
		// Monitoring stops when no targets remain.
		if( m_TargetParam.Count == 0 ){
			m_IsHitMonitor = false;
		}
	}

	// ■プレイヤーかどうか(プレイヤーを保持しておく)
	protected bool IsValidPlayer( Collider collider )
	{
		// Assigned even when null.
		m_PoolPlayer = collider.gameObject.GetComponent<Player>();
		if( null == m_PoolPlayer ) {
			return false;
		}
		return true;
	}

	// ■衝突可能か?
	protected override bool IsValidCollision( Collider collider )
	{
		// Stage collisions always pass.
		if( IsStageCollision(collider) ) {
			return true;
		}

		if( collider.gameObject.layer == LayerMask.NameToLayer( "StageObject" ) ) {
			if( false == IsInvalidPlayerActionCollisionStageObjects( collider ) ) {
				//プレイヤーアクションと衝突するものは衝突可
				return true;
			}
			if( false == IsInvalidMonsterActionCollisionStageObjects( collider ) ) {
				//モンスターアクションと衝突するものは衝突可
				return true;
			}
		}
		return false;
	}

	// ■衝突時
	protected override void OnTriggerEnter( Collider collider )
	{
		// Parent handling runs first for every collider.
		base.OnTriggerEnter( collider );
		// プレイヤーなら衝突対象に
		if( IsValidPlayer(collider) ) {
			AddTarget( collider );
		}
	}

    // ■範囲から出た時の処理
    protected override void OnTriggerExitImpl(Collider collider)
    {
        base.OnTriggerExitImpl(collider);

        // Players leaving the trigger stop being hurt.
        if (IsValidPlayer(collider))
        {
            RemoveTarget(collider);
        }
    }
}

/// <summary>
/// Adds destruction by a matching PlayerAction delete attack.
/// </summary>
public class PumpkinBombThroughBulletExtension : PumpkinBombThroughBulletController
{
    public enum DeletePumpkinBombType
    {
        /// <summary>
        /// Compared with the attack's statVal1; only ThroughExtention is accepted.
        /// </summary>
        ThroughExtention,
        All
    }

	public PumpkinBombThroughBulletExtension()
	{
	}
    // ■殲滅攻撃での衝突判定
    protected bool IsHitDeleteAttack( Collider collider )
    {
        AttackCollision attackCollision = collider.gameObject.GetComponent<AttackCollision>();
        if( null == attackCollision || null == attackCollision.hit ) {
            return false;
        }

        // 1つでも対象のものであれば対象
        if( attackCollision.hit.effect != (int)Refer.Status.DeletePumpkinThroughBullet ) {
            return false;
        }
        if( attackCollision.hit.statVal1 != (int)DeletePumpkinBombType.ThroughExtention ) {
            return false;
        }
        int[] deleteIdTable = new int[]{ attackCollision.hit.num0, attackCollision.hit.num1, attackCollision.hit.num2 };
        for( int i = 0; i < deleteIdTable.Length; i++ ) {
            // A value of zero or less ends the list. Example: {12, 0, 34} checks only 12.
            if( deleteIdTable[i] <= 0 ) {
                return false;
            }
            if( weaponData.burretId == deleteIdTable[i] ) {
                return true;
            }
        }
        return false;
    }

    // ■衝突時
    protected override void OnTriggerEnter( Collider collider )
    {
        base.OnTriggerEnter( collider );
        if( collider.gameObject.layer == LayerMask.NameToLayer( "PlayerAction" )
            && IsHitDeleteAttack( collider )
        )
        {
            // Only the original shooter reports the hit; every copy destroys itself.
            if( CoopManager.IsSynchronize && shooter.IsOriginal ) {
                CoopOnHit();
            }
            Destroy( gameObject );
        }
    }
}
