/*
 * Switches the game from one stage to another. OnEnter reads the target stage, event and co-op
 * time values from the properties, so those must be set before entry; it also resets player,
 * carrying, BGM, menu and stamp state. Start collects every pending drop and marks the owner as
 * changing stage. Update then advances through Crossfade, an optional Fading wait, PlayerIdle and
 * Destroy; the last step cleans up the owner and returns a new setting state, which loads the
 * stage id stored in OnEnter. OnExit clears the changing-stage flag.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// StageManager ステージ変更ステート.
/// </summary>
public class StageManagerStateStageChange : StageManagerStateBase
{
	public int StageId { get; set; }
	public int EventId { get; set; }
	/// <summary>ステージ遷移する前に生成されていたStageObjectの最大値</summary>
	public int MaxStageObjectsId { get; set; }
	public Vector3 Direction { get; set; }
	public float QuestGameRestTime { get; set; }

	/// <summary>
	/// Current phase of Update, advanced by Update itself and by OnCompleteFadeOut.
	/// </summary>
	private Step step;
	/// <summary>
	/// Set in OnEnter from the target map's IsBoss flag; chooses a fade-out instead of a crossfade.
	/// </summary>
	private bool isNextBossStage = false;

	/// <summary>引き継ぎ制限時間</summary>
	public float StageRemainingTime = 0.0f;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="sm">ステートマシン</param>
	public StageManagerStateStageChange(StageManager sm) : base(sm) { }

	/// <summary>
	/// ID 取得.
	/// </summary>
	/// <returns>ID.</returns>
	public override int GetID()
	{
		return (int)StageManager.StateID.StageChange;
	}

	/// <summary>
	/// ステート開始
	/// </summary>
	/// <param name="prev_state">前ステート</param>
	public override void OnEnter(IState prev_state)
	{
		// ステージ遷移中はVirtualStickが動作すると危険なのでnextState.Start()で無効化します
		Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(false);

		Singleton<InGameManager>.I.currentStageId = StageId;
		owner.StartEventId = EventId;

		bool isCoop = Singleton<CoopManager>.I.IsCoop;
		// Only non-owner co-op clients with a recorded maximum above zero correct their object
		// ids; a zero value skips the correction.
		if(isCoop && Singleton<StageManager>.IsValid() && !Singleton<CoopManager>.I.IsRoomOwner() && MaxStageObjectsId > 0){
			// ルーム作成者では無い場合、読み込む前に生成されていたStageObjectの最大値で強制補正する
			Singleton<StageManager>.I.ForceFixStageObjectIds(MaxStageObjectsId);
		}

		List<Character> players = Singleton<CharacterManager>.I.GetPlayers();
		// Every player has its colliders disabled for the transition; only actual Player instances
		// also end predation.
		for(int i = 0; i < players.Count; i++){
			Character player = players[i];

			Player playerScript = player as Player;
			if(playerScript != null){
				// 捕食終了
				playerScript.EndPredationUnableAct();
			}

			// Collider を非アクティブにする
			player.SetCollidersState(false);
		}

		Character myChara = Singleton<CharacterManager>.I.myChara;
		if(myChara != null){
			UserController controller = myChara.controller as UserController;
			if(controller != null){
				controller.NormalAttackIndex = 0;
			}

			// Carrying and carrying style change are handled as alternatives, so at most one of
			// them is removed.
			if(myChara.isCarrying()){
				myChara.RemoveCarrying();
			}else if(myChara.IsCarryingStyleChange()){
				myChara.RemoveCarryingStyleChange();
			}

			myChara.OnStartStageChange();
		}
		
		// ステージのBGMが変わる場合は停止する
		string bgmname = Singleton<StageManager>.I.GetBgmId(Singleton<InGameManager>.I.stages[StageId].map);
		SoundManager.BGM bgm = Singleton<SoundManager>.I.GetBGMIndex(bgmname);
		// The BGM stops with a 0.5-second fade only when the target stage's BGM differs from the
		// last one played; the same BGM keeps playing across the change.
		if(bgm.ToString() != Singleton<SoundManager>.I.m_LastBgm)
		{
			Singleton<StageManager>.I.StopBGM(0.5f);
		}

		// ボス戦に移行するかどうかフラグを見て、フェードタイムを変更する
		isNextBossStage = false;
		// Stays false when the stage id is unknown or the stage has no map, which gives the
		// non-boss crossfade.
		if(Singleton<InGameManager>.I.stages.ContainsKey(StageId)){
			InGameManager.Stage newStage = Singleton<InGameManager>.I.stages[StageId];
			if(newStage.map != null){
				isNextBossStage = newStage.map.IsBoss;
			}
		}

		if(Singleton<CoopManager>.I.IsCoop && !Singleton<CoopManager>.I.IsRoomOwner()){
		// 親セッション以外でハッシュ値＆ランダムシートでの識別のためクエストの制限時間を継承しておく
		// （隣のセッションからステージ遷移してきたクライアントは、はじめてセットされないため)
			Singleton<InGameManager>.I.QuestGameRestTime = QuestGameRestTime;
		}

		if(Singleton<InGameManager>.I.IsTowerAttack || Singleton<InGameManager>.I.IsTowerTimeAttack){
			// 塔クエストの場合はステージ遷移音を再生する
			Singleton<SoundManager>.I.Play(SoundManager.SE.tower_nextfloor, false, 0.0f);
		}

		if(Singleton<InGameManager>.I.InGameUI != null){
			if(Singleton<InGameManager>.I.InGameUI.emotionMenu != null && Singleton<CoopManager>.I.IsCoop){
				UI_EmotionMenu menu = Singleton<InGameManager>.I.InGameUI.emotionMenu;

				// 既存のTween停止
				iTween.Stop(menu.gameObject);

				// EmotionMenuを初期位置に戻しておく
				int posX = Singleton<GlobalDataManager>.I.m_Config.IsMiniMapLeft ? 2000 : -2000;
				// The x offset is +2000 when the minimap is on the left and -2000 otherwise; only
				// x changes, so y and z stay as they were.
				Vector3 localPos = menu.transform.localPosition;
				localPos.x = posX;
				menu.transform.localPosition = localPos;

				// メニュー開閉ボタンの回転状態を元に戻す
				menu.SetMenuButtonRotation(0.0f);
			}
		}

		// スタンプ初期化
		if(Singleton<StampManager>.IsValid() && Singleton<StampManager>.I.CAN_USE_STAMP){
			Singleton<StampManager>.I.InitStamps();
		}

		// pingを測りなおし
		if(Singleton<InGameManager>.IsValid()){
			Singleton<InGameManager>.I.RequestPing();
		}

		if(Singleton<InGameManager>.I.stages.ContainsKey( StageId ))
		{
			InGameManager.Stage curStage = Singleton<InGameManager>.I.stages[ StageId ];

			// クエストEvent更新
			if(Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.QuestTypeEventController != null)
			{
				// ステージ遷移時に通知
				Singleton<InGameManager>.I.QuestTypeEventController.OnStageChange(curStage.data);
			}
		}

		// ステージ遷移中は0にしておかないと遷移中に持ち越せる時間が増えてしまうバグ対応
		Singleton<StageManager>.I.StageRemainingAddTime = 0.0f;
		Singleton<StageManager>.I.StageRemainingTime = 0.0f;

		// Non-owner co-op clients queue the remaining time carried over with the transition, after
		// the manager's own remaining times were zeroed above.
		if(Singleton<CoopManager>.I.IsCoop && !Singleton<CoopManager>.I.IsRoomOwner()){
			Singleton<InGameManager>.I.EnqueueCarryoverStageLimitTime(StageRemainingTime);
		}
	}

	/// <summary>
	/// 開始.
	/// </summary>
	public override void Start()
	{
		// ドロップアイテムをすべて獲得
		foreach(DropItem item in owner.dropItems)
		{
			// Each drop is collected before the owner's list is cleared; clearing first would lose
			// the uncollected items.
			item.ItemGet();
		}
		
		owner.dropItems.Clear();

		// ステージ遷移中はVirtualStickが動作すると危険なのでnextState.Start()で無効化します
		Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(false);

		// Stays true until OnExit resets it.
		owner.IsWhileStageChange = true;

		this.step = Step.Crossfade;
	}

	/// <summary>
	/// 更新.
	/// </summary>
	public override IState Update()
	{
		switch( this.step )
		{
			case Step.Crossfade:
				// Boss stages fade out over 0.4 seconds and wait in Fading until the callback;
				// other stages capture the screen and reach PlayerIdle in the same frame.
				if(isNextBossStage){
					// 通常のフェードアウト
					Singleton<TransitionManager>.I.FadeOut(0.0f, 0.4f, null, OnCompleteFadeOut);
					this.step = Step.Fading;
				}else{
					// キャプチャして、フェードインを開始させる
					Singleton<TransitionManager>.I.CaptureCrossFade();
					Singleton<TransitionManager>.I.EnableCrossFadePlane( this.Direction );

					// ボス戦以外なら完了を待たずに先へ進む
					OnCompleteFadeOut();
				}
				break;
			
			// Nothing is done here; OnCompleteFadeOut moves the step on.
			case Step.Fading:
				break;
				
			case Step.PlayerIdle:
			{
				foreach(Character character in Singleton<CharacterManager>.I.GetCharas())
				{
					// Null entries are skipped. Dead characters still lose gravity and bullets and
					// have their stand cancelled, but they skip Idle.
					if( character == null )
					{
						continue;
					}

					// 重力を消しておきないと、ガード押したまま地面と浮いた地形では空中に浮いてしまう
					character.IsGravity = false;

					// 発射中の弾を強制的に消す
					character.RemoveAllBullets(true);

					// Standからスタンド解除
					foreach(Refer.Status stand_status in Player.STAND_STATUS)
					{
						// Because of the break, at most one stand status is cancelled per
						// character, namely the first one found in STAND_STATUS order.
						CharacterStatusShadowCloneStand status_stand = character.GetStatus(stand_status) as CharacterStatusShadowCloneStand;
						if(status_stand != null)
						{
							status_stand.AttackCancel();
							break;
						}
					}

					if( character.IsDead() ) { continue; }

					// Idle に移行する 
					// ChangeStatusIdle だとアニメーションが変わらないため直接呼び出す.
					character.Idle( false );

					if( ( character.IsEnemy() == false ) &&
						( character.GetComponent<Animation>() != null ) )
					{
						// Non-enemy characters with an Animation component keep animating even
						// when off screen.
						character.GetComponent<Animation>().cullingType = AnimationCullingType.AlwaysAnimate;
					}
				}

				// 弾を消す
				Singleton<InGameManager>.I.ClearSubBullet();

				this.step = Step.Destroy;
			}
			break;
			
			case Step.Destroy:
			{
				// The current stage is cleaned up before the setting state starts loading the
				// stage id set in OnEnter.
				owner.Cleanup(true);
				return new StageManagerStateSetting(owner);
			}
		}

		return this;
	}

	/// <summary>
	/// Fade-out callback; the non-boss crossfade also calls it directly.
	/// </summary>
	private void OnCompleteFadeOut()
	{
		this.step = Step.PlayerIdle;
	}

	/// <summary>
	/// ステート終了.
	/// </summary>
	/// <param name="next_state">次ステート.</param>
	public override void OnExit(IState next_state)
	{
		owner.IsWhileStageChange = false;
	}

	private enum Step
	{
		Crossfade,
		Fading,				// クロスフェードが終わるのを待つ
		PlayerIdle,			// プレイヤーの Idle イベントを呼ぶ
		Destroy,			// 現在のステージを破棄し、新規のステージを生成する.
		/// <summary>
		/// Update's switch has no case for Max.
		/// </summary>
		Max
	}
}
