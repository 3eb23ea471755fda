/*
 * Runs a dungeon screen with fixed parties in two states: a deck-edit list, where the units of
 * each party slot are chosen, and a portal view, where the decided party is shown and the quest is
 * started. Open_Impl fetches the dungeon top data and the party deck list, loads asset bundles,
 * and then picks the state from whether the party is already decided. In deck-edit, each change
 * goes through RequestUpdateDeckList, which pads the units with owned rental units, posts them,
 * and replaces m_dungeonDecksInfo with the reply before refreshing the list items. Confirming the
 * parties posts a decide request and switches m_currentScene to the portal view. Most overrides
 * branch on IsDeckEdit, so m_currentScene must be set before they run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static MonsterBook;

public class UI_PartyFixDungeon : UI_DungeonPortalBase
{
    /// <summary>
    /// The two states of the screen. m_currentScene holds the current one and IsDeckEdit reads it.
    /// </summary>
    private enum Scene
    {
        DeckEdit,
        DungeonPortal
    }

    [SerializeField]
    private GameObject m_rootDeckList;
    [SerializeField]
    private UIPanel m_deckListPanel;
    [SerializeField]
    private UILabel m_labelHelpTitle;
    [SerializeField]
    private UILabel m_labelHelpTitle2;
    [SerializeField]
    private UI_PartyFixDungeonQuestInfo m_dungeonQuestInfo;
    [SerializeField]
    private GameObject m_rootCharaHelp;

    /// <summary>
    /// List items built by CreateDeckList, one per entry of m_dungeonDecksInfo.dungeonInfo and in
    /// the same order. UpdateUIDeckList reuses them by index, and DestroyDeckList empties the list.
    /// </summary>
    private List<UI_PartyFixDungeonDeckListItem> m_deckList = new List<UI_PartyFixDungeonDeckListItem>();

    /// <summary>
    /// Reply from the deck list request, and later from each successful party update, which
    /// replaces it whole. It is null until the first request succeeds, and Open_Impl waits for it.
    /// </summary>
    private DungeonDeckListModel.Param m_dungeonDecksInfo;
    /// <summary>
    /// The party whose deck is being edited. It is set when a list item opens the unit list or the
    /// unit menu changes a unit, and it is looked up again by eventDeckId after each update reply.
    /// </summary>
    private DungeonDeckListModel.DungeonPartyInfo m_currentPartyInfo;
    private UI_MonsterBookDetail m_monsterBookDetail;
    private UI_UnitMenu m_unitMenu;
    private Scene m_currentScene = Scene.DeckEdit;
    /// <summary>
    /// Text from the deck list reply. It is shown when the parties are confirmed while any party
    /// still reports a restriction.
    /// </summary>
    private string m_notEnablePartyDialogText = string.Empty;

    private bool IsDeckEdit { get { return m_currentScene == Scene.DeckEdit; } }

    /// <summary>
    /// Compares every pair of decks once, with i before j; with three decks the pairs are (0,1),
    /// (0,2) and (1,2). Returns false as soon as two decks share a hand unit that IsSameChara
    /// matches, and false when no deck info is loaded. With zero or one deck the loops do nothing
    /// and the result is true.
    /// </summary>
    private bool IsDiffUnitSetting()
    {
        if (m_dungeonDecksInfo == null)
        { return false; }

        bool result = true;
        var deckList = m_dungeonDecksInfo.GetAllDeckModel();
        int cnt = deckList.Count;
        for (int i = 0; i < cnt - 1; i++)
        {
            var units = deckList[i].HandUnits;
            for (int j = i + 1; j < cnt; j++)
            {
                // Collects the hand units of deck j that match any hand unit of deck i; a
                // non-empty result means one character sits in two parties.
                var check = deckList[j].HandUnits.FindAll(o => { return units.FindIndex(u => { return IsSameChara(o, u); }) != -1; });
                if (Util.Size(check) > 0)
                {
                    result = false;
                    break;
                }
            }
            
            if (!result)
            { break; }
        }

        return result;
    }

    /// <summary>
    /// Checks one unit against the hand units of every other party, skipping the party whose
    /// eventDeckId is _deckNo and parties with no deck. True means no other party holds the same
    /// character. The rental filters use this so a rental is not offered for a character already
    /// placed elsewhere.
    /// </summary>
    private bool IsDiffUnitSetting(int _deckNo,UnitModel.Param _unit)
    {
        if (m_dungeonDecksInfo == null)
        { return false; }

        bool result = true;
        for (int i = 0; i < m_dungeonDecksInfo.dungeonInfo.Count(); ++i)
        {
            var info = m_dungeonDecksInfo.dungeonInfo[i];
            if (info.eventDeckId == _deckNo)
            { continue; }
            
            if (Util.Size(info.deck) <= 0)
            { continue; }

            var cunit = info.Deck.HandUnits.FindIndex(o => {  return IsSameChara(o,_unit); });
            if (cunit != -1)
            {
                result = false;
                break;
            }
        }
        return result;
    }
    /// <summary>
    /// 同じキャラか
    /// </summary>
    private bool IsSameChara(UnitModel.Param _aUnit,UnitModel.Param _bUnit)
    {
        // Two units count as one character when they share ucId, card cId or modelId, when either
        // card's changeCardInfo lists the other's cardId or modelId, or when either card's
        // positive nextCardId equals the other's cardId. The first match returns true, and a null
        // on either side counts as different.
        if (_aUnit == null || _bUnit == null)
        { return false; }
        
        // Past the null check, Card is dereferenced on both units, so both need a Card set;
        // SetupRentalCard gives rental units an empty one when no match is found.
        if (_aUnit.ucId == _bUnit.ucId)
        { return true; }
        if (_aUnit.Card.cId == _bUnit.Card.cId)
        { return true; }
        if (_aUnit.Card.modelId == _bUnit.Card.modelId)
        { return true; }
        //あっち or こっち の判定
        if (_aUnit.Card.IsCharaChange)
        {
            var cFind = _aUnit.Card.changeCardInfo.FindIndex(o => { return o.cardId == _bUnit.Card.cardId || o.modelId == _bUnit.Card.modelId; });
            if (cFind != -1)
            { return true; }
        }
        if (_bUnit.Card.IsCharaChange)
        {
            var cFind = _bUnit.Card.changeCardInfo.FindIndex(o => { return o.cardId == _aUnit.Card.cardId || o.modelId == _aUnit.Card.modelId; });
            if (cFind != -1)
            { return true; }
        }
        //今のは　○○て感じであっち or こっち の判定
        if (_aUnit.Card.nextCardId > 0 && _aUnit.Card.nextCardId == _bUnit.Card.cardId)
        { return true; }
        // Checked in both directions, since only one of the two cards may point forward to the
        // other.
        if (_bUnit.Card.nextCardId > 0 && _bUnit.Card.nextCardId == _aUnit.Card.cardId)
        { return true; }
        return false;
    }
	/// <summary>
	/// Adds the team title asset from the deck list reply to the base paths when it is present.
	/// Open_Impl requests the deck list before the bundles, so this path is included in the load.
	/// </summary>
	protected override List<string> GetAssetPaths()
	{
		List<string> list = base.GetAssetPaths();
		if (m_dungeonDecksInfo != null)
		{
			string teamAssetPath = m_dungeonDecksInfo.GetTeamAssetPath();
			if (!string.IsNullOrEmpty(teamAssetPath))
			{
				list.Add(teamAssetPath);
			}
		}
		return list;
	}

	public override void Open(System.Action<bool> onComplete)
    {
        StartCoroutine(Open_Impl(onComplete));
    }

    private IEnumerator Open_Impl(System.Action<bool> onComplete)
    {
        yield return StartCoroutine(RequestInfiniteDungeonTopRoutine());
        // The deck list has to arrive before the bundle request, because GetAssetPaths reads
        // m_dungeonDecksInfo.
        yield return StartCoroutine(RequestDungeonDeckListRoutine());
        // If the request failed, the Yes button of the retry dialog restarts the routine without
        // it being awaited, so this loop holds the opening until a later attempt stores the reply.
        while (m_dungeonDecksInfo == null)
        { yield return null; }
        yield return StartCoroutine(RequestAssetBundleRoputine());

        // A party already decided on the server opens straight into the portal view; otherwise the
        // deck-edit list is shown. This must be set before SetDungeonTopView and the branches
        // below, which all read IsDeckEdit.
        if (m_CurrentDungeonData.IsPartyDecision)
        { m_currentScene = Scene.DungeonPortal; }
        else
        { m_currentScene = Scene.DeckEdit; }
        var menu = Singleton<OutGameManager>.I.Menu;
        menu.OpenBottomMenu();
        menu.ScreenInBottomMenu();
        menu.OpenTopMenu();
        menu.ScreenInTopMenu();
        SetDungeonTopView(true);
        if (m_CurrentDungeonData.helpLinkPosition != null && m_HelpButton != null)
        {
            m_HelpButton.transform.localPosition = m_CurrentDungeonData.helpLinkPosition.GetPos;
        }
        m_labelHelpTitle.text = m_labelHelpTitle2.text = m_dungeonDecksInfo.helpButtonText;
        SetupLocation(m_CurrentDungeonData.GetLocationPath());
        SetupBGM();
        // Deck-edit blurs the background and builds the party list. The portal view applies rental
        // cards to the dungeon's decks, refreshes the deck items and the start button, and swaps
        // the location's placeholder characters for the current deck's models.
        if (IsDeckEdit)
        {
            StartBlur();
            CreateDeckList();
        }
        else
        {
            SetupRentalCard(m_CurrentDungeonData.decks);
            UpdateInfiniteDeckItems();
            UpdateDungeonStartEnable();
            yield return StartCoroutine(ReplaceCharacter());
        }
        m_dungeonQuestInfo.SetDungeonInfo(m_CurrentDungeonData);
        Util.SafeInvoke(onComplete, true);
        Singleton<GlobalDataManager>.I.m_IsBackFromDungeon = false;
        // The help page opens once per URL. The URL is saved as read only in the notification's
        // callback, so the page keeps opening on later visits until that callback runs.
        if (string.IsNullOrEmpty(m_dungeonDecksInfo.helpUrl) == false)
        {
            string url = GlobalDataManager.GetNotificationUrl(m_dungeonDecksInfo.helpUrl);
            if (Singleton<GlobalDataManager>.I.m_CommonSaveData.IsReadedUrl(url) == false)
            {
                Singleton<NotificationManager>.I.Open(url, (msg) =>
                {
                    Singleton<GlobalDataManager>.I.m_CommonSaveData.AddReadedUrl(url);
                });
            }
        }
    }
    
    /// <summary>
    /// Destroying the object runs the same cleanup as an explicit Close.
    /// </summary>
    private void OnDestroy()
    {
        Close();
    }

    /// <summary>
    /// Releases the monster book detail view and destroys the list items and the unit menu that
    /// this screen created, after the base close.
    /// </summary>
    public override void Close()
    {
        base.Close();
        if (m_monsterBookDetail != null)
        {
            MonsterBookHelper.UI.Release(m_monsterBookDetail);
        }
        DestroyDeckList();
        if (m_unitMenu != null)
        {
            Destroy(m_unitMenu.gameObject);
            m_unitMenu = null;
        }
    }

    #region DEFAULT_BUTTON
    /// <summary>
    /// Confirmation is refused with the server's dialog text while any party still reports
    /// IsRestrict. Otherwise a Yes/No prompt leads to RequestDecideDungeonDecks.
    /// </summary>
    private void ChangeDungeonPortalWindow()
    {
        for (int i = 0; i < Util.Size(m_dungeonDecksInfo.dungeonInfo); ++i)
        {
            DungeonDeckListModel.DungeonPartyInfo info = m_dungeonDecksInfo.dungeonInfo[i];
            if (info != null && info.IsRestrict())
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, m_notEnablePartyDialogText, null);
                return;
            }
        }

        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PARTY_FIX_DUNGEON_PARTY_OK), (Dialog.Result s) =>
        {
            if (s == Dialog.Result.Yes)
            {
                RequestDecideDungeonDecks();
            }
        });
    }

    /// <summary>
    /// パーティ確定
    /// </summary>
    private void RequestDecideDungeonDecks()
    {
        // FrontalCollider blocks input until the reply arrives and is cleared first thing in the
        // callback. On error, Yes sends the same request again and No goes to the Fatal out-game
        // scene. On success the state becomes the portal view before ChangeDungeonPortalWindowImpl
        // runs, because its calls read IsDeckEdit.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        DungeonDeckDecideModel.PostParameter postData = new DungeonDeckDecideModel.PostParameter();
        postData.qid = Singleton<GlobalDataManager>.I.m_CurrentQuest.questId;
        postData.hard = Singleton<GlobalDataManager>.I.m_CommonSaveData.lastDungeonDifficultyValue;

        Singleton<NetworkManager>.I.Request<DungeonDeckDecideModel.PostParameter, DeckUpdateDeck>(DungeonDeckDecideModel.URL, postData, res =>
        {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
            if (res.Error != App.Network.Error.Success)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, res.Error, (Dialog.Result s) =>
                {
                    if (s == Dialog.Result.Yes)
                    {
                        RequestDecideDungeonDecks();
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            }
            else
            {
                m_currentScene = Scene.DungeonPortal;
                StartCoroutine(ChangeDungeonPortalWindowImpl());
            }
        });
    }

    /// <summary>
    /// Rebuilds the screen as the portal view: fetches the top data again, shows the portal root,
    /// fills the deck items and places the characters, then removes the blur and the edit list.
    /// ReplaceCharacter returns at once in deck-edit, so m_currentScene must already be
    /// DungeonPortal.
    /// </summary>
    private IEnumerator ChangeDungeonPortalWindowImpl()
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        yield return StartCoroutine(RequestInfiniteDungeonTopRoutine());
        m_dungeonQuestInfo.SetDungeonInfo(m_CurrentDungeonData);
        SetDungeonTopView(true);
        UpdateInfiniteDeckItems();
        yield return StartCoroutine(ReplaceCharacter());
        FinishBlur();
        DestroyDeckList();
        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
    }

    private void OpenFinishConfirm()
    {
        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PARTY_FIX_DUNGEON_RETIRE), (Dialog.Result r) =>
        {
            if (r == Dialog.Result.Yes)
            {
                // Sets the top option to 1 before reloading the PartyFixDungeon scene; the error
                // path of the deck list request sets it to 0 before leaving for the Area scene.
                Singleton<GlobalDataManager>.I.m_InfniteTopOption = 1;
                Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.PartyFixDungeon, true);
            }
        });
    }

    private void OnButton(GameObject obj)
    {
        // Buttons are told apart by their GameObject name, so a renamed button in the prefab no
        // longer matches its case. Unknown names do nothing.
        switch (obj.name)
        {
            case "Button (btn_back)":
                ReturnAreaScene();
                break;
            case "Button (deck_ok)":
                ChangeDungeonPortalWindow();
                break;
            case "Button (help)":
                OpenDescription();
                break;
            case "Button (challenge)":
                StartDungeonQuest();
                break;
            case "Button (btn_finish)":
                OpenFinishConfirm();
                break;
        }
    }

    /// <summary>
    /// On success, stores the reply, refreshes the player's stock cards and copies of all party
    /// decks, fills in the rental units and keeps the dialog text. On error, Yes starts this
    /// routine again as a separate coroutine, so the caller's yield finishes first and the wait
    /// loop in Open_Impl covers the gap.
    /// </summary>
    private IEnumerator RequestDungeonDeckListRoutine()
    {
        DungeonDeckListModel.PostParameter post = new DungeonDeckListModel.PostParameter();
        post.qid = Singleton<GlobalDataManager>.I.m_CurrentQuest.questId;
        post.hard = Singleton<GlobalDataManager>.I.m_CommonSaveData.lastDungeonDifficultyValue;

        yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<DungeonDeckListModel.PostParameter, DungeonDeckListModel>(DungeonDeckListModel.URL, post, r =>
        {
            if (r.error == 0)
            {
                m_dungeonDecksInfo = r.result;
                Singleton<GlobalDataManager>.I.m_Player.RefreshStockCards(r.result.cards);
                PlayerModel.RefreshDecks(Singleton<GlobalDataManager>.I.m_Player, m_dungeonDecksInfo.GetAllDeckModel());
                // On the first open m_currentScene still has its DeckEdit default here, so the
                // rental lists come from this reply rather than from the dungeon data.
                SetupRentalCard(m_dungeonDecksInfo.GetAllDeckModel());
                m_notEnablePartyDialogText = m_dungeonDecksInfo.dialogText;
            }
            else
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, r.Error, sel =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        StartCoroutine(RequestDungeonDeckListRoutine());
                    }
                    else
                    {
                        Singleton<GlobalDataManager>.I.m_InfniteTopOption = 0;
                        Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area, true);
                    }
                });
            }
        }, ""));
    }

    protected override void SetupLocation(string path)
    {
        // After the base setup, the location camera's viewport is moved to start at the bottom
        // edge, keeping its x, width and height.
        base.SetupLocation(path);
        if (m_Location != null)
        {
            var cam = m_Location.GetComponentInChildren<Camera>();
            cam.rect = new Rect(cam.rect.x, 0, cam.rect.width, cam.rect.height);
        }
    }

    /// <summary>
    /// For each hand unit at index i, looks for Character/point_{i+1}/ply_{i+1} with two digits, so
    /// the first unit uses point_01 and ply_01. A missing point or placeholder skips that unit. The
    /// model for the Inn job style is placed at the point with an identity local transform, takes
    /// the placeholder's clip and culling type, plays that clip on the Location layer, and the
    /// placeholder is hidden.
    /// </summary>
    private IEnumerator ReplaceCharacter()
    {
        if (IsDeckEdit)
        { yield break; }
        if (m_Location == null)
        { yield break; }
        var charaTrans = m_Location.gameObject.transform.FindChild("Character");
        if (charaTrans == null)
        { yield break; }

        DeckModel.Param deck = m_CurrentDungeonData.decks[m_DeckInfoUI.m_CurrentDeckNo];
        List<UnitModel.Param> handUnits = deck.HandUnits;

        for (int i = 0; i < Util.Size(handUnits); ++i)
        {
            var pointTrans = charaTrans.FindChild(string.Format("point_{0:d2}", i + 1));
            if (pointTrans == null)
            { continue; }

            var plyTrans = pointTrans.FindChild(string.Format("ply_{0:d2}", i + 1));
            if (plyTrans == null)
            { continue; }


            string path = handUnits[i].Card.GetModelPath(CardModel.Param.JobStyleScene.Inn);
            // The asynchronous load comes first, so the synchronous Load that follows returns the
            // loaded asset.
            yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this));
            var modelObj = Singleton<ResourceManager>.I.Load(path);
            var model = (GameObject)Instantiate(modelObj);
            model.transform.SetParent(pointTrans);
            model.transform.localPosition = Vector3.zero;
            model.transform.localScale = Vector3.one;
            model.transform.localRotation = Quaternion.identity;

            var animClip = plyTrans.animation.clip;
            model.animation.AddClip(animClip, animClip.name);
            model.animation.cullingType = plyTrans.animation.cullingType;
            Motion.Play(model.animation, animClip.name);
            Util.SetLayerInChildren(model.transform, "Location");

            plyTrans.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Builds one list item per party. Each item sits at y = 250 - (240 + height) * i, where height
    /// is 40 if the previous party had handicap text and 0 otherwise. For example, i=1 after a
    /// party with text gives 250 - 280 = -30, and i=2 after one without gives 250 - 480 = -230.
    /// </summary>
    private void CreateDeckList()
    {
        if (m_dungeonDecksInfo == null)
        { return; }
        DestroyDeckList();
        // The unit menu is created once, hidden, and shared by every list item and deck item.
        if (m_unitMenu == null)
        {
            m_unitMenu = UI_Util.CreateUI<UI_UnitMenu>(Singleton<UIManager>.I.UICamera.transform);
            m_unitMenu.gameObject.SetActive(false);
        }
        float height = 0;
        for (int i = 0; i < m_dungeonDecksInfo.dungeonInfo.Count; ++i)
        {
            var item = m_dungeonDecksInfo.dungeonInfo[i];
            // Each party's deck is synced with the player and given its rental cards before
            // item.Deck is read for the list item.
            PlayerModel.RefreshDecks(Singleton<GlobalDataManager>.I.m_Player, item.deck);
            SetupRentalCard(item.deck);
            DeckModel.Param deckModel = item.Deck;
            var go = (GameObject)Instantiate(Resources.Load(GetUIDeckListItemPath()));
            // Item names count from deckNoStart; a deckNoStart of 1 gives UI_DeckListItem1,
            // UI_DeckListItem2 and so on.
            go.name = "UI_DeckListItem" + (m_CurrentDungeonData.deckNoStart + i);
            go.transform.parent = m_deckListPanel.cachedTransform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = new Vector3(0, 250 - (240 + height) * i, 0);
            var script = go.GetComponent<UI_PartyFixDungeonDeckListItem>();
            script.UnitMenu = m_unitMenu;
            SetDeckListItemCallBack(script);
            script.Open(deckModel, m_CurrentDungeonData, null, gameObject, true,false,false);
            script.SetTeamTitleAsset(m_dungeonDecksInfo.GetTeamAssetPath());
            script.SetDungeonPartyInfo(item, OpenUnitDeckList, OpenBossInfo);
            script.SetQuestConditionText(item.handicapText);
            height = string.IsNullOrEmpty(item.handicapText) ? 0 : 40;
            m_deckList.Add(script);
        }
        Util.ClearPanelScroll(m_deckListPanel, Vector3.zero);
    }

    /// <summary>
    /// Reopens the existing list items with the current data instead of rebuilding them, and stops
    /// at the number of items, so extra parties are not shown. Unlike CreateDeckList, it passes
    /// true as the last Open flag and leaves the team title and condition text as they were.
    /// </summary>
    private void UpdateUIDeckList()
    {
        if (m_dungeonDecksInfo == null)
        { return; }
        for (int i = 0; i < Util.Size(m_dungeonDecksInfo.dungeonInfo); ++i)
        {
            var item = m_dungeonDecksInfo.dungeonInfo[i];
            var pmodel = Singleton<GlobalDataManager>.I.m_Player;
            PlayerModel.RefreshDecks(pmodel, item.deck);
            SetupRentalCard(item.deck);
            DeckModel.Param deckModel = item.Deck;

            if(i >= Util.Size(m_deckList))
            { break; }

            var script = m_deckList[i];
            script.Open(deckModel, m_CurrentDungeonData, null, gameObject, true,false,true);
            script.SetDungeonPartyInfo(item, OpenUnitDeckList, OpenBossInfo);
        }
    }
    
    /// <summary>
    /// Picks the rental card and weapon lists: the deck list reply while editing, and the current
    /// dungeon data in the portal view.
    /// </summary>
    private void SetupRentalCard(List<DeckModel.Param> decks)
    {
        if (IsDeckEdit == false)
        {
            SetupRentalCard(m_CurrentDungeonData.rentalCardList,m_CurrentDungeonData.rentalWeaponList,decks);
        }
        else
        {
            SetupRentalCard(m_dungeonDecksInfo.rentalCardList, m_dungeonDecksInfo.rentalWeaponList, decks);
        }
    }

    /// <summary>
    /// Works from the first deck. Each of its rental units is marked as an NPC and takes the card
    /// with the same ucId and the weapon with the same uwId. A unit that ends up with no card or
    /// weapon gets an empty default model. A null or empty deck list returns at once.
    /// </summary>
    public static void SetupRentalCard(List<CardModel.Param> _cards, List<WeaponModel.Param> _weapons, List<DeckModel.Param> decks)
    {
        if (Util.Size(decks) <= 0)
        { return; }

        DeckModel.Param mainDeck = decks.FirstOrDefault();
        List<UnitModel.Param> units = mainDeck.units.FindAll(o => { return o.IsRentalCard; });
        for (int i = 0; i < Util.Size(units); ++i)
        {
            UnitModel.Param unit = units[i];
            unit.isNpc = true;
            for (int j = 0; j < Util.Size(_cards); ++j)
            {
                CardModel.Param cm = _cards[j];
                if (cm.ucId == unit.ucId)
                {
                    unit.Card = cm;
                    break;
                }
            }

            for (int j = 0; j < Util.Size(_weapons); ++j)
            {
                WeaponModel.Param wm = _weapons[j];
                if (wm.uwId == unit.uwId)
                {
                    unit.Weapon = wm;
                    break;
                }
            }

            if (unit.Card == null)
            {
                unit.Card = new CardModel.Param();
            }

            if (unit.Weapon == null)
            {
                unit.Weapon = new WeaponModel.Param();
            }
        }

        // Starts at 1 because deck 0 is the source; rental units in the other decks copy the Card
        // and Weapon of the first deck's unit with the same ucId and are marked as NPCs.
        for (int i = 1; i < decks.Count; ++i)
        {
            DeckModel.Param deck = decks[i];
            var rentalCard = deck.units.FindAll(o => { return o.IsRentalCard; });
            for (int j = 0; j < Util.Size(rentalCard); ++j)
            {
                for (int k = 0; k < Util.Size(units); ++k)
                {
                    var unit = units[k];
                    if (rentalCard[j].ucId == unit.ucId)
                    {
                        rentalCard[j].Card = unit.Card;
                        rentalCard[j].Weapon = unit.Weapon;
                        rentalCard[j].isNpc = true;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Destroys each item's GameObject, skipping null entries, then empties the list so that
    /// CreateDeckList and UpdateUIDeckList start from a known state.
    /// </summary>
    private void DestroyDeckList()
    {
        for (int i = 0; i < m_deckList.Count; ++i)
        {
            var listItem = m_deckList[i];
            if (listItem == null)
            { continue; }
            Destroy(listItem.gameObject);
        }
        m_deckList.Clear();
    }

    protected override void SetDungeonTopView(bool _visible)
    {
        // At most one root shows: the deck list root while editing, the portal root in the portal
        // view. Passing false hides both.
        m_rootDeckList.gameObject.SetActive(IsDeckEdit ? _visible : false);
        m_RootPortal.gameObject.SetActive(IsDeckEdit ? false : _visible);
    }

    private void OpenUnitDeckList(DungeonDeckListModel.DungeonPartyInfo _info)
    {
        //レンタル以外のユニットがいない場合は空のデッキ読み込みをやる
        var rentalUnits = GetCurrentRentalUnits(_info);
        if (Util.Size(rentalUnits) > 0)
        {
            if (Util.Size(_info.deck) <= 0 || Util.Size(_info.Deck.HandUnits) <= 0)
            {
                List<UnitModel.Param> rentalList = new List<UnitModel.Param>();
                RequestUpdateDeckList(_info.eventDeckId, rentalList, null);
                return;
            }
        }

        m_currentPartyInfo = _info;
        SetDungeonTopView(false);
        CreateUnitEditScene(m_dungeonDecksInfo.GetAllDeckModel(), _info.Deck, false
        ,()=>
        {
            FinishDeckEdit();
        });
    }
    

    protected override void CreateUnitEditScene(List<DeckModel.Param> decks, DeckModel.Param currentDeck, bool disableSoulAndWeapon, System.Action onCloseUnitEditList)
    {
        // Routes weapon and accessory update completion to RequestRefreshDeck, hides the top view
        // and menu, and sets up the fixed-party select list. That list gets m_currentPartyInfo,
        // its usable rentals and RequestUpdateDeckList as the save callback, so m_currentPartyInfo
        // must be set before this runs.
        m_UnitStatusEditController.OnCompleteWeaponUpdateRequest = m_UnitStatusEditController.OnCompleteAccessoryUpdateRequest = (System.Action oncomp) =>
        {
            RequestRefreshDeck(oncomp);
        };

        SetDungeonTopView(false);
        Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu();
        m_UnitStatusEditController.SetDeckData(decks, currentDeck);
        m_UnitStatusEditController.SetupUnitEditList("UI/Prefabs/PartyFixDungeon/UI_PartyFixDungeonUnitSelectList", disableSoulAndWeapon, onCloseUnitEditList);
        var unitSelect = (UI_PartyFixDungeonUnitSelectList)m_UnitStatusEditController.UnitEditList;
        unitSelect.SetParyFixDungeionInfo(m_currentPartyInfo,GetCurrentRentalUnits(m_currentPartyInfo), RequestUpdateDeckList);
        unitSelect.SetRentalInfo(m_dungeonDecksInfo.rentalCardList, m_dungeonDecksInfo.rentalWeaponList);
        unitSelect.SetCurrentInfiniteData(m_CurrentDungeonData);
        unitSelect.OnUpdateUpdateUnitStatus = (System.Action<bool> oncomp) => { RequestRefreshDeck(oncomp); };
        unitSelect.SetupRestrict();
        m_UnitStatusEditController.OpenUnitEditList();
    }

    /// <summary>
    /// Syncs the player's deck copies and rental cards for the current state, all party decks while
    /// editing or the dungeon's decks in the portal view, without any request.
    /// </summary>
    protected override void RefreshDeck()
    {
        var myPlayer = Singleton<GlobalDataManager>.I.m_Player;
        if (IsDeckEdit)
        {
            PlayerModel.RefreshDecks(myPlayer, m_dungeonDecksInfo.GetAllDeckModel());
            SetupRentalCard(m_dungeonDecksInfo.GetAllDeckModel());
        }
        else
        {
            PlayerModel.RefreshDecks(myPlayer, m_CurrentDungeonData.decks);
            SetupRentalCard(m_CurrentDungeonData.decks);
        }
    }

    protected override void UpdateInfiniteDeckItems()
    {
        // Creates the shared unit menu if needed, since the portal view can open without
        // CreateDeckList. After the base update, each deck item gets the party info whose deck
        // leader has the same ucId as the item's leader, plus the info window callback and the
        // unit menu. Parties with no Deck are skipped in that match.
        if (m_unitMenu == null)
        {
            m_unitMenu = UI_Util.CreateUI<UI_UnitMenu>(Singleton<UIManager>.I.UICamera.transform);
            m_unitMenu.gameObject.SetActive(false);
        }

        base.UpdateInfiniteDeckItems();
        int len = Util.Size(m_DeckInfoUI.m_DeckListItems);
        for (int i = 0; i < len; ++i)
        {
            var listItem = (UI_PartyFixDungeonDeckListItem)m_DeckInfoUI.m_DeckListItems[i];
            if (listItem != null)
            {
                listItem.SetTeamTitleAsset(m_dungeonDecksInfo.GetTeamAssetPath());
                UnitModel.Param leader = listItem.CurrentDeck.HandLeaderUnit;
                var info = m_dungeonDecksInfo.dungeonInfo.Find(o =>
                {
                    return o.Deck != null && o.Deck.HandLeaderUnit.ucId == leader.ucId;
                });
                if(info != null)
                {
                    listItem.SetDungeonPartyInfo(info, null, null);
                }

                listItem.SetQuestChallengeData(OpenDungeonInfoWindow);
                listItem.UnitMenu = m_unitMenu;
            }
        }
        //専用吹き出し
        DeckModel.Param deck = m_CurrentDungeonData.decks[m_DeckInfoUI.m_CurrentDeckNo];
        int unitIndex = deck.HandUnits.FindIndex(o => { return o.IsRentalCard == false; });
        m_rootCharaHelp.gameObject.SetActive(unitIndex != -1);//専用ユニットがいるなら表示。いなければ表示しないよ。
    }

    protected override string GetUIDeckListItemPath()
    {
        return "UI/Prefabs/PartyFixDungeon/UI_PartyFixDungeonDeckListItem";
    }

    private void OpenDungeonInfoWindow()
    {
        // Each call creates a new info window under this object; its close callback destroys that
        // window.
        GameObject rewardObj = (GameObject)Instantiate(Resources.Load("UI/Prefabs/PartyFixDungeon/UI_PartyFixDungeonInfoWindow"));
        rewardObj.transform.parent = transform;
        rewardObj.transform.localPosition = Vector3.zero;
        rewardObj.transform.localScale = Vector3.one;
        System.Action selectCallback = () =>
        {
            if (rewardObj != null)
            {
                Destroy(rewardObj);
            }
        };
        UI_InfiniteReward rewardScript = rewardObj.GetComponent<UI_InfiniteReward>();
        rewardScript.Open(m_CurrentDungeonData, selectCallback,m_dungeonDecksInfo);
    }

    protected override void SetCurrentDeckData()
    {
        // While editing, the party is found from the unit held by the unit menu, becomes the
        // current party, and its deck goes to the edit controller along with all party decks.
        if (IsDeckEdit)
        {
            DungeonDeckListModel.DungeonPartyInfo info = m_dungeonDecksInfo.GetPartyInfo(m_unitMenu.m_Unit);
            m_currentPartyInfo = info;
            m_UnitStatusEditController.SetDeckData(m_dungeonDecksInfo.GetAllDeckModel(), info.Deck);
        }
        else
        {
            base.SetCurrentDeckData();
        }
    }

    /// <summary>
    /// On return from the unit editor, shows the top view and menu, refreshes the items for the
    /// current state, including the start button in the portal view, and then cleans up the
    /// controller.
    /// </summary>
    protected override void FinishDeckEdit()
    {
        SetDungeonTopView(true);
        Singleton<OutGameManager>.I.Menu.ScreenInTopMenu();
        if (IsDeckEdit)
        {
            UpdateUIDeckList();
        }
        else
        {
            UpdateInfiniteDeckItems();
            UpdateDungeonStartEnable();
        }
        m_UnitStatusEditController.Clean();
    }

    protected override void OnUpdateUnitDataFromUnitMenu()
    {
        // While editing, reopens the unit menu on the updated copy of its unit, found by ucId in
        // the party deck rebuilt from the last reply. If the party or the unit is gone, the menu
        // stays closed.
        if (IsDeckEdit)
        {
            m_UnitStatusEditController.SetEditPlayerCameraEnable(false);
            if (m_isInScreenTopMenu)
            {
                Singleton<OutGameManager>.I.Menu.ScreenInTopMenu();
            }
            DungeonDeckListModel.DungeonPartyInfo pInfo = m_dungeonDecksInfo.GetPartyInfo(m_unitMenu.m_Unit);
            m_currentPartyInfo = pInfo;
            UnitModel.Param u = null;
            if (m_currentPartyInfo != null && Util.Size(m_currentPartyInfo.deck) > 0)
            {
                u = m_currentPartyInfo.Deck.units.FirstOrDefault(o => { return o.ucId == m_unitMenu.m_Unit.ucId; });
            }
            if (u != null)
            {
                m_unitMenu.gameObject.SetActive(true);
                m_unitMenu.Open(u, true, true, false, false);
            }
        }
        else
        {
            base.OnUpdateUnitDataFromUnitMenu();
        }

        SetDungeonTopView(true);
    }

    protected override void OnClickExBoardChange()
    {
        // While editing, this handler and the costume, class change and equipment set handlers
        // re-select the party, post its hand units again, and on the reply reopen the unit menu.
        // The portal view uses the base behaviour.
        if (IsDeckEdit)
        {
            SetCurrentDeckData();
            RequestRefreshDeck(OnUpdateUnitDataFromUnitMenu);
        }
        else
        {
            base.OnClickExBoardChange();
        }
    }
    protected override void OnClickCostumeChange()
    {
        if (IsDeckEdit)
        {
            SetCurrentDeckData();
            RequestRefreshDeck(OnUpdateUnitDataFromUnitMenu);
        }
        else
        {
            base.OnClickCostumeChange();
        }
    }

    protected override void OnCompleteClassChange()
    {
        if (IsDeckEdit)
        {
            SetCurrentDeckData();
            RequestRefreshDeck(OnUpdateUnitDataFromUnitMenu);
        }
        else
        {
            base.OnCompleteClassChange();
        }
    }

    protected override void OnLoadEquipmentSet(UnitModel.Param _unit)
    {
        if (IsDeckEdit)
        {
            SetCurrentDeckData();
            RequestRefreshDeck(OnUpdateUnitDataFromUnitMenu);
        }
        else
        {
            base.OnLoadEquipmentSet(_unit);
        }
    }

    protected override void OnCloseUnitMenu(UI_UnitMenu item)
    {
        // Closing the unit menu only hides it, so it can be reused, and then the deck copies are
        // synced locally.
        Singleton<OutGameManager>.I.Menu.ScreenInTopMenu();
        item.gameObject.SetActive(false);
        RefreshDeck();
    }

    private void OpenBossInfo(DungeonDeckListModel.DungeonPartyInfo _info)
    {
        // Shows the first boss in the party's bossMonsterInfo and does nothing if there is none.
        // The detail view is created once under the parent and reused; closing it shows the top
        // view again.
        MonsterInfo mi = _info.bossMonsterInfo.FirstOrDefault();
        if(mi == null)
        { return; }

        SetDungeonTopView(false);
        if(m_monsterBookDetail == null)
        {
            m_monsterBookDetail = UI_Util.CreateUI<UI_MonsterBookDetail>(transform.parent,"UI_MonsterBookSimpleDetail");
        }
        m_monsterBookDetail.SetCloseHandler(CloseBossInfo);
        m_monsterBookDetail.SetMonsterInfo(mi);
        m_monsterBookDetail.Setup();
    }

    private void CloseBossInfo(UI_MonsterBookDetail _detal)
    {
        SetDungeonTopView(true);
    }

    protected override void RequestRefreshDeck(System.Action onComplete)
    {
        // While editing, posts the current party's hand units again. In the portal view, fetches
        // the dungeon's decks again, then fills in rentals, re-selects the current deck and calls
        // onComplete.
        if (IsDeckEdit)
        {
            RequestUpdateCurrentDeckList(onComplete);
        }
        else
        {
            System.Action onDeck = () =>
            {
                SetupRentalCard(m_CurrentDungeonData.decks);
                SetCurrentDeckData();
                Util.SafeInvoke(onComplete);
            };
            RequestRefreshDeckWithPost(onDeck);
        }
    }

    /// <summary>
    /// On success, replaces the dungeon's decks and the stock cards, syncs the deck copies, updates
    /// stamina and the current deck, then calls onComplete. On error, Yes retries through
    /// RequestRefreshDeck and No goes to the Fatal scene.
    /// </summary>
    private void RequestRefreshDeckWithPost(System.Action onComplete)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        var postData = new InfiniteRefreshDeck.PostParameter();
        postData.qid = Singleton<GlobalDataManager>.I.m_CurrentQuest.questId;
        postData.hard = Singleton<GlobalDataManager>.I.m_CommonSaveData.lastDungeonDifficultyValue;

        Singleton<NetworkManager>.I.Request<InfiniteRefreshDeck.PostParameter, InfiniteRefreshDeck>(InfiniteRefreshDeck.URL, postData, ret =>
        {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
            if (ret.Error != App.Network.Error.Success)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, s =>
                {
                    if (s == Dialog.Result.Yes)
                    {
                        RequestRefreshDeck(onComplete);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            }
            else
            {
                m_CurrentDungeonData.decks = ret.result.decks;
                PlayerModel.Param m_Player = Singleton<GlobalDataManager>.I.m_Player;
                m_Player.RefreshStockCards(ret.result.cards);
                RefreshDeck();
                SetupStamina(m_CurrentDungeonData);
                SetCurrentDeckData();
                Util.SafeInvoke(onComplete);
            }
        });
    }


    private void RequestUpdateCurrentDeckList(System.Action _onComplete)
    {
        // Needs m_currentPartyInfo with a deck, which OpenUnitDeckList and SetCurrentDeckData
        // provide.
        RequestUpdateDeckList(m_currentPartyInfo.eventDeckId, m_currentPartyInfo.Deck.HandUnits, (bool b) =>
        {
            Util.SafeInvoke(_onComplete);
        });
    }

    private void RequestUpdateDeckList(int _deckNo,List<UnitModel.Param> _units, System.Action<bool> _onComplete)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        // Sent units that were not in _units were added by SetRentalUnits as rental helpers. Their
        // names are gathered one per line and shown in a notice after a successful reply.
        string helperName = string.Empty;
        DungeonFixPartyUpdateModel.PostParameter postData = new DungeonFixPartyUpdateModel.PostParameter();
        postData.lid = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;
        postData.hard = Singleton<GlobalDataManager>.I.m_CommonSaveData.lastDungeonDifficultyValue;
        postData.dn = _deckNo;

        //必要な残りを補う形で持ってるレンタルユニットと足し直す
        var sendUnits = SetRentalUnits(_deckNo, _units);
        if (Util.Size(sendUnits) > 0)
        {
            for (int i = 0; i < Util.Size(sendUnits); ++i)
            {
                // _units may hold null slots, hence the null check in the match.
                var findIndex = _units.FindIndex(o => { return o != null && o.ucId == sendUnits[i].ucId; });
                if (findIndex == -1)
                {
                    helperName += sendUnits[i].Name;
                    helperName += "\n";
                }
            }
        }
        else if (Util.Size(sendUnits) <= 0)
        {
            // With nothing to send, no request is made and _onComplete still receives true.
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
            Util.SafeInvoke(_onComplete, true);
            return;
        }

        postData.SetUeids(sendUnits);
        Singleton<NetworkManager>.I.Request<DungeonFixPartyUpdateModel.PostParameter, DungeonDeckListModel>(DungeonFixPartyUpdateModel.URL, postData, ret =>
        {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
            if (ret.Error != App.Network.Error.Success)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, s =>
                {
                    if (s == Dialog.Result.Yes)
                    {
                        RequestUpdateDeckList(_deckNo, _units, _onComplete);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            }
            else
            {
                // The reply replaces the whole deck info, so the current party is looked up again
                // by eventDeckId and the edit controller and the open select list are pointed at
                // the new objects. The helper notice is skipped while a scene change is in
                // progress.
                m_dungeonDecksInfo = ret.result;
                PlayerModel.Param m_Player = Singleton<GlobalDataManager>.I.m_Player;
                m_Player.RefreshStockCards(ret.result.cards);
                UpdateUIDeckList();
                m_currentPartyInfo = m_dungeonDecksInfo.dungeonInfo.Find(o => { return o.eventDeckId == _deckNo; });
                m_UnitStatusEditController.SetDeckData(m_dungeonDecksInfo.GetAllDeckModel(), m_currentPartyInfo.Deck);
                var unitSelect = (UI_PartyFixDungeonUnitSelectList)m_UnitStatusEditController.UnitEditList;
                if (unitSelect != null)
                {
                    unitSelect.SetParyFixDungeionInfo(m_currentPartyInfo, GetCurrentRentalUnits(m_currentPartyInfo), RequestUpdateDeckList);
                    unitSelect.SetRentalInfo(m_dungeonDecksInfo.rentalCardList, m_dungeonDecksInfo.rentalWeaponList);
                }
                Util.SafeInvoke(_onComplete, true);
                if (string.IsNullOrEmpty(helperName) == false && Singleton<OutGameManager>.IsValid() == true && Singleton<OutGameManager>.I.IsChangingScene() == false)
                {
                    string tagHelperName = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PARTY_FIX_DUNGEON_PARTY_FRIEND_ADD), m_currentPartyInfo.deckNameList, helperName);
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, tagHelperName, null);
                }
            }
        });
    }

    /// <summary>
    /// 自分が持ってる代理ユニットの中からさがす。同じユニットは外す
    /// </summary>
    private List<UnitModel.Param> SetRentalUnits(int _deckNo, List<UnitModel.Param> _units)
    {
        // Starts from the non-null given units and adds usable rentals up to the party size from
        // the restriction, or 4 when it reports 0 or less. A usable rental is in this party's
        // deck, not already chosen, not the same character as a hand unit of another party, not
        // restricted, and not the same character as any of the player's own units in the deck.
        // With no restriction, a NONE restriction stands in for it.
        var info = m_dungeonDecksInfo.dungeonInfo.Find(o => { return o.eventDeckId == _deckNo; });
        var restrict = info.restrict;
        if (restrict == null)
        {
            restrict = new QuestRestrict();
            restrict.mainType = (int)QuestRestrict.RestrictMainType.NONE;
        }
        
        int needNum = restrict.GetNeedPartyCharaNum();
        if (needNum <= 0)
        { needNum = 4; }
        //足りないので足す
        List<UnitModel.Param> rentalUnits = new List<UnitModel.Param>();
        rentalUnits.AddRange(_units.FindAll(o => { return o != null ; }));
        int addNum = Util.Size(rentalUnits);

        List<UnitModel.Param> ownRentalUnit = info.Deck.units.FindAll(o =>
        {
            return o.IsRentalCard 
                        && rentalUnits.FindIndex(e => { return e.ucId == o.ucId; }) == -1
                        && IsDiffUnitSetting(_deckNo, o) == true
                        && restrict.IsUnitRestricted(o, info.Deck.HandUnits.ToArray()) == false;
        });
        //自分が持ってないキャラが含まれてるか？
        var realHave = ownRentalUnit.FindAll(o =>
        {
            return info.Deck.units.FindIndex(u =>
            {
                return u.IsRentalCard == false && IsSameChara(u, o);
            }) == -1;
        });
        // With no usable rental, the given units come back unchanged.
        if (Util.Size(realHave) <= 0)
        { return rentalUnits; }
        //レンタルの並びでソート
        realHave.Sort((a, b) =>
        {
            return a.Card.rentalOrderNo - b.Card.rentalOrderNo;
        });

        // Under the different weapon attribute rule the party size is not used. For each attribute
        // from Slash up to, but not including, Monster that no chosen unit has yet, the first
        // candidate with that attribute is added; added units count for later attributes.
        if (restrict.IsSelectRestrictType(QuestRestrict.RestrictMainType.DIFF_WEAPON_ATTRIBUTE))
        {
            for (int attIndex = (int)Refer.WeaponAttribute.Slash; attIndex < (int)Refer.WeaponAttribute.Monster; attIndex++)
            {
                var hasAttr = rentalUnits.FindIndex(o => { return attIndex == (int)o.Weapon.WeaponAttribute; });
                if (hasAttr == -1)
                {
                    var aid = realHave.FindAll(o => { return attIndex == (int) o.Weapon.WeaponAttribute; });
                    if (Util.Size(aid) > 0)
                    {
                        rentalUnits.Add(aid[0]);
                    }
                }
            }
        }
        else
        {
            // Takes as many candidates as the party lacks. For example, needNum 4 with one chosen
            // unit and five candidates adds the first three; with five chosen units the count is
            // -1 and nothing is added.
            int lastLoop = Mathf.Min(Util.Size(realHave), needNum - addNum);
            for (int i = 0; i < lastLoop; ++i)
            {
                rentalUnits.Add(realHave[i]);
            }
        }
        return rentalUnits;
    }

    private List<UnitModel.Param> GetCurrentRentalUnits(DungeonDeckListModel.DungeonPartyInfo _info)
    {
        // Uses the same filter as SetRentalUnits, without excluding units already chosen and
        // without sorting. The result feeds the select list and the empty-deck check in
        // OpenUnitDeckList.
        var restrict = _info.restrict;
        if (restrict == null)
        {
            restrict = new QuestRestrict();
            restrict.mainType = (int)QuestRestrict.RestrictMainType.NONE;
        }
        var ownRentalUnit = _info.Deck.units.FindAll(o =>
        {
            return o.IsRentalCard && IsDiffUnitSetting(_info.eventDeckId,o) == true
                            && restrict.IsUnitRestricted(o, _info.Deck.HandUnits.ToArray()) == false;
        });
        //自分が持ってないキャラが含まれてるか？
        var realHave = ownRentalUnit.FindAll(o =>
        {
            return _info.Deck.units.FindIndex(u =>
            {
                return u.IsRentalCard == false && IsSameChara(u, o);
            }) == -1;
        });
        return realHave;
    }

    /// <summary>
    /// 開始
    /// </summary>
    private void StartDungeonQuest()
    {
        if (m_CurrentDungeonData.allFloorClear > 0)
        {
            // 全フロアクリアしているのでダイアログを出してクエストを始めない
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PARTY_FIX_DUNGEON_ALLCLEAR), r =>
            {
            });
        }
        else
        {
            // Restricted members block the start. The restriction's own lockDialog text replaces
            // the default message when it is set.
            if (IsContainsRestrictMember())
            {
                var tagText = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DUNGEON_TOP_RESTRICT_MEMBER);
                if (string.IsNullOrEmpty(m_CurrentDungeonData.info.restrict.lockDialog) == false)
                {
                    tagText = m_CurrentDungeonData.info.restrict.lockDialog;
                }

                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, tagText, r =>
                {
                });
            }
            else
            {
                // オフラインモードで始める
                Singleton<NetworkManager>.I.m_IsOnlineMode = false;
                // A new quest token is made and kept in global data. The friend fields are left at
                // 0, and the current deck and stamina-free flag are stored globally before the
                // generate request.
                QuestGenerateModel.RequestSendForm form = new QuestGenerateModel.RequestSendForm();
                form.qt = QuestGenerateModel.CreateQuestToken();
                Singleton<GlobalDataManager>.I.m_DungeonTalken = form.qt;
                form.qid = Singleton<GlobalDataManager>.I.m_CurrentQuest.questId;
                form.did = m_CurrentDungeonData.currentDeckNo;
                form.fid = 0;
                form.fcid = 0;
                form.fwid = 0;
                form.hard = Singleton<GlobalDataManager>.I.m_CommonSaveData.lastDungeonDifficultyValue;
                Singleton<GlobalDataManager>.I.m_InfiniteDeckForQuest = m_CurrentDungeonData.decks[m_DeckInfoUI.m_CurrentDeckNo];
                Singleton<GlobalDataManager>.I.m_IsInfiniteStaminaFree = m_CurrentDungeonData.IsStaminaFree();

                RequestDungeonGenerate(form);
            }
        }
    }
    #endregion
}
