/*
 * Moves a boomerang that slows with each physics step, then turns back toward a chosen character.
 * It is removed once it gets close enough or when no target remains. All movement happens in
 * FixedUpdate, since Update is overridden empty, and SelectTarget picks whom it returns to.
 */
using UnityEngine;

public class BoomerangBulletController : BulletController
{
	const float POWER_DIVISION = 100.0f;
	float apf;
	float attenuation;

	// ブーメラン
	public BoomerangBulletController()
		: base()
	{
	}

	// Use this for initialization
	protected override void Awake()
	{
		base.Awake();
		// apf is added to attenuation on each FixedUpdate. Start replaces it with
		// weaponData.lifeTime when an attack collision exists and that value is positive.
		apf = Singleton<GlobalDataManager>.I.m_Player.info.boomerangAttenuation;
	}

	// Use this for initialization
	protected override void Start()
	{
		base.Start();

		isBursted = true;
		this.RemoveBulletCounter<BoomerangBulletController>(weaponData.hitCount);

		if (attackCollision != null)
		{
			attackCollision.lifeTime = -1; //-1は消滅しない設定

			if (0 < weaponData.lifeTime)
			{
				apf = weaponData.lifeTime;
			}
		}
	}

	// 戦士用当たり(HitBox)に当たった時処理.(HitBox)
	protected override void OnHit(Collider colliHitOther)
	{

	}

	protected override void Update()
	{
	}

	protected override void FixedUpdate()
	{
		if (rigidbody.isKinematic)
		{
			return;
		}

		// Outward steps shrink as attenuation grows. With speed 50 and apf 2, the first step is
		// 0.5 and the step reaches 0 once attenuation hits 50. After that the value turns negative
		// and the boomerang heads back, with its steps growing by 0.02 each time.
		float distance = (speed - attenuation) / POWER_DIVISION;
		if (0 <= distance)
		{
			rigidbody.MovePosition(rigidbody.position + (myTransform.forward * distance));
		}
		else
		{
			StageObject target = SelectTarget();
			// このタイミングで撃った人が消えていたらもう終わり
			if (target == null)
			{
				RemoveBullet(0);
				return;
			}
			else
			{
				Vector3 distanceVec = target.myTransform.position - myTransform.position;
				distanceVec.y = 0;

				// 消滅判定距離
				float _removeDistance = Singleton<GlobalDataManager>.I.m_Player.info.boomerangRemoveDistance;
				if (_removeDistance < distanceVec.magnitude)
				{
					// 戻ってきてる場合は距離を一旦取る
					float dis = Mathf.Abs(distance);
					// The return step is capped at the remaining horizontal distance so it does
					// not overshoot the target.
					if (distanceVec.magnitude < dis)
					{
						dis = distanceVec.magnitude;
					}

					Vector3 vec = distanceVec.normalized;
					rigidbody.MovePosition(rigidbody.position + (vec * dis));
				}
				else
				{
					RemoveBullet(0);
					return;
				}
			}
		}
		attenuation += apf;
	}

	private StageObject SelectTarget()
	{
		// Non-character shooters and enemies are returned as they are. For a player shooter, the
		// target can switch to the controlled character or, in two-player coop for a non-party
		// player, to the first active buddy member.
		if (Singleton<CharacterManager>.IsValid() == false)
		{
			return null;
		}

		// 発射者がキャラクターか
		Character runner = Shooter as Character;

		// キャラクターでない場合
		if (runner == null)
		{
			return Shooter;
		}

		// 敵ならそのまま
		if (runner.IsEnemy())
		{
			return runner;
		}

		if (Singleton<CoopManager>.IsValid() == false || Singleton<CoopManager>.I.IsCoop == false)
		{
			// 未判別の場合は、現在を設定
			if (Singleton<CharacterManager>.I.CheckHelper(runner) == false)
			{
				runner = Singleton<CharacterManager>.I.myChara;
			}
		}
		else
		{
			if (Singleton<CoopManager>.I.IsCoop2p)
			{
				Player targetPlayer = runner as Player;
				if (targetPlayer != null)
				{
					// 操作キャラと同じ場合
					if (Singleton<InGameManager>.I.partyMembers.Exists(p => p == targetPlayer))
					{
						runner = Singleton<CharacterManager>.I.myChara;
					}
					// 野良助っ人の場合
					else
					{
						// 野良助っ人を設定
						foreach (Player player in Singleton<InGameManager>.I.buddyMembers)
						{
							if (player.gameObject.activeInHierarchy)
							{
								runner = player;
								break;
							}
						}
					}
				}
			}
		}
		return runner;
	}
}
