/*
 * Runs the battle scene's per-frame upkeep and the switching of the operated player for the shared
 * InGameManager singleton. The Update* methods tick timers on TimeManager's 3D delta. They drive
 * the chain logo fade, queued dialogs that pause time outside co-op, party heal and SP ticks,
 * delayed sub-bullets, the rule timer and a rotation of auto support skills. CreateInGameUI must
 * run before any method that reads InGameUI without a null check, such as UpdateItemIcon or
 * SetupPlayersUI. A player switch goes from AppearPlayer, through an optional return of the
 * summoned player, to the AppearPlayerImpl coroutine. IsAppearing on the incoming player blocks a
 * second switch meanwhile. Summon placement is checked with physics raycasts against stage and
 * monster layers, falling back to the owner's position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class InGameManager : Singleton<InGameManager>
{
    /// <summary>
    /// Builds the quick time event manager only when the generate settings enable it, and only
    /// once, parenting it under this GameObject so later calls find the field already set.
    /// </summary>
    private void CreateQuickTimeEventManager()
    {
        if (generate.IsQuickTimeEvent())
        {
            if (quickTimeEventManager == null)
            {
                quickTimeEventManager = (Instantiate(Resources.Load("Common/Prefabs/QuickTimeEventManager")) as GameObject).GetComponent<QuickTimeEventManager>();
                quickTimeEventManager.transform.parent = gameObject.transform;
            }
        }
    }

    /// <summary>
    /// Fades the chain logo while a chain is live. Alpha is chainTimer / 5, which matches the 5
    /// that CountUpChain sets, so the logo goes from opaque to clear over five seconds; after 2 s
    /// the timer is 3 and alpha is 0.6.
    /// </summary>
    private void UpdateChain()
    {
        if (ChainCount <= 0)
            return;

        if (InGameUI == null)
            return;

        if (InGameUI.chainLogo == null)
            return;

        // The colour uses the timer before this frame's decrement, so the last visible frame still
        // has a small positive alpha.
        InGameUI.chainLogo.SetColor(new Color(1f, 1f, 0f, chainTimer / 5f), Color.white);

        chainTimer -= Singleton<TimeManager>.I.DeltaTime3D;

        if (chainTimer <= 0f)
        {
            // Going to -1 rather than 0 means the next CountUpChain yields 0, which the ChainCount
            // <= 0 guard ignores, so fading and expiry only resume once a chain reaches 1.
            ChainCount = -1;
            InGameUI.chainLogo.SetupNumber(ChainCount);
        }
    }

    /// <summary>
    /// Pushes the current result totals to the counter icons as end values. The item icon shows the
    /// sum of five id lists, e.g. 2 items, 1 card and 1 weapon show 4.
    /// </summary>
    private void UpdateItemIcon()
    {
        InGameUI.goldIcon.SetEndValue((int)result.gold);
        InGameUI.soulIcon.SetEndValue((int)result.soul);
        InGameUI.itemIcon.SetEndValue(result.itemIds.Count + result.cardIds.Count + result.ornamentIds.Count + result.weaponIds.Count + result.passiveItemIds.Count);
    }

    /// <summary>
    /// Single-player only. Shows the advice button once the advice is ready, then resets the advice
    /// and hides the button again 10 seconds after iconShowLastTime.
    /// </summary>
    private void UpdateShowMonsterAdvice()
    {
        if (IsCoop())
            return;

        if (monsterAdvice.IsShowReady())
        {
            if (!InGameUI.monsterAdviceButton.activeSelf)
            {
                InGameUI.ShowMonsterAdviceButton(true);
            }

            // This expiry uses Unity's Time.time, not the TimeManager 3D delta used by the other
            // timers in this class.
            if ((monsterAdvice.iconShowLastTime + 10) <= Time.time)
            {
                monsterAdvice.Reset();
                InGameUI.ShowMonsterAdviceButton(false);
            }
        }
    }

    /// <summary>
    /// 表示待ちのダイアログを表示する。
    /// </summary>
    private void UpdateShowDialog()
    {
        // Guards run in order: another common dialog is open, one of this queue's dialogs is
        // already open, or nothing is queued. Any of these defers the work to a later frame.
        if (Singleton<UIManager>.I.CommonUI.IsOpenDialog())
            return;

        if (isShowDialogOpened || isShowTextureDialogOpened)
            return;

        if (showDialogMessages.Count == 0 && showTextureDialogAssetPassList.Count == 0)
            return;

        // A pending character message waits until any cross-fade ends. Then it releases the
        // playing state's wait-for-character flag, keeps the stage time and shows the virtual
        // stick again, all before any dialog opens.
        if (isWaitCharacterMessageDialog)
        {
            if (Singleton<TransitionManager>.IsValid() && Singleton<TransitionManager>.I.IsCrossFading)
            {
                return;
            }
            else
            {
                if (Singleton<StageManager>.IsValid())
                {
                    StageManagerStatePlaying play = Singleton<StageManager>.I.StateContext.CurrentState as StageManagerStatePlaying;
                    if (play != null)
                    {
                        play.SetWaitCharacter(false);
                    }
                    Singleton<StageManager>.I.KeepTime();
                }
                Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(true);
                isWaitCharacterMessageDialog = false;
            }
        }

        // Outside co-op the game time is frozen for as long as the dialog is up; in co-op the
        // world keeps running.
        if (!IsCoop())
            Singleton<TimeManager>.I.StopTimeScale();


        // Texture dialogs take priority over text messages when both are queued. The stick is
        // hidden and the remaining-time display is hidden with -1.
        if (showTextureDialogAssetPassList.Count > 0)
        {
            virtualStick.SetVirtualStickDisp(false);
            virtualStick.HideMoveCircleForced();
            InGameUI.DrawRemainingTime(-1f, false);
            UI_TextureDialog questHelpDialog = UI_Util.CreateUI<UI_TextureDialog>(Singleton<UIManager>.I.SystemGUICamera.transform);
            // On close the queued texture list is cleared and the dialog object destroyed, so the
            // whole list is shown in one dialog rather than one entry per open.
            questHelpDialog.Open(showTextureDialogAssetPassList, () =>
            {
                ClearTextureDialog();
                Destroy(questHelpDialog.gameObject);
            }, null);
            if (!string.IsNullOrEmpty(showTextureDialogTitle))
            {
                questHelpDialog.SetCaption(showTextureDialogTitle, UI_TextureDialog.CaptionBgType.Default);
            }
            isShowTextureDialogOpened = true;
        }
        else if (showDialogMessages.Count > 0)
        {
            // Text messages are shown one per dialog from the head of the queue. Closing removes
            // that head and clears the open flag, so the next frame shows the next message.
            Singleton<UIManager>.I.CommonUI.OpenDialog(
                Dialog.Type.OK, showDialogMessages[0],
                delegate(Dialog.Result r)
                {
                    // Resumes time from the stop made above. The co-op check runs again here, at
                    // close time.
                    if (!IsCoop())
                        Singleton<TimeManager>.I.ResetTimeScaleFromStop();

                    // The count check keeps RemoveAt from throwing if the queue was emptied while
                    // the dialog was open.
                    if (0 < showDialogMessages.Count)
                    {
                        showDialogMessages.RemoveAt(0);
                    }

                    isShowDialogOpened = false;
                });
            isShowDialogOpened = true;
        }
    }

    /// <summary>
    /// クエストイベント用ダイアログ表示用
    /// </summary>
    private void UpdateShowDialogEvent()
    {
        // Same queue-and-flag pattern as UpdateShowDialog, but for quest event messages, with its
        // own list, flags and the event dialog channel of CommonUI.
        if (Singleton<UIManager>.I.CommonUI.IsOpenDialogEvent())
            return;

        if (isShowDialogOpenedEvent || 0 >= showDialogMessagesEvent.Count)
            return;

        if (isWaitCharacterMessageDialogEvent)
        {
            if (Singleton<TransitionManager>.IsValid() && Singleton<TransitionManager>.I.IsCrossFading)
            {
                return;
            }
            else
            {
                if (Singleton<StageManager>.IsValid())
                {
                    StageManagerStatePlaying play = Singleton<StageManager>.I.StateContext.CurrentState as StageManagerStatePlaying;
                    if (play != null)
                    {
                        play.SetWaitCharacter(false);
                    }
                    Singleton<StageManager>.I.KeepTime();
                }
                Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(true);
                isWaitCharacterMessageDialogEvent = false;
            }
        }

        // The open flag is set before the dialog opens, so a callback that fires at once still
        // leaves the flag cleared afterwards.
        isShowDialogOpenedEvent = true;

        // The co-op decision is captured once in a local, so the close callback resumes time only
        // if this call stopped it.
        bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
        if (!isCoop)
            Singleton<TimeManager>.I.StopTimeScale();

        Singleton<UIManager>.I.CommonUI.OpenDialogEvent(
            Dialog.Type.OK, showDialogMessagesEvent[0],
            delegate(Dialog.Result r)
            {
                if (!isCoop)
                    Singleton<TimeManager>.I.ResetTimeScaleFromStop();

                if (0 < showDialogMessagesEvent.Count)
                {
                    showDialogMessagesEvent.RemoveAt(0);
                }

                isShowDialogOpenedEvent = false;
            });
    }

    /// <summary>
    /// Adds one to the chain, shows the number and restarts the five-second fade. It also raises
    /// the result's best chain, e.g. MaxChainNum 3 becomes 4 when the chain reaches 4. Does nothing
    /// until the chain logo exists.
    /// </summary>
    public void CountUpChain()
    {
        if (InGameUI == null)
            return;

        if (InGameUI.chainLogo == null)
            return;

        ChainCount++;
        InGameUI.chainLogo.SetupNumber(ChainCount);
        chainTimer = 5;

        if (ChainCount > (int)Singleton<InGameManager>.I.result.MaxChainNum)
            Singleton<InGameManager>.I.result.MaxChainNum = ChainCount;
    }

    /// <summary>
    /// 味方のステータスを更新する
    /// </summary>
    public void UpdateCharacterStatus()
    {
        //プレイヤーのパーティー軽減回復
        foreach (Character tmp in Singleton<CharacterManager>.I.characters)
        {
            if (tmp != null)
            {
                // Each status is fetched and cast with as, so a character without the status, or
                // with a different status type under that key, is skipped.
                CharacterStatusPartyRegen partyRegen = tmp.GetStatus(Refer.Status.PartyRegen) as CharacterStatusPartyRegen;
                if (partyRegen != null)
                {
                    partyRegen.UpdatePartyRegen();
                }

                CharacterStatusSpPartyRegen spPartyRegen = tmp.GetStatus(Refer.Status.PartySPRegen) as CharacterStatusSpPartyRegen;
                if (spPartyRegen != null)
                {
                    spPartyRegen.UpdatePartyRegen();
                }

                CharacterStatusOrchestraBuff orchestraBuff = tmp.GetStatus(Refer.Status.OrchestraBuff) as CharacterStatusOrchestraBuff;
                if (orchestraBuff != null)
                {
                    orchestraBuff.UpdateAlways();
                }
            }
        }
    }

    /// <summary>
    /// 味方全体の回復更新
    /// </summary>
    private void UpdateRegenStatus()
    {
        // Runs only while a party heal has time left. Elapsed time accumulates, and the while loop
        // pays out every whole interval covered, so a long frame can heal more than once: interval
        // 1, timer 0.7, delta 1.5 gives 2.2, two heals and 0.2 carried over.
        if (RegenRestTime > 0.0f)
        {
            RegenRestTime -= Singleton<TimeManager>.I.DeltaTime3D;

            RegenTimer += Singleton<TimeManager>.I.DeltaTime3D;
            while (RegenTimer >= RegenSpaceTimer)
            {
                if (Singleton<CharacterManager>.I.myChara != null && RegenHeal != null)
                {
                    // Only the locally operated character receives the heal.
                    Singleton<CharacterManager>.I.myChara.RegenHeal(RegenHeal);
                }
                RegenTimer -= RegenSpaceTimer;
            }

            // When the duration runs out the heal payload is dropped, but RegenTimer keeps its
            // remainder.
            if (RegenRestTime <= 0.0f)
            {
                RegenHeal = null;
            }
        }
    }

    /// <summary>
    /// 味方全体のSP回復更新
    /// </summary>
    private void UpdateSpRegenStatus()
    {
        // SP counterpart of UpdateRegenStatus, with its own duration, accumulator, interval and
        // payload. A long frame can likewise grant several ticks.
        if (SpRegenRestTime > 0.0f)
        {
            SpRegenRestTime -= Singleton<TimeManager>.I.DeltaTime3D;

            SpRegenTimer += Singleton<TimeManager>.I.DeltaTime3D;
            while (SpRegenTimer >= SpRegenSpaceTimer)
            {
                if (Singleton<CharacterManager>.I.myChara != null && SpRegenHeal != null)
                {
                    Singleton<CharacterManager>.I.myChara.SpRegenHeal(SpRegenHeal);
                }
                SpRegenTimer -= SpRegenSpaceTimer;
            }

            if (SpRegenRestTime <= 0.0f)
            {
                SpRegenHeal = null;
            }
        }
    }

    private void UpdateSubBullet()
    {
        // Each pending sub-bullet counts down and fires at most once per frame, then waits a full
        // Interval again, even if the delta overshot.
        foreach (var info in subBulletInfos)
        {
            info.waitTime -= Singleton<TimeManager>.I.DeltaTime3D;
            if (0 >= info.waitTime)
            {
                ShootSubBullet(info);
                info.shootCount++;
                info.waitTime = info.bulletInfo.Interval;
            }
        }

        // Finished entries are removed after the loop, because removing inside the foreach would
        // invalidate the enumerator. An entry with Count 3 is dropped once it has fired three
        // times.
        subBulletInfos.RemoveAll(o => o.bulletInfo.Count <= o.shootCount);
    }

    private void UpdateRuleStatus()
    {
        // The rule timer only advances while the stage is in its playing state, so it is frozen
        // during other stage states.
        if (!Singleton<StageManager>.IsValid())
            return;
        if (Singleton<StageManager>.I.StateContext == null || Singleton<StageManager>.I.StateContext.CurrentState == null)
            return;
        if (!(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying))
            return;

        // ルールの時間を減らす
        if (RuleRestTime > 0.0f)
        {
            RuleRestTime -= Singleton<TimeManager>.I.DeltaTime3D;

            // Runs only on the frame the time crosses zero, because RuleRestTime stays at or below
            // zero afterwards. OnTimeupRule decides whether the rule is then removed from every
            // player.
            if (RuleRestTime <= 0.0f && OnTimeupRule())
            {
                RemoveRuleForceAllPlayer();
            }
        }
    }

    /// <summary>
    /// 自動サポートスキル更新処理
    /// </summary>
    private void UpdateAutoSupportSkill()
    {
        // Works only while the stage state ID is 3. Every listed player's recast time ticks each
        // frame, but starting a skill is checked only once per AUTO_SUPPORT_CHECK_INTERVAL.
        if (HasAutoSupportPlayers == null)
            return;

        if (Singleton<StageManager>.IsValid()
            && Singleton<StageManager>.I.StateContext != null
            && Singleton<StageManager>.I.StateContext.CurrentState != null
            && Singleton<StageManager>.I.StateContext.CurrentState.GetID() == 3)
        {
            for (int i = 0; i < HasAutoSupportPlayers.Count; i++)
            {
                var player = HasAutoSupportPlayers[i];

                if (player != null)
                {
                    player.AutoSupport.UpdateRecastTime();
                }
            }

            m_autoSupportValidateCheckTimer -= Singleton<TimeManager>.I.DeltaTime3D;

            if (m_autoSupportValidateCheckTimer < 0.0f)
            {
                for (int i = 0; i < HasAutoSupportPlayers.Count; i++)
                {
                    var player = HasAutoSupportPlayers[i];
                    if (player != null)
                    {
                        // The first eligible player whose party has no active auto support starts
                        // a skill. The break limits each check to one start, so players take turns
                        // over successive intervals.
                        if (player.AutoSupport.IsEnablePlaySkill() && !IsSamePartyAutoSupportActive(player))
                        {
                            //プレイヤー毎に順番に使用していく
                            player.AutoSupport.StartSkill();
                            break;
                        }
                    }
                }

                // The interval restarts whether or not any skill was started.
                m_autoSupportValidateCheckTimer = AUTO_SUPPORT_CHECK_INTERVAL;
            }
        }
    }

    /// <summary>
    /// In 2-player co-op only the player's own side is checked: buddies against buddyMembers,
    /// others against partyMembers. Outside it, every non-null entry of players counts as one
    /// party.
    /// </summary>
    private bool IsSamePartyAutoSupportActive(Player player)
    {
        //すでに同じパーティの誰かが自動サポートスキルを使用しているかチェック
        if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop2p)
        {
            if (player.isBuddyMember)
            {
                for (int j = 0; j < buddyMembers.Count; j++)
                {
                    Player p = buddyMembers[j];
                    if (p.IsAutoSupportSkillActive)
                    {
                        return true;
                    }
                }
            }
            else
            {
                for (int j = 0; j < partyMembers.Count; j++)
                {
                    Player p = partyMembers[j];
                    if (p.IsAutoSupportSkillActive)
                    {
                        return true;
                    }
                }
            }
        }
        else
        {
            for (int j = 0; j < players.Length; j++)
            {
                Player p = players[j];
                if (p != null && p.IsAutoSupportSkillActive)
                {
                    return true;
                }
            }
        }
        return false;
    }

    private void UpdateHelperMonster()
    {
        if (IsHelperMonsterValid)
        {
            m_HelperMonsterController.Update();
        }
    }

    /// <summary>
    /// Instantiates the in-game UI prefab under the UI root. Scale is reset to one after parenting
    /// because reparenting keeps world scale and can leave an odd local scale.
    /// </summary>
    public void CreateInGameUI()
    {
        GameObject uiInGameObj = null;
        uiInGameObj = Instantiate(Resources.Load("UI/Prefabs/UI_InGame")) as GameObject;
        uiInGameObj.transform.parent = Singleton<UIManager>.I.UIParent.transform;
        uiInGameObj.transform.localScale = Vector3.one;

        // The virtual stick comes from the common UI, not from the prefab just created.
        virtualStick = Singleton<UIManager>.I.CommonUI.GetComponentInChildren<VirtualStick>();

        cutin = uiInGameObj.GetComponentInChildren<CutIn>();

        InGameUI = uiInGameObj.GetComponent<UI_InGame>();

        InGameUI.SetupPlayerInfos();
        InGameUI.ResetPosition();
    }

    /// <summary>
    /// Adds a base QuestTypeEventController on a new child object and stores it in the field.
    /// </summary>
    public void CreateQuestTypeEventListener()
    {
        GameObject controller = new GameObject("QuestTypeEventController");
        controller.transform.parent = transform;

        questTypeEventController = controller.AddComponent<QuestTypeEventController>();
    }

    /// <summary>
    /// Picks the concrete controller class for the quest game type and returns it without storing
    /// it. When no type maps, null is returned and the empty child object stays under this manager.
    /// </summary>
    public QuestTypeEventController CreateQuestTypeEventListener(Refer.QuestGameType type)
    {
        GameObject controller = new GameObject("QuestTypeEventController");
        controller.transform.parent = transform;

        Type questControllerType = QuestTypeEventController.GetQuestControllerType(type);
        if (questControllerType != null)
        {
            return controller.AddComponent(questControllerType) as QuestTypeEventController;
        }

        return null;
    }

    /// <summary>
    /// Binds players to the UI slots first, then lays out the slot transforms around the UI slot of
    /// the currently operated character.
    /// </summary>
    public void SetupPlayersUI()
    {
        SetupPlayerSlot();
        InGameUI.SetupTransforms(InGameUI.GetUISlotNo(CurrentCharacterSlotNo));
    }

    public void CreateAllPlayableMode()
    {
        // Any previous all-playable controller component is destroyed and replaced, so only one is
        // active at a time.
        List<UnitModel.Param> playableUnits = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;
        if (IsAllPlayableMode())
        {
            if (m_allPlayableController != null)
            {
                UnityEngine.Object.Destroy(m_allPlayableController);
                m_allPlayableController = null;
            }
            m_allPlayableController = base.gameObject.AddComponent<AllPlayableController>();

            //開始地点で足場を探索する
            if (!Singleton<StageManager>.IsValid())
            {
                // Without a stage manager the new controller stays on the object but is never
                // given its players.
                return;
            }
            bool sema;
            Transform startTrans = Singleton<StageManager>.I.GetStartTransform(out sema);
            // Players are set up from the current deck's hand units at the stage start transform.
            // The out flag from GetStartTransform is not used here.
            m_allPlayableController.SetupPlayers(playableUnits, players, startTrans);
        }
    }

    private void SetupPlayerSlot()
    {
        // In 2-player co-op, UI slots take partyMembers in order and spare slots are cleared with
        // null. The helper panel gets the first buddy, if any.
        if (Singleton<CoopManager>.I.IsCoop2p)
        {
            for (int i = 0; i < InGameUI.playerInfos.Length; ++i)
            {
                if (partyMembers.Count > i)
                {
                    InGameUI.playerInfos[i].AttachPlayer(partyMembers[i]);
                }
                else
                {
                    InGameUI.playerInfos[i].AttachPlayer(null);
                }
            }

            if (buddyMembers.Count > 0)
            {
                InGameUI.uiInGameHelper.AttachPlayer(buddyMembers[0]);
            }
        }
        else
        {
            // Otherwise the slots map straight to players by index and the helper panel reads
            // players[4], so players must reach index 4 and cover every UI slot.
            for (int i = 0; i < InGameUI.playerInfos.Length; ++i)
            {
                InGameUI.playerInfos[i].AttachPlayer(players[i]);
            }
            InGameUI.uiInGameHelper.AttachPlayer(players[4]);
        }
    }

    /// <summary>
    /// プレイヤー全員の内、誰かが出現してるか調べる。
    /// </summary>
    /// <returns>出現してる場合はtrue</returns>
    public bool IsPlayersAppearing()
    {
        // Acts as the lock for switching and summoning: while any player is still in its appear
        // sequence, new requests are ignored.
        foreach (Player p in players)
        {
            if (p == null)
                continue;

            if (p.IsAppearing)
                return true;
        }

        return false;
    }

    private void InnerAppearPlayer(int pushedCharacterSlotNo, AppearPlayerInfo info)
    {
        // The player in the requested slot gets OnOptionalAppear only while the outgoing character
        // is alive. The outgoing character's stamps are closed before the switch coroutine starts.
        Player current = players[CurrentCharacterSlotNo];
        if (!current.IsDead())
        {
            Player past = players[pushedCharacterSlotNo];
            past.OnOptionalAppear();
        }

        if (Singleton<StampManager>.IsValid())
        {
            Singleton<StampManager>.I.CloseStampByPlayer(current);
        }

        StartCoroutine(AppearPlayerImpl(pushedCharacterSlotNo, info));
    }

    /// <summary>
    /// プレイヤー操作を切り替える。
    /// </summary>
    /// <param name="pushedCharacterSlotNo">入力されたメインプレイヤーのインデックス</param>
    public void AppearPlayer(int pushedCharacterSlotNo, AppearPlayerInfo info = null)
    {
        // A switch requested while a summoned player is out waits until that player has been
        // returned, then continues in the callback.
        if (IsPlayersAppearing())
            return;

        if (Singleton<CharacterManager>.I.SummonPlayer != null)
        {
            ReturnSummonPlayer(Singleton<CharacterManager>.I.SummonPlayer as Player,
                delegate
                {
                    InnerAppearPlayer(pushedCharacterSlotNo, info);
                });
        }
        else
        {
            InnerAppearPlayer(pushedCharacterSlotNo, info);
        }
    }

    public Player GetNextAppearPlayer(int pushedCharacterSlotNo)
    {
        return players[pushedCharacterSlotNo];
    }

    private IEnumerator AppearPlayerImpl(int pushedCharacterSlotNo, AppearPlayerInfo info)
    {
        // Locks the target's UI slot against another change and marks the player as appearing,
        // which also engages the IsPlayersAppearing lock.
        int slotNo = InGameUI.GetUISlotNo(pushedCharacterSlotNo);
        InGameUI.playerInfos[slotNo].IsPlayerChangeable = false;

        Player nextPlayer = GetNextAppearPlayer(pushedCharacterSlotNo);

        nextPlayer.IsAppearing = true;
        nextPlayer.PushVelocity = Vector3.zero;
        InGameUI.PlayAppearMyChara(nextPlayer, 0.5f);

        //キャラチェンジスペシャル挙動を実施したか
        bool canCharaChangeSpecialBehavior = true;
        //キャラチェンジを実施したことの通知
        if (onCharaChange != null)
        {
            // A listener returning false turns off the baton touch flag, so the special baton
            // behaviour is skipped for this switch.
            canCharaChangeSpecialBehavior = onCharaChange.Invoke(Singleton<CharacterManager>.I.myChara as Player, nextPlayer);
        }

        //キャラチェンジ特殊処理後にバトンタッチフラグをONに戻してAppearステートを実施する
        if (!canCharaChangeSpecialBehavior)
        {
            //バトンタッチフラグをOFFにして特殊処理を実施しないようにする。
            nextPlayer.IsBatonTouchSkillActive = false;
        }

        //リングのアニメーションを待つ
        //バトンタッチ中はポーズが解除されてしまわないように待ち時間を0.5秒に設定する（一旦は時間で実装する。かつリングとのタイミングが合わないが、妥協）
        float waitTime = nextPlayer.IsBatonTouchSkillActive == false ? 0.25f : 0.5f;

        // Baton touch waits 0.5 s and tints the ambient skill colour; a plain switch waits 0.25 s
        // for the ring animation.
        if (nextPlayer.IsBatonTouchSkillActive && Singleton<StageManager>.IsValid())
        {
            Singleton<StageManager>.I.ChangeAmbientSkillColor(0.5f);

        }

        yield return new WaitForSeconds(waitTime);

        // The slot number changes only after the wait, so during the wait the outgoing character
        // is still current.
        Singleton<InGameManager>.I.CurrentCharacterSlotNo = pushedCharacterSlotNo;

        if (Singleton<CharacterManager>.I.myChara != nextPlayer)
        {
            Character oldPlayer = Singleton<CharacterManager>.I.myChara;

            //AI時は元のキャラのステータスを削除する
            if (IsAllPlayableModeAI())
            {
                foreach (var ruleStatus in CharacterStatusPlaceEffect.DerivationType)
                {
                    CharacterStatusPlaceEffect status = oldPlayer.GetStatus(ruleStatus) as CharacterStatusPlaceEffect;
                    if (null != status)
                    {
                        status.CallOnDisable();
                        status.CleanupScreenEffect();
                    }
                }
            }

            //ステータスを矯正
            ClonePlayerStatus(oldPlayer as Player, nextPlayer);

            // Control moves to the new character before its appear motion plays, so code run by
            // the completion callbacks already sees it as myChara.
            Singleton<CharacterManager>.I.myChara = nextPlayer;

            // A character already active and not in an auto support skill finishes the switch at
            // once, without repositioning.
            if (nextPlayer.gameObject.activeInHierarchy && !nextPlayer.IsAutoSupportSkillActive)
            {
                nextPlayer.OnCompleteCharaChangeApper(oldPlayer, true, true);
            }
            else
            {
                //バトンタッチスキル使用中だったら強制的に終了し、スーパーアーマを切る
                if (nextPlayer.IsAutoSupportSkillActive)
                {
                    // An auto support skill in progress is cut off and the character idled before
                    // it takes over.
                    nextPlayer.AutoSupport.IsSkillActive = false;
                    nextPlayer.Idle();
                }

                if (IsAllPlayableMode() && m_allPlayableController != null)
                {
                    m_allPlayableController.StartAppearPlayer(nextPlayer);
                }
                else
                {
                    // Outside the all-playable controller, the newcomer appears at the position
                    // the outgoing character gives for the next player.
                    nextPlayer.myTransform.position = oldPlayer.GetNextPlayerAppearPosition();
                }

                nextPlayer.gameObject.SetActive(true);
                // The incoming character's AI controller is destroyed because the player now
                // drives it directly.
                GameObject.Destroy(nextPlayer.controller);

                // バトンタッチで再開待ちのモーションを再生させない。
                nextPlayer.animation.Stop(nextPlayer.unit.GetChangeReturnMotion(nextPlayer.CurrentWeaponSubType, CardModel.Param.JobStyleScene.InGame));

                // A dead incoming character finishes the switch first, after the myChara swap,
                // then plays its death motion instead of an appear action.
                if (nextPlayer.IsDead())
                {
                    //復活スキルでやる気スキル発動させないために myChara 差し替え後にスキル終了処理行う
                    nextPlayer.OnCompleteCharaChangeApper(oldPlayer, false, false);
                    nextPlayer.PlayMotionDie();
                }
                else
                {
                    if (nextPlayer.IsBatonTouchSkillActive)
                    {
                        //バトンタッチモーションスキップしてすぐにactionに移す
                        nextPlayer.OnCompleteCharaChangeApper(oldPlayer, false, false);
                    }
                    else
                    {
                        // The normal path plays the unit's change-appear action and finishes the
                        // switch only when that action completes, passing whether the special
                        // behaviour is allowed.
                        var state = nextPlayer.PlayActionPath(
                            nextPlayer.unit.GetChangeAppearActionName(nextPlayer.CurrentWeaponSubType, CardModel.Param.JobStyleScene.InGame),
                            Character.ActingActionMode.Normal,
                            false,
                            null,
                            true
                        );
                        state.onCompleteAction = () =>
                        {
                            nextPlayer.OnCompleteCharaChangeApper(oldPlayer, true, canCharaChangeSpecialBehavior);
                        };
                        state.ApplyFirstMotion();
                    }
                }
            }

        }
        else
        {
            // Picking the character already in control just reactivates it, drops its controller
            // and completes with no previous character.
            nextPlayer.gameObject.SetActive(true);
            GameObject.Destroy(nextPlayer.controller);
            nextPlayer.OnCompleteCharaChangeApper(null, true, true);
        }

        Player appearedPlayer = Singleton<CharacterManager>.I.myChara as Player;

        if (appearedPlayer != null)
        {
            if (info != null && info.IsNoDamage)
            {
                appearedPlayer.SetNoDamage(info.NoDamageTimer);
            }

            //終了処理で落ちないようにリーダーを決めておく
            if (IsAllPlayableModeAI())
            {
                // In AI mode every other friend that still has a controller is pointed at the new
                // leader.
                for (int i = 0; i < friends.Count; i++)
                {
                    Character friend = friends[i];
                    if (friend != appearedPlayer && friend.controller != null)
                    {
                        friend.controller.SetLeaderCharacter(appearedPlayer);
                    }
                }
                //AI時はキャラのステータスを追加する
                foreach (var ruleStatus in CharacterStatusPlaceEffect.DerivationType)
                {
                    CharacterStatusPlaceEffect status = appearedPlayer.GetStatus(ruleStatus) as CharacterStatusPlaceEffect;
                    if (null != status)
                    {
                        status.CallOnEnable();
                    }
                }
            }

            if (IsHelperMonsterValid)
            {
                m_HelperMonsterController.OnChangeCurrentOperatedPlayer(appearedPlayer);
            }

            appearedPlayer.OnAppear();
        }
    }

    /// <summary>
    /// Moves the IgnoreAttack effect from the outgoing to the incoming player, but only when
    /// CanReturn() is true. A missing player on either side does nothing.
    /// </summary>
    private void ClonePlayerStatus(Player player, Player nextPlayer)
    {
        if (player == null || nextPlayer == null)
        {
            return;
        }

        if (CanReturn())
        {
            player.GetAttackEffect(Refer.Status.IgnoreAttack).ChangeCharacter(nextPlayer);
        }

        return;
    }

    // スイッチ表示切替
    public void ChangeSummonHelperMonsterEnable()
    {
        if (IsHelperMonsterValid)
        {
            m_HelperMonsterController.ChangeSummonMonsterEnable();
        }
    }

    // 召喚
    public void SummonHelperMonster()
    {
        if (IsHelperMonsterValid && Singleton<CharacterManager>.IsValid())
        {
            m_HelperMonsterController.Summon(Singleton<CharacterManager>.I.myChara);
        }
    }

    /// <summary>
    /// クエスト開始時に呼び出される
    /// </summary>
    public void SummonHelperMonsterOnQuestStart(Character owner)
    {
        // Summons only for an owner whose GameObject is itself active, and only when helper
        // monsters are in use.
        if (owner.gameObject.activeSelf && IsHelperMonsterValid)
        {
            m_HelperMonsterController.Summon(owner);
        }
    }

    // 自然消滅などのと回避を除く召喚予約された召喚モンスターを削除する
    public void ResetHelperMonster()
    {
        if (IsHelperMonsterValid)
        {
            m_HelperMonsterController.ResetHelperMonster();
        }
    }

    // 場所のみのリセット
    public void ResetHelperMonsterPosition()
    {
        if (IsHelperMonsterValid)
        {
            m_HelperMonsterController.ResetHelperMonsterPosition();
        }
    }

    /// <summary>
    /// Same appear lock as AppearPlayer. An empty or dead target slot cannot be summoned, and any
    /// summon already out is returned first.
    /// </summary>
    public void AppearSummonPlayer(int pushedCharacterSlotNo)
    {
        if (IsPlayersAppearing())
            return;

        Player player = GetNextAppearPlayer(pushedCharacterSlotNo);
        if (player == null)
            return;

        if (player.IsDead())
            return;


        if (Singleton<CharacterManager>.I.SummonPlayer != null)
        {
            ReturnSummonPlayer(Singleton<CharacterManager>.I.SummonPlayer as Player,
                delegate
                {
                    StartCoroutine(AppearSummonPlayerImpl(pushedCharacterSlotNo));
                });
        }
        else
        {
            StartCoroutine(AppearSummonPlayerImpl(pushedCharacterSlotNo));
        }
    }

    public static void SetupSummonCharaTransform(Character owner, Character chara, Vector3 popPosition, Quaternion popRotation, bool isCheckValidPosition = true)
    {
        // On a moving floor the summon is placed at the floor's x and z and the owner's height,
        // and the requested pop position is ignored.
        if (owner.CurrentMoveFloor != null)
        {
            Vector3 pos = owner.CurrentMoveFloor.myTransform.position;

            chara.myTransform.position = new Vector3(pos.x, owner.myTransform.position.y, pos.z);
            chara.myTransform.rotation = popRotation;
            chara.TargetRotate = popRotation;
        }
        else
        {
            if (isCheckValidPosition)
                popPosition = GetValidSummonPopPosition(owner.myTransform.position, chara.characterController.radius, popPosition);

            chara.myTransform.position = popPosition;
            chara.myTransform.rotation = popRotation;
            chara.TargetRotate = popRotation;
        }
    }

    /// <summary>
    /// Finds a spawn point near popPosition, falling back to ownerPosition when the path or the
    /// ground looks wrong.
    /// </summary>
    public static Vector3 GetValidSummonPopPosition(Vector3 ownerPosition, float charaRadius, Vector3 popPosition)
    {
        //出せる位置
        int layerMaskArkForObstruction = 0;
        layerMaskArkForObstruction |= 1 << LayerMask.NameToLayer("Stage");
        layerMaskArkForObstruction |= 1 << LayerMask.NameToLayer("StageAction");
        layerMaskArkForObstruction |= 1 << LayerMask.NameToLayer("StageObject");
        layerMaskArkForObstruction |= 1 << LayerMask.NameToLayer("BreakableStageObject");
        layerMaskArkForObstruction |= 1 << LayerMask.NameToLayer("StageCharaHit");
        layerMaskArkForObstruction |= 1 << LayerMask.NameToLayer("HitStageOnly");
        layerMaskArkForObstruction |= 1 << LayerMask.NameToLayer("Monster");

        //プレイヤーの幅以上出す
        float radius = charaRadius * 2.1f;

        Vector3 ownerForward = popPosition - ownerPosition;
        // The ray is lengthened by that clearance. With radius 0.5, clearance 1.05 and pop 1.1
        // ahead, the ray runs 2.15 from the owner.
        ownerForward += ownerForward.normalized * radius;

        Ray obstructionRay = new Ray(ownerPosition, ownerForward);
        RaycastHit obstructionHit;
        if (Physics.Raycast(obstructionRay, out obstructionHit, ownerForward.magnitude, layerMaskArkForObstruction))
        {
            //向かう位置に壁がある場合は自分の位置
            popPosition = obstructionHit.point + (ownerForward * -1).normalized * radius;

            if (popPosition.y < 0)
            {
                popPosition.y = 0;
            }


            //コントローラーが明らかに障害物に引っかかりそうな時は出さない
            Vector3 forward = popPosition - ownerPosition;
            // Recasts from the owner to the pulled-back point; if that short path is still
            // blocked, the owner's own position is used.
            Ray backObstructionRay = new Ray(ownerPosition, forward);
            if (Physics.Raycast(backObstructionRay, out obstructionHit, forward.magnitude, layerMaskArkForObstruction))
            {
                popPosition = ownerPosition;
            }
        }

        //出す場所が場所になっているかチェックする
        int layerMask = 0;
        layerMask |= 1 << LayerMask.NameToLayer("Stage");
        layerMask |= 1 << LayerMask.NameToLayer("StageCharaHit");

        // The point must have Stage or StageCharaHit ground somewhere below it.
        Ray oneRay = new Ray(popPosition, Vector3.down);
        if (!Physics.Raycast(oneRay, float.PositiveInfinity, layerMask))
        {
            popPosition = ownerPosition;
        }
        else
        {
            // It must also find those layers in all four world horizontal directions at any
            // distance; one open direction sends the summon to the owner's position.
            Ray twoRay = new Ray(popPosition, Vector3.forward);
            Ray threeRay = new Ray(popPosition, Vector3.back);
            Ray fourRay = new Ray(popPosition, Vector3.right);
            Ray fiveRay = new Ray(popPosition, Vector3.left);

            //一つでも地面がない方向があれば出さない
            if (
                !Physics.Raycast(twoRay, float.PositiveInfinity, layerMask) ||
                !Physics.Raycast(threeRay, float.PositiveInfinity, layerMask) ||
                !Physics.Raycast(fourRay, float.PositiveInfinity, layerMask) ||
                !Physics.Raycast(fiveRay, float.PositiveInfinity, layerMask)
                )
            {
                popPosition = ownerPosition;
            }
        }

        return popPosition;
    }

    /// <summary>
    /// 召喚型プレイヤーの現在の出現条件
    /// </summary>
    private void SetupSummonPlayerTransform(Character readerPlayer, Character slotPlayer)
    {
        // Puts the summon 1.1 units straight ahead of readerPlayer, facing the same way. With min
        // and rot at 0 the Euler offsets change nothing, and the result is checked by
        // GetValidSummonPopPosition.
        float move = 1.1f;
        int min = 0;
        int rot = 0;
        Vector3 popPosition = readerPlayer.myTransform.position +
            readerPlayer.myTransform.rotation * Quaternion.Euler(0, min, 0) * (Vector3.forward * move);
        Quaternion popRotation = readerPlayer.myTransform.rotation * Quaternion.Euler(0, rot, 0);
        SetupSummonCharaTransform(readerPlayer, slotPlayer, popPosition, popRotation);
    }
}
