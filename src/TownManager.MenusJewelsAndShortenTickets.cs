/*
 * Opens the town's menus and dialogs, collects stored production from every building in one tap,
 * runs the jewel generator and the build-time shorten ticket through server calls, and works out
 * level-up ranks and build times. Most server helpers share one shape: a public method starts a
 * coroutine, which waits for any pending request with WaitForRequest, marks the manager busy with
 * SetWaitRequest(true), sends the request and clears the busy mark in the response handler. On a
 * generic error, a Yes/No dialog either repeats the same public call or switches to the fatal
 * scene. Jewel generator state is shared through JewelGeneratorParam,
 * LastJewelGeneratorListRequestTime and m_isProgressJewelGetConnecting. TryGetJewel reads all
 * three to avoid sending a new generate request while one is still open.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using App;

public partial class TownManager : Singleton<TownManager>
{
    /// <summary>
    /// Request payload that pairs a static endpoint path with one integer id, in the shape the
    /// other request classes here pass to NetworkManager.Request.
    /// </summary>
    public class RequestObjectDelete
    {
        public static string path = "ajax/city/delete";

        public int id;
    };

    /// <summary>
    /// Comparison for List.Sort that orders keep entries by bId ascending, then by bLevel
    /// ascending, and returns 0 only when both match; for example (3, 2) sorts before (3, 5), which
    /// sorts before (4, 1).
    /// </summary>
    static int SortKeepInfoFunc(TownModel.KeepInfo a, TownModel.KeepInfo b)
    {
        if (a.bId < b.bId)
            return -1;
        if (a.bId > b.bId)
            return 1;
        if (a.bLevel < b.bLevel)
            return -1;
        if (a.bLevel > b.bLevel)
            return 1;
        return 0;
    }

    /// <summary>
    /// Orders buildables by level ascending and treats equal levels as ties; the three comparers
    /// after it use the same ordering.
    /// </summary>
    static int BuildableSortFunc1(TownMasterModel.Buildable a, TownMasterModel.Buildable b)
    {
        if (a.level < b.level)
            return -1;
        if (a.level > b.level)
            return 1;
        return 0;
    }

    static int BuildableSortFunc2(TownMasterModel.Buildable a, TownMasterModel.Buildable b)
    {
        if (a.level < b.level)
            return -1;
        if (a.level > b.level)
            return 1;
        return 0;
    }

    static int BuildableSortFunc3(TownMasterModel.Buildable a, TownMasterModel.Buildable b)
    {
        if (a.level < b.level)
            return -1;
        if (a.level > b.level)
            return 1;
        return 0;
    }

    static int BuildableSortFunc4(TownMasterModel.Buildable a, TownMasterModel.Buildable b)
    {
        if (a.level < b.level)
            return -1;
        if (a.level > b.level)
            return 1;
        return 0;
    }

    // ジュークボックスを開く.
    public void OpenJukeBoxUI()
    {
        // Same entry check as the other balloon menus; the rules are in
        // CanOpenEachMyHomeMenuFromBalloonUI.
        if (CanOpenEachMyHomeMenuFromBalloonUI() == false)
        {
            return;
        }
        // UI準備.
        if (JukeBoxMenu == null)
        {
            // The jukebox menu is created once under TownPanel and then kept, so later calls only
            // reactivate and reopen it. Scale and position are reset so it sits at the panel
            // origin whatever transform the prefab was saved with.
            GameObject Obj = Instantiate(Resources.Load("UI/Prefabs/Town/UI_JukeBoxMenu")) as GameObject;
            Obj.transform.parent      = TownPanel.transform;
            Obj.transform.localScale = Vector3.one;
            Obj.transform.localPosition = Vector3.zero;
            JukeBoxMenu = Obj.GetComponent<UI_JukeBox>();
        }
        // 準備完了、見せます.
        JukeBoxMenu.gameObject.SetActive(true);
        JukeBoxMenu.Open();
    }

    public void OpenAlbumMenu(int buildingId)
    {
        // The album opens only while the town state machine is in Idle or Walking; in any other
        // state the call does nothing.
        TownManager.StateID id = (TownManager.StateID)State.CurrentState.GetID();
        if (id != StateID.Idle && id != StateID.Walking)
        {
            return;
        }

        // OpenUI may return null, so Open is guarded; the close callback gives closing back to the
        // out-game menu.
        var ui = Singleton<OutGameManager>.I.Menu.OpenUI<UI_ShareHouseAlbum>("UI/Prefabs/Area/ShareHouse/UI_ShareHouseAlbum");

        if(ui != null) {
            ui.Open(false, buildingId, null, null, null, () =>
            {
                Singleton<OutGameManager>.I.Menu.CloseUI();
            });
        }
    }

    public void OpenMuseumUI()
    {
        if (CanOpenEachMyHomeMenuFromBalloonUI() == false)
        {
            return;
        }
        // UI準備.
        if (MuseumUI == null)
        {
            // Unlike the jukebox, the museum instance is destroyed on close, so each opening loads
            // a fresh copy from Resources.
            GameObject Obj = Instantiate(Resources.Load("UI/Prefabs/UI_Museum")) as GameObject;
            Obj.transform.SetParent(TownPanel.transform);
            Obj.transform.localScale = Vector3.one;
            Obj.transform.localPosition = Vector3.zero;
            MuseumUI = Obj.GetComponent<UI_Museum>();
        }

        // Building selection is cleared and the town UI slides out over half a second before the
        // museum appears.
        CancelSelectBuilding(null);
        ScreenOutUI(0.5f, false);

        // 準備完了、見せます.
        MuseumUI.gameObject.SetActive(true);
        MuseumUI.Open(() =>
        {
            // On close: destroy the instance, null the field so the next open instantiates again,
            // release assets no longer referenced, and bring the town UI back over one second.
            Destroy(MuseumUI.gameObject);
            MuseumUI = null;
            Resources.UnloadUnusedAssets();
            ScreenInUI(1.0f, true, true, true, true);
        });
    }

    public void OpenJewelGeneratorNotificationSettingsUI()
    {
        CancelSelectBuilding(null);

        // Created on demand; the close callback only nulls the field, so the next call builds a
        // new instance.
        if (JewelGenaeratorNotificationSettings == null)
        {
            GameObject obj = Instantiate(Resources.Load("UI/Prefabs/Town/UI_JewelGeneratorNotificationSettings")) as GameObject;
            obj.transform.parent        = TownPanel.transform;
            obj.transform.localScale    = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            JewelGenaeratorNotificationSettings = obj.GetComponent<UI_JewelGeneratorNotificationSettings>();
        }
        // 準備完了、見せます.
        JewelGenaeratorNotificationSettings.gameObject.SetActive(true);
        JewelGenaeratorNotificationSettings.Open(() => { JewelGenaeratorNotificationSettings = null; });
    }

    public void OpenWebView(Building building)
    {
        CancelSelectBuilding(null);

        // Needs a building whose Info has a webview button entry, plus a web view button
        // component; if either is missing, the call ends after selection was already cancelled.
        if (building == null || building.Info == null || building.Info.webviewButton == null)
        {
            return;
        }
        if (m_WebViewButton == null)
        {
            return;
        }

        // WebView（半透明ボタン）にURLをセット
        m_WebViewButton.SetWebViewUrl(building.Info.webviewButton.url);
        m_WebViewButton.OnOpenURL();
    }

    public void OpenCharaAlbumUI(int buildingId)
    {
        // A new gallery is instantiated on every call under the UI camera, with worldPositionStays
        // false, and destroyed in its own close callback.
        GameObject Obj = Instantiate(Resources.Load("UI/Prefabs/Town/IllustrationGallery/UI_DivaGallery")) as GameObject;
        Obj.transform.SetParent(UIManager.Instance.UICamera.transform, false);
        IllustrationGallery.UI_DivaGallery CharaAlbumUI = Obj.GetComponent<IllustrationGallery.UI_DivaGallery>();

        CharaAlbumUI.Open(buildingId, () =>
        {
            Destroy(CharaAlbumUI.gameObject);
            CharaAlbumUI = null;
        });
    }

    public void OpenTradingCardAlbumUI()
    {
        // The album's static fields are written before the scene change, marking entry from town
        // with both ids set to -1.
        UI_TradingCardAlbum.isFromTown = true;
        UI_TradingCardAlbum.summonQuestId = -1;
        UI_TradingCardAlbum.eventLocationId = -1;
        var oom = Singleton<OutGameManager>.I;
        oom.ChangeScene(OutGameManager.Scene.TradingCardAlbum, true);
    }

    public void AddSetupAsyncDownloadRequestHashList(string path)
    {
        // Hashes are collected only while IsSetupASync is true; a null or empty path, or a null or
        // empty list, adds nothing.
        if (IsSetupASync == true && string.IsNullOrEmpty(path) == false)
        {
            m_SetupAsyncDownloadRequestHashList.Add(ResourceManager.CalculateDownloadHash(path));
        }
    }
    public void AddSetupAsyncDownloadRequestHashList(List<string> paths)
    {
        if (IsSetupASync == true && paths != null && paths.Count > 0)
        {
            // The list overload adds a single hash computed over all paths together, not one entry
            // per path.
            m_SetupAsyncDownloadRequestHashList.Add(ResourceManager.CalculateDownloadHash(paths));
        }
    }

    public void OnAllPickingProductionValue()
    {
        // ++++++ 連続タップ対策 ++++++
        if (IsExploreTransition == true)
        {
            return;
        }
        if (Buildings == null)
        {
            return;
        }
        if (isScreenShotMode == true)
        {
            return;
        }
        if (bQueueGetGoldRequest == true)
        {
            return;
        }
        // Elapsed time since the last collect-all; for example a tap 1.5 s after it is dropped,
        // while one 2.1 s after it goes through.
        TimeSpan span = new TimeSpan(GetNowDateTime().Ticks - LastAllPickupTime.Ticks);
        if (span.TotalSeconds <= 2.0f)
        {
            return;
        }
        // ------ 連続タップ対策 ------

        // 収集する.
        for ( int i = 0 ; i < Buildings.Count ; i++ )
        {
            Building building = Buildings[ i ];
            // Each building holding stored production plays its collect effect and restarts its
            // production timer locally before the server is asked.
            if ( building.IsAccumulateProduction() == true )
            {
                building.GetProductionEffect();
                building.ResetProductionTime();
            }
        }

        // サーバーに問い合わせを行う.
        RequestQueueGetAllGoldValue();

        // 最終クリック日時（秒数制限チェック用も兼ねてる）を保存.
        LastAllPickupTime = GetNowDateTime();

        // 特別な行動をとる建物の場合はあたり判定が出来なくなるため
        // ここで処理を行います
        Building jewelBuilding = SearchJewelBuilding();
        // If a generator is built, its own tapped action runs here, except while its tutorial is
        // running. Otherwise the info is fetched first when not cached, so TryGetJewel has
        // JewelGeneratorParam to check.
        if (jewelBuilding != null)
        {
            JewelGenerator target = jewelBuilding as JewelGenerator;
            if (target != null)
            {
                if (target.DoingTutorial == false)
                {
                    target.TrySpecialActionTapped();
                }
            }
        }
        else
        {
            // ジュエルジェネレータが建設していない場合は比較対象が用意できないため
            // ジュエルジェネレータの情報取得だけおこなっておきます
            if (JewelGeneratorParam == null)
            {
                // onComplete fires only when the info request succeeds, including after a retry;
                // the tutorial error ends the chain without calling TryGetJewel.
                RequestJewelGeneratorInfo((JewelGeneratorInfoModel.Param result) =>
                {
                    TryGetJewel();                
                });
            }
            else
            {
                TryGetJewel();
            }
        }
    }

    /// <summary>
    /// Sends a generate request only when info is loaded, no generate is in progress, userStatus is
    /// Enable and the cooldown has run out.
    /// </summary>
    void TryGetJewel()
    {
        if (JewelGeneratorParam == null)
        {
            return;
        }
        // リクエスト送信中は何もしない
        if (m_isProgressJewelGetConnecting == true)
        {
            return;
        }
        if (JewelGeneratorParam.userStatus != (int)JewelGenerator.UserStatus.Enable)
        {
            return;
        }

        // A result of zero or less means the cooldown has passed; see GetJewelGeneratorRemainTime
        // for how it is measured.
        TimeSpan remainTime = GetJewelGeneratorRemainTime(JewelGeneratorParam.coolEndTime);
        if (remainTime > TimeSpan.Zero)
        {
            return;
        }

        // ステータスが受け取り待ちなら余計なリクエストを減らすためにローカル条件でリクエスト発行可能かどうか確認
        // クールタイムが終了していなければ何もしない
        // クールタイムが終了していたらリクエストを発行する
        m_isProgressJewelGetConnecting = true;

        // 入力ブロック
        UIManager.Instance.CommonUI.FrontalCollider = true;

        // The in-progress flag is cleared only when the result dialog closes, which happens after
        // the info refresh; taps before then stop at the flag check.
        RequestJewelGeneratorGenerate((JewelGeneratorGenerateModel.Param ret) =>
        {
            // 入力ブロック解除
            UIManager.Instance.CommonUI.FrontalCollider = false;

            // The message is built from the generate result before the info refresh, and the
            // present count is copied into player status right away.
            string msg = string.Format(MessageManager.Instance.GetMessage(Message.Common_msg.TOWN_JEWEL_GENERATOR_GENERATED_DIALOG), ret.jewelNum);
            GlobalDataManager.Instance.m_Player.status.presentNum = ret.presentNum;
            Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

            // ダイアログで受け取ったメッセージを表示させた後に情報を更新します
            RequestJewelGeneratorInfo((JewelGeneratorInfoModel.Param result) =>
            {
                // ダイアログの消去でオブジェクトに変化が出るのを抑制するのと
                // ダイアログが開いた後にリクエストがかぶるのを回避するために
                // 表示されるタイミングを見計らってから送信を許可するようにします
                UIManager.Instance.CommonUI.OpenDialog(Dialog.Type.OK, msg, (Dialog.Result r) =>
                {
                    m_isProgressJewelGetConnecting = false;
                });
            });
        });
    }

    /// <summary>
    /// Returns the first building in the list that is a JewelGenerator, or null if there is none.
    /// </summary>
    Building SearchJewelBuilding()
    {
        foreach (var building in buildings)
        {
            var jewelGenerator = building as JewelGenerator;
            if (jewelGenerator != null)
            {
                return building;
            }
        }
        return null;
    }

    bool CanOpenEachMyHomeMenuFromBalloonUI()
    {
        // Balloon menus need MyHome mode outside walking mode, no multi-storage mode and no
        // explore transition.
        if ( Singleton<TownManager>.I.NowPlayingMode != PlayingMode.MyHome ||
             Singleton<TownManager>.I.IsWalkingMode == true)
        {
            return false;
        }
        if (isMultiStorageMode == true)
        {
            return false;
        }
        if (IsExploreTransition == true)
        {
            return false;
        }

        // A targeted building in any move mode other than None also blocks the menus.
        Building currentBuilding = GetTargetBuilding();
        if (currentBuilding != null)
        {
            if (currentBuilding.MoveStateMode != Building.MoveMode.None)
            {
                return false;
            }
        }

        return true;
    }

    public void OpenTownEvolMenu()
    {
        if (CanOpenEachMyHomeMenuFromBalloonUI() == false)
        {
            return;
        }
        // The menu is built only after the evolve list request succeeds; a retry after an error
        // calls OpenTownEvolMenu again, which checks the entry conditions once more.
        StartCoroutine(_OpenTownEvolMenu((bool success) =>
        {
            if (success == true)
            {
                OpenTownEvolMenu_Impl();
            }
        }));
    }

    void OpenTownEvolMenu_Impl()
    {
        // Any earlier instance is destroyed first, so at most one evolve menu exists through this
        // field.
        if (m_TownEvolMenu != null)
        {
            Destroy(m_TownEvolMenu.gameObject);
            m_TownEvolMenu = null;
        }
        var objTownEvolMenu = Resources.Load("UI/Prefabs/Town/EvolMenu/TownEvolMenu");
        var goTownEvolMenu = Instantiate(objTownEvolMenu) as GameObject;
        goTownEvolMenu.transform.SetParent(TownPanel.transform, false);

        m_TownEvolMenu = goTownEvolMenu.GetComponent<TownEvolMenu>();
        // Passes the matching stock cards and the raw evolve list. On close, the menu is destroyed
        // and isReOpen is stored in IsTownEvolMenuReopen.
        m_TownEvolMenu.Open(GetEvolveCardList(), m_EvolveListData, (bool isReOpen) =>
        {
            if (m_TownEvolMenu != null)
            {
                Destroy(m_TownEvolMenu.gameObject);
                m_TownEvolMenu = null;
            }
            IsTownEvolMenuReopen = isReOpen;
        });
    }

    /// <summary>
    /// Maps each evolve entry to the player's stock card with the same ucId, keeping list order and
    /// dropping entries with no match. For example, entries with ucIds 11, 12 and 13, where stock
    /// holds 11 and 13, give two cards.
    /// </summary>
    public List<CardModel.Param> GetEvolveCardList()
    {
        var list = new List<CardModel.Param>();
        {
            for (var i = 0; i < m_EvolveListData.Count; i++)
            {
                var model = m_EvolveListData[i];
                var card = GlobalDataManager.Instance.m_Player.stockCards.Find((CardModel.Param o) => o.ucId == model.ucId);
                if (card != null)
                {
                    list.Add(card);
                }
            }
        }
        return list;
    }

    IEnumerator _OpenTownEvolMenu(System.Action<bool> onCompleted)
    {
        //フェード準備
        InRegulateUI();
        yield return StartCoroutine(WaitForRequest());

        var requestData = new TownCharacterEvolveList.RequestList();

        SetWaitRequest(true);
        NetworkManager.Instance.Request<TownCharacterEvolveList.RequestList, TownCharacterEvolveList>(TownCharacterEvolveList.RequestList.path, requestData, (result) =>
        {
            OutRegulateUI();
            // On an error, choosing Yes restarts the whole open flow through OpenTownEvolMenu, not
            // only this request.
            if (result.Error != App.Network.Error.None)
            {
                UIManager.Instance.CommonUI.OpenDialog(
                    Dialog.Type.YesNo,
                    result.Error,
                    (Dialog.Result sel) =>
                    {
                        SetWaitRequest(false);
                        if (sel == Dialog.Result.Yes)
                        {
                            OpenTownEvolMenu();
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    }
                );
                return;
            }

            // The cached evolve list is replaced, not merged, before onCompleted runs, so
            // GetEvolveCardList sees the fresh data.
            m_EvolveListData.Clear();
            m_EvolveListData.AddRange(result.result.evolveCardArr);
            SetWaitRequest(false);
            if (onCompleted != null)
            {
                onCompleted(true);
            }
        }, string.Empty);
    }


    /// <summary>
    /// The callback gets true and the server's cost on success; after an error, Yes re-enters here
    /// with the same card and callback.
    /// </summary>
    public void RequestEvolveCost(CardModel.Param param, System.Action<bool, TownCharacterEvolveCost.EvolveCost> onCompleted)
    {
        StartCoroutine(_RequestEvolveCost(param, onCompleted));
    }

    IEnumerator _RequestEvolveCost(CardModel.Param param, System.Action<bool, TownCharacterEvolveCost.EvolveCost> onCompleted)
    {
        //フェード準備
        InRegulateUI();
        yield return StartCoroutine(WaitForRequest());

        var requestData = new TownCharacterEvolveCost.RequestCost();
        // Only the card's ucId is sent to the server.
        requestData.ucId = param.ucId;

        SetWaitRequest(true);
        NetworkManager.Instance.Request<TownCharacterEvolveCost.RequestCost, TownCharacterEvolveCost>(TownCharacterEvolveCost.RequestCost.path, requestData, (result) =>
        {
            OutRegulateUI();
            if (result.Error != App.Network.Error.None)
            {
                UIManager.Instance.CommonUI.OpenDialog(
                    Dialog.Type.YesNo,
                    result.Error,
                    (Dialog.Result sel) =>
                    {
                        SetWaitRequest(false);
                        if (sel == Dialog.Result.Yes)
                        {
                            RequestEvolveCost(param, onCompleted);
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    }
                );
                return;
            }

            SetWaitRequest(false);
            if (onCompleted != null)
            {
                onCompleted(true, result.result.evolveCost);
            }
        }, string.Empty);
    }

    // ジュエルジェネレータの情報取得
    public void RequestJewelGeneratorInfo(Action<JewelGeneratorInfoModel.Param> onComplete)
    {
        StartCoroutine(_RequestJewelGeneratorInfo(onComplete));
    }

    IEnumerator _RequestJewelGeneratorInfo(Action<JewelGeneratorInfoModel.Param> onComplete)
    {
        yield return StartCoroutine(WaitForRequest());

        SetWaitRequest(true);

        // This request does not call InRegulateUI, unlike the evolve requests.
        NetworkManager.Instance.Request<JewelGeneratorInfoModel>(JewelGeneratorInfoModel.URL, (JewelGeneratorInfoModel ret) =>
        {
            SetWaitRequest(false);

            // サーバー側が処理に成功した場合のみ処理を通します
            switch (ret.Error)
            {
                // チュートリアル未起動 かつ まだインストールパックを起動していない場合はリトライ不可
                case App.Network.Error.ERR_JEWEL_GENERATOR_TUTORIAL:
                    // The tutorial error is dropped silently: no dialog and no onComplete.
                    break;

                case App.Network.Error.None:                    
                    // The result is cached with the server time of receipt;
                    // GetJewelGeneratorRemainTime measures elapsed time from this stamp.
                    JewelGeneratorParam = ret.result;
                    LastJewelGeneratorListRequestTime = GlobalDataManager.Instance.GetServerTime();                    
                    // チュートリアルフラグを立てる
                    // 実はエリアイン時に必ず通る処理での取得なので
                    // 1度起動したら非常にきれいにフラグが立てられます
                    if (ret.result.userStatus == (int)JewelGenerator.UserStatus.Appear)
                    {
                        // An Appear status sets the tutorial flag in the common save data.
                        GlobalDataManager.Instance.m_CommonSaveData.isJewelGeneratorTutorial = true;
                    }
                    Util.SafeInvoke(onComplete, ret.result);
                    break;

                default:
                    UIManager.Instance.CommonUI.OpenDialog(
                        Dialog.Type.YesNo,
                        ret.Error,
                        (Dialog.Result sel) =>
                        {
                            if (sel == Dialog.Result.Yes)
                            {
                                // Retrying passes the same onComplete, so a later success still
                                // reaches the caller.
                                RequestJewelGeneratorInfo(onComplete);
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        }
                    );
                    break;
            }
        });
    }    

    /// <summary>
    /// coolTime is read as the cooldown left at the last info response. Elapsed server time since
    /// then is subtracted; for example "00:10:00" with 4 minutes passed gives 6 minutes, and with
    /// 12 minutes passed gives -2 minutes. A null string gives zero.
    /// </summary>
    public TimeSpan GetJewelGeneratorRemainTime(string coolTime)
    {
        if (coolTime == null)
        {
            return TimeSpan.Zero;
        }
        // The parsed span is cached with its source string and parsed again only when the string
        // changes.
        if (m_coolTimeStringCache != coolTime)
        {
            m_coolTimeStringCache = coolTime;
            m_coolTimeSpanCache = TimeSpan.Parse(coolTime);
        }

        DateTime serverDateTime = GlobalDataManager.Instance.GetServerTime();
        TimeSpan span = new TimeSpan(serverDateTime.Ticks - LastJewelGeneratorListRequestTime.Ticks);

        return m_coolTimeSpanCache - span;
    }

    // ジュエルジェネレータへのリクエストで宝石を取得する
    public void RequestJewelGeneratorGenerate(Action<JewelGeneratorGenerateModel.Param> onComplete)
    {
        StartCoroutine(_RequestJewelGeneratorGenerate(onComplete));
    }

    IEnumerator _RequestJewelGeneratorGenerate(Action<JewelGeneratorGenerateModel.Param> onComplete)
    {
        yield return StartCoroutine(WaitForRequest());

        SetWaitRequest(true);

        NetworkManager.Instance.Request<JewelGeneratorGenerateModel>(JewelGeneratorGenerateModel.URL, (JewelGeneratorGenerateModel ret) =>
        {
            SetWaitRequest(false);

            switch (ret.Error)
            {
                case App.Network.Error.None:
                    // On success the caller's callback runs first, then the last generate time is
                    // recorded.
                    Util.SafeInvoke(onComplete, ret.result);
                    GlobalDataManager.Instance.SetLastJewelGenerateTime();
                    break;

                case App.Network.Error.ERR_JEWEL_GENERATOR_NOT_AVAILABLE:
                    // Not-available error: the input block is lifted at once, and closing the OK
                    // dialog refreshes the info without a callback and clears the in-progress flag
                    // set by TryGetJewel.
                    UIManager.Instance.CommonUI.OpenDialog(Dialog.Type.OK, MessageManager.Instance.GetMessage(Message.Common_msg.TOWN_ERROR_JEWEL_GENERATOR_NOT_AVAILABLE), (Dialog.Result sel) =>
                    {
                        RequestJewelGeneratorInfo(null);
                        m_isProgressJewelGetConnecting = false;
                    });
                    UIManager.Instance.CommonUI.FrontalCollider = false;
                    break;

                default:
                    // Yes retries with the same callback; any input block set by the caller stays
                    // on until a retried success lifts it in that callback.
                    UIManager.Instance.CommonUI.OpenDialog(
                        Dialog.Type.YesNo,
                        ret.Error,
                        (Dialog.Result sel) =>
                        {
                            if (sel == Dialog.Result.Yes)
                            {
                                RequestJewelGeneratorGenerate(onComplete);
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        }
                    );
                    break;
            }
        });
    }

    // 配置物のお知らせURLを取得します
    public string GetShortenTicketNotificationURL()
    {
        // Returns an empty string until the town master Data is loaded.
        if (Data == null)
        {
            return string.Empty;
        }
        return Data.shortenTicketHelpUrl;
    }


    // 配置物の時間短縮チケットUIを取得します
    public UI_BuildTimeShortenTicketDialog GetShortenTicketDialog()
    {
        // The dialog is cached after it is first created and parented under UIManager's UIParent,
        // not TownPanel.
        if (m_buildTimeShortenTicketdialog != null)
        {
            return m_buildTimeShortenTicketdialog;
        }

        GameObject obj = Instantiate(Resources.Load("UI/Prefabs/Town/UI_BuildTimeShortenTicketDialog")) as GameObject;
        Transform objTransform = obj.transform;
        objTransform.parent = UIManager.Instance.UIParent.transform;
        objTransform.localScale = Vector3.one;
        objTransform.localPosition = Vector3.zero;
        m_buildTimeShortenTicketdialog = obj.GetComponent<UI_BuildTimeShortenTicketDialog>();

        return m_buildTimeShortenTicketdialog;
    }

    // 配置物の建築時間短縮チケットを使います
    public void UseShortenTicket(TownModel.BuiltBuildingInfo _target,ItemModel.Param _ticketParam,Action _oncomplete)
    {
        StartCoroutine(UseShortenTicketRequest(_target,_ticketParam,_oncomplete));
    }

    IEnumerator UseShortenTicketRequest(TownModel.BuiltBuildingInfo _target, ItemModel.Param _ticketParam ,Action _oncomplete)
    {
        // Sends the target building's ubId and the ticket item's iId as stId.
        var reqData = new UseBuildTimeShortenTicketModel.PostParam();
        reqData.ubId = _target.ubId;
        reqData.stId = _ticketParam.iId;

        yield return StartCoroutine(WaitForRequest());
        // The local copy is nulled after its first call, so this response cannot run it twice.
        Action callback = _oncomplete;

        SetWaitRequest(true);
        NetworkManager.Instance.Request<UseBuildTimeShortenTicketModel.PostParam,UseBuildTimeShortenTicketModel>(UseBuildTimeShortenTicketModel.PostParam.path,reqData,(UseBuildTimeShortenTicketModel ret)=>{
            switch (ret.Error)
            {
                // サーバ接続後正常終了で返ってきた場合
                case App.Network.Error.None:
                    // The local building and player data are updated before the busy flag is
                    // cleared and the caller is notified.
                    OnCallbackUseShortenTicketSuccessfully(_target, ret.result);

                    SetWaitRequest(false);
                    if (callback != null)
                    {
                        callback();
                        callback = null;
                    }
                    break;

                // 建設完了
                case App.Network.Error.ERR_CITY_COMPLETED:
                    // An already-completed build is shown with an OK dialog, then the caller's
                    // callback runs as on success, with no local update.
                    UIManager.Instance.CommonUI.OpenDialog(Dialog.Type.OK, MessageManager.Instance.GetMessage(Message.Common_msg.TOWN_ALREADY_COMPLETED), (Dialog.Result sel) =>
                    {
                        SetWaitRequest(false);
                        if(callback != null)
                        {
                            callback();
                            callback = null;
                        }
                    });
                    break;

                // 一番基本となるエラー。セッション切れとか
                default:
                    UIManager.Instance.CommonUI.OpenDialog(
                        Dialog.Type.YesNo,
                        ret.Error,
                        (Dialog.Result sel) =>
                        {
                            SetWaitRequest(false);
                            if (sel == Dialog.Result.Yes)
                            {
                                // Yes resends from the start with the original target, ticket and
                                // callback.
                                UseShortenTicket(_target, _ticketParam, _oncomplete);
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        }
                    );
                    break;
            }
        });
    }

    /// <summary>
    /// Updates local state by the status the server returns. A building still under construction
    /// gets new timing and info. A finished building reloads its model and runs the completion
    /// steps. Both branches then copy user status and items, save the mission token, refresh town
    /// info and overwrite the matching userCityBuildingArr entry with the result.
    /// </summary>
    void OnCallbackUseShortenTicketSuccessfully(TownModel.BuiltBuildingInfo _target,BuiltBuildingModel.Param _result)
    {
        GlobalDataManager DataMgr = GlobalDataManager.Instance;
        int roomMaxNo = DataMgr.m_Player.town.roomMaxNo;

        // 建築前に時間短縮チケットを使用した場合
        if (BuiltBuildingModel.IsConstruct((BuiltBuildingModel.Status)_result.status,roomMaxNo))
        {
            _target = _result;
            Building update = buildings.Find((Building b) => b.Info.ubId == _target.ubId);
            if (update != null)
            {
                update.ConstructStartTime = _result.updatedTime;
                update.Info = _result;
                update.ResetProductionTime();
            }

            DataMgr.m_Player.status = _result.userStatus;
            DataMgr.m_Player.stockItems = _result.items;

            DataMgr.SaveTownMissionAccessToken();
            TownManager.Instance.RefreshTownInfo();

            int index = DataMgr.m_Player.town.userCityBuildingArr.FindIndex(o => o.ubId == _target.ubId);
            DataMgr.m_Player.town.userCityBuildingArr[index].Copy(_target);
           
        }
        else if (BuiltBuildingModel.IsBuilt((BuiltBuildingModel.Status)_result.status, roomMaxNo))
        {
            _target = _result;
            Building update = buildings.Find((Building b) => b.Info.ubId == _target.ubId);

            if (update != null)
            {
                update.Info.bLevel = update.Level;
                update.ConstructStartTime = _result.updatedTime;
                update.Info = _result;
                update.isStartup = false;
                update.ResetProductionTime();

                // The completion steps wait for the new model to finish loading. Complete_Imp is
                // told whether the shop menu is currently shown.
                update.CreateModelObjectAsync(update.GetModelId(), true, (retObj) =>
                {
                    update.OnIdle();
                    update.PlayCompleteEffect();
                    update.ReleaseCarpenters();
                    update.SwitchProgressObjectActive(false);
                    Complete_Imp(update, new BuildingCompleteModel.Param(_result), MainMenu.ShopMenu != null && MainMenu.ShopMenu.gameObject.activeSelf);                  
                });
            }

            PlayerModel.Param playerData = DataMgr.m_Player;
            playerData.status = _result.userStatus;
            playerData.stockItems = _result.items;

            DataMgr.SaveTownMissionAccessToken();
            TownManager.Instance.RefreshTownInfo();

            int index = playerData.town.userCityBuildingArr.FindIndex(o => o.ubId == _target.ubId);
            playerData.town.userCityBuildingArr[index].Copy(_target);
        }
    }

    /// <summary>
    /// マスタデータ.
    /// 指定タウンマスターの現在Lvを上げる場合ユーザランクどうなるか.
    /// </summary>
    public int GetLvUpAbleUserRank(TownMasterModel.Buildable _currentBuildable, TownMasterModel.Buildable _nextBuildable)
    {
        // The next buildable's level is taken as the rank needed. For example, current bLevel 3
        // and next bLevel 4 at level 20 give 20. When both share the same bLevel, the rank comes
        // from GetNextUserRankBuildableLvUp instead.
        int userRank = _nextBuildable.level;    //このLvまで上げられる。

        //作りきってるなら、次のランクで上げられる。
        if (_currentBuildable.bLevel == _nextBuildable.bLevel)
        {
            userRank = TownManager.Instance.GetNextUserRankBuildableLvUp(_currentBuildable.bId, _currentBuildable.bLevel);
        }
        return userRank;
    }

    /// <summary>
    /// マスタデータ.
    /// 指定タウンマスターの現在Lvを上げる場合ユーザランクどうなるか.
    /// </summary>
    public int GetLvUpAbleUserRank(int _bId)
    {
        // Looks up the active and next buildables for bId and hands them to the overload above.
        TownMasterModel.Buildable currentBuildable = TownManager.Instance.GetActiveBuildableInfo(_bId);
        TownMasterModel.Buildable nextBuildable = TownManager.Instance.GetNextBuildableInfo(_bId);
        return GetLvUpAbleUserRank(currentBuildable, nextBuildable);
    }

    /// <summary>
    /// マスタ情報からキャンペーンブーストと職人人数を加味した建築時間を返します
    /// </summary>
    public int GetCalcBuildTime(BuildingModel.BuildingInfo _info, int _carpenterNum)
    {
        if (_info == null)
        {
            // Returns -1 when there is no info; without town data, the master time is returned
            // floored with no boosts.
            return -1;
        }
        float time = _info.time;

        TownModel.Param townData = GlobalDataManager.Instance.m_Player.town;
        if (townData == null)
        {
            return Mathf.FloorToInt(time);
        }

        // +++++ キャンペーンブースト +++++
        if (townData.IsCampaignBoost())
        {
            // The campaign boost scales the time first; for example 600 s at a 0.2 rate becomes
            // 480 s.
            time *= 1.0f - townData.campaignBoostRate;
        }
        // ----- キャンペーンブースト -----

        if (_carpenterNum > 1)
        {
            // Only carpenters beyond the first reduce time; for example 3 carpenters at a 0.1 rate
            // scale 480 s by 0.8, giving 384 s, which is then floored to an int.
            time *= 1.0f - ((_carpenterNum - 1) * townData.carpenterBoostRate);
        }

        return Mathf.FloorToInt(time);
    }
}
