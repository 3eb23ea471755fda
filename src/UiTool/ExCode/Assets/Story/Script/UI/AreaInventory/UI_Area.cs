/*
 * Drives the area screen's server requests, button handling and location cleanup. Each request
 * raises or leaves the common FrontalCollider flag, fills GlobalDataManager from the response and
 * then calls its completion callback. Most request failures open a Yes/No dialog: Yes calls the
 * same method again with the same arguments, and No switches to the Fatal out-game scene. Starting
 * a quest follows a fixed chain: the Deck challenge button builds a
 * QuestGenerateModel.RequestSendForm, RequestQuestGenerate runs the startup asset check and then
 * the request, PreProcGotoInGame plays a start jingle, and GotoInGame stores the results and
 * changes to the GoToInGame scene. OnButton picks its action from the clicked GameObject's name
 * and moves between places with ChangePlace.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using App;
using App.Network;
using UnityEngine;

/// <summary>
/// エリア
/// </summary>
public partial class UI_Area : UIController
{
    /// <summary>
    /// 指定のイベントのクエストリストをリクエスト
    /// </summary>
    /// <param name="eventId"></param>
    /// <param name="onComplete"></param>
    private void RequestLocationEventQuestList(int eventId, Action onComplete)
    {
        // CancelChangeOutGame is called on each of the four change buttons that exists. A null
        // button is skipped, so this works on screens where some of these buttons are absent.
        if (difficultButton != null)
        {
            difficultButton.CancelChangeOutGame();
        }
        if (difficultBundleButton != null)
        {
            difficultBundleButton.CancelChangeOutGame();
        }
        if (areaChangeButton != null)
        {
            areaChangeButton.CancelChangeOutGame();
        }
        if (warpChangeButton != null)
        {
            warpChangeButton.CancelChangeOutGame();
        }
        // The flag is set true before the request. It is set false only on success or when the
        // player declines a retry. A Yes retry re-enters this method and sets it again, so it
        // stays on across retries.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        var sendParam = new LocationEventListSendParam()
        {
            eventListId = eventId
        };
        // Everything inside this delegate runs later, when the server responds with the
        // QuestEventListModel for the given event list id.
        Singleton<NetworkManager>.I.Request<LocationEventListSendParam, QuestEventListModel>(QuestEventListModel.URL, sendParam, delegate (QuestEventListModel ret)
        {
            var err = ret.Error;
            switch (err)
            {
                // On success, the action log is sent, the returned event becomes the current
                // event, the open-quest ids are emptied and the collider is released. The screen
                // is then marked as being in location event list mode before the extended UI is
                // preloaded.
                case Error.None:
                    {
                        //-------------------------
                        // イベント移動時のアクションログ送信
                        Singleton<OutGameManager>.I.RequestEventListActionLog();
                        //-------------------------
                        Singleton<GlobalDataManager>.I.m_CurrentEvent = ret.result;

                        // Clearing this also empties what openedQuestIds yields until the ids are
                        // filled again.
                        openQuestIds.Clear();

                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        // OnButton reads this flag when the Location back button is pressed. It
                        // uses it to restore the last event list location before returning to
                        // EventSelect.
                        m_IsLocationEventList = true;

                        // onComplete and CheckQuestListBGM run only after PreloadEventExtendUI
                        // reports that it has finished. Because CheckQuestListBGM sits inside the
                        // null check, passing a null onComplete also skips the BGM check.
                        PreloadEventExtendUI(() =>
                        {
                            if (onComplete != null)
                            {
                                onComplete.Invoke();

                                CheckQuestListBGM();
                            }
                        });

                        break;
                    }
                // Any other error shows the server error in a Yes/No dialog. Yes re-sends the same
                // eventId and onComplete, and this repeats for as long as the player keeps
                // choosing Yes. No releases the collider and moves to the Fatal scene.
                default:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            RequestLocationEventQuestList(eventId, onComplete); //エラーはリトライ
                        }
                        else
                        {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal); //ダイアログは出さない
                        }
                    });
                    break;
            }
        });
    }

    /// <summary>
    /// フレンド募集中のクエストを取得
    /// </summary>
    /// <param name="onComplete"></param>
    private void RequestCoopQuestList(Action onComplete)
    {
        // The send form is flagged with SetIsArea(true) before it is posted to the fixed coop
        // quest list path. This request never touches FrontalCollider, on success or on failure.
        var sendParam = new CoopQuestModelSendParam();
        sendParam.SetIsArea(true);

        Singleton<NetworkManager>.I.Request<CoopQuestModelSendParam, CoopQuestModel>("ajax/coop2/questlist", sendParam, delegate (CoopQuestModel ret)
        {
            var err = ret.Error;
            // param stays null unless the request succeeds. It is then passed to
            // UpdateIsDispNewOnPortalButton unchanged, even when the result itself is null.
            var param = (CoopQuestModel.Param)null;
            switch (err)
            {
                case Error.None:
                    {
                        param = ret.result;
                        // Bingo info and advanced job item info are copied only for a non-null
                        // result. The portal-button update and onComplete still run when the
                        // result is null.
                        if (ret.result != null)
                        {
                            Singleton<GlobalDataManager>.I.SetNewBingoInfo(ret.result.bingoInfo);
                            Singleton<GlobalDataManager>.I.m_Player.SetAdvancedJobItem(ret.result.advancedJobItemInfo);
                        }

                        Singleton<GlobalDataManager>.I.UpdateIsDispNewOnPortalButton(param);

                        onComplete();
                    }
                    break;
                default:
                    // This uses the same retry pattern as the event list request. Yes calls
                    // RequestCoopQuestList again with the same callback, and No goes to the Fatal
                    // scene.
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            RequestCoopQuestList(onComplete); //エラーはリトライ
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal); //ダイアログは出さない
                        }
                    });
                    break;
            }
        });
    }

    /// <summary>
    /// ルーンの記憶TOPリクエスト
    /// </summary>
    /// <param name="onComplete"></param>
    private void RequestJetTravelTop(Action onComplete)
    {
        // This uses the Request overload that takes no send parameter. On success,
        // hasNewRuneMemory is computed from the result by HasNewItemLocation before onComplete
        // runs.
        Singleton<NetworkManager>.I.Request<JetTravelTopModel>(JetTravelTopModel.URL, (ret) =>
        {
            if (ret.Error == Error.None)
            {
                Singleton<GlobalDataManager>.I.hasNewRuneMemory = UI_JetTravelViewBase.HasNewItemLocation(ret.result);
                onComplete();
            }
            else
            {
                // On failure, the Yes/No dialog is built from m_Resources.Error. Yes retries with
                // the same onComplete, and No moves to the Fatal scene.
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, m_Resources.Error, (sel) =>
                   {
                       if (sel == Dialog.Result.Yes)
                       {
                           RequestJetTravelTop(onComplete);//エラーはリトライ
                       }
                       else
                       {
                           SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal); // ダイアログは出さない
                       }
                   });
            }
        });
    }

    /// <summary>
    /// AssetBundleログイン用のアセットDLを行う
    /// </summary>
    /// <param name="onComplete">成功ならTrueを返す</param>
    private void RequestCheckStartupData(System.Action<bool> onComplete)
    {
        // The version check runs as a coroutine started on this component, so Unity ties it to
        // this object's lifetime. The bool it reports is passed unchanged to onComplete, and the
        // caller treats true as permission to send the quest request.
        StartCoroutine(Singleton<GlobalDataManager>.I.assetVersionCheck.CheckVersionStartupDownloadBundles(this, (r) =>
        {
            onComplete.Invoke(r);
        }));
    }

    /// <summary>
    /// クエスト開始（InGameに遷移）リクエスト
    /// </summary>
    /// <param name="sendParam"></param>
    private void RequestQuestGenerate(QuestGenerateModel.RequestSendForm sendParam)
    {
        // The collider is released in different places. GotoInGame releases it on success. The
        // cost-over dialog, the restriction dialog's No choice and the retry dialog's No choice
        // also release it. The scene-changing branches and the early return for a failed asset
        // check do not change it.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        RequestCheckStartupData(delegate (bool isValid)
        {
            // If the startup asset check reports false, no quest generate request is sent at all.
            if (!isValid)
            {
                return;
            }

            // Only the cases that build localized text use msg. The other cases pass ret.Error
            // straight to OpenDialog.
            string msg = string.Empty;

            // The response error selects the flow. None starts the in-game transition, and the
            // activation and open errors reload Area. Cost over stays on this screen, while weapon
            // or accessory over goes to Inn. A restriction violation offers a linked scene, and
            // any other error offers a retry.
            Singleton<NetworkManager>.I.Request<QuestGenerateModel.RequestSendForm, QuestGenerateModel>(QuestGenerateModel.addres, sendParam, delegate (QuestGenerateModel ret)
            {
                var err = ret.Error;
                switch (err)
                {
                    case Error.None:
                        PreProcGotoInGame(ret);
                        break;

                    case Error.ERR_QUEST_NOT_ACTIVATED:
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (sel) =>
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
                        });
                        break;

                    case Error.ERR_QUEST_NOT_OPEN:
                        // The current area is reset through SetCurrentAreaFromPost only when it is
                        // an event area. The Area scene is then reloaded in both cases.
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (sel) =>
                        {
                            if (Singleton<GlobalDataManager>.I.m_CurrentArea.IsEvent)
                            {
                                Singleton<GlobalDataManager>.I.SetCurrentAreaFromPost();
                            }
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
                        });
                        break;

                    case Error.ERR_QUEST_COST_OVER:
                        msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_COST_OVER);
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, (sel) =>
                        {
                            // デッキ表示時にこのエラーが出たら、デッキに戻る
                            m_DeckInfo.m_CurrentDeckNo = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
                            // After the selected deck is reset to the player's saved deck number,
                            // the unit edit list reopens only when the current place is Deck. The
                            // collider is released either way, and the player stays on this scene.
                            if (m_CurrentPlace == Place.Deck)
                            {
                                OpenUnitEditList();
                            }
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        }, false);
                        break;

                    case Error.ERR_QUEST_WEAPON_OVER:
                        msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_WEAPON_OVER);
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, (sel) =>
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
                        }, false);
                        break;

                    case Error.ERR_QUEST_ACCESSORY_OVER:
                        msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_ACCESSORY_OVER);
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, (sel) =>
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
                        }, false);
                        break;

                    case Error.ERR_QUEST_RESTRICT_VIOLATE:
                        {
                            QuestModel.Param quest = Singleton<GlobalDataManager>.I.m_CurrentQuest;
                            // isLockLink needs a non-null restrict with a valid lock link. It
                            // decides both the message text and, after Yes, the destination scene.
                            bool isLockLink = quest.restrict != null && quest.restrict.IsValidLockLink();
                            // A lock link with a non-empty lockDialog shows that text alone.
                            // Otherwise restrict.text, if present, is formatted into the
                            // violation-with-text template, or else the plain violation message is
                            // used. In both of those cases a blank line and the deck change
                            // confirmation are appended.
                            if (isLockLink && !string.IsNullOrEmpty(quest.restrict.lockDialog))
                            {
                                msg = quest.restrict.lockDialog;
                            }
                            else
                            {
                                // restrictにtextがあればそれを出す
                                if (quest.restrict != null && !string.IsNullOrEmpty(quest.restrict.text))
                                {
                                    msg = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE_TEXT), quest.restrict.text);
                                }
                                else
                                {
                                    msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE);
                                }
                                msg = msg + "\n\n" + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONFIRM_DECK_CHANGE);
                            }

                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, (sel) =>
                                {
                                    if (sel == Dialog.Result.Yes)
                                    {
                                        // The destination defaults to Inn. With a lock link, it
                                        // becomes the scene from GetLockLinkScene unless that
                                        // scene is None.
                                        var scene = OutGameManager.Scene.Inn;
                                        if (isLockLink)
                                        {
                                            var lockScene = quest.restrict.GetLockLinkScene();
                                            var lockValueList = quest.restrict.GetLockLinkValueList();
                                            // For a RuneDriver link with at least two values, the
                                            // first value becomes lastWorldId and the second
                                            // becomes nextNormalAreaId, and the start-area info
                                            // view flag is set. For example, the values [3, 12]
                                            // give world 3 and area 12. With fewer values, the
                                            // scene still changes but these fields are left as
                                            // they were.
                                            if (lockScene == OutGameManager.Scene.RuneDriver)
                                            {
                                                if (lockValueList.Count > 1)
                                                {
                                                    Singleton<GlobalDataManager>.I.m_CommonSaveData.lastWorldId = lockValueList[0];
                                                    Singleton<GlobalDataManager>.I.nextNormalAreaId = lockValueList[1];
                                                    Singleton<GlobalDataManager>.I.IsRuneDriverStartAreaInfoView = true;
                                                }
                                            }

                                            if (lockScene != OutGameManager.Scene.None)
                                            {
                                                scene = lockScene;
                                            }
                                        }

                                        SceneManager.ChangeOutGame(scene);
                                    }
                                    else
                                    {
                                        // Choosing No releases the collider and keeps the player
                                        // on this screen, so the deck can be changed.
                                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                    }
                                }, false);
                            break;
                        }
                    default:
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
                            {
                                if (sel == Dialog.Result.Yes)
                                {
                                    // The retry re-sends the same form object, including the quest
                                    // token that was created when the challenge button was
                                    // pressed.
                                    RequestQuestGenerate(sendParam); //エラーはリトライ
                                }
                                else
                                {
                                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal); //ダイアログは出さない
                                }
                            });
                        break;
                }
            });
        });
    }

    /// <summary>
    /// Startupリクエスト完了後
    /// </summary>
    private void PreProcGotoInGame(QuestGenerateModel ret)
    {
        // An empty StartJingle plays the default mission start jingle, and the literal "None"
        // plays nothing. Any other value is loaded as a sound asset and played once loading
        // finishes. Every branch ends by calling GotoInGame.
        if (!string.IsNullOrEmpty(ret.result.StartJingle))
        {
            if (ret.result.StartJingle == "None")
            {
                GotoInGame(ret);
            }
            else
            {
                Singleton<ResourceManager>.I.LoadAsyncRequest(AssetModel.Sound.GetAssetPath(ret.result.StartJingle), this, (asset) =>
                {
                    Singleton<SoundManager>.I.PlaySplitSE(ret.result.StartJingle);
                    GotoInGame(ret);
                });
            }
        }
        else
        {
            Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Missionstart);
            GotoInGame(ret);
        }
    }

    /// <summary>
    /// インゲームへ遷移直前（サーバからの返却後）に行う処理
    /// </summary>
    private void GotoInGame(QuestGenerateModel ret)
    {
        // The overall block is set and the collider released before the global state that the
        // in-game scene reads is written.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
        SetOverAll(true);

        // 闘技場の場合は現在選択中のデッキを書き換えないように（鍵付きデッキを選択中は解放時に選択中のデッキがリセットされるようになってしまう）
        if (!Singleton<GlobalDataManager>.I.IsSpecialDeckBattle())
        {
            // This is the same deck number that the challenge button sent as did in the path that
            // is not a special deck battle.
            Singleton<GlobalDataManager>.I.m_Player.status.deckNo = m_DeckInfo.m_CurrentDeckNo;
        }

        // クエスト開始の返却データを保存
        Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest = ret.result;


        // イベント中クエストかどうかをセーブデータに保存
        Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastQuestEvent = m_IsEventMode;

        // マップ画面を生成するか
        Singleton<GlobalDataManager>.I.m_CommonSaveData.enableLastEventResume = m_IsEventMode;

        // The BGM stops, coop state is cleared, the explore and infinite dungeon flags are reset,
        // and the action point notification time is set from the response. The scene change comes
        // last, after all of these globals are written.
        Singleton<SoundManager>.I.StopBGM();

        // フレンド募集用
        Singleton<CoopManager>.I.Clear();
        Singleton<GlobalDataManager>.I.isExploreQuest = false;
        Singleton<GlobalDataManager>.I.m_IsInfiniteDungeon = false;
        Singleton<GlobalDataManager>.I.SetActionPointNotificationTime(ret.result.userActionPointInfo);
        Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.GoToInGame);
    }

    /// <summary>
    /// フレンドリストの表示ページを切り替える
    /// </summary>
    private void ChangeHelperInfo()
    {
        // The method returns quietly when the friend info or its item list is missing. Otherwise
        // every friend list item changes its page.
        if (m_FriendInfo == null)
        {
            return;
        }
        var friendListItems = m_FriendInfo.m_FriendListItems;
        if (friendListItems == null)
        {
            return;
        }
        foreach (var item in friendListItems)
        {
            item.ChangePage();
        }
    }

    /// <summary>
    /// ボタンが押された場合
    /// </summary>
    /// <param name="buttonObj"></param>
    public void OnButton(GameObject buttonObj)
    {
        // Handlers are matched by the clicked GameObject's name, so renaming a button in a prefab
        // disconnects it. Names that no case matches fall through to default and do nothing there.
        // The board-update prefix check after the switch still runs for every click.
        switch (buttonObj.name)
        {
            case "Button Change Friend Info":
                ChangeHelperInfo();
                break;

            case "Location Image":
                OpenLinkLocationImage();
                break;

            case "Button (btn_back) Location":
                // UI_HelperUserInfoでユニット編集を開いていた場合閉じる
                if (unitEditListOpened)
                {
                    var param = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.changeUnitInfo;
                    if (param.modelId > 0)
                    {
                        StartCoroutine(PopSpecifyUnitArea(param));
                    }
                    else
                    {
                        StartCoroutine(PopLeaderUnitArea(true));
                    }

                    unitEditListOpened = false;
                }

                // The back action follows a fixed order of checks. A selected group in a weapon
                // enhance location with more than one group is cleared, and the group view is
                // rebuilt while staying on Location. Otherwise event mode returns to EventSelect,
                // board quest locations get the special-quest check, and every other case goes to
                // Map.
                if (Singleton<GlobalDataManager>.I.m_CurrentLocation.IsWeaponEnhance && Singleton<GlobalDataManager>.I.m_CurrentLocation.weaponEnhanceGroup.Count > 1 && m_selectWeaponEnhanceGroup != null)
                {
                    m_selectWeaponEnhanceGroup = null;

                    // 切り替えクリア
                    CloseWeaponEnhanceLocation();

                    SetupWeaponEnhanceLocation();
                }
                else if (m_IsEventMode)
                {
                    if (m_IsLocationEventList)
                    {
                        // ロケーション復元
                        var locationId = Singleton<GlobalDataManager>.I.m_CommonSaveData.lastEventListLocationId;
                        // If the saved lastEventListLocationId is not among the area's locations,
                        // m_CurrentLocation is left as it is.
                        var paramLocation = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.locations.Find(o => o.locationId == locationId);
                        if (paramLocation != null)
                        {
                            Singleton<GlobalDataManager>.I.m_CurrentLocation = paramLocation;
                        }
                    }
                    this.ChangePlace(Place.EventSelect);
                }
                else if (Singleton<GlobalDataManager>.I.m_CurrentLocation.IsBoardQuest)
                {
                    // Only in status 2 are this location's quests scanned for an unexpired SPECIAL
                    // board quest. If one exists, the place becomes Map. If none exists,
                    // lastLocationId is zeroed and Area reloads. For example, one expired SPECIAL
                    // quest plus one quest of another type gives no match, so Area reloads.
                    if (Singleton<GlobalDataManager>.I.m_CurrentLocation.eventBoardStatus == 2) // リセット中なら
                    {
                        var filterQuestList = m_LocationInfo.m_Quests.Where(q => q.locationId == Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId);
                        var specialQuestList = filterQuestList.ToList();
                        bool hasSpecialQuest = false;
                        foreach (var quest in specialQuestList)
                        {
                            if (quest.EventBoardQuestType != QuestModel.Param.EventBoardType.SPECIAL || quest.IsExpired)
                            {
                                continue;
                            }

                            hasSpecialQuest = true;
                            break;
                        }

                        if (hasSpecialQuest)
                        {
                            this.ChangePlace(Place.Map);
                        }
                        else
                        {
                            Singleton<GlobalDataManager>.I.m_CommonSaveData.lastLocationId = 0;
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
                        }
                    }
                    else
                    {
                        this.ChangePlace(Place.Map);
                    }
                }
                else
                {
                    this.ChangePlace(Place.Map);
                }
                break;

            case "Button (btn_back) Friend":
                this.ChangePlace(Place.Location);
                break;

            case "Button (btn_back) EventSelect":
                this.ChangePlace(Place.Map);
                break;

            // The event select view is first moved inside immediately, then the sort type is
            // switched with an argument of 1 and the events are re-sorted.
            case "Button (btn_rotation) EventSelect":
                m_EventSelectInfo.MovePositionToInsideImmediate();
                SwitchEventsSortType(1);
                SortEvents();
                break;

            case "Button (btn_coop_no)":
                {
                    bool backspace;
                    // OnCancel reports through backspace whether the coop view is being left, and
                    // only then do the restore and the place change run. Room owners go to Deck in
                    // event tower locations and to Friend elsewhere. Players who are not the owner
                    // go to Map.
                    m_CoopInfo.OnCancel(out backspace);
                    if (backspace)
                    {
                        // UI_HelperUserInfoでユニット編集を開いていた場合閉じる
                        if (unitEditListOpened)
                        {
                            var param = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.changeUnitInfo;
                            if (param.modelId > 0)
                            {
                                StartCoroutine(PopSpecifyUnitArea(param));
                            }
                            else
                            {
                                StartCoroutine(PopLeaderUnitArea(true));
                            }

                            unitEditListOpened = false;
                        }
                        if (Singleton<CoopManager>.I.IsRoomOwner())
                        {
                            this.ChangePlace(Singleton<GlobalDataManager>.I.m_CurrentLocation.IsEventTower ? Place.Deck : Place.Friend);
                        }
                        else
                        {
                            this.ChangePlace(Place.Map);
                        }
                    }
                }
                break;

            case "Coop QuestInfo":
                m_CoopInfo.ShowQuestDetail();
                break;

            case "Coop QuestInfo Detail":
                m_CoopInfo.ShowQuestInfo();
                break;

            case "Button (btn_back) Deck":
                {
                    // The collider is raised before the deck number update. Only when
                    // RequestDeckNoUpdate reports success are the tower coop buttons and passive
                    // item UI destroyed, the place changed and the location player recreated.
                    // Event towers go back to Location, and other locations go back to Friend.
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

                    RequestDeckNoUpdate((isSuccess) =>
                    {
                        if (isSuccess)
                        {
                            m_DeckInfo.DestroyTowerCoopButtons();
                            m_DeckInfo.DestroyPassiveItemUI();
                            this.ChangePlace(Singleton<GlobalDataManager>.I.m_CurrentLocation.IsEventTower ? Place.Location : Place.Friend);

                            CreateLocationPlayer(false);
                        }
                    });
                }
                break;

            case "Button (btn_edit) Deck":
                OpenUnitEditList();
                break;

            case "Button (btn_challenge) Deck":
                {
                    // 初バトル手順－５のみ処理を分ける
                    if (Singleton<GlobalDataManager>.I.m_Tutorial.IsInGameCharaChangeTutorial() &&
                        Singleton<GlobalDataManager>.I.m_Player.decks[m_DeckInfo.m_CurrentDeckNo].HandUnits.Count < 2)
                    {
                        // In the character change tutorial, if the current deck has fewer than two
                        // hand units, a warning talk is shown instead. The break then skips the
                        // quest request entirely.
                        var talk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
                        var info = new UI_SimpleTalk.OpenInfo();
                        var pageInfo = new UI_SimpleTalk.PageInfo();
                        pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_AREA_CHANGE_WARN);
                        pageInfo.SetCharacter(10400010);
                        info.m_PageInfos.Add(pageInfo);
                        talk.Open(info, () =>
                        {
                            DestroySimpleTalk();
                        });
                        break;
                    }

                    // オフライン前提でいく
                    Singleton<NetworkManager>.I.m_IsOnlineMode = false;

                    // A new quest token is created on each press. The quest id always comes from
                    // the current quest. The deck and helper fields depend on whether this is a
                    // special deck battle.
                    var sendParam = new QuestGenerateModel.RequestSendForm();

                    // トークンを作成
                    sendParam.qt = QuestGenerateModel.CreateQuestToken();

                    // クエストID
                    sendParam.qid = Singleton<GlobalDataManager>.I.m_CurrentQuest.questId;

                    // In a special deck battle, the deck number comes from player status, not from
                    // this screen. The helper fields come from the quest NPC whose card UcId
                    // matches the first unit of the special deck. A missing or empty special deck
                    // sends zeros.
                    if (Singleton<GlobalDataManager>.I.IsSpecialDeckBattle())
                    {
                        sendParam.did = Singleton<GlobalDataManager>.I.m_Player.status.deckNo; //闘技場はフレンドより固定デッキ優先で処理
                        var specialDeck = Singleton<GlobalDataManager>.I.EventSpecialDeck;
                        if (specialDeck != null && specialDeck.units.Count > 0)
                        {
                            var unit = specialDeck.units[0];
                            var npc = Singleton<GlobalDataManager>.I.m_CurrentQuest.Npc.Where(p => p.card.UcId == unit.Card.UcId);
                            var first = npc.FirstOrDefault();
                            sendParam.fid = first.userInfo.id;
                            sendParam.fcid = first.Unit.Card.cId;
                            sendParam.fwid = first.Unit.Weapon.wId;
                        }
                        else
                        {
                            sendParam.fid = 0;
                            sendParam.fcid = 0;
                            sendParam.fwid = 0;
                        }
                    }
                    else
                    {
                        // デッキ番号
                        sendParam.did = m_DeckInfo.m_CurrentDeckNo;
                        // Without a selected helper, the friend, card and weapon ids are all sent
                        // as zero.
                        if (Singleton<GlobalDataManager>.I.m_HelperInfo != null)
                        {
                            // フレンドID
                            sendParam.fid = Singleton<GlobalDataManager>.I.m_HelperInfo.userInfo.id;
                            // フレンドのカードID
                            sendParam.fcid = Singleton<GlobalDataManager>.I.m_HelperInfo.Unit.Card.cId;
                            // フレンドの武器ID
                            sendParam.fwid = Singleton<GlobalDataManager>.I.m_HelperInfo.Unit.Weapon.wId;
                        }
                        else
                        {
                            sendParam.fid = 0;
                            sendParam.fcid = 0;
                            sendParam.fwid = 0;
                        }
                    }

                    // フレンドのモンスターID
                    if (Singleton<GlobalDataManager>.I.m_CurrentQuest.IsMonsterHelperQuest)
                    {
                        { sendParam.smid = Singleton<GlobalDataManager>.I.m_HelperMonsterInfo.monster.id; }
                    }

                    // 武器強化クエストの強化対象武器
                    if (Singleton<GlobalDataManager>.I.m_CurrentQuest.GetQuestGameType == Refer.QuestGameType.WeaponEnhance)
                    {
                        // The enhance target is attached only for weapon enhance quests, and the
                        // monster helper id only for monster helper quests. Otherwise these fields
                        // are left as the form's defaults.
                        sendParam.eUwId = Singleton<GlobalDataManager>.I.EnhanceUwId;
                    }

                    // 難易度
                    sendParam.hard = m_IsEventMode
                        ? Singleton<GlobalDataManager>.I.m_CurrentQuest.hard
                        : Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue;

                    // Difficulty comes from the quest itself in event mode and from the saved last
                    // difficulty otherwise. The finished form then goes through the startup check,
                    // the request and the transition.
                    RequestQuestGenerate(sendParam);
                }
                break;

            case "Button (btn_coop_yes)":
                {
                    m_CoopInfo.OnButton();
                    break;
                }
            case "Button (btn_chat_global)":
                {
                    m_CoopInfo.OnGlobalChatButton();
                    break;
                }
            case "Button (btn_coop_invite)":
                {
                    m_CoopInfo.OpenInviteToMulti();
                    break;
                }
            case "Button (btn_change) Coop":
                {
                    m_CoopInfo.ChangeParty(() =>
                    {
                        CreateLocationPlayer(false);
                    });
                    break;
                }
            case "Button Change Location":
                {
                    // The stored index becomes whatever ChangeQuestViewMode returns for the
                    // current index plus one. UpdateBoardQuest uses the same call with 0 to reset
                    // the view.
                    m_LocationInfo.m_ShowParamIndex = ChangeQuestViewMode(m_LocationInfo.m_ShowParamIndex + 1);
                }
                break;

            case "DeckSelect QuestInfo":
                m_DeckInfo.ShowQuestDetail();
                break;

            case "DeckSelect QuestInfo Detail":
                m_DeckInfo.ShowQuestInfo();
                break;

            case "Button Monster Info":
                Singleton<OutGameManager>.I.Menu.OpenMonsterInfoList(transform, null, UI_MonsterInfoList.PageType.Monster);
                break;

            case "Button Rune Memory":
                {
                    // ChangeUIEnable(false) is passed as the callback to ChangeSceneToJetTravel
                    // instead of being called directly.
                    Singleton<OutGameManager>.I.ChangeSceneToJetTravel(() =>
                    {
                        ChangeUIEnable(false);
                    });
                    break;
                }

            default:
                break;
        }

        // This is a prefix match, so any button whose name starts with this text opens the reset
        // dialog. That includes a name that also matched a case above.
        if (buttonObj.name.StartsWith("UI_EventBoardQuestListUpdateButton"))
        {
            UpdateBoardQuest();
        }
    }

    /// <summary>
    /// Opens the board quest reset dialog. It loads the dialog prefab from Resources, parents it
    /// under the location place and moves the item bar and menu out. If the player confirms, the
    /// server data is re-requested, the list is rebuilt and the view is reset. The after-reset
    /// message is then shown.
    /// </summary>
    private void UpdateBoardQuest()
    {
        // メニュー表示
        GameObject menu = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/Area/EventBoardQuest/UI_EventBoardQuestUpdateDialog")) as GameObject;
        // The parent is set directly, so the position and scale are reset afterwards to place the
        // dialog at the place's origin at unit scale.
        menu.transform.parent = m_PlaceLocation.transform;
        menu.transform.localPosition = Vector3.zero;
        menu.transform.localScale = Vector3.one;
        UI_EventBoardQuestMenu uiMenu = menu.GetComponent<UI_EventBoardQuestMenu>();

        Singleton<OutGameManager>.I.Menu.ScreenOutItemAndMenu(0.0f);
        // The dialog is given the board model's reset cost and its before-reset text.
        uiMenu.Open(eventBoardListModel.resetMoney, eventBoardListModel.eventBoardText.beforeResetSeed, (ret) =>
        {
            if (ret) // アイテム消費処理
            {
                Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
                SetOverAll(true);

                // InvokeAfterCoroutine runs the rebuild only after the
                // RequestServerDataCoroutine(true) coroutine has finished.
                Util.InvokeAfterCoroutine(this, StartCoroutine(RequestServerDataCoroutine(true)), () =>
                {
                    UpdateQuestList();
                    m_LocationInfo.m_ShowParamIndex = ChangeQuestViewMode(0);
                    bool _once = false;
                    // _once lets only the first call of the backward-animation callback release
                    // the collider and open the after-reset dialog.
                    m_LocationInfo.AnimateFromBackWard(() =>
                        {
                            if (!_once)
                            {
                                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, eventBoardListModel.eventBoardText.afterResetSeed, (Dialog.Result x) =>
                                {
                                    // The overall block set before the request is lifted only when
                                    // the player closes the after-reset dialog.
                                    SetOverAll(false);

                                }, false);
                                _once = true;
                            }

                        });
                });
            }
            // The menu comes back and the dialog object is destroyed as soon as the callback runs,
            // whether or not the player confirmed. This happens without waiting for the server
            // request.
            Singleton<OutGameManager>.I.Menu.ScreenInItemAndMenu(0.0f);
            Destroy(menu);
        });
    }

    /// <summary>
    /// 現在注視しているパーツを取得
    /// </summary>
    public Place CurrentPlace
    {
        // m_CurrentPlace is the field that the ChangePlace calls in OnButton set and that the
        // cost-over handling checks against Deck.
        get { return m_CurrentPlace; }
    }

    private void CleanUpLocationPrefab()
    {
        // The running player-creation coroutine is stopped and its handle cleared before the
        // characters and the location prefab are destroyed.
        Singleton<GraphicsManager>.I.ResetLightDirection();

        if (m_createLocationPlayer != null)
        {
            StopCoroutine(m_createLocationPlayer);
            m_createLocationPlayer = null;
        }

        m_LocationInfo.DestoryCharacter();
        // Each resource is null- or empty-checked and then reset after release, so a second call
        // skips anything already freed.
        if (null != m_LocationInfo.LocationPrefabObject)
        {
            Destroy(m_LocationInfo.LocationPrefabObject);
            m_LocationInfo.LocationPrefabObject = null;
        }
        if (!string.IsNullOrEmpty(m_LocationPrefabPath))
        {
            // The prefab is unloaded with this component as owner, and the path is emptied so it
            // is not unloaded again.
            Singleton<ResourceManager>.I.Unload(m_LocationPrefabPath, this);
            m_LocationPrefabPath = string.Empty;
        }

        DestroyLocationBg();

        if (m_locationLine != null)
        {
            Destroy(m_locationLine);
            m_locationLine = null;
        }
    }

    /// <summary>
    /// 開放済みクエストID
    /// </summary>
    public IEnumerable<int> openedQuestIds
    {
        // This yields the same openQuestIds collection that RequestLocationEventQuestList clears
        // when a new event list arrives.
        get { return openQuestIds; }
    }
}
