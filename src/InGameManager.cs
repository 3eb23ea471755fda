/*
 * Runs the paid continue flow after a player dies in a quest, and also writes in-game event logs
 * and creates logo objects. Each continue dialog method first checks that the player is dead and
 * builds a send parameter from the current quest and coop tokens. It then chains confirmation
 * dialogs, and a final Yes sends RequestQuestContinueOne to the server. On success the server's
 * continue token and crystal count are stored before StageManager revives the player. Most
 * refusals and failed requests reopen the same dialog by calling the method again with the same
 * arguments, so the flow repeats until a branch calls onComplete, starts a retry or returns early.
 * The log methods pass formatted message text to InGameUI, and the logo methods destroy any
 * current logo before instantiating a new one and keep the references that IsPlayingLogo reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using App.Network;
using Message;


/// <summary>
/// インゲーム管理を行うクラス
/// </summary>
public partial class InGameManager : Singleton<InGameManager>
{
    /// <summary>
    /// [共通] コンティニューダイアログを表示
    /// </summary>
    /// <param name="playerId">プレイヤーID</param>
    /// <param name="onComplete">処理完了後コールバック</param>
    public void ShowCoopContinueDialog(int playerId, Action<bool> onComplete = null)
    {
        // This dialog is only for a coop session; without a valid CoopManager in coop mode the
        // method returns without opening anything or calling onComplete.
        bool bCoop = CoopManager.IsValid() && CoopManager.I.IsCoop;
        if (!bCoop)
            return;

        // A living player needs no continue, and this check also ends the reopen loop when the
        // player was revived while a dialog was open.
        if (InGameManager.I.players[playerId].IsAlive())
            return;

        // The dialog is skipped only when both the game-wide IsReborn flag and this player's
        // IsReborn are true.
        if (InGameManager.I.IsReborn && InGameManager.I.players[playerId].IsReborn())
            return;

        // In 2p coop the dialog is held back while any usable party member is alive. Null entries
        // and members for which IsPredactionUnableAct is true are skipped. Example: members [null,
        // excluded, alive] return at the third; [null, excluded] fall through and the dialog
        // opens.
        if (CoopManager.I.IsCoop2p)
        {
            List<Player> partyMembers = InGameManager.I.partyMembers;
            for (int i = 0; i < partyMembers.Count; i++)
            {
                Player party = partyMembers[i];
                if (party == null)
                    continue;

                if (party.IsPredactionUnableAct())
                    continue;

                if (party.IsAlive())
                    return;
            }
        }

        // 自分のクライアント情報
        CoopManager.ClientInfo localClientInfo = CoopManager.I.GetLocalClientInfo();

        // ジェム数文言用
        string targetName = localClientInfo.userName;

        // 使用ジェム数
        int continueJewelNum = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.continueCostList.one;

        // 指定数コンティニュー可能数
        int continueLimit = CoopManager.I.GetRemainContinueCount();

        // リクエストパラメータ作成
        QuestContinueSendParam sendParam = this.CreateContinueSendParam(playerId);

        // 1人分のコンティニュー実行
        Action<bool, List<QuestGenerateModel.UserContinueToken>> onContinueComplete = (bool bContinued, List<QuestGenerateModel.UserContinueToken> tokens) =>
        {
            // bContinued is true only when RequestQuestContinue saw Error.None; every other
            // outcome reaches the else branch and restarts this dialog.
            if (bContinued)
            {
                // The server tokens are handed to CoopManager before the revive, and RevivePlayer
                // receives the same list.
                if (tokens != null)
                    CoopManager.I.SetTargetTokens(tokens);

                SoundManager.I.Play(SoundManager.JINGLE.Continue_alone, false);

                // The revived Player is kept so the 2p branch below can find it in partyMembers by
                // reference.
                Player player = StageManager.I.RevivePlayer(playerId, true, tokens);

                // キャラクターチェンジ
                // playerId と playerSlotNo が一致するとは限らない
                if (CoopManager.I.IsCoop2p)
                {
                    // playerId and the slot of the character being shown can differ. When they do,
                    // the revived player is located in partyMembers and made the active character
                    // instead of only being reactivated.
                    if (InGameManager.I.CurrentCharacterSlotNo != playerId)
                    {
                        foreach (Player p in InGameManager.I.partyMembers)
                        {
                            if (p == player)
                            {
                                // The character being shown is hidden only when
                                // IsPredactionUnableAct is false for it. isChangeStopped records
                                // whether that hiding happened so the coop character-change call
                                // can pass it on.
                                Player player_before = InGameManager.I.players[InGameManager.I.CurrentCharacterSlotNo];
                                bool isChangeStopped = false;
                                if (!player_before.IsPredactionUnableAct())
                                {
                                    player_before.gameObject.SetActive(false);
                                    isChangeStopped = true;
                                }
                                // AppearPlayer takes the party member's own PlayerSlotNo, not
                                // playerId, because the two numbers need not match.
                                InGameManager.I.AppearPlayer(p.PlayerSlotNo);

                                // The character change is only reported through CoopManager while
                                // IsSynchronize is set.
                                if (CoopManager.IsSynchronize)
                                {
                                    CoopManager.I.OnCoopCharacterChange(p.PlayerSlotNo, isChangeStopped);
                                }
                                // Only the first matching party member is switched in.
                                break;
                            }
                        }
                    }
                    else
                    {
                        // When the revived player already occupies the current slot, reactivating
                        // its GameObject is enough.
                        player.gameObject.SetActive(true);
                    }
                }

                // onComplete(true) runs after any character switch; outside 2p coop the revive is
                // the only step.
                if (onComplete != null)
                    onComplete(true);
            }
            else
            {
                // A failed request restarts the whole method, so the early checks run again and
                // stop the loop if the player is now alive or coop has ended.
                InGameManager.I.ShowCoopContinueDialog(playerId, onComplete);
            }
        };

        // The host and other members see different retire texts; the key is chosen once, when the
        // continue dialog opens.
        Message.Common_msg dialogMessageKey = CoopManager.I.IsRoomOwner() ? Message.Common_msg.CONTINUE_RETIRE_HOST_MEMBER_DIALOG : Message.Common_msg.CONTINUE_RETIRE_MEMBER_DIALOG;

        // Only Yes and Retire are handled; any other button type falls through the switch and
        // nothing happens.
        Action<UI_CoopContinueDialog.ButtonType> onPressed = delegate (UI_CoopContinueDialog.ButtonType buttonType)
        {
            // This runs after the purchase reprocessing step. The confirmation text shows the
            // cost, the target name and the crystal count read at the time the dialog opens.
            Action onCompleteReprocessingPurchase = delegate ()
            {
                // コンテニュー確認文言
                string content = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONTINUE_DESIDE_CONFIRMATION), continueJewelNum, targetName, Singleton<GlobalDataManager>.I.m_Player.status.crystal);

                // ジェム消費確認文言
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, content, delegate (Dialog.Result result)
                {
                    // The player is checked again because they may have been revived while the
                    // confirmation was open; returning here calls neither onComplete nor the
                    // dialog again.
                    if (InGameManager.I.players[playerId].IsAlive())
                        return;

                    if (result == Dialog.Result.Yes)
                    {
                        //コンティニューを行うか選択してもらう
                        int actSlot = InGameManager.I.players[playerId].GetActionRevivalSlotNo();
                        bool rebonEffect = InGameManager.I.players[playerId].IsReborn();

                        // When GetActionRevivalSlotNo returns anything other than -1, the paid
                        // continue is blocked. An OK dialog names the holder of that slot, and
                        // then the continue dialog starts over.
                        if (actSlot != -1)
                        {
                            // ゲージ所持者に確認を求めるための文言
                            string tuname = (!CoopManager.I.IsCoop4) ? CoopManager.I.buddyInfo.userName : CoopManager.I.SlotList[actSlot].clientInfo.userName;
                            string dialogMsg = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FRIEND_REVIVAL_ACTION), tuname);

                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, dialogMsg, (Dialog.Result r) =>
                            {
                                InGameManager.I.ShowCoopContinueDialog(playerId, onComplete);
                            });
                        }
                        else if (rebonEffect)
                        {
                            // リボーン中は対象者に対してコンティニューを実施できない
                            string tuname = (!CoopManager.I.IsCoop4) ? InGameManager.I.players[playerId].unit.Name : CoopManager.I.SlotList[playerId].clientInfo.userName;
                            // Here the name comes from the player's unit outside coop4, and from
                            // the SlotList entry indexed by playerId in coop4.
                            string dialogMsg = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FRIEND_REVIVAL_CONTINUE), tuname);

                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, dialogMsg, (Dialog.Result r) =>
                            {
                                InGameManager.I.ShowCoopContinueDialog(playerId, onComplete);
                            });
                        }
                        else
                        {
                            // This is the only branch of the coop flow that sends a continue
                            // request to the server.
                            InGameManager.I.RequestQuestContinueOne(sendParam, onContinueComplete);
                        }
                    }
                    else
                    {
                        // Answering No to the crystal confirmation returns to the continue dialog
                        // instead of ending the flow.
                        InGameManager.I.ShowCoopContinueDialog(playerId, onComplete);
                    }
                });
            };

            switch (buttonType)
            {
                case UI_CoopContinueDialog.ButtonType.Yes:
                    // isPurchased is ignored; the crystal confirmation opens whether or not a
                    // purchase took place.
                    PurchaseUtil.ReprocessingPurchase((bool isPurchased) => onCompleteReprocessingPurchase());
                    break;
                // Retire ends the flow with onComplete(false) only after every dialog is answered
                // Yes, and the host has one extra confirmation. A No at either step calls nothing,
                // neither onComplete nor a reopen.
                case UI_CoopContinueDialog.ButtonType.Retire:
                    {
                        //退席する場合は、ゲーム終了を選び、ロビーに遷移する
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(dialogMessageKey), delegate (Dialog.Result result)
                        {
                            if (result == Dialog.Result.Yes)
                            {
                                if (CoopManager.I.IsRoomOwner())
                                {
                                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONTINUE_CONFIRMATION), (Dialog.Result result2) =>
                                    {
                                        if (result2 == Dialog.Result.Yes && onComplete != null)
                                            onComplete(false);
                                    });
                                }
                                else if (onComplete != null)
                                {
                                    onComplete(false);
                                }
                            }
                        });
                    }
                    break;
            }
        };

        // An open emotion menu is closed first; each null check guards against a missing UI or
        // menu.
        if (InGameManager.I.InGameUI != null && InGameManager.I.InGameUI.emotionMenu != null && InGameManager.I.InGameUI.emotionMenu.GetIsOpen())
        {
            InGameManager.I.InGameUI.emotionMenu.Close();
        }
        // The dialog receives the remaining continue count from CoopManager along with the cost
        // and the local user name.
        Singleton<UIManager>.I.CommonUI.OpenCoopContinueDialog(targetName, continueJewelNum, continueLimit, onPressed);
    }

    /// <summary>
    /// [共通] コンティニューダイアログを表示
    /// </summary>
    /// <param name="playerId">プレイヤーID</param>
    /// <param name="continueMessage">コンティニューダイアログに表示するメッセージ</param>
    /// <param name="continueJewelNum">使用ジェム数</param>
    /// <param name="targetName">文言に使用する対象者名</param>
    /// <param name="cancelConfirmMessage">やめるメッセージ.コンティニュー対象が不利になる文言</param>
    /// <param name="onComplete">処理完了後コールバック</param>
    public void ShowContinueWithConfirmationDialog(
        int playerId,
        string continueMessage,
        int continueJewelNum,
        string targetName,
        string cancelConfirmMessage,
        Action<bool> onComplete = null
    ) {

        // 生きてたら処理しない
        if (players[playerId].IsAlive())
            return;

        // インフィニティの場合は無条件で現状復帰
        if (IsInfinite)
        {
            // In infinite mode no dialog is shown and onComplete(false) is reported at once.
            if (onComplete != null)
            {
                onComplete(false);
            }
            return;
        }

        // The parameter is built once per call; each reopen calls this method again and so
        // rebuilds it from the current tokens.
        QuestContinueSendParam sendParam = this.CreateContinueSendParam(playerId);

        // Yes leads to the purchase and crystal confirmation, Retry to the retry checks, and any
        // other result to the cancel confirmation.
        Singleton<UIManager>.I.CommonUI.OpenContinueDialog(continueMessage, delegate (Dialog.Result result)
        {

            Action onCompleteReprocessingPurchase =  delegate () {
                // コンテニュー確認文言
                string content = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONTINUE_DESIDE_CONFIRMATION), continueJewelNum, targetName, Singleton<GlobalDataManager>.I.m_Player.status.crystal);

                // ジェム消費確認文言
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, content, delegate (Dialog.Result result2) {
                    // Only a Yes sends the request; No returns to the continue dialog.
                    if (result2 == Dialog.Result.Yes)
                    {
                        // 続けるを選択
                        RequestQuestContinueOne(sendParam, (bool bContinued, List<QuestGenerateModel.UserContinueToken> tokens) => 
                        {
                            if (bContinued)
                            {
                                if (tokens != null)
                                    CoopManager.I.SetTargetTokens(tokens);

                                SoundManager.I.Play(SoundManager.JINGLE.Continue_alone, false);

                                // In solo play the revived player is moved to LastPlayingPlayer's
                                // position when both exist; in coop it stays where RevivePlayer
                                // placed it.
                                Player revivedPlayer = StageManager.I.RevivePlayer(playerId, true, tokens);

                                bool isCoop = (CoopManager.IsValid() && CoopManager.I.IsCoop);
                                if (!isCoop && revivedPlayer != null && LastPlayingPlayer != null)
                                {
                                    revivedPlayer.transform.position = LastPlayingPlayer.transform.position;
                                }

                                if(onComplete != null)
                                    onComplete(true);
                            }
                            else
                            {
                                // A failed request, for example a crystal shortage already handled
                                // in RequestQuestContinue, brings the continue dialog back.
                                InGameManager.I.ShowContinueWithConfirmationDialog(playerId, continueMessage, continueJewelNum, targetName, cancelConfirmMessage, onComplete);
                            }
                        });
                    }
                    else
                    {
                        // いいえ、やめるを選択
                        InGameManager.I.ShowContinueWithConfirmationDialog(playerId, continueMessage, continueJewelNum, targetName, cancelConfirmMessage, onComplete);
                    }
                });
            };


            if (result == Dialog.Result.Yes)
            {
                // The purchase result is ignored, as in the coop dialog; the crystal confirmation
                // always follows.
                PurchaseUtil.ReprocessingPurchase((bool isPurchased) => onCompleteReprocessingPurchase());
            }
            else if (result == Dialog.Result.Retry)
            {
                // リトライをまだ出来ない
                if (InGameManager.I.InGameUI.IsWaitRetryTime())
                {
                    // While IsWaitRetryTime is true, retry is refused with a message that includes
                    // the quest's retryInfo.blankTime, and after OK the continue dialog reopens.
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERROR_QUEST_RETRY_DISABLE_TIME), Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.retryInfo.blankTime), delegate (Dialog.Result result2) {
                        InGameManager.I.ShowContinueWithConfirmationDialog(playerId, continueMessage, continueJewelNum, targetName, cancelConfirmMessage, onComplete);
                    });
                    // Returning here skips the retry confirmation below.
                    return;
                }

                // リトライする？確認
                string content = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_RETRY_MSG);

                // リトライ確認文言
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, content, delegate (Dialog.Result result2)
                {
                    // A confirmed retry restores the time scale and clears IsDuringPause before
                    // RetryMission; onComplete is never called on this path.
                    if (result2 == Dialog.Result.Yes)
                    {
                        //リトライ実行
                        Singleton<TimeManager>.I.ResetTimeScaleFromStop();
                        IsDuringPause = false;

                        // リトライを実行
                        Singleton<StageManager>.I.RetryMission(false);
                    }
                    else
                    {
                        // いいえ、やめるを選択
                        InGameManager.I.ShowContinueWithConfirmationDialog(playerId, continueMessage, continueJewelNum, targetName, cancelConfirmMessage, onComplete);
                    }
                });
            }
            else
            {
                // やめるを選択
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, cancelConfirmMessage, delegate (Dialog.Result result2)
                {
                    // Only a confirmed cancel ends the flow with onComplete(false); No goes back
                    // to the continue dialog.
                    if (result2 == Dialog.Result.Yes)
                    {
                        // はい、やめる
                        if (onComplete != null)
                            onComplete(false);
                    }
                    else
                    {
                        // いいえ、やめるを選択
                        InGameManager.I.ShowContinueWithConfirmationDialog(playerId, continueMessage, continueJewelNum, targetName, cancelConfirmMessage, onComplete);
                    }
                });
            }
        });
    }

    /// <summary>
    /// [共通] 蘇生用のコンティニューダイアログを表示
    /// </summary>
    public void ShowRevivePlayerDialog(int playerId, string continueMessage, Action<bool> onComplete = null)
    {
        // A living player gets no revive dialog and onComplete is not called.
        if (players[playerId].IsAlive())
            return;

        var sendParam = this.CreateContinueSendParam(playerId);

        Singleton<UIManager>.I.CommonUI.OpenContinueDialog(continueMessage, delegate (Dialog.Result result) {
            // Yes proceeds only if the player is still dead when the button is pressed; otherwise
            // the flow ends as if cancelled.
            if (result == Dialog.Result.Yes && !players[playerId].IsAlive()) {
                // 行うを選択
                int actSlot = players[playerId].GetActionRevivalSlotNo();
                bool rebonEffect = players[playerId].IsReborn();
                // A pending action revival or a reborn state blocks the paid revive. Unlike the
                // coop dialog, the OK dialog then ends the flow with onComplete(false) instead of
                // reopening.
                if (actSlot != -1 || rebonEffect) {
                    // The name comes from the player's unit outside coop4, and from the SlotList
                    // entry indexed by playerId in coop4.
                    string targetName = (!CoopManager.I.IsCoop4) ? players[playerId].unit.Name : CoopManager.I.SlotList[playerId].clientInfo.userName;
                    string dialogMsg = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FRIEND_REVIVAL_CONTINUE), targetName);
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, dialogMsg, (Dialog.Result r) => {
                        if (onComplete != null)
                            onComplete(false);
                    });
                }
                else 
                {
                    RequestQuestContinueOne(sendParam, delegate (bool bContinued, List<QuestGenerateModel.UserContinueToken> tokens)
                    {
                        // Tokens, the jingle and the revive apply only on success.
                        if (bContinued) {
                            if (tokens != null)
                                CoopManager.I.SetTargetTokens(tokens);

                            SoundManager.I.Play(SoundManager.JINGLE.Continue_alone, false);
                            Singleton<StageManager>.I.RevivePlayer(playerId, true, tokens);

                        }

                        // Both success and failure end this flow by passing bContinued through; a
                        // failed request does not reopen the dialog.
                        if (onComplete != null)
                            onComplete(bContinued);
                    });
                }
            }
            else {
                // いいえ、やめるを選択
                if (onComplete != null)
                    onComplete(false);
            }
        });
    }


    /// <summary>
    /// [ソロor自分専用] コンティニュー1回分のリクエストを行う
    /// </summary>
    /// <param name="sendParam">コンテニューパラメータ</param>
    /// <param name="onComplete">処理完了後コールバック</param>
    public void RequestQuestContinueOne(QuestContinueSendParam sendParam, Action<bool, List<QuestGenerateModel.UserContinueToken>> onComplete)
    {
        // A single-player continue is sent to QuestContinueModel.URL_ONE; the shared request logic
        // handles the response.
        this.RequestQuestContinue(QuestContinueModel.URL_ONE, sendParam, onComplete);
    }


    /// <summary>
    /// コンテニューリクエスト
    /// </summary>
    private void RequestQuestContinue(string url, QuestContinueSendParam sendParam, Action<bool, List<QuestGenerateModel.UserContinueToken>> onComplete)
    {
        // 現在所持ジェム
        sendParam.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;

        // コンティニューリクエスト送信
        Singleton<NetworkManager>.I.Request<QuestContinueSendParam, QuestContinueModel>(url, sendParam, delegate (QuestContinueModel ret)
        {
            // Each branch reports through onComplete except the default branch, which either
            // resends the request or leaves the game.
            switch (ret.Error)
            {
                // The continue token and crystal count are stored before the callback, so the next
                // CreateContinueSendParam call reads the new ct.
                case Error.None:
                    //トークンの更新
                    Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.ct = ret.result.ct;
                    //所持クリスタルの更新
                    Singleton<GlobalDataManager>.I.m_Player.status.crystal = ret.result.crystal;

                    onComplete(true, ret.result.userContinueTokens);
                    break;

                // When the continue limit is reached, an OK dialog is shown first and the failure
                // is reported only after it closes.
                case Error.ERR_COOP_OVER_MAX_CONTINUE_COUNT:
                    // コンティニュー上限到達時
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.CONTINUE_NO_CONTINUE_COUNT), delegate (Dialog.Result s) 
					{
						onComplete(false, null);
					});
                    break;

                // A crystal-use error fails at once without a dialog.
                case Error.ERR_CRYSTAL_USED_ERR:
                    onComplete(false, null);
                    break;

                case Error.ERR_CRYSTAL_NOT_ENOUGH:
                    Singleton<SoundManager>.I.Play(SoundManager.SE.cancel, false);
                    // A shortage offers a purchase; both answers end in onComplete(false, null),
                    // so the caller's dialog loop asks the player to confirm again.
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY), delegate (Dialog.Result s)
                    {
                        if (s == Dialog.Result.Yes)
                        {
                            GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;

                            // The purchase UI is parented to the system GUI camera, and its scale
                            // and position are reset after parenting.
                            obj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
                            obj.transform.localScale = Vector3.one;
                            obj.transform.localPosition = Vector3.zero;

                            var purchase = obj.GetComponent<UI_Purchase>();
                            // When the purchase UI closes, it is destroyed and failure is reported
                            // whether bPurchased is true or false.
                            purchase.m_OnClose = delegate (bool bPurchased)
                            {
                                Destroy(purchase.gameObject);

                                onComplete(false, null);
                            };
                        }
                        else
                        {
                            onComplete(false, null);
                        }
                    });
                    break;

                default:
                    // Any other error is shown with a YesNo choice. Yes resends through
                    // RequestQuestContinueOne with the same parameter, whose nowCrystal is
                    // refreshed on the way. No restores the time scale and jumps to the Fatal
                    // out-game scene without calling onComplete.
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result sel)
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            RequestQuestContinueOne(sendParam, onComplete);
                        }
                        else
                        {
                            //通信リトライを行わなかった時はアウトゲームへ遷移
                            Singleton<TimeManager>.I.ResetTimeScaleFromStop();
                            //7/4SceneManagerの管轄外の時があるため、直接飛ばすようにする。
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                    break;
            }
        });
    }

    /// <summary>
    /// リクエストを行う
    /// </summary>
    /// <param name="players">対象者プレイヤーID一覧</param>
    /// <param name="onComplete">処理完了後コールバック</param>
    public void RequestQuestContinueRod(List<int> players, Action<bool, List<QuestGenerateModel.UserContinueToken>> onComplete)
    {
        // One parameter carries the target tokens of every listed player, sent to
        // QuestContinueModel.URL_ROD.
        QuestActionContinueSendParam sendParam = CreateActionContinueSendParam(players);
        RequestQuestContinueFromAction(players, QuestContinueModel.URL_ROD, sendParam, onComplete);
    }

    /// <summary>
    /// リクエストを行う(アクションゲージ)
    /// </summary>
    public void RequestQuestContinueFromAction(List<int> players, string url, QuestActionContinueSendParam sendParam, Action<bool, List<QuestGenerateModel.UserContinueToken>> onComplete)
    {
        Singleton<NetworkManager>.I.Request<QuestActionContinueSendParam, QuestContinueModel>(url, sendParam, delegate (QuestContinueModel ret)
        {
            switch (ret.Error)
            {
                // ERR_COOP_RAISE_FAILED is handled like success: ct is updated and
                // onComplete(true) is called. No crystal count is read on this path.
                case Error.None:
                case Error.ERR_COOP_RAISE_FAILED:
                    //トークンの更新
                    Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.ct = ret.result.ct;
                    onComplete(true, ret.result.userContinueTokens);
                    break;

                default:
                    // Yes repeats the request with the same url and parameter; No jumps to the
                    // Fatal out-game scene and onComplete is never called.
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result sel)
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            RequestQuestContinueFromAction(players, url, sendParam, onComplete);
                        }
                        else
                        {
                            //通信リトライを行わなかった時はアウトゲームへ遷移
                            //7/4SceneManagerの管轄外の時があるため、直接飛ばすようにする。
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                    break;
            }
        });
    }
    
    /// <summary>
    /// コンテニューリクエストパラメータ作成
    /// </summary>
    private QuestContinueSendParam CreateContinueSendParam(int playerId)
    {
        QuestContinueSendParam sendParam = new QuestContinueSendParam();

        sendParam.qt = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.qt;
        // qt stands in for ct while the stored ct is null or empty, which is the state before any
        // successful continue has stored one.
        sendParam.ct = string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.ct)
                     ? Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.qt
                     : Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.ct;

        if (CoopManager.I.IsCoop)
        {
            string targetCt;
            int targetUserId;
            // In coop the target fields are filled only when CoopManager has a token for playerId,
            // and in that case ct becomes this client's own slot continueToken. Without a token,
            // ct stays the quest value.
            if (CoopManager.I.GetTargetToken(playerId, out targetUserId, out targetCt))
            {
                sendParam.targetCt = targetCt;
                sendParam.targetUserId = targetUserId;
                sendParam.ct = CoopManager.I.GetMySlot().continueToken;
            }

            // gameType is set in coop whether or not a target token was found; solo requests send
            // -1.
            sendParam.gameType = (int)CoopManager.I.gameType;
        }
        else
        {
            sendParam.gameType = -1;
        }

        return sendParam;
    }

    /// <summary>
    /// アクションコンテニューリクエストパラメータ作成
    /// </summary>
    public QuestActionContinueSendParam CreateActionContinueSendParam(List<int> players)
    {
        QuestActionContinueSendParam sendParam = new QuestActionContinueSendParam();

        sendParam.qt = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.qt;
        sendParam.ct = string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.ct)
                     ? Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.qt
                     : Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.ct;

        if (CoopManager.I.IsCoop)
        {
            string targetCt;
            int targetUserId;
            // Each player whose action target token is found appends one entry to targetCts and
            // one to targetUserIds, so both lists stay in the same order. Example: players [0, 2,
            // 3] with tokens only for 2 and 3 give two entries, for 2 then 3.
            for (int i = 0; i < players.Count; i++)
            {
                int playerId = players[i];
                if (CoopManager.I.GetActionTargetToken(playerId, out targetUserId, out targetCt))
                {
                    sendParam.targetCts.Add(targetCt);
                    sendParam.targetUserIds.Add(targetUserId);
                    // ct is replaced with this client's slot token on each match; if no player
                    // matches, it keeps the quest value.
                    sendParam.ct = CoopManager.I.GetMySlot().continueToken;
                }
            }
            sendParam.gameType = (int)CoopManager.I.gameType;
        }
        else
        {
            sendParam.gameType = -1;
        }

        return sendParam;
    }

    /// <summary>
    /// [共通] アイテム取得ログの登録
    /// </summary>
    /// <param name="itemName">アイテム名</param>
    public void AddItemGetLog(string itemName)
    {
        // The item name is placed before the message text, so the log reads as the name followed
        // by the localized suffix.
        InGameUI.AddEventLog(itemName + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INGAME_ITEM_GET_LOG));
    }

    /// <summary>
    /// [共通] エモーションログの登録
    /// </summary>
    public void AddEmotionLog(string actorName, Refer.EmotionType em)
    {
        string addText = string.Empty;
        // An emotion type not listed here leaves addText empty, so only the actor name is logged.
        switch (em)
        {
            case Refer.EmotionType.Banzai:
                addText = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EMOTION_LOG_BANZAI);
                break;
            case Refer.EmotionType.Bowing:
                addText = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EMOTION_LOG_BOWING);
                break;
            case Refer.EmotionType.Distress:
                addText = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EMOTION_LOG_DISTRESS);
                break;
            case Refer.EmotionType.Dogeza:
                addText = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EMOTION_LOG_DOGEZA);
                break;
            case Refer.EmotionType.Handwaving:
                addText = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EMOTION_LOG_HANDWAVE);
                break;
            case Refer.EmotionType.HighFive:
                addText = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EMOTION_LOG_HIGHFIVE);
                break;
            default:
                break;
        }

        InGameUI.AddEventLog(actorName + addText);
    }
    
     /// <summary>
    /// [共通] ログの登録
    /// </summary>
    public void AddLog(string msg, int maxCount)
    {
        // maxCount is passed straight to InGameUI.AddEventLog.
        InGameUI.AddEventLog(msg, maxCount);
    }
    
    /// <summary>
    /// [共通]モンスター出現ログ登録
    /// </summary>
    /// <param name="monster">Monster.</param>
    
    public void AddAppearLog(Character monster){
        string msg = string.Empty;

        // Without stageEnemyData the message stays empty, but it is still added to the log.
        if (monster.stageEnemyData != null) {
            msg = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INGAME_EVENT_ENEMYAPPEAR), 
                monster.stageEnemyData.param.level,
                MonsterTable.Datas[(int)monster.stageEnemyData.param.monsterId].monsterName
            );
        }
        

        InGameUI.AddEventLog(msg);
    }
    
   /// <summary>
    /// [共通] ボス出現ログ
    /// </summary>
    /// <param name="parent">Parent.</param>
    /// <param name="id">Identifier.</param>
    /// <param name="monster">Monster.</param>
    /// <param name="delay">Delay.</param>
    public UI_BossAppearLog AddBossAppearLog(Transform parent, int id, Character monster, float delay){
        // Each call instantiates a fresh prefab; the caller owns the returned log object.
        UI_BossAppearLog log = ((GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_BossAppearLog"))).GetComponent<UI_BossAppearLog>();
        log.transform.parent = parent;
        // Logs are stacked by id, 32 units apart. Example: id 2 with delay 0.5 sits at y 64 and
        // appears after 1.1, with offset -64 and the even flag true.
        log.transform.localPosition = new Vector3(0, id*32);
        log.transform.localScale = Vector3.one;
        log.parentPanel = Singleton<UIManager>.I.UICamera.GetComponent<UIPanel>();
        
        string msg = string.Empty;

        // A boss's own appear text takes priority. Otherwise the generic enemy message is used
        // only if MonsterTable has the monster id, and if not the message stays empty.
        if (monster.stageEnemyData != null) {
            // ボス出現専用文言
            if (monster.stageEnemyData.param.IsBossAppearText)
            {
                msg = monster.stageEnemyData.param.bossAppearText;
            }
            else if( MonsterTable.Datas.ContainsKey((int)monster.stageEnemyData.param.monsterId) )
            {
                // 敵出現メッセージ
                msg = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INGAME_EVENT_ENEMYAPPEAR),
                    monster.stageEnemyData.param.level,
                    MonsterTable.Datas[(int)monster.stageEnemyData.param.monsterId].monsterName
                );
            }
        }
        
        log.Appear(msg, id*.3f+delay, (-id*32), (id%2==0));
        return log;
    }
    
    public void CleanupEventLogs()
    {
        InGameUI.CleanupEventLogs();
    }

    //クエスト系ロゴだけ。こっちはロゴリストにねじこむから、前クエストの情報があると事故る。
    void ClearQuestLogo()
    {
        // Both fields are reset together, so CheckQuestLogo reports false until new quest logo
        // data is set.
        this.questLogoId = QuestLogoID.Normal;
        this.questLogoDictionary.Clear();
    }

    public bool CheckQuestLogo(QuestLogoType type)
    {
        // While the id is Normal, every type returns false even if the dictionary holds an entry
        // for it.
        if (questLogoId == QuestLogoID.Normal) return false;
        return this.questLogoDictionary.ContainsKey((int)type);
    }

    //全部のロゴを消す。
    public void CleanupLogo()
    {
        // The built-in Logo and the externally loaded object are tracked separately, and both are
        // destroyed here.
        if (logo != null)
        {
            GameObject.Destroy(logo.gameObject);
            logo = null;
        }

        if (logoObject != null)
        {
            // The animation reference belongs to logoObject, so it is cleared together with that
            // object.
            logoObjectAnimation = null;
            GameObject.Destroy(logoObject.gameObject);
            logoObject = null;
        }
    }

    /// <summary>
    /// ロゴを生成
    /// </summary>
    /// <param name="path">Path.</param>
    public void SetupLogo(string path)
    {
        // The scale cancels the UIRoot scale and applies the UI height ratio. Example: a root x
        // scale of 0.5 and a ratio of 1 give 2 on every axis.
        Vector3 perRevVector = (Vector3.one * (1f / Singleton<UIManager>.I.UIRoot.transform.localScale.x) * Singleton<UIManager>.I.DefaultPerActiveHeightRatio);

        // The previous logo is removed before loading, so only one logo exists at a time.
        this.CleanupLogo();

        path = AssetModel.Quest.GetLogoAssetPath(path);

        //ダウンロード前提
        this.SetUpExternalLogo(path, perRevVector);
    }


    /// <summary>
    /// ロゴを生成
    /// </summary>
    /// <param name="logoType">ロゴ種別</param>
    public void SetupLogo(LogoType logoType, bool isScaleOne = false)
    {
        string path = string.Empty;

        Vector3 perRevVector = (Vector3.one * (1f / Singleton<UIManager>.I.UIRoot.transform.localScale.x) * Singleton<UIManager>.I.DefaultPerActiveHeightRatio);
        // isScaleOne overrides the computed scale with 1 on every axis.
        if(isScaleOne)
			perRevVector = Vector3.one;

        this.CleanupLogo();

        // logoExternalRes decides per logo type whether the asset comes through ResourceManager or
        // from the Resources path under Logo/Prefabs.
        if (logoExternalRes[(int)logoType])
        {
            path = AssetModel.Quest.GetLogoAssetPath(logoNames[(int)logoType]);

            //ダウンロード前提
            this.SetUpExternalLogo(path, perRevVector);
        }
        else
        {
            path = "Logo/Prefabs/" + logoNames[(int)logoType];
            this.SetUpLogo(path, perRevVector);
        }

    }

    /// <summary>クエスト系ロゴの生成</summary>
    public void SetupQuestLogo(QuestLogoType logoType, bool isScaleOne = false)
    {
        Vector3 perRevVector = (Vector3.one * (1f / Singleton<UIManager>.I.UIRoot.transform.localScale.x) * Singleton<UIManager>.I.DefaultPerActiveHeightRatio);
        if (isScaleOne) perRevVector = Vector3.one;

        this.CleanupLogo();

        string path = string.Empty;
        // A type missing from the dictionary returns after CleanupLogo has already run, so the old
        // logo is removed and nothing replaces it.
        if (!this.questLogoDictionary.TryGetValue((int)logoType, out path)) return;

        path = AssetModel.Quest.GetLogoAssetPath(path);

        //ダウンロード前提
        this.SetUpExternalLogo(path, perRevVector);
    }

    private GameObject InstanceLogoObject(UnityEngine.Object prefab, Vector3 scale)
    {
        // A failed load returns null, so the callers leave their logo fields unset.
        if (prefab == null) return null;

        var instance = (GameObject)Instantiate(prefab);

        if (instance != null)
        {
            // The logo is parented under the UI camera with a zeroed local position and rotation,
            // and the given scale becomes its local scale.
            instance.transform.parent = Singleton<UIManager>.I.UICamera.transform;
            instance.transform.localPosition = Vector3.zero;
            instance.transform.localRotation = Quaternion.identity;
            instance.transform.localScale = scale;
        }

        return instance;
    }

    void SetUpLogo(string path, Vector3 scale)
    {
        var prefab = Resources.Load(path);
        var instance = this.InstanceLogoObject(prefab, scale);

        if (instance != null)
        {
            // A Resources prefab is tracked through its Logo component.
            logo = instance.GetComponent<Logo>();
        }
    }

    //素材としてとってきたやつに。
    public void SetUpExternalLogo(string path, Vector3 scale)
    {
        var prefab = Singleton<ResourceManager>.I.Load(path);
        logoObject = this.InstanceLogoObject(prefab, scale);

        if (logoObject != null)
        {
            // An external logo is tracked by its GameObject and the first Animation found in its
            // children.
            logoObjectAnimation = logoObject.transform.GetComponentInChildren<Animation>();
        }
    }

    public bool IsPlayingLogo()
    {
        // The built-in logo is checked first. If it has a target animation, its state is returned
        // without looking at logoObject; with no animation on either logo, the result is false.
        if (logo != null)
        {
            if (logo.targetAnimation != null)
            {
                return logo.targetAnimation.isPlaying;
            }
        }
        if (logoObject != null)
        {
            if (logoObjectAnimation != null)
            {
                return logoObjectAnimation.isPlaying;
            }
        }

        return false;
    }

    List<string> GameClearLogoPaths
    {
        get
        {
            // The list holds zero to two paths: the vLogoPath asset first, then the mLogoPath
            // asset, skipping empty ones.
            List<string> logoAssetPath = new List<string>();
            if (!string.IsNullOrEmpty(generate.vLogoPath))
            {
                logoAssetPath.Add(AssetModel.Quest.GetLogoAssetPath(generate.vLogoPath));
            }
            if (!string.IsNullOrEmpty(generate.mLogoPath))
            {
                logoAssetPath.Add(AssetModel.Quest.GetLogoAssetPath(generate.mLogoPath));
            }

            return logoAssetPath;
        }
    }
}
