/*
 * A second race gate that, unlike RacingLapChecker, has no goal fallback or visuals. Every valid
 * player contact calls InGameManager.RacingLapCheckON, whether or not a race is running.
 * isValidLap repeats the checker's rules, so both gates accept the same players.
 */
using UnityEngine;

public class RacingLapCheckerON : PlacementObject {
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

	/// <summary>
	/// Empty override, so the base Death handling does not run.
	/// </summary>
	public override void Death() {
		// Death処理上書き
	}
	
	//------------------------------------------------------------
	// vs 
	//------------------------------------------------------------
	// 接触開始
	protected override void OnTriggerEnter(Collider collider) {
		if (isValidLap(collider)) {
			Singleton<InGameManager>.I.RacingLapCheckON();
		}
	}

	// プレイヤーか有効チェック
	protected bool isValidLap(Collider collider) {
		GameObject obj = collider.gameObject;
		int objlayer = obj.layer;
		
		if (objlayer == LayerMask.NameToLayer("CharacterPusher")) {
			// プレイヤー
			CharacterPushListener Pusher = obj.GetComponent<CharacterPushListener>();
			Character character = Pusher.parentChara;
			
			Player player = character as Player;
			// Non-players, enemies and dead players are rejected first; the later checks remove
			// helpers, the coop 2P buddy, and players who are returning or appearing.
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
