/*
 * A damage floor that hurts players standing in it at a fixed interval and can react once an enemy
 * group is wiped out. SetupQuestData builds one AttackCollision per hit entry of the placement's
 * attack data, sized to the BoxCollider, and reads the interval and an optional enemy group from
 * the generate data. OnTriggerEnter stamps each player's timer, so damage starts only after a full
 * interval inside. Start and Update track the group's enemies and fire an animator trigger when
 * none are left alive.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SlipDamageSpot : PlacementObject
{
	public override bool IsEnabledAvoidAttack
	{
		get { return false; }
	}

	/// <summary>
	/// ローカル用当たり判定リスト
	/// </summary>
	private List<AttackCollision> attackCollisions = new List<AttackCollision>();
	/// <summary>
	/// 最後にプレイヤを攻撃した時間を保存する辞書
	/// </summary>
	private Dictionary<Player, float> attackStartTimes = new Dictionary<Player, float>();
	private Animator animator;
	private BoxCollider boxCollider;

	/// <summary>
	/// 攻撃データ
	/// </summary>
	private AttackTable.Data attackData;

	private float intervalTime = 1;
	private int enemyGroupId = -1;
	private List<InGameManager.Enemy> checkEnemyList;

	protected override void Awake()
	{
		base.Awake();
		animator = GetComponent<Animator>();
	}

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);

		// ダメージ床はAttackデータかかれてあるはず。なければ作動させない
		// HitデータはAttackデータ依存なので、Attackデータなければ諦める
		var placementObject = this.baseData as InGameManager.PlacementObject;
		if (placementObject == null)
		{
			return;
		}

		// ギミックデータ
		if (placementObject.generateData == null)
		{
			return;
		}

		int attackId = placementObject.generateData.atkId;

		// Any early return before the loop leaves attackCollisions empty, so OnTriggerStay still
		// updates timers but hurts no one.
		if (!AttackTable.Datas.ContainsKey(attackId))
		{
			return;
		}

		// generateData.numの値はアタックのInterval値（1/100秒単位）
		if (placementObject.generateData.num > 0)
		{
			// For example num 150 gives 1.5 seconds; zero or negative keeps the 1 second default.
			this.intervalTime = (float)placementObject.generateData.num / 100.0F;
		}

		this.boxCollider = this.gameObject.GetComponent<BoxCollider>();
		if (this.boxCollider == null)
		{
			return;
		}

		// ギミックデータから攻撃のデータ取得
		this.attackData = AttackTable.Datas[attackId];
		if (this.attackData == null)
		{
			return;
		}

		// 攻撃データのヒットデータは複数あるので、ヒットデータの数だけ当たり判定を生成
		this.attackCollisions.Clear();
		foreach (AttackTable.HitData hit in this.attackData.hitDatas)
		{
			//----------------------------------------------------
			// 当たり判定構築
			//----------------------------------------------------
			AttackCollision ac = this.gameObject.AddComponent<AttackCollision>();

			// ダメージ床には、Attack用テーブルのAttack値, 攻撃力増減のValue値、
			// Attack用テーブルのType値は使わない
			ac.SetCollisionData(
				float.PositiveInfinity,
				this.boxCollider.center,
				this.boxCollider.size,
				GetAttackValueFromGenerateData(100),
				100
				);

			// No attacker is assigned, and every hit always lands through IsSurehit.
			ac.SetupAttacker(null);
			ac.attack.IsSurehit = true;
			ac.hit = hit;

			this.attackCollisions.Add(ac);
		}

		ParseVariableParam(placementObject.generateData);
	}

	void ParseVariableParam(QuestGenerateModel.Stage.PlacementObject generateData)
	{
		string variableString = generateData.variable;

		if (string.IsNullOrEmpty(variableString))
		{
			return;
		}

		// Entries are "key:value" pairs split by '|': "enGp:12|x:3" sets enemyGroupId to 12 and
		// ignores the unknown key. Entries without exactly one ':' or with a non-integer value are
		// skipped.
		string[] splitedSecond = variableString.Split('|');
		foreach (string second in splitedSecond)
		{
			if (string.IsNullOrEmpty(second))
			{
				continue;
			}
			string[] splitSecond = second.Split(':');
			if (splitSecond.Count() == 2)
			{ //　2分割だったら1番目は作動条件、２番目が値
				int value = 0;
				switch (splitSecond[0])
				{
					case "enGp": // エネミーグループがいなくなったら
						{
							if (int.TryParse(splitSecond[1], out value))
							{
								this.enemyGroupId = value;
							}
							else
							{
								continue;
							}
						}
						break;
					default:
						break;
				}
			}
		}
	}

	protected override void Start()
	{
		base.Start();
		// The list is built only once and only for a positive group id.
		if (this.checkEnemyList == null && this.enemyGroupId > 0)
		{
			var enList = Singleton<InGameManager>.I.GetEnemyDatasFromGroup(Singleton<StageManager>.I.CurrentStage.data.stageId, this.enemyGroupId);
			this.checkEnemyList = enList.FindAll(o => o.data.appear != 6); // 出現条件オフの敵はアプリ側がチェックするので除外する
		}
	}

	protected override void Update()
	{
		base.Update();
		if (this.enemyGroupId > 0 && this.checkEnemyList != null && this.checkEnemyList.Count > 0)
		{
			// Null entries count as dead. An empty list never fires the trigger.
			bool isDead = true;
			for (var i = 0; i < this.checkEnemyList.Count; ++i)
			{
				var checkEn = this.checkEnemyList[i];
				if (checkEn != null && checkEn.IsAlive)
				{
					isDead = false;
					break;
				}
			}
			if (isDead)
			{
				if (this.animator != null)
				{
					this.animator.SetTrigger("DeadEnemyGroup");
				}
				// Resetting the id stops further checks, so DeadEnemyGroup fires only once.
				this.enemyGroupId = -1;
			}
		}
	}

	protected override void OnTriggerEnter(Collider collider)
	{
		base.OnTriggerEnter(collider);
		GameObject obj = collider.gameObject;

		int layer = obj.layer;

		if (layer == LayerMask.NameToLayer("CharacterPusher"))
		{
			CharacterPushListener listener = obj.GetComponent<CharacterPushListener>();

			Player p = listener.parentChara as Player;
			if (p != null)
			{
				// タイマー更新
				this.SetAttackStartTime(p);
			}
		}
	}

	/// <summary>
	/// 攻撃判定を応答させる
	/// </summary>
	/// <param name="collider">コライダ</param>
	protected void OnTriggerStay(Collider collider)
	{
		GameObject obj = collider.gameObject;

		int layer = obj.layer;

		if (layer == LayerMask.NameToLayer("CharacterPusher"))
		{
			CharacterPushListener listener = obj.GetComponent<CharacterPushListener>();

			Player p = listener.parentChara as Player;
			if (p == null)
			{
				return;
			}

			if (p.IsEnemy())
			{
				return;
			}

			// 死んでたらダメージ応答させない
			if (p.IsDead())
			{
				return;
			}

			// 無敵（ゴッドモード）
			if (p.IsNoDamage)
			{
				return;
			}

			// スキルで動いている最中なら抜ける
			if (p.IsSkillPlaying)
			{
				return;
			}

			// 前回のダメージ判定からインターバル時間経ってなければ抜ける
			if (Time.time - this.GetAttackStartTime(p) <= this.intervalTime)
			{
				return;
			}

			// ここに来るなら攻撃が可能なので、タイマー更新
			this.SetAttackStartTime(p);

			foreach (AttackCollision ac in this.attackCollisions)
			{
				// Each hit entry is applied separately, so an attack with two hit entries hurts
				// twice per interval.
				p.BeHurt(p.GetWeakPointTransform(null).gameObject, ac);
			}
		}
	}

	public void SetAttackStartTime(Player p)
	{
		float currentTime = Time.time;

		if (this.attackStartTimes.ContainsKey(p))
		{
			this.attackStartTimes[p] = currentTime;
		}
		else
		{
			this.attackStartTimes.Add(p, currentTime);
		}
	}

	public float GetAttackStartTime(Player p)
	{
		float time;
		if (this.attackStartTimes.TryGetValue(p, out time))
		{
			return time;
		}

		// An unseen player reads 0, so they can be hurt as soon as Time.time exceeds the interval.
		return 0.0f;
	}
}
