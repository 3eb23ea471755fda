/*
 * A cage bomb whose effects and final damage follow the shooter's MentalUpsage buff level. Setup
 * adds an AttackCollision with no hit, so there is no damage on appearance, gathers the
 * level-numbered cage and explosion effects from child names, and plays the weapon sound. Each
 * LateUpdate does the base cage work, recomputes the level, shows the matching cage effect, and
 * fires a one-time explosion once timer reaches the first burst's LifeTime. That explosion hurts
 * every caged target with a level-specific hit. Any extra bursts are spawned by BurstMulti,
 * shifted by the buff level.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 個人戦:友情コンボSP2のかぼちゃ爆弾
/// </summary>
public class PumpkinBombComboCage : PumpkinBombCage
{
	private const string CAGE_EFFECT_NAME  = "level";     // 拘束エフェクト
	private const string EXPLOSION_EFFECT_NAME = "burst"; // 爆発エフェクト
	private const int BURST_INDEX = 0;                    // 爆発判定に使うバーストの番号

	private int m_effectMax;                  // 仕様上のレベルの最大数
	private Transform[] m_cageEffects;        // 拘束エフェクト用
	private Transform[] m_explosionEffects;   // 爆発エフェクト用
	private bool m_isExploded;                // 爆発処理停止用
	private int m_buffLevel;                  // バフのレベル

	public override void Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
	{
		base.Setup(weaponData, startTransform);

		// These steps read weaponData and the hit data already stored by the base setup calls, so
		// they must follow base.Setup.
		AttachAttackCollision();
		ApplyEffects();
		Singleton<SoundManager>.I.PlaySplitSE(weaponData.se, true, 0f, false, false, -1f);
	}

	private void AttachAttackCollision()
	{
		attackCollision = gameObject.AddComponent<AttackCollision>();

		// 攻撃判定の設定
		SetupShootAttackCollision(shooter, weaponData.lifeTime, hitData, shooter.AttackValue, shooter.Hit);

		// バーストが2つ未満ならライフタイム終了で破棄
		attackCollision.isLifeTimeEndDestroy = weaponData.Bursts.Count < 2;

		// 出現時にダメージが入らないようにする
		attackCollision.hit = null;
	}

	/// <summary>
	/// BurstLimitTime時に呼ばれる
	/// </summary>
	protected override void OnBurst()
	{
		// コールバック呼び出し
		if( onBurstCallBack != null )
		{
			onBurstCallBack(this);
		}

		// ライフタイム終了で破棄する場合は何もしない
		if( attackCollision.isLifeTimeEndDestroy )
		{
			return;
		}

		// 爆破処理が始まったら停止
		if( IsInvokedOnBurst )
		{
			return;
		}
		// The flag is set before bursting, so later calls return early and the burst happens only
		// once.
		IsInvokedOnBurst = true;

		// バースト可能
		if(IsBurst())
		{
			// 未バーストならバースト
			if( !isBursted )
			{
				OnHitImpl( null );
			}
		}
		// バーストしない場合は破棄
		else
		{
			Destroy( gameObject );
		}
	}

	protected override IEnumerator BurstMulti()
	{
		isBursted = true;

		if( !isBurstedMove )
		{
			// バーストしたら移動停止
			speed = 0f;
		}

		boxCollider = GetComponent<BoxCollider>();

		// 物理挙動を停止
		boxCollider.rigidbody.Sleep();

		// 速度をリセット
		if( !rigidbody.isKinematic )
		{
			rigidbody.velocity = Vector3.zero;
		}

		var atkData = AttackTable.Datas[ AttackId ];

		// レベルによって爆破オブジェクトを切り替える
		for ( int i = 1; i < weaponData.Bursts.Count; i ++ )
		{
			var burst  = weaponData.Bursts[ i ];
			var number = burst.OrderId;

			// バフのレベル分ずらしたオブジェクトを出す
			burst.o += m_buffLevel;

			// 間隔を空けて出現させる
			var created = this.CreateBurst( atkData, burst, boxCollider, Quaternion.identity );
			burst.o = number;
			if ( created )
			{
				if ( burst.Interval > 0 && burstSpeed > 0 )
				{
					// For example, an Interval of 0.5 with burstSpeed 2 waits 0.25 seconds before
					// the next burst.
					var waitTime = burst.Interval / burstSpeed;
					yield return new WaitForSeconds( waitTime );
				}
			}
		}

		RemoveBullet( 0 );
	}

	/// <summary>
	/// 子オブジェクトから拘束・爆発エフェクトを取得
	/// </summary>
	private void ApplyEffects()
	{
		// Both arrays have statVal1 slots, and a child is placed by the trailing digit of its
		// name, so "1" goes to slot 0.
		m_effectMax = hitData.statVal1;
		m_cageEffects = new Transform[ m_effectMax ];
		m_explosionEffects = new Transform[ m_effectMax ];
		for ( int i = 0; i < transform.childCount; ++i )
		{
			var child = transform.GetChild( i );
			var effectName = child.name;
			int effectIndex = ExtractionIndex( effectName );
			if ( effectName.Contains( CAGE_EFFECT_NAME ) )
			{
				m_cageEffects[ effectIndex ] = child;
			}
			else if ( effectName.Contains( EXPLOSION_EFFECT_NAME ) )
			{
				m_explosionEffects[ effectIndex ] = child;
			}
		}
	}

	/// <summary>
	/// ネーミングから番号を抽出
	/// </summary>
	private int ExtractionIndex( string effectName )
	{
		// Only the last character is read: a name ending in "3" gives index 2, and a non-digit
		// ending gives index 0.
		var str = effectName.Substring( effectName.Length - 1, 1 );
		var result = 0;
		if ( int.TryParse( str, out result ) )
		{
			return result - 1;
		}
		return result;
	}

	/// <summary>
	/// 更新
	/// WaitForSecondで待っているせいでOnBurstが遅れて呼ばれたりしてしまうので update 内で制御する
	/// </summary>
	protected override void LateUpdate()
	{
		base.LateUpdate();
		m_buffLevel = BuffLevel();
		EnableCage( m_buffLevel );
		ShouldExplode( m_buffLevel );
	}

	/// <summary>
	/// バフレベル取得
	/// </summary>
	private int BuffLevel()
	{
		var owner = shooter as Player;
		var status = owner.GetStatus( Refer.Status.MentalUpsage ) as CharacterStatusMentalUpsage;
		if ( status == null )
		{
			return 0;
		}

		// バーストと併用時はレベルを1か2に変換する
		if ( owner.IsUseMentalUpsageWithBurst )
		{
			// When used together with a burst, levels up to 2, including 0, become 1 and anything
			// higher becomes 2.
			if( status.buffLevel <= 2 )
			{
				return 1;
			}
			else
			{
				return 2;
			}
		}
		return status.buffLevel;
	}

	/// <summary>
	/// 拘束状態のエフェクトをバフのレベルに応じて切り替え
	/// </summary>
	private void EnableCage( int level )
	{
		for ( int i = 0; i < m_effectMax; ++i )
		{
			// Exactly the effect at the level index is shown; a level at or above m_effectMax
			// hides all of them.
			if ( i == level )
			{
				m_cageEffects[ i ].gameObject.SetActive( true );
			}
			else
			{
				m_cageEffects[ i ].gameObject.SetActive( false );
			}
		}
	}

	/// <summary>
	/// インターバルなしの爆発判定
	/// </summary>
	private void ShouldExplode( int level )
	{
		if ( m_isExploded )
		{
			return;
		}

		if ( weaponData.Bursts[ BURST_INDEX ].LifeTime > timer )
		{
			return;
		}

		// Set before damage is dealt, so the explosion runs only once even though LateUpdate keeps
		// calling this method.
		m_isExploded = true;

		ShowExplosion( level );

		for ( int i = 0, count = targetList.Count; i < count; ++i )
		{
			var target = targetList[ i ];
			var hits = AttackTable.Datas[ hitData.attackId ].hitDatas;
			// The hit is picked by offset from the stored hit: orderId 3 at level 1 uses hit entry
			// 5.
			var hitId = hitData.orderId + level + 1;
			attackCollision.hit = hits[ hitId ];
			target.BeHurt( target.gameObject, attackCollision );
		}
	}

	/// <summary>
	/// 爆発演出をレベルに応じて切り替え
	/// </summary>
	private void ShowExplosion( int burstId )
	{
		// The explosion sound plays even if no effect slot matches the level.
		Singleton<SoundManager>.I.PlaySplitSE( weaponData.Bursts[ BURST_INDEX ].se, false, 0f, false, false, -1f );
		for ( int i = 0; i < m_effectMax; ++i )
		{
			if ( i == burstId )
			{
				m_explosionEffects[ i ].gameObject.SetActive( true );
				return;
			}
		}
	}
}
