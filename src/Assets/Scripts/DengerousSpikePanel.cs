/*
 * A spike panel that deals several sure-hit strikes per extension and strikes each character at
 * most once per cycle. The attack id, strike count and attack value come from the placement's
 * generate data before base.Start runs. The first strike uses the panel's own attack collision.
 * OnHitAttack then records the character and starts a coroutine that creates one extra box
 * collision for each remaining hit entry, waitSeconds apart, and stops if the character dies.
 * Update watches the collider centre drop to startPosY and rise again, then clears the struck list
 * so the next extension can hit everyone anew.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DengerousSpikePanel : SpikePanel
{
	protected static readonly int HIT_VALUE = 100;
	protected static readonly float START_POS_MARGIN = 0.05f;
	protected float startPosY = 0f;

	protected bool m_isRetracted = false;

	protected float waitSeconds = 0.2f;
	protected int hitCount = 1;
	protected int defaultAtk = 100;
	protected List<StageObject> damageCharaList = new List<StageObject>();

	protected override void Start()
	{
		InitializeForGenerateData();

		base.Start();
		// startPosY sits a small margin above the collider centre as it is at startup; the centre
		// falling to it counts as retracted.
		startPosY = boxCollider.center.y + START_POS_MARGIN;

		IsIgnoreInvincibleAction = true;
	}

	protected override void Update()
	{
		base.Update();

		// Retraction is tracked only while some character has been struck in the current cycle.
		if (damageCharaList.Count == 0)
		{
			return;
		}

		if (m_isRetracted)
		{
			Vector3 pos = boxCollider.center;
			if (pos.y > startPosY)
			{
				damageCharaList.Clear();
				m_isRetracted = false;
			}

		}
		else
		{
			if (boxCollider.center.y <= startPosY)
			{
				m_isRetracted = true;
			}
		}
	}

	protected override void CreateAttackCollision()
	{
		attackCollision.SetCollisionData(float.PositiveInfinity, boxCollider.center, boxCollider.size, defaultAtk, HIT_VALUE);
		attackCollision.SetupAttacker(this);
		attackCollision.attack.IsSurehit = true;

		attackCollision.hit = AttackTable.Datas[atkId].hitDatas[0];
	}

	protected virtual void InitializeForGenerateData()
	{
		if (baseData == null) { return; }

		var generatedData = baseData as InGameManager.PlacementObject;
		if (generatedData == null) { return; }

		var generateData = generatedData.generateData;
		if (generateData == null) { return; }

		atkId = generateData.atkId;
		hitCount = AttackTable.Datas[atkId].hitDatas.Count;
		defaultAtk = GetAttackValueFromGenerateData(generateData.atk);
	}

	public override void OnHitAttack(StageObject other, DamageData damage)
	{
		base.OnHitAttack(other, damage);

		Character chara = other as Character;
		if ( chara != null && !damageCharaList.Contains(chara))
		{	//キャラクターのみ判定が発生する、同じキャラクターには一回のみ
			damageCharaList.Add(chara);
			StartCoroutine(WaitForCreateAttackCollision(chara));
		}
	}

	/// <summary>
	/// 攻撃判定作成待機
	/// </summary>
	private IEnumerator WaitForCreateAttackCollision(Character chara)
	{
		// Counting from 1 skips the first hit entry; with hitCount 3 the loop makes two extra
		// strikes, 0.2 s and 0.4 s after the first.
		for (int i = 1; i < hitCount; i++)
		{	//一回目はOnHitAttackから呼ばれるので一回引いた回数判定する
			yield return new WaitForSeconds(waitSeconds);
			if (chara.IsDead())
			{	//攻撃判定の生成前に死んでいる場合は判定を生成しない
				break;
			}

			var ac = AttackCollision.CreateAttackBoxCollision(this, gameObject, AttackTable.Datas[atkId].hitDatas[i], Vector3.zero, Vector3.zero, string.Empty, 0.1f);
			if (ac == null)
			{
				continue;
			}
			ac.SetCollisionData(float.PositiveInfinity, boxCollider.center, boxCollider.size, defaultAtk, HIT_VALUE);
			ac.SetupAttacker(this);
			ac.attack.IsSurehit = true;
			chara.BeHurt(chara.GetWeakPointTransform(this).gameObject, ac);
		}
	}
}
