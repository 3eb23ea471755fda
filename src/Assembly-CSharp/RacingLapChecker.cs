/*
 * Acts as a race lap gate: while a race is running, valid players crossing its trigger advance the
 * lap through InGameManager.RacingLapCheck, and otherwise the base goal handling runs. Its "base"
 * child is hidden in Start. Update shows it only during the playing, setting or stage-in stage
 * states, either once the final lap is reached or when no race is on, and hides it in any other
 * stage state.
 */
using UnityEngine;

public class RacingLapChecker : PlacementObject {
	//------------------------------------------------------------
	// variables
	//------------------------------------------------------------
	private GameObject baseObj;
	private bool isGoalDisped = false;

	//------------------------------------------------------------
	// functions
	//------------------------------------------------------------
	/**
	 * Awake
	 */
	protected override void Awake() {
		base.Awake();

		// シャドウのコリジョン生成を無効
		DoesKillShadowClone = false;
	}

	/**
	 * クエスト時のデータセットアップ
	 */
	public override void SetupQuestData(InGameManager.PlacementObject data) {
		base.SetupQuestData(data);
	}

	/**
	 * Start
	 */
	protected override void Start() {
		base.Start();

		// ベースオブジェクトを非表示に
		Transform tf = transform.FindChild("base");
		if (tf != null) {
			baseObj = tf.gameObject;
			baseObj.SetActive(false);
		}
	}

	/**
	 * 更新
	 */
	protected override void Update() {
		base.Update();

		// ベースオブジェクトの表示非表示の更新
		if (!(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying) &&
		    !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateSetting) &&
		    !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateStageIn)
		    ) {
			baseObj.SetActive(false);
			// Resetting isGoalDisped lets the base be shown again once the stage returns to one of
			// the three states.
			isGoalDisped = false;
		}
		else if (isGoalDisped == false && Singleton<InGameManager>.IsValid()) {
			// Example: with RacingLapTotal 3, the base appears once RacingLap reaches 3;
			// isGoalDisped then stops this check from repeating every frame.
			if (Singleton<InGameManager>.I.IsRacing && Singleton<InGameManager>.I.IsEnableRacingLapCheck && Singleton<InGameManager>.I.RacingLap >= Singleton<InGameManager>.I.RacingLapTotal) {
				baseObj.SetActive(true);
				isGoalDisped = true;
			}
			else if (!Singleton<InGameManager>.I.IsRacing) {
				baseObj.SetActive(true);
				isGoalDisped = true;
			}
		}
	}

	/// <summary>
	/// Left empty, so the base Death behaviour does not run for this gate.
	/// </summary>
	public override void Death() {
		// Death処理上書き
	}

	//------------------------------------------------------------
	// vs 
	//------------------------------------------------------------
	// 接触開始
	protected override void OnTriggerEnter(Collider collider) {
		// 周回中は周回チェック
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsRacing) {
			if (isValidLap(collider)) {
				Singleton<InGameManager>.I.RacingLapCheck();
			}
		}
		else {
			// ステージ開始時などは本来のゴール処理
			base.OnTriggerEnter(collider);
		}
	}

	// プレイヤーか有効チェック
	protected bool isValidLap(Collider collider) {
		GameObject obj = collider.gameObject;
		int objlayer = obj.layer;

		// Only colliders on the CharacterPusher layer count, and the character is reached through
		// its CharacterPushListener. Enemies, dead players, helpers, the coop 2P buddy and players
		// who are returning or appearing are all rejected.
		if (objlayer == LayerMask.NameToLayer("CharacterPusher")) {
			// プレイヤー
			CharacterPushListener Pusher = obj.GetComponent<CharacterPushListener>();
			Character character = Pusher.parentChara;
			
			Player player = character as Player;
			if (player == null || player.IsEnemy() == true || player.IsDead() == true) {
				return false;
			}
			
			// ヘルパーは判定しない
			if (Singleton<CharacterManager>.I.IsHelper(character) == true) {
				return false;
			}
			
			
			// COOPプレイヤー2ではゴールのコールをいれない
			if (Singleton<CoopManager>.I.IsCoop2p) {
				Player buddyPlayer = Singleton<InGameManager>.I.players[Singleton<CoopManager>.I.buddyPlayerSlotNo];
				if (character == buddyPlayer) {
					return false;
				}
			}
			
			// リターン中判定しない
			if (player.IsReturning == true || player.IsAppearing == true) {
				return false;
			}
			
			return true;
		}
		return false;
	}
}
