/*
 * Heals every living Monster by a fixed amount at a fixed interval, with a round effect attached
 * to the object. In coop the room owner runs as ORIGINAL and every other client runs as MIRROR,
 * and mirror instances skip the healing in Update.
 */
using UnityEngine;
public class RecoverEnemy : BreakableObjectBase {
	//------------------------------------------------------------
	// public
	//------------------------------------------------------------
	public override void PlayBreakEffect() { }
	public override void PlayBreakSE()
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.statue, false);
	}

	/**
	 * Start
	 */
	protected override void Start() {
		base.Start();
		
		// Unity calls OnEnable before Start, and OnEnable already calls CreateRoundEffect, so this
		// check avoids creating a second effect.
		if (roundEffect == null) {
			CreateRoundEffect();
		}



		bool isOnline = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;

		// オンライン時の設定(beDestroy扱い)
		if (isOnline) {
			if (Singleton<CoopManager>.I.IsRoomOwner()) {
				CoopMode = CoopModeType.ORIGINAL;
			}
			else {
				CoopMode = CoopModeType.MIRROR;
			}
		}
	}
	
	/**
	 * デフォルトオブジェクトのエフェクトをセットアップ
	 */
	private void CreateRoundEffect()
	{
		roundEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.EnemyRecover, myTransform);
		if (roundEffect != null) {
			roundEffect.Parent = myTransform;
		}
	}
	
	/**
	 * クエスト時のデータセットアップ
	 */
	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		// 回復量を上書き
		base.SetupQuestData(data);
		
		InGameManager.PlacementObject placementObject = baseData as InGameManager.PlacementObject;
		
		// データ取得
		if (placementObject.generateData == null) {
			return;
		}
		
		// A positive atk replaces the default heal of 300; zero or less keeps the default.
		if (placementObject.generateData.atk > 0) {
			recoverVal = placementObject.generateData.atk;
		}
	}

	/// 処理経過時間
	private float checkTime;
	// エフェクト
	private EffectController roundEffect;

	private AttackTable.Data attackData;
	
	// 回復間隔
	private float interval = 5.0f;
	// 回復量
	private int recoverVal = 300;
	
	//------------------------------------------------------------
	// functions
	//------------------------------------------------------------
	/**
	 * 更新
	 */
	protected override void Update() {
		base.Update();

		if (CoopMode == CoopModeType.MIRROR) {
			return;
		}

		checkTime += Singleton<TimeManager>.I.DeltaTime3D;
		// The timer resets to zero instead of subtracting the interval, so any overshoot is
		// dropped: a heal fires when the timer reaches 5.02 seconds, and the next one comes a full
		// 5.0 seconds later.
		if (checkTime < interval) {
			return;
		}
		checkTime = 0;
		
		System.Collections.Generic.List<Character> monsters = Singleton<CharacterManager>.I.GetEnemies(false);
		foreach (Character obj in monsters) {
			// Npcは回復対象外
			Monster monster = obj as Monster;
			if (monster == null) {
				continue;
			}
			
			// 死亡中は処理しない
			if (monster.IsDead() == true) {
				continue;
			}
			
			HealEnemy(monster);
		}
	}
	
	/**
	 * 回復
	 */
	private void HealEnemy(Monster monster)
	{
		// 攻撃力は回復量のメモリ
		HealData healData = new HealData(recoverVal, true, null, Refer.AttackTarget.Myself, false, false, true);
		monster.Heal(healData);
	}

	public override void Death() {
		// リセット時などにエフェクトを消す
		base.Death();
		// Death and OnDestroy both remove the effect, so it disappears on a reset as well as on
		// destruction.
		if (roundEffect != null) {
			Singleton<EffectManager>.I.Destroy(roundEffect);
		}
	}
	
	/**
	 * 存在消える前に
	 */
	protected override void OnDestroy() {
		base.OnDestroy();
		
		if (roundEffect != null) {
			Singleton<EffectManager>.I.Destroy(roundEffect);
		}
	}

	private void OnEnable()
	{
		CreateRoundEffect();
	}
}
