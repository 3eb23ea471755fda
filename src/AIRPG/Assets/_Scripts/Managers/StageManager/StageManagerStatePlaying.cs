/*
 * Runs the in-play phase of a stage. On entry it sets the restart point and notes whether play
 * resumed from a continue. On start it enables player colliders, starts any characters not yet
 * started, shows pending help and opening dialogs, fires auto-start adventure skills and begins
 * this stage's frame log. Each Update feeds the frame log and hands off to the continue flow when
 * no user player is alive outside co-op; otherwise it periodically unloads unused assets and
 * advances or resets the quest countdown by quest mode, failing the mission when a time-attack
 * timer runs out. The two guard flags are set together by SetWaitCharacter and read through
 * IsThinkingValid and IsInputEnable.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// Stage場制御クラス：ゲーム中ステート
/// </summary>
public class StageManagerStatePlaying : StageManagerStateBase
{
    // 連続プレイで開始しているか
    private bool isPrevContinue;

    // AI思考中か(初回フレームにキャラクタが思考の処理をしないようにするガード用)
    private bool isAiThinking = true;

    // 入力の受付中か(初回フレームに入力を受け付けないようにするガード用)
    private bool isInputEnable = true;

    public StageManagerStatePlaying(StageManager sm) :
        base(sm)
    {
    }

    public override int GetID()
    {
        return (int)StageManager.StateID.Playing;
    }

    /// <summary>
    /// キャラクタの待機状態を設定する
    /// </summary>
    /// <param name="isEnable">本状態中の処理(思考・入力)を有効にするか</param>
    public void SetWaitCharacter(bool isEnable)
    {
        // Both guards take the inverse of isEnable: passing true clears isAiThinking and
        // isInputEnable, passing false sets both, so in this class the two always change together.
        isAiThinking = !isEnable;
        isInputEnable = !isEnable;
    }

    /// <summary>
    /// 思考(AI)は有効か
    /// </summary>
    /// <returns></returns>
    public bool IsThinkingValid()
    {
        // Returns the flag that SetWaitCharacter writes, so it stays true from construction until
        // SetWaitCharacter(true) is called.
        return isAiThinking;
    }

    /// <summary>
    /// ステート開始イベント
    /// </summary>
    /// <param name="prev_state"></param>
    public override void OnEnter(IState prev_state)
    {
        base.OnEnter(prev_state);

        // 復帰リセット地点の設定
        owner.RestartPoint = Vector3.up * 0.01f;
        // スタート位置の座標も加算
        bool result;
        // The restart point starts 0.01 above the origin and the start transform's position is
        // added when one is found, so a start at (2, 0, 5) gives (2, 0.01, 5); without a start
        // transform it stays at (0, 0.01, 0).
        Transform trans = owner.GetStartTransform(out result);
        if (trans != null)
        {
            owner.RestartPoint += trans.position;
        }

        // Only a continue state as the predecessor counts; Start reads this flag after OnEnter has
        // run.
        isPrevContinue = prev_state is StageManagerStateContinue;

        //-------------------------------------------------
        //協力プレイ
        if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
        {
            // Set only when a CoopManager exists and a co-op session is active; solo play leaves
            // the setting untouched.
            Singleton<CoopManager>.I.IsEnableSelfKick = true;    // 自爆
        }
    }

    /// <summary>
    /// ステート開始
    /// </summary>
    public override void Start()
    {
        Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(true);
        Singleton<InGameManager>.I.virtualStick.HideMoveCircleForced();

        // プレイ経過時間計測開始
        if (isPrevContinue == false)
        {
            // Skipped after a continue, so KeepTime runs only when play is entered fresh.
            owner.KeepTime();
        }

        var chars = Singleton<CharacterManager>.I.GetPlayers();

        // ModelStateにより、モデルのコリジョンは無効状態なので、ここで有効化している
        for (int i = 0; i < chars.Count; i++)
        {
            var c = chars[i];
            c.SetCollidersState(true);
        }

        // 味方ベストショット状態を解除する
        if (Singleton<CharacterManager>.I.myChara != null)
        {
            Singleton<CharacterManager>.I.myChara.OnEndStageChange();
        }

        // プレイヤーとユニットのセットアップ
        var characters = Singleton<CharacterManager>.I.characters;
        // The count is read once before the loop; null slots are skipped and IsStartUp keeps
        // StartUp from running twice for a character, for example when this state is entered again
        // after a continue.
        for (int i = Singleton<CharacterManager>.I.characters.Count, j = 0; j < i; j++)
        {
            if (characters[j] == null) continue;

            // すでにセットアップ済み
            if (characters[j].IsStartUp) continue;

            characters[j].StartUp();
        }

        // stageEvents
        if (owner.StageEventListener != null)
            owner.StageEventListener.gameObject.SetActive(true);

        //リボン
        if (Singleton<InGameManager>.I.IsInfinite == false)
        {
            // Help and opening dialogs are skipped entirely in infinite quests.
            QuestGenerateModel.Param generate = Singleton<InGameManager>.I.generate;
            // ステージ開始時のヘルプ画面の表示
            if (generate.help.Any())
            {
                for (int i = 0; i < generate.help.Count(); i++)
                {
                    //既に表示したヘルプは表示しないように制御する
                    QuestGenerateModel.StageHelpInfo info = generate.help[i];
                    // Only help entries for the current stage that are flagged for viewing and not
                    // yet opened qualify; the first match is shown, marked opened and the loop
                    // breaks, so each Start shows at most one help dialog and a later Start can
                    // show the next one.
                    if (Singleton<InGameManager>.I.currentStageId == info.stageId)
                    {
                        if (info.isViewHelp && info.isOpened == false)
                        {
                            Singleton<InGameManager>.I.ShowTextureDialog(info.AssetsPath(), info.title);
                            Singleton<InGameManager>.I.generate.help[i].isOpened = true;
                            break;
                        }
                    }
                }
            }

            // 開始時に表示するダイアログメッセージ
            if (generate.startingDialogs.Any() && !generate.isStartDialogOpened)
            {
                // All opening messages are shown in list order in one pass, and
                // isStartDialogOpened then blocks them on later Starts.
                foreach (string message in generate.startingDialogs)
                {
                    Singleton<InGameManager>.I.ShowMessageDialog(message);
                }
                generate.isStartDialogOpened = true;
            }
        }

        // 自動発動スキル
        if (Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.IsAdventureQuest)
        {
            // Every adventure button whose skill type is the auto-start aim skill is triggered as
            // play begins.
            for (int i = 0; i < Singleton<InGameManager>.I.InGameUI.ui_adventureButtons.Count; i++)
            {
                UI_AdventureSkillStatus status = Singleton<InGameManager>.I.InGameUI.ui_adventureButtons[i];
                if (status.IsEqualAdventureSkillType(Refer.AdventureSkill.AimToTargetAutoStart))
                {
                    UI_AdventureButton button = status as UI_AdventureButton;
                    button.PlayAdventureSkill();
                }
            }
        }

        // ステージ開始ステートに入ったタイミングでIsExistStageStartBGMフラグを参照して
        // 「ステージ開始BGMがステージ上に存在するか」のチェックをします。
        // ステートに入る前に参照してしまうと、セーブの関係等でタイミングが取れず
        // 正しくチェックできないため、ここでします。
        if (owner.CurrentStage != null && owner.CurrentStage.IsExistStageStartBGM)
        {
            owner.PlayBGM();
        }

        if (owner.CurrentStage != null)
        {
            // Starts this stage's frame log; Update feeds it each frame and the result state later
            // sums every stage's log into its timing report.
            owner.CurrentStage.fpsLog.Start(5);
        }
    }

    /// <summary>
    /// 更新
    /// </summary>
    /// <returns></returns>
    public override IState Update()
    {
        if (owner.CurrentStage != null)
        {
            // Frame logging runs before the early return below, so frames spent while handing off
            // to a continue are still counted.
            owner.CurrentStage.fpsLog.Update();
        }

        owner.UpdateEventTrigger(false);

        // 自分のキャラクターが全員倒れたらコンティニュー（StageManagerStateStageRetry と同じ判定。協力プレイは CoopManager.OnCoopCharacterDeath）
        if (!Singleton<CoopManager>.I.IsCoop && 0 >= Singleton<CharacterManager>.I.SearchAliveUserPlayers().Count)
        {
            // Control passes to the continue flow and the rest of the frame is skipped, so the
            // play timer and the countdown do not advance on this frame.
            owner.ContinueWithReviveAblePlayer();
            return this;
        }

        // playingTimer accumulates DeltaTime3D, the same scaled delta the countdowns below
        // subtract.
        Singleton<InGameManager>.I.playingTimer += Singleton<TimeManager>.I.DeltaTime3D;

        // とある間隔に応じて強制的に実行
        if (Singleton<InGameManager>.I.playingTimer > (Singleton<InGameManager>.I.lastForceUnloadTime + InGameManager.forceUnloadInterval))
        {
            // Unloads unused assets once per forceUnloadInterval of play time: with an interval of
            // 60 and the last unload at 120, the next happens on the first frame where
            // playingTimer passes 180, and the base then moves to that frame's timer.
            Resources.UnloadUnusedAssets();
            Singleton<InGameManager>.I.lastForceUnloadTime = Singleton<InGameManager>.I.playingTimer;
        }

        //--------------------------------------------------
        // イベント制限クエストは残り時間制クエストの場合を兼ねる
        //--------------------------------------------------
        QuestTypeEventController matchController = Singleton<InGameManager>.I.QuestTypeEventController;
        // When an event-limit controller exists but reports that time should not update, every
        // countdown branch is skipped, yet OnUpdateTime below is still called for it.
        if (matchController != null && !matchController.IsUpdateTime())
        {
            // 残り時間は更新しない
        }
        else if (Singleton<InGameManager>.I.IsTimeAttack)
        {
            // Example: 0.5 s left and a 0.7 s step give -0.2, which is clamped to 0; the display
            // then gets an end equal to playingTimer and the mission fails below.
            Singleton<InGameManager>.I.QuestGameRestTime -= Singleton<TimeManager>.I.DeltaTime3D;    // 倍速対応

            if (Singleton<InGameManager>.I.QuestGameRestTime <= 0)
            {
                Singleton<InGameManager>.I.QuestGameRestTime = 0.0f;
            }

            Singleton<InGameManager>.I.DrawRemainingTime(Singleton<InGameManager>.I.playingTimer, Singleton<InGameManager>.I.playingTimer + Singleton<InGameManager>.I.QuestGameRestTime);

            if (Singleton<InGameManager>.I.QuestGameRestTime <= 0)
            {
                // In co-op only the room owner fails the mission; other members return before
                // OnUpdateTime runs.
                if (Singleton<CoopManager>.I.IsCoop)
                {
                    if (Singleton<CoopManager>.I.IsRoomOwner())
                    {
                        Singleton<StageManager>.I.FailMission();
                    }
                    else
                    {
                        // ホスト以外は何もしない
                        return this;
                    }
                }
                else
                {
                    Singleton<StageManager>.I.FailMission();
                }
            }
        }
        else if (Singleton<InGameManager>.I.IsTowerAttack)
        {
            // Tower modes count down only when a time limit exists; without one the remaining time
            // is pinned at 0 and the display end equals playingTimer.
            if (Singleton<InGameManager>.I.HasTowerAttackTimeLimit)
            {
                Singleton<InGameManager>.I.QuestGameRestTime -= Singleton<TimeManager>.I.DeltaTime3D;

                // Reaching zero here only clamps the value; unlike time attack, this branch
                // triggers no failure.
                if (Singleton<InGameManager>.I.QuestGameRestTime <= 0)
                {
                    Singleton<InGameManager>.I.QuestGameRestTime = 0.0f;
                }

                Singleton<InGameManager>.I.DrawRemainingTime(Singleton<InGameManager>.I.playingTimer, Singleton<InGameManager>.I.playingTimer + Singleton<InGameManager>.I.QuestGameRestTime);
            }
            else
            {
                Singleton<InGameManager>.I.QuestGameRestTime = 0.0f;
                Singleton<InGameManager>.I.DrawRemainingTime(Singleton<InGameManager>.I.playingTimer, Singleton<InGameManager>.I.playingTimer + Singleton<InGameManager>.I.QuestGameRestTime);
            }
        }
        else if (Singleton<InGameManager>.I.IsTowerTimeAttack)
        {
            // Same countdown handling as the tower attack branch.
            if (Singleton<InGameManager>.I.HasTowerAttackTimeLimit)
            {
                Singleton<InGameManager>.I.QuestGameRestTime -= Singleton<TimeManager>.I.DeltaTime3D;

                if (Singleton<InGameManager>.I.QuestGameRestTime <= 0)
                {
                    Singleton<InGameManager>.I.QuestGameRestTime = 0.0f;
                }

                Singleton<InGameManager>.I.DrawRemainingTime(Singleton<InGameManager>.I.playingTimer, Singleton<InGameManager>.I.playingTimer + Singleton<InGameManager>.I.QuestGameRestTime);
            }
            else
            {
                Singleton<InGameManager>.I.QuestGameRestTime = 0.0f;
                Singleton<InGameManager>.I.DrawRemainingTime(Singleton<InGameManager>.I.playingTimer, Singleton<InGameManager>.I.playingTimer + Singleton<InGameManager>.I.QuestGameRestTime);
            }
        }
        else if (Singleton<InGameManager>.I.IsRacing == true)
        {
            if (Singleton<InGameManager>.I.HasRacingTimeLimit == true)
            {
                // The racing countdown is held while RacingStartSignalWait is true, but the
                // display is still refreshed each frame.
                if (Singleton<InGameManager>.I.RacingStartSignalWait == false)
                {
                    Singleton<InGameManager>.I.QuestGameRestTime -= Singleton<TimeManager>.I.DeltaTime3D;
                }

                if (Singleton<InGameManager>.I.QuestGameRestTime <= 0)
                {
                    Singleton<InGameManager>.I.QuestGameRestTime = 0.0f;
                }

                Singleton<InGameManager>.I.DrawRemainingTime(Singleton<InGameManager>.I.playingTimer, Singleton<InGameManager>.I.playingTimer + Singleton<InGameManager>.I.QuestGameRestTime);
            }
            else
            {
                Singleton<InGameManager>.I.QuestGameRestTime = 0.0f;
                Singleton<InGameManager>.I.DrawRemainingTime(Singleton<InGameManager>.I.playingTimer, Singleton<InGameManager>.I.playingTimer + Singleton<InGameManager>.I.QuestGameRestTime);
            }
        }
        else if (Singleton<InGameManager>.I.IsInfinite || Singleton<InGameManager>.I.IsEventTower)
        {
            // Infinite and event tower quests have no countdown, so the remaining time is kept at
            // 0.
            Singleton<InGameManager>.I.QuestGameRestTime = 0.0f;
            Singleton<InGameManager>.I.DrawRemainingTime(Singleton<InGameManager>.I.playingTimer, Singleton<InGameManager>.I.playingTimer + Singleton<InGameManager>.I.QuestGameRestTime);
        }
        if (matchController != null)
        {
            // Runs for any existing controller whichever branch above ran, except when a non-owner
            // co-op member returned early.
            matchController.OnUpdateTime();
        }
        return this;
    }

    /// <summary>
    /// 入力受付の可否
    /// </summary>
    /// <returns></returns>
    public override bool IsInputEnable()
    {
        return isInputEnable;
    }

    /// <summary>
    /// ステート終了
    /// </summary>
    /// <param name="next_state"></param>
    public override void OnExit(IState next_state)
    {
        base.OnExit(next_state);

        if (owner != null)
        {
            // Pending BGM requests are cleared on exit so they do not carry into the next state.
            owner.ResetBGMRequests();
        }

        if (Singleton<CharacterManager>.IsValid())
        {
            Player player = Singleton<CharacterManager>.I.myChara as Player;
            // Snipe mode is ended only when the own character is a Player currently in it.
            if (player != null && player.IsSnipeMode())
            {
                player.EndSnipeMode();
            }
        }
    }
}
