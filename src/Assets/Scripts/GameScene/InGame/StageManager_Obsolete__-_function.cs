/*
 * Manages the in-game stage lifecycle: reviving players, tearing the stage down, gathering rewards
 * and ending a mission through the StateContext state machine. RevivePlayer resets a pooled
 * Player's condition, HP, shield and collider. It then assigns an AI controller where needed,
 * updates the UI and, when synchronizing, broadcasts a packet chosen by revive type. The Complete*
 * methods first handle endless quests: they advance the stage or wait for drop effects through a
 * coroutine and re-enter. They then set either a clear state or an end-talk state that chains into
 * it. Cleanup and CleanupPlacementObjects release stage objects, so that stageObjects only changes
 * through DestroyObject or an explicit Clear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class StageManager : Singleton<StageManager> {
  /// <summary>
  /// 指定したplayerをリスポンさせます.
  /// 生成済みのプレイヤーを使い回しますので、1から生成したい場合は、CharacterManagerを使用ください。
  /// </summary>
  /// <returns>The revive player.</returns>
  /// <param name="slotNo">リスポンさせたいプレイヤーのスロットNo.</param>
  /// <param name="type">復活種別</param>
  // パーティースキル追加
  // isShowUi : MPあり技があげると表示 / 無かったら表示しない やった方がいいかはわからないのでフラグで管理
  public Player RevivePlayer(int slotNo, ReviveType type, float hpRate, int effectId, bool isSync = true, List<QuestGenerateModel.UserContinueToken> continueTokens = null, Player reviver = null, bool isShowUi = true) {
    // プレイヤー取得
    Player player = Singleton<InGameManager>.I.players[slotNo];
		// An empty slot returns null before any state is touched, so callers must handle a null
		// result.
		if(player == null) {
			return null;
		}

    // ジュエルコンティニュー
    bool isJuel = type == ReviveType.Juel;

    // クエスト設定によるコンティニュー
    bool isQuestSetting = type == ReviveType.QuestSetting;


    // コンディションを初期化
    player.ClearPuppet();

    // 非ターゲット可能を解除
    player.IsTargetable = true;

    // 完全死を解除
    player.IsCompleteDead = false;

    // 状態異常を全て解除
    player.RecoverAllAbnormalStatus();

    // Idleに戻す
    player.Idle();

    
    // 全回復
    if(isJuel || isQuestSetting) {
      // Jewel and quest-setting revives restore HP and SP in full. Every other type gets a share
      // of MaxHp set by hpRate, and SP is left unchanged.
      player.Hp = player.MaxHp;
      player.Sp = player.MaxSp;
    } else {
      // スキル復活の場合は、スキル側のパーセンテージを指定
      int hp = (int)Mathf.Max(1, player.MaxHp * hpRate);
      // hp starts as MaxHp * hpRate, floored at 1 and truncated to int. Each recovery-limit entry
      // can then only lower it, so the smallest limit wins. For example, with MaxHp 1000 and
      // hpRate 0.5, hp is 500; a rate limit of 30 gives 300, and a fixed limit of 400 leaves it at
      // 300.
      if (null != player.hpRecoveryLimitParams)
      {
        var hpRecoveryLimitParams = player.hpRecoveryLimitParams;
        for (int i = 0; i < hpRecoveryLimitParams.Count; ++i)
        {
          int limitHp = 0;
          if (hpRecoveryLimitParams[i].isRate == true)
          {
            // A rate limit is a percentage of MaxHp. MaxHp 850 with hpCutRate 20 gives 170.
            limitHp = Util.Ftoi(player.MaxHp / 100f * hpRecoveryLimitParams[i].hpCutRate);
          }
          else
          {
            limitHp = hpRecoveryLimitParams[i].hpCutVol;
          }
          if (hp > limitHp)
          {
            hp = limitHp;
          }
        }
      }
      player.Hp = hp;
    }

    // ジュエルリスポンの場合
    if(isJuel) {
      // ルーンドライブエネルギーをリセット
      player.ResetRuneDriveEnergy();

      // リスポンしてくれた人のインクリメント処理をリスポンする人にやらせるかも。
      if(null != TakeRevive) {
        // TakeRevive fires here for jewel revives and again below for player-action revives; no
        // other revive type raises it.
        TakeRevive.Invoke(player, reviver);
      }
    }

    // リスポン時のシールド値を設定
    player.ShieldValue = player.ShieldValueMax;

    // HP情報の更新
    player.SetHpInfo();

    // リスポン時のカラーを設定
    player.ResetColor();

    // コライダーを有効化
    player.collider.enabled = true;

    // 無敵時間
    player.SetNoDamage(2);

    // This flag is passed to ResetActiveReviveActionCharacter and is only set for player-action
    // revives that this client owns.
    bool isActionRevive = false;

    // プレイヤーのアクションによる復活
    if (type == ReviveType.PlayerAction)
    {
      isActionRevive = true;
      // In two-player co-op, an action revive counts only when the revived slot belongs to this
      // client.
      if (Singleton<CoopManager>.IsValid() == true && Singleton<CoopManager>.I.IsCoop2p == true)
      {
        isActionRevive = Singleton<CoopManager>.I.IsMyChara(slotNo);
      }

      if (null != TakeRevive)
      {
        TakeRevive.Invoke(player, reviver);
      }
    }

    // パーティースキルを発動していたら表示しない
    if (isShowUi == false) {
      // When isShowUi is false, the action-revive flag is cleared whatever the revive type.
      isActionRevive = false;
    }

    player.ResetActiveReviveActionCharacter(isActionRevive);

    // Every user-controlled Player resets its revival timer for this slot. Characters that are not
    // Players are skipped.
    List<Character> users = Singleton<CharacterManager>.I.GetUserPlayers();
    for (int i = 0; i < users.Count; ++i) {
      Player userPlayer = users[i] as Player;
      if (null != userPlayer) {
        userPlayer.ResetRevivalTime(slotNo);
      }
    }

    // An effect is spawned only when EffectManager exists and effectId is positive, so callers
    // pass -1 or 0 for none.
    if (Singleton<EffectManager>.IsValid() && effectId > 0) {
      var effectTransform = player.myTransform;
      Singleton<EffectManager>.I.Create(effectId, effectTransform);
    }

    // Helpers, and standalone players in co-op, are put under a FriendAIController. An existing
    // component is reused, and an owner is attached only if it has none.
    if (Singleton<CharacterManager>.I.CheckHelper(player) || (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && player.IsStandalone)) {
      // リスポンしたら、助っ人モードに変更する
      // NOTE: コンポーネントを削除しない方がいいかも
      var aiController = player.gameObject.GetComponent<FriendAIController>();
      if (null == aiController) {
        aiController = player.gameObject.AddComponent<FriendAIController>();
      }

      if (null == aiController.owner) {
        aiController.AttachOwner();
      }

      aiController.SetLeaderCharacter(Singleton<CharacterManager>.I.myChara);

        // A stage event string containing "EscortHelper" selects the escort AI. Otherwise the AI
        // is set up from the equipped weapon type.
        string ev = CurrentStage.data.ev;
        if (ev != null && ev.Contains("EscortHelper"))
        {
          // 護衛対象に近い敵を狙うAIアタックに切り替える
          aiController.SetupEscortHelperAIController();
        }
        else
        {
          aiController.SetupAIController(player.EquipWeapon.type, 0);
        }

      player.controller = aiController;
      player.controller.enabled = true;

      // Clearing prevPlayerController means no earlier user controller is kept for this player
      // after it becomes AI-driven.
      player.prevPlayerController = null;
    }

    // AllPlayeablemode対応
    if (InGameManager.IsValid() && Singleton<InGameManager>.I.IsAllPlayableModeAI() == true && Singleton<CharacterManager>.I.myChara != player) {
      // In all-playable AI mode, every revived character except the local myChara gets playable
      // AI, and its characterController is re-enabled.
      Singleton<InGameManager>.I.SetupPlayableAIPlayer(player, Singleton<CharacterManager>.I.myChara);
      player.characterController.enabled = true;
    }

    // リスポーンが発行されたらイベントを送る
    if(InGameManager.IsValid() && (null != Singleton<InGameManager>.I.QuestTypeEventController)) {
      Singleton<InGameManager>.I.QuestTypeEventController.OnAppearPlayer(player);
    }

    // 同時プレイの場合は以下、そうでなければ今まで通り
    if(Singleton<CoopManager>.I.IsCoop2p) {
      // このキャラクターは自分のキャラクター？
      if(Singleton<CoopManager>.I.IsMyChara(slotNo)) {
        // UIスロット番号に変換
        int uiNo = Singleton<InGameManager>.I.InGameUI.GetUISlotNo(player.PlayerSlotNo);
        // 退避先のUIへ置換（変更可能にする）
        Singleton<InGameManager>.I.InGameUI.playerInfos[uiNo].IsPlayerChangeable = true;
      }
    } else {
      // クエストボスでなければ、待機中かどうか判定
      if(player.PlayerSlotNo != 4 && (!Singleton<InGameManager>.I.CheckPluralHelper(player.PlayerSlotNo))) {
        // Slot 4 and plural-helper slots are never marked changeable. Unlike the two-player
        // branch, slotNo is used as the UI index directly, with no GetUISlotNo conversion.
        Singleton<InGameManager>.I.InGameUI.playerInfos[slotNo].IsPlayerChangeable = true;
      }
    }

    // パケット送信（いわゆるブロードキャストです）。
    if(CoopManager.IsSynchronize) {
      // Passing isSync false revives locally without broadcasting anything.
      if(isSync) {
        // ジュエルリスポンの場合は以下を実行
        if(isJuel) {
          // The jewel packet sends continueTokens as given, which may be null. The reviver is this
          // client's current character slot.
          var packet = new Coop_Model_Continue();
          packet.playerId = slotNo;
          packet.reviverId = Singleton<InGameManager>.I.CurrentCharacterSlotNo;
          packet.dest_object_id = 1000;

          packet.userContinueTokens = continueTokens;

          Singleton<CoopManager>.I.SendInGameStatePacketBroadcast( packet, true );
        }
        // クエスト設定による1回限りのリスポーンの場合
        else if(isQuestSetting) {
          var packet = new Coop_Model_RebornFromQuestSetting();
          packet.playerId = slotNo;
          packet.effectId = effectId;

          packet.userContinueTokens = continueTokens;

          // もしヌルだったら。。。
          if(null == packet.userContinueTokens) {
            // The quest-setting and action packets replace a null token list with an empty one
            // before sending.
            packet.userContinueTokens = new List<QuestGenerateModel.UserContinueToken>();
            packet.userContinueTokens.Clear();
          }

          packet.dest_object_id = 1000;

          Singleton<CoopManager>.I.SendInGameStatePacketBroadcast( packet, true );
        }
        else {
          // Every other revive type, such as skill or player action, falls through to this packet.
          // It carries hpRate and effectId so the revive can be reproduced from it.
          var packet = new Coop_Model_RaysAction();
          packet.playerId = slotNo;
          packet.reviverId = Singleton<InGameManager>.I.CurrentCharacterSlotNo;
          packet.hpRate = hpRate;
          packet.effectId = effectId;

          packet.userContinueTokens = continueTokens;

          // もしヌルだったら。。。
          if(null == packet.userContinueTokens) {
            packet.userContinueTokens = new List<QuestGenerateModel.UserContinueToken>();
            packet.userContinueTokens.Clear();
          }

          packet.dest_object_id = 1000;

          Singleton<CoopManager>.I.SendInGameStatePacketBroadcast( packet, true );
        }
      }
    }

    return player;
  }

  /// <summary>
  /// 全プレイヤーを復活させます.
  /// </summary>
  public void ReviveAllPlayer() {
    // プレイヤー復活
    for(int i = 0; i < Singleton<InGameManager>.I.players.Count(); i++) {
      // Every non-null slot is revived with no effect, which is what the -1 passed here means.
      var player = Singleton<InGameManager>.I.players[i];
      if(null != player) {
        RevivePlayer(i, true, null, -1);
      }
    }

    // Solo play only: first every ControllerBase is destroyed, then LastPlayingPlayer alone gets a
    // UserController, then myChara is reassigned, and last the helpers get AI. myChara must be set
    // before that last loop, because it becomes the helpers' leader.
    if(!Singleton<CoopManager>.I.IsCoop) {
      // コントロールを切り替え
      foreach(var player in Singleton<InGameManager>.I.players) {
        if(null == player) {
          continue;
        }
        // コントローラーを破壊
        UnityEngine.Object.Destroy(player.gameObject.GetComponent<ControllerBase>());
      }

      // 操作するキャラを変更
      foreach(var player in Singleton<InGameManager>.I.players) {
        if(null == player) {
          continue;
        }

        if(player == Singleton<InGameManager>.I.LastPlayingPlayer) {
          // The new UserController needs the shared virtual stick from InGameManager to receive
          // input.
          var userController = player.gameObject.AddComponent<UserController>();
          player.controller = userController;
          userController.virtualStick = Singleton<InGameManager>.I.virtualStick;
        }
      }

      // mainプレイヤーを変更
      Singleton<CharacterManager>.I.myChara = Singleton<InGameManager>.I.LastPlayingPlayer;

      // フレンドAIアタックを入れる。。。
      foreach(var player in Singleton<InGameManager>.I.players) {
        if(null == player) {
          continue;
        }

        // A fresh FriendAIController is added here unconditionally, because the earlier loop
        // destroyed every controller component.
        if(Singleton<CharacterManager>.I.CheckHelper(player)) {
          //リスポンしたら、助っ人モードに変更する
          var aiController = player.gameObject.AddComponent<FriendAIController>();
          aiController.SetLeaderCharacter(Singleton<CharacterManager>.I.myChara);

          string ev = CurrentStage.data.ev;
          if (ev != null && ev.Contains("EscortHelper"))
          {
            // 護衛対象に近い敵を狙うAIアタックに切り替える
            aiController.SetupEscortHelperAIController();
          }
          else
          {
            aiController.SetupAIController(player.EquipWeapon.type, 0);
          }
        }
      }
    }

    // カメラターゲット表示
    if(null != Singleton<CharacterManager>.I.myChara) {
      // myChara may be null when LastPlayingPlayer was null. In that case nothing is activated.
      Singleton<CharacterManager>.I.myChara.gameObject.SetActive(true);
    }
  }

  /// <summary>
  /// The typed placement lists are only cleared. The GameObjects themselves are destroyed through
  /// stageObjects.
  /// </summary>
  public void CleanupPlacementObjects() {
    doors.Clear();
    switchs.Clear();
    moveObjects.Clear();
    recoverCapsules.Clear();
    attackableObjRoulettes.Clear();
    rotatingObjects.Clear();
    puzzleswitchs.Clear();

    // The list is iterated as a copy because DestroyObject removes each entry from stageObjects
    // during the loop.
    List<StageObject> list = new List<StageObject>(stageObjects);
    foreach (StageObject stageObject in list) {
      var o = stageObject;
      if (o == null) {
        continue;
      }
      DestroyObject(o);
    }
    // The final Clear also drops any null entries that the loop skipped.
    stageObjects.Clear();
  }

  private Vector3 GetRondomPosition() {
    // Returns a point on the ground plane (y = 0), with x in [-22.5, 22.5] and z in [-18.5, 18.5].
    return new Vector3(UnityEngine.Random.Range(-22.5f, 22.5f), 0f, UnityEngine.Random.Range(-18.5f, 18.5f));
  }

  /// <summary>
  /// ステージ範囲を返します
  /// </summary>
  public Rect GetStageRect() {
    // With no field model loaded, this returns an all-zero Rect rather than null.
    if (fieldModel == null) {
      return new Rect();
    }
    return fieldModel.GetRect();
  }

  public List<StageObject> GetObjects(int event_id) {
    // Returns a new list holding only StageEvent objects whose EventID matches, or an empty list
    // if none match.
    List<StageObject> ret = new List<StageObject>();
    foreach(var stageObject in stageObjects) {
      var evt = stageObject as StageEvent;
      if(evt != null && evt.EventID == event_id) {
        ret.Add(stageObject);
      }
    }
    return ret;
  }

  /// <summary>
  /// Cleanup destroys enemies, stage geometry, domes and placement objects, and also the minimap
  /// camera, path grid, event listener, exit cursors and environment effects, and then optionally
  /// forces a GC.
  /// </summary>
  public void Cleanup(bool doGCCollect = true) {
    // 敵は削除
    if (null != characterManager) {
      characterManager.DestroyAllEnemy();
    }

    // マップストッパーを削除
    UnityEngine.Object.Destroy(stoppers);

    if (fieldModel != null) {
      UnityEngine.Object.Destroy(fieldModel.gameObject);
      fieldModel = null;
    }

    //オブジェクトの削除
    UnityEngine.Object.Destroy(cloudDome);
    UnityEngine.Object.Destroy(skyDome);

    CleanupPlacementObjects();

    // ミニマップのカメラを削除する為に削除
    if ((Singleton<InGameManager>.IsValid() == true) &&
       (Singleton<InGameManager>.I.InGameUI != null) &&
       (Singleton<InGameManager>.I.InGameUI.MiniMap != null))
    {
      Singleton<InGameManager>.I.InGameUI.MiniMap.Cleanup();
    }

    // ステージ毎のパスのリソースを破棄
    if (Singleton<PathFindingManager>.IsValid())
    {
      Singleton<PathFindingManager>.I.CleanupGridGraph();
    }

    if (null != stageEventListener)
    {
      UnityEngine.Object.Destroy(stageEventListener.gameObject);
      stageEventListener = null;
    }

    // Each exit cursor's GameObject is destroyed before the list is emptied, so no stale
    // references remain.
    foreach (var e in exitCursors)
    {
      UnityEngine.Object.Destroy(e.gameObject);
    }
    exitCursors.Clear();

    if (null != environmentEffect)
    {
      // The environment effect is released through EffectManager, not through Object.Destroy like
      // the screen effect below.
      Singleton<EffectManager>.I.Destroy(environmentEffect);
      environmentEffect = null;
    }

    if (null != environmentScreenEffect)
    {
      UnityEngine.Object.Destroy(environmentScreenEffect);
      environmentScreenEffect = null;
    }

    if (doGCCollect)
    {
      // A forced collection is skipped when doGCCollect is false, as it is from OnDestroy.
      Util.GCCollect();
    }
  }

  protected override void OnDestroy() {
    // Cleanup runs before base.OnDestroy, with no forced GC collection.
    Cleanup(false);
    base.OnDestroy();
  }

  /// <summary>
  /// クエスト失敗処理
  /// </summary>
  public void FailMission() {
    // Failing also sets IsFailed. RetireMission enters the same fail state without setting the
    // flag.
    IsFailed = true;
    StateContext.SetState(new StageManagerStateStageFail(this));
  }
  public void RetireMission() {
    StateContext.SetState(new StageManagerStateStageFail(this));
  }
  public void RetryMission(bool isResult) {
    StateContext.SetState(new StageManagerStateStageRetry(this, isResult));
  }

  public void DebugCompleteMission() {
    if (CurrentStage != null && CurrentStage.data != null) {
      // Setting stopClearTrigger to zero stops CompleteMission from taking the endless-mode
      // stage-advance branch.
      CurrentStage.data.stopClearTrigger = 0;
    }
    CompleteMission();
  }

  public void DebugCompleteMissionWithReward() {
    if (CurrentStage != null && CurrentStage.data != null) {
      CurrentStage.data.stopClearTrigger = 0;
    }
    // Rewards are written into the result before the clear state is created.
    GetAllReward();
    CompleteMission();
  }

  public void GetAllReward() {
    // Drop ids from every stage are merged into de-duplicated lists. Gold and soul are summed once
    // for each stageEnemies entry, using the first enemy parameter whose smonId matches. An entry
    // with no match adds nothing.
    var param = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest;
    XorInt totalGold = 0;
    XorInt totalSoul = 0;
    var itemIds = new List<XorInt>();
    var weaponIds = new List<XorInt>();
    var ornamentIds = new List<XorInt>();
    var cardIds = new List<XorInt>();
    foreach (var stage in Singleton<InGameManager>.I.stages) {
      var dropWeaponIds = stage.Value.data.DropWeaponIds();
      for (int i = 0; i < dropWeaponIds.Count; ++i)
      {
        var wId = (XorInt)dropWeaponIds[i];
        if (weaponIds.IndexOf(wId) == -1) // uniqueval check
        {
          weaponIds.Add(wId);
        }
      }
      // カードIDを追加
      var stageCardIds = stage.Value.data.DropCardIds();
      for (int i = 0; i < stageCardIds.Count; ++i)
      {
        var cardId = (XorInt)stageCardIds[i];
        if (!cardIds.Contains(cardId))
        {
          cardIds.Add(cardId);
        }
      }
      var dropItemIds = stage.Value.data.DropItemIds();
      for (int i = 0; i < dropItemIds.Count; ++i)
      {
        var dropItemId = (XorInt)dropItemIds[i];
        if (!itemIds.Contains(dropItemId))
        {
          itemIds.Add(dropItemId);
        }
      }
      //OrnamentDropping追加。
      var dropOrnamentIds = stage.Value.data.DropOrnamentIds();
      for (int i = 0; i < dropOrnamentIds.Count; ++i)
      {
        var dropOrnamentId = (XorInt)dropOrnamentIds[i];
        if (!ornamentIds.Contains(dropOrnamentId))
        {
          ornamentIds.Add(dropOrnamentId);
        }
      }
      foreach (var enemy in stage.Value.data.stageEnemies) {
        QuestGenerateModel.Stage.EnemyParam enemyParam = null;
        foreach (var p in stage.Value.data.stageEnemyParams) {
          if ((int)p.smonId == enemy.smonId) {
            enemyParam = p;
            break;
          }
        }

        if (enemyParam != null) {
          totalGold += enemyParam.gold;
          totalSoul += enemyParam.exp;
        }
      }
      for (int i = 0; i < stage.Value.data.stageEnemyParams.Count; ++i)
      {
        var enemyParam = stage.Value.data.stageEnemyParams[i];
        // Only parameters whose monsterId has the eighth digit from the right equal to the Enemy
        // type are kept. For example, 12345678 / 10000000 = 1, and 1 % 10 = 1.
        if ((((int)enemyParam.monsterId / 10000000) % 10) != (int)Refer.CharacterType.Enemy)
        {
          continue;
        }
        var wId = enemyParam.weaponId;
        // 武器が指定されていない場合はデフォルト武器からidを取る
        if ((int)wId == 0)
        {
          QuestGenerateModel.Monster monster = null;
          for (int j = 0; j < param.monsters.Count; ++j)
          {
            var model = param.monsters[j];
            if (model.id == (int)enemyParam.monsterId)
            {
              monster = model;
              break;
            }
          }
          if (null != monster)
          {
            Refer.WeaponType weaponType = (Refer.WeaponType)((monster.modelId / 100000) % 10);
            wId = (XorInt) WeaponModel.GetDefaultWeapon(weaponType).wId;
          }
        }
        // These enemy weapons join the same de-duplicated list as the stage weapon drops, so each
        // id appears once.
        if (weaponIds.IndexOf(wId) == -1) // uniqueval check
        {
          weaponIds.Add(wId);
        }
      }
    }

    // クエストリザルトに表示する為のマルチプライがここでは計算される
    var goldValue = (float)totalGold;
    var soulValue = (float)totalSoul;
    var leader = Singleton<InGameManager>.I.InGameLeaderSkill;
    // The leader bonuses scale the totals before truncation. Gold 1000 with GoldUpRate 0.25
    // becomes 1250.
    goldValue *= 1f + leader.GoldUpRate;
    soulValue *= 1f + leader.SoulUpRate;

    // These assignments replace the previous result values rather than adding to them.
    Singleton<InGameManager>.I.result.gold = (XorInt)(int)goldValue;
    Singleton<InGameManager>.I.result.soul = (XorInt)(int)soulValue;
    Singleton<InGameManager>.I.result.weaponIds = weaponIds;
    Singleton<InGameManager>.I.result.ornamentIds = ornamentIds;
    Singleton<InGameManager>.I.result.itemIds = itemIds;
    Singleton<InGameManager>.I.result.cardIds = cardIds;
  }

  /// <summary>
  /// The coroutine checks once per frame, since yield return 0 waits a frame, and calls onComplete
  /// once the drop effects are finished.
  /// </summary>
  private IEnumerator WaitCompleteDropItemRoutine(Action onComplete) {
    while(true) {
      if(IsFinishDropEffect()) {
        break;
      }
      yield return 0;
    }
    
    onComplete();
  }

  private bool IsFinishDropEffect() {
    // Drops count as unfinished while the treasure-get UI effect plays or while any drop item is
    // still active and enabled.
    if(Singleton<InGameManager>.I.InGameUI.IsPlayingTreasureGetEffect()) {
      return false;
    }
    
    bool result = true;
    foreach(var dropItem in dropItems) {
      if(null != dropItem && dropItem.isActiveAndEnabled) {
        result = false;
        break;
      }
    }

    return result;
  }

  /// <summary>
  /// In endless mode, the call is ignored during retry or fail. With stopClearTrigger set to 1 it
  /// moves to the next generated stage. While drop effects play, it defers and calls itself again.
  /// </summary>
  public void CompleteMission() {
    // エンドレス?
    if (Singleton<InGameManager>.I.IsInfinite) {
      if ((StateContext.CurrentState is StageManagerStateStageRetry) || (StateContext.CurrentState is StageManagerStateStageFail)) {
        return;
      }

      if (CurrentStage.data.stopClearTrigger == 1) {
        var stages = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.stageDatas;

        //中断システム中は止まるから。。
        int nextStageId = 0;
        for (int i = 0; i < stages.Count; ++i) {
          if (CurrentStage.data == stages[i]) {
            // The next stage is the element after the one matching CurrentStage.data. If nothing
            // matches, nextStageId stays 0.
            nextStageId = stages[i + 1].stageId;
            break;
          }
        }
        this.ChangeStage(nextStageId, -1, Vector3.zero);
        return;
      }

      if(!IsFinishDropEffect()) {
        StartCoroutine(WaitCompleteDropItemRoutine(() => {
          // The deferred call repeats every check, so a fail or retry that happens while waiting
          // still stops the clear.
          CompleteMission();
        }));
        return;
      }
    }

    if (!IsEndTalkValid()) {
      // This prevents re-entering the clear or result states when completion is triggered more
      // than once.
      if (!(StateContext.CurrentState is StageManagerStateStageClear) && !(StateContext.CurrentState is StageManagerStateResult)) {
        StageManagerStateStageClear state = CreateStageClearState();
        StateContext.SetState(state);
      }
    } else {
      // The clear state is built before the talk starts. CreateStageClearState therefore strips
      // character statuses now, and the state can be sent to the peer at once.
      StageManagerStateStageClear nextState = CreateStageClearState();

      StageManagerStateTalking state = new StageManagerStateTalking(this);
      state.IsEndTalking = true;
      state.talkName = CurrentStage.data.eTalk;
      state.logType = StageManagerStateTalking.LogType.End;

      state.OnTalkComplete = () => {
        StateContext.SetState(nextState);
      };

      StateContext.SetState(state);

      // パケット送信
      if(Singleton<CoopManager>.I.IsGTSingle2p) {
        StateContext.SendState(nextState);
      }
    }

    // Reserve monsters are destroyed on every non-endless-return path, even when no new state was
    // set.
    DestroyAllReserveMonsters();
  }
  /// <summary>
  /// Unlike CompleteMission, this variant marks the clear state IsSimple and can ignore the
  /// quest-cleared check through isForceTalk. It sets no IsEndTalking, sends no state and destroys
  /// no reserve monsters. It also does not guard against an existing clear state.
  /// </summary>
  public void CompleteMissionSimple(bool isForceTalk = false) {
    // エンドレス?
    if (Singleton<InGameManager>.I.IsInfinite) {
      if ((StateContext.CurrentState is StageManagerStateStageRetry) || (StateContext.CurrentState is StageManagerStateStageFail)) {
        return;
      }

      if (CurrentStage.data.stopClearTrigger == 1) {
        var stages = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.stageDatas;

        //中断システム中は止まるから。。
        int nextStageId = 0;
        for (int i = 0; i < stages.Count; ++i) {
          if (CurrentStage.data == stages[i]) {
            nextStageId = stages[i + 1].stageId;
            break;
          }
        }
        this.ChangeStage(nextStageId, -1, Vector3.zero);
        return;
      }

      if(!IsFinishDropEffect()) {
        StartCoroutine(WaitCompleteDropItemRoutine(() => {
          CompleteMissionSimple(isForceTalk);
        }));
        return;
      }
    }

    bool isValid = false;

    if(isForceTalk) {
      isValid = IsEndTalkValidWithoutClearCheck();
    } else {
      isValid = IsEndTalkValid();
    }

    if (!isValid) {
      StageManagerStateStageClear state = CreateStageClearState();
      state.IsSimple = true;
      StateContext.SetState(state);
    } else {
      StageManagerStateStageClear nextState = CreateStageClearState();
      nextState.IsSimple = true;

      StageManagerStateTalking state = new StageManagerStateTalking(this);
      state.talkName = CurrentStage.data.eTalk;
      state.logType = StageManagerStateTalking.LogType.End;

      state.OnTalkComplete = () => {
        var state2 = nextState;
        StateContext.SetState(state2);
      };

      StateContext.SetState(state);
    }
  }

  /// <summary>
  ///   バリエーションクエスト専用クリアミッション.
  /// </summary>
  /// <param name="variety">バリエーション種別.</param>
  public void CompleteMissionVariety( int variety ) {
    // エンドレス?
    if (Singleton<InGameManager>.I.IsInfinite) {
      // This follows the same flow as CompleteMission, but carries the variety value into
      // whichever clear state is created.
      if ((StateContext.CurrentState is StageManagerStateStageRetry) || (StateContext.CurrentState is StageManagerStateStageFail)) {
        return;
      }

      if (CurrentStage.data.stopClearTrigger == 1) {
        var stages = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.stageDatas;

        //中断システム中は止まるから。。
        int nextStageId = 0;
        for (int i = 0; i < stages.Count; ++i) {
          if (CurrentStage.data == stages[i]) {
            nextStageId = stages[i + 1].stageId;
            break;
          }
        }
        this.ChangeStage(nextStageId, -1, Vector3.zero);
        return;
      }

      if(!IsFinishDropEffect()) {
        StartCoroutine(WaitCompleteDropItemRoutine(() => {
          CompleteMissionVariety(variety);
        }));
        return;
      }
    }

    if( !IsEndTalkValid() ) {
      if( !(StateContext.CurrentState is StageManagerStateStageClear) && !(StateContext.CurrentState is StageManagerStateResult) ) {
        StageManagerStateStageClear state = CreateStageClearState();
        state.compMissionVariety = variety;     // バリエーション変数を踏襲.
        StateContext.SetState( state );
      }
    }
    else {
      StageManagerStateStageClear nextState = CreateStageClearState();
      nextState.compMissionVariety = variety; // バリエーション変数を踏襲.

      StageManagerStateTalking state = new StageManagerStateTalking(this);
      state.IsEndTalking = true;
      state.talkName = CurrentStage.data.eTalk;
      state.logType = StageManagerStateTalking.LogType.End;

      state.OnTalkComplete = () => {
        StateContext.SetState( nextState );
      };

      StateContext.SetState(state);

      // 同時プレイ中で、ホストなら送信する。
      if (Singleton<CoopManager>.I.IsGTSingle2p == true)
      {
        StateContext.SendState(nextState);
      }
    }

    DestroyAllReserveMonsters();
  }

  /// <summary>
  /// Captures the rest time, cleared floor, defeated enemy ids and raid damage from InGameManager
  /// into a new clear state.
  /// </summary>
  public StageManagerStateStageClear CreateStageClearState() {
    StageManagerStateStageClear state = new StageManagerStateStageClear(this);

    state.questGameRestTime = Singleton<InGameManager>.I.QuestGameRestTime;
    state.questGameClearFloor = Singleton<InGameManager>.I.TowerAttackFloorLevelCleared;
    state.destroyEnemyIds = Util.XorIntListToIntArray(Singleton<InGameManager>.I.result.destroyEnemyIds);
    state.raidBossTotalDamage = (int)Singleton<InGameManager>.I.result.TotalDamageAmountToRaidBoss;

    // キャラクターステータスをクリア
    foreach(Character currentCharacter in Singleton<CharacterManager>.I.GetPlayers())
    {
      // Every CharacterStatus component on the players gets PreDestroy first and is then removed
      // immediately, not at the end of the frame.
      var defDeCrease = currentCharacter.GetComponents<CharacterStatus>();
      for (int i = 0; i < defDeCrease.Length; ++i) {
        if (null != defDeCrease[i]) {
          defDeCrease[i].PreDestroy();
          GameObject.DestroyImmediate(defDeCrease[i]);
        }
      }
    }

    // ベストプレイスコア送信データを持っているときだけ送る
    if ((Singleton<InGameManager>.I.QuestPlayingDataCtrl != null) &&
        (Singleton<CoopManager>.I.IsRoomOwner() == true) &&
        (Singleton<CoopManager>.I.IsDisconnectHost == false))
    {
      // Best-play data is attached only for the room owner while the host is still connected, and
      // only when the controller produces a value.
      var sendBestData = Singleton<InGameManager>.I.QuestPlayingDataCtrl.MakeSendBestPraiseResultData();
      if (sendBestData.HasValue == true)
      {
        state.bestData = sendBestData.Value;
      }
    }

    return state;
  }

  // 終了演出のステージが見つかっているか
  private bool IsEndTalkValid() {
    // In two-player GT play only the host runs the end talk. The talk is also skipped when eTalk
    // is empty or the quest is already cleared.
    if(Singleton<CoopManager>.I.IsGTSingle2p && (Singleton<CoopManager>.I.RoomInfo.userLobby.hostUserId != Singleton<GlobalDataManager>.I.m_Player.info.id)) {
      return false;
    }

    if ( string.IsNullOrEmpty( CurrentStage.data.eTalk ) || Singleton<GlobalDataManager>.I.m_CurrentQuest.IsCleared) {
      return false;
    }

    return true;
  }

  private bool IsEndTalkValidWithoutClearCheck() {
    if(Singleton<CoopManager>.I.IsGTSingle2p && (Singleton<CoopManager>.I.RoomInfo.userLobby.hostUserId != Singleton<GlobalDataManager>.I.m_Player.info.id)) {
      return false;
    }

    // Identical to IsEndTalkValid except that it ignores whether the quest is already cleared.
    if (string.IsNullOrEmpty(CurrentStage.data.eTalk)) {
      return false;
    }

    return true;
  }



  /// <summary>
  /// ゲームオーバー
  /// </summary>
  public void Continue() {
    // Every call enters a fresh continue state, with no check on the current state.
    StateContext.SetState(new StageManagerStateContinue(this));
  }

  /// <summary>
  /// リスポーンさせる為の考慮を強くする為のメソッド
  /// </summary>
  public void ContinueWithReviveAblePlayer() {
    var nextState = new StageManagerStateContinue(this);

    // If no player can be revived, RevivePlayerSlotNo keeps the continue state's default.
    Player reviveAblePlayer = Singleton<CharacterManager>.I.GetReviveAblePlayer();
    if (null != reviveAblePlayer) {
      nextState.RevivePlayerSlotNo = reviveAblePlayer.PlayerSlotNo;
    }

    StateContext.SetState(nextState);
  }

  /// <summary>
  /// ステージイベントの発火判定を行い、発火状態であれば対応したActionを実行する
  /// </summary>
  public void OnStartEvent(StageEvent ev) {
    // Each public event hook maps to one attach trigger type and shares a single dispatcher.
    OnEventCheckAndCall( ev, StageData.Attach.Trigger.Create );
  }
  public void OnTouchEvent(StageEvent ev) {
    OnEventCheckAndCall( ev, StageData.Attach.Trigger.Touch );
  }
  public void OnAttackEvent(StageEvent ev) {
    OnEventCheckAndCall( ev, StageData.Attach.Trigger.Attack );
  }
  public void OnDestroyEvent(StageEvent ev) {
    OnEventCheckAndCall( ev, StageData.Attach.Trigger.Destroy );
  }

  private void OnEventCheckAndCall(StageEvent ev, StageData.Attach.Trigger check_trigger) {
    // Events are ignored while no Map is loaded.
    if (Map == null) {
      return;
    }

    // Every attach that matches both the event id and the trigger runs its action, so one event
    // can fire several actions.
    foreach (var attach in Map.Attachs) {
      if (attach.obj == ev.EventID && attach.trigger == check_trigger) {
        // actionId indexes Map.Actions directly, and the action's events are executed with the
        // event's GameObject as their context.
        var action = Map.Actions[attach.actionId];
        Map.orderingActionTable.OnExec(action.events, ev.gameObject);
      }
    }
  }

  public void DestroyEvent(StageEvent ev) {
    // An EventID of -1 skips the destroy-trigger dispatch, but the object is still destroyed.
    if (ev.EventID != -1) {
      Singleton<StageManager>.I.OnDestroyEvent(ev);
    }

    // ここで削除
    DestroyObject(ev);
  }

  public void DestroyObject(StageObject obj) {
    // The object leaves stageObjects first. Its GameObject is destroyed at frame end in play mode,
    // and immediately in the editor.
    stageObjects.Remove(obj);

    if(Application.isPlaying) {
      UnityEngine.Object.Destroy(obj.gameObject);
    }else{
      DestroyImmediate(obj.gameObject);
    }
  }

  public PlacementObject GetPlacementObject(int spawnId) {
    // A linear scan returns the first placement object with this objectId, or null if none has it.
    for (int i = 0; i < stageObjects.Count; ++i) {
      var so = stageObjects[i];
      if (so.stageObjectType != StageObject.StageObjectType.PlacementObject) {
        continue;
      }
      var po = so as PlacementObject;
      if (po.objectId == spawnId) {
        return po;
      }
    }
    return null;
  }
}
