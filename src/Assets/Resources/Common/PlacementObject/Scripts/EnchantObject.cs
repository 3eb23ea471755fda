/*
 * Object that, when struck by a player's attack, fires its own box attack from the attack table
 * and plays an animation, effect and sound. SetupQuestData resolves the effect id through
 * GetEffectId and only then loads attackData. Both HitReaction overloads funnel into
 * HitReaction_Impl, which sets Attacked so that further hits are ignored until StartAnimation
 * clears it after ANIM_TIME_ATTACK seconds. PlayAnimation raises the Attack animator flag at once
 * and spawns the effect half a second later.
 */
using UnityEngine;
using System.Collections;

// ここには「エンハントフロア」系の床置きオブジェクトをまとめるよー
public class EnchantObject : PlacementObject
{
	const float collisionLifeTime = 1.0f;
	[SerializeField] private int atkId = 30002100;
	const string ANIM_PARAM_ATTACK = "Attack";
	private const float ANIM_TIME_ATTACK = 1.833f;
	private AttackTable.Data attackData;
	private Animator animator;
	private int effectId = 0;
	private Transform effectTransform = null;
	/// <summary>
	/// Indexed by the first hit's elem when its effect is 37; for example, elem 2 gives 1397. Index
	/// 0 gives 0, which SetupQuestData treats as invalid.
	/// </summary>
	static readonly int[] EFFECT_ID = new int[] {
		0, 1396, 1397, 1398, 9011, 9010,
	};

	[SerializeField] private bool Attacked = false;

	public override bool IsEnabledAvoidAttack { get { return false; } }

	protected override void Awake()
	{
		base.Awake();
		// Requires a child named "Model_parts_C", which is used as the effect's anchor.
		effectTransform = this.myTransform.Find("Model_parts_C").transform;
		DoesKillShadowClone = false;

		IsIgnoreInvincibleAction = true;
	}

	protected override void Start()
	{
		base.Start();
		animator = GetComponent<Animator>();
	}

	/// <summary>
	/// Returns 0 when the attack id is unknown or the first hit's effect is not 37.
	/// </summary>
	public static int GetEffectId(InGameManager.PlacementObject obj)
	{
		var atkId = obj.generateData.atkId;
		if (AttackTable.Datas.ContainsKey(atkId) == false) {
			return 0;
		}
		var at = AttackTable.Datas[atkId];
		var hit = at.hitDatas[0];
		if (hit.effect == 37) { // その時使われる予定の特殊コード
			return EFFECT_ID[hit.elem];
		}
		return 0;
	}

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		Hp = MaxHp = int.MaxValue;
		var obj = baseData as InGameManager.PlacementObject;
		var effectId = GetEffectId(obj);
		// エフェクトIDが異常なら
		if (effectId <= 0) return;

		// When GetEffectId gives 0, setup returns above with attackData null, so hits still play
		// the animation and sound but spawn no collision or effect.
		this.effectId = effectId;
		// 攻撃力を計算させるため
		this.atkId = obj.generateData.atkId;
		if (AttackTable.Datas.ContainsKey(atkId) == false) {
			return;
		}
		this.attackData = AttackTable.Datas[atkId];
	}

	protected override void HitReaction(Collider collider)
	{
		if (Attacked) return;
		base.HitReaction(collider);
		var ac = collider.gameObject.GetComponent<AttackCollision>();
		HitReaction_Impl(ac);
	}
	protected override void HitReaction(AttackCollision ac)
	{
		if (Attacked) return;
		base.HitReaction(ac);
		HitReaction_Impl(ac);
	}

	private void HitReaction_Impl(AttackCollision ac)
	{
		// コリジョンの生成者が自身だった場合は判定しない
		if (ac.Attacker == this) return;
		// プレイヤーの攻撃に対して反応する
		var player = ac.Attacker as Player;
		if (player == null) return;
		Attacked = true;
		CreateAttackCollision(player, ac.skillId);
		StartCoroutine("PlayAnimation");
		// Both coroutines run side by side. The effect appears at 0.5 s, and the flag and Attacked
		// reset at 1.833 s.
		StartCoroutine("StartAnimation");
	}

	private IEnumerator StartAnimation()
	{
		yield return new WaitForSeconds(ANIM_TIME_ATTACK);
		animator.SetBool(ANIM_PARAM_ATTACK, false);
		Attacked = false;
	}

	private IEnumerator PlayAnimation()
	{
		animator.SetBool(ANIM_PARAM_ATTACK, true);
		yield return new WaitForSeconds(0.5f);
		if (effectId > 0) {
			Singleton<EffectManager>.I.Create(effectId, effectTransform);
		}
		// SE
		Singleton<SoundManager>.I.PlaySE(SoundManager.SE.charagacha_lowrare.ToString());
	}

	void CreateAttackCollision(Player player, int skillId)
	{
		if (attackData == null) return;

		// 攻撃に当たった時の振る舞いで指定してある攻撃データに基づいてコリジョンを生成
		var ac = AttackCollision.CreateAttackBoxCollision(this, gameObject, attackData, 0, Vector3.zero, Vector3.one, string.Empty, 1f);

		// unitオブジェクトのscaleに合わせる
		const float weaponSize = 4f;
		// With an x scale of 1, the box is 4 by 5 by 4 with its center raised 2 units.
		var scale = weaponSize * myTransform.localScale.x;

		ac.SetCollisionData(collisionLifeTime, new Vector3(0f, scale / 2f, 0f), new Vector3(scale, 5f, scale), ac.attack.AttackValue, ac.attack.HitValue);
		ac.SetupAttacker(this);
		ac.attack.IsSurehit = true; // 必中にしてます
		ac.gameObject.layer = LayerMask.NameToLayer("StageAction");
	}

	public override void Death() {} // 何もしない
}
