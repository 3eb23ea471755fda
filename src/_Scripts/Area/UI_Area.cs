/*
 * Drives the area screen's one-off presentations and the location-specific widgets.
 * OccurChapterTitle decides whether a chapter presentation is due and then starts one of three
 * coroutines: an event chapter prefab, a texture title that fades in and out, or an opening
 * cutscene. On early exit each one invokes onComplete itself, and the cutscene path leaves
 * onComplete to the CutSceneManager completion handler. OpenLocationTalk_Impl hides the area
 * layers while a location talk plays and restores them afterwards. Other methods load the area
 * extend data and build the weapon-enhance door, title and group widgets, all reading the current
 * area and location from GlobalDataManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class UI_Area : UIController
{
    /// <summary>
    /// Loads the location talk prefab and hands it open and close callbacks.
    /// m_IsPlayingLocationTalk is cleared only on the null-route exit or inside the close fade
    /// callback, so it stays set for the whole talk.
    /// </summary>
    IEnumerator OpenLocationTalk_Impl(QuestEventListModel.RouteTalkData routeData)
    {
        if (routeData == null)
        {
            // With no route there is nothing to show, so the playing flag is released at once and
            // no prefab is loaded.
            this.m_IsPlayingLocationTalk = false;
            yield break;
        }
        // Blocks input while the prefab loads. Only the onOpen callback releases it, so if onOpen
        // is never called the block stays on.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        ResourceRequest request = Resources.LoadAsync(UI_LocationTalk.PrefabPath);
        // Polls the async load once per frame until it finishes.
        while (!request.isDone)
        {
            yield return null;
        }
        GameObject locationTalkObj = GameObject.Instantiate(request.asset) as GameObject;
        UI_LocationTalk locationTalk = locationTalkObj.GetComponent<UI_LocationTalk>();
        // Records the current visibility of the four layers before onOpen hides them. onClose can
        // then restore the previous state instead of forcing everything visible; a map that was
        // inactive before the talk stays inactive after it.
        bool isActiveCommonBG = m_CommonBG.activeSelf;
        bool isActivePlaceMap = m_PlaceMap.activeSelf;
        bool isActivePlaceLocation = m_PlaceLocation.activeSelf;
        bool isActiveEnvironment = Singleton<UIManager>.I.UIEnvironmentScreenEffect.activeSelf;
        // Passed to Open as the open callback. It releases the input block and hides the area
        // layers behind the talk UI.
        Action onOpen = delegate ()
        {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
            m_CommonBG.TrySetActive(false);
            m_PlaceMap.TrySetActive(false);
            m_PlaceLocation.TrySetActive(false);
            Singleton<UIManager>.I.UIEnvironmentScreenEffect.TrySetActive(false);
        };
        Action onClose = delegate ()
        {
            // Every restore step runs in the FadeIn completion callback, so the layers reappear
            // under the fade instead of popping in.
            Singleton<TransitionManager>.I.FadeIn(0.1f, 0.2f, delegate ()
            {
                // The talk object is destroyed before the hidden layers are restored to their
                // recorded states.
                GameObject.Destroy(locationTalk.gameObject);
                Singleton<UIManager>.I.UIEnvironmentScreenEffect.TrySetActive(isActiveEnvironment);
                m_PlaceLocation.TrySetActive(isActivePlaceLocation);
                m_PlaceMap.TrySetActive(isActivePlaceMap);
                m_CommonBG.TrySetActive(isActiveCommonBG);
                Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu(0f);
                Singleton<OutGameManager>.I.Menu.ScreenInTopMenu(0f);
                if (m_MapInfo.m_Character != null)
                {
                    m_MapInfo.m_Character.PlayMotionIdle();
                }
                // Reads the last difficulty chosen for the current location so that the refreshed
                // quest list matches what the player last picked.
                int locationID = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;
                AreaModel.Param.Difficulty diff = Singleton<GlobalDataManager>.I.m_CommonSaveData.GetLastSelectEventDifficulty(locationID);
                // クエスト一覧取得
                RequestEventQuestList(delegate ()
                {
                    // Runs when the event quest list request answers. It replaces the quest and
                    // exclusive quest lists and then rebuilds the list UI.
                    m_LocationInfo.m_Quests = Singleton<GlobalDataManager>.I.m_CurrentEvent.GetQuestList(diff);
                    m_LocationInfo.m_ExclusiveQuest = Singleton<GlobalDataManager>.I.m_CurrentEvent.exclusiveQuests;
                    UpdateQuestList();
                });
                // Cleared as soon as the quest request is issued, not when its response arrives.
                m_IsPlayingLocationTalk = false;
            });
        };
        // The coroutine ends right after Open; everything later is driven by the two callbacks.
        locationTalk.Open(this, routeData, onOpen, onClose);
        yield break;
    }

    /// <summary>
    /// Hides the top UI only when a current location exists, its hideTopUI is 1 and place is
    /// Location. For example, hideTopUI 1 with any other place shows it, and a null location always
    /// shows it.
    /// </summary>
    private void ChangeTopUIVisible(UI_Area.Place place)
    {
        LocationModel.Param location = Singleton<GlobalDataManager>.I.m_CurrentLocation;
        if (location != null)
        {
            bool hide = location.hideTopUI == 1 && place == UI_Area.Place.Location;
            if (hide)
            {
                HideTopUI();
            }
            else
            {
                ShowTopUI();
            }
        }
        else
        {
            ShowTopUI();
        }
    }

    private void ShowTopUI()
    {
        // The guard means repeated calls do not restart the slide-in while the menu is already on
        // screen.
        if (!Singleton<OutGameManager>.I.Menu.isInScreenTopMenu)
        {
            Singleton<OutGameManager>.I.Menu.ScreenInTopMenu(1f);
        }
    }

    private void HideTopUI()
    {
        // Slides the menu out only if it is currently on screen, mirroring ShowTopUI.
        if (Singleton<OutGameManager>.I.Menu.isInScreenTopMenu)
        {
            Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu(1f);
        }
    }

    private void PrepareChapterTitle()
    {
        // Closes both menus and shows the chapter title root before the texture title plays.
        // PickupChapterTitle undoes each of these steps.
        Singleton<OutGameManager>.I.Menu.CloseTopMenu();
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
        // The event icon is optional and is null-checked; m_ChapterTitle is not, so it must be
        // assigned.
        if (m_ChapterTitleInfo.m_EventIcon != null)
        {
            m_ChapterTitleInfo.m_EventIcon.gameObject.SetActive(false);
        }
        m_ChapterTitleInfo.m_ChapterTitle.gameObject.SetActive(true);
    }

    private void PickupChapterTitle()
    {
        // Reverses PrepareChapterTitle. Every exit of ChapterTitleCoroutine calls it so the menus
        // come back even when no title is shown.
        Singleton<OutGameManager>.I.Menu.OpenTopMenu();
        Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
        if (m_ChapterTitleInfo.m_EventIcon != null)
        {
            m_ChapterTitleInfo.m_EventIcon.gameObject.SetActive(true);
        }
        m_ChapterTitleInfo.m_ChapterTitle.gameObject.SetActive(false);
    }

    private void OccurChapterTitle(Action onComplete = null)
    {
        // When no presentation is due, the continuation still runs synchronously, so callers can
        // always chain on onComplete.
        if (!HaveToOccurChapterTitle())
        {
            Util.SafeInvoke(onComplete);
            return;
        }

        if (HasEventChapterTitle())
        {
            // The area and title pair is cached before the prefab loads, so HasEventChapterTitle
            // returns false from now on even if the download fails and nothing is shown.
            int areaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId;
            string chapterTitle = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.chapterTitle;
            Singleton<GlobalDataManager>.I.m_CommonSaveData.CacheShowCapterTitle(areaId, chapterTitle);
            StartCoroutine(ChapterCoroutine(onComplete));
            return;
        }

        // ロゴ表示
        if (Singleton<GlobalDataManager>.I.m_CurrentArea.chapterType == 0)
        {
            // A chapterType of 0 selects the texture title; any other value plays the event
            // opening cutscene instead.
            PrepareChapterTitle();
            StartCoroutine(ChapterTitleCoroutine(onComplete));
        }
        else
        {
            // イベント開始演出
            StartCoroutine(ShowEventOpeningCoroutine(onComplete));
        }
    }

    private IEnumerator ChapterCoroutine(Action onComplete)
    {
        // The path is built from the current area's chapterTitle, which HasEventChapterTitle has
        // already confirmed is set before this coroutine starts.
        string pathOpening = GetEventChapterTitlePath();

        bool isFailedDownload = false;
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(
            pathOpening,
            this,
            delegate (AssetModel asset)
            {
                // The load callback only records failure; an Error.None result leaves
                // isFailedDownload false.
                if (asset.Error == App.Network.Error.None)
                {
                    return;
                }

                isFailedDownload = true;
            },
            true, false, true,
            true // アウトゲーム内でリトライ値
        ));

        // A failed download skips the logo but still completes, so the caller's flow continues.
        if (isFailedDownload)
        {
            Util.SafeInvoke(onComplete);
            yield break;
        }

        UnityEngine.Object opObj = Singleton<ResourceManager>.I.Load(pathOpening);
        GameObject logo = (GameObject)GameObject.Instantiate(opObj);
        // Places the logo under the shared logo root and resets its local transform before scaling
        // it.
        logo.transform.parent = Singleton<UIManager>.I.UILogoRoot.transform;
        logo.transform.localPosition = new Vector3(0f, 0f, 0f);
        logo.transform.localRotation = Quaternion.identity;
        logo.transform.localScale = Vector3.one * 800f;
        // The wait runs as a coroutine on the added component, and this coroutine yields until
        // that wait ends. Only then is the asset reference released and onComplete invoked.
        Logo logoObj = logo.AddComponent<Logo>();
        yield return logoObj.StartCoroutine(ChapterTItleCloseWait(logo));
        Singleton<ResourceManager>.I.Unload(pathOpening, this);
        Util.SafeInvoke(onComplete);
    }

    private IEnumerator ChapterTItleCloseWait(GameObject logo)
    {
        // Polls the first Animation found under the logo once per frame and destroys the logo when
        // it stops. If it is not playing at the first check, the logo is destroyed without waiting
        // a frame.
        Animation mainAnim = logo.GetComponentInChildren<Animation>();
        while (mainAnim.isPlaying)
        {
            yield return 0;
        }
        GameObject.Destroy(logo);
    }

    /// <summary>
    /// チャプタータイトル更新
    /// </summary>
    private IEnumerator ChapterTitleCoroutine(Action onComplete = null)
    {
        // GetChapterTitlePath returns empty for area IDs below 2. Those areas restore the menus
        // and complete without loading anything.
        string pathTitle = GetChapterTitlePath();
        if (string.IsNullOrEmpty(pathTitle))
        {
            PickupChapterTitle();
            if (onComplete != null)
            {
                onComplete();
            }
            yield break;
        }

        // チャプタータイトル読込
        m_ChapterTitleInfo.m_TexTitle.gameObject.SetActive(false);
        m_ChapterTitleInfo.m_SpriteBG.gameObject.SetActive(true);
        // The asynchronous load fills the cache first; the synchronous Load then only fetches the
        // result. A null or non-texture result releases the reference and exits.
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(pathTitle, this));
        Texture2D textureTitle = Singleton<ResourceManager>.I.Load(pathTitle) as Texture2D;
        if (textureTitle == null)
        {
            Singleton<ResourceManager>.I.Unload(pathTitle, this);
            PickupChapterTitle();
            if (onComplete != null)
            {
                onComplete();
            }
            yield break;
        }

        m_ChapterTitleInfo.m_TexTitle.gameObject.SetActive(true);
        m_ChapterTitleInfo.m_TexTitle.mainTexture = textureTitle;
        m_ChapterTitleInfo.m_TexTitle.MakePixelPerfect();
        // The title starts fully transparent so the first tween can fade it in from 0.
        m_ChapterTitleInfo.m_TexTitle.alpha = 0f;

        // アニメーション
        bool bVisibleTitle = false;
        // These flags are the handshake between the tweens and the wait loops below. Each
        // completion callback sets its flag from the final alpha instead of simply toggling it.
        bool bVisibleBG = true;

        Action<float> onUpdateTitleAlpha = delegate (float val)
        {
            m_ChapterTitleInfo.m_TexTitle.alpha = val;
        };

        Action onCompleteTitleAlpha = delegate ()
        {
            // A tween ending at alpha 1 sets the flag true and one ending at 0 sets it false. A
            // fade-out that ends at, say, 0.99 still counts as hidden.
            bVisibleTitle = (m_ChapterTitleInfo.m_TexTitle.alpha < 1f) ? false : true;
        };

        Action<float> onUpdateBGAlpha = delegate (float val)
        {
            m_ChapterTitleInfo.m_SpriteBG.alpha = val;
        };

        Action onCompleteBGAlpha = delegate ()
        {
            bVisibleBG = (m_ChapterTitleInfo.m_SpriteBG.alpha < 1f) ? false : true;
        };


        // 背景を半透明化
        m_MapInfo.SetActiveAreaFrontLogo(false);

        // タイトルをフェードイン
        iTween.ValueTo(m_ChapterTitleInfo.m_ChapterTitle.gameObject, iTween.Hash(
            "from", 0
            , "to", 1
            , "time", m_ChapterTitleInfo.m_EaseTimeTitleIn
            , "easeType", m_ChapterTitleInfo.m_EaseTypeTitleIn
            , "oncomplete", onCompleteTitleAlpha
            , "onupdate", onUpdateTitleAlpha
        ));
        // Waits until the fade-in tween reports completion at full alpha.
        while (!bVisibleTitle)
        {
            yield return new WaitForEndOfFrame();
        }

        // タイトル表示維持
        yield return new WaitForSeconds(m_ChapterTitleInfo.m_KeepTime);

        // タイトルをフェードアウト
        iTween.ValueTo(m_ChapterTitleInfo.m_ChapterTitle.gameObject, iTween.Hash(
            "from", 1
            , "to", 0
            , "time", m_ChapterTitleInfo.m_EaseTimeTitleOut
            , "easeType", m_ChapterTitleInfo.m_EaseTypeTitleOut
            , "oncomplete", onCompleteTitleAlpha
            , "onupdate", onUpdateTitleAlpha
        ));

        // Waits for the fade-out to finish; this relies on it ending with alpha below 1.
        while (bVisibleTitle)
        {
            yield return new WaitForEndOfFrame();
        }

        // 背景を元に戻す
        m_MapInfo.SetActiveAreaFrontLogo(true);

        // 背景をフェードアウト
        iTween.ValueTo(m_ChapterTitleInfo.m_ChapterTitle.gameObject, iTween.Hash(
            "from", 1
            , "to", 0
            , "time", m_ChapterTitleInfo.m_EaseTimeBGOut
            , "easeType", m_ChapterTitleInfo.m_EaseTypeBGOut
            , "oncomplete", onCompleteBGAlpha
            , "onupdate", onUpdateBGAlpha
        ));

        // Set to true before any tween, this flag clears only when the background fade completes
        // below alpha 1.
        while (bVisibleBG)
        {
            yield return new WaitForEndOfFrame();
        }

        // チャプタータイトル表示済みとする
        Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationTalk(this.GetTitleName());
        // チャプタータイトル解放
        Singleton<ResourceManager>.I.Unload(pathTitle, this);

        PickupChapterTitle();

        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// イベント開始演出再生
    /// </summary>
    private IEnumerator ShowEventOpeningCoroutine(Action onComplete = null)
    {
        // The menus are closed and the title root shown up front; every exit path below reopens
        // the menus and hides the root again.
        Singleton<OutGameManager>.I.Menu.CloseTopMenu();
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

        m_ChapterTitleInfo.m_ChapterTitle.gameObject.SetActive(true);
        m_ChapterTitleInfo.m_TexTitle.gameObject.SetActive(false);

        string pathOpening = GetEventOpeningPath();
        // For area IDs below 2 the path is empty. This exit does not set the read flag and, unlike
        // the later exits, does not resume BGM.
        if (string.IsNullOrEmpty(pathOpening))
        {
            Singleton<OutGameManager>.I.Menu.OpenTopMenu();
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
            m_ChapterTitleInfo.m_ChapterTitle.gameObject.SetActive(false);
            if (onComplete != null)
            {
                onComplete();
            }
            yield break;
        }

        // 演出開始時にBGM停止
        Singleton<SoundManager>.I.StopBGM(0f);

        bool isFailedDownload = false;
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(
            pathOpening,
            this,
            delegate (AssetModel asset)
            {
                // A failed download is recorded as already played, which keeps the opening from
                // retrying on later visits to this area.
                if (asset.Error != App.Network.Error.None)
                {
                    // 演出を再生済みとして扱う
                    Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationTalk(this.GetTitleName());

                    // ダウンロード失敗時はここでCoroutineを終了させ、演出を再生させない。
                    isFailedDownload = true;
                }
            },
            true, false, true,
            true // アウトゲーム内でリトライ値
        ));
        // Undoes the setup changes, resumes BGM and completes without playing the cutscene.
        if (isFailedDownload)
        {
            Singleton<OutGameManager>.I.Menu.OpenTopMenu();
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
            m_ChapterTitleInfo.m_ChapterTitle.gameObject.SetActive(false);
            Singleton<SoundManager>.I.ResumeBGM();
            if (onComplete != null)
            {
                onComplete();
            }
            yield break;
        }

        UnityEngine.Object opObj = Singleton<ResourceManager>.I.Load(pathOpening);
        // A null asset after a successful load is handled like a download failure, including
        // marking the opening as played.
        if (opObj == null)
        {
            Singleton<OutGameManager>.I.Menu.OpenTopMenu();
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
            m_ChapterTitleInfo.m_ChapterTitle.gameObject.SetActive(false);
            Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationTalk(this.GetTitleName());
            // 演出が再生できなかった場合は、BGMを再開
            Singleton<SoundManager>.I.ResumeBGM();
            if (onComplete != null)
            {
                onComplete();
            }
            yield break;
        }

        // Stops BGM a second time just before the area's opening sound effect plays. Area 12, for
        // example, plays se_cutscene_op_12.
        Singleton<SoundManager>.I.StopBGM(0f);
        Singleton<SoundManager>.I.PlaySE(this.GetEventOpeningSEName(), false, 0f, false, false);

        // The prefab is instantiated, handed to the cutscene manager, and then moved down.
        GameObject openingObj = GameObject.Instantiate(opObj) as GameObject;
        Singleton<CutSceneManager>.I.PlaySimple(openingObj);
        openingObj.transform.localPosition = Vector3.down * 1500.0f;

        // The handler is assigned after PlaySimple and the coroutine then ends. Unloading, menu
        // and BGM restoration, the read flag and onComplete all happen later, when the cutscene
        // manager calls this.
        Singleton<CutSceneManager>.I.onComplete = delegate ()
        {
            Singleton<ResourceManager>.I.Unload(pathOpening, this);
            Singleton<OutGameManager>.I.Menu.OpenTopMenu();
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
            m_ChapterTitleInfo.m_ChapterTitle.gameObject.SetActive(false);
            Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationTalk(this.GetTitleName());
            Singleton<SoundManager>.I.StopSELoop();
            Singleton<SoundManager>.I.ResumeBGM();
            if (onComplete != null)
            {
                onComplete();
            }
        };
    }

    /// <summary>
    /// チャプタータイトル表示可能か
    /// </summary>
    private bool HaveToOccurChapterTitle()
    {
        // Checks run in this order: chapter enabled, location quests present, an unseen event
        // chapter title (which wins outright), then Normal difficulty, area ID at least 2, the
        // area intro check, untouched quests and finally the read flag.
        if (!Singleton<GlobalDataManager>.I.m_CurrentArea.IsChapterEnabled)
        {
            // エリアの読了表示可能フラグを見る
            return false;
        }
        if (m_LocationInfo == null)
        {
            return false;
        }
        if (m_LocationInfo.m_Quests == null)
        {
            return false;
        }

        if (HasEventChapterTitle())
        {
            return true;
        }

        // 難易度最初のクエストでなければダメ
        if (Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty != AreaModel.Param.Difficulty.Normal)
        {
            return false;
        }

        // 新エリア以外では、表示しない。
        if (Singleton<GlobalDataManager>.I.m_CurrentArea.areaId < 2)
        {
            return false;
        }

        // イベントで表示できるかをチェック
        if (!HasEventAreaChapterTitle())
        {
            return false;
        }

        // 表示したことがなければ表示する
        bool hasFirstStep = false;
        // Any quest that is not New, or that has a nonzero beforeRead or afterRead, counts as
        // progress. A list where a single quest has afterRead 1 is enough to stop the
        // presentation.
        m_LocationInfo.m_Quests.ForEach(delegate (QuestModel.Param quest)
        {
            if (quest.QuestStatus != QuestModel.Param.Status.New)
            {
                hasFirstStep = true;
            }
            if (quest.beforeRead > 0 || quest.afterRead > 0)
            {
                hasFirstStep = true;
            }
        });
        if (hasFirstStep)
        {
            return false;
        }

        // 表示したことがあるかチェック
        hasFirstStep = Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk(this.GetTitleName());
        return !hasFirstStep;
    }

    /// <summary>
    /// エリアイントロが表示できるか
    /// </summary>
    private bool HasEventAreaChapterTitle()
    {
        // Returns false whenever any link from the manager to the quest list is missing.
        if (!Singleton<GlobalDataManager>.IsValid())
        {
            return false;
        }
        if (Singleton<GlobalDataManager>.I.m_CurrentArea == null)
        {
            return false;
        }
        if (Singleton<GlobalDataManager>.I.m_CommonSaveData == null)
        {
            return false;
        }
        if (Singleton<GlobalDataManager>.I.m_CurrentArea.questList == null)
        {
            return false;
        }

        if (Singleton<GlobalDataManager>.I.m_CurrentArea.questList.shareHouseStatus != null)
        {
            // Reads the cached state and then records the area, so for areas with a
            // shareHouseStatus this returns true only on the first call per area ID. Areas without
            // one always pass.
            bool flag = !Singleton<GlobalDataManager>.I.m_CommonSaveData.IsCachedShowChapterAreaId(Singleton<GlobalDataManager>.I.m_CurrentArea.areaId);
            Singleton<GlobalDataManager>.I.m_CommonSaveData.CacheShowChapter(Singleton<GlobalDataManager>.I.m_CurrentArea.areaId);
            return flag;
        }

        return true;
    }

    /// <summary>
    /// チャプタータイトルが表示できるか取得
    /// </summary>
    private bool HasEventChapterTitle()
    {
        // Returns true only when a non-empty chapterTitle exists for the current area and that
        // exact area and title pair has not been cached. OccurChapterTitle caches the pair as it
        // starts the presentation.
        if (!Singleton<GlobalDataManager>.IsValid() || Singleton<GlobalDataManager>.I.m_CurrentArea == null || Singleton<GlobalDataManager>.I.m_CurrentArea.questList == null || string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_CurrentArea.questList.chapterTitle))
        {
            return false;
        }

        int areaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId;
        string chapterTitle = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.chapterTitle;
        return !Singleton<GlobalDataManager>.I.m_CommonSaveData.IsCachedShowCapterTitle(areaId, chapterTitle);
    }

    /// <summary>
    /// タイトル名を取得
    /// </summary>
    private string GetTitleName()
    {
        // The D3 format pads to at least three digits: area 5 gives chapter_title005 and area 1234
        // gives chapter_title1234. Areas below 2 give an empty name.
        if (Singleton<GlobalDataManager>.I.m_CurrentArea.areaId < 2)
        {
            return string.Empty;
        }
        return string.Format("chapter_title{0:D3}", Singleton<GlobalDataManager>.I.m_CurrentArea.areaId);
    }

    /// <summary>
    /// パス取得
    /// </summary>
    private string GetChapterTitlePath()
    {
        // Area IDs below 2 have no chapter title texture; the empty result makes
        // ChapterTitleCoroutine finish at once.
        if (Singleton<GlobalDataManager>.I.m_CurrentArea.areaId < 2)
        {
            return string.Empty;
        }
        return string.Format(
            "Area/{0}/chapter_title.png", 
            AreaModel.GetAreaFolderName(
                Singleton<GlobalDataManager>.I.m_CurrentArea.areaId, 
                this.m_areaFolderSuffix
            )
        );
    }

    /// <summary>
    /// イベント開始演出のパスを取得
    /// </summary>
    private string GetEventOpeningPath()
    {
        if (Singleton<GlobalDataManager>.I.m_CurrentArea.areaId < 2)
        {
            return string.Empty;
        }

        // Unlike GetTitleName, the ID is not padded: area 12 gives
        // CutScene/Prefabs/CutScene_op_12.prefab.
        return string.Format(
            "CutScene/Prefabs/CutScene_op_{0}.prefab", 
            Singleton<GlobalDataManager>.I.m_CurrentArea.areaId
        );
    }

    private string GetEventOpeningSEName()
    {
        if (Singleton<GlobalDataManager>.I.m_CurrentArea.areaId < 2)
        {
            return string.Empty;
        }
        return string.Format("se_cutscene_op_{0}", Singleton<GlobalDataManager>.I.m_CurrentArea.areaId);
    }

    /// <summary>
    /// イベントチャプタータイトル演出のパスを取得
    /// </summary>
    private string GetEventChapterTitlePath()
    {
        // This has no area ID guard. Its only caller, ChapterCoroutine, starts only after
        // HasEventChapterTitle has confirmed that questList and chapterTitle exist.
        int areaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId;
        string chapterTitle = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.chapterTitle;
        return string.Format(
            "Area/{0}/Chapter/{1}.prefab",
            AreaModel.GetAreaFolderName(areaId, this.m_areaFolderSuffix), 
            chapterTitle
        );
    }

    public bool IsViewMode
    {
        get
        {
            // View mode is defined solely by whether m_AreaViewMode is assigned.
            return (this.m_AreaViewMode != null);
        }
    }

	public System.Collections.Generic.Dictionary<int, UI_AreaObject> LocationNpcs
    {
        get
        {
            // Returns the live dictionary itself, so callers that change it change this screen's
            // NPC lookup.
            return this.m_locationNpcs;
        }
    }

    public bool HasLocationNpc {
        get
        {
            // The dictionary is keyed by location ID; this checks the current location.
            return this.m_locationNpcs.ContainsKey(Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId);
        }
    }

    public bool HideLocationBg {
        get
        {
            // エリア背景が非表示の場合、ロケーション背景も表示しない
            if (this.m_MapInfo.IsHideLocationBgImg)
            {
                return true;
            }
            // ロケーション上のオブジェクト
            if (this.HasLocationNpc)
            {
                return true;
            }
            // ロケーションが固定背景
            return this.m_hideLocationBgModels.ContainsKey(Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId);
        }
    }

    public UI_AreaObject GetLocationNpcObj(int locationId)
    {
        UI_AreaObject value = null;
        // TryGetValue leaves the value null when the location has no NPC, so callers must handle
        // null.
        this.m_locationNpcs.TryGetValue(locationId, out value);
        return value;
    }
    /// <summary>
    /// エリア背景の改変部分の追加アセットを返す
    /// </summary>
    public string GetPreLoadAssetPathsExtendDataParam()
    {
        // Uses the same path that ExtendDataParamLoad later reads, so the preload list and the
        // actual load agree.
        return AreaExtendData.GetPath(Singleton<GlobalDataManager>.I.m_CurrentArea.areaId, this.m_areaFolderSuffix);
    }


    /// <summary>
    /// エリアExtendData読み込み
    /// </summary>
    public void ExtendDataParamLoad()
    {
        string path_ = AreaExtendData.GetPath(Singleton<GlobalDataManager>.I.m_CurrentArea.areaId, this.m_areaFolderSuffix);
        TextAsset asset_= Singleton<ResourceManager>.I.Load(path_) as TextAsset;
        // A missing extend data asset is treated as fatal and switches out-game to the Fatal scene
        // rather than continuing with default map data.
        if (asset_ == null)
        {
            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
            return;
        }
        // Any exception while deserializing the JSON, applying it or instantiating the extra UI
        // also goes to the Fatal scene. Steps already applied before the exception stay applied.
        try
        {
            AreaExtendData.Param param_ = JSONSerializer.Deserialize<AreaExtendData.Param>(asset_.text);
            m_MapInfo.SetExtendDataParam(param_);
            // The extra map UI is optional. When named, it is loaded from Resources and attached
            // under the map buttons with its local transform reset.
            if ( !string.IsNullOrEmpty(param_.basic_param.extendMapUI) )
            {
                GameObject areaUiObj_ = (GameObject)GameObject.Instantiate(Resources.Load(param_.basic_param.extendMapUI));
                areaUiObj_.transform.SetParent( this.m_MapInfo.m_Buttons.transform);
                areaUiObj_.transform.localScale = Vector3.one;
                areaUiObj_.transform.localPosition=Vector3.zero;
            }
        }
        catch(Exception)
        {
            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
        }

    }

    private void SetShowLocationName(bool flg)
    {
        // A location whose IsShowName is false forces the name off regardless of flg, so callers
        // cannot turn it back on.
        if (!Singleton<GlobalDataManager>.I.m_CurrentLocation.IsShowName())
        {	// ロケーション名非表示のクエストは非表示
            m_showLocationName = false;
            return;
        }
        this.m_showLocationName = flg;
    }

    /// <summary>
    /// 武器強化ロケーションのセットアップ
    /// </summary>
    void SetupWeaponEnhanceLocation()
    {
        // A weapon-enhance location always opens the door UI. With exactly one group it jumps
        // straight to that group; otherwise it uses the remembered group, or shows the group
        // selector when none is remembered.
        var location = Singleton<GlobalDataManager>.I.m_CurrentLocation;
        if (location.IsWeaponEnhance)
        {
            // 武器強化対象なら
            // UI開く
            OpenWeaponEnhanceLocation();
            // グループ数が1なら直接クエストを開く
            if (location.weaponEnhanceGroup.Count == 1)
            {
                // ショートカット
                OpenWeaponEnhanceLocationGroup(location.weaponEnhanceGroup[0]);
            }
            else if (m_selectWeaponEnhanceGroup != null)
            {
                // 選択されたグループのクエスト表示
                OpenWeaponEnhanceLocationGroup(m_selectWeaponEnhanceGroup);
            }
            else
            {
                // グループを選択
                OpenWeaponEnhanceSelectGroup();
            }
        }
        else
        {
            CloseWeaponEnhanceLocation();
        }
    }

    /// <summary>
    /// 武器強化 武器を出す
    /// </summary>
    void OpenWeaponEnhanceDeck()
    {
        // Does nothing unless the current location is weapon-enhance and a group has been
        // selected.
        var location = Singleton<GlobalDataManager>.I.m_CurrentLocation;
        if (!location.IsWeaponEnhance)
        {
            return;
        }

        var selectedWeaponEnhanceGroup = m_selectWeaponEnhanceGroup;
        if (selectedWeaponEnhanceGroup == null)
        {
            return;
        }

        // The title widget is created lazily and shared with OpenWeaponEnhanceLocation through the
        // same field; it is reparented here under the deck, so whichever method runs last owns its
        // placement.
        if (weaponEnhanceTitle == null)
        {
            var weaponEnhanceTitlePrefab = Resources.Load("UI/Prefabs/Area/WeaponEnhance/UI_WeaponEnhanceTitle");
            var obj = (GameObject)GameObject.Instantiate(weaponEnhanceTitlePrefab);
            weaponEnhanceTitle = obj.GetComponent<UI_WeaponEnhanceTitle>();
        }
        weaponEnhanceTitle.transform.parent = m_PlaceDeck.transform;
        weaponEnhanceTitle.transform.localPosition = new Vector3(0, 151, 0);
        weaponEnhanceTitle.transform.localScale = Vector3.one;
        // Both the weapon click and the SetupWeapon callback lead to OnWeaponEnhanceSelect.
        weaponEnhanceTitle.OnClickWeapon = OnWeaponEnhanceSelect;
        var weapon = SelectedWeaponEnhanceTarget;
        weaponEnhanceTitle.SetupWeapon(selectedWeaponEnhanceGroup.name, location.userActionPointInfo, weapon, () =>
        {
            OnWeaponEnhanceSelect();
        });

        // 通常の鉱石ランクは消す
        foreach (Transform child in m_DeckInfo.m_LocationName.transform)
        {
            child.gameObject.SetActive(false);
        }
        m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>().m_SpriteBar.gameObject.SetActive(false);
    }

    /// <summary>
    /// 武器強化 閉じる
    /// </summary>
    void CloseWeaponEnhanceDeck()
    {
        if (weaponEnhanceTitle != null)
        {
            // Destroying the title and nulling the field makes the next Open call instantiate a
            // fresh one.
            GameObject.Destroy(weaponEnhanceTitle.gameObject);
            weaponEnhanceTitle = null;
        }
        // 通常の鉱石ランクを戻す
        foreach (Transform child in m_DeckInfo.m_LocationName.transform)
        {
            child.gameObject.SetActive(true);
        }
        m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>().m_SpriteBar.gameObject.SetActive(true);
    }
    /// <summary>
    /// 武器強化 扉を出す
    /// </summary>
    void OpenWeaponEnhanceLocation()
    {
        var location = Singleton<GlobalDataManager>.I.m_CurrentLocation;
        // The door, like the title, is created only once per screen and reparented on each call.
        if (weaponDoor == null)
        {
            var weaponDoorPrefab = Resources.Load("UI/Prefabs/Area/WeaponEnhance/UI_WeaponEnhanceDoor");
            var obj = (GameObject)GameObject.Instantiate(weaponDoorPrefab);
            weaponDoor = obj.GetComponent<UI_WeaponEnhanceLocationBg>();
        }
        weaponDoor.transform.parent = m_PlaceLocation.transform;
        weaponDoor.transform.localPosition = new Vector3(0, 500, 0);
        weaponDoor.transform.localScale = Vector3.one;
        weaponDoor.Setup(location.userActionPointInfo);

        // 武器名
        if (weaponEnhanceTitle == null)
        {
            var weaponEnhanceTitlePrefab = Resources.Load("UI/Prefabs/Area/WeaponEnhance/UI_WeaponEnhanceTitle");
            var obj = (GameObject)GameObject.Instantiate(weaponEnhanceTitlePrefab);
            weaponEnhanceTitle = obj.GetComponent<UI_WeaponEnhanceTitle>();
        }
        // The same title instance that the deck uses is moved back under the location and set up
        // with the location name instead of a weapon.
        weaponEnhanceTitle.transform.parent = m_PlaceLocation.transform;
        weaponEnhanceTitle.transform.localPosition = new Vector3(0, 90, 0);
        weaponEnhanceTitle.transform.localScale = Vector3.one;
        weaponEnhanceTitle.SetupTitle(location.name, location.userActionPointInfo);
        weaponEnhanceTitle.OnClickWeapon = OnWeaponEnhanceSelect;

        m_PlaceLocation.transform.localPosition = new Vector3(0, -220, 0);

        //　アイテムボタン、鉱石ランク、ロケーション名を消す
        m_LocationInfo.m_BtnDetail.SetActive(false);
        m_LocationInfo.m_LocationName.SetActive(false);
        // SetShowLocationName(false) keeps the location name hidden through the stored flag as
        // well as the deactivated object.
        SetShowLocationName(false);
        m_LocationInfo.m_BtnBackPos.y = -40;
        // クエストがなくても警告を出さない
        m_LocationInfo.m_WarnNoQuest = false;
        m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>().m_SpriteBar.gameObject.SetActive(false);
    }

    /// <summary>
    /// 武器強化 グループ選択
    /// </summary>
    void OpenWeaponEnhanceSelectGroup()
    {
        // The selector is rebuilt on every call: any previous instance is destroyed before a new
        // one is made.
        if (weaponEnhanceGroup != null)
        {
            GameObject.Destroy(weaponEnhanceGroup.gameObject);
        }
        var location = Singleton<GlobalDataManager>.I.m_CurrentLocation;
        var weaponEnhanceGroupParamArr = location.weaponEnhanceGroup.ToArray();

        var weaponEnhanceGroupPrefab = Resources.Load("UI/Prefabs/Area/WeaponEnhance/UI_WeaponEnhanceGroup");
        var obj = (GameObject)GameObject.Instantiate(weaponEnhanceGroupPrefab);
        weaponEnhanceGroup = obj.GetComponent<UI_WeaponEnhanceGroup>();
        weaponEnhanceGroup.transform.parent = m_PlaceLocation.transform;
        weaponEnhanceGroup.transform.localPosition = new Vector3(0, -5, 0);
        weaponEnhanceGroup.transform.localScale = Vector3.one;
        // Picking a group destroys the selector and then opens that group.
        weaponEnhanceGroup.Setup(weaponEnhanceGroupParamArr, group =>
        {
            GameObject.Destroy(weaponEnhanceGroup.gameObject);
            OpenWeaponEnhanceLocationGroup(group);
        });
        // Refreshes the quest list after the selector is shown.
        UpdateQuestList();
    }
}
