/*
 * Fires a bullet that flies forward until it hits the stage and, every frame, pulls nearby
 * characters of the opposing side toward its position. SetupBulletController stores the hit data
 * and Setup then reads radius, speed and power from it. Those values apply only when
 * SetupBulletController runs first; otherwise the defaults stay. Update drives the flight while
 * IsMove is true and calls UpdateAttract whether or not the bullet has stopped.
 */
using UnityEngine;

using System.Collections.Generic;

/// <summary>
/// 引き寄せる。
/// HitDataの設定:
///     num0: 引き寄せ効果範囲
///     num1: 引き寄せスピード
///     num2: 引き寄せ力
/// </summary>
public class AttractBulletController : BulletController
{
    // 引き寄せ効果範囲のデフォルト値.
    private const float DEFAULT_ATTRACT_RADIUS = 10.0f;
    // 引き寄せスピードのデフォルト値.
    private const float DEFAULT_ATTRACT_SPEED = 10.0f;
    // 引き寄せ力のデフォルト値.
    private const float DEFAULT_ATTRACT_POWER = 2.0f;

    // 引き寄せ効果範囲.
    private float m_AttractRadius;
    // 引き寄せスピード.
    private float m_AttractSpeed;
    // 引き寄せ力.
    private float m_AttractPower;

    // HIT MISSデータ.
    private AttackTable.HitData m_HitData = null;

	/// <summary>
	/// 弾の移動実施中か
	/// </summary>
	private bool IsMove
	{
		get;
		set;
	}

	// Use this for initialization
	protected override void Awake ()
    {
		base.Awake ();

		isBurstedMove = true;
		IsMove = true;
	}
	
	protected override void Start ()
    {
		base.Start ();

        Burst(null);
        this.RemoveBulletCounter<AttractBulletController>(weaponData.hitCount);
    }

	public override void SetupBulletController(StageObject shooter, float speed, int nowAttackValue, AttackTable.HitData hitData, float distanceDamageRate = 0, float choiceRadius = 10)
	{
		base.SetupBulletController( shooter, speed, nowAttackValue, hitData, distanceDamageRate, choiceRadius );

		// HitDataを拾う.
		m_HitData = hitData;
	}

	public override void Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
	{
		base.Setup(weaponData, startTransform);

		// xmlが指定されてない項目に、デフォルト値を設定.
		m_AttractRadius = DEFAULT_ATTRACT_RADIUS;
		m_AttractSpeed = DEFAULT_ATTRACT_SPEED;
		m_AttractPower = DEFAULT_ATTRACT_POWER;

		if( m_HitData == null )
		{
			return;
		}

		// xmlから引っ張る.
		if (0 < m_HitData.num0)
		{
			m_AttractRadius = m_HitData.num0;
		}
		if (0 < m_HitData.num1)
		{
			m_AttractSpeed = m_HitData.num1;
		}
		if (0 < m_HitData.num2)
		{
			m_AttractPower = (float)m_HitData.num2 / 100.0f;
		}
	}

	// 環境に当たった時.（TAGでチェック）
	protected override void OnHitStage(Collider collider)
	{
		// 移動中にステージに当たっていたら
		if (IsMove && IsValidCollision(collider))
		{
			// 移動を停止する
			this.rigidbody.velocity = Vector3.zero;

			// 移動処理不可能
			IsMove = false;
		}
	}

	// 戦士用当たり(HitBox)に当たった時処理.(HitBox)
	protected override void OnHit(Collider colliHitOther)
	{

	}

	protected override void Update()
	{
		if (IsMove)
		{
			// The timer advances only while the bullet is still flying.
			timer += Singleton<TimeManager>.I.DeltaTime3D;
			if (rigidbody.isKinematic == false && speed > 0.0f)
			{
				rigidbody.velocity = myTransform.forward * speed;
			}
		}

		UpdateAttract();
	}

	/// <summary>
	/// 引き寄せる・更新
	/// </summary>
	private void UpdateAttract()
	{
		if (Shooter == null)
		{
			return;
		}

		// A shooter on the user team pulls enemies; any other shooter pulls the user's players.
		List<Character> playChara = 
			(Shooter.TeamID == InGameManager.GetUserTeamId()) ?
			Singleton <CharacterManager>.I.GetEnemies(false) :
			Singleton<CharacterManager>.I.GetUserPlayers();
		if (playChara == null)
		{
			return;
		}

		// 効果範囲で絞込む.
		if (0.0f < m_AttractRadius)
		{
			playChara = playChara.FindAll(
				delegate (Character o)
				{
					return IsInsideRadius(o, m_AttractRadius, 360.0f);
				});
		}

		// 引き寄せ処理.
		foreach( Character o in playChara )
		{
			// nullならスルー.
			if (o == null)
			{
				continue;
			}

			// 非アクティブならスルー.
			if ( o.gameObject.activeInHierarchy == false )
			{
				continue;
			}

			// 死亡状態ならスルー.
			if (o.IsDead())
			{
				continue;
			}

			// CharacterControllerが無いならスルー.
			if (o.characterController == null)
			{
				continue;
			}

			// 引き寄せ不可ならスルー.
			if (o.characterController.enabled == false)
			{
				continue;
			}

			// 引き寄せ無効ならスルー.
			if (o.IsAttractEnabled == false)
			{
				continue;
			}

			// 引き寄せ不可な状態ならスルー.
			if (o.IsHitMode() == false)
			{
				continue;
			}

			// 押し出し不可なプレイヤーならスルー.
			if ( o is Player && !o.IsEnablePush() )
			{
				continue;
			}

			Vector3 playerPos = o.myTransform.position;

			// 弾への方向ベクトル
			Vector3 toTarget = this.myTransform.position - playerPos;
			toTarget.y = 0.0f;

			// スピードも加味して取得する
			Vector3 setVelocity = (m_AttractSpeed < toTarget.magnitude) ? toTarget.normalized * m_AttractSpeed : toTarget;
			setVelocity *= m_AttractPower;

			// キャラクターコントローラーで移動させる
			o.characterController.SimpleMove(setVelocity);
		}
	}
}
