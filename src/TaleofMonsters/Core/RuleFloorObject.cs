/*
 * Floor that applies a rule when a player's pusher collider leaves its trigger. SetupQuestData
 * reads the attack id from generate data and looks it up in AttackTable. Missing data or an
 * unknown id instead flags the floor, so a qualifying exit removes the rule from players.
 * Otherwise the exit builds an attack box collision from the attack data and hurts that player.
 * Start and Update keep the base texture tiled to the object's z scale.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// ルールダメージする床
/// </summary>
public class RuleFloorObject: PlacementObject
{
	[SerializeField]
	private int atkId;

	AttackTable.Data attackData;

	AngleArea angleArea;

	/// <summary>
	/// Set when the generate data or its attack entry is missing; the trigger then removes the rule
	/// instead of dealing damage.
	/// </summary>
	bool removeFlag = false;

	GameObject baseObj;

	int effectId = -1;

	Vector3 baseScale = Vector3.one;

	const float collisionLifeTime = 1f;

	protected override void Awake() {
		base.Awake();
		DoesKillShadowClone = false;
	}

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);

		// Health is maxed out and Death is overridden as empty, so hits never end this floor.
		Hp = MaxHp = int.MaxValue;

		InGameManager.PlacementObject po = baseData as InGameManager.PlacementObject;
		if (po.generateData == null) {
			removeFlag = true;
			return;
		}
		atkId = po.generateData.atkId;
		if (AttackTable.Datas.ContainsKey(atkId) == false) {
			removeFlag = true;
			return;
		}

		attackData = AttackTable.Datas[atkId];

		// エフェクト,sei情報のセットアップ
		SetEffectId();
		SetSe();
	}
		
	protected override void Start()
	{
		base.Start();

		Transform goBaseObj = transform.FindChild("base");
		if (goBaseObj != null) {
			baseObj = goBaseObj.gameObject;
			baseScale = Vector3.one;
			StretchTexture();
		}
	}

	private void NewUpdate() {
	}

	protected override void Update()
	{
		base.Update();

		if (baseScale != transform.localScale && baseObj != null) {
			StretchTexture();
		}
	}

	/// <summary>
	/// テクスチャを横に引き伸ばす
	/// </summary>
	private void StretchTexture() {
		// The texture repeats along one axis by the z scale, so a z scale of 3 tiles it three
		// times. The scale is cached so Update only redoes this after a change.
		baseObj.renderer.material.SetTextureScale("_MainTex", new Vector2(transform.localScale.z, 1.0f));
		baseScale = transform.localScale;
	}

	/// <summary>
	/// AttackTableからEffectIdを生成
	/// </summary>
	/// <returns>生成するエフェクトのID</returns>
	private int SetEffectId()
	{
		// すでに設定済みなら何もしない
		if (effectId > 0) {
			return effectId;
		}

		if (attackData == null) {
			effectId = -1;
			return effectId;
		}
		// Only hit effect types 4 and 44 map to an effect; any other type leaves effectId at -1.
		int effectType = attackData.hitDatas[0].effect;
		switch (effectType) { 
			// ボルボロ
		case 4:
			effectId = (int)EffectManager.Effect.Hit_Volcano;
			break;
			// リトルほのお
		case 44:
			effectId = (int)EffectManager.Effect.Hit_LittleFire;
			break;
		};

		return effectId;
	}

	private void SetSe(){
		if (attackData == null) {
			return;
		}
	}

	private IEnumerator ResetAttackedFlag() {
		yield return new WaitForSeconds(collisionLifeTime);

	}

	public override void Death(){
		// 減少床はStageObjectのHPで制御しているため
		// Deathを読んではならない.皆のHPが0になったら終了する
	}

	/// <summary>
	/// Entering does nothing here; the floor reacts in OnTriggerExit instead.
	/// </summary>
	protected override void OnTriggerEnter(Collider collider)
	{
	}

	void OnTriggerExit( Collider collider )
	{
		AddCharaFromCollider(collider);
	}

	public void AddCharaFromCollider(Collider collider)
	{
		GameObject obj = collider.gameObject;
		int layer = obj.layer;

		// Only CharacterPusher colliders count; the character comes from their
		// CharacterPushListener.
		if (layer == LayerMask.NameToLayer("CharacterPusher"))
		{
			// MEMO:どのキャラがぶつかったか分からないので、全プレイヤーと、InGameManager.RULE_ONE_HITのみの当たり判定行う
			CharacterPushListener listener = obj.GetComponent<CharacterPushListener>();
			Character parentChara = listener.parentChara;
			// Excluded are non-players, enemies, the dead, helpers, the buddy in two-player coop,
			// and players who are returning or appearing.
			Player player = parentChara as Player;
			if (player == null)
			{
				return;
			}
			if ( player.IsEnemy() ){
				return;
			}
			if (player.IsDead())
			{
				return;
			}
			if ( Singleton<CharacterManager>.I.IsHelper(parentChara) ){
				// サムオンは除外
				return;
			}
			if ( Singleton<CoopManager>.I.IsCoop2p ){
				// コープ設定の場合、フレンドは除外
				Player otherPlayer = Singleton<InGameManager>.I.players[ Singleton<CoopManager>.I.buddyPlayerSlotNo ];
				if( parentChara == otherPlayer ){
					return;
				}
			}
			if ( player.IsReturning || player.IsAppearing ){
				// 帰還中と、ラップ直後も参照しない
				return;
			}
			// 削除処理
			if( removeFlag ) {
				// In four-player coop only the leaving player loses the rule; otherwise it is
				// removed for all players.
				if( Singleton<CoopManager>.I.IsCoop4 ){
					// 4人コープでは、対象のみ処理
					Singleton<InGameManager>.I.RemoveRuleOnePlayer(parentChara);
				}else{
					// 通常プレイは全員対象
					//　別処理 解放通知
					Singleton<InGameManager>.I.RemoveRuleAllPlayer();
				}
				return;
			}

			if (attackData == null) {
				return;
			}

			AttackCollision atkCol = AttackCollision.CreateAttackBoxCollision(this, gameObject, attackData, 0, Vector3.zero, Vector3.zero, string.Empty, 1);
			player.BeHurt(gameObject, atkCol);
		}
		else
		{
			return;
		}
		
	}
}
