/*
 * Sends the town's server requests and copies each response into the player data held by
 * GlobalDataManager. The requests cover collecting gold (one building, a queued batch or all
 * buildings), greeting citizens, ending talk events, awakening citizens, loading the shop list and
 * adding carpenters. Most coroutines follow one order: InRegulateUI, wait on WaitForRequest,
 * SetWaitRequest(true), send, then in the callback OutRegulateUI, apply the result on success and
 * call SetWaitRequest(false). On an unhandled error, a Yes/No dialog either sends the same request
 * again through its wrapper or switches to the fatal out-game scene. The citizen requests chain
 * into each other: greeting can lead to a memory event, and ending a talk leads to a memory event
 * or to the awake gift menu and awake request.
 */
using UnityEngine;

public partial class TownManager : Singleton<TownManager> {
    /// <summary>
    /// Collects gold for one building. It sends the building's ubId and, on success, takes the
    /// returned userStatus as the player's status. It then restarts that building's production time
    /// and refreshes the town display.
    /// </summary>
    private System.Collections.IEnumerator CoroutineRequestGetGoldValue(Building target) {
        InRegulateUI();
        // WaitForRequest is yielded before SetWaitRequest(true). Every exit below clears that mark
        // again: directly on success, and on error once the dialog is answered.
        yield return StartCoroutine(WaitForRequest());
        TownGetGoldModel.RequestGetGold requestData = new TownGetGoldModel.RequestGetGold();
        requestData.ubId = target.Info.ubId;
        SetWaitRequest(true);
        Singleton<NetworkManager>.I.Request<TownGetGoldModel.RequestGetGold, TownGetGoldModel>(
            TownGetGoldModel.RequestGetGold.path,
            requestData,
            result =>
            {
                // OutRegulateUI runs first for every response, success or error, and pairs with
                // the InRegulateUI at the top of this coroutine.
                OutRegulateUI();
                switch(result.Error) {
                case App.Network.Error.None:
                    // The whole status object is replaced with the server's copy rather than
                    // adding an amount locally, so the stored values follow the server.
                    Singleton<GlobalDataManager>.I.m_Player.status = result.result.userStatus;
                    Singleton<GlobalDataManager>.I.SaveTownMissionAccessToken();

                    target.ResetProductionTime();

					Singleton<TownManager>.I.RefreshTownInfo();

                    SetWaitRequest(false);
                    break;
                default:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(
                        Dialog.Type.YesNo,
                        result.Error,
                        (Dialog.Result sel) =>
                        {
                            // The mark is cleared before either choice. Yes starts a fresh
                            // coroutine for the same building; any other answer switches to the
                            // fatal out-game scene.
                            SetWaitRequest(false);
                            // リトライ以外閉じる
                            if(sel == Dialog.Result.Yes) {
                                RequestGetGoldValue(target);
                            }
                            else {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                    break;
                }
            });
    }
    /// <summary>
    /// Adds a building id to the batch queue. While a batch request is running
    /// (bQueueGetGoldRequest true), this waits one frame at a time, so it never changes the list
    /// between sending and resetting. Each add sets queueRequestGetGoldRemainingTime back to 1, and
    /// both batch success paths set it to 0. Duplicate ids are not filtered.
    /// </summary>
    private System.Collections.IEnumerator CoroutineAddRequestGetGoldValue(int ubId) {
        while(bQueueGetGoldRequest) {
            yield return new WaitForEndOfFrame();
        }
        queueRequestGetGoldRemainingTime = 1f;
        queueRequestGetGoldValue.Add(ubId);

        yield break;
    }
    /// <summary>
    /// Starts the batch coroutine. The batch's retry path also calls this, so each retry runs as a
    /// new coroutine.
    /// </summary>
    private void RequestQueueGetGoldValue() {
        StartCoroutine(CoroutineRequestQueueGetGoldValue());
    }
    private System.Collections.IEnumerator CoroutineRequestQueueGetGoldValue() {
        // The flag is set before the first yield, so CoroutineAddRequestGetGoldValue starts
        // waiting at once. It stays true through a Yes retry and is cleared only on success or
        // when the player gives up.
        bQueueGetGoldRequest = true;
        yield return StartCoroutine(WaitForRequest());
        SetWaitRequest(true);
        // The RequestCoroutine callback fills this value; the switch below reads it only after
        // that coroutine has finished.
        TownGetGoldsModel resultDate = null;
        TownGetGoldsModel.RequestGetGolds requestData = new TownGetGoldsModel.RequestGetGolds();

        // Copies the queue into the request unchanged. For example, a queue of [12, 7, 12] is sent
        // with 12 twice.
        foreach(int ubId in queueRequestGetGoldValue) {
            requestData.ubIds.Add(ubId);
        }

        yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<TownGetGoldsModel.RequestGetGolds, TownGetGoldsModel>(TownGetGoldsModel.RequestGetGolds.path, requestData,
            (TownGetGoldsModel result) => { resultDate = result; }));

        switch(resultDate.Error) {
        case App.Network.Error.None:
            Singleton<GlobalDataManager>.I.m_Player.status = resultDate.result.userStatus;
            Singleton<GlobalDataManager>.I.SaveTownMissionAccessToken();
            // Walks the same queue that was sent, since adds through
            // CoroutineAddRequestGetGoldValue are held off while the flag is set. Ids with no
            // matching building in buildings are skipped.
            foreach(int ubId in queueRequestGetGoldValue) {
                var target = buildings.Find(o => o.Info.ubId == ubId);
                if(null != target) {
                    target.ResetProductionTime();
                }
            }
            Singleton<TownManager>.I.RefreshTownInfo();

            // The queue, timer and flag are reset only on success. On error the queue is kept, so
            // a Yes retry sends the same ids again.
            queueRequestGetGoldValue.Clear();
            queueRequestGetGoldRemainingTime = 0f;
            bQueueGetGoldRequest = false;
            SetWaitRequest(false);
            break;

        default:
            Singleton<UIManager>.I.CommonUI.OpenDialog(
                Dialog.Type.YesNo,
                resultDate.Error,
                (Dialog.Result sel) =>
                {
                    SetWaitRequest(false);
                        // リトライ以外閉じる
                        if(sel == Dialog.Result.Yes) {
                        RequestQueueGetGoldValue();
                    }
                    else {
                        bQueueGetGoldRequest = false;
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            break;
        }
    }
    /// <summary>
    /// Starts the collect-all coroutine; its retry path also calls this.
    /// </summary>
    private void RequestQueueGetAllGoldValue() {
        StartCoroutine(CoroutineRequestQueueGetAllGoldValue());
    }
    /// <summary>
    /// Collects gold from every building with one request that carries no ids. It sets the same
    /// batch flag, so queued adds wait, and on success it clears the pending batch queue with the
    /// same reset as the batch path.
    /// </summary>
    private System.Collections.IEnumerator CoroutineRequestQueueGetAllGoldValue() {
        bQueueGetGoldRequest = true;
        yield return StartCoroutine(WaitForRequest());
        SetWaitRequest(true);
        TownGetGoldsModel resultDate = null;
        yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<TownGetGoldsModel>(
           TownGetGoldsModel.RequestGetGoldsAll.path,
            (TownGetGoldsModel result) => { resultDate = result; }));

        switch(resultDate.Error) {
        case App.Network.Error.None:
            // 金額が同じだったらSE出さない。
            if(Singleton<GlobalDataManager>.I.m_Player.status.money != resultDate.result.userStatus.money ||
               Singleton<GlobalDataManager>.I.m_Player.status.soul != resultDate.result.userStatus.soul) {
                Singleton<SoundManager>.I.Play(SoundManager.SE.sell, false);
                // Restarts the timers of every building in Buildings, not only queued ones, and
                // only when money or soul changed.
                for(int i = 0; i < Buildings.Count; i++) {
                    Buildings[i].ResetProductionTime();
                }
            }

            // The status is replaced only after the comparison above, which needs the old money
            // and soul. For example, 500 money before and 500 returned, with soul unchanged, means
            // no sound and no timer reset.
            Singleton<GlobalDataManager>.I.m_Player.status = resultDate.result.userStatus;
            Singleton<GlobalDataManager>.I.SaveTownMissionAccessToken();
            Singleton<TownManager>.I.RefreshTownInfo();

            queueRequestGetGoldValue.Clear();
            queueRequestGetGoldRemainingTime = 0f;
            bQueueGetGoldRequest = false;
            SetWaitRequest(false);
            break;
        default:
            Singleton<UIManager>.I.CommonUI.OpenDialog(
                Dialog.Type.YesNo,
                resultDate.Error,
                (Dialog.Result sel) =>
                {
                    SetWaitRequest(false);
                        // リトライ以外閉じる
                        if(sel == Dialog.Result.Yes) {
                        RequestQueueGetAllGoldValue();
                    }
                    else {
                        bQueueGetGoldRequest = false;
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            break;
        }
    }
    /// <summary>
    /// Public entry for greeting a citizen; runs CoroutineRequestGreet on this manager.
    /// </summary>
    public void RequestGreet(TownCharacter chara) {
        StartCoroutine(CoroutineRequestGreet(chara));
    }

    /// <summary>
    /// Runs the whole greeting flow for one citizen. It sends the greet request, waits for the
    /// reply and the love-up animation, and shows the level unlock message if the server reports
    /// one. When a memory event is due it asks the spoiler question, then plays the event.
    /// bGreetRequest makes a second call during this flow end at once without doing anything.
    /// </summary>
    public System.Collections.IEnumerator CoroutineRequestGreet(TownCharacter chara) {
        if(!bGreetRequest) {

            bGreetRequest = true;

            InRegulateUI();

            TownCitizenGreetModel.Param result = null;

            // bRequest turns false only inside this callback, and CoroutineRequestCharaGreet
            // invokes the callback only on success.
            bool bRequest = true;
            RequestCharaGreet(chara, (TownCitizenGreetModel.Param res) => {
                bRequest = false;
                result = res;
            });

            // The walk card is flagged as greeted right away, before the server has answered.
            TownModel.WalkCardInfo walkCard = Data.walkCardArr.Find((TownModel.WalkCardInfo o) => { return (o.UcId == chara.Card.UcId); });
            if(walkCard != null) {
                walkCard.greetFlag = 1;
            }

            // Both conditions must clear. For example, a reply after 2 frames with a love-up
            // lasting 30 frames waits the full 30.
            while(bRequest || chara.IsPlayLoveup) {
                yield return new WaitForEndOfFrame();
            }

            // The message is the friendly-name text formatted with the card's name, followed by
            // the level unlock text. The coroutine waits until the OK dialog is closed.
            if(result.lvMaxUnlocked) {
                string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.RESULT_FRIENDLY_NAME), chara.Card.name)
                                + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.RESULT_LV100_UNLOCK);
                bool bDialog = true;
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (Dialog.Result sel) => {
                    bDialog = false;
                }, false);

                while(bDialog) {
                    yield return null;
                }
            }

            // shouldPlayMemory starts from ShouldOpenMemoryEvent. When a spoiler check is needed,
            // the player's answer replaces it, with Yes meaning play.
            bool shouldPlayMemory = chara.ShouldOpenMemoryEvent();
            if(shouldPlayMemory && chara.ShouldConfirmSpoiler()) {
                bool bConfirm = true;
                chara.ConfirmSpoiler((Dialog.Result sel) => {
                    bConfirm = false;

                    shouldPlayMemory = (sel == Dialog.Result.Yes);
                });

                while(bConfirm) {
                    yield return null;
                }

                // If the player declines but the character still has an active event, the event
                // icon is shown again.
                if(!shouldPlayMemory && chara.HasActiveEvent()) {
                    chara.ShowEventIcon(true);
                }
            }

            if(shouldPlayMemory) {
                chara.TalkEvent(false, null);
            }

            // This OutRegulateUI pairs with the InRegulateUI at the start of the flow; the greet
            // request itself uses a separate pair.
            OutRegulateUI();
            bGreetRequest = false;
        }

        yield break;
    }

    private void RequestCharaGreet(TownCharacter chara,
        System.Action<TownCitizenGreetModel.Param> onComplete) {
        StartCoroutine(CoroutineRequestCharaGreet(chara, onComplete));
    }
    /// <summary>
    /// Sends the greet request for the card's ucId. On success it replaces each stored copy of that
    /// card with the returned card: the stockCards entry, each matching deck unit and chara.Card.
    /// Then it passes the result to onComplete.
    /// </summary>
    private System.Collections.IEnumerator CoroutineRequestCharaGreet(TownCharacter chara, System.Action<TownCitizenGreetModel.Param> onComplete) {
        InRegulateUI();
        yield return StartCoroutine(WaitForRequest());

        TownCitizenGreetModel.RequestGreet requestData = new TownCitizenGreetModel.RequestGreet();
        requestData.ucId = chara.Card.ucId;
        SetWaitRequest(true);
        Singleton<NetworkManager>.I.Request<TownCitizenGreetModel.RequestGreet, TownCitizenGreetModel>(
            TownCitizenGreetModel.RequestGreet.path,
            requestData,
            ret =>
            {
                OutRegulateUI();
                switch(ret.Error) {
                case App.Network.Error.None:
                
                    // When CheckExtedData returns true, extendData is carried over from the old
                    // card to the returned one before it is stored, so every copy below has it.
                    if(CheckExtedData(chara.Card, ret.result.card)) {
                        ret.result.card.extendData = chara.Card.extendData;
                    }

                    // Matching uses UcId. A card missing from stockCards (index -1) is skipped
                    // there, while every deck holding it is updated, not just the first.
                    int cardIndex = Singleton<GlobalDataManager>.I.m_Player.stockCards.FindIndex(o => o.UcId == chara.Card.UcId);
                    if(cardIndex != -1) {
                        Singleton<GlobalDataManager>.I.m_Player.stockCards[cardIndex] = ret.result.card;
                    }

                    foreach(DeckModel.Param deckInfo in Singleton<GlobalDataManager>.I.m_Player.decks) {
                        int unitIndex = deckInfo.units.FindIndex(o => o.Card.UcId == chara.Card.UcId);
                        if(unitIndex != -1) {
                            deckInfo.units[unitIndex].Card = ret.result.card;
                        }
                    }

                    // chara.Card is replaced after the lookups above, which match on its UcId.
                    chara.Card = ret.result.card;

                    // ここでアチーブメント送信
                    NetworkNative.unlockAchievements(ret.result.achievements);

                    // onComplete runs before SetWaitRequest(false), so the greet flow's bRequest
                    // wait ends on this call.
                    if(onComplete != null){
                        onComplete.Invoke(ret.result);
                    }
                    SetWaitRequest(false);
                    break;
                default:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(
                        Dialog.Type.YesNo,
                        ret.Error,
                        sel =>
                        {
                            SetWaitRequest(false);
                            // リトライ以外閉じる
                            if(sel == Dialog.Result.Yes) {
                                RequestCharaGreet(chara, onComplete);
                            }
                            else {
                                // エラーなのにnullを送るとExceptionになる
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                    break;
                }
            });
    }
    /// <summary>
    /// Public entry for ending a citizen's talk event. onCompleted's first argument is success. The
    /// second is true only when a memory event started or an awake request was sent.
    /// </summary>
    public void RequestTalkEnd(TownCharacter chara, System.Action<bool, bool> onCompleted) {
        StartCoroutine(CoroutineRequestTalkEnd(chara, onCompleted));
    }
    private System.Collections.IEnumerator CoroutineRequestTalkEnd(TownCharacter chara, System.Action<bool, bool> onCompleted) {
        InRegulateUI();
        yield return StartCoroutine(WaitForRequest());

        TownCitizenGreetModel.RequestTalkEventEnd requestData = new TownCitizenGreetModel.RequestTalkEventEnd();
        requestData.ucId = chara.Card.ucId;
        SetWaitRequest(true);
        Singleton<NetworkManager>.I.Request<TownCitizenGreetModel.RequestTalkEventEnd, TownCitizenGreetModel>(
            TownCitizenGreetModel.RequestTalkEventEnd.path,
            requestData,
            ret =>
            {
                OutRegulateUI();
                switch(ret.Error) {
                case App.Network.Error.None:
                    // The event icon is hidden first and shown again below only if the updated
                    // card still has an active event.
                    chara.ShowEventIcon(false);

                    // プレゼント数を更新
                    if(ret.result.presentNum > 0) {
                        // presentNum is copied only when above 0; a returned 0 leaves the stored
                        // count as it was.
                        Singleton<GlobalDataManager>.I.m_Player.status.presentNum = ret.result.presentNum;
                    }
                    if(CheckExtedData(chara.Card, ret.result.card)) {
                        ret.result.card.extendData = chara.Card.extendData;
                    }

                    int cardIndex = Singleton<GlobalDataManager>.I.m_Player.stockCards.FindIndex(o => o.UcId == chara.Card.UcId);
                    if(cardIndex != -1) {
                        Singleton<GlobalDataManager>.I.m_Player.stockCards[cardIndex] = ret.result.card;
                    }

                    foreach(DeckModel.Param deckInfo in Singleton<GlobalDataManager>.I.m_Player.decks) {
                        int unitIndex = deckInfo.units.FindIndex(o => o.Card.UcId == chara.Card.UcId);
                        if(unitIndex != -1) {
                            deckInfo.units[unitIndex].Card = ret.result.card;
                        }
                    }

                    chara.Card = ret.result.card;

                    if(chara.HasActiveEvent()) {
                        chara.ShowEventIcon(true);
                    }

                    // The follow-up depends on the response. An actionDetail goes to MemoryEvent;
                    // otherwise the next evolve step of the updated card decides. FriendEvol or
                    // GodEvol opens the awake flow, and any other step finishes with (true,
                    // false).
                    if(ret.result.actionDetail != null) {
                        // MemoryEvent calls onCompleted itself, so it is not called again here.
                        MemoryEvent(chara, ret.result.actionDetail, onCompleted);
                        SetWaitRequest(false);
                    }
                    else {
                        CardModel.EvolveStep eType = CardModel.GetNextEvolveStep(chara.Card, false);
                        switch(eType)
                        {
                        case CardModel.EvolveStep.FriendEvol:
                        case CardModel.EvolveStep.GodEvol:
                            AwakeEvent(chara, onCompleted);
                            break;
                        default:
                            if(onCompleted != null) {
                                onCompleted(true, false);
                            }
                            break;
                        }
                        SetWaitRequest(false);
                    }
                    break;
                default:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(
                        Dialog.Type.YesNo,
                        ret.Error,
                        sel =>
                        {
                            SetWaitRequest(false);
                            // リトライ以外閉じる
                            if(sel == Dialog.Result.Yes) {
                                RequestTalkEnd(chara, onCompleted);
                            }
                            else {
                                // Giving up reports (false, false) before leaving for the fatal
                                // scene.
                                if(onCompleted != null) {
                                    onCompleted.Invoke(false, false);
                                }
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                    break;
                }
            });
    }

    /// <summary>
    /// Plays the memory event described by actionDetail. The citizen's controller stops thinking
    /// and the character idles. The walk info is looked up in Data.walkCardArr, then in
    /// DummyWalkCardInfoList; if neither has the card, it reports (false, false) and goes to the
    /// fatal scene. Otherwise the event starts, thinking resumes and (true, true) is reported.
    /// </summary>
    private void MemoryEvent(TownCharacter chara, TownCitizenGreetModel.ActionDetail actionDetail, System.Action<bool, bool> onCompleted){
        TownCitizenController controller = chara.GetComponent<TownCitizenController>();
        controller.SetStopThinking(true);
        chara.Idle();

        TownModel.WalkCardInfo walkInfo = Data.walkCardArr.Find(o => o.UcId == chara.Card.UcId);
        if(walkInfo == null) {
            walkInfo = DummyWalkCardInfoList.Find(o => o.UcId == chara.Card.UcId);
        }

        if(walkInfo == null) {
            if(onCompleted != null) {
                onCompleted.Invoke(false, false);
            }
            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
            return;
        }
        StartCharaMemoryEvent(chara.Card, actionDetail);
        controller.SetStopThinking(false);
        if(onCompleted != null) {
            onCompleted.Invoke(true, true);
        }
    }

    /// <summary>
    /// Opens the awake flow for a citizen. The character is stopped and idled, and its walk info is
    /// found the same way as in MemoryEvent. The evolve cost list is fetched from the server only
    /// when walkInfo has none yet.
    /// </summary>
    public void AwakeEvent(TownCharacter chara, System.Action<bool, bool> onCompleted) {
        TownCitizenController controller = chara.GetComponent<TownCitizenController>();
        controller.SetStopThinking(true);
        chara.Idle();

        TownModel.WalkCardInfo walkInfo = Data.walkCardArr.Find(o => o.UcId == chara.Card.UcId);
        if(walkInfo == null) {
            walkInfo = DummyWalkCardInfoList.Find(o => o.UcId == chara.Card.UcId);
        }

        if(walkInfo == null) {
            if(onCompleted != null) {
                onCompleted.Invoke(false, false);
            }
            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
            return;
        }

        if(walkInfo.evolveDataList == null) {
            Singleton<TownManager>.I.RequestEvolveCost(chara.Card, (bool success, TownCharacterEvolveCost.EvolveCost costs) => {
                if(!success || costs == null || costs.evolveDataList == null) {
                    if(onCompleted != null) {
                        onCompleted.Invoke(false, false);
                    }
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    return;
                }

                // The fetched list is stored on walkInfo, so a later AwakeEvent for the same card
                // skips the request. Every entry is marked can = true before use.
                walkInfo.evolveDataList = costs.evolveDataList;
                for(int i = 0; i < walkInfo.evolveDataList.Count; ++i) {
                    walkInfo.evolveDataList[i].can = true;
                }
                AwakeEventImpl(chara, walkInfo, controller, onCompleted);
            });
        }
        else {
            AwakeEventImpl(chara, walkInfo, controller, onCompleted);
        }
    }
    /// <summary>
    /// Shows the gift menu with the cost of the card's next evolve step. If the player agrees and
    /// holds enough items, it sends the awake request and then starts the evolve scene that matches
    /// the step. A null cost or a None step reports (false, false) and goes to the fatal scene.
    /// </summary>
    private void AwakeEventImpl(TownCharacter chara, TownModel.WalkCardInfo walkInfo, TownCitizenController controller, System.Action<bool, bool> onCompleted) {
        System.Collections.Generic.List<TownModel.EvoluCosts> awakeCost =
            TownModel.GetNextEvolveCost(chara.Card, walkInfo);
        if(awakeCost == null) {
            if(onCompleted != null) {
                onCompleted.Invoke(false, false);
            }
            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
            return;
        }

        CardModel.EvolveStep type = CardModel.GetNextEvolveStep(chara.Card, /* gensou: */ false);
        if(type == CardModel.EvolveStep.None) {
            if(onCompleted != null) {
                onCompleted.Invoke(false, false);
            }
            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
            return;
        }
        // FriendEvol maps to the first-awake menu; every other non-None step, GodEvol included,
        // maps to the second-awake menu.
        UI_GiftMenu.GiftType giftType = type == CardModel.EvolveStep.FriendEvol
            ? UI_GiftMenu.GiftType.FirstAwake
            : UI_GiftMenu.GiftType.SecondAwake;

        GiftMenu.Open(chara.Card.name, awakeCost,chara.Card.FiendEvolveDirectionType,
            (ret =>
                {
                    // Declining resumes thinking, sets awakeFlag to 0 and reports (true, false):
                    // the flow succeeded, but nothing was sent.
                    if(ret == false) {
                        // 覚醒しない
                        controller.SetStopThinking(false);
                        chara.Card.awakeFlag = 0;
                        if(onCompleted != null) {
                            onCompleted.Invoke(true, false);
                        }

                        return;
                    }

                    // Each cost must be met by one stockItems entry with the same iId. For
                    // example, a cost of 3 against a held num of 2, or no entry at all, fails the
                    // whole check.
                    var bResult = true;
                    foreach(var cost in awakeCost) {
                        var item = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(o => o.iId == cost.iId);
                        if(item == null || item.num < cost.num) {
                            bResult = false;
                            break;
                        }
                    }

                    if(!bResult) {
                        // アイテムが足りない
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_ITEM_SHORTAGE), null, false);
                        controller.SetStopThinking(false);
                        chara.Card.awakeFlag = 0;
                        if(onCompleted != null) {
                            onCompleted.Invoke(true, false);
                        }

                        return;
                    }

                    // rarity is read before the request because CoroutineRequestAwake replaces
                    // chara.Card with the server's card before calling back. cardBefore in the
                    // second-awake branch is kept for the same reason.
                    var rarity = chara.Card.rarity;
                    switch(type) {
                    case CardModel.EvolveStep.FriendEvol:
                        // 覚醒
                        RequestAwake(chara, success => {
                            if(success) {
                                StartCharaEvolu(chara.Card.cId, rarity);
                                controller.SetStopThinking(false);
                            }

                            if(onCompleted != null) {
                                onCompleted.Invoke(success, true);
                            }
                        });
                        break;
                    default:
                        CardModel.Param cardBefore = chara.Card;
                        RequestAwake(chara, success => {
                            if(success) {
                                StartCharaSecondEvolu(cardBefore);
                                controller.SetStopThinking(false);
                            }

                            if(onCompleted != null) {
                                onCompleted.Invoke(success, true);
                            }
                        });
                        break;
                    }
                }), giftType);
    }

    private void RequestAwake(TownCharacter chara, System.Action<bool> onComplete) {
        StartCoroutine(CoroutineRequestAwake(chara, onComplete));
    }
    /// <summary>
    /// Sends the awake request. On success it updates what the awake changes: the present count
    /// when above 0, and the card in stock, decks and chara. It also updates the matching walk
    /// card, replaces the whole item list, sets the advanced job item info, and stores the memory
    /// event detail when one is returned.
    /// </summary>
    private System.Collections.IEnumerator CoroutineRequestAwake(TownCharacter chara, System.Action<bool> onComplete) {
        InRegulateUI();
        yield return StartCoroutine(WaitForRequest());

        TownCitizenAwakeModel.RequestAwake requestData = new TownCitizenAwakeModel.RequestAwake();
        requestData.ucId = chara.Card.ucId;
        SetWaitRequest(true);
        Singleton<NetworkManager>.I.Request<TownCitizenAwakeModel.RequestAwake, TownCitizenAwakeModel>(
            TownCitizenAwakeModel.RequestAwake.path,
            requestData,
            awakeRet =>
            {
                OutRegulateUI();
                switch(awakeRet.Error) {
                case App.Network.Error.None:

                    // プレゼント数を更新
                    if(awakeRet.result.presentNum > 0) {
                        Singleton<GlobalDataManager>.I.m_Player.status.presentNum = awakeRet.result.presentNum;
                    }

                    if(CheckExtedData(chara.Card, awakeRet.result.card)) {
                        awakeRet.result.card.extendData = chara.Card.extendData;
                    }

                    int cardIndex = Singleton<GlobalDataManager>.I.m_Player.stockCards.FindIndex(o => o.UcId == chara.Card.UcId);
                    if(cardIndex != -1) {
                        Singleton<GlobalDataManager>.I.m_Player.stockCards[cardIndex] = awakeRet.result.card;
                    }

                    foreach(DeckModel.Param deckInfo in Singleton<GlobalDataManager>.I.m_Player.decks) {
                        int unitIndex = deckInfo.units.FindIndex(o => o.Card.UcId == chara.Card.UcId);
                        if(unitIndex != -1) {
                            deckInfo.units[unitIndex].Card = awakeRet.result.card;
                        }
                    }

                    // 歩くカードを更新しておく
                    int walkIndex = Singleton<TownManager>.I.Data.walkCardArr.FindIndex(o => o.UcId == awakeRet.result.walkCard.UcId);
                    // The walk card is matched on the returned walkCard's UcId; if none matches,
                    // the array is left unchanged.
                    if(walkIndex != -1) {
                        Singleton<TownManager>.I.Data.walkCardArr[walkIndex] = awakeRet.result.walkCard;
                    }

                    // アイテムリストを差し替え
                    Singleton<GlobalDataManager>.I.m_Player.stockItems = awakeRet.result.items;

                    Singleton<GlobalDataManager>.I.m_Player.SetAdvancedJobItem(awakeRet.result.advancedJobItemInfo);

                    chara.Card = awakeRet.result.card;

                    // 記憶解放の情報
                    if(awakeRet.result.actionDetail != null) {
                        // CharaEventActionDetail keeps its previous value when the response has no
                        // actionDetail.
                        CharaEventActionDetail = awakeRet.result.actionDetail;
                    }

                    if(onComplete != null) {
                        onComplete.Invoke(true);
                    }
                    SetWaitRequest(false);
                    break;
                default:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(
                        Dialog.Type.YesNo,
                        awakeRet.Error,
                        sel =>
                        {
                            SetWaitRequest(false);
                            // リトライ以外閉じる
                            if(sel == Dialog.Result.Yes) {
                                RequestAwake(chara, onComplete);
                            }
                            else {
                                if(onComplete != null) {
                                    onComplete.Invoke(false);
                                }
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                    break;
                }
            });
    }

    /// <summary>
    /// Loads the town shop list and hands the result to onComplete; a retry passes the same
    /// callback to the new request.
    /// </summary>
    public void RequestShopList(System.Action<TownShopModel.Param> onComplete) {
        StartCoroutine(CoroutineRequestShopList(onComplete));
    }
    private System.Collections.IEnumerator CoroutineRequestShopList(System.Action<TownShopModel.Param> onComplete) {
        InRegulateUI();
        yield return StartCoroutine(WaitForRequest());

        SetWaitRequest(true);
        Singleton<NetworkManager>.I.Request<TownShopModel>(
            TownShopModel.path,
            ret =>
            {
                OutRegulateUI();
                switch(ret.Error) {
                case App.Network.Error.None:
                    if(onComplete != null) {
                        onComplete.Invoke(ret.result);
                    }
                    SetWaitRequest(false);
                    break;
                default:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(
                        Dialog.Type.YesNo,
                        ret.Error,
                        sel =>
                        {
                            SetWaitRequest(false);
                            // リトライ以外閉じる
                            if(sel == Dialog.Result.Yes) {
                                RequestShopList(onComplete);
                            }
                            else {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                    break;
                }
            });
    }

    public void RequestAddCarpenter(System.Action onComplete) {
        StartCoroutine(CoroutineRequestAddCarpenter(onComplete));
    }
    /// <summary>
    /// Asks the server to add a carpenter, sending the current carpenter count and crystal total as
    /// this client holds them.
    /// </summary>
    private System.Collections.IEnumerator CoroutineRequestAddCarpenter(System.Action onComplete) {
        InRegulateUI();
        yield return StartCoroutine(WaitForRequest());

        TownCarpenterModel.RequestAddCarpenter requestData = new TownCarpenterModel.RequestAddCarpenter();
        requestData.nowCarpenterNum = Singleton<GlobalDataManager>.I.m_Player.town.carpenterNum;
        requestData.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;
        SetWaitRequest(true);
        Singleton<NetworkManager>.I.Request<TownCarpenterModel.RequestAddCarpenter, TownCarpenterModel>(
            TownCarpenterModel.RequestAddCarpenter.path,
            requestData,
            ret =>
            {
                OutRegulateUI();
                switch(ret.Error) {
                case App.Network.Error.None:
                // ERR_CRYSTAL_USED_ERR is handled the same as success: crystal, carpenter count
                // and crystalForCarpenter are taken from the result and the town is refreshed.
                case App.Network.Error.ERR_CRYSTAL_USED_ERR:
                    Singleton<GlobalDataManager>.I.m_Player.status.crystal = ret.result.crystal;
                    Singleton<GlobalDataManager>.I.m_Player.town.carpenterNum = ret.result.carpenterNum;
                    Singleton<GlobalDataManager>.I.m_Player.town.crystalForCarpenter = ret.result.crystalForCarpenter;

                    Singleton<TownManager>.I.RefreshTownInfo();

                    Singleton<UIManager>.I.CommonUI.OpenDialog(
                        Dialog.Type.OK, 
                        Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_ADD_CARPENTER_CONFIRM),
                        (Dialog.Result r) =>
                        {
                            if(onComplete != null) {
                                onComplete.Invoke();
                            }
                        }, false);
                    // The request mark is cleared right after the confirm dialog opens, while
                    // onComplete runs only when that dialog is closed.
                    SetWaitRequest(false);
                    break;
                // Both crystal-shortage errors offer the purchase screen. onComplete runs whether
                // the player buys, closes the screen or declines, and the carpenter request is not
                // sent again.
                case App.Network.Error.ERR_CRYSTAL_NOT_ENOUGH:
                case App.Network.Error.ERR_USER_CRYSTAL_EMPTY:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(
                        Dialog.Type.YesNo,
                        Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY),
                        result =>
                        {
                            SetWaitRequest(false);
                            if(result == Dialog.Result.Yes) {
                                // The purchase prefab is loaded from Resources and parented to the
                                // system GUI camera with unit scale and zero local position. Its
                                // close handler destroys it and then calls onComplete, whatever
                                // bPurchased is.
                                GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
                                obj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
                                obj.transform.localScale = Vector3.one;
                                obj.transform.localPosition = Vector3.zero;
                                UI_Purchase purchase = obj.GetComponent<UI_Purchase>();
                                purchase.m_OnClose = (bool bPurchased) => {
                                    Destroy(purchase.gameObject);
                                    if(onComplete != null) {
                                        onComplete.Invoke();
                                    }
                                };
                            }
                            else {
                                if(onComplete != null) {
                                    onComplete.Invoke();
                                }
                            }
                        }, false);
                    break;
                default:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(
                        Dialog.Type.YesNo,
                        ret.Error,
                        sel =>
                        {
                            SetWaitRequest(false);
                            // リトライ以外閉じる
                            if(sel == Dialog.Result.Yes) {
                                RequestAddCarpenter(onComplete);
                            }
                            else {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                    break;
                }
            });
    }

    /// <summary>
    /// Starts ComposeBuildingRequest as a coroutine on this manager with the same target and
    /// callback.
    /// </summary>
    public void ComposeBuilding(Building target, System.Action oncomplete)
    {
        StartCoroutine(ComposeBuildingRequest( target, oncomplete));
    }
}
