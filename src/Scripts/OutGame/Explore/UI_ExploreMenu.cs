/*
 * Loads the explore list from the server, then builds category buttons, a horizontally paged deck
 * carousel and the explore list, and keeps all of them in step with each deck's explore state.
 * Player data lives in shared GlobalDataManager state, and the per-deck explore records live in
 * m_UserExplores. Each successful reply (list, reset, start, shorten, complete, retire, deck
 * update) replaces that list outright, and ApplyLatestUserExploreData then redraws from it. The
 * selected deck is the exploreDeckNo in common save data, which the carousel and the map set and
 * most actions read. Clicks reach OnButton, which dispatches on the clicked object's name, and
 * most failed requests offer a retry dialog whose refusal moves to the fatal scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using App;
using App.Network;
using System.Text;

public partial class UI_ExploreMenu : MonoBehaviour
{
    /// <summary>
    /// Inspector-set references for the deck carousel: the centering component whose onStart drives
    /// deck selection, and the page dot sprites, indexed by deck position (deckNo minus 100 in
    /// OnCenterOfChild).
    /// </summary>
    [System.Serializable]
    public class ExploreDeckInfo
    {
        public UICenterOnChild m_UICenterOfChild;
        public List<UISprite>  m_SpritePageIcons;
        public GameObject      m_DeckListSubPartsObj;
    }

    /// <summary>
    /// Labels for the selected explore, with two alternative panels: main shows the summary and sub
    /// the description, and isShowDescription records which one is visible.
    /// </summary>
    [System.Serializable]
    public class ExploreRequestInfo
    {
        public UILabel      difficultyLabel;
        public UILabel      titleLabel;
        public UILabel      recommendLabel;
        public UILabel      durationLabel;
        public UILabel      description;
        public UILabel      requester;
        public GameObject   main;
        public GameObject   sub;
        public bool         isShowDescription;

        /// <summary>
        /// Flips the flag and sets the two panels to opposite states, so exactly one of main and
        /// sub is active after each call.
        /// </summary>
        public void ToggleRequestInfo()
        {
            this.isShowDescription = !this.isShowDescription;

            this.main.gameObject.SetActive(!this.isShowDescription);
            this.sub.gameObject.SetActive(this.isShowDescription);
        }
    }

    [SerializeField] private GameObject           m_EditBtnObj;
    [SerializeField] public  GameObject           m_PanelExploreNormalList;
    [SerializeField] public  GameObject           m_PanelExploreEventList;
    private                  GameObject           m_PanelExploreList;
    [SerializeField] public  GameObject           m_LabelNotFound;
    /// <summary>
    /// Filled by SetUpTop with one button per category from the list reply; RequestResetOffer looks
    /// a button up here by eventId.
    /// </summary>
    [SerializeField] private List<UI_ExploreTopButton> m_TopBtnList  = new List<UI_ExploreTopButton>();

    [SerializeField] private UI_ExploreDeckEditList   m_UI_ExploreDeckEditList;
    [SerializeField] public  GameObject               m_DeckRootObj;
    [SerializeField] public  UIScrollView             m_DeckScroll;
    [SerializeField] private UIWrapContent            m_DeckWrapContent;
    [SerializeField] public  GameObject               m_ExploreListRootObj;
    [SerializeField] private GameObject               m_DeckSelectParentObj;

    [SerializeField] private UIButton m_ButtonChallenge;
    [SerializeField] private UIButton m_ButtonRecommend;
    [SerializeField] private UIButton m_ButtonFasten;

    [SerializeField] private GameObject m_ChallengeSweepObj;
    [SerializeField] private UISprite   m_ChallengeFont;

    [SerializeField] private UIButton m_ButtonRetire;

    [SerializeField] private GameObject m_ResultRootObj;
    [SerializeField] private GameObject m_TopBtnRoot;
    [SerializeField] private UISprite m_BlackBg;
    [SerializeField] private ExploreSkipMenu m_SkipMenu;

    [SerializeField] private UILabel m_LabelProgressNum;
    [SerializeField] private UILabel m_LabelTopProgressNum;
    [SerializeField] private GameObject m_ProgressNum;
    [SerializeField] private UI_ExploreComment m_UI_ExploreComment;

    [SerializeField] private UIButton m_ButtonBackToTop;

    [SerializeField] private GameObject m_eventHeader;
    [SerializeField] private GameObject m_TopScrollView;
    [SerializeField] private GameObject m_TopBtnObj;
    [SerializeField] private Camera weaponEditPlayerCamera;

    [SerializeField] private GameObject m_DotIconsRoot;

    [SerializeField] private UI_ExploreResetMenu    m_ExploreResetMenu;
    [SerializeField] private GameObject             m_ExploreResetButton;

    /// <summary>
    /// Latest full list reply, from the initial load or a reset, used to look up a category's list
    /// data by event id.
    /// </summary>
    private ExploreListModel.Param m_ExploreListModel;
    private List<ExploreListModel.Param.ListData> m_exploreCategory = new List<ExploreListModel.Param.ListData>();
    private List<ExploreModel.Param> m_ExploreModelParams = new List<ExploreModel.Param>();
    /// <summary>
    /// One record per deck, matched to carousel items and explore items by deckNo and exploreId;
    /// each server reply swaps in a new list rather than editing this one.
    /// </summary>
    private List<UserExploreModel.Param> m_UserExplores   = new List<UserExploreModel.Param>();

    /// <summary>
    /// Carousel items created in CreateExploreDeck in the same order as m_UserExplores at load
    /// time; lookups go by deckNo, not index.
    /// </summary>
    private List<UI_ExploreDeckListItem> m_UI_ExploreDeckListItems = new List<UI_ExploreDeckListItem>();
    private List<UI_ExploreListItem>     m_ExploreListItems        = new List<UI_ExploreListItem>();

    private System.Action     m_OnOpenComplete;
    private UI_ExploreMap     m_UI_ExploreMap;
    private UI_DialogExploreRecommend    m_UI_DialogExploreRecommend;

    public ExploreDeckInfo    m_ExploreDeckInfo = new ExploreDeckInfo();
    public ExploreRequestInfo m_ExploreRequestInfo = new ExploreRequestInfo();

    /// <summary>
    /// Deduplicated unit list rebuilt by SetExploreCandidate and handed to the deck editor and the
    /// recommendation sort.
    /// </summary>
    private List<UnitModel.Param> m_ExploreCandidates = new List<UnitModel.Param>();

    private UI_ExploreResult    m_ExploreResult;
    private ExploreCutScene     m_ExploreCutScene;
    private ExploreCutSceneDeparture m_ExploreCutSceneDeparture;

    /// <summary>
    /// When false, OnCenterOfChild ignores carousel centering, so the selected deck stays as it is.
    /// </summary>
    private bool m_CanChangeDeck = true;
    /// <summary>
    /// While true, ResetOffer returns without opening the reset menu.
    /// </summary>
    private bool m_IsSliding = false;

    private bool m_IsEventLayout = false;
    /// <summary>
    /// Ship model id from the last list reply that carried a ship; it is passed to the departure
    /// cut scene and stays unchanged when a reply has no ship.
    /// </summary>
    private string m_ExploreShipModelId;

    
    /// <summary>
    /// Reads and writes the player's current explore in GlobalDataManager, so every screen sharing
    /// that player object sees the same value; recommendation, start and the comment panel all read
    /// it here.
    /// </summary>
    private ExploreModel.Param currentExplore
    {
        get
        {
            return Singleton<GlobalDataManager>.I.m_Player.currentExplore;
        }
        set
        {
            Singleton<GlobalDataManager>.I.m_Player.currentExplore = value;
        }
    }

    public UI_Explore Owner { get; set; }

    /// <summary>
    /// Crystal cost shown in the reset menu; only the initial list load sets it.
    /// </summary>
    private int m_resetCost = 0;

    private UserExploreModel.Param GetCurrentUserExplore()
    {
        // Returns null when no record has the selected deck number, for example before the list
        // has loaded.
        return m_UserExplores.Find(v => v.deckNo == Singleton<GlobalDataManager>.I.m_CommonSaveData.exploreDeckNo);
    }

    private UI_ExploreDeckListItem GetCurrentDeckItem()
    {
        return m_UI_ExploreDeckListItems.Find(v => v.deckNo == Singleton<GlobalDataManager>.I.m_CommonSaveData.exploreDeckNo);
    }

    /// <summary>
    /// Subscribes deck selection to the carousel's centering event; OnDestroy removes the same
    /// handler. The deck root is activated here, and Open hides it again.
    /// </summary>
    private void Awake()
    {
        m_ExploreDeckInfo.m_UICenterOfChild.onStart += OnCenterOfChild;
        m_DeckRootObj.SetActive(true);
    }

    public void Open(System.Action onOpenComp)
    {
        // Stored for RequestExploreList, which invokes it without a null check once the list has
        // loaded.
        m_OnOpenComplete = onOpenComp;

        LoadExploreList();

        // 探検リンクの初期化
        m_DeckRootObj.SetActive(false);

        // Runs at once, not after the load completes, so the camera setup does not wait for the
        // network.
        SetupCamera();
    }

    private bool m_IsShowDescription = false;

    private void SetupCamera()
    {
        // Points the shared CameraManager at this menu's camera and replaces its outline distance
        // and size values; other screens using CameraManager see these values until they set their
        // own.
        Singleton<CameraManager>.I.root3D = weaponEditPlayerCamera;
        Singleton<CameraManager>.I.outlineMinDistanceSize = 0.003f;
        Singleton<CameraManager>.I.outlineMaxDistanceSize = 0.001f;
        Singleton<CameraManager>.I.outlineMinDistance = 0f;
        Singleton<CameraManager>.I.outlineMaxDistance = 1f;
    }

    private void CleanExploreList()
    {
        // Destroys the item objects and then empties the list, so later sorting and updates never
        // touch destroyed items.
        foreach(var item in m_ExploreListItems)
        {
            Destroy(item.gameObject);
        }

        m_ExploreListItems.Clear();
    }

    private void LoadExploreList()
    {
        // Runs as a coroutine on this component, so the request stops if this object is destroyed
        // or disabled mid-load.
        StartCoroutine(RequestExploreList());
    }

    private IEnumerator RequestExploreList()
    {
        // Success copies server data into global state and then builds the UI. Any error shows a
        // Yes/No dialog: Yes restarts the whole load, No changes to the fatal scene.
        yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<ExploreListModel>(ExploreListModel.URL, (ret) =>
        {
            var errorType = ret.Error;

            switch(errorType)
            {
                case Error.None:
                {
                    // 滞在時間による重みづけ変数をadd
                    Singleton<GlobalDataManager>.I.weightLv     = ret.result.weightLv;
                    Singleton<GlobalDataManager>.I.weightRarity = ret.result.weightRarity;
                    Singleton<GlobalDataManager>.I.crystalPerSecondsExplore = ret.result.crystalPerSeconds;
                    Singleton<GlobalDataManager>.I.IsExploreWeaponEditOpen  = ret.result.isWeaponEditOpen;
                    
                    // Stock cards must be replaced and decks refreshed before RefreshExploreDeck
                    // and SetExploreCandidate below, because both read the player's stock and
                    // decks.
                    Singleton<GlobalDataManager>.I.m_Player.SetStockCards(ret.result.cards);
                    Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

                    m_exploreCategory = ret.result.listDatas;

                    // A reply without a ship keeps the previous model id instead of clearing it.
                    if(ret.result.exploreShip != null)
                    {
                        m_ExploreShipModelId = ret.result.exploreShip.modelId;
                    }
                    m_resetCost = ret.result.resetCost;
                    m_ExploreResetButton.SetActive(ret.result.hasListReset);

                    m_ExploreListModel  = ret.result;
                    m_UserExplores = ret.result.userExplores;

                    // UI build order matters. Units are linked to stock before candidates are
                    // built, and the carousel items must exist before SetDeckListPosition centres
                    // on the selected one. GetCurrentDeckItem returns null when no item has the
                    // saved deck number.
                    RefreshExploreDeck();

                    SetExploreCandidate();

                    SetUpTop();
                    CreateExploreDeck();
                    SetDeckListPosition();
                    UpdateProgressNum();

                    // Signals the owner that the menu is ready; the top menu is refreshed after
                    // that.
                    m_OnOpenComplete();

                    Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

                    // 復帰時探索リスト再構築
                    if(Singleton<GlobalDataManager>.I.resumeExploreList)
                    {
                        // The flag is set by the result screen's OK action before it reloads this
                        // scene. It is cleared first so the list reopens once per return, for the
                        // event id stored in m_CurrentExploreEventId.
                        Singleton<GlobalDataManager>.I.resumeExploreList = false;

                        var listData = m_ExploreListModel.GetExploreListData(Singleton<GlobalDataManager>.I.m_CurrentExploreEventId);
                        if(listData != null)
                        {
                            m_ExploreModelParams = listData.explores;
                            if(m_ExploreModelParams != null)
                            {
                                SetUpEventLayout(listData);
                                
                                SetUpExploreInfo(listData);

                                ShowExploreList();
                            }
                        }
                    }
                }
                break;
                default:
                {
                    // The retry goes through LoadExploreList again, so the next success rebuilds
                    // everything from the top.
                    Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.YesNo, ret.Error, (sel) => 
                    {
                        if(sel == Dialog.Result.Yes)
                        {
                            LoadExploreList();
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                }
                break;
            }
        }));
    }

    private void RefreshExploreDeck()
    {
        // For every unit in every deck's explore record, attaches the matching stock card by ucId
        // and weapon by uwId; each gets null when no stock entry matches.
        var playerWork = Singleton<GlobalDataManager>.I.m_Player;

        foreach (var userEx in m_UserExplores)
        {
            foreach (var unit in userEx.deck.units)
            {
                var card = playerWork.stockCards.Where(c => c.ucId == unit.ucId);
                unit.Card = card.FirstOrDefault();

                var weapon = playerWork.stockWeapons.Where(w => w.uwId == unit.uwId);
                unit.Weapon = weapon.FirstOrDefault();

                unit.RefreshAccessoriesCache(playerWork.stockAccessories);

                // Ex board slots are filled only when the card was found and the player has the
                // board open. Each slot gets the stock fragment whose UfId equals the card's
                // equipped id for that slot, or null. Example: with SlotNum 3, slots 0 to 2 are
                // each looked up separately.
                if (unit.Card != null && playerWork.info.IsOpenExBoard)
                {
                    for (int slotIndex = 0; slotIndex < UnitExBoardModel.SlotNum; slotIndex++)
                    {
                        var fragment = playerWork.stockFragments.Where(e => e.UfId == unit.Card.GetEquipExBoardId(slotIndex));
                        unit.ExBoard.SetExBoard(slotIndex, fragment.FirstOrDefault());
                    }
                }

                unit.TownParam = unit.TownParam;    // タウン効果を更新
            }
        }
    }

    /// <summary>
    /// Creates one top button per category under the scroll view and repositions the grid. Unity
    /// appends "(Clone)" to instantiated names, and the "TopBtn(Clone)" case in OnButton matches on
    /// that.
    /// </summary>
    private void SetUpTop()
    {
        foreach(var category in m_exploreCategory)
        {
            var go = Instantiate(m_TopBtnObj) as GameObject;
            go.transform.parent        = m_TopScrollView.transform;
            go.transform.localScale    = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            go.gameObject.SetActive(true);

            var btn = go.GetComponent<UI_ExploreTopButton>();
            btn.SetUp(category);

            m_TopBtnList.Add(btn);


        }
        m_TopScrollView.GetComponent<UIGrid>().Reposition();
        // With exactly one category, the scroll view is moved to a fixed local position instead of
        // keeping the grid's layout.
        if(m_exploreCategory.Count == 1)
        {
            m_TopScrollView.transform.localPosition = new Vector3(0, -105, 0);
        }
    }

    private void CreateExploreDeck()
    {
        // The dot row shift starts at 20 and drops by 20 per deck. Example: 3 decks give 20 − 60 =
        // −40, so the dots move 40 units left; 1 deck gives 0.
        float offset = 20.0f;

        foreach (var item in m_UserExplores.Select((v, i) => new { v, i })) {
            var go = Instantiate(Resources.Load("UI/Prefabs/Explore/UI_ExploreDeckListItem")) as GameObject;
            go.transform.parent        = m_DeckSelectParentObj.transform;
            go.transform.localScale    = Vector3.one;
            // Decks are laid out 720 units apart along x: deck index 0 at 0, index 2 at 1440.
            go.transform.localPosition = Vector3.right * 720 * item.i;
            var deckListItem = go.GetComponent<UI_ExploreDeckListItem>();
            m_UI_ExploreDeckListItems.Add(deckListItem);
            deckListItem.Open(item.v, UI_ExploreDeckListItem.ShowMode.List);

            offset -= 20.0f;
            // Each deck activates the page icon at its index, so m_SpritePageIcons needs at least
            // as many entries as there are user explore records.
            m_ExploreDeckInfo.m_SpritePageIcons[item.i].gameObject.SetActive(true);
        }

        if(m_DeckWrapContent != null)
        {
            m_DeckWrapContent.SortBasedOnScrollMovement();
        }

        m_DotIconsRoot.transform.localPosition += Vector3.right * offset;
   }

    private void SortExploreList()
    {
        // Orders items by their sort point, highest first, then restacks them from y 280 downward
        // in steps of 170. Example: index 0 at 280, index 1 at 110, index 2 at −60.
        var descItems = from elm in m_ExploreListItems
                        orderby elm.GetSortPoint() descending
                        select elm;
        m_ExploreListItems = descItems.ToList();

        foreach(var item in m_ExploreListItems.Select((v, i) => new { v, i }))
        {
            item.v.gameObject.transform.localPosition = Vector3.up * 280.0f + Vector3.down * 170.0f * item.i;
        }
    }

    /// 編成
    private void OnDeckEditBtn()
    {
        // Hides the carousel and slides the top menu out while the deck editor is open; both come
        // back in the close callback.
        m_DeckRootObj.SetActive(false);
        Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu();

        // 編成画面を開く。
        var onClose = new System.Action<UnitModel.Param, UnitModel.Param[]>((based, selectUnits) =>
        {
            // 更新しない。
            if(selectUnits == null || selectUnits.Length < 4)
            {
                // A close with no selection or fewer than four units sends no request and simply
                // restores the carousel and top menu.
                m_UI_ExploreDeckEditList.gameObject.SetActive(false);
                m_DeckRootObj.SetActive(true);
                Singleton<OutGameManager>.I.Menu.ScreenInTopMenu();
            }
            else
            {
                // 編成情報を更新
                RequestDeckUpdate(selectUnits , (ret) => {
                    // The success flag is ignored here, so the editor closes and the menus return
                    // whether the update was accepted or refused for missing equipment.
                    m_DeckRootObj.SetActive(true);
                    m_UI_ExploreDeckEditList.gameObject.SetActive(false);
                    Singleton<OutGameManager>.I.Menu.ScreenInTopMenu();
                });
            }
        });

        OpenExploreDeck(onClose);
    }

    private void OpenMapGet(UserExploreModel.Param userExplore)
    {
        // Any previous map is stopped and destroyed first. The second null check covers the case
        // where stopOpenImp cleared the field.
        if(m_UI_ExploreMap != null)
        {
            m_UI_ExploreMap.stopOpenImp();
            if(m_UI_ExploreMap != null)
            {
                Destroy(m_UI_ExploreMap.gameObject);
            }
        }
        // Makes this deck the selected one, so later lookups such as GetCurrentUserExplore follow
        // the map's deck.
        Singleton<GlobalDataManager>.I.m_CommonSaveData.exploreDeckNo = userExplore.deckNo;

        m_ResultRootObj.gameObject.SetActive(true);
        var mapObject = Instantiate(Resources.Load("UI/Prefabs/Explore/UI_ExploreMap")) as GameObject;
        mapObject.transform.parent = m_ResultRootObj.transform;
        mapObject.transform.localScale = Vector3.one;
        mapObject.transform.localPosition = Vector3.zero;
        m_UI_ExploreMap = mapObject.GetComponent<UI_ExploreMap>();
        var onAbortCallback = new System.Action(() => 
        { 
            BackFromResult();
        });
        // Completing the map sends a completion for that deck with cancel set and no cut scene, so
        // RequestExploreComplete goes straight to the result screen.
        var onGetComplete = new Action<int>((deckNo) =>
        {
            RequestExploreComplete(deckNo, true, false);
            m_UI_ExploreMap.gameObject.SetActive(false);
        });

        m_UI_ExploreMap.Open(userExplore, onGetComplete, onAbortCallback);
    }

    private void SetDeckListPosition()
    {
        // Snaps the carousel to the selected deck without animation.
        m_ExploreDeckInfo.m_UICenterOfChild.CenterOnImmediate(GetCurrentDeckItem().transform , true);
    }

    private void ResetExploreListPosition()
    {
        // Moves each item to world x 0 while keeping its y and z.
        foreach(var item in m_ExploreListItems.Select((v, i) => new {v , i}))
        {
            var pos = item.v.transform.position;
            pos.x = 0.0f;
            item.v.transform.position = pos;
        }
    }

    private void SetCurrentExploreInfo()
    {
        // StringBuilder.Insert with a count repeats the star that many times. Example: difficulty
        // 3 gives "★★★", and 0 gives an empty label.
        m_ExploreRequestInfo.difficultyLabel.text   = new StringBuilder().Insert(0, "★", currentExplore.difficulty).ToString();
        m_ExploreRequestInfo.recommendLabel.text    = currentExplore.recoText;
        m_ExploreRequestInfo.titleLabel.text        = currentExplore.name;
        m_ExploreRequestInfo.durationLabel.text     = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_NEED_TIME), currentExplore.duration);
        m_ExploreRequestInfo.description.text       = currentExplore.description;
        m_ExploreRequestInfo.requester.text         = "by" + currentExplore.requester;

        // The panel is reset to the summary view, keeping isShowDescription consistent with the
        // active panels.
        m_ExploreRequestInfo.isShowDescription = false;
        m_ExploreRequestInfo.main.gameObject.SetActive(true);
        m_ExploreRequestInfo.sub.gameObject.SetActive(false);
    }

    public void OpenExploreDeck(System.Action<UnitModel.Param, UnitModel.Param[]> onClose)
    {
        // Candidates are rebuilt first, so the editor sees current deck membership flags.
        SetExploreCandidate();
        m_UI_ExploreDeckEditList.gameObject.SetActive(true);
        // Reparents the shared editor under this menu at the origin with no rotation before
        // opening it.
        m_UI_ExploreDeckEditList.transform.parent        = transform;
        m_UI_ExploreDeckEditList.transform.localPosition = Vector3.zero;
        m_UI_ExploreDeckEditList.transform.localRotation = Quaternion.identity;

        m_UI_ExploreDeckEditList.SetUserExploreInfo(m_UserExplores);
        m_UI_ExploreDeckEditList.Open(m_ExploreCandidates, onClose);
    }

    private void SetExploreCandidate()
    {
        // Collects units from all player decks, keeping only the first unit seen for each card
        // cId. Example: if two decks both contain cId 5, only the unit from the earlier deck is
        // kept. Each deck unit must have a Card for this to run.
        var charas = new List<UnitModel.Param>();
        var idList = new List<int>();
        foreach (var deck in Singleton<GlobalDataManager>.I.m_Player.decks)
        {
            foreach (var unit in deck.units)
            {
                if (!idList.Contains(unit.Card.cId))
                {
                    charas.Add(unit);
                    idList.Add(unit.Card.cId);
                }
            }
        }

        // All kept cards are cleared first, then re-flagged below, so a card leaves the
        // deck-member state when it is no longer in any deck's hand units.
        charas.ForEach(u => u.Card.IsInDeckMember = false);

        foreach (var deck in Singleton<GlobalDataManager>.I.m_Player.decks)
        {
            foreach (var u in deck.HandUnits)
            {
                // Marks a kept candidate as a deck member when its card's UcId matches a hand unit
                // in any player deck.
                var result = charas.Where(unit => unit.Card.UcId == u.UcId);
                if (result != null)
                {
                    result.ToList().ForEach(i =>
                    {
                        i.Card.IsInDeckMember = true;
                    });
                }
            }
        }

        m_ExploreCandidates.Clear();
        m_ExploreCandidates.AddRange(charas);
    }

    public void OnButton(GameObject obj)
    {
        // Dispatches on the clicked object's exact name; an unlisted name does nothing.
        var buttonName = obj.name;
        switch (buttonName)
        {
            case "Button (btn_back) Deck":
            {
                m_DeckRootObj.SetActive(false);
                m_ExploreListRootObj.SetActive(true);
            }
            break;
            case "Button (btn_challenge) Deck":
            {
                // Characters returned by GetMainDeckCharaNames trigger a confirmation that lists
                // them one per line, and the start request is sent only on Yes. With no names, the
                // start request is sent at once.
                var deckItem = GetCurrentDeckItem();
                var names = deckItem.GetMainDeckCharaNames();
                if(names.Count > 0)
                {
                    string add = string.Join("\n", names.ToArray());
                    var message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_ALERT_NORMAL_DECK_REMOVE), add);

                    Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.YesNo, message, (sel) =>
                    {
                        if(sel == Dialog.Result.Yes)
                        {
                            // 挑戦.
                            RequestExploreStart();
                        }
                    }, true);
                }
                else
                {
                    // 挑戦.
                    RequestExploreStart();
                }

            }
            break;
            case "Button (btn_retire) Deck":
            {
                // Retire asks for confirmation first. After the server confirms, an OK dialog
                // appears, and closing it returns from the deck view to the explore list.
                var message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_RETIRE_CONFIRM);

                Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.YesNo, message, (s) =>
                {
                    if(s == Dialog.Result.Yes)
                    {
                        var onComp = new System.Action(() => 
                        {
                            // システムメッセージダイアログ.
                            Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_RETIRE_COMPLETE), (sel) =>
                            {                                
                                // クエスト一覧へ戻る.
                                m_DeckRootObj.SetActive(false);
                                m_ExploreListRootObj.SetActive(true);
                            });
                        });
                        RequestExploreRetire(onComp, Singleton<GlobalDataManager>.I.m_CommonSaveData.exploreDeckNo);
                    }
                });
            }
            break;
            case "ButtonFromList":
            {
                BackFromList();
            }
            break;
            case "ButtonChangeMode":
            {
                ToggleShowMode();
            }
            break;
            case "ExploreInfo":
            {
                m_ExploreRequestInfo.ToggleRequestInfo();
            }
            break;
            case "TopBtn(Clone)":
            {
                // The clicked button's list data sets the global event id and the explores to
                // show. A category whose explores are null changes the event id but opens no list.
                var btn = obj.GetComponent<UI_ExploreTopButton>();
                Singleton<GlobalDataManager>.I.m_CurrentExploreEventId = btn.m_ListData.eventId;
                m_ExploreModelParams = btn.m_ListData.explores;
                if(m_ExploreModelParams != null)
                {
                    SetUpEventLayout(btn.m_ListData);
                    SetUpExploreInfo(btn.m_ListData);
                    ShowExploreList();
                }
            }
            break;
            case "Button (btn_fasten) Deck":
            {
                ConfirmShorten();
            }
            break;
            case "ButtonCardEdit":
            {
                OnDeckEditBtn();
            }
            break;
            case "Button Description":
            {
                OpenDescription();
            }
            break;
            case "Button (btn_recommend) Deck":
            {
                ShowRecommendDeck();
            }
            break;
            case "ButtonReset":
            {
                ResetOffer();
            }
            break;
        }
    }
    private void ResetOffer()
    {
        // スライドしてるなら出さない
        if(m_IsSliding)
        {
            return;
        }

        // The item bar and menu slide out while the reset menu is open and slide back in on any
        // choice, confirm or cancel.
        Singleton<OutGameManager>.I.Menu.ScreenOutItemAndMenu();

        var onSelect = new System.Action<bool>(ret => {
            // リセット
            if(ret) {StartCoroutine(RequestResetOffer());}
            Singleton<OutGameManager>.I.Menu.ScreenInItemAndMenu();
        });

        m_ExploreResetMenu.Open(m_resetCost, onSelect);
    }

    private IEnumerator RequestResetOffer()
    {
        // The common UI's frontal collider is raised for the request and lowered in both the
        // success and the error branch.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        var req = new ExploreListModel.RequestResetOffer();
        req.eventId = Singleton<GlobalDataManager>.I.m_CurrentExploreEventId;
        yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<ExploreListModel.RequestResetOffer, ExploreListModel>(ExploreListModel.RequestResetOffer.path, req, (ret) =>
        {
            var errorType = ret.Error;

            switch(errorType)
            {
                case Error.None:
                {
                    // 滞在時間による重みづけ変数をadd
                    Singleton<GlobalDataManager>.I.weightLv     = ret.result.weightLv;
                    Singleton<GlobalDataManager>.I.weightRarity = ret.result.weightRarity;
                    Singleton<GlobalDataManager>.I.crystalPerSecondsExplore = ret.result.crystalPerSeconds;
                    Singleton<GlobalDataManager>.I.IsExploreWeaponEditOpen  = ret.result.isWeaponEditOpen;
                    
                    // Gold is taken from the reply's money field, unlike the other handlers, which
                    // replace the whole status.
                    Singleton<GlobalDataManager>.I.m_Player.status.gold         = ret.result.userStatus.money;
                    Singleton<GlobalDataManager>.I.m_Player.SetStockCards(ret.result.cards);
                    Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

                    m_exploreCategory = ret.result.listDatas;
                    m_ExploreListModel  = ret.result;
                    m_UserExplores = ret.result.userExplores;

                    // Old list items are destroyed before the same category's list is rebuilt from
                    // the new reply.
                    CleanExploreList();

                    Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

                    var listData = m_ExploreListModel.GetExploreListData(Singleton<GlobalDataManager>.I.m_CurrentExploreEventId);
                    if(listData != null)
                    {
                        // Re-sets the top button for this event with the new data. A button with a
                        // matching eventId must already exist, otherwise Find returns null.
                        m_TopBtnList.Find(btn => btn.eventId == listData.eventId).SetUp(listData);
                        
                        m_ExploreModelParams = listData.explores;
                        if(m_ExploreModelParams != null)
                        {
                            // The layout is chosen and old panel items are removed before the info
                            // step; the latest deck data is applied and the list is sorted
                            // afterwards.
                            SetUpEventLayout(listData);
                            SetUpExploreInfo(listData);
                            ApplyLatestUserExploreData();
                            SortExploreList();
                        }
                    }

                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                    Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.OFFER_RESET_COMPLETE), (sel) =>
                    {                                
                    });
                }
                break;
                default:
                {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.YesNo, ret.Error, (sel) =>
                    {
                        if(sel == Dialog.Result.Yes)
                        {
                            // Yes reopens the reset menu rather than resending at once, so the
                            // player confirms the cost again.
                            ResetOffer();
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                }
                break;
            }
        }));
    }

    private void ShowRecommendDeck()
    {
        // The dialog's OK sends a deck update with the units it passes back; the update's result
        // flag is ignored.
        var onStart = new System.Action<UnitModel.Param[]>((units) =>
        {
            RequestDeckUpdate(units, flg => {});
        });

        // Only one recommendation dialog exists at a time; an earlier one is destroyed first.
        if(m_UI_DialogExploreRecommend != null)
        {
            Destroy(m_UI_DialogExploreRecommend.gameObject);
        }

        var opponentDialog = Instantiate(Resources.Load("UI/Prefabs/Explore/UI_DialogExploreRecommend")) as GameObject;
        // The dialog is parented to the common UI's object layer 6, not to this menu, which is why
        // OnDestroy destroys it separately. It starts inactive.
        opponentDialog.transform.parent = Singleton<UIManager>.I.CommonUI.m_ObjectLayer[6].transform;
        opponentDialog.transform.localScale = Vector3.one;
        opponentDialog.transform.localPosition = Vector3.zero;
        opponentDialog.gameObject.SetActive(false);

        // Takes the first four characters of the recommendation order, indices 0 to 3. If any of
        // them is a current deck member, the extra warning message is inserted between the two
        // fixed parts.
        var r = UI_Explore.GetRecommendSortedCharas(m_ExploreCandidates, currentExplore);
        var rec = new List<UnitModel.Param>();
        var isMain = false;
        foreach (var item in r.Select((v, i) => new { v, i }))
        {
            if (item.i > 3)
            {
                break;
            }
                
            rec.Add(item.v);

            if (item.v.Card.IsInDeckMember)
            {
                isMain = true;
            }
        }

        var message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_RECO_SHORTCUT_1);
        
        if (isMain)
        {
            message += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_RECO_SHORTCUT_ALERT_MAIN);
        }

        message += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_RECO_SHORTCUT_2);
            
        m_UI_DialogExploreRecommend = opponentDialog.GetComponent<UI_DialogExploreRecommend>();
        m_UI_DialogExploreRecommend.Open(Dialog.Type.YesNo, message, null, true);
        m_UI_DialogExploreRecommend.OnPressOK = onStart;

        // The point sum for those four units is truncated to int and converted to a note count for
        // the dialog. Both casts truncate, so for example 7.9 points become 7.
        var pt = (int)UI_Explore.GetExplorePointSum(rec, currentExplore);
        var onpuNum = (int)UI_ExploreComment.GetOnpuNum(pt);

        m_UI_DialogExploreRecommend.SetRecommendInfo(rec, onpuNum);
    }

    private void OpenDescription()
    {
        // Opens the help page address stored in GlobalDataManager through NotificationManager.
        var url = GlobalDataManager.NotificationUrl_ExploreHelp;
        Singleton<NotificationManager>.I.Open(url);
    }

    private void ConfirmShorten()
    {
        if(m_SkipMenu != null && m_SkipMenu != null)
        {
            // The skip menu reports whether the player confirmed and how many crystals to spend;
            // nothing is sent on cancel. The deck is looked up again when the callback runs.
            var onComp = new System.Action<bool, int>((bComp, useCrystal) =>
            {
                if(bComp)
                {
                    RequestExploreShorten(GetCurrentUserExplore().deckNo, useCrystal);
                }
            });
            m_SkipMenu.Open(GetCurrentUserExplore(), onComp);
        }
    }

    private void RequestExploreShorten(int deckNo, int useCrystal)
    {
        var param = new ExploreShortenSendParam();

        param.dn = deckNo;
        // Sends the crystal count the client currently holds along with the amount to spend.
        param.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;
        param.useCrystal = useCrystal;

        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<ExploreShortenSendParam, ExploreShortenModel>(ExploreShortenModel.URL, param, (ret) =>
        {
            // The frontal collider is lowered before the reply is handled, in every branch.
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
            switch (ret.Error) {
                case Error.None:
                	{   
                        // プレイヤー情報.
                        Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
                        Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

                        // Status and explore records are replaced before the redraw, and the
                        // return to the list waits until the completion dialog closes.
                        m_UserExplores = ret.result.userExplores;

                        ApplyLatestUserExploreData();

                        var message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_SKIP_COMP);

                        Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.OK, message, (s) =>
                        {
                            m_DeckRootObj.SetActive(false);
                            m_ExploreListRootObj.SetActive(true);
                        });
                	}
                	break;
                // A crystal mismatch only shows a message; there is no retry and no scene change.
                case Error.ERR_EXPLORE_CRYSTAL_INVALID:
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_EXPLORE_CRYSTAL_INVALID));
                    }
                    break;
                default:
		        	{
                        Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.YesNo, ret.Error, (s) =>
                        {
                            if(s == Dialog.Result.Yes)
                            {
                                // The retry resends the same deck number and crystal amount.
                                RequestExploreShorten(deckNo, useCrystal);
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                    }
                    break;
            }
        });
    }

    private void ShowExploreList()
    {
        var onComp = new System.Action(() => {
            m_ExploreListRootObj.SetActive(true);
        });
        // Top buttons are hidden at once, while the list root appears only when the counter's In
        // animation completes. The animation's ratio callback fades the black background in.
        m_TopBtnRoot.SetActive(false);
        Owner.ExploreCounter.Play(UI_ExploreCounter.Anim.Normal_In , OnFadeInBlackBG ,onComp);
        SortExploreList();
    }

    private void BackFromList()
    {
        var onComp = new System.Action(() => {
            m_TopBtnRoot.SetActive(true);
        });
        // Reverse of ShowExploreList: the list hides at once and the top buttons return when the
        // Out animation completes.
        m_ExploreListRootObj.SetActive(false);
        Owner.ExploreCounter.Play(UI_ExploreCounter.Anim.Normal_Out , OnFadeOutBlackBG , onComp);
    }

    public void OnFadeInBlackBG(float ratio)
    {
        // Maps ratio 0 to 1 onto alpha 0 to 0.5. Example: ratio 0.5 gives 0.25.
        m_BlackBg.alpha = 0.5f * ratio;
    }

    public void OnFadeOutBlackBG(float ratio)
    {
        // Maps ratio 0 to 1 onto alpha 0.5 down to 0. Example: ratio 0.25 gives 0.375.
        m_BlackBg.alpha = 0.5f * (1f - ratio);
    }

    private void ToggleShowMode()
    {
        // One shared flag is applied to every current item, so all items switch between summary
        // and description together.
        m_IsShowDescription = !m_IsShowDescription;

        foreach(var item in m_ExploreListItems)
        {
            item.ShowDescription(m_IsShowDescription);
        }
    }

    public void LoadExploreComplete(int deckNo, bool isCancel, bool playCutScene)
    {
        // Public entry that sends the completion request for the given deck with the given cancel
        // and cut scene options.
        RequestExploreComplete(deckNo, isCancel, playCutScene);
    }

    private void OnCenterOfChild(GameObject centeredObject)
    {        
        // Deck selection follows the carousel only while changes are allowed.
        if(!m_CanChangeDeck)
        {
            return;
        }

        // Checks the object name first, since the centering event can report objects other than
        // deck items; instantiated deck items carry the prefab name plus "(Clone)".
        if(centeredObject.name.Contains("UI_ExploreDeckListItem"))
        {
            var item = centeredObject.GetComponent<UI_ExploreDeckListItem>();
            if(item != null)
            {
                // The saved deck number must be updated before the calls below, because each of
                // them reads the selected deck through it.
                Singleton<GlobalDataManager>.I.m_CommonSaveData.exploreDeckNo = item.deckNo;
                UpdateButtonStateBottom();
                var userEx = GetCurrentUserExplore();
                // The edit button shows only when the selected deck's explore has ended.
                m_EditBtnObj.SetActive(userEx.CurrentStatus == UserExploreModel.Param.Status.End);
                m_UI_ExploreComment.UpdateComment(currentExplore, userEx);

                // The page icon index is the deck number minus 100. Example: deckNo 102 lights
                // icon 2 and turns the rest off.
                var index = item.deckNo - 100;
                foreach(var icon in m_ExploreDeckInfo.m_SpritePageIcons.Select((v, i) => new { v, i }))
                {
                    icon.v.spriteName = icon.i == index ? "quest_deck_on" : "quest_deck_off";
                }
            }
        }
    }

    //----- API -----
    private UserExploreModel.Param GetUserExploreByDeckNo(int deckNo)
    {
        // Returns null when no record has that deck number.
        return m_UserExplores.Find(v => v.deckNo == deckNo);
    }

    private void ApplyLatestUserExploreData()
    {
        // Candidates are rebuilt and units re-linked to stock before the deck items, explore items
        // and buttons redraw, so each of them sees the new cards and records. Sorting runs last,
        // after the explore items are updated.
        SetExploreCandidate();
        RefreshExploreDeck();
        UpdateDeckListItem();
        UpdateExploreItem();
        UpdateButtonStateBottom();
        UpdateButtonStateHead();
        UpdateProgressNum();
        SortExploreList();
    }

    private void UpdateDeckListItem()
    {
        // Each carousel item gets its current record, which is null if the reply has none for that
        // deck, and refreshes its member display.
        foreach(var deckItem in m_UI_ExploreDeckListItems)
        {
            var userEx = GetUserExploreByDeckNo(deckItem.deckNo);
            deckItem.SetUserExplore(userEx);
            deckItem.UpdateDeckMember();
        }
        
        m_UI_ExploreComment.UpdateComment(currentExplore, GetCurrentUserExplore());
    }

    private void UpdateProgressNum()
    {
        // The first number counts records whose status is not End, the second counts all records.
        // Example: 3 decks with one ended give "2/3".
        var allNum    = m_UserExplores.Count();
        var remainNum = m_UserExplores.FindAll(v => v.CurrentStatus != UserExploreModel.Param.Status.End).Count();

        m_LabelProgressNum.text = remainNum + "/" + allNum;
        m_LabelTopProgressNum.text = remainNum + "/" + allNum;
    }

    /// <summary>
    /// Does nothing unless both the selected record and its carousel item exist.
    /// </summary>
    private void UpdateButtonStateBottom()
    {
        var userEx = GetCurrentUserExplore();
        var item   = GetCurrentDeckItem();

        if(userEx != null && item != null)
        {
            // Challenge is enabled only when the deck's explore has ended and the deck has at
            // least one hand unit; the collider, the button state, the text colour and the sweep
            // effect all follow this flag.
            var isEnable = userEx.CurrentStatus == UserExploreModel.Param.Status.End && userEx.deck.HandUnits.Count > 0;
            m_ButtonChallenge.collider.enabled = isEnable;
            m_ButtonChallenge.isEnabled = isEnable;

            m_ChallengeFont.color = isEnable ? Color.white : Color.gray;
            m_ChallengeSweepObj.SetActive(isEnable);

            // Retire shows only while an explore is in progress, and recommend only after it has
            // ended.
            m_ButtonRetire.gameObject.SetActive(userEx.CurrentStatus == UserExploreModel.Param.Status.Progress);

            m_ButtonRecommend.gameObject.SetActive(userEx.CurrentStatus == UserExploreModel.Param.Status.End);
        }
    }

    private void UpdateButtonStateHead()
    {
        foreach(var deckItem in m_UI_ExploreDeckListItems)
        {
            // Items with no matching record keep their previous state.
            var userEx = m_UserExplores.Find(e => e.deckNo == deckItem.deckNo);
            if(userEx != null)
            {
                deckItem.SetUserExplore(userEx);
                deckItem.UpdateBtn();
            }
        }
    }

    private void UpdateExploreItem()
    {
        foreach(var exploreItem in m_ExploreListItems)
        {
            // Each list item is matched to a record by explore id; an explore not assigned to any
            // deck passes null to UpdateInfo.
            var userEx = m_UserExplores.Find(v => v.exploreId == exploreItem.exploreId);
            exploreItem.UpdateInfo(userEx);
        }
    }

    // 探検開始リクエスト
    private void RequestExploreStart()
    {
        var param = new ExploreStartSendParam();

        var userExplore = GetCurrentUserExplore();
        // With no record for the selected deck, the method returns without sending anything.
        if(userExplore == null)
        {
            return;
        }

        // The request carries the selected deck's hand unit ids, the current explore's id and the
        // deck number.
        param.SetUeids(userExplore.deck.HandUnits);
        param.exId = currentExplore.id;
        param.dn = userExplore.deckNo;

        var onComp = new System.Action<ExploreStartModel>((ret) =>
        {
            var onSuccess = new System.Action(() => 
            {
                Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                Singleton<GlobalDataManager>.I.m_Player.SetStockCards(ret.result.cards);
                Singleton<GlobalDataManager>.I.m_Player.SetDecks(ret.result.decks);
                Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

                // The records are replaced before SetNotification runs, so the newly started
                // explore's remaining time is counted.
                m_UserExplores = ret.result.userExplores;

                ApplyLatestUserExploreData();
                PlayDepatureCutScene(userExplore);
                SetNotification();
            });

            var onFailed = new System.Action(() =>
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.YesNo, ret.Error, (sel) =>
                {
                    if(sel == Dialog.Result.Yes)
                    {
                        RequestExploreStart();
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            });

            // Any error shows a Yes/No dialog. Yes calls this method again, which rebuilds the
            // request from the current selection.
            var errorType = ret.Error;

            switch(errorType)
            {
                case Error.None:
                onSuccess();
                break;
                default:
                onFailed();
                break;
            }
        });

        // プレイヤ情報取得
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        // The frontal collider is raised before the request; the success path lowers it.
        Singleton<NetworkManager>.I.Request<ExploreStartSendParam, ExploreStartModel>(ExploreStartModel.URL, param, onComp);
    }

    private void PlayDepatureCutScene(UserExploreModel.Param userExplore)
    {
        // Hides the carousel and closes both menus while the departure cut scene plays. The cut
        // scene is created under this menu at world origin.
        m_DeckRootObj.gameObject.SetActive(false);

        var cutSceneObj = Instantiate(Resources.Load("UI/Prefabs/Explore/ExploreCutSceneDeparture")) as GameObject;
        cutSceneObj.transform.position = Vector3.zero;
        cutSceneObj.transform.parent = transform;

        m_ExploreCutSceneDeparture = cutSceneObj.GetComponent<ExploreCutSceneDeparture>();

        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
        Singleton<OutGameManager>.I.Menu.CloseTopMenu();

        var onStart = new System.Action(() =>
        {
            // The screen fades in when the cut scene starts, and the black background is hidden
            // until the scene ends.
            Singleton<TransitionManager>.I.FadeIn(0, 0.5f);
            m_BlackBg.gameObject.SetActive(false);
            m_ExploreCutSceneDeparture.Play();
        });

        var onComp = new System.Action(() =>
        {
            m_ExploreListRootObj.gameObject.SetActive(true);

            m_BlackBg.gameObject.SetActive(true);

            // On completion the list and background come back, the cut scene object is destroyed,
            // the menus reopen and a start message is shown.
            Destroy(m_ExploreCutSceneDeparture.gameObject);

            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
            Singleton<OutGameManager>.I.Menu.OpenTopMenu();

            var message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_START_COMPLETE);

            Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.OK, message);
        });

        // The ship model id may be null when no list reply carried a ship.
        m_ExploreCutSceneDeparture.Setup(userExplore, m_ExploreShipModelId, onStart, onComp);
    }    

    // 探査完了リクエスト
    private void RequestExploreComplete(int deckNo, bool isCancel, bool playCutScene)
    {
        var param = new ExploreCompleteSendParam();

        param.dn     = deckNo;
        // The server receives cancel as 1 or 0.
        param.cancel = isCancel ? 1 : 0; 

        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        // The screen fades out before the request. It fades back in through the result screen's
        // open callback or the cut scene's start callback.
        Singleton<TransitionManager>.I.FadeOut(0, 0.5f);
        Singleton<NetworkManager>.I.Request<ExploreCompleteSendParam, ExploreCompleteModel>(ExploreCompleteModel.URL, param, (ret) =>
        {
            var onRetry = new System.Action<Dialog.Result>(s => 
            {
                if(s == Dialog.Result.Yes)
                    {
                        RequestExploreComplete(deckNo, isCancel, playCutScene);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
            });

            var errorType = ret.Error;

            switch(errorType)
            {
                case Error.None:
                {
                    // The town mission expiry is updated only when the reply's flag equals 1.
                    if(ret.result.userStatus.hasTownMissionClear == 1)
                    {
                        Singleton<GlobalDataManager>.I.UpdateTownMissionClearExpire(ret.result.userStatus.townMissionClearExpire.date);
                    }

                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
                    Singleton<OutGameManager>.I.Menu.CloseTopMenu();

                    Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
                    Singleton<GlobalDataManager>.I.m_Player.stockItems   = ret.result.items;
                    Singleton<GlobalDataManager>.I.m_Player.SetAdvancedJobItem(ret.result.advancedJobItemInfo);

                    Singleton<GlobalDataManager>.I.m_Player.stockFragments = ret.result.fragments;
                    Singleton<GlobalDataManager>.I.m_Player.SetStockCards(ret.result.cards);
                    // The records are replaced before the decks are refreshed and the UI redrawn;
                    // the player status is set after the redraw, just before the top menu refresh.
                    m_UserExplores = ret.result.userExplores;
                    Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

                    ApplyLatestUserExploreData();

                    Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
                    Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

                    // Builds the result screen under the result root. Its OK handler sets the
                    // resume flag and reloads the explore scene, and RequestExploreList then
                    // reopens the same category's list.
                    var openResult = new System.Action(() =>
                    {
                        m_ResultRootObj.gameObject.SetActive(true);
                        var resultObject = Instantiate(Resources.Load("UI/Prefabs/Explore/UI_ExploreResult")) as GameObject;
                        resultObject.transform.parent        = m_ResultRootObj.transform;
                        resultObject.transform.localPosition = Vector3.zero;
                        resultObject.transform.localScale    = Vector3.one;
                        
                        m_ExploreResult = resultObject.GetComponent<UI_ExploreResult>();

                        var onOpen = new System.Action(() => 
                        {
                            Singleton<TransitionManager>.I.FadeIn(0, 0.5f);
                            m_ExploreResult.Open();
                        });

                        var onOk = new System.Action(() =>
                        {
                            // 探査リストに戻る.
                            Singleton<GlobalDataManager>.I.resumeExploreList = true;
                            Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Explore);
                        });

                        m_ExploreResult.Setup(ret.result.retReward, ret.result.userCards, null, onOpen, onOk);
                    });

                    // The cut scene plays only for a completion that is neither cancelled nor
                    // flagged to skip it; otherwise the result opens directly.
                    if(!isCancel && playCutScene)
                    {
                        m_ExploreListRootObj.gameObject.SetActive(false);
                        var cutSceneObj = Instantiate(Resources.Load("UI/Prefabs/Explore/ExploreCutScene")) as GameObject;
                        cutSceneObj.transform.position = Vector3.zero;
                        cutSceneObj.transform.parent = transform;

                        m_ExploreCutScene = cutSceneObj.GetComponent<ExploreCutScene>();

                        var onStart = new System.Action(() =>
                        {
                            Singleton<TransitionManager>.I.FadeIn(0, 0.5f);
                            m_BlackBg.gameObject.SetActive(false);
                            m_ExploreCutScene.Play();
                        });

                        var onComp = new System.Action(() =>
                        {
                            m_ExploreListRootObj.gameObject.SetActive(true);

                            m_BlackBg.gameObject.SetActive(true);

                            // After the cut scene, a reward with a quest opens the map for that
                            // deck instead of the result. The map's own completion later sends a
                            // cancelled completion that leads to the result.
                            if(ret.result.retReward.HasQuest)
                            {
                                OpenMapGet(GetUserExploreByDeckNo(deckNo));
                            }
                            else
                            {
                                openResult();
                            }

                            // The cut scene object is destroyed after the map or result has been
                            // started.
                            Destroy(m_ExploreCutScene.gameObject);
                        });

                        m_ExploreCutScene.Setup(ret.result, GetUserExploreByDeckNo(deckNo), onStart, onComp);
                    }
                    else
                    {
                        openResult();
                    }
                }
                break;
                default:
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.YesNo, ret.Error, onRetry);
                }
                break;
            }
        });
    }

    private void BackFromResult()
    {
        if(m_ExploreResult != null)
        {
            // Destroys whichever of the result screen and the map exist, hides their root, and
            // reopens and slides in both menus.
            Destroy(m_ExploreResult.gameObject);
        }

        if(m_UI_ExploreMap != null)
        {
            Destroy(m_UI_ExploreMap.gameObject);
        }

        m_ResultRootObj.gameObject.SetActive(false);
        Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
        Singleton<OutGameManager>.I.Menu.OpenTopMenu();
        Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu();
        Singleton<OutGameManager>.I.Menu.ScreenInTopMenu();
    }

    // 探査中断リクエスト
    private void RequestExploreRetire(System.Action onComp, int deckNo)
    {
        // The frontal collider is lowered only on success, before the records, cards and decks are
        // replaced and the UI redrawn; onComp runs last.
        var param = new ExploreRetireSendParam();        
        param.dn = deckNo;
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<ExploreRetireSendParam, ExploreRetireModel>(ExploreRetireModel.URL, param, (ret) =>
        {
            var errorType = ret.Error;

            switch(errorType)
            {
                case Error.None:
                {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                    // ユーザー探検情報.
                    m_UserExplores = ret.result.userExplores;

                    // 所持カード.
                    Singleton<GlobalDataManager>.I.m_Player.SetStockCards(ret.result.cards);
                    Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

                    ApplyLatestUserExploreData();

                    // Passing null skips the completion callback.
                    if(onComp != null)
                    {
                        onComp();
                    }
                }
                break;
                default:
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.YesNo, ret.Error, (s) =>
                    {
                        if(s == Dialog.Result.Yes)
                        {
                            // The retry resends with the same callback and deck number.
                            RequestExploreRetire(onComp, deckNo);
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                }
                break;
            }
        });
    }

    private void RequestDeckUpdate(UnitModel.Param[] units, System.Action<bool> onComplete)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        var param = new UpdateExploreDeckSendParam();
        // The deck number comes from the selection at the moment the request is sent.
        param.dn = Singleton<GlobalDataManager>.I.m_CommonSaveData.exploreDeckNo;
        param.SetUeids(units);
        Singleton<NetworkManager>.I.Request<UpdateExploreDeckSendParam, UpdateExploreDeck>(UpdateExploreDeck.URL, param, (ret) =>
        {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
            switch(ret.Error)
            {
                case Error.None:
                    {
                        // ユーザー探検情報.
                        m_UserExplores = ret.result.userExplores;

                        // 所持カード.
                        Singleton<GlobalDataManager>.I.m_Player.SetStockCards(ret.result.cards);
                        Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

                        ApplyLatestUserExploreData();

                        // onComplete receives true after a successful update and false after the
                        // equipment error, once its dialog closes. The generic error path calls it
                        // only after a successful retry.
                        if(onComplete != null)
                        {
                            onComplete(true);
                        }
                    }
                    break;
                // The missing-equipment error shows a plain OK dialog with no retry, so the deck
                // stays as it was.
                case Error.ERR_DECK_NO_SET_EQUIPMENT:
                    {                        
                        Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.OK, ret.Error,
                            (s) =>
                            {   
                                if(onComplete != null)
                                {
                                    onComplete(false);
                                }
                            });
                    }
                    break;
                default:
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.YesNo, ret.Error, (s) =>
                        {
                            if(s == Dialog.Result.Yes)
                            {
                                RequestDeckUpdate(units, onComplete);
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                    }
                    break;
            }
        });
    }

    private void SetUpEventLayout(ExploreListModel.Param.ListData p)
    {
        // Old list items are removed from both panels before a panel is chosen, and the event
        // header is set up with the same data.
        ResetPanelExplore();

        // イベントバナー
        var eventHeaderCs = m_eventHeader.GetComponent<UI_ExploreEventHeader>();
        eventHeaderCs.Setup(p);

        // イベント时切换布局，盖住layout布局的另一布局
        if(p != null && p.bannerImg != string.Empty)
        {
            // A banner image selects the event panel and moves the progress counter to y 194;
            // without one, the normal panel is used with the counter at y 417.
            m_PanelExploreNormalList.SetActive(false);
            m_PanelExploreEventList.SetActive(true);
            m_PanelExploreList = m_PanelExploreEventList;

            m_ProgressNum.transform.localPosition = new Vector3(-235f, 194f, 0f);
            m_IsEventLayout = true;
        }
        else
        {
            m_PanelExploreNormalList.SetActive(true);
            m_PanelExploreEventList.SetActive(false);

            m_ProgressNum.transform.localPosition = new Vector3(-235f, 417f, 0f);
            m_PanelExploreList = m_PanelExploreNormalList;
        }
    }

    private void ResetPanelExplore()
    {
        m_ExploreListItems.Clear();
        // 动态修改布局时，会导致子物体数量问题，通过移动弹出的下个子物体并覆盖到前面地址而展示的特性
        // 这导致子节点层级未达到期望值无法贴合顶部的bg和布局，通过删除需要切换的节点来规避

        // 事件布局特殊的动态节点变更
        foreach (Transform item in m_PanelExploreEventList.transform)
        {
            // Only children carrying a list item component are destroyed, so other panel children
            // stay. Unity defers Destroy to the end of the frame, which keeps iterating the
            // transform valid.
            if (item.GetComponent<UI_ExploreListItem>() != null)
            {
                Destroy(item.gameObject);
            }
        }

        // 列表布局的节点变更
        foreach (Transform item in m_PanelExploreNormalList.transform)
        {
            if (item.GetComponent<UI_ExploreListItem>() != null)
            {
                Destroy(item.gameObject);
            }
        }
    }

    private void SetNotification()
    {
        // 最後に完了する付加
        int remainSecMax = 0;
        // Finds the longest remaining time among in-progress explores and schedules one local
        // notification for that moment. Example: remaining times of 600 and 1800 seconds schedule
        // it 1800 seconds from now. When nothing is in progress, or the longest remaining time is
        // 0, nothing is scheduled.
        foreach(var userEx in m_UserExplores)
        {
            if(userEx.CurrentStatus == UserExploreModel.Param.Status.Progress)
            {
                var remainSec = (int)userEx.GetRestTime().TotalSeconds;
                if(remainSecMax < remainSec)
                {
                    remainSecMax = remainSec;
                }
            }
        }

        if(remainSecMax > 0)
        {
            var date = System.DateTime.Now;
            date = date.AddSeconds(remainSecMax);
                
            Singleton<GlobalDataManager>.I.SetExploreLocalNotification(date);
        }
    }

    private void OnDestroy()
    {
        // Removes the handler added in Awake, so a destroyed menu is never called by the carousel.
        m_ExploreDeckInfo.m_UICenterOfChild.onStart -= OnCenterOfChild;

        // The recommendation dialog lives under the common UI layer, so it would outlive this menu
        // if not destroyed here.
        if(m_UI_DialogExploreRecommend != null)
        {
            Destroy(m_UI_DialogExploreRecommend.gameObject);
        }
    }
}
