/*
 * Holds opposing characters inside a radius around the bomb. Setup takes the radius from num0 in
 * centimetres, converting it to metres, and the placement maximum from num2. When the weapon has
 * neither a burst range nor bursts, Setup also ties the bomb's end to its lifetime and clears the
 * damage hit. Every LateUpdate, UpdateImpl refreshes the captured targets, pushes escaped ones
 * back, and removes the bomb when any opposing character sets IsDeleteCageBullet. Last in-radius
 * x/z positions are shared between these steps through two dictionaries keyed by instance ID.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// かぼちゃ爆弾 拘束用
/// </summary>
public class PumpkinBombCage : PumpkinBomb
{
	// 拘束半径のデフォルト値
	private const float DEFAULT_RADIUS = 3.0f;

	// 拘束角度のデフォルト値
	private const float DEFAULT_DEGREE = 360.0f;

	// 一度に出せる最大数のデフォルト値
	private const int   DEFAULT_PLACE_MAX = 1;

	// 拘束半径
	protected float radius;

	// 拘束角度
	private float degree;

	// 攻撃判定
	protected AttackTable.HitData hitData;

	// 拘束対象のキャラクターのリスト
	protected List<Character> targetList = new List<Character>();

	// 拘束中の座標記憶用
    Dictionary<int, float> targetPrevX = new Dictionary<int, float>();
    /// <summary>
    /// Each captured target's last in-cage x and z, written on capture and on every frame it stays
    /// inside.
    /// </summary>
    Dictionary<int, float> targetPrevZ = new Dictionary<int, float>();

	/// <summary>
	/// 初期情報
	/// </summary>
	public override void SetupBulletController(
		StageObject shooter, float speed, int nowAttackValue, AttackTable.HitData hitData, float distanceDamageRate = 0f, float choiceRadius = 10f)
	{
		base.SetupBulletController(shooter, speed, nowAttackValue, hitData, distanceDamageRate, choiceRadius);

		// Kept so Setup can read the cage parameters from it afterwards.
		this.hitData = hitData;
	}

	// 生成
	public override void Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
	{
		base.Setup(weaponData, startTransform);

		radius = DEFAULT_RADIUS;
		degree = DEFAULT_DEGREE;
		// eto gets the placement maximum, 1 unless num2 overrides it.
		eto = DEFAULT_PLACE_MAX;

		if( hitData != null )
		{
			// 拘束半径
			// cm 単位
			if( 0 < hitData.num0 )
			{
				// m 単位に変換
				radius = hitData.num0 / 100f;
			}

			// 設置最大数
			if( 0 < hitData.num2 )
			{
				eto = hitData.num2;
			}
		}

		// Without a burst range or any burst entry, the bomb ends when its lifetime runs out as a
		// burst-limit time, and it deals no collision damage.
		if( weaponData.burstRange <= 0 &&
		    !weaponData.Bursts.Any() )
		{
			burstLimitTime = weaponData.lifeTime;
			
			// 衝突判定削除
			if( attackCollision != null )
			{
				// BurstLimitTime で破棄
				attackCollision.hit = null;
			}
		}
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();

		UpdateImpl();
	}

	/// <summary>
	/// The target list is refreshed first so that new captures already have a stored position
	/// before positions are enforced; the delete check runs last.
	/// </summary>
	protected virtual void UpdateImpl()
	{
		UpdateTargetList();

		UpdateTargetPosition();

		TryDeleteBullet();
	}

	protected void TryDeleteBullet()
	{
		// オーナーがいない
		if( Shooter == null )
		{
			return;
		}

		List<Character> targetList = GetEnemies();

		for ( int i = 0; i < Util.Size( targetList ); i ++ )
		{
			if ( targetList[ i ] == null )
			{
				continue;
			}

			// One flagged opposing character is enough: the bomb is removed with no delay and the
			// scan stops.
			if ( targetList[ i ].IsDeleteCageBullet )
			{
				// 検出時に削除
				RemoveBullet( 0f );
				break;
			}
		}
	}

	protected override void OnHit(Collider colliHitOther)
    {
		// RigitBody のない CharacterController へのヒットは、OnCollisionEnter は呼ばれない。
    }

	/// <summary>
	/// 有効なエネミーか
	/// </summary>
	protected override bool IsValidEnemy(Character enemy)
	{
		if( enemy == null)
		{
			return false;
		}

		if( !enemy.gameObject.activeInHierarchy )
		{
			return false;
		}

		if(enemy.IsDead() )
		{
			return false;
		}

		if( enemy.characterController == null )
		{
			return false;
		}

		if( !enemy.characterController.enabled )
		{
			return false;
		}

		if( !enemy.IsEnableCage )
		{
			return false;
		}

		// A character that is not in hit mode still counts if its layer is CharacterIgnore.
		if( !enemy.IsHitMode() &&
		    enemy.gameObject.layer != LayerMask.NameToLayer( "CharacterIgnore" ) )
		{
			return false;
		}

		return true;
	}

	protected List<Character> GetEnemies()
	{
		// 相手陣営のリスト
		List<Character> characterList = (Shooter.TeamID == InGameManager.GetUserTeamId() ) ?
			CharacterManager.I.GetEnemies( false )		// 敵
			: CharacterManager.I.GetUserPlayers();	// 味方

		return characterList;
	}

	protected void UpdateTargetList()
	{
		// Targets that have become invalid, for example dead or disabled, are released before new
		// ones are searched for.
		targetList.RemoveAll( v =>
		{
			if ( !IsValidEnemy( v ) )
			{
				return true;
			}

			return false;
		} );

		// オーナーがいない
		if( Shooter == null)
		{
			return;
		}

		// 相手陣営のリスト
		List<Character> characterList = GetEnemies();

		// 配列がない
		if( characterList == null)
		{
			return;
		}

        if (0.0f < radius) {
            // As in the pull bomb, only characters inside the radius and angle are considered for
            // capture.
            characterList = characterList.FindAll(o =>
                    IsInsideRadius(o, radius, degree));
        }

		foreach ( var enemy in characterList )
		{
			if ( !IsValidEnemy( enemy ) )
			{
				continue;
			}

			// リストに値があるか
			if( null != targetList.Find( v => enemy == v ) )
			{
				// もういる
				continue;
			}

			targetList.Add( enemy );

			// 座標を記憶
			targetPrevX[ enemy.GetInstanceID() ] = enemy.myTransform.position.x;
			// The capture position is the fallback that an escaping target is pushed back to.
			targetPrevZ[ enemy.GetInstanceID() ] = enemy.myTransform.position.z;
		}
	}

	/// <summary>
	/// 座標更新
	/// </summary>
	private void UpdateTargetPosition()
	{
        List<int> releaseTargets = new List<int>();
		// リストからキャラクターを拘束
		foreach (Character target in targetList )
		{
			if (target == null)
			{
				continue;
			}

			if( target.characterController == null)
			{
				continue;
			}

			int instanceId = target.GetInstanceID();

			// While inside, the stored position follows the target, so it can move freely within
			// the cage.
			if( IsInsideRadius( target, radius, degree ) )
			{
				// 現在の座標を保存
				targetPrevX[ instanceId ] = target.myTransform.position.x;
                targetPrevZ[ instanceId ] = target.myTransform.position.z;
			}
			else
			{
				if( !target.CheckUseLongWarp() )
				{
					// Only x and z are restored; the current y is kept, so vertical motion is not
					// undone.
					target.myTransform.position = new Vector3( targetPrevX[ instanceId ], target.myTransform.position.y, targetPrevZ[ instanceId ]);
				}
				else
				{
					// ワープ中は、移動する場合があるので内側に収める
					Vector3 dir = target.myTransform.position - myTransform.position;
					dir.Normalize();
					dir *= radius;   // サイズで調整
					// During a long warp the target is placed on the cage edge along its direction
					// from the bomb. For example, with the bomb at the origin, radius 3 and the
					// target at (6,0,8), it lands at (1.8,0,2.4).
					target.myTransform.position = myTransform.position + dir;

					// 内側に入ったらその位置に変更する
					targetPrevX[ instanceId ] = target.myTransform.position.x;
					targetPrevZ[ instanceId ] = target.myTransform.position.z;
				}
			}
		}
		
		// 解放対象を除外
        targetList.RemoveAll(v => {
            return releaseTargets.Contains(v.GetInstanceID());
        });
        foreach (var releaseTarget in releaseTargets) {
            // 解放したやつは、リストから削除
            targetPrevX.Remove( releaseTarget );
            targetPrevZ.Remove( releaseTarget );
		    }
	}
}
