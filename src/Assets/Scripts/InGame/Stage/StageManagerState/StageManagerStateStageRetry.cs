/*
 * Handles a stage retry. On entry it picks one of four request builders by quest kind, and each
 * fills a QuestGenerateModel.RequestSendForm from GlobalDataManager data and passes it to
 * RequestQuestGenerate. That method posts the form through NetworkManager. In its callback it
 * either stores the newly generated quest and runs FailedQuest to tear the stage down and restart,
 * or opens a dialog for the error code that resends the same form, returns to play, or leaves for
 * an out-game scene. The isResult flag, fixed at construction, marks a retry started from the
 * result screen and changes dialog handling, the boss retry type and teardown timing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class StageManagerStateStageRetry : StageManagerStateBase {
    /// <summary>
    /// True when the retry was started from the result screen and false during play. It selects the
    /// lost-boost dialog kind, whether the BOSS retry type can be sent, what closing the not-open
    /// dialog does, and whether FailedQuest cleans up at once or inside the fade callback.
    /// </summary>
    private bool isResult;

    public StageManagerStateStageRetry(StageManager sm, bool result)
        : base(sm) {
        isResult = result;
    }

    public override int GetID() {
        return (int)StageManager.StateID.STAGE_RETRY;
    }

    public override void OnEnter(IState prev) {
        InGameManager.I.ClearMessageDialog();
        // In a coop session only the message dialog is cleared: no request is sent and the dropped
        // items stay in the scene.
        if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop) return;
        // The request is only sent here; its answer arrives later in the NetworkManager callback,
        // so the state just waits in Update meanwhile.
        Retry();
        // Each drop item's GameObject is destroyed before the list is cleared, so no object is
        // left in the scene after its reference is dropped.
        foreach (var dropItem in owner.dropItems) {
            UnityEngine.Object.Destroy(dropItem.gameObject);
        }
        owner.dropItems.Clear();
    }

    private void Retry() {
        Singleton<StageManager>.I.StopBGM();

        // Exactly one builder runs. Explore quests take precedence over every other check, and the
        // dungeon builder is used only for an infinite quest that is not four-star.
        if (Singleton<GlobalDataManager>.I.isExploreQuest) {
            this.RequestExploreRetry();
        }
        //ルーレット進化クエストはダンジョンの前に判定すること!（Singleton<InGameManager>.I.IsInfiniteがtrueになるので）
        else if (Singleton<GlobalDataManager>.I.IsFourStar()) {
            this.RequstFourStarRetry();
        }
        else if (InGameManager.I.IsInfinite) {
            this.RequstDungeonRetry();
        }
        else {
            this.RequestRetry();
        }
    }

    /// <summary>
    /// Always stays in this state. Leaving it comes from the callbacks set up in
    /// RequestQuestGenerate, not from this return value.
    /// </summary>
    public override IState Update() {
        return this;
    }

    public override void OnExit(IState next) {
    }

    /// <summary>
    /// Builds the form for an ordinary quest retry, including difficulty, deck, helper, boost and
    /// any quest-type specific ids.
    /// </summary>
    private void RequestRetry() {
        QuestGenerateModel.RequestSendForm sendParam = new QuestGenerateModel.RequestSendForm();

        // Defaults to 0 and is only used when the last quest was an event; it then holds the
        // difficulty saved for the current quest's location.
        int lastChoseHardType = 0;
        if (Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastQuestEvent) {
            lastChoseHardType = (int)Singleton<GlobalDataManager>.I.m_CommonSaveData.GetLastSelectEventDifficulty( Singleton<GlobalDataManager>.I.m_CurrentQuest.locationId);
        }
        sendParam.retry = true;
        // A fresh quest token is created for each ordinary retry, whereas the dungeon retry reuses
        // the stored dungeon token.
        sendParam.qt = QuestGenerateModel.CreateQuestToken();
        sendParam.qid = Singleton<GlobalDataManager>.I.m_CurrentQuest.questId;
        sendParam.did = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
        // Example: with isLastQuestEvent false and lastQuestDifficultyValue 2, hard is 2. With it
        // true, hard is the event difficulty read above and lastQuestDifficultyValue is ignored.
        sendParam.hard = !Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastQuestEvent ? Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue : lastChoseHardType;

        // BOSS is sent only for an in-play retry where the alive-player search returns a list with
        // no entries. A null list or any survivor leaves retryType at its default.
        if (!isResult && Singleton<CharacterManager>.IsValid()) {
            List<Character> aliveList = Singleton<CharacterManager>.I.SearchAliveUserPlayers();

            if (aliveList != null && 0 >= aliveList.Count) {
                sendParam.retryType = (int)Refer.RetryType.BOSS;
            }
        }

        // Helper ids come from one of three sources, in this order: the NPC matching the first
        // unit of the event special deck, the stored helper, or zeros when neither applies.
        if (Singleton<GlobalDataManager>.I.IsSpecialDeckBattle() == true) {
            DeckModel.Param eventSpecialDeck = Singleton<GlobalDataManager>.I.EventSpecialDeck;

            if (eventSpecialDeck != null && eventSpecialDeck.units.Count > 0) {
                var unit = eventSpecialDeck.units[0];

                // NPCs are matched by the UcId of the deck's first unit card, and only the first
                // match is used.
                var pc = Singleton<GlobalDataManager>.I.m_CurrentQuest.Npc.Where(p => p.card.UcId == unit.Card.UcId);
                HelperInfo helperInfo = pc.FirstOrDefault();
                sendParam.fid = helperInfo.userInfo.id;
                sendParam.fcid = helperInfo.Unit.Card.cId;
                sendParam.fwid = helperInfo.Unit.Weapon.wId;
            }
            else {
                sendParam.fid = 0;
                sendParam.fcid = 0;
                sendParam.fwid = 0;
            }
        }
        else if (Singleton<GlobalDataManager>.I.m_HelperInfo != null) {
            sendParam.fid = Singleton<GlobalDataManager>.I.m_HelperInfo.userInfo.id;
            sendParam.fcid = Singleton<GlobalDataManager>.I.m_HelperInfo.Unit.Card.cId;
            sendParam.fwid = Singleton<GlobalDataManager>.I.m_HelperInfo.Unit.Weapon.wId;
        }
        else {
            sendParam.fid = 0;
            sendParam.fcid = 0;
            sendParam.fwid = 0;
        }
        // The boost type is carried over from the previously generated quest, and lost boost is
        // declined at first. If the server answers ERR_QUEST_RETRY_EXIST_LOST_BOOST_TYPE, the same
        // form can be resent with ACCEPT.
        sendParam.bBoostType = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.boostType;
        sendParam.acceptLostBoost = (int)Refer.AcceptLostBoost.NO_ACCEPT;

        // Monster helper and weapon enhance quests add their extra ids only when the current quest
        // is of that kind; otherwise smid and eUwId keep their defaults.
        if (Singleton<GlobalDataManager>.I.m_CurrentQuest.IsMonsterHelperQuest) {
            sendParam.smid = Singleton<GlobalDataManager>.I.m_HelperMonsterInfo.monster.id;
        }
        if (Singleton<GlobalDataManager>.I.m_CurrentQuest.GetQuestGameType == Refer.QuestGameType.WeaponEnhance) {
            sendParam.eUwId = Singleton<GlobalDataManager>.I.EnhanceUwId;
        }

        this.RequestQuestGenerate(sendParam, QuestGenerateModel.addres);
    }

    /// <summary>
    /// An explore retry uses the explore deck, no helper and EASY difficulty, and sets no boost or
    /// lost-boost fields.
    /// </summary>
    private void RequestExploreRetry() {
        QuestGenerateModel.RequestSendForm sendParam = new QuestGenerateModel.RequestSendForm();

        sendParam.retry = true;
        sendParam.qt = QuestGenerateModel.CreateQuestToken();
        sendParam.qid = Singleton<GlobalDataManager>.I.m_CurrentQuest.questId;
        sendParam.did = Singleton<GlobalDataManager>.I.m_CommonSaveData.exploreDeckNo;
        sendParam.fid = 0;
        sendParam.fcid = 0;
        sendParam.fwid = 0;
        sendParam.hard = (int)Refer.QuestHard.EASY;

        this.RequestQuestGenerate(sendParam, QuestGenerateModel.addres);
    }

    /// <summary>
    /// Builds the four-star retry form. Difficulty follows the same event or last-difficulty rule
    /// as RequestRetry, and the helper is the NPC matching the first unit of the four-star deck.
    /// </summary>
    private void RequstFourStarRetry() {

        QuestGenerateModel.RequestSendForm sendParam = new QuestGenerateModel.RequestSendForm();

        int lastChoseHardType = 0;
        if( Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastQuestEvent ) {
            lastChoseHardType = (int)Singleton<GlobalDataManager>.I.m_CommonSaveData.GetLastSelectEventDifficulty(Singleton<GlobalDataManager>.I.m_CurrentQuest.locationId);
        }

        sendParam.qt = QuestGenerateModel.CreateQuestToken();
        sendParam.qid = Singleton<GlobalDataManager>.I.m_CurrentQuest.questId;
        sendParam.did = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
        sendParam.hard = !Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastQuestEvent
                                ? Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue : lastChoseHardType;


        //ルーレットはMonsterSetActivator、InGameManagerの[index]しか使わないので
        //リトライのときに取得するhelperInfoのcIdは混乱しないために全てのキャラのcIdの中から最初の一人を対象にする。
        DeckModel.Param fourStarDeck = Singleton<GlobalDataManager>.I.FourStarDeck;

        // With no four-star deck, or a deck with no units, all three helper ids are sent as 0.
        if (fourStarDeck != null && 0 < fourStarDeck.units.Count) {
            var unit = fourStarDeck.units[0];
            var pc = Singleton<GlobalDataManager>.I.m_CurrentQuest.Npc.Where(p => p.card.UcId == unit.Card.UcId);
            HelperInfo helperInfo = pc.FirstOrDefault();

            sendParam.fid = helperInfo.userInfo.id;
            sendParam.fcid = helperInfo.Unit.Card.cId;
            sendParam.fwid = helperInfo.Unit.Weapon.wId;

        } else {
            sendParam.fid = 0;
            sendParam.fcid = 0;
            sendParam.fwid = 0;
        }

        sendParam.bBoostType = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.boostType;
        sendParam.acceptLostBoost = (int)Refer.AcceptLostBoost.NO_ACCEPT;

        this.RequestQuestGenerate(sendParam, QuestGenerateModel.addres);
    }

    /// <summary>
    /// Uses the infinite deck number and the dungeon token kept in GlobalDataManager, sends no
    /// helper, and posts to the infinite quest address instead of the normal one.
    /// </summary>
    private void RequstDungeonRetry() {

        QuestGenerateModel.RequestSendForm sendParam = new QuestGenerateModel.RequestSendForm();

        int lastChoseHardType = 0;
        if (Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastQuestEvent) {
            lastChoseHardType = (int)Singleton<GlobalDataManager>.I.m_CommonSaveData.GetLastSelectEventDifficulty(Singleton<GlobalDataManager>.I.m_CurrentQuest.locationId);
        }

        sendParam.retry = true;     //ダンジョンだけ制限あり！
        sendParam.qt = Singleton<GlobalDataManager>.I.m_DungeonTalken;
        sendParam.qid = Singleton<GlobalDataManager>.I.m_CurrentQuest.questId;
        sendParam.did = Singleton<GlobalDataManager>.I.m_InfiniteDeckNo;
        sendParam.hard = !Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastQuestEvent
                                ? Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue : lastChoseHardType;
        sendParam.fid = sendParam.fcid = sendParam.fwid = 0;
        sendParam.hard = (int)Refer.QuestHard.EASY;
        sendParam.bBoostType = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.boostType;
        sendParam.acceptLostBoost = (int)Refer.AcceptLostBoost.NO_ACCEPT;

        this.RequestQuestGenerate(sendParam, InfiniteQuestGenerateModel.Addres);
    }

    /// <summary>
    /// Sends the form and handles the reply in a callback. Every resend path below calls this
    /// method again with the same sendParam and url, so one retry can produce several requests
    /// carrying the same token.
    /// </summary>
    private void RequestQuestGenerate(QuestGenerateModel.RequestSendForm sendParam, string url) {
        // Shared by the callback branches, each of which assigns it before opening its dialog.
        string msg = string.Empty;
        Singleton<NetworkManager>.I.Request<QuestGenerateModel.RequestSendForm, QuestGenerateModel>(url,
                    sendParam, delegate (QuestGenerateModel ret) {
                        switch (ret.Error) {
                            case App.Network.Error.None:
                                // On success the generated quest replaces the current one before
                                // teardown, so the restarted quest's data is in place when
                                // FailedQuest runs.
                                Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest = ret.result;
                                this.FailedQuest();
                                break;
                            // Quest no longer open. From the result screen the player goes to the
                            // Area scene. During play the virtual stick is shown again, and the
                            // game continues through owner.Continue when no user player is alive,
                            // or otherwise returns to the Playing state.
                            case App.Network.Error.ERR_QUEST_NOT_OPEN:
                                msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERROR_QUEST_RETRY_QUEST_END);
                                Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, msg,
                                                                            (Dialog.Result sel) => {
                                                                                if (isResult == true) {
                                                                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
                                                                                }
                                                                                else {
																					//演出を再生していたらサイドを再び表示する
																					if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.virtualStick != null) {
                                                                                        Singleton<InGameManager>.I.virtualStick.gameObject.SetActive(true);
                                                                                    }
                                                                                    if (0 >= Singleton<CharacterManager>.I.SearchAliveUserPlayers().Count) {
                                                                                        this.owner.Continue();
                                                                                    }
                                                                                    else {
                                                                                        this.owner.StateContext.SetState(new StageManagerStatePlaying(this.owner), true);
                                                                                    }
                                                                                }
                                                                            });
                                break;
                            // Lost boost: the form is resent with acceptLostBoost set to ACCEPT
                            // only when the dialog result is Yes.
                            case App.Network.Error.ERR_QUEST_RETRY_EXIST_LOST_BOOST_TYPE:
                                if (this.isResult == true) {
                                    msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_QUEST_RETRY_LOST_BOOST_CONFIRM);
                                    Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, msg,
                                                                                (Dialog.Result result) => {
                                                                                    if (result == Dialog.Result.Yes) {
                                                                                        sendParam.acceptLostBoost = (int)Refer.AcceptLostBoost.ACCEPT;
                                                                                        this.RequestQuestGenerate(sendParam, url);
                                                                                    }
                                                                                });
                                }
                                //Result画面ではないとき
                                else {
                                    // During play a Yes/No dialog is used, and No returns to play
                                    // the same way as for a quest that is no longer open.
                                    msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_QUEST_RETRY_LOST_BOOST_MSG);
                                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg,
                                                                (Dialog.Result result) => {
                                                                    if (result == Dialog.Result.Yes) {
                                                                        sendParam.acceptLostBoost = (int)Refer.AcceptLostBoost.ACCEPT;
                                                                        this.RequestQuestGenerate(sendParam, url);
                                                                    }
                                                                    else {
                                                                        //演出を再生していたらサイドを再び表示する
                                                                        if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.virtualStick != null) {
                                                                            Singleton<InGameManager>.I.virtualStick.gameObject.SetActive(true);
                                                                        }
                                                                        if (0 >= Singleton<CharacterManager>.I.SearchAliveUserPlayers().Count) {
                                                                            this.owner.Continue();
                                                                        }
                                                                        else {
                                                                            this.owner.StateContext.SetState(new StageManagerStatePlaying(this.owner), true);
                                                                        }
                                                                    }
                                                                });
                                }
                                break;
                            // Cost, weapon and accessory over-limit errors all end the retry with
                            // an OK dialog followed by a move to the Inn scene.
                            case App.Network.Error.ERR_QUEST_COST_OVER:
                                msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_COST_OVER);
                                Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, msg,
                                                                            (Dialog.Result sel) => {
                                                                                SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
                                                                            } );
                                break;
                            case App.Network.Error.ERR_QUEST_WEAPON_OVER:
                                msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_WEAPON_OVER);
                                Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, msg,
                                                                            (Dialog.Result sel) => {
                                                                                SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
                                                                            } );
                                break;
                            case App.Network.Error.ERR_QUEST_ACCESSORY_OVER:
                                msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_ACCESSORY_OVER);
                                Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, msg,
                                                                            (Dialog.Result sel) => {
                                                                                SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
                                                                            } );
                                break;
                            case App.Network.Error.ERR_QUEST_RESTRICT_VIOLATE: {
                                    // A non-empty restriction text on the current quest is
                                    // inserted into the formatted message; otherwise the generic
                                    // restriction message is shown.
                                    var quest = Singleton<GlobalDataManager>.I.m_CurrentQuest;
                                    if (quest.restrict != null && string.IsNullOrEmpty(quest.restrict.text) == false) {
                                        msg = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE_TEXT), quest.restrict.text);
                                    }
                                    else {
                                        msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE);
                                    }
                                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg,
                                                                                (Dialog.Result sel) => {
                                                                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
                                                                                });
                                }
                                break;
                            // Lacking share house event money ends the retry with a move to the
                            // Area scene after the dialog.
                            case App.Network.Error.ERR_NOT_ENOUGH_SHAREHOUSE_EVENT_MONEY:
                                msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SHAREHOUSE_QUEST_RETRY_NOT_EVENT_MONEY_MESSAGE);
                                Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, msg,
                                                                            (Dialog.Result sel) => {
                                                                                SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
                                                                            }, false );
                                break;
                            // Any other error is shown as the dialog text in a Yes/No dialog. Yes
                            // resends the same form; No resets the stopped time scale and leaves
                            // for the Fatal scene.
                            default:
                                Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error,
                                                                            (Dialog.Result sel) => {
                                                                                if (sel == Dialog.Result.Yes) {
                                                                                    this.RequestQuestGenerate(sendParam, url);
                                                                                }
                                                                                else {
                                                                                    Singleton<TimeManager>.I.ResetTimeScaleFromStop();
                                                                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                                                                }
                                                                            });
                                break;
                        }
                    });
    }

    /// <summary> クエスト失敗からの遷移処理 </summary>
    protected void FailedQuest() {
        // Saves and clears the in-game key and hides the in-game UI. It then releases the stage,
        // characters, sound, effects, assets and projectile weapons before InGameManager restarts
        // the quest.
        Singleton<GlobalDataManager>.I.SaveAndClearInGameKey();
        InGameManager.I.InGameUI.gameObject.SetActive(false);
        if (isResult == true) {
            //リザルト画面上でのリトライはフェードアウトがかかってるから
            //ステージや敵、エフェクトのオブジェクトをこちらで片付けます。
            Singleton<StageManager>.I.Cleanup(true);
            // Characters are cleaned up before their resources are unloaded, and managers that may
            // be absent are checked with IsValid first. EffectManager, ResourceManager and
            // ProjectileWeaponManager are called without a check.
            if (Singleton<CharacterManager>.IsValid()) {
                Singleton<CharacterManager>.I.CleanupAllCharacter();
                Singleton<ResourceManager>.I.Unload(Singleton<CharacterManager>.I);
            }
            if (Singleton<InGameManager>.IsValid()) {
                Singleton<ResourceManager>.I.Unload(Singleton<InGameManager>.I);
            }

            if (Singleton<SoundManager>.IsValid()) {
                Singleton<SoundManager>.I.ClearAudioCache();
                Singleton<SoundManager>.I.UnloadImmediate();
            }
            Singleton<EffectManager>.I.ClearEffectCache();
            Singleton<ResourceManager>.I.CheckRemoveAllAsset(false);
            Singleton<EffectManager>.I.CleanUpQuestEffects();
            Singleton<ProjectileWeaponManager>.I.Unload();
            if (Singleton<InGameManager>.IsValid()) {
                // The quest restart comes only after every cache and asset release step above has
                // run.
                Singleton<InGameManager>.I.RetryQuest();
            }
        }
        else {
            //リトライは原則フェード演出をかける。
            //フェード中にデータを片付けて次のシーンへ移る。
            Singleton<TransitionManager>.I.FadeOut( 0.0f, 3.0f, null, () => {
                // Runs the same teardown as the result-screen branch, but inside the callback
                // passed to FadeOut rather than immediately.
                Singleton<StageManager>.I.Cleanup(true);
                if (Singleton<CharacterManager>.IsValid()) {
                    Singleton<CharacterManager>.I.CleanupAllCharacter();
                    Singleton<ResourceManager>.I.Unload(Singleton<CharacterManager>.I);
                }
                if (Singleton<InGameManager>.IsValid()) {
                    Singleton<ResourceManager>.I.Unload(Singleton<InGameManager>.I);
                }
                if (Singleton<SoundManager>.IsValid()) {
                    Singleton<SoundManager>.I.ClearAudioCache();
                    Singleton<SoundManager>.I.UnloadImmediate();
                }
                Singleton<EffectManager>.I.ClearEffectCache();
                Singleton<ResourceManager>.I.CheckRemoveAllAsset(false);
                Singleton<EffectManager>.I.CleanUpQuestEffects();
                Singleton<ProjectileWeaponManager>.I.Unload();
                if (Singleton<InGameManager>.IsValid()) {
                    Singleton<InGameManager>.I.RetryQuest();
                }
            } );
        }
    }

}
