/*
 * Pulls opposing characters horizontally toward the bomb every frame. Setup reads the pull radius,
 * speed and angle from num0, num1 and num2 of the hit data stored by SetupBulletController,
 * keeping the defaults of 10, 10 and 360 for any value that is not positive. Update runs the base
 * bomb logic, then UpdateAttract, which picks the opposing team's list, filters it by radius and
 * angle, skips ineligible characters and moves the rest with their CharacterController.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// かぼちゃ爆弾 引き寄せ用
/// </summary>
public class PumpkinBombAttract : PumpkinBomb
{
	// 引き寄せ半径のデフォルト値
    private const float DEFAULT_ATTRACT_RADIUS = 10.0f;

	// 引き寄せ移動速度のデフォルト値
    private const float DEFAULT_ATTRACT_SPEED = 10.0f;

	// 引き寄せ角度のデフォルト値
	private const float DEFAULT_ATTRACT_DEGREE = 360.0f;

	// 引き寄せ半径
	private float m_AttractRadius;

	// 引き寄せ移動速度
	private float m_AttractSpeed;

	// 引き寄せ角度
	private float m_AttractDegree;

	// 陣営ID
	private int m_TeamId;

	// 攻撃判定
	private AttackTable.HitData m_HitData;

	// デフォルトの当たり判定の有効状態
	private bool m_IsDefaultColliderEnable;

    protected override void Start()
    {
		// 当たり判定の状態を更新する処理のための情報
		m_IsDefaultColliderEnable = collider.enabled;

		base.Start();
    }

	/// <summary>
	/// 初期情報
	/// </summary>
	public override void SetupBulletController(
		StageObject shooter, float speed, int nowAttackValue, AttackTable.HitData hitData, float distanceDamageRate = 0F, float choiceRadius = 10F)
	{
		base.SetupBulletController(shooter, speed, nowAttackValue, hitData, distanceDamageRate, choiceRadius);

		m_HitData = hitData;
	}

	// 生成
	public override void Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
	{
		base.Setup(weaponData, startTransform);

		m_AttractRadius = DEFAULT_ATTRACT_RADIUS;
		m_AttractSpeed  = DEFAULT_ATTRACT_SPEED;
		m_AttractDegree = DEFAULT_ATTRACT_DEGREE;

		// m_HitData is only set in SetupBulletController; if it is still null here, the defaults
		// assigned above stay in effect.
		if( m_HitData == null )
		{
			return;
		}

		// 引き寄せ半径
		if( 0 < m_HitData.num0 )
		{
			m_AttractRadius = m_HitData.num0;
		}

		// 引き寄せ移動速度
		if( 0 < m_HitData.num1 )
		{
			m_AttractSpeed = m_HitData.num1;
		}

		// 引き寄せ角度
		if( 0 < m_HitData.num2)
		{
			m_AttractDegree = m_HitData.num2;
		}
	}

	protected override void Update ()
	{
		base.Update ();

		UpdateAttract();
	}

	/// <summary>
	/// 当たり判定更新
	/// </summary>
	protected override void UpdateEnableHit() {

		// コンポーネント無効
		if(!m_IsDefaultColliderEnable ) {
			// A collider that starts disabled stays that way, because the base hit-state update is
			// skipped entirely.
			return;
		}

		base.UpdateEnableHit();
	}

	/// <summary>
	/// 引き寄せ処理
	/// </summary>
	private void UpdateAttract()
	{
		if( Shooter == null )
		{
			return;
		}

		// 相手陣営のリスト
		List<Character> characterList = (Shooter.TeamID == InGameManager.GetUserTeamId() ) ?
			CharacterManager.I.GetEnemies( false )		// 敵
			: CharacterManager.I.GetUserPlayers();	// 味方

		// The list comes from the shooter's team: a shooter on the user's team pulls enemies, any
		// other shooter pulls user players.
		if( characterList == null)
		{
			return;
		}

		// 半径に入っているリスト
        if (0.0f < m_AttractRadius) {
            // Only characters inside both the radius and the angle are kept; with a non-positive
            // radius the whole opposing list would be pulled.
            characterList = characterList.FindAll(o =>
                    IsInsideRadius(o, m_AttractRadius, m_AttractDegree));
        }

		// リストからキャラクターを引き寄せる処理
		foreach (Character target in characterList)
		{
			// Each target that passes the checks below is pulled only in x/z, and the step is
			// capped at the pull speed. For example, a target 4 units away with speed 10 gets the
			// full 4-unit vector, while one 25 units away gets a length-10 vector. SimpleMove
			// treats that vector as a speed per second and applies gravity itself.
			if (target == null)
			{
				continue;
			}

			// 非表示
			if (!target.gameObject.activeInHierarchy)
			{
				continue;
			}

			// 死亡判定
			if(target.IsDead())
			{
				continue;
			}

			// CharacterController なし
			if (target.characterController == null)
			{
				continue;
			}

			// CharacterController が無効
			if( !target.characterController.enabled )
			{
				continue;
			}

			// 引き寄せ無効
			if( !target.IsAttractEnabled )
			{
				continue;
			}

			// 攻撃判定発生中以外
			if( !target.IsHitMode() )
			{
				continue;
			}

			// プレイヤーキャラの場合は、押し出しできない状態
			if( target is Player)
			{
				if( !target.IsEnablePush() )
				{
					continue;
				}
			}

			// 対象キャラを引き寄せる移動量
			Vector3 pushVec = myTransform.position - target.myTransform.position;

            // 高さ方向は無視
            pushVec.y = 0f;

			// 移動量を引き寄せ速度で制限
            Vector3 move = m_AttractSpeed < pushVec.magnitude ?
                pushVec.normalized * m_AttractSpeed : pushVec;

            // 引き寄せ移動
            target.characterController.SimpleMove(move);
		}
	}
}
