/*
 * A wall-piercing bullet that spreads damage to nearby enemies when it strikes a monster. Setup
 * adds the bullet's own AttackCollision. From the hit-data entry that follows it, Setup also
 * builds a second collision and a PropagationParam holding radius, count, effect and race flag. On
 * a Monster-layer trigger, the struck monster becomes the center and up to maxCount other enemies
 * within the radius are picked, nearest first. A coroutine waits EFFECT_WAIT_TIME, then hurts each
 * living target with the second collision and plays the effect, one target per frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class PropagationBullet : PenetrateWallButEnemyBulletController
{
	//エフェクトの出るペース
	const float EFFECT_WAIT_TIME = 0.3f;
	//消える時間。エフェクトの出る時間くらいまであとは少しだけ待てばいい
	const float DELETE_WAIT_TIME = 1f;
	//大元の敵
	Character m_centerEnemy;
	//エフェクト用のダメージの情報
	AttackCollision m_propagateAC;
	//敵を取ってくるためののデータ
	PropagationParam m_propagationParam;
	//Witch用データ
	AttackTable.HitData m_hitData;
	//Witch用データ
	int m_NowAttackValue;
	//対象の敵リスト
	List<Character> m_targetEnemys = new List<Character>();

	Comparer<float> FloatComparer = Comparer<float>.Default;
	public override void SetupBulletController(StageObject shooter, float speed, int nowAttackValue, AttackTable.HitData hitData, float distanceDamageRate = 0.0f, float choiceRadius = 10.0f)
	{

		base.SetupBulletController(shooter, speed, nowAttackValue, hitData, distanceDamageRate, choiceRadius);
		// Kept so that Setup can build both collisions, which means SetupBulletController must run
		// before Setup.
		m_hitData=hitData;
		m_NowAttackValue=nowAttackValue;


	}


	public override void Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
	{
		base.Setup(weaponData, startTransform);
		AttackCollision ac = this.gameObject.AddComponent<AttackCollision>();
		this.attackCollision = ac;
		// The bullet's own collision uses the hit data and attack value stored by
		// SetupBulletController.
		SetupShootAttackCollision(this.shooter, weaponData.lifeTime, m_hitData, m_NowAttackValue, this.Shooter.Hit);
		//計算用のダメージ情報を作成
		m_propagateAC = this.SetPropagateAttackCollision();
	}

	//敵のリストを取ってくる
	List<Character> GetTargetEnemys()
	{
		//生成用リスト
		List<Character> targetEnemy = new List<Character>();
		if (Singleton<CharacterManager>.IsValid())
		{ // インスタンスが有効か
			//コンペア用のディクショナリ
			Dictionary<Character, float> enemysDic = new Dictionary<Character, float>();
			foreach (var enemy in Singleton<CharacterManager>.I.GetEnemies(false))
			{
				//自分だったらなし
				if (m_centerEnemy == enemy) { continue; }
				//決められた種族の対象でなかったらなし
				if (m_propagationParam.isRace && !this.IsRaceMatch(enemy)) { continue; }
				//距離を計算して登録
				float calcuratedDist = (m_centerEnemy.GetCenterPosition() - enemy.GetCenterPosition()).sqrMagnitude;
				// Both sides are squared: num0 5 gives radiusSquare 25, so an enemy 4 units away
				// (16) is kept and one 6 units away (36) is not.
				if (calcuratedDist <= m_propagationParam.radiusSquare)
				{
					enemysDic.Add(enemy, calcuratedDist);
				}
			}
			//ディクショナリをリスト化
			List<KeyValuePair<Character, float>> enemysSortedDist = new List<KeyValuePair<Character, float>>(enemysDic);
			//距離をリストにして保存
			enemysSortedDist.Sort((x, y) => FloatComparer.Compare(x.Value, y.Value));
			//距離が近い順にターゲットに登録
			foreach (var enemyDic in enemysSortedDist)
			{
				//近い順にリストに登録
				targetEnemy.Add(enemyDic.Key);
				// With maxCount 3 and five enemies in range, the three nearest are returned. The
				// check comes after Add, so a maxCount of 0 or less still lets the nearest one in.
				if (targetEnemy.Count >= m_propagationParam.maxCount)
				{
					//最大設置数になったら登録終了
					break;
				}
			}
		}
		return targetEnemy;
	}
	/// <summary>
	/// 計算データに使用するチャーユ
	/// </summary>
	AttackCollision SetPropagateAttackCollision()
	{
		//WitchのHItDataを取得
		AttackCollision tempAttackCollision = this.attackCollision;
		// The propagation data sits in the hit entry right after the bullet's own, e.g. orderId 0
		// reads hitDatas[1].
		int orderId =(tempAttackCollision.hit.orderId)+ 1;
		//計算用のダメージ情報を作成
		if (AttackTable.Datas[this.AttackId].hitDatas.Count > orderId)
		{
			AttackTable.HitData HitData = AttackTable.Datas[this.AttackId].hitDatas[orderId];
			//弾自身の判定とは別に作る
			tempAttackCollision = this.gameObject.AddComponent<AttackCollision>();
			tempAttackCollision.attack.IsFlying = true;
			tempAttackCollision.SetupAttacker(this.shooter);
			tempAttackCollision.hit = HitData;
			tempAttackCollision.SetCollisionData(weaponData.lifeTime, m_NowAttackValue, this.Shooter.Hit);
			this.m_propagationParam = new PropagationParam(HitData);
		}
		// Without a following entry, the bullet's own collision is returned and m_propagationParam
		// stays unset.
		return tempAttackCollision;
	}

	/// <summary>
	/// 種族が判定できるかのメソッド
	/// </summary>
	private bool IsRaceMatch(Character _enemy)
	{
		bool result = false;
		if (m_centerEnemy != null && _enemy != null)
		{
			foreach (int race in m_centerEnemy.Races)
			{
				// A race value of 0 is skipped; the match succeeds on the first non-zero race the
				// two share.
				if (race == 0) { continue; }
				if (_enemy.IsRace(race))
				{
					result = true;
					break;
				}
			}
		}
		return result;
	}
	/// <summary>
	/// エフェクト再生までのDisableもコルーチンで行う
	/// </summary>
	IEnumerator BehurtTargetEnemys()
	{
		yield return new WaitForSeconds(EFFECT_WAIT_TIME);
		if (m_targetEnemys != null && m_targetEnemys.Count > 0)
		{
			foreach (Character enemy in m_targetEnemys)
			{
				// Targets that died during the delay are skipped without waiting a frame.
				if (enemy.IsDead()) { continue; }
				//攻撃を受けて
				enemy.BeHurt(this.gameObject, m_propagateAC);
				//エフェクトを再生
				EffectGeneralModel.Param effectInfo = new EffectGeneralModel.Param();
				effectInfo.SetParam(enemy.myTransform, m_propagationParam.effectId);
				Singleton<EffectManager>.I.Create(effectInfo);
				//ターゲットが2体以上でエフェクトがかぶらないようにするため
				yield return null;
			}
		}
	}
	protected bool IsValidEnemy(Collider collider)
	{
		return (collider.gameObject.layer == LayerMask.NameToLayer("Monster"));
	}
	/// <summary>
	/// 衝突した時
	/// </summary>
	protected override void OnTriggerEnter(Collider collider)
	{
		// Base handling runs first. Every Monster-layer contact replaces the target list and
		// starts another coroutine.
		base.OnTriggerEnter(collider);
		//敵とぶつかったら
		if (IsValidEnemy(collider))
		{
			//周りの敵を取ってくる
			m_centerEnemy = collider.gameObject.GetComponent<Monster>();
			m_targetEnemys = this.GetTargetEnemys();
			//エフェクトを再生する
			StartCoroutine(BehurtTargetEnemys());
		}
	}

	/// <summary>
	/// 消した時の下では壊すだけ移動を停止させないといけない
	/// </summary>
	public override void RemoveBullet(float t = 0.0f)
	{

		this.speed = 0;
		// The bullet halts and moves to a fixed point, and the base removal is given
		// DELETE_WAIT_TIME whatever t was passed, so a running coroutine has time to finish.
		this.gameObject.transform.position = new Vector3(0, 9999, 0);
		//再生時間分待つ
		base.RemoveBullet(DELETE_WAIT_TIME);
		//壊したらバースト回数カウントアップ
		burstLimitTime += 1;
	}
}
/// <summary>
/// エフェクトや広がる時のパラメータ
/// </summary>
public class PropagationParam
{
	public float radiusSquare;
	public int maxCount;
	public int effectId;
	public bool isRace;

	/// <summary>
	/// 伝播のHitDataからパラメータを作る
	/// </summary>
	public PropagationParam(AttackTable.HitData _hitData)
	{
		// num0 acts as a radius and is stored squared to match the sqrMagnitude comparisons.
		radiusSquare = _hitData.num0 * _hitData.num0;
		maxCount = _hitData.num1;
		effectId = _hitData.num2;
		// The race filter is on only when the hit data's effect equals 273.
		isRace = _hitData.effect == 273;
	}
}
