/*
 * Drives the area screen's setup and server round-trips: it reads saved state and server results,
 * builds the asset load list, and creates the banner, series-event button and link list on the
 * map. The request methods share one pattern: on success they store the result in
 * GlobalDataManager and call onComplete; on error a Yes/No dialog either retries the same request
 * or switches to the Fatal scene. GetQuestListAssetPaths must run before CreateBanner, because it
 * picks the banner into m_MapInfo.m_Banner and adds its image path to the load list that
 * CreateBanner later reads from m_Resources.results. Banner clicks and the series-event button
 * lead back into RequestEventQuestList, TryResumeEventQuestList, RequestSeriesEventInfo and
 * OpenSeriesEventMenu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// エリア画面制御クラス
/// </summary>
public partial class UI_Area : UIController
{
    #region 外部公開メソッド

    /// <summary>
    /// Coroutine that joins a multiplayer room from a stored invite code and reports through
    /// onComplete; it calls onComplete(false) and ends at once if inviting is invalid, the invite
    /// key is absent or the code is null or empty.
    /// </summary>
    private IEnumerator InviteToMultiForAreaOpen(System.Action<bool> onComplete)
    {
        if (!GlobalDataManager.I.IsValidInviteToMulti())
        {
            Util.SafeInvoke(onComplete, false);
            yield break;
        }

        if (!GlobalDataManager.I.m_AppArgKeys.ContainsKey(GlobalDataManager.APPARGKEY_INVITETOMULTI))
        {
            Util.SafeInvoke(onComplete, false);
            yield break;
        }

        string inviteCode = GlobalDataManager.I.GetInviteToMultiCode();
        if (string.IsNullOrEmpty(inviteCode))
        {
            Util.SafeInvoke(onComplete, false);
            yield break;
        }

        // Set only inside the network callbacks; the loop at the end keeps the coroutine alive
        // until then, so a caller that yields on it waits for the whole join.
        bool isFInished = false;

        // The callback runs on both success and failure, so the stored invite code is deleted and
        // saved either way and the menu notification icons are refreshed.
        CoopManager.I.JoinRoomWithCode(inviteCode, false, false, false, RoomModel.SlotInfo.Status.WAITING,
            delegate (App.Network.Error error)
        {
            // コードは使い捨て
            PlayerPrefs.DeleteKey(GlobalDataManager.I.m_AppArgKeys[GlobalDataManager.APPARGKEY_INVITETOMULTI]);
            PlayerPrefs.Save();
            if (OutGameManager.IsValid())
                OutGameManager.I.Menu.RefreshBottomMenuNotificationIcons();

            // A failed join still cancels the room, and the result is reported only after
            // CancelRoom answers.
            if (error != App.Network.Error.SUCCESS)
            {
                CoopManager.I.CancelRoom(delegate (bool ret)
                {
                    isFInished = true;
                    Util.SafeInvoke(onComplete, false);
                });
                return;
            }

            // On success the location, quest and quest tips are copied from the joined room only
            // after the map blur-out finishes; onComplete(true) comes last, after
            // GlobalDataManager holds the room's location.
            m_MapInfo.AnimateBlurOut(() =>
            {
                isFInished = true;
                SetCoopLocation(CoopManager.I.RoomInfo.locationInfo);
                GlobalDataManager.I.m_CurrentQuest = CoopManager.I.RoomInfo.questInfo;
                GlobalDataManager.I.SetQuestSpTipsGroups();

                GlobalDataManager.I.m_CurrentLocation = CoopManager.I.RoomInfo.locationInfo;
                Util.SafeInvoke(onComplete, true);
            }, false);
        });

        while (!isFInished)
            yield return null;
    }

    #endregion // 外部公開メソッド

    #region 初期化

    /// <summary>
    /// ローディング中に出すアニメーションをセットアップする
    /// </summary>
    void SetupLoadingAnimation()
    {
        // Reads the current area's quest list; an empty animation name restores the default
        // loading animation and clears the custom flag.
        if (!UIManager.IsValid())
            return;

        if (String.IsNullOrEmpty(GlobalDataManager.I.m_CurrentArea.questList.LoadingAnimationName))
        {
            GraphicsManager.I.LoadingSpriteAnimation = null;
            UIManager.I.CommonUI.SetDefaultLoadingAnimation();
            GraphicsManager.I.IsCustomLoadingAnimationSet = false;
        }
        else
        {
            var param = GlobalDataManager.I.m_CurrentArea.questList;

			var loadedAnimation = ResourceManager.I.Load(AssetModel.LoadingSpriteAnimation.GetPath(param.LoadingAnimationName));

			// If the asset fails to load, the previous animation and flag stay as they were.
			if (loadedAnimation == null)
				return;

			// Replaces the animation only when none is set or the loaded asset's name differs, so
			// the Y offset is also updated only on a change; reloading the same name keeps the old
			// offset.
			if (GraphicsManager.I.LoadingSpriteAnimation == null || GraphicsManager.I.LoadingSpriteAnimation.name != loadedAnimation.name)
            {
				GraphicsManager.I.LoadingSpriteAnimation = loadedAnimation;

				GraphicsManager.I.loadingOffset = new UnityEngine.Vector3(0f, param.LoadingAnimationOffsetY, 0f);
				UIManager.I.CommonUI.SetCustomLoadingAnimation(loadedAnimation);
                GraphicsManager.I.IsCustomLoadingAnimationSet = true;
            }
        }
    }

    /// <summary>
    /// Builds the event banner from the banner chosen in GetQuestListAssetPaths; nothing is created
    /// when the path is null or empty or during the tutorial.
    /// </summary>
    private void CreateBanner(ref string bannerPath, ref DateTime bannerEndDate)
    {
        if (string.IsNullOrEmpty(bannerPath)
            || GlobalDataManager.I.m_Tutorial.IsTutorial())
        {
            return;
        }

        // The texture is looked up by the same path that GetQuestListAssetPaths put on the load
        // list, so that load must have finished before this call.
        Texture2D bannerTexture = m_Resources.results[bannerPath].asset as Texture2D;
        Vector3 lastPosition = new Vector3(350.0f, 350.0f, 0.0f);
        GameObject bannerObj = Instantiate(Resources.Load("UI/Prefabs/UI_EventBanner"), lastPosition, Quaternion.identity) as GameObject;
        bannerObj.transform.parent = m_MapInfo.m_Buttons.transform;
        bannerObj.transform.localScale = Vector3.one;
        bannerObj.transform.localPosition = Vector3.zero;
        var bannerComp = bannerObj.GetComponent<UI_EventBanner>();
        // The banner is stored on m_MapInfo so the end-date callback below can find and destroy
        // it; it starts disabled.
        m_MapInfo.m_EventBanner = bannerComp;
        bannerComp.SetAnchor();
        bannerComp.EndDateUTC = bannerEndDate;
        bannerComp.Open(bannerTexture);
        bannerComp.SetEnable(false);
        bannerComp.OnEndDate = () =>
        {
            // The null check lets this callback run more than once without destroying the object
            // twice.
            if (m_MapInfo.m_EventBanner != null)
            {
                Destroy(m_MapInfo.m_EventBanner.gameObject);
                m_MapInfo.m_EventBanner = null;
            }
        };

        bannerComp.OnClick = (b) =>
        {
            Singleton<SoundManager>.I.Play(SoundManager.SE.decide);
            // Reads m_MapInfo.m_Banner at click time, not when the banner was built; a link type
            // with no case below only plays the decide sound.
            switch (m_MapInfo.m_Banner.LinkType)
            {
                // お知らせ
                case QuestListModel.Param.Banner.LinkTypeIndex.News:
                    NotificationManager.I.Open(GlobalDataManager.NotificationUrl_News);
                    break;
                // イベントクエスト
                case QuestListModel.Param.Banner.LinkTypeIndex.EventQuest:
                    OutGameManager.I.userActionLog.eventList.SetReferer(EventListActionLogModel.eRefererType.Banner);

                    // Fetches the event list first, then tries to reopen the last event location;
                    // see TryResumeEventQuestList.
                    RequestEventQuestList(() =>
                    {
                        TryResumeEventQuestList();
                    });
                    break;
                // 武器ガチャ
                case QuestListModel.Param.Banner.LinkTypeIndex.GachaWeapon:
                    SceneUtil.GotoWeaponGacha();
                    break;
                // 文字、武器をくくってガチャに遷移させる
                case QuestListModel.Param.Banner.LinkTypeIndex.GachaChara:
                case QuestListModel.Param.Banner.LinkTypeIndex.Item:
                case QuestListModel.Param.Banner.LinkTypeIndex.Shop:
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Gacha);
                    break;
                // ポータル
                case QuestListModel.Param.Banner.LinkTypeIndex.Portal:
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Portal);
                    break;
                // エリア
                case QuestListModel.Param.Banner.LinkTypeIndex.Area:
                    // A LinkValue of zero or less is ignored, leaving the player on the current
                    // screen.
                    if (m_MapInfo.m_Banner.LinkValue > 0)
                    {
                        GlobalDataManager.I.m_ChangeAreaId = m_MapInfo.m_Banner.LinkValue;
                        OutGameManager.I.ChangeScene(OutGameManager.Scene.Area);
                    }
                    break;
                // 探索
                case QuestListModel.Param.Banner.LinkTypeIndex.explore:
                    if (GlobalDataManager.I.IsExploreTutorialClear())
                    {
                        // チュートリアルをクリア済みならシーン移動
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Explore);
                    }
                    else
                    {
                        // チュートリアル未クリアの場合
                        UIManager.I.CommonUI.OpenDialog(Dialog.Type.OK,
                        MessageManager.I.GetMessage(Message.Common_msg.ERR_EXPLORE_NOT_OPEN));
                    }
                    break;
                case QuestListModel.Param.Banner.LinkTypeIndex.Vote:
                    OutGameManager.I.ChangeScene(OutGameManager.Scene.Vote);
                    break;
            }
        };
    }

    /// <summary>
    /// Creates the series-event entry button under the top-right anchor and records in save data
    /// which button id was last shown.
    /// </summary>
    private void CreateSeriesEventListEntryButton(SeriesEventModel.ListEntryButtonInfo info)
    {
        var obj = Instantiate(ResourceManager.I.Load(info.GetButtonAssetPath())) as GameObject;
        obj.transform.SetParent(m_MapInfo.m_ButtonsRightTopAnchor.transform);
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = new Vector3(-100.0f, -282.0f, 0.0f);

        // 保存しているデータのボタンと現在のボタンが違えばボタンをアクティブにする（出して良いか悪いか変化無しであればボタン表示を出さないようにする）
        var saveData = GlobalDataManager.I.m_CommonSaveData.GetSeriesEventData(info.listId);
        // The button is shown only when its id differs from the saved lastViewedButtonId; e.g.
        // saved id 3 and info.id 3 gives isShow false, while info.id 4 gives true.
        var isShow = true;
        if (saveData != null)
        {
            if (saveData.lastViewedButtonId == info.id)
                isShow = false;
        }

        // Save data is created or updated after isShow is decided, so the next visit with the same
        // id will not show it.
        if (saveData == null)
        {
            saveData = GlobalDataManager.I.m_CommonSaveData.AddSeriesEventData(info.listId, info.id);
        }
        else
        {
            saveData.lastViewedButtonId = info.id;
        }

        m_MapInfo.m_SeriesEventButton = obj.GetComponent<UI_SeriesEventButton>();
        m_MapInfo.m_SeriesEventButton.Setup(isShow, () =>
        {
            // On the first tap with a url, the notification opens once and the event info is
            // requested only after it closes; later taps request the info directly.
            if (!saveData.isFirstNotificationViewed && !string.IsNullOrEmpty(info.url))
            {
                saveData.isFirstNotificationViewed = true;
                NotificationManager.I.Open(GlobalDataManager.GetNotificationUrl(info.url), _str =>
                {
                    RequestSeriesEventInfo(info.listId, _info =>
                    {
                        OpenSeriesEventMenu(_info, saveData);
                    });
                });
            }
            else
            {
                RequestSeriesEventInfo(info.listId, _info =>
                {
                    OpenSeriesEventMenu(_info, saveData);
                });
            }
        });

        // デフォルトでは非表示にしておく
        m_MapInfo.m_SeriesEventButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Requests series-event data for listId and passes the result to onComplete.
    /// </summary>
    private void RequestSeriesEventInfo(int listId, System.Action<SeriesEventModel.Param> onComplete)
    {
        var param = new SeriesEventModel.SendParam(listId);
        // The frontal collider blocks input during the request; it is cleared when any response
        // arrives, before success or the error dialog is handled.
        UIManager.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request(
            "ajax/package-event/list",
            param,
            delegate (SeriesEventModel ret)
            {
                UIManager.I.CommonUI.FrontalCollider = false;
                App.Network.Error errNo = ret.Error;
                if (errNo == App.Network.Error.SUCCESS)
                {
                    onComplete(ret.result);
                    return;
                }
                UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
                    (Dialog.Result sel) =>
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            // Yes retries with the same arguments, which sets the collider again;
                            // No leaves for the Fatal scene.
                            RequestSeriesEventInfo(listId, onComplete);
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
            },
            string.Empty
        );
    }

    /// <summary>
    /// Instantiates the series-event menu under the system GUI parent and keeps it in
    /// m_seriesEventMenu.
    /// </summary>
    private void OpenSeriesEventMenu(SeriesEventModel.Param info, SeriesEventModel.SaveData saveData)
    {
        var obj = Instantiate(Resources.Load("UI/Prefabs/SeriesEvent/UI_SeriesEventMenu")) as GameObject;
        obj.transform.SetParentAndReset(UIManager.I.SystemGUIParent.transform);
        m_seriesEventMenu = obj.GetComponent<UI_SeriesEventMenu>();
        m_seriesEventMenu.gameObject.SetActive(true);
        // The close callback destroys the menu and clears the field; the null check makes a second
        // close do nothing.
        m_seriesEventMenu.Open(info, saveData, () =>
        {
            // 閉じた時の処理
            if (m_seriesEventMenu != null)
            {
                Destroy(m_seriesEventMenu.gameObject);
                m_seriesEventMenu = null;
            }
        });
    }

    /// <summary>
    /// Starts the coroutine on this component and returns the Coroutine so the caller can yield
    /// until the link list is set up.
    /// </summary>
    private Coroutine CreateLinkToWebList(QuestListModel.Param.LinkToWeb[] buttonModels, EventLevelUpBonusInfo eventLevelUpBonusInfo, UI_AreaMenu uiAreaMenu)
    {
        return this.StartCoroutine(this._CreateLinkToWebList(buttonModels, eventLevelUpBonusInfo, uiAreaMenu));
    }

    private IEnumerator _CreateLinkToWebList(QuestListModel.Param.LinkToWeb[] buttonModels, EventLevelUpBonusInfo eventLevelUpBonusInfo, UI_AreaMenu uiAreaMenu)
    {
        var linkToWebListPrefab = Resources.Load("UI/Prefabs/UI_AreaLinkToWebList");
        var linkToWebListObj = Instantiate(linkToWebListPrefab) as GameObject;
        var linkToWebList = linkToWebListObj.GetComponent<UI_AreaLinkToWebList>();

        linkToWebListObj.transform.parent = m_MapInfo.m_LinkToWebListRoot.transform;
        linkToWebListObj.transform.localPosition = Vector3.zero;
        linkToWebListObj.transform.localRotation = Quaternion.identity;
        linkToWebListObj.transform.localScale = Vector3.one;

        // m_MapInfo.m_LinkToWebList is assigned only after Setup has finished, so it stays unset
        // while setup runs.
        yield return linkToWebList.Setup(buttonModels, eventLevelUpBonusInfo, m_MapInfo.m_AreaMenu);
        m_MapInfo.m_LinkToWebList = linkToWebList;
    }

    #endregion // 初期化

    #region レスポンス整理系メソッド
    /// <summary>
    /// Collects every asset path the area screen needs and returns them in one list; it also sets
    /// the background path refs and, as a side effect, chooses m_MapInfo.m_Banner.
    /// </summary>
    private List<string> GetQuestListAssetPaths(QuestListModel ret, int areaId, AreaModel.Param area, ref string seaDepthPath, ref string mapPath, ref string horizonPath, ref string bannerPath, ref DateTime bannerEndDate)
    {
        List<string> assetPathList = new List<string>();
        // The background, sea-depth, map and horizon paths are the first four entries of the list.
        var imageBGPath = AreaModel.GetImageBGPath(areaId, m_areaFolderSuffix);

        if (GlobalDataManager.I.IsSwitchableBgFlag)
        {
            // With switchable backgrounds, the last quest difficulty's name in lower case picks
            // the sea-depth and map variants.
            var currentSeaDepthPath = GlobalDataManager.I.m_CommonSaveData.LastQuestDifficulty.ToString();
            currentSeaDepthPath = currentSeaDepthPath.ToLower();
            seaDepthPath = AreaModel.GetImageSeaDepthPath(areaId, m_areaFolderSuffix, currentSeaDepthPath);
            mapPath = AreaModel.GetImageMapPath(areaId, m_areaFolderSuffix, currentSeaDepthPath);
        }
        else
        {
            seaDepthPath = AreaModel.GetImageSeaDepthPath(areaId, m_areaFolderSuffix);
            mapPath = AreaModel.GetImageMapPath(areaId, m_areaFolderSuffix);
        }

        // A server map name replaces the map path and also picks the horizon variant; a server
        // horizon name then takes priority, e.g. mapPath "a" and horizonPath "b" yield horizon
        // "b", while mapPath "a" with no horizonPath yields horizon "a".
        if (!string.IsNullOrEmpty(ret.result.mapPath))
        {
            mapPath = AreaModel.GetImageMapPathByName(areaId, m_areaFolderSuffix, ret.result.mapPath);
            horizonPath = AreaModel.GetImageHolizonPath(areaId, m_areaFolderSuffix, ret.result.mapPath);
        }
        else
        {
            horizonPath = AreaModel.GetImageHolizonPath(areaId, m_areaFolderSuffix);
        }
        if (!string.IsNullOrEmpty(ret.result.horizonPath))
        {
            horizonPath = AreaModel.GetImageHolizonPath(areaId, m_areaFolderSuffix, ret.result.horizonPath);
        }

        assetPathList.Add(imageBGPath);
        assetPathList.Add(seaDepthPath);
        assetPathList.Add(mapPath);
        assetPathList.Add(horizonPath);

        if (GlobalDataManager.I.IsSwitchBtnFlag)
        {
            var prefabPath = AreaModel.GetPrefabPath(areaId, m_areaFolderSuffix, "DifficultyButton");
            assetPathList.Add(prefabPath);
        }

        if (area.IsMultiAreaEvent)
        {
            // Both the area-change and warp-change prefabs are taken from the first area's folder,
            // not from areaId's.
            var prefabPath = AreaModel.GetPrefabPath(area.GetFirstArea().areaId, m_areaFolderSuffix, "AreaChangeButtonPrefab");
            assetPathList.Add(prefabPath);
        }

        if (area.IsMultiWarpAreaEvent)
        {
            var prefabPath = AreaModel.GetPrefabPath(area.GetFirstArea().areaId, m_areaFolderSuffix, "WarpChangeButtonPrefab");
            assetPathList.Add(prefabPath);
        }

        // エリア装飾
        if (!string.IsNullOrEmpty(ret.result.areaAsset))
        {
            assetPathList.Add(AreaModel.GetPrefabPath(areaId, m_areaFolderSuffix, ret.result.areaAsset));
        }
        if (!string.IsNullOrEmpty(ret.result.areaBgAsset))
        {
            assetPathList.Add(AreaModel.GetPrefabPath(areaId, m_areaFolderSuffix, ret.result.areaBgAsset));
        }

        // Duplicates are not removed, so a shared icon appears once per location that uses it.
        foreach (var loc in area.questList.locations)
        {
            if (!string.IsNullOrEmpty(loc.IconName))
            {
                assetPathList.Add(AreaModel.GetImageIconPath(areaId, m_areaFolderSuffix, loc.IconName));
            }

            // 接待で出るフキダシ
            if (loc.IsLocationDialog())
            {
                // A valid dialog param adds its own asset only when AssetName is non-empty; a null
                // or invalid param falls back to the default path for the location id.
                if (loc.locationDialogParam != null && loc.locationDialogParam.IsValid())
                {
                    if (!string.IsNullOrEmpty(loc.locationDialogParam.baseInfo.AssetName))
                    {
                        assetPathList.Add(loc.locationDialogParam.baseInfo.AssetName);
                    }
                }
                else
                {
                    assetPathList.Add(LocationDialogParam.GetAssetPath(loc.locationId));
                }
            }

            // ロケーション・さいころ演出
            if (loc.additionalInfo != null)
            {
                var info = loc.additionalInfo;

                var assetPath = info.GetAssetPath();
                if (!string.IsNullOrEmpty(assetPath))
                {
                    assetPathList.Add(assetPath);
                }

                // Effect locations add both the effect prefab and its sound path, with no empty
                // check.
                if (info.IsEffect())
                {
                    assetPathList.Add(info.GetEffectPrefabPath());
                    assetPathList.Add(info.GetSePath());
                }
            }
        }

        // 各イベントのアイコンを取得
        if (!string.IsNullOrEmpty(area.eventIconName))
        {
            assetPathList.Add(AreaModel.GetCommonImageAssetPath(area.eventIconName));
        }

        // 各イベントのフキダシ
        if (area.eventBalloon != null)
        {
            if (!string.IsNullOrEmpty(area.eventBalloon.iconName))
            {
                assetPathList.Add(AreaModel.GetCommonImageAssetPath(area.eventBalloon.iconName));
            }
        }

        // 手持ちカード
        foreach (UnitModel.Param unit in GlobalDataManager.I.m_Player.CurrentDeck.HandUnits)
        {
            assetPathList.Add(unit.Card.GetImagePath(CardModel.Param.ImageKind.Icon));
        }

        // バナー画像
        if (ret.result.banner.Count > 0)
        {
            // Random.Range with int bounds excludes the upper bound, so for 3 banners index is 0,
            // 1 or 2.
            var index = UnityEngine.Random.Range(0, ret.result.banner.Count);
            m_MapInfo.m_Banner = ret.result.banner[index];
            bannerPath = m_MapInfo.m_Banner.GetImagePath();
            bannerEndDate = m_MapInfo.m_Banner.endDateUTC;
            assetPathList.Add(bannerPath);
        }
        else
        {
            // With no banners, bannerPath and bannerEndDate keep the caller's values and
            // m_MapInfo.m_Banner is cleared.
            m_MapInfo.m_Banner = null;
        }

        if (!string.IsNullOrEmpty(ret.result.receptionName))
        {
            assetPathList.Add(AreaModel.GetReceptionPrefabPath(ret.result.receptionName));
        }

        // 特殊ロケーション・アクションをロードに含める
        foreach (var specialLocationActionParam in ret.result.specialLocationActs)
        {
            // 接続するロケーションはあらかじめ読んでおく
            if (!string.IsNullOrEmpty(specialLocationActionParam.prevLocationIconName))
            {
                // The previous location icon is added first so the location it connects to is
                // loaded ahead of the action.
                assetPathList.Add(specialLocationActionParam.GetLocationIconPath(areaId, m_areaFolderSuffix));
            }

            assetPathList.Add(specialLocationActionParam.GetActPrefabPath());
            assetPathList.Add(specialLocationActionParam.GetSePath());
        }

        // 接待ロケーション追加分をロードに含める
        if (m_MapInfo.ReceptionOption != null && m_MapInfo.ReceptionOption.locationSettings != null)
        {
            foreach (var setting in m_MapInfo.ReceptionOption.locationSettings)
            {
                if (!string.IsNullOrEmpty(setting.assetPath))
                {
                    assetPathList.Add(AreaModel.GetAreaLocationAssetPath(setting.assetPath));
                }
            }
        }

        return assetPathList;
    }
    #endregion // レスポンス整理系メソッド

    #region ロケーション系メソッド
    /// <summary>
    /// Returns true when every quest of m_LocationInfo.m_Quests with this locationId is complete; a
    /// location with no quests also gives true.
    /// </summary>
    private bool IsLocationCompleted(int locationId)
    {
        var selectedLocationQuests = from q in m_LocationInfo.m_Quests
                                     where q.locationId == locationId
                                     select q;
        List<QuestModel.Param> questsInLocation = selectedLocationQuests.ToList();
        bool allCleared = true;
        questsInLocation.ForEach((QuestModel.Param q) =>
        {
            if (q.IsComplete == false)
                allCleared = false;
        });
        return allCleared;
    }
    #endregion // ロケーション系メソッド

    #region リクエスト

    /// <summary>
    /// Requests the world list and makes current the world whose id matches the saved lastWorldId.
    /// </summary>
    private void RequestWorldList(System.Action onComplete)
    {
        Singleton<NetworkManager>.I.Request<WorldListModel>(
            WorldListModel.URL,
            (WorldListModel ret) => {
                App.Network.Error errNo = ret.Error;
                if (errNo == App.Network.Error.SUCCESS)
                {
                    var allWorlds = ret.result.worlds;

                    var lastWorldQuery = from w in allWorlds
                                         where w.id == GlobalDataManager.I.m_CommonSaveData.lastWorldId
                                         select w;

                    // When no world matches, the first world is used and its id is saved, so the
                    // list is assumed to have at least one entry.
                    var lastWorld = (lastWorldQuery.Count() > 0)
                            ? lastWorldQuery.FirstOrDefault()
                            : allWorlds[0];

                    GlobalDataManager.I.m_CurrentWorld = lastWorld;
                    GlobalDataManager.I.m_CommonSaveData.lastWorldId = lastWorld.id;
                    onComplete();
                    return;
                }
                UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
                    (Dialog.Result sel) => {
                        if (sel == Dialog.Result.Yes)
                        {
                            RequestWorldList(onComplete);
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    }
                );
            },
            string.Empty
        );
    }

    /// <summary>
    /// エリアデータ取得処理
    /// </summary>
    void RequestAreaList(System.Action onComplete)
    {
        // Sends the current world's id and the account's apHash; the current world must already be
        // set, e.g. by RequestWorldList.
        var sendParam = new AreaListSendParam();
        sendParam.wid = GlobalDataManager.I.m_CurrentWorld.worldId;
        sendParam.apHash = GlobalDataManager.I.m_Account.apHash;
        Singleton<NetworkManager>.I.Request<AreaListSendParam, WorldModel>(
            RuneDriverModel.URL,
            sendParam,
            (WorldModel ret) => {
                App.Network.Error errNo = ret.Error;
                if (errNo == App.Network.Error.SUCCESS)
                {
                    var areas = ret.result.areas;
                    // The areas are stored on the current world before one is picked.
                    GlobalDataManager.I.m_CurrentWorld.areas = areas;

                    var lastAreaQuery = from a in areas
                                     where a.areaId == GlobalDataManager.I.m_CommonSaveData.lastAreaId
                                     select a;

                    // Same choice as for worlds: the saved area, otherwise areas[0], whose id then
                    // becomes the saved lastAreaId.
                    var lastArea = (lastAreaQuery.Count() > 0)
                            ? lastAreaQuery.FirstOrDefault()
                            : areas[0];

                    GlobalDataManager.I.m_CurrentArea = lastArea;
                    GlobalDataManager.I.m_CommonSaveData.lastAreaId = lastArea.areaId;
                    onComplete();
                    return;
                }
                UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
                    (Dialog.Result sel) => {
                        if (sel == Dialog.Result.Yes)
                        {
                            RequestAreaList(onComplete);
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    }
                );
            },
            string.Empty
        );
    }

    /// <summary>
    /// Reopens the last event location when the save data asks for it, otherwise shows event
    /// selection; it runs after RequestEventQuestList has set the current event.
    /// </summary>
    private void TryResumeEventQuestList()
    {
        m_IsEventMode = true;

        bool enableEventModel = false;
        LocationEventModel.Param nextLocationModel = null;

        // Resume happens only when enableLastEventResume is set and a current location exists.
        if (GlobalDataManager.I.m_CommonSaveData.enableLastEventResume)
        {
            var lastEventLocation = GlobalDataManager.I.m_CurrentLocation;

            if (lastEventLocation != null)
            {
                // RequestEventQuestList sets m_IsLocationEventList to false before calling
                // onComplete, so after that request the search uses the current location's id.
                if (m_IsLocationEventList && lastEventLocation.eventListId > 0)
                {
                    // 保存されているロケーションIDの場所を再度選択しなおす
                    int lastLocationId = GlobalDataManager.I.m_CommonSaveData.lastLocationId;
                    nextLocationModel = GlobalDataManager.I.m_CurrentEvent.events.Find(
                                eventloc => eventloc.locationId == lastLocationId);
                    enableEventModel = (nextLocationModel != null);
                }
                else
                {
                    // 検索したロケーションIDの場所を再度選択しなおす
                    nextLocationModel = GlobalDataManager.I.m_CurrentEvent.events.Find(
                                eventloc => eventloc.locationId == lastEventLocation.locationId);
                    enableEventModel = (nextLocationModel != null);
                }
            }
        }

        // Both flags are cleared whether or not a location was found, so a resume is tried only
        // once.
        GlobalDataManager.I.m_CommonSaveData.isLastQuestEvent = false;
        GlobalDataManager.I.m_CommonSaveData.enableLastEventResume = false;

        if (enableEventModel)
        {
            GlobalDataManager.I.m_CurrentLocation = nextLocationModel;
            var lastSelectEventDifficulty = GlobalDataManager.I.m_CommonSaveData.GetLastSelectEventDifficulty(GlobalDataManager.I.m_CurrentLocation.locationId);

            // Grouped locations filter the quests by the saved group id for that location; both
            // paths use the saved difficulty.
            if(nextLocationModel.HasGroupInfo)
            {
                m_LocationInfo.m_Quests = GlobalDataManager.I.m_CurrentEvent.GetGroupedQuestList(lastSelectEventDifficulty,nextLocationModel.GetGroupQuestIds(GlobalDataManager.I.m_CommonSaveData.GetLastSelectEventGroupId(nextLocationModel.locationId)));

            }
            else
            {
                m_LocationInfo.m_Quests = GlobalDataManager.I.m_CurrentEvent.GetQuestList(lastSelectEventDifficulty);
            }
            m_LocationInfo.m_ExclusiveQuest = GlobalDataManager.I.m_CurrentEvent.exclusiveQuests;

            if (TimeManager.IsValid())
                TimeManager.I.ResetMeasurement(TimeMeasurementLogModel.TypeId.EventList);

            // A category of -1 or less keeps the current category.
            if (nextLocationModel.category > -1)
            {
                m_CurrentLocationCategory = nextLocationModel.category;
            }

            ChangePlace(Place.Location, null, false);
        }
        else
        {
            ChangePlace(Place.EventSelect, null, false);
        }
    }

    /// <summary>
    /// Fetches the event quest list, stores it as the current event, renumbers the saved event
    /// location ids, preloads the event UI and then calls onComplete.
    /// </summary>
    private void RequestEventQuestList(System.Action onComplete)
    {
        // Pending out-game scene changes from the difficulty, area-change and warp buttons are
        // cancelled so they do not fire while the event list loads.
        if (difficultButton != null)
            difficultButton.CancelChangeOutGame();
        if (difficultBundleButton != null)
            difficultBundleButton.CancelChangeOutGame();
        if (areaChangeButton != null)
            areaChangeButton.CancelChangeOutGame();
        if (warpChangeButton != null)
            warpChangeButton.CancelChangeOutGame();
        // eventListからの復帰には使わないのでクリア
        GlobalDataManager.I.m_CommonSaveData.lastEventListLocationId = 0;
        // Input is blocked with an invisible collider until preloading finishes or the player
        // chooses the Fatal scene.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;

        Singleton<NetworkManager>.I.Request<QuestEventListModel>(
            QuestEventListModel.URL,
            (QuestEventListModel ret) => {
                App.Network.Error errNo = ret.Error;
                if (errNo == App.Network.Error.SUCCESS)
                {
                    Singleton<OutGameManager>.I.RequestEventListActionLog();
                    GlobalDataManager.I.m_CurrentEvent = ret.result;
                    openQuestIds.Clear();

                    // 得たロケーション情報を精査して更新か番号の入れ替えを行います
                    // これによりクエストに付加されるロケーションが一意になります
                    GlobalDataManager.CommonSaveData commonSaveData = GlobalDataManager.I.m_CommonSaveData;
                    // Records for locations that are no longer in the event are cleaned first;
                    // then each location without a record gets one.
                    commonSaveData.CleanEventLocationIdRecord(GlobalDataManager.I.m_CurrentEvent.events);
                    var placeId = 0;
                    for (var i = 0; i < GlobalDataManager.I.m_CurrentEvent.events.Count; i++)
                    {
                        var loc = GlobalDataManager.I.m_CurrentEvent.events[i];
                        if (!commonSaveData.DoesExistEventLocationIdRecord(loc.locationId))
                        {
                            // Ids below 10000 are appended; others are inserted with a running
                            // placeId that grows only on inserts, e.g. new ids 5, 10001, 10002
                            // give an append for 5, then 10001 with 0 and 10002 with 1.
                            if (10000 > loc.locationId)
                            {
                                commonSaveData.AddEventLocationIdRecord(loc.locationId);
                            }
                            else
                            {
                                commonSaveData.InsertEventLocationIdRecord(loc.locationId, placeId);
                                ++placeId;
                            }
                        }
                    }

                    m_IsLocationEventList = false;
                    PreloadEventExtendUI(
                        () =>
                        {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = true;

                            // onComplete may be null; the collider is released before it runs.
                            if(null != onComplete)
                            {
                                onComplete.Invoke();
                            }
                        });
                    return;
                }
                UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
                    (Dialog.Result sel) => {
                        if (sel == Dialog.Result.Yes)
                        {
                            // The retry keeps the collider active; only the No branch releases it
                            // before leaving for the Fatal scene.
                            RequestEventQuestList(onComplete);
                        }
                        else
                        {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = true;
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    }
                );
            },
            string.Empty
        );
    }

    #endregion // リクエスト
}
