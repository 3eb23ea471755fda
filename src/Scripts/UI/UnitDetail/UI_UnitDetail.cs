/*
 * Drives a unit detail screen. Open resets the view, hides the top and bottom menus, and decides
 * from the player's stock cards whether the unit is owned (or four-star). It sets up the story
 * buttons and an icon, then requests card detail from the server, adding weapon detail when the
 * player flag allows. On success, OpenImmediate fills the parameter, skill, description and record
 * pages, starts the LoadUnitImage coroutine for card art, frame, background prefab and rune-drive
 * textures, and switches voice and BGM. Page swipes come in through the UICenterOnChild onStart
 * event and slide the art anchors and update arrows and dots. Taps are dispatched by GameObject
 * name in OnButton, and closing restores the HUD and calls the caller's callback.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Ui_ユニット詳細.
/// </summary>
public class UI_UnitDetail : MonoBehaviour
{
    //--------------------------------------------------------------------------
    // Interface:

    /// <summary>
    /// Initialize this instance.
    /// </summary>
    void Awake()
    {
        // Subscribed here and removed in OnDestroy, so the centering handler is attached for
        // exactly the lifetime of this component.
        m_UICenterOfChild.onStart += OnCenterOfChild;
        gameObject.AddComponent<MaterialDisposer>();
    }

    /// <summary>
    /// Use this for initialization
    /// </summary>
    void Start()
    {
        // Without an assigned panel, the field defaults of 600 by 800 stay in place, which is
        // portrait, so UpdateImagePosture takes its width-driven branch.
        if (panel != null)
        {
            panelWidth = panel.width;
            panelHeight = panel.height;
        }
        // Must run before the assignments below. baseLocalScaleCharaSpecialImage starts as
        // Vector3.zero, so applying it before it is computed would collapse the three special
        // images to nothing.
        UpdateImagePosture();
        m_TextureFullChara.transform.localPosition = this.baseLocalPosCharaFullImage;
        m_TextureFullChara.transform.localScale = this.baseLocalScaleCharaFullImage;
        m_TextureSpecialChara.transform.localPosition = this.baseLocalPosCharaSpecialImage;
        m_TextureSpecialChara.transform.localScale = this.baseLocalScaleCharaSpecialImage;
        m_TextureSpecialChara2.transform.localPosition = this.baseLocalPosCharaSpecialImage;
        m_TextureSpecialChara2.transform.localScale = this.baseLocalScaleCharaSpecialImage;
        m_TextureSpecialFrame.transform.localPosition = this.baseLocalPosCharaSpecialImage;
        m_TextureSpecialFrame.transform.localScale = this.baseLocalScaleCharaSpecialImage;
    }

    /// <summary>
    /// Update is called once per frame
    /// </summary>
    void Update()
    {
        // The landscape/portrait branch uses the sizes captured once in Start, while the base
        // positions and scales at the end of UpdateImagePosture read panel.height on every call.
        UpdateImagePosture();
    }

    /// <summary>
    /// Fits the four art textures to a 3:4 (width:height) frame based on the panel, then derives
    /// the base position and scale that the full image and the special images return to when not
    /// zoomed. For example, a 1200 by 900 panel gives textures of height 900 and width 675, and a
    /// 600 by 800 panel gives width 600 and height 800.
    /// </summary>
    private void UpdateImagePosture()
    {
        // In landscape the height is fixed to the panel and the width is derived. Otherwise the
        // width is fixed and the height is derived, so the art never exceeds the panel's shorter
        // side in that direction.
        if (panelWidth > panelHeight)
        {
            m_TextureFullChara.height = (int)panelHeight;
            m_TextureFullChara.width = (int)(m_TextureFullChara.height * (3f / 4f));
            m_TextureSpecialChara.height = (int)panelHeight;
            m_TextureSpecialChara.width = (int)(m_TextureSpecialChara.height * (3f / 4f));
            m_TextureSpecialChara2.height = (int)panelHeight;
            m_TextureSpecialChara2.width = (int)(m_TextureSpecialChara.height * (3f / 4f));
            m_TextureSpecialFrame.height = (int)panelHeight;
            m_TextureSpecialFrame.width = (int)(m_TextureSpecialFrame.height * (3f / 4f));
        }
        else
        {
            m_TextureFullChara.width = (int)panelWidth;
            m_TextureFullChara.height = (int)(m_TextureFullChara.width * (4f / 3f));
            m_TextureSpecialChara.width = (int)panelWidth;
            m_TextureSpecialChara.height = (int)(m_TextureSpecialChara.width * (4f / 3f));
            m_TextureSpecialChara2.width = (int)panelWidth;
            m_TextureSpecialChara2.height = (int)(m_TextureSpecialChara.width * (4f / 3f));
            m_TextureSpecialFrame.width = (int)panelWidth;
            m_TextureSpecialFrame.height = (int)(m_TextureSpecialFrame.width * (4f / 3f));
        }

        // Effective vertical extent used to centre the art, which is panel height scaled by the UI
        // manager's ratio. With a ratio of 1 and an 800 panel it stays 800.
        float height = (float)panel.height * Singleton<UIManager>.I.DefaultPerActiveHeightRatio;
        this.baseLocalScaleCharaFullImage = Vector3.one * 0.8f;
        // The full image is shown at 0.8 scale and lifted so its top sits near the top of the
        // area. For example, with height 800 and a texture height of 800: (800 - 640) * 0.5 - 10 =
        // 70.
        this.baseLocalPosCharaFullImage = new Vector3(0, ((height - (float)m_TextureFullChara.height*0.8f) * 0.5f) - 10.0f, 0);
        float marginY = 40f;
        // The special image scale leaves a 40-unit margin top and bottom, then halves the result.
        // With an 800 panel and an 800 texture: (800 - 80) / 800 * 0.5 = 0.45, and the position
        // becomes (800 - 360) * 0.5 - 40 = 180 when the height ratio is 1.
        float ratio = ((float)panel.height - (marginY + marginY)) / (float)m_TextureSpecialChara.height * 0.5f;
        this.baseLocalScaleCharaSpecialImage = Vector3.one * ratio;
        this.baseLocalPosCharaSpecialImage = new Vector3(0, ((height - (float)m_TextureSpecialChara.height * ratio) * 0.5f) - marginY, 0);
    }

    /// <summary>
    /// Raises the disable event.
    /// </summary>
    protected void OnDisable()
    {
        // The centred page is remembered only for owned units. Open reads lastCenterdObject to
        // return an owned unit to the page it was on.
        if (this.m_IsMine)
            lastCenterdObject = m_UICenterOfChild.centeredObject;

        // Stopping by name matches the string-based StartCoroutine in LoadUnitObject, so a load
        // still in flight does not continue while disabled.
        StopCoroutine(LOAD_UNIT_IMAGE_COROUTINE_NAME);

        if (Singleton<SoundManager>.IsValid())
        {
            // Restores the track that was playing before OpenImmediate switched to the unit's
            // detail BGM. Clearing it afterwards keeps a later disable from replaying it.
            if (!String.IsNullOrEmpty(this.m_prevBGM))
            {
                Singleton<SoundManager>.I.Play(this.m_prevBGM, true, null, false);
            }
            this.m_prevBGM = String.Empty;
        }
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    protected void OnDestroy()
    {
        m_UICenterOfChild.onStart -= OnCenterOfChild;
        StopCoroutine(LOAD_UNIT_IMAGE_COROUTINE_NAME);

        // Releases the background RenderTexture created in CreateRenderTexture, which is not owned
        // by any GameObject.
        DestroyRenderTexture();

        if (Singleton<ResourceManager>.IsValid())
        {
            // This component was passed as the owner argument to LoadAsyncRequest in
            // LoadUnitImage, so unloading by this instance pairs with those loads.
            Singleton<ResourceManager>.I.Unload(this);
        }
    }

    /// <summary>
    /// open the specified unit.
    /// </summary>
    /// <param name="unit">Unit.</param>
    /// <param name="type">close buttons type.</param>
    /// <param name="onButton">on button actions.</param>
    public void Open(UnitModel.Param unit, Dialog.Type type, System.Action<UI_UnitDetail, bool> onButton)
    {
        // TownParamから外さないとWPのカウントがおかしくなる
        unit.TownParam = null;

        // Records which menus were open before closing them, so RestoreHUD reopens only those when
        // the screen is closed.
        m_IsActiveTopMenuOnOpen = Singleton<OutGameManager>.I.Menu.IsActiveTopMenu();
        m_IsActiveBottomMenuOnOpen = Singleton<OutGameManager>.I.Menu.IsActiveBottomMenu();
        Singleton<OutGameManager>.I.Menu.CloseTopMenu();
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

        // The same instance is reused across opens, including the retry from the error dialog, so
        // labels, sub-windows, scroll and zoom state are reset before new data arrives.
        InitParam();
        InitPage();

        // デックか所有している
        bool isInDeck = Singleton<GlobalDataManager>.I.m_Player.stockCards.Where(c => c.ucId == unit.Card.ucId).Count() > 0;

        // 閲覧可能な状態
        m_IsMine = (isInDeck || unit.isFourStar);

        // isInDeck is true when the card's ucId is among the stock cards. In that case, the deck's
        // own UnitModel.Param is preferred when one with the same ueId exists.
        if (isInDeck)
        {
            // デックからきた場合はデックのデータを参照する
            UnitModel.Param deckData = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units.Find(u => u.ueId == unit.ueId);
            if (deckData != null)
            {
                // From here on, unit refers to the deck's instance, so later assignments such as
                // the card-detail merge in the request callbacks land on the deck entry.
                unit = deckData;
                // TownParamから外さないとWPのカウントがおかしくなる
                unit.TownParam = null;
            }
        }

        // ストーリー情報の再取得
        m_IsSpecialCharacter = (unit.Card.excludeFlag == 1 || unit.isFourStar);
        // Special detail cards hide both story button sets. Units that are neither special detail
        // cards nor special characters (excludeFlag 1 or four-star) get story buttons, but only
        // when the card is in stock.
        if (unit.Card.IsDetailSpecialCard())
        {
            m_RootButtonMemory6.SetActive(false);
            m_RootButtonMemory8.SetActive(false);
        }
        else if (!m_IsSpecialCharacter)
        {
            // 所持してない場合、ストーリーボタン非表示
            if (isInDeck)
            {
                List<CardModel.Param.TalkEvent> storyList = unit.Card.talkEvents;
                int storyCount = storyList.Count;
                // A card flag can suppress both sets even when stories exist. Otherwise six or
                // fewer stories use the 6-button layout, and more use the 8-button layout.
                if (unit.Card.IsHideMemoryButtons)
                {
                    m_RootButtonMemory6.SetActive(false);
                    m_RootButtonMemory8.SetActive(false);
                }
                else if (storyCount <= 6)
                {
                    m_RootButtonMemory6.SetActive(true);
                    m_RootButtonMemory8.SetActive(false);
                    // Pairs each button with its index. For example, with 4 stories, buttons 0 to
                    // 3 are shown, each one enabled with sprite btn_normal3 when its talk event
                    // has ended or btn_common2_disable when it has not, and buttons 4 and 5 are
                    // hidden. m_SpriteButtonMemories6 must be at least as long as
                    // m_ButtonMemorys6.
                    foreach (var item in m_ButtonMemorys6.Select((v, i) => new { v = v, i = i }))
                    {
                        if (item.i < storyList.Count)
                        {
                            bool isEnable = (storyList[item.i].status == CardModel.Param.TalkEventStatus.EventEnd);
                            item.v.collider.enabled = isEnable;
                            item.v.enabled = isEnable;
                            m_SpriteButtonMemories6[item.i].spriteName = isEnable ? "btn_normal3" : "btn_common2_disable";
                            item.v.gameObject.SetActive(true);
                        }
                        else
                        {
                            item.v.collider.enabled = false;
                            item.v.enabled = false;
                            item.v.gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    // The loop walks the buttons, not the stories, so stories beyond the button
                    // count get no button, and unused buttons are hidden with their colliders off.
                    m_RootButtonMemory6.SetActive(false);
                    m_RootButtonMemory8.SetActive(true);
                    foreach (var item in m_ButtonMemorys8.Select((v, i) => new { v = v, i = i }))
                    {
                        if (item.i < storyList.Count)
                        {
                            bool isEnable = (storyList[item.i].status == CardModel.Param.TalkEventStatus.EventEnd);
                            item.v.collider.enabled = isEnable;
                            item.v.enabled = isEnable;
                            m_SpriteButtonMemories8[item.i].spriteName = isEnable ? "btn_normal3" : "btn_common2_disable";
                            item.v.gameObject.SetActive(true);
                        }
                        else
                        {
                            item.v.collider.enabled = false;
                            item.v.enabled = false;
                            item.v.gameObject.SetActive(false);
                        }
                    }
                }

                // Evolved talk check
                int storyIndex = m_EvolvedTalkIndex;
                // The unit counts as evolved when the talk event at m_EvolvedTalkIndex has ended.
                // The bounds check keeps short lists valid: with 5 stories and the default index
                // 5, the result is false.
                m_isEvolved = (storyIndex < storyList.Count && storyList[storyIndex].status == CardModel.Param.TalkEventStatus.EventEnd);
            }
        }
        else
        {
            m_RootButtonMemory6.SetActive(false);
            m_RootButtonMemory8.SetActive(false);
            // Special characters and special detail cards are handled without the story buttons.
            m_isEvolved = false;
        }

        // Art stays hidden until LoadUnitImage has the textures and calls
        // SetActiveCharacter(true).
        SetActiveCharacter(false);
        // obtain unit model.
        if (m_UnitListItem != null)
        {
            // Removes the icon from a previous Open, since this method can run many times on the
            // same instance.
            GameObject.Destroy(m_UnitListItem.gameObject);
            m_UnitListItem = null;
        }

        // generate unit list model
        GameObject objUnit = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
        // Assigning transform.parent keeps the world transform, so scale and position are reset
        // afterwards to sit exactly at the icon parent's origin.
        objUnit.transform.parent = m_UnitIconParent.transform;
        objUnit.transform.localScale = Vector3.one;
        objUnit.transform.localPosition = Vector3.zero;
        m_UnitListItem = objUnit.GetComponent<UI_UnitListItem>();
        // Opens the icon with every display option off and touch disabled, so it acts only as a
        // picture of the unit.
        m_UnitListItem.Open(unit, UI_UnitListItem.ParamShowType.None, false, false, false, false, false, false, null, QuestModel.Param.TrialNpcIconType.NORMAL, false, 0);
        m_UnitListItem.SetTouchEnable(false);

        // Set back to false at the end of LoadUnitImage, or in the error dialog's No branch before
        // the scene change.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        if (this.m_BGRenderTarget != null)
        {
            // The background target stays hidden until CreateRenderTexture assigns a new
            // RenderTexture and shows it again.
            this.m_BGRenderTarget.gameObject.SetActive(false);
        }
        // set up ui
        HidePageObj();

        //デジタイズ専用武器解放
        if (Singleton<GlobalDataManager>.I.m_Player.IsEnableWeaponSkill)
        {
            // Both requests end in OpenImmediate on success. The weapon-skill variant also merges
            // weapon detail into the unit.
            SendRequestWithSkill(unit, type, onButton);
        }
        else
        {
            SendRequest(unit, type, onButton);
        }

        Singleton<OutGameManager>.I.Menu.InitWeaponSkillDetail(true);

        // 現在表示のImageの位置
        if (isInDeck)
        {
            // デックか所持カードの時
            if (lastCenterdObject != null)
            {
                // Snaps back to the saved page without animation. Passing false for special detail
                // cards leaves the art anchors where InitPage placed them.
                m_UICenterOfChild.CenterOnImmediate(lastCenterdObject.transform, true);
                OnCenterOfChildImmediate(m_UICenterOfChild.centeredObject, !unit.Card.IsDetailSpecialCard());
            }
            else
            {
                // With no saved page, the parameter window is treated as centred. It only has an
                // effect if its name contains "Page ".
                OnCenterOfChild(parameterWindow.gameObject);
            }
            // Reapplies the base transforms because a zoom tween from a previous open can leave
            // the art at the origin with scale 1.
            m_TextureFullChara.transform.localPosition = this.baseLocalPosCharaFullImage;
            m_TextureFullChara.transform.localScale = this.baseLocalScaleCharaFullImage;
            m_TextureSpecialChara.transform.localPosition = this.baseLocalPosCharaSpecialImage;
            m_TextureSpecialChara.transform.localScale = this.baseLocalScaleCharaSpecialImage;
            m_TextureSpecialChara2.transform.localPosition = this.baseLocalPosCharaSpecialImage;
            m_TextureSpecialChara2.transform.localScale = this.baseLocalScaleCharaSpecialImage;
            m_TextureSpecialFrame.transform.localPosition = this.baseLocalPosCharaSpecialImage;
            m_TextureSpecialFrame.transform.localScale = this.baseLocalScaleCharaSpecialImage;

            // Only the button for the opposite action is shown: a favourite card shows the
            // UnFavorite button, and otherwise the Favorite button.
            this.m_ObjButtonFavorite.SetActive(!unit.Card.favorite);
            this.m_ObjButtonUnFavorite.SetActive(unit.Card.favorite);
        }
        else
        {
            // Units not in stock cannot be favourited, so neither button is shown.
            this.m_ObjButtonFavorite.SetActive(false);
            this.m_ObjButtonUnFavorite.SetActive(false);
        }

        // デフォルト（UIかも）
        this.parameterWindow.gameObject.SetActive(false);
        // Together with the line above, this hides all four pages. OpenImmediate reactivates the
        // ones that apply to the unit's ownership.
        this.skillWindow.gameObject.SetActive(false);
        this.descriptionWindow.gameObject.SetActive(false);
        this.recordWindow.gameObject.SetActive(false);

        // Default frames are shown and external frames hidden here and again in OpenImmediate.
        foreach (var item in m_defaultFrames)
            item.SetActive(true);
        foreach (var item in m_externalFrames)
            item.gameObject.SetActive(false);
    }

    /// <summary>
    /// Requests card detail by ucId, with npc sent as 1 or 0. On success, it merges the detail into
    /// the unit's card and continues in OpenImmediate.
    /// </summary>
    private void SendRequest(UnitModel.Param unit, Dialog.Type type, System.Action<UI_UnitDetail, bool> onButton)
    {
        DeckUserCardDetailSendParam param = new DeckUserCardDetailSendParam();
        param.ucId = unit.Card.ucId;
        param.npc = unit.isNpc ? 1 : 0;
        Singleton<NetworkManager>.I.Request<DeckUserCardDetailSendParam, DeckUserCardDetailModel>(
            DeckUserCardDetailModel.URL, param,
            (ret) =>
            {
                App.Network.Error err = ret.Error;
                if (err == App.Network.Error.None)
                {
                    // Merges the server detail into the card through CardModel.Param's += operator
                    // and assigns the result back to unit.Card.
                    unit.Card += ret.result.cardDetail;
                    exInfo = new DeckUserCardDetailModel.UnitSkillExInfo(ret.result.cardDetail);
                    // Extra skill info is kept only when valid. A null exInfo makes
                    // OpenOtherDescriptionWindow return without opening anything.
                    if (!exInfo.IsValid()) exInfo = null;
                    OpenImmediate(unit, ret.result.cardDetail, type, onButton, m_IsMine, exInfo);
                }
                else
                {
                    // On a network error, Yes retries the whole Open, which resets the view and
                    // re-sends the request. No clears FrontalCollider and changes to the Fatal
                    // out-game scene.
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            Open(unit, type, onButton);
                        }
                        else
                        {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                }
            }, string.Empty);
    }

    private void SendRequestWithSkill(UnitModel.Param unit, Dialog.Type type, System.Action<UI_UnitDetail, bool> onButton)
    {
        // The send parameters are built from the whole unit. On success, card detail and weapon
        // detail are merged before OpenImmediate runs.
        DeckUserCardDetailWeaponSkillSendParam param = DeckUserCardDetailWeaponSkillSendParam.Create(unit);
        Singleton<NetworkManager>.I.Request<DeckUserCardDetailWeaponSkillSendParam, DeckUserCardDetailWeaponSkillModel>(
             DeckUserCardDetailWeaponSkillModel.URL, param,
             (ret) =>
             {
                 App.Network.Error err = ret.Error;
                 if (err == App.Network.Error.None)
                 {
                     unit.Card += ret.result.cardDetail;
                     // The weapon is replaced by the result of combining it with the server's
                     // weaponDetail.
                     unit.Weapon = WeaponModel.AddDetails(unit.Weapon, ret.result.weaponDetail);

                     //所持しているユニットにもカード詳細を追加する
                     UnitModel.Param oldUnit = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units.Find(u => u.ueId == unit.ueId);
                     // Also merges the card detail into the deck's copy of the unit with the same
                     // ueId, when that copy has a card.
                     if (oldUnit != null && oldUnit.Card != null)
                     {
                         oldUnit.Card += ret.result.cardDetail;
                     }

                     exInfo = new DeckUserCardDetailModel.UnitSkillExInfo(ret.result.cardDetail);
                     if (!exInfo.IsValid()) exInfo = null;
                     OpenImmediate(unit, ret.result.cardDetail, type, onButton, m_IsMine, exInfo);
                 }
                 else
                 {
                     Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
                     {
                         if (sel == Dialog.Result.Yes)
                         {
                             Open(unit, type, onButton);
                         }
                         else
                         {
                             Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                             SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                         }
                     });
                 }
             }, string.Empty);
    }

    /// <summary>
    /// Stores the unit, detail and callback for later button handlers, then builds the pages. Owned
    /// units get all pages and swiping, while others see only the parameter page with swiping,
    /// arrows and dots turned off. It then loads the art, sets the evolution-switch button, plays
    /// the join voice and switches BGM if the detail names one.
    /// </summary>
    private void OpenImmediate(
        UnitModel.Param unit,
        DeckUserCardDetailModel.CardDetail detail,
        Dialog.Type type,
        System.Action<UI_UnitDetail, bool> onButton,
        bool isMine,
        DeckUserCardDetailModel.UnitSkillExInfo exInfo = null)
    {
        m_Unit = unit;
        m_Detail = detail;
        // パッシブスキル設定
        m_Unit.SetupPassiveSkill(false);
        m_OnButton = onButton;

        // 能力値
        this.parameterWindow.gameObject.SetActive(true);
        // The parameter page is shown for every unit, but what it displays depends on isMine and
        // the special-character flag.
        this.parameterWindow.Setup(m_Unit, isMine, m_IsSpecialCharacter, exInfo);
        m_LabelLevel.text = String.Format("{0}", m_Unit.Card.lv);
        if (isMine)
        {
            m_LabelCost.text = m_Unit.Card.cost.ToString();
            m_LabelLove.text = String.Format("{0}/{1}", m_Unit.Card.love, m_Unit.Card.loveMax);

            // 武器
            SetupWeapon();
            // m_SpritePageIcons is indexed by the Page enum, so each dot is activated when its
            // page is set up.
            m_SpritePageIcons[(int)Page.Param].gameObject.SetActive(true);

            // スキル
            this.skillWindow.gameObject.SetActive(true);
            this.skillWindow.Setup(unit, detail, exInfo);
            m_SpritePageIcons[(int)Page.Skill].gameObject.SetActive(true);

            // ユニット説明
            this.descriptionWindow.gameObject.SetActive(true);
            this.descriptionWindow.Setup(unit);
            m_SpritePageIcons[(int)Page.Description].gameObject.SetActive(true);

            // 戦歴
            if (!String.IsNullOrEmpty(detail.record))
            {
                // The record page is reparented under the centering container so it becomes one of
                // the swipeable pages.
                this.recordWindow.gameObject.SetActive(true);
                this.recordWindow.transform.parent = m_UICenterOfChild.transform;
                this.recordWindow.Setup(unit, detail.record);
                m_SpritePageIcons[(int)Page.Record].gameObject.SetActive(true);
            }
            else
            {
                this.recordWindow.gameObject.SetActive(false);
                // Without a record, the page is moved back under the panel so the swipe container
                // no longer treats it as a page, and its dot is hidden.
                this.recordWindow.transform.parent = panel.transform;
                m_SpritePageIcons[(int)Page.Record].gameObject.SetActive(false);
            }

            // Dragging on the parameter page is enabled only for owned units, since they are the
            // only ones with other pages to swipe to.
            this.parameterWindow.GetComponent<UIDragScrollView>().enabled = true;
            this.m_SpriteArrowL.gameObject.SetActive(true);
            this.m_SpriteArrowR.gameObject.SetActive(true);
            pageSubPartsRoot.SetActive(true);
        }
        else
        {
            // 武器
            SetupWeapon();

            this.skillWindow.gameObject.SetActive(false);
            this.descriptionWindow.gameObject.SetActive(false);
            this.recordWindow.gameObject.SetActive(false);
            // Hides every page dot for units that are not owned.
            foreach (var item in m_SpritePageIcons)
            {
                item.gameObject.SetActive(false);
            }

            this.parameterWindow.GetComponent<UIDragScrollView>().enabled = false;
            this.m_SpriteArrowL.gameObject.SetActive(false);
            this.m_SpriteArrowR.gameObject.SetActive(false);
            pageSubPartsRoot.SetActive(false);
        }

        m_OverAllObj.SetActive(false);

        foreach (var item in m_defaultFrames)
            item.SetActive(true);
        foreach (var item in m_externalFrames)
            item.gameObject.SetActive(false);

        // キャラリソース
        LoadUnitObject(isMine);

        // The button to switch between the current and previous evolution art appears only for
        // owned cards that have a previous card id.
        if (isMine && m_Unit.Card.HasPrevCardId)
        {
            this.ReqShowChangeEvolImageBtn();
        }
        else
        {
            HideChangeEvolImageBtn();
        }

        // The join voice is loaded asynchronously and played from the load callback, so playback
        // starts only after the clip is available.
        StartCoroutine(Singleton<SoundManager>.I.LoadAsyncVoice(unit.Card.cardId, SoundManager.VoiceType.Join, (a) =>
        {
            Singleton<SoundManager>.I.PlayVoice(unit.Card.cardId, SoundManager.VoiceType.Join);
        }));

        // Reset first, so a unit without a detail BGM leaves m_prevBGM empty and OnDisable does
        // not change the music.
        this.m_prevBGM = String.Empty;
        if (!String.IsNullOrEmpty(this.m_Detail.bgmType))
        {
            Singleton<SoundManager>.I.Play(this.m_Detail.bgmType, true, null, false);
            // m_PrevBgm is read after Play switches tracks, capturing the previous track for
            // OnDisable to restore.
            this.m_prevBGM = Singleton<SoundManager>.I.m_PrevBgm;
        }

        // Runs the page handler once for the current centre so the anchors, arrows and dots match
        // the first page without waiting for a swipe.
        if (isMine)
        {
            // 起動時に最初から首振りをさせるための都合
            OnCenterOfChild();
        }
    }

    /// <summary>
    /// Fills the weapon area from m_Unit. It shows the no-skill message or the detail button,
    /// switches between the plain and EX-board layouts, shows the board skill button when any slot
    /// has a skill, and shows the power-up icon. It returns without changes if no unit is set.
    /// </summary>
    public void SetupWeapon()
    {
        UnitModel.Param unitParam = m_Unit;
        if (unitParam == null) return;

        WeaponModel.Param weaponData = unitParam.Weapon;
        UnitExBoardModel exBoardData = unitParam.ExBoard;

        string noSkillMsg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HUD_NOSKILL_L);
        string PASSIVE_SKILL = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_PASSIVE_SKILL);

        // A missing weapon gives empty name and level labels. A weapon at level 3, for example,
        // shows "Lv.3".
        m_LabelWeapomName.text = weaponData != null ? weaponData.name : string.Empty;
        m_LabelWeapomLevel.text = weaponData != null ? string.Format("Lv.{0}", weaponData.level) : string.Empty;
        m_LabelWeapomDescription.text = "-";

        bool hasWeaponSkill = weaponData != null ? weaponData.HasWewponSkill : false;
        // A unit with accessories and a status cache is counted as having a weapon skill even if
        // the weapon itself has none.
        hasWeaponSkill |= unitParam.HasAccessoriesCache();// アクセサリが装着され、ステータスキャッシュがあるなら必ずスキル所持とする
        bool openExBoardSlot = unitParam.Card.IsOpenExBoardSlot;
        bool existsBoardSkill = false;

        // Scans the EX-board slots and stops at the first slot that has a skill. The result only
        // controls the board skill detail button.
        if (exBoardData != null && !exBoardData.isNoSetExBoard())
        {
            for (int i = 0; i < UnitExBoardModel.SlotNum; i++)
            {
                ExBoardModel.Param exBoardParam = exBoardData.GetExBoard(i);
                if (exBoardParam != null && exBoardParam.HasSkill)
                {
                    existsBoardSkill = true;
                    break;
                }
            }
        }

        // スキル表示部のエクシードボードスキル表示切り替え
        m_ObjectWeaponDetail1.gameObject.SetActive(!openExBoardSlot);
        // When the card's EX-board slot is open, the second layout replaces the first, so the
        // buttons and labels ending in 2 are the visible ones.
        m_ObjectWeaponDetail2.gameObject.SetActive(openExBoardSlot);

        // With no skill, the detail button is hidden and the label shows the HUD_NOSKILL_L
        // message. With a skill, the label is emptied and the button opens OpenWeaponSkillDetail
        // via OnButton.
        if (hasWeaponSkill == false)
        {
            if (buttonWeaponSkillDetail != null) buttonWeaponSkillDetail.gameObject.SetActive(false);
            if (weaponSkillName != null) weaponSkillName.text = noSkillMsg;
        }
        else
        {
            if (buttonWeaponSkillDetail != null) buttonWeaponSkillDetail.gameObject.SetActive(true);
            if (weaponSkillName != null) weaponSkillName.text = string.Empty;
        }

        // The EX-board layout's button and label are updated only when that layout is active.
        if (openExBoardSlot)
        {
            if (hasWeaponSkill == false)
            {
                if (buttonWeaponSkillDetail2 != null) buttonWeaponSkillDetail2.gameObject.SetActive(false);
                if (weaponSkillName2 != null) weaponSkillName2.text = noSkillMsg;
            }
            else
            {
                if (buttonWeaponSkillDetail2 != null) buttonWeaponSkillDetail2.gameObject.SetActive(true);
                if (weaponSkillName2 != null) weaponSkillName2.text = string.Empty;
            }
        }

        // 装着ボードスキル
        if (this.buttonBoardSkillDetail != null) this.buttonBoardSkillDetail.gameObject.SetActive(existsBoardSkill);

        if (m_WeapomPowerUpIcon != null)
        {
            // The icon shows only when a weapon exists and reports a power-up from being the
            // unit's dedicated weapon.
            m_WeapomPowerUpIcon.SetActive(weaponData != null && weaponData.IsPowerUpByDedicatedWeapon(unitParam));
        }
    }

    /// <summary>
    /// Clears labels, the EXP slider and the three sub-windows, moves the page panel back to x = 0,
    /// and drops exInfo so nothing from the previous unit survives into the next request.
    /// </summary>
    private void InitParam()
    {
        m_LabelLevel.text = string.Empty;
        m_LabelExpNext.text = string.Empty;
        m_LabelCost.text = string.Empty;

        m_LabelWeapomName.text = string.Empty;
        if (m_WeapomPowerUpIcon != null)
        {
            m_WeapomPowerUpIcon.SetActive(false);
        }
        m_LabelWeapomDescription.text = string.Empty;

        m_SliderExp.value = 0;

        this.parameterWindow.InitParam();
        this.skillWindow.InitParam();
        this.descriptionWindow.InitParam();

        Vector3 panelPos = m_UIPanelPage.transform.localPosition;
        panelPos.x = 0f;
        m_UIPanelPage.transform.localPosition = panelPos;

        this.exInfo = null;
    }

    /// <summary>
    /// Undoes any zoomed state from a previous open and sends both art anchors back to their
    /// starting positions.
    /// </summary>
    private void InitPage()
    {
        // ページオブジェクトを退避している場合、ページ側の処理を行うと崩れる
        bool defaultPageObjState = this.m_isShowedPageObj;
        // Page objects hidden by a zoom are shown again first. ShowUIObj also opens the bottom
        // menu, which Open closed just before this call.
        if (!defaultPageObjState)
        {
            // ページオブジェクト退避を戻す
            ShowUIObj();
        }

        // Running tweens are stopped before the anchors are snapped, so a half-finished page slide
        // cannot overwrite the reset. The full art starts at the origin and the special art 1000
        // units to the right.
        iTween.Stop(m_AnchorImageFull);
        m_AnchorImageFull.transform.localPosition = Vector3.zero;
        iTween.Stop(m_AnchorImageSpecial);
        m_AnchorImageSpecial.transform.localPosition = Vector3.right * 1000.0f;

        // Resets the page scroll panel to m_PosUIPanelPageDefault. RestoreHUD does the same on
        // close.
        Util.ClearPanelScroll(m_UIPanelPage, this.m_PosUIPanelPageDefault);
    }

    /// <summary>
    /// Shows or hides the art. The second special image is hidden in both cases because only
    /// OnClickChangeEvolImage switches it on.
    /// </summary>
    private void SetActiveCharacter(bool active)
    {
        m_TextureFullChara.gameObject.SetActive(active);
        m_TextureSpecialChara.gameObject.SetActive(active);
        m_TextureSpecialChara2.gameObject.SetActive(false);
        m_TextureSpecialFrame.gameObject.SetActive(active);
    }

    /// <summary>
    /// Fallback frame textures used by LoadUnitImage when the detail gives no frame type. Which one
    /// is used depends on card rarity.
    /// </summary>
    [SerializeField]
    private Texture2D frameTexRare123 = null;
    [SerializeField]
    private Texture2D frameTexRare45 = null;

    //	ユニットの画像やPrefabを読みこむ
    private void LoadUnitObject(bool isMine)
    {
        // Without a unit there are no paths to build, so no load starts.
        if (m_Unit == null) return;

        // Stopping by name before starting again means only the latest unit's load continues, even
        // when Open is called again before an earlier load finishes.
        StopCoroutine(LOAD_UNIT_IMAGE_COROUTINE_NAME);
        StartCoroutine(LOAD_UNIT_IMAGE_COROUTINE_NAME);
    }

    /// <summary>
    /// coroutine name for load unit image.
    /// </summary>
    private string LOAD_UNIT_IMAGE_COROUTINE_NAME = "LoadUnitImage";

    /// <summary>
    /// Coroutines the load unit image.
    /// </summary>
    /// <returns>The load unit image.</returns>
    protected IEnumerator LoadUnitImage()
    {
        // Collects every asset path needed for one batch load: optional frame, full art, evolution
        // art, optional previous-evolution art, background prefab, and any rune-drive textures.
        List<string> paths = new List<string>();

        // 必要なファイル
        string imageFullPath = m_Unit.Card.GetImagePath(CardModel.Param.ImageKind.Full);  // レア画
        // Stays empty unless the unit is evolved, owned and has a previous card id. An empty value
        // keeps that path out of the load and leaves the second special image untouched.
        string imageLegacyEvolPath = String.Empty;  // 進化演出前画
        // Set to the card's own evolution art only when the unit is evolved and owned. In every
        // other case the fixed framebg path below is loaded instead.
        string imageEvolPath;                       // 進化演出画
        // 選択した段階で、進化済み状況が変更されているため、
        // 変更済の状態で参照する場合は通常の進化演出画の参照だけで使用できる
        if (m_isEvolved)
        {
            // 進化している
            if (m_IsMine)
            {
                // 進化演出画
                imageEvolPath = m_Unit.Card.GetImagePath(CardModel.Param.ImageKind.Evol);

                // 切り替え用画像
                if (m_Unit.Card.HasPrevCardId)
                {
                    // 前の進化の画像
                    imageLegacyEvolPath = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Evol, m_Unit.Card.prevCardId, 0);
                }
            }
            else
            {
                // 所持していない場合はデフォルトの画像を読み込む
                imageEvolPath = "Card/3_evol/framebg_kakusei_q.png";
            }
        }
        else
        {
            // 進化していない場合はデフォルトの画像を読み込む
            imageEvolPath = "Card/3_evol/framebg_kakusei_q.png";
        }

        // フレーム画は指定がある場合のみ読み込む
        string imageFramePath = string.Empty;
        // Frame art is added only when the detail has a frameType. For example, frameType "2"
        // gives "Card/frame/evol2.png". Otherwise the rarity-based fallback textures are used.
        if (m_Detail != null && !string.IsNullOrEmpty(m_Detail.frameType))
        {
            imageFramePath = string.Format("Card/frame/evol{0}.png", m_Detail.frameType);
            paths.Add(imageFramePath);
        }

        // The background prefab is chosen by bgType. For example, bgType 3 gives
        // "OutGame/CharaDetail/Prefabs/BG_CharaDetails3.prefab".
        string bgPath = string.Format("OutGame/CharaDetail/Prefabs/BG_CharaDetails{0}.prefab", m_Unit.Card.bgType);

        paths.Add(imageFullPath);               // カード画像
        paths.Add(imageEvolPath);               // 進化させた後の画像
        // Same conditions as when imageLegacyEvolPath is set, so an empty path is never requested.
        if (m_IsMine 
            && m_Unit.Card.HasPrevCardId
            && !string.IsNullOrEmpty(imageLegacyEvolPath))
        {
            paths.Add(imageLegacyEvolPath);     // 前の進化の画像
        }
        paths.Add(bgPath);                      // 背景

        List<string> runeDriveTexturePaths = new List<string>();
        // Rune-drive textures are added only when the card has rune-drive params. The separate
        // list is passed to UI_RuneDriveSkillDetail after loading.
        if (null != m_Unit.Card.runeDriveParams)
        {
            runeDriveTexturePaths = UI_RuneDriveSkillDetail.GetPreloadPath(m_Unit.Card);
            paths.AddRange(runeDriveTexturePaths);
        }

        // The load callback sets these captured locals, and the loop below checks the flag once
        // per frame. If the callback never runs, the coroutine waits until it is stopped by name.
        bool isLoadComplete = false;
        AssetsModel asset = null;
        Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, (a) =>
        {
            isLoadComplete = true;
            asset = a;
        }, true, false, true);
        while (!isLoadComplete)
        {
            yield return new WaitForEndOfFrame();
        }

        // A null result or result map ends the coroutine without showing the art or reactivating
        // the background.
        if (asset == null) yield break;
        if (asset.results == null) yield break;

        // Activates the full image, first special image and frame. The second special image stays
        // hidden.
        SetActiveCharacter(true);

        // 対象キャラのレア画
        Texture2D imageBust = asset.results.ContainsKey(imageFullPath) ? ((asset.results[imageFullPath].asset as Texture2D)) : null;
        // A missing full-art entry leaves the previous texture in place instead of clearing it.
        if (m_TextureFullChara != null && imageBust != null)
        {
            m_TextureFullChara.mainTexture = imageBust;
        }

        // Only owned units get their evolution art, previous-evolution art and frame assigned. For
        // other units, the special textures are not set here.
        if (m_IsMine)
        {
            // 対象キャラの進化後演出画
            if (m_TextureSpecialChara != null && asset.results.ContainsKey(imageEvolPath))
            {
                m_TextureSpecialChara.mainTexture = asset.results[imageEvolPath].asset as Texture2D;
            }

            // 対象キャラの旧版進化後演出画
            if (m_TextureSpecialChara2 != null
                && m_Unit.Card.HasPrevCardId
                && !String.IsNullOrEmpty(imageLegacyEvolPath)
                && asset.results.ContainsKey(imageLegacyEvolPath))
            {
                m_TextureSpecialChara2.mainTexture = asset.results[imageLegacyEvolPath].asset as Texture2D;
            }

            // 進化後のフレーム
            if (m_TextureSpecialFrame != null)
            {
                if (!string.IsNullOrEmpty(imageFramePath) && asset.results.ContainsKey(imageFramePath))
                {
                    m_TextureSpecialFrame.mainTexture = asset.results[imageFramePath].asset as Texture2D;
                }
                else
                {
                    // Falls back by rarity: rarity 5 or higher uses frameTexRare45, and rarity 4
                    // or lower uses frameTexRare123.
                    m_TextureSpecialFrame.mainTexture = m_Unit.Card.rarity >= 5 ? this.frameTexRare45 : this.frameTexRare123;
                }
            }

            // The full image is put back at its base transform, since a zoom from a previous unit
            // may have left it moved.
            if (m_TextureFullChara != null)
            {
                m_TextureFullChara.transform.localPosition = this.baseLocalPosCharaFullImage;
                m_TextureFullChara.transform.localScale = this.baseLocalScaleCharaFullImage;
            }
        }

        // 背景
        DestroyEffectBG();
        // The old background is destroyed first, then the new prefab is instantiated under
        // m_EffectBGParent at its origin with scale 1.
        m_EffectBG = (GameObject)Instantiate((asset.results[bgPath]).asset);
        m_EffectBG.transform.parent = m_EffectBGParent.transform;
        m_EffectBG.transform.localPosition = Vector3.zero;
        m_EffectBG.transform.localScale = Vector3.one;

        // The first Camera under the parent, which may come from the new prefab, becomes the
        // source for the render texture.
        m_BGCamera = m_EffectBGParent.GetComponentInChildren<Camera>();
        var bgTrans = m_EffectBG.transform.Find("bg");
        if (bgTrans != null)
        {
            // Dividing by the UI height ratio counters the scaling applied to the UI. For example,
            // a ratio of 2 halves the bg child's scale.
            bgTrans.localScale /= Singleton<UIManager>.I.DefaultPerActiveHeightRatio;
        }
        // Must come after m_BGCamera is found, because CreateRenderTexture points that camera at
        // the new texture.
        CreateRenderTexture();

        // Pairs with the true set in Open, once the art and background are in place.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

        if (null != m_Unit.Card.runeDriveParams)
        {
            // A new helper is built for each load from the loaded textures, then handed to the
            // parameter page and later to the rune-drive detail window.
            m_runeDriveSkillDetail = new UI_RuneDriveSkillDetail();
            m_runeDriveSkillDetail.Initialize(asset.results, runeDriveTexturePaths);
            parameterWindow.SetupRuneDriveSlotSprites(m_runeDriveSkillDetail, m_Unit.Card);
        }

        // Page objects become visible only once everything above has been applied.
        ShowPageObj();
    }

    private UI_RuneDriveSkillDetail m_runeDriveSkillDetail;

    /// <summary>
    /// Replaces any previous texture with a 1024 by 1024 ARGB32 render target with a 24-bit depth
    /// buffer, points the background camera at it, and shows it on the UITexture that Open hid.
    /// </summary>
    private void CreateRenderTexture()
    {
        DestroyRenderTexture();

        // Destroying the old texture first, at the top of this method, keeps repeated loads from
        // leaving earlier RenderTextures alive.
        this.m_BGRenderTexture = new RenderTexture(1024, 1024, 24, RenderTextureFormat.ARGB32);

        if (this.m_BGCamera != null)
        {
            this.m_BGCamera.targetTexture = this.m_BGRenderTexture;
        }
        if (this.m_BGRenderTarget != null)
        {
            this.m_BGRenderTarget.mainTexture = this.m_BGRenderTexture;
            this.m_BGRenderTarget.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Destroys the texture and clears the field, so calling this again, as OnDestroy and the back
    /// action both do, has no further effect.
    /// </summary>
    private void DestroyRenderTexture()
    {
        if (this.m_BGRenderTexture != null)
        {
            Destroy(this.m_BGRenderTexture);
            this.m_BGRenderTexture = null;
        }
    }

    /// <summary>
    /// Removes the instantiated background prefab before LoadUnitImage creates the next one.
    /// </summary>
    private void DestroyEffectBG()
    {
        if (m_EffectBG != null)
        {
            Destroy(m_EffectBG);
            m_EffectBG = null;
        }
    }

    /// <summary>
    /// Reopens only the menus that were open when Open ran, and resets the page scroll to its
    /// default position.
    /// </summary>
    private void RestoreHUD()
    {
        if (m_IsActiveTopMenuOnOpen)
        {
            Singleton<OutGameManager>.I.Menu.OpenTopMenu();
        }

        if (m_IsActiveBottomMenuOnOpen)
        {
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
        }

        Util.ClearPanelScroll(m_UIPanelPage, this.m_PosUIPanelPageDefault);
    }

    /// <summary>
    /// Opens the shared weapon skill window only when the unit and its weapon exist.
    /// </summary>
    private void OpenWeaponSkillDetail()
    {
        if (m_Unit != null && m_Unit.Weapon != null)
        {
            Singleton<OutGameManager>.I.Menu.OpenWeaponSkillDetail(m_Unit.Weapon, m_Unit, false, null, true, true);
        }
    }

    /// <summary>
    /// Builds an action skill entry for skill slot 1 or 2 from the card's fields. Any other number
    /// opens nothing.
    /// </summary>
    private void OpenActionSkillDetail(int numActionSkill)
    {
        if (m_Unit != null && m_Unit.Card != null)
        {
            UI_ActionSkillDetail.Skill skill = null;
            CardModel.Param cardParam = m_Unit.Card;
            int skillCost = 0;
            switch (numActionSkill)
            {
                case 1:
                    // The base SP cost is computed first. The passive-skill-adjusted cost is
                    // derived from it, and both are passed to the detail window.
                    skillCost = m_Unit.GetNeedSp((int)cardParam.asSp1, (int)cardParam.asSpType1, m_Unit.ExceedSP(0), m_Unit.ExceedSP(0));
                    skill = new UI_ActionSkillDetail.Skill(cardParam.asName1, m_Unit.GetSPCostWithPassiveSkill(skillCost), skillCost, cardParam.asDesc1);
                    break;
                case 2:
                    skillCost = m_Unit.GetNeedSp((int)cardParam.asSp2, (int)cardParam.asSpType2, m_Unit.ExceedSP(0), m_Unit.ExceedSP(0));
                    skill = new UI_ActionSkillDetail.Skill(cardParam.asName2, m_Unit.GetSPCostWithPassiveSkill(skillCost), skillCost, cardParam.asDesc2);
                    break;
                default:
                    break;
            }
            if (skill != null)
            {
                Singleton<OutGameManager>.I.Menu.OpenActionSkillDetail(skill, false, null, null);
            }
        }
    }

    /// <summary>
    /// Opens the extra skill info as an action-skill-style window titled with exInfo.title. It does
    /// nothing when no valid exInfo came back with the card detail.
    /// </summary>
    private void OpenOtherDescriptionWindow()
    {
        if (m_Unit == null || m_Unit.Card == null)
        {
            return;
        }
        if (exInfo == null)
        {
            return;
        }

        UI_ActionSkillDetail.Skill skill = null;

        // The cost is computed as for the card's own action skills, but from the SP value and type
        // in exInfo.
        int skillCost = m_Unit.GetNeedSp(exInfo.sp, exInfo.spType, m_Unit.ExceedSP(0), m_Unit.ExceedSP(0));
        skill = new UI_ActionSkillDetail.Skill(exInfo.name, m_Unit.GetSPCostWithPassiveSkill(skillCost), skillCost, exInfo.desc);

        if (skill != null)
        {
            Singleton<OutGameManager>.I.Menu.OpenActionSkillDetail(skill, false, null, exInfo.title);
        }
    }

    /// <summary>
    /// Opens the EX-board skill window only when the unit has an ExBoard.
    /// </summary>
    private void OpenExBoardSkillDetail()
    {
        if (m_Unit != null && m_Unit.ExBoard != null)
        {
            Singleton<OutGameManager>.I.Menu.OpenExBoardSkillDetail(m_Unit.ExBoard, m_Unit, null);
        }
    }

    /// <summary>
    /// m_runeDriveSkillDetail is assigned only in LoadUnitImage when the card has rune-drive
    /// params, so the window receives whatever that last assigned, or null if it never ran that
    /// branch.
    /// </summary>
    private void OpenRuneDriveSkillDescriptionWindow()
    {
        if (null == m_Unit || null == m_Unit.Card)
        {
            return;
        }

        Singleton<OutGameManager>.I.Menu.OpenRuneDriveSkillDetailWindow(m_runeDriveSkillDetail, m_Unit.Card);
    }

    /// <summary>
    /// ボタンイベントをトラップする
    /// </summary>
    /// <param name="buttonObj">Button object.</param>
    private void OnButton(GameObject buttonObj)
    {
        // Dispatch depends on the exact GameObject names in the prefab. Renaming a button stops
        // its action with no error.
        if (buttonObj.name == "Button WeaponSkillDetail" || buttonObj.name == "Button WeaponSkillDetail2")
        {
            OpenWeaponSkillDetail();
        }
        else if (buttonObj.name == "Button ActionSkill1")
        {
            OpenActionSkillDetail(1);
        }
        else if (buttonObj.name == "Button ActionSkill2")
        {
            OpenActionSkillDetail(2);
        }
        else if (buttonObj.name == "Button Other Info")
        {
            OpenOtherDescriptionWindow();
        }
        else if(buttonObj.name == "Button BoardSkillDetail")
        {
            OpenExBoardSkillDetail();
        }
        else if (buttonObj.name.Contains("Button Story "))
        {
            // The story index is the suffix after "Button Story ". For example, "Button Story 3"
            // opens talkEvents[3]. A non-numeric suffix or an index past the list does nothing.
            int storyIndex = 0;
            string numString = buttonObj.name.Replace("Button Story ", string.Empty);
            if (int.TryParse(numString, out storyIndex))
            {
                List<CardModel.Param.TalkEvent> storyList = m_Unit.Card.talkEvents;
                if (storyIndex < storyList.Count)
                {
                    Singleton<UIManager>.I.CommonUI.OpenTalk(storyList[storyIndex].name, gameObject);
                }
            }
        }
        else if (buttonObj.name == "Button (btn_yes)")
        {
            // Yes restores the HUD and reports true to the caller. Without a callback, nothing
            // happens.
            if (m_OnButton != null)
            {
                RestoreHUD();
                m_OnButton(this, true);
            }
        }
        else if (buttonObj.name == "Button (btn_no)")
        {
            OnBackButton();
        }
        else if (buttonObj.name == "Button Enhance")
        {
            // The enhance tree is created under this screen and destroys itself when its close
            // action fires.
            var tree = UI_UnitEnhanceTree.Create(this.transform);
            tree.m_OnClose = () => { Destroy(tree.gameObject); };
        }
        else if (buttonObj.name == "Button Change Page Description")
        {
            // Toggles the description view based on whether it is currently active in the
            // hierarchy.
            m_PageDescriptionView.SetActive(!m_PageDescriptionView.activeInHierarchy);
        }
        else if (buttonObj.name == "Button Favorite")
        {
            SetFavorite(true);
        }
        else if (buttonObj.name == "Button UnFavorite")
        {
            SetFavorite(false);
        }
        else if (buttonObj.name == "Button RuneSaberSkillDetail")
        {
            OpenRuneDriveSkillDescriptionWindow();
        }
    }

    // 戻るボタンイベント
    public void OnBackButton()
    {
        // The close steps are wrapped in an action and handed to RequestCardUpdateFavorite, which
        // decides when to run them. The callback, background destruction and RenderTexture release
        // happen only when that action is invoked.
        System.Action onBackButton = () =>
        {
            if (m_OnButton != null)
            {
                RestoreHUD();
                m_OnButton(this, false);
            }
            // Same effect as DestroyEffectBG, removing the background prefab before the screen is
            // left.
            if (m_EffectBG != null)
            {
                Destroy(m_EffectBG);
                m_EffectBG = null;
            }
            this.DestroyRenderTexture();
        };

        //Unit選択してるがBackボタンで一覧に戻る
        Singleton<OutGameManager>.I.RequestCardUpdateFavorite(onBackButton);
    }

    /// <summary>
    /// Marks favourites as changed on the OutGameManager, swaps which button is shown, and writes
    /// the flag to both this unit's card and the stock card with the same UcId, so the list and the
    /// later update request see the same value.
    /// </summary>
    private void SetFavorite(bool enable)
    {
        if (Singleton<OutGameManager>.IsValid())
        {
            Singleton<OutGameManager>.I.IsUpdateCardFavorite = true;
        }

        this.m_ObjButtonFavorite.SetActive(!enable);
        this.m_ObjButtonUnFavorite.SetActive(enable);
        m_Unit.Card.favorite = enable;
        CardModel.Param cardData = Singleton<GlobalDataManager>.I.m_Player.stockCards.Find(tmp => tmp.UcId == m_Unit.UcId);
        if (cardData != null)
        {
            cardData.favorite = enable;
        }
    }

    /// <summary>
    /// Raises the click full image event.
    /// </summary>
    /// <param name="buttonObj">Button object.</param>
    private void OnClickFullImage(GameObject buttonObj)
    {
        // Toggles a zoom on the full image. Zooming in hides the pages and tweens the image to the
        // origin at scale 1 over 0.5 seconds, and zooming out shows the pages and tweens back to
        // the base position and scale.
        if (m_isShowedPageObj)
        {
            HidePageObj();
            iTween.MoveTo(m_TextureFullChara.gameObject, iTween.Hash("position", Vector3.zero, "islocal", true, "time", 0.5f));
            iTween.ScaleTo(m_TextureFullChara.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f));
        }
        else
        {
            ShowPageObj();
            iTween.MoveTo(m_TextureFullChara.gameObject, iTween.Hash("position", this.baseLocalPosCharaFullImage, "islocal", true, "time", 0.5f));
            iTween.ScaleTo(m_TextureFullChara.gameObject, iTween.Hash("scale", this.baseLocalScaleCharaFullImage, "time", 0.5f));
        }
    }

    /// <summary>
    /// Raises the click evol image event.
    /// </summary>
    /// <param name="buttonObj">Button object.</param>
    private void OnClickEvolImage(GameObject buttonObj)
    {
        // The evolution-switch button is hidden during the animation. OnCompleteFrameZoomOut shows
        // it again only after zooming back out.
        this.HideChangeEvolImageBtn();
        TweenAlpha frameAlpha = null;

        if (m_isShowedPageObj)
        {
            // The compose voice plays only when zooming in on an evolved unit, after its clip has
            // loaded.
            if (m_isEvolved)
            {
                StartCoroutine(Singleton<SoundManager>.I.LoadAsyncVoice(m_Unit.Card.cardId, SoundManager.VoiceType.Compose, (a) =>
                {
                    Singleton<SoundManager>.I.PlayVoice(m_Unit.Card.cardId, SoundManager.VoiceType.Compose);
                }));
            }

            HidePageObj();

            // Only the special image currently shown is tweened. OnClickChangeEvolImage copies the
            // transform when switching, so the hidden one stays in step.
            if (this.m_TextureSpecialChara.isActiveAndEnabled)
            {
                iTween.MoveTo(m_TextureSpecialChara.gameObject, iTween.Hash("position", Vector3.zero, "islocal", true, "time", 0.5f));
                iTween.ScaleTo(m_TextureSpecialChara.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f));
            }
            if (this.m_TextureSpecialChara2.isActiveAndEnabled)
            {
                iTween.MoveTo(m_TextureSpecialChara2.gameObject, iTween.Hash("position", Vector3.zero, "islocal", true, "time", 0.5f));
                iTween.ScaleTo(m_TextureSpecialChara2.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f));
            }

            // The frame's move tween calls OnCompleteFrameZoomIn on this object when it ends,
            // which finalises the alpha and removes the TweenAlpha added below.
            iTween.MoveTo(m_TextureSpecialFrame.gameObject, iTween.Hash("position", Vector3.zero, "islocal", true, "time", 0.5f, "oncomplete", "OnCompleteFrameZoomIn", "oncompletetarget", this.gameObject));
            iTween.ScaleTo(m_TextureSpecialFrame.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.5f));
            // A new TweenAlpha fades the frame from 1 to 0 over the same 0.5 seconds as the move,
            // so the frame disappears while zoomed.
            frameAlpha = m_TextureSpecialFrame.gameObject.AddComponent<TweenAlpha>();
            frameAlpha.from = 1;
            frameAlpha.to = 0;
            frameAlpha.duration = 0.5f;
        }
        else
        {
            ShowPageObj();

            if (this.m_TextureSpecialChara.isActiveAndEnabled)
            {
                iTween.MoveTo(m_TextureSpecialChara.gameObject, iTween.Hash("position", this.baseLocalPosCharaSpecialImage, "islocal", true, "time", 0.5f));
                iTween.ScaleTo(m_TextureSpecialChara.gameObject, iTween.Hash("scale", this.baseLocalScaleCharaSpecialImage, "time", 0.5f));
            }
            if (this.m_TextureSpecialChara2.isActiveAndEnabled)
            {
                iTween.MoveTo(m_TextureSpecialChara2.gameObject, iTween.Hash("position", this.baseLocalPosCharaSpecialImage, "islocal", true, "time", 0.5f));
                iTween.ScaleTo(m_TextureSpecialChara2.gameObject, iTween.Hash("scale", this.baseLocalScaleCharaSpecialImage, "time", 0.5f));
            }

            // Zooming out calls OnCompleteFrameZoomOut at the end, which restores the frame alpha
            // and brings back the evolution-switch button.
            iTween.MoveTo(m_TextureSpecialFrame.gameObject, iTween.Hash("position", this.baseLocalPosCharaSpecialImage, "islocal", true, "time", 0.5f, "oncomplete", "OnCompleteFrameZoomOut", "oncompletetarget", this.gameObject));
            iTween.ScaleTo(m_TextureSpecialFrame.gameObject, iTween.Hash("scale", this.baseLocalScaleCharaSpecialImage, "time", 0.5f));
            frameAlpha = m_TextureSpecialFrame.gameObject.AddComponent<TweenAlpha>();
            frameAlpha.from = 0;
            frameAlpha.to = 1;
            frameAlpha.duration = 0.5f;
        }
    }

    /// <summary>
    /// Raises the frame zoom in complete event.
    /// </summary>
    private void OnCompleteFrameZoomIn()
    {
        // Sets the final alpha directly before removing the tween component, so the frame stays
        // fully transparent after the TweenAlpha is gone.
        this.m_TextureSpecialFrame.alpha = 0f;
        Destroy(this.m_TextureSpecialFrame.gameObject.GetComponent<TweenAlpha>());
    }

    private void OnCompleteFrameZoomOut()
    {
        // Full opacity is restored, the tween component removed, and the switch button re-shown,
        // which happens only if the card has a previous card id.
        this.m_TextureSpecialFrame.alpha = 1f;
        Destroy(this.m_TextureSpecialFrame.gameObject.GetComponent<TweenAlpha>());
        this.ReqShowChangeEvolImageBtn();
    }

    /// <summary>
    /// キャラ画像を切り替える
    /// </summary>
    /// <param name="buttonObj"></param>
    private void OnClickChangeEvolImage(GameObject buttonObj)
    {
        // Swaps the shown special image between the current and previous evolution art, copying
        // position and scale from the visible one so the swap keeps the current zoom state.
        if (!m_Unit.Card.HasPrevCardId)
        {
            return;
        }

        var showSpecialChara1 = this.m_TextureSpecialChara.isActiveAndEnabled;
        if (showSpecialChara1)
        {
            this.m_TextureSpecialChara2.transform.localPosition = this.m_TextureSpecialChara.transform.localPosition;
            this.m_TextureSpecialChara2.transform.localScale = this.m_TextureSpecialChara.transform.localScale;
            this.m_TextureSpecialChara.gameObject.SetActive(false);
            this.m_TextureSpecialChara2.gameObject.SetActive(true);
        }
        else
        {
            this.m_TextureSpecialChara.transform.localPosition = this.m_TextureSpecialChara2.transform.localPosition;
            this.m_TextureSpecialChara.transform.localScale = this.m_TextureSpecialChara2.transform.localScale;
            this.m_TextureSpecialChara.gameObject.SetActive(true);
            this.m_TextureSpecialChara2.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the switch button only for cards with a previous card id. Otherwise it stays as it
    /// was.
    /// </summary>
    private void ReqShowChangeEvolImageBtn()
    {
        if (m_Unit.Card.HasPrevCardId)
        {
            m_ButtonChageEvolImage.gameObject.SetActive(true);
        }
    }

    private void HideChangeEvolImageBtn()
    {
        m_ButtonChageEvolImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Raises the drag event.
    /// </summary>
    private void OnDrag(UIButtonDragMessage button)
    {
        // Converts horizontal drag to degrees relative to screen width. A drag across the full
        // width gives 360, and half the width gives 180.
        float angle = 360 * (button.Direction.x / Singleton<UIManager>.I.ScreenWidth);
        CharacterRotate(angle);
    }

    private void CharacterRotate(float angle)
    {
    }

    /// <summary>
    /// Raises the short tap event.
    /// </summary>
    private void OnShortTap(UIButtonShortTapMessage button)
    {
        CharacterEmotion();
    }

    private void CharacterEmotion()
    {
    }

    /// <summary>
    /// OnCenterOfChild
    /// </summary>
    private void OnCenterOfChild()
    {
        // Uses whichever object the centering component currently has centred.
        this.OnCenterOfChild(m_UICenterOfChild.centeredObject);
    }
    private void OnCenterOfChild(GameObject centeredObject)
    {
        // Page objects are recognised by names containing "Page ". Any other centred object leaves
        // the anchors, arrows and dots unchanged.
        if (centeredObject.name.Contains("Page "))
        {
            var pageNumString = centeredObject.name.Replace("Page ", string.Empty);
            // Enum.Parse accepts both member names and numbers, so "Page Skill" and "Page 1" both
            // give Page.Skill. A suffix that is neither makes it throw.
            Page pageNum = (Page)System.Enum.Parse(typeof(Page), pageNumString);

            // Special detail cards keep their anchors in place. For other cards, Param and Skill
            // bring the full art to the centre, while Description and Record slide it 1000 to the
            // left and bring the special art to the centre, over 1 second.
            if (m_Unit != null && !m_Unit.Card.IsDetailSpecialCard())
            {
                switch (pageNum)
                {
                    case Page.Param:
                    case Page.Skill:
                        iTween.MoveTo(m_AnchorImageFull, iTween.Hash("position", Vector3.zero, "islocal", true, "time", 1));
                        iTween.MoveTo(m_AnchorImageSpecial, iTween.Hash("position", Vector3.right * 1000.0f, "islocal", true, "time", 1));
                        break;
                    case Page.Description:
                    case Page.Record:
                        iTween.MoveTo(m_AnchorImageFull, iTween.Hash("position", Vector3.left * 1000.0f, "islocal", true, "time", 1));
                        iTween.MoveTo(m_AnchorImageSpecial, iTween.Hash("position", Vector3.zero, "islocal", true, "time", 1));
                        break;
                }
            }

            // The left arrow shows on every page after the first. The right arrow compares against
            // the number of active dots: with 3 active, it shows on Param (0 < 2) and Skill (1 <
            // 2) but not on Description.
            this.m_SpriteArrowL.gameObject.SetActive(pageNum > 0);
            this.m_SpriteArrowR.gameObject.SetActive((int)pageNum < this.m_SpritePageIcons.Where(s => s.gameObject.activeSelf).Count() - 1);
            foreach (var item in m_SpritePageIcons.Select((v, i) => new { v = v, i = i }))
            {
                // The dot whose index matches the page uses img_dot_on, and every other dot uses
                // img_dot_off.
                item.v.spriteName = (item.i == (int)pageNum) ? "img_dot_on" : "img_dot_off";
            }
        }
    }

    /// <summary>
    /// OnCenterOfChild 
    /// </summary>
    private void OnCenterOfChildImmediate(GameObject centeredObject, bool showImageSpecial)
    {
        // Same result as OnCenterOfChild without tweens. Running tweens are stopped and the
        // anchors are snapped.
        if (centeredObject.name.Contains("Page "))
        {
            iTween.Stop(m_AnchorImageFull);
            iTween.Stop(m_AnchorImageSpecial);
            // Open calls this right after centering on lastCenterdObject, so the page number is
            // parsed from that saved object's name.
            var pageNumString = lastCenterdObject.name.Replace("Page ", string.Empty);
            Page pageNum = (Page)System.Enum.Parse(typeof(Page), pageNumString);
            if (showImageSpecial)
            {
                switch (pageNum)
                {
                    case Page.Param:
                    case Page.Skill:
                        m_AnchorImageFull.transform.localPosition = Vector3.zero;
                        m_AnchorImageSpecial.transform.localPosition = Vector3.right * 1000.0f;
                        break;
                    case Page.Description:
                    case Page.Record:
                        m_AnchorImageFull.transform.localPosition = Vector3.left * 1000.0f;
                        m_AnchorImageSpecial.transform.localPosition = Vector3.zero;
                        break;
                }
            }

            this.m_SpriteArrowL.gameObject.SetActive(pageNum > 0);
            this.m_SpriteArrowR.gameObject.SetActive((int)pageNum < this.m_SpritePageIcons.Where(s => s.gameObject.activeInHierarchy).Count() - 1);
            foreach (var item in m_SpritePageIcons.Select((v, i) => new { v = v, i = i }))
            {
                item.v.spriteName = (item.i == (int)pageNum) ? "img_dot_on" : "img_dot_off";
            }
        }
    }

    /// <summary>
    /// Raises the click chara event.
    /// </summary>
    /// <param name="imgTypeName">Image Category name.</param>
    private void OnClickChara(string imgTypeName)
    {
    }



    #region PageObject
    /// <summary>
    /// Hides the UI.
    /// </summary>
    private void HidePageObj()
    {
        // m_isShowedPageObj records visibility for the zoom handlers and for InitPage, which reads
        // it to decide whether to restore the pages.
        this.m_isShowedPageObj = false;
        this.m_AnchorPageObj.SetActive(this.m_isShowedPageObj);
    }

    private void ShowPageObj()
    {
        this.m_isShowedPageObj = true;
        this.m_AnchorPageObj.SetActive(this.m_isShowedPageObj);
    }

    private void HideUIObj()
    {
        this.HidePageObj();
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
    }

    /// <summary>
    /// Besides showing the pages, also opens the bottom menu.
    /// </summary>
    private void ShowUIObj()
    {
        this.ShowPageObj();
        Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
    }
    #endregion

    #region MemberValues
    /// <summary>
    /// Defaults used when no panel is assigned. Start overwrites them with the panel's size.
    /// </summary>
    private float panelWidth = 600f;
    private float panelHeight = 800f;

    /// <summary>
    /// page object.
    /// </summary>
    private enum Page
    {
        /// <summary>
        /// Values index m_SpritePageIcons and match the suffix of the page object names parsed in
        /// OnCenterOfChild.
        /// </summary>
        Param = 0,
        Skill,
        Description,
        Record,
    }

    /// <summary>
    /// パネル.
    /// </summary>
    [SerializeField]
    UIPanel panel = null;

    /// <summary>
    /// Level ラベル
    /// </summary>
    [SerializeField]
    UILabel m_LabelLevel = null;

    /// <summary>
    /// Cost ラベル
    /// </summary>
    [SerializeField]
    UILabel m_LabelCost = null;

    /// <summary>
    /// Love ラベル
    /// </summary>
    [SerializeField]
    UILabel m_LabelLove = null;

    /// <summary>
    /// Rare ラベル
    /// </summary>
    [SerializeField]
    UILabel m_LabelRare = null;    // 未使用

    /// <summary>
    /// 現在の経験値ラベル
    /// </summary>
    [SerializeField]
    UILabel m_LabelExp = null;    // 未使用

    /// <summary>
    /// 次に必要な経験値ラベル
    /// </summary>
    [SerializeField]
    UILabel m_LabelExpNext = null;

    /// <summary>
    /// 必要経験値シークバー
    /// </summary>
    [SerializeField]
    UISlider m_SliderExp = null;

    /// <summary>
    /// 武器名ラベル
    /// </summary>
    [SerializeField]
    UILabel m_LabelWeapomName = null;

    /// <summary>
    /// 武器の強化度合いラベル
    /// </summary>
    [SerializeField]
    UILabel m_LabelWeapomLevel = null;

    /// <summary>
    /// 武器のPowerUp対象専用武器装備中アイコン
    /// </summary>
    [SerializeField]
    GameObject m_WeapomPowerUpIcon = null;

    /// <summary>
    /// 武器説明ラベル
    /// </summary>
    [SerializeField]
    UILabel m_LabelWeapomDescription = null; // 未使用

    /// <summary>
    /// 武器スキル詳細ボタン
    /// </summary>
    [SerializeField]
    UIButton buttonWeaponSkillDetail = null;

    /// <summary>
    /// 武器スキル詳細ボタン（EXボード版）
    /// </summary>
    [SerializeField]
    UIButton buttonWeaponSkillDetail2 = null;

    /// <summary>
    /// 装着ボードスキル詳細ボタン
    /// </summary>
    [SerializeField]
    UIButton buttonBoardSkillDetail = null;

    /// <summary>
    /// 武器スキル説明エリア
    /// </summary>
    [SerializeField]
    GameObject m_ObjectWeaponDetail1 = null;

    /// <summary>
    /// EXボードスキル説明エリア
    /// </summary>
    [SerializeField]
    GameObject m_ObjectWeaponDetail2 = null;

    /// <summary>
    /// 武器エリア
    /// </summary>
    [SerializeField]
    UILabel weaponSkillName = null;

    /// <summary>
    /// 武器エリア（EXボード版）
    /// </summary>
    [SerializeField]
    UILabel weaponSkillName2 = null;

    // ------------------------------------------------------
    // 画像
    [SerializeField]
    UITexture m_TextureFullChara = null;        // レア度の画像

    /// <summary>
    /// The second special texture below holds the previous evolution's art, shown instead of this
    /// one by OnClickChangeEvolImage.
    /// </summary>
    [SerializeField]
    UITexture m_TextureSpecialChara = null;     // 進化後の画像

    [SerializeField]
    UITexture m_TextureSpecialChara2 = null;    // 進化後の画像

    [SerializeField]
    UITexture m_TextureSpecialFrame = null;     // 進化後のフレーム画像

    /// <summary>
    /// レア画表示用のエリア
    /// </summary>
    [SerializeField]
    GameObject m_AnchorImageFull = null;

    /// <summary>
    /// 進化演出表示用のエリア
    /// </summary>
    [SerializeField]
    GameObject m_AnchorImageSpecial = null;

    /// <summary>
    /// Button that switches between current and previous evolution art. Its visibility is managed
    /// by ReqShowChangeEvolImageBtn and HideChangeEvolImageBtn.
    /// </summary>
    [SerializeField]
    UIButton m_ButtonChageEvolImage = null;
    // -----------------------------------------------------

    /// <summary>
    /// ページの表示ページ数の一時型、ラベル
    /// </summary>
    [SerializeField]
    UILabel m_LabelShowTypePageParam = null;
    [SerializeField]
    GameObject m_PageDescriptionView = null;

    /// <summary>
    /// UI center of child.
    /// </summary>
    [SerializeField]
    UICenterOnChild m_UICenterOfChild = null;

    [SerializeField]
    UISprite m_SpriteArrowL = null;

    [SerializeField]
    UISprite m_SpriteArrowR = null;

    /// <summary>
    /// One dot per Page value, in enum order. Dots that are active decide how far the right arrow
    /// goes.
    /// </summary>
    [SerializeField]
    List<UISprite> m_SpritePageIcons = null;

    /// <summary>
    /// 強化ボタン
    /// </summary>
    [SerializeField]
    UIButton m_ButtonEnhance = null;

    /// <summary>
    /// voice buttons.
    /// </summary>
    [SerializeField]
    GameObject m_RootButtonMemory6 = null;
    /// <summary>
    /// Parallel to m_SpriteButtonMemories6: the button at index i and the sprite at index i belong
    /// to the same story.
    /// </summary>
    [SerializeField]
    List<UIButton> m_ButtonMemorys6 = null;
    [SerializeField]
    List<UISprite> m_SpriteButtonMemories6 = null;

    [SerializeField]
    GameObject m_RootButtonMemory8 = null;
    /// <summary>
    /// Parallel to m_SpriteButtonMemories8 in the same way, used when there are more than six
    /// stories.
    /// </summary>
    [SerializeField]
    List<UIButton> m_ButtonMemorys8 = null;
    [SerializeField]
    List<UISprite> m_SpriteButtonMemories8 = null;

    /// <summary>
    /// キャラ表示用レンダリング
    /// </summary>
    [SerializeField]
    GameObject m_CharacterParent = null;

    /// <summary>
    /// m_UnitIconParent.
    /// </summary>
    [SerializeField]
    GameObject m_UnitIconParent = null;

    /// <summary>
    /// パーツリスト.
    /// </summary>
    UI_UnitListItem m_UnitListItem = null;

    /// <summary>
    /// 退避対象のページオブジェクト
    /// </summary>
    [SerializeField]
    GameObject m_AnchorPageObj = null;

    [SerializeField]
    UIPanel m_UIPanelPage = null;

    /// <summary>
    /// Scroll position that the page panel is reset to by InitPage and RestoreHUD.
    /// </summary>
    [SerializeField]
    Vector3 m_PosUIPanelPageDefault = Vector3.zero;

    /// <summary>
    /// overall object.
    /// </summary>
    [SerializeField]
    GameObject m_OverAllObj = null;


    /// <summary>
    /// The default frame
    /// </summary>
    [SerializeField]
    protected GameObject[] m_defaultFrames;
    /// <summary>
    /// The external frame
    /// </summary>
    [SerializeField]
    protected UITexture[] m_externalFrames;
    /// <summary>
    /// Always shown page. Its object is also used as the fallback centre in Open.
    /// </summary>
    [SerializeField]
    private UI_UnitDetailParameterWindow parameterWindow;

    [SerializeField]
    private UI_UnitDetailSkillWindow skillWindow;

    [SerializeField]
    private UI_UnitDetailDescriptionWindow descriptionWindow;

    [SerializeField]
    private UI_UnitDetailRecordWindow recordWindow;

    [SerializeField]
    private GameObject pageSubPartsRoot;

    [SerializeField]
    private GameObject m_ObjButtonFavorite = null;

    [SerializeField]
    private GameObject m_ObjButtonUnFavorite = null;

    /// <summary>
    /// Index into talkEvents whose ended status marks the unit as evolved in Open.
    /// </summary>
    private int m_EvolvedTalkIndex = 5; // 進化ストーリー : デフォルト値

    /// <summary>
    /// hudの出力状況
    /// </summary>
    private bool m_IsActiveTopMenuOnOpen = false;

    /// <summary>
    /// hudの出力状況
    /// </summary>
    private bool m_IsActiveBottomMenuOnOpen = false;

    //--------------------------------------------------
    // Effect
    [SerializeField]
    private GameObject m_EffectBGParent = null;
    /// <summary>
    /// Instantiated background prefab. It is destroyed before each reload, and on back.
    /// </summary>
    private GameObject m_EffectBG = null;
    [SerializeField]
    private UITexture m_BGRenderTarget = null;
    /// <summary>
    /// Created for each background load and released by DestroyRenderTexture.
    /// </summary>
    private RenderTexture m_BGRenderTexture = null;
    private Camera m_BGCamera = null;
    /// <summary>
    /// Last centred page of an owned unit, saved on disable and kept across opens of different
    /// units.
    /// </summary>
    private GameObject lastCenterdObject;  // 保存した中心オブジェクト

    //--------------------------------------------------
    // Unit Data
    private UnitModel.Param m_Unit;

    private DeckUserCardDetailModel.CardDetail m_Detail;

    /// <summary>
    /// Caller's close callback, receiving true from the yes button and false from the back action.
    /// </summary>
    private System.Action<UI_UnitDetail, bool> m_OnButton;
    private bool m_isEvolved = false;
    private bool m_IsMine = false;
    private bool m_IsSpecialCharacter = false;
    /// <summary>
    /// Track to restore on disable, filled only when the detail had its own BGM.
    /// </summary>
    private string m_prevBGM = String.Empty;

    /// <summary>
    /// Base transforms computed in UpdateImagePosture. The zoom-out tweens and Open return the art
    /// to these values.
    /// </summary>
    private Vector3 baseLocalPosCharaFullImage = Vector3.zero;
    private Vector3 baseLocalScaleCharaFullImage = Vector3.one;
    private Vector3 baseLocalPosCharaSpecialImage = Vector3.zero;
    private Vector3 baseLocalScaleCharaSpecialImage = Vector3.zero;

    /// <summary>
    /// Starts true because the page objects begin visible.
    /// </summary>
    private bool m_isShowedPageObj = true;
    #endregion

    /// <summary>
    /// Extra skill info from the last card-detail response, or null when absent or invalid.
    /// </summary>
    private DeckUserCardDetailModel.UnitSkillExInfo exInfo;
}
