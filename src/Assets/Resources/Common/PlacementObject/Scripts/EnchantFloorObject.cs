/*
 * Places a floor zone that applies an attack-table attack to friendly, living players standing
 * inside a circle. SetupQuestData reads the attack id and the variable string, then fixes the
 * effect id and sound from the first hit entry. Start builds the AngleArea circle. Each Update
 * scans that circle, records entering players in a per-slot array and passes each one to
 * CreateAttackCollision. The entry effect and sound play only when a player first enters, while
 * attackedFlag and a coroutine allow at most one box collision per collisionLifeTime seconds for
 * each floor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// ここには「エンハントフロア」系の床置きオブジェクトをまとめるよー
public class EnchantFloorObject : PlacementObject
{
	// 当り判定は1フレームなので対応できるように。。。
	[SerializeField] private int atkId = 30002100;
	/// <summary>
	/// Used both as the collision's lifetime and as the wait in ResetAttackedFlag, so changing it
	/// changes both.
	/// </summary>
	private const float collisionLifeTime = 1.0f;
	/// <summary>
	/// Set from the "ef" variable. It is read only when the first hit effect is neither 4 nor 44.
	/// </summary>
	private bool playUpEffect = true;
	/// <summary>
	/// -1 means no effect. SetEffectId keeps the first positive value it sets.
	/// </summary>
	private int effectId = -1;
	private SoundManager.SE se = SoundManager.SE.None;
	private AttackTable.Data attackData;
	/// <summary>
	/// Set when a collision spawns and cleared by ResetAttackedFlag after collisionLifeTime, which
	/// throttles collisions for the whole object.
	/// </summary>
	private bool attackedFlag = false;

	protected override void Awake()
	{
		base.Awake();
		DoesKillShadowClone = false;
	}

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		// Hp is pinned to int.MaxValue, and Death is overridden to do nothing, so the floor is
		// never removed by damage.
		Hp = MaxHp = int.MaxValue;
		var obj = baseData as InGameManager.PlacementObject;
		// On missing generateData or an unknown atkId, setup stops here. attackData then stays
		// null, effectId stays -1 and se stays None, so entries play nothing and
		// CreateAttackCollision spawns nothing.
		if (obj.generateData == null) {
			var msg = Message.Common_msg.HARDCODE_PLACEOBJ_ENCHANT_OBJ_ERR_ATTACK_MASTER;
			var error = Singleton<MessageManager>.I.GetMessage(msg);
			return;
		}

		atkId = obj.generateData.atkId;
		if (AttackTable.Datas.ContainsKey(atkId) == false) {
			var msg = Message.Common_msg.HARDCODE_PLACEOBJ_ENCHANT_OBJ_ERR_ATTACK_MASTER;
			var error = Singleton<MessageManager>.I.GetMessage(msg);
			return;
		}
		attackData = AttackTable.Datas[atkId];
		string variable = obj.generateData.variable;
		if (string.IsNullOrEmpty(variable) == false) {
			// The format is "key:value" pairs joined by '|'. For example "ef:up" sets playUpEffect
			// true, and "ef:down" or any other value sets it false.
			foreach (var pair in variable.Split('|')) {
				var kv = pair.Split(':');
				ImportVariable(kv[0], kv[1]);
			}
		}
		// Must run after the variables are imported, because both setters fall back to
		// playUpEffect.
		SetEffectId();
		SetSe();
	}

	/// <summary>
	/// Lazily built lookup from accepted keys to switch cases. Only "ef" maps to case 0, and
	/// unknown keys are ignored.
	/// </summary>
	static Dictionary<string, int> ftc;
	void ImportVariable(string key, string val)
	{
		if (key == null) return;
		if (ftc == null) ftc = new Dictionary<string, int>() { { "ef", 0 } };
		int c;
		if (!ftc.TryGetValue(key, out c)) {
			return;
		}
		switch (c) {
		case 0: // プレイアップならtrue
			playUpEffect = val.Equals("up");
			break;
		}
	}

	protected override void Start()
	{
		base.Start();

		// 出現オブジェの円状ステージオブジェクト検知判定を表示させる
		SetAngleArea();
	}

	private AngleArea angleArea;
	protected override void Update()
	{
		base.Update();

		// 円内にプレイヤーが存在してたら
		var inside = angleArea.GetCharactersInside(angleArea.FilterOtherTeamId);
		foreach (var chara in inside) {
			var player = chara as Player;
			if (player == null) continue; // Player以外はスルー
			if (player.IsEnemy()) continue; // 敵もスルー
			if (player.IsDead()) continue; // 死体もスルー
			if (player.IsReturning || player.IsAppearing) continue; // 復活中もスルー

			// Linear scan over the eight slots to see whether this player was inside last frame.
			bool alreadyInside = false;
			foreach (var ap in alreadyInsidePlayers) {
				if (ap == player) {
					alreadyInside = true;
				}
			}
			if (!alreadyInside) {
				// Indexed by PlayerSlotNo, which must fall in 0..7 for this array.
				alreadyInsidePlayers[player.PlayerSlotNo] = player;
			}
			// Called every frame for each qualifying player. alreadyInside only decides whether
			// the entry effect and sound play.
			CreateAttackCollision(player, alreadyInside);
		}

		// Clears the slots of players no longer in the circle, so leaving and re-entering replays
		// the effect and sound.
		foreach (var ap in alreadyInsidePlayers) {
			if (ap == null) continue;
			if (!inside.Contains(ap)) {
				alreadyInsidePlayers[ap.PlayerSlotNo] = null;
			}
		}
	}

	private Player[] alreadyInsidePlayers = new Player[8];

	void CreateAttackCollision(Player p, bool alreadyInside)
	{
		if (!alreadyInside) {
			if (effectId > 0) {
				// The effect is parented to the player at local origin so it follows them without
				// copying their rotation.
				var ef = Singleton<EffectManager>.I.Create(effectId, p.myTransform);
				if (ef != null) {
					ef.Parent = p.myTransform;
					ef.LocalPosition = Vector3.zero;
					ef.LocalScale = Vector3.one;
					ef.isDependRotation = false;
				}
			}

			if (se != SoundManager.SE.None) {
				Singleton<SoundManager>.I.PlaySE(se.ToString());
			}
		}

		if (attackData == null) {
			var msg = Message.Common_msg.HARDCODE_PLACEOBJ_ENCHANT_OBJ_ERR_ATTACK_MASTER;
			var error = Singleton<MessageManager>.I.GetMessage(msg);
			return;
		}
		// 所定の床置きオブジェクトの当り判定を同一フレームに生成するとエラーを出力する為
		// オブジェクト毎に一定時間空ける
		if (attackedFlag) { return; }
		// The coroutine is started by name, so the string must match ResetAttackedFlag. Because
		// the flag is per object, when several players are inside only the first one reached in a
		// frame gets a collision and OnHitPlayer.
		attackedFlag = true;
		StartCoroutine("ResetAttackedFlag");

		var ac = AttackCollision.CreateAttackBoxCollision(this, gameObject, attackData, 0, Vector3.zero, Vector3.one, string.Empty, 1f);

		// unitオブジェクトのscaleに合わせる
		const float weaponSize = 2f;
		// With a localScale of 1.5 on x and z, the box is 3 by 5 by 3, and its center at y 2.5
		// puts its base at the object's origin.
		var size = new Vector3(weaponSize * myTransform.localScale.x, 5f, weaponSize * myTransform.localScale.z);

		ac.SetCollisionData(collisionLifeTime, new Vector3(0, (size.y / 2f), 0), size, ac.attack.AttackValue, ac.attack.HitValue);
		ac.SetupAttacker(this);
		ac.attack.IsSurehit = true; // 必中にしてます
		ac.gameObject.layer = LayerMask.NameToLayer("StageAction");

		// BeHurt is called directly only while the player is playing a skill or in an invincible
		// action; otherwise the hit is left to the spawned box.
		if (p.IsSkillPlaying || p.IsDuringInvincibleAction()) {
			p.BeHurt(gameObject, ac);
		}
		// Runs whenever the throttle lets a collision through, whether or not BeHurt was called
		// directly.
		OnHitPlayer(p);
	}

	protected virtual void OnHitPlayer(Player player) {}

	// 攻撃に設定されているエフェクトIDを確認するのが正しそうだが
	// ここで一つを決めて参照する
	int SetEffectId()
	{
		// Once a positive id is chosen it is cached and returned.
		if (effectId > 0) return effectId; // 確定済みなら以降はやらなくてよい

		if (attackData == null) {
			effectId = -1;
			return effectId;
		}
		// Only hitDatas[0] is consulted. Codes 4 and 44 pick fixed ids, and any other code falls
		// back to playUpEffect.
		var effect_id = attackData.hitDatas[0].effect;
		switch (effect_id) {
		case 4: // 移動速度アップ
			effectId = 1497;
			break;
		case 44: // 移動速度ダウン
			effectId = 1498;
			break;
		default:
			effectId =  playUpEffect ? 1497 : 1498;
			break;
		}
		return effectId;
	}
	/// <summary>
	/// Same decision as SetEffectId, applied to the sound played on entry.
	/// </summary>
	void SetSe() // 効果音
	{
		if (attackData == null) return;
		var effect_id = attackData.hitDatas[0].effect;
		switch (effect_id) {
		case 4: // 移動速度アップ
			se = SoundManager.SE.enchant_speedUp;
			break;
		case 44: // 移動速度ダウン
			se = SoundManager.SE.enchant_speedDown;
			break;
		default:
			se = (playUpEffect ? SoundManager.SE.enchant_speedUp : SoundManager.SE.enchant_speedDown);
			break;
		}
	}

	private IEnumerator ResetAttackedFlag()
	{
		yield return new WaitForSeconds(collisionLifeTime);
		attackedFlag = false;
	}

	private void SetAngleArea()
	{
		// Loads the AngleArea prefab, parents it at the floor's origin and makes it a full
		// 360-degree circle. endValue scales with the floor's x scale, and iTween drives a 0-to-1
		// value over 0.1 s into OnUpdateCreateRadius.
		angleArea = (Instantiate(Resources.Load("Common/Prefabs/AngleArea")) as GameObject).GetComponent<AngleArea>();
		angleArea.owner = this;
		angleArea.color = new Color(255f, 255f, 255f, 0f);
		angleArea.renderer.enabled = true;
		angleArea.transform.parent = myTransform;
		angleArea.transform.localPosition = Vector3.zero;
		angleArea.transform.localRotation = Quaternion.identity;
		angleArea.radius = 0;
		angleArea.degree = 360;
		angleArea.endValue = 1f * myTransform.localScale.x;
		iTween.ValueTo(angleArea.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.1f, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "OnUpdateCreateRadius"));
		// radius is still 0 here, so this sets a zero scale, and any growth has to come from the
		// tween's update callback.
		angleArea.transform.localScale = Vector3.one * angleArea.radius * 2;
		angleArea.renderer.material.SetFloat("_Angle", angleArea.degree);
	}

	public override void Death() {}
}
