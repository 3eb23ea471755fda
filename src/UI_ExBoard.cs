/*
 * Shows the player's stock of ex boards as a filtered, sorted list of ten per page, and lets them
 * equip one into a unit's four slots, remove it, or level it up. Open reads which slots are free
 * from the unit's card and works out the largest board that fits at the chosen slot. Open_Impl and
 * UpdateExBoardList then rebuild the pages from the global fragment stock. Equip and remove both
 * go through RequestEquipExBoard, which picks the start slot, calls the server and then reports
 * back through the onClose callback. Level up opens a skill-learning detail view and sets the
 * close type to Modify, so the caller knows the data changed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// 魂装備画面
/// </summary>
public class UI_ExBoard : MonoBehaviour
{


    #region SerializeField
    /// <summary>
    /// List panel that the item prefabs are parented to; its scroll is reset each time the list is
    /// rebuilt.
    /// </summary>
    [SerializeField]
    private UIPanel m_ExBoardList;

    [SerializeField]
    private UILabel m_LabelSortTitle;

    [SerializeField]
    private UILabel m_LabelNotFound;

    [SerializeField]
    private UIButton m_ButtonRemove;

    [SerializeField]
    private UILabel m_LabelPageNum;

    [SerializeField]
    private UIButton m_ButtonLeft;

    [SerializeField]
    private UIButton m_ButtonRight;
    #endregion

    #region Params

    /// <summary>
    /// Reported to the onClose callback: Remove and Replace come after a successful equip request,
    /// and None or Modify come from the close buttons.
    /// </summary>
    public enum CloseType
    {
        None,
        Remove,
        Replace,
        Modify,
    }

    /// <summary>
    /// Fragments left after filtering and sorting; paging and item creation index into this list,
    /// not into the raw stock.
    /// </summary>
    private List<ExBoardModel.Param> m_ExBoardModelList = new List<ExBoardModel.Param>();

    #endregion


    #region Members

    /// <summary>
    /// Receives the close type, the 1-based slot the server request used (0 when simply closing),
    /// the equipped board and the board tree from the reply.
    /// </summary>
    private System.Action<CloseType, int, ExBoardModel.Param, ExBoardTreeListModel.Board> m_OnClose;

    private UnitModel.Param m_Unit;
    /// <summary>
    /// Indexed by slot index 0 to 3; true means the slot can take part of a new board.
    /// </summary>
    private bool[] m_SlotEmpty;
    /// <summary>
    /// Largest board Size that fits when placed from the set slot, from 1 to 4; items larger than
    /// this are shown as not fitting.
    /// </summary>
    private int m_SlotMaxSize;
    private CardModel.Param charaCard; // 魂装備をしているキャラカード情報

    /// <summary>
    /// Both slot numbers are 1-based, so every lookup subtracts 1 before calling GetExBoard or
    /// indexing m_SlotEmpty.
    /// </summary>
    private int m_ExBoardSelectSlot	= 0;
    private int m_ExBoardSetSlot 	= 0;

    private int m_ExBoardCurrentPage 	= 0;
    /// <summary>
    /// Items per page; paging and item creation both divide by this.
    /// </summary>
    private static int m_ExBoardMaxListNum = 10;
    private int m_ExBoardMaxPage 		= 0;
    
    /// <summary>
    /// Stays None until a level up succeeds, then becomes Modify, so a plain close still tells the
    /// caller to refresh.
    /// </summary>
    private CloseType m_CloseType = CloseType.None;

    private UI_ExBoardSortList m_ExBoardSortList;

    private List<UI_ExBoardListItem>	m_ExBoardListItems = new List<UI_ExBoardListItem>();

    /// <summary>
    /// Cyclic order in which slot indices are walked: a board of Size n covers its start slot and
    /// the next n-1 slots in this order, wrapping around.
    /// </summary>
    private static readonly int[] roundindex = new[] {0,1,3,2};

    /// <summary>
    /// Board currently in the set slot, captured by Open_Impl; RequestEquipExBoard compares its
    /// Size with the incoming board.
    /// </summary>
    private ExBoardModel.Param m_Exboard;

    #endregion

    /// <summary>
    /// Sort and filter settings live in the shared save data, not in this component, so a change
    /// here is kept by every later opening of the screen.
    /// </summary>
    private ConfigModel.Param.SortTypeExBoard m_sortTypeExBoard
    {
        get
        {
            return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.exboardType;
        }
        set
        {
            Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.exboardType = value;
        }
    }

    private ConfigModel.Param.SortOrder m_sortOrderExBoard
    {
        get
        {
            return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.exboardOrder;
        }
        set
        {
            Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.exboardOrder = value;
        }
    }

    private List<ConfigModel.Param.FilterTypeExBoard> m_filterTypesExBoard
    {
        get
        {
            return Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.exboardFilterTypes;
        }
        set
        {
            Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.exboardFilterTypes = value;
        }
    }

    #region UI_Base

    /// <summary>
    /// Releases the list items and the lazily created sort list together with this screen.
    /// </summary>
    private void OnDestroy()
    {
        DestroyList();
        if(m_ExBoardSortList != null)
        {
            Object.Destroy(m_ExBoardSortList.gameObject); m_ExBoardSortList = null;
        }
    }

    #endregion

    #region Public Method

    /// <summary>
    /// オープン
    /// </summary>
    public void Open(UnitModel.Param unit, int slot, int setSlot, System.Action<CloseType, int, ExBoardModel.Param, ExBoardTreeListModel.Board> onClose)
    {
        // The unit's ucId must match a stock card, because the slot fields below are read from
        // that card.
        m_Unit = unit;
        m_ExBoardSelectSlot = slot;
        m_ExBoardSetSlot = setSlot;
        m_OnClose = onClose;

        var card = Singleton<GlobalDataManager>.I.m_Player.stockCards.Find(o => o.ucId == unit.ucId);
        // A slot field of "0" marks that slot as empty on the card.
        m_SlotEmpty = new[] { card.fSlot1 == "0", card.fSlot2 == "0", card.fSlot3 == "0", card.fSlot4 == "0" };
        // Walks the slots in ring order. The board being replaced frees its own slot and the slots
        // it covers, since the new board may reuse them. Every other board marks the slots it
        // spills into as occupied.
        for (int i = 0; i < m_SlotEmpty.Length; i++)
        {
            ExBoardModel.Param exboard = m_Unit.ExBoard.GetExBoard(roundindex[i]);
            if (null != exboard)
            {
                if (setSlot - 1 == roundindex[i])
                {
                    for (int j = 0; j < exboard.Size; j++)
                    {
                        // Example: a Size 2 board starting at ring position 3 (slot index 2) also
                        // covers ring position 0, so slot index 0 is marked.
                        int index = roundindex[(i + j) % roundindex.Length];
                        m_SlotEmpty[index] = true;
                    }
                }
                else
				{
                    for (int j = 1; j < exboard.Size; j++)
                    {
                        int index = roundindex[(i + j) % roundindex.Length];
                        m_SlotEmpty[index] = false;
                    }
                }
            }
        }
        // Counts the set slot itself, then each of its two ring neighbours that is empty. The
        // opposite slot counts only when at least one neighbour is empty, because otherwise it
        // cannot be reached. Example: set slot 1 (index 0), with index 1 empty, index 2 occupied
        // and index 3 empty, gives 1+1=2, then 3. A set slot outside 1 to 4 leaves the size at 1.
        m_SlotMaxSize = 1;
		switch (m_ExBoardSetSlot - 1)
		{
			case 0:
				if (m_SlotEmpty[1])	m_SlotMaxSize++;
				if (m_SlotEmpty[2])	m_SlotMaxSize++;
				if (m_SlotEmpty[3] && m_SlotMaxSize > 1)	m_SlotMaxSize++;
				break;
			case 1:
				if (m_SlotEmpty[0])	m_SlotMaxSize++;
				if (m_SlotEmpty[3])	m_SlotMaxSize++;
				if (m_SlotEmpty[2] && m_SlotMaxSize > 1)	m_SlotMaxSize++;
				break;
			case 2:
				if (m_SlotEmpty[0])	m_SlotMaxSize++;
				if (m_SlotEmpty[3])	m_SlotMaxSize++;
				if (m_SlotEmpty[1] && m_SlotMaxSize > 1)	m_SlotMaxSize++;
				break;
			case 3:
				if (m_SlotEmpty[1])	m_SlotMaxSize++;
				if (m_SlotEmpty[2])	m_SlotMaxSize++;
				if (m_SlotEmpty[0] && m_SlotMaxSize > 1)	m_SlotMaxSize++;
				break;
		}

        Open_Impl();
    }

    // 開く
    private void Open_Impl()
    {
        #region リストクリア

        // Clears item objects from any earlier opening before the list is rebuilt.
        foreach (UI_ExBoardListItem item in m_ExBoardListItems)
        {
            Object.Destroy(item.gameObject);
        }
        m_ExBoardListItems.Clear();

        #endregion
		
        {
            m_Exboard = m_Unit.ExBoard.GetExBoard(m_ExBoardSetSlot - 1);
            // With nothing in the set slot, or a board whose UfId is 0, there is nothing to
            // remove, so the button is disabled and its sprites are tinted by hand.
            if (m_Exboard == null || m_Exboard.UfId == 0)
            {
                this.m_ButtonRemove.enabled = false;
                foreach (UISprite sprite in this.m_ButtonRemove.GetComponentsInChildren<UISprite>())
                {
                    sprite.color = this.m_ButtonRemove.disabledColor;
                }
            }
        }

        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

        Util.ClearPanelScroll(m_ExBoardList, Vector3.zero);

        UpdateExBoardList();
    }

    // リスト更新
    private void UpdateExBoardList()
    {
        // sortExecute filters and sorts into m_ExBoardModelList and leaves the global stock list
        // unchanged.
        List<ExBoardModel.Param> exboards = Singleton<GlobalDataManager>.I.m_Player.stockFragments;
        sortExecute(exboards);

        int exboardListCount = Util.Size(m_ExBoardModelList);

        // Rounds the page count up and keeps at least one page. Examples: 0 items gives 1, 10
        // gives 1, 20 gives 2, 25 gives 2+1=3.
        this.m_ExBoardMaxPage = exboardListCount / m_ExBoardMaxListNum;
        if (this.m_ExBoardMaxPage == 0 || exboardListCount % m_ExBoardMaxListNum != 0)
        {
            this.m_ExBoardMaxPage++;
        }

        m_LabelNotFound.gameObject.SetActive(exboardListCount <= 0);

        // Keeps the current page, which only the sort callback resets to 0; page labels must be
        // set before the items are built.
        SetExBoardPage();
        CreateExBoardList();

        m_LabelSortTitle.text = SortTypeToMessage(this.m_sortTypeExBoard);
    }

    // 魂装備
    private void RequestEquipExBoard(ExBoardModel.Param exboard)
	{
		// Returns the 1-based slot the board starts at. A removal, or a board of the same Size as
		// the current one, keeps the set slot. A single-slot board, or one placed where all four
		// slots are free, starts at the selected slot. Otherwise the board is shifted back along
		// the ring until it no longer runs into an occupied slot.
		int nSlot;
		
		var param = new DeckUpdateFragmentSendParam();
		param.ucId = m_Unit.ucId;
		// A ufId of "0" tells the server to empty the slot.
		param.ufId = exboard == null ? "0" : exboard.ufId;

		int exBSize = exboard == null ? 1 : exboard.Size;

		if (exboard == null) nSlot = m_ExBoardSetSlot;
		else if (m_Exboard != null && m_Exboard.Size == exBSize) nSlot = m_ExBoardSetSlot;
		else if (exBSize == 1 || m_SlotMaxSize == 4) nSlot = m_ExBoardSelectSlot;
		else
		{
			nSlot = m_ExBoardSelectSlot;
			if (exBSize > 1)
			{
				// Ring position of the selected slot; if no position matches, it stays at 0.
				int ori = 0;
				for (int i = 0; i < roundindex.Length; i++)
				{
					if (roundindex[i] == m_ExBoardSelectSlot-1)
					{
						ori = i;
						break;
					}
				}

				for (int i = 1; i < exBSize; i++)
				{
					int index = roundindex[(ori + i) % roundindex.Length];
					if (m_SlotEmpty[index] == false)
					{
						// Moves the start back by the number of slots still needed. Example: Size
						// 2 at slot 1 (ring position 0) with slot index 1 occupied gives
						// roundindex[(0-1+4)%4]=2, so the board starts at slot 3 and wraps onto
						// slot 1.
						nSlot = roundindex[(ori - (exBSize-i) + roundindex.Length) % roundindex.Length] + 1;
						break;
					}
				}
			}
		}

		param.slot = nSlot.ToString();
		System.Action<DeckUpdateExBoardModel> success = delegate(DeckUpdateExBoardModel ret)
            {
                System.Action update = () =>
                {
                    // Replaces the fragment stock with the server's list and merges the returned
                    // cards into the stock by UcId, adding cards that are not there yet.
                    var cards = ret.result.afterCards;
                    Singleton<GlobalDataManager>.I.m_Player.stockFragments = ret.result.fragments;
                    foreach (var card in cards)
                    {
                        var i = Singleton<GlobalDataManager>.I.m_Player.stockCards.FindIndex(o => o.UcId == card.UcId);
                        if (i != -1)
                        {
                            var original = Singleton<GlobalDataManager>.I.m_Player.stockCards[i];
                            // Keeps the locally held extendData when the returned card comes
                            // without it.
                            if (original != null && original.extendData != null && card.extendData == null)
                            {
								card.extendData = original.extendData;
                            }
							Singleton<GlobalDataManager>.I.m_Player.stockCards[i] = card;
                        }
                        else
                        {
                            Singleton<GlobalDataManager>.I.m_Player.stockCards.Add(card);
                        }
                    }
                    Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					
					// m_OnClose is called here without a null check, so Open must have been given
					// a callback.
					if (exboard == null) m_OnClose.Invoke(CloseType.Remove, nSlot, null, ret.result.board);
					else m_OnClose.Invoke(CloseType.Replace, nSlot, exboard, ret.result.board);
                };
                // A failed request asks whether to retry: Yes repeats the whole request, including
                // the slot choice, and No leaves for the fatal scene.
                System.Action error = delegate()
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, 
                        delegate(Dialog.Result sel)
                        {
                            if (sel == Dialog.Result.Yes)
                            {
                                RequestEquipExBoard(exboard);
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(global::OutGameManager.Scene.Fatal);
                            }
                        });
                };

                switch (ret.Error)
                {
                    case global::App.Network.Error.None:
                        {
                            update();
                            break;
                        }
                    default:
                        {
                            error();
                            break;
                        }
                }
            };

        // Blocks input while the request is in flight; the success path lifts the block again.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<DeckUpdateFragmentSendParam, DeckUpdateExBoardModel>(DeckUpdateExBoardModel.URL, param, success);
    }
	
	#endregion

	#region DelegateMethod
    // ボタン処理
    private void OnButton(GameObject buttonObj)
    {
        // Buttons are told apart by GameObject name, so renaming a button in the prefab changes
        // which branch it takes.
        string buttonName = buttonObj.name;
        switch (buttonName)
        {
            case "Button Close":
                if (this.m_OnClose != null)
                {
                    // Reports None, or Modify after a level up, with no slot or board.
                    this.m_OnClose.Invoke(m_CloseType, 0, null, null);
                }
                break;
            case "Button Remove":
                if (this.m_OnClose != null)
                {
                    ExBoardModel.Param exboard = m_Unit.ExBoard.GetExBoard(m_ExBoardSetSlot - 1);
                    // Asks for confirmation only when the set slot really holds a board; a
                    // confirmed removal sends a null board, which becomes ufId "0".
                    if (exboard != null && exboard.UfId != 0)
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
							string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EX_BOARD_REMOVE_QUESTION), exboard.name),
                            delegate(Dialog.Result sel)
                            {
                                if (sel == Dialog.Result.Yes)
                                {
                                    RequestEquipExBoard(null);
                                }
                            }, false);
                    }
                }
                break;
            case "Button Right":
                NextPage();
                break;
            case "Button Left":
                PrevPage();
                break;
            case "Button Sort":
                OpenSortList();
                break;
            default:
                // Any other button that is not named here also closes the screen.
                if (this.m_OnClose != null)
                {
                    this.m_OnClose.Invoke(m_CloseType, 0, null, null);
                }
                break;
        }
    }

    // 装備
    public void OnEquipExBoard(ExBoardModel.Param exboard , bool bSizeOK)
    {
        // Checks run in this order, so a board already on this unit gets that message even if it
        // is too big. Next come a clash with the same board elsewhere on the unit, then a size
        // that does not fit, and then a board held by another unit.
        if (exboard.isEquip && exboard.EqUcId == m_Unit.UcId)
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
				Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EX_BOARD_EQUIPING),
                null, false);
        }
        else if (m_Unit.ExBoard.isSetSameExBoard(exboard.fId, m_ExBoardSelectSlot - 1))
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
                Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EX_BOARD_NOT_SAME_BOARD),
                null, false);
        }
        else if (bSizeOK == false)
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
                Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXBOARD_SIZE_OVER),
                null, false);
        }
        else if (exboard.isEquip && exboard.EqUcId != m_Unit.UcId)
        {
            // The other unit's card must be in stock; a card that is out exploring cannot give up
            // its board, so only a message is shown.
            charaCard = Singleton<GlobalDataManager>.I.m_Player.stockCards.Find(o=>o.ucId == exboard.eqUcId);

            // 探索中
            if (charaCard.IsInExplore)
            {
                var msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_DISABLE_WEAPON_EXPLORE_CARD);
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, null, false);
            }
            else
            {
				string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EX_BOARD_EQUIP_CONFIRM_SWAP), charaCard.name);
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message , delegate(Dialog.Result sel)
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        RequestEquipExBoard(exboard);
                    }
                }, false);
            }
        }
        else
        {
			string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EX_BOARD_EQUIPf_QUESTION), exboard.name);
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, delegate(Dialog.Result sel)
            {
                if (sel == Dialog.Result.Yes)
                {
                    RequestEquipExBoard(exboard);
                }
            }, false);
        }
    }

    /// <summary>
    /// Sort types not listed fall back to the BLANK message.
    /// </summary>
    public static string SortTypeToMessage(ConfigModel.Param.SortTypeExBoard type)
    {
        Message.Common_msg msg = Message.Common_msg.BLANK;
        switch (type)
        {
            case ConfigModel.Param.SortTypeExBoard.Date:
                msg = Message.Common_msg.CMN_GET_DATE;
                break;
            case ConfigModel.Param.SortTypeExBoard.Rare:
                msg = Message.Common_msg.CMN_RARE;
                break;
            case ConfigModel.Param.SortTypeExBoard.Cost:
                msg = Message.Common_msg.CMN_COST;
                break;
            case ConfigModel.Param.SortTypeExBoard.Hp:
                msg = Message.Common_msg.CMN_HP;
                break;
            case ConfigModel.Param.SortTypeExBoard.Sp:
                msg = Message.Common_msg.CMN_SP;
                break;
            case ConfigModel.Param.SortTypeExBoard.Atk:
                msg = Message.Common_msg.CMN_ATK;
                break;
            case ConfigModel.Param.SortTypeExBoard.Def:
                msg = Message.Common_msg.CMN_DEF;
                break;
            case ConfigModel.Param.SortTypeExBoard.Hit:
                msg = Message.Common_msg.CMN_CRITICAL;
                break;
        }
        return Singleton<MessageManager>.I.GetMessage(msg);
    }

    /// <summary>
    /// Every key is cast to int for ordering; an unlisted type sorts by UfId, the same as Date.
    /// </summary>
    protected System.Func<ExBoardModel.Param, int> SortTypeToSortFunc(ConfigModel.Param.SortTypeExBoard s)
    {
        switch (s)
        {
            case ConfigModel.Param.SortTypeExBoard.Date:
                return w => (int)w.UfId;
            case ConfigModel.Param.SortTypeExBoard.Rare:
                return w => w.rarity;
            case ConfigModel.Param.SortTypeExBoard.Cost:
                return w => w.cost;
            case ConfigModel.Param.SortTypeExBoard.Hp:
                return w => (int)w.hp;
            case ConfigModel.Param.SortTypeExBoard.Sp:
                return w => (int)w.sp;
            case ConfigModel.Param.SortTypeExBoard.Atk:
                return w => (int)w.atk;
            case ConfigModel.Param.SortTypeExBoard.Def:
                return w => (int)w.def;
            case ConfigModel.Param.SortTypeExBoard.Hit:
                return w => (int)w.hit;
        }
        return w => (int)w.UfId;
    }

    // リストソート処理

    protected void sortExecute(List<ExBoardModel.Param> exboardList)
    {
        // Any order other than Asc sorts descending. LINQ ordering is stable, so equal keys keep
        // their order from the stock.
        var sortFunc = SortTypeToSortFunc(m_sortTypeExBoard);
        IOrderedEnumerable<ExBoardModel.Param> exs;
        switch (m_sortOrderExBoard)
        {
            case ConfigModel.Param.SortOrder.Asc:
                exs = exboardList.Where(w => filterFunc(w)).OrderBy(w => sortFunc(w));
                break;
            default:
                exs = exboardList.Where(w => filterFunc(w)).OrderByDescending(w => sortFunc(w));
                break;
        }
        
        // The query runs lazily, so filtering and sorting happen in this loop, after the old list
        // is cleared.
        m_ExBoardModelList.Clear();
        if (exs != null)
            foreach (var e in exs)
            {
                m_ExBoardModelList.Add(e);
            }
    }

    /// <summary>
    /// The filter list holds the types to hide. Rarity maps onto Rarity1 onward, so rarity 1 gives
    /// Rarity1 and rarity 3 gives Rarity1+2. A board is also hidden when its skill state (ExSkill
    /// or NonExSkill) is in the list.
    /// </summary>
    protected bool filterFunc(ExBoardModel.Param exboard)
    {
        return
            !m_filterTypesExBoard.Contains((ConfigModel.Param.FilterTypeExBoard)(exboard.rarity + (int)ConfigModel.Param.FilterTypeExBoard.Rarity1 - 1)) &&
            !m_filterTypesExBoard.Contains(exboard.HasSkill ? ConfigModel.Param.FilterTypeExBoard.ExSkill : ConfigModel.Param.FilterTypeExBoard.NonExSkill);
    }

    #endregion
	
	#region Private Method

    //  ページ設定
    private void SetExBoardPage()
    {
		// Borrows a count format message to print "current of max", with a 1-based current page.
		string str = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MUTUALFOLLOW_FOLLOW_COUNT), m_ExBoardCurrentPage + 1, m_ExBoardMaxPage);
        m_LabelPageNum.text = str;

        // Each arrow works only when there is more than one page and a page exists in its
        // direction; the collider is toggled too, so disabled arrows do not take taps.
        m_ButtonLeft.collider.enabled = m_ButtonLeft.isEnabled = m_ExBoardMaxPage > 1 && m_ExBoardCurrentPage > 0;
        m_ButtonRight.collider.enabled = m_ButtonRight.isEnabled = m_ExBoardMaxPage > 1 && m_ExBoardCurrentPage < m_ExBoardMaxPage - 1;
    }

    //  次のページ
    private void NextPage()
    {
        // Stops at the last page; PrevPage stops the same way at page 0.
        if (m_ExBoardCurrentPage >= (this.m_ExBoardMaxPage - 1))
        {
            return;
        }
        m_ExBoardCurrentPage++;
        SetExBoardPage();
        CreateExBoardList();
    }


    // 前のページ
    private void PrevPage()
    {
        if (m_ExBoardCurrentPage <= 0)
        {
            return;
        }
        m_ExBoardCurrentPage--;
        SetExBoardPage();
        CreateExBoardList();
    }

    // リストの破棄
    private void DestroyList()
    {
        for (int nLoop = 0; nLoop < m_ExBoardListItems.Count; nLoop++)
        {
            var item = m_ExBoardListItems[nLoop];
            // Skips entries whose objects are already gone.
            if( item != null )
            {
                Object.Destroy(item.gameObject);
            }
        }
        m_ExBoardListItems.Clear();
    }

    // リスト生成
    private void CreateExBoardList()
    {
        Util.ClearPanelScroll(m_ExBoardList, Vector3.zero);
        DestroyList();

        for (int i = 0; i < m_ExBoardModelList.Count; i++)
        {
            // Turns a row on the page into a list index. Example: page 2, row 3 gives 2*10+3=23.
            // The loop stops at the end of the list or after ten rows.
            int no = m_ExBoardCurrentPage * m_ExBoardMaxListNum + i;
            if (no >= m_ExBoardModelList.Count || i == m_ExBoardMaxListNum)
            {
                break;
            }
            GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_ExBoardListItem")) as GameObject;
            obj.transform.parent		= m_ExBoardList.cachedTransform;
			obj.transform.localScale	= new Vector3(0.9f, 0.9f, 1.0f);
            // Rows are 190 units apart going down from y=445; row 3 sits at 445-570=-125.
            obj.transform.localPosition = Vector3.up * 445 + (Vector3.down * 190 * i);

            var exBoardItem = obj.GetComponent<UI_ExBoardListItem>();
            m_ExBoardListItems.Add(exBoardItem);

            var exBoard = m_ExBoardModelList[no];
            // Items larger than the space counted in Open still show, and they are flagged so
            // OnEquipExBoard can refuse them.
            bool bSizeOK = m_SlotMaxSize >= exBoard.Size;
            exBoardItem.Setup(exBoard, this, bSizeOK);
        }
    }

    // ソートリスト開く
    private void OpenSortList()
    {
        // Created once and hidden between uses, then reused on later openings.
        if (m_ExBoardSortList == null)
        {
            GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_ExBoardSortList")) as GameObject;
            obj.transform.parent		= this.transform;
            obj.transform.localScale	= Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            m_ExBoardSortList = obj.GetComponent<UI_ExBoardSortList>();
        }


        m_ExBoardSortList.gameObject.SetActive(true);
        m_ExBoardSortList.Open(m_sortTypeExBoard, m_sortOrderExBoard, m_filterTypesExBoard, (type, order, filter) =>
        {
            // Rebuilds only when something changed. SequenceEqual depends on order, so the same
            // filters in a new order also count as a change. The page goes back to 0 because the
            // old page may no longer exist.
            if (
                m_sortTypeExBoard != type ||
                m_sortOrderExBoard != order ||
                !m_filterTypesExBoard.SequenceEqual(filter)
            )
            {
                m_sortTypeExBoard = type;
                m_sortOrderExBoard = order;
                m_filterTypesExBoard = filter;

				m_ExBoardCurrentPage = 0;
                UpdateExBoardList();
            }
            m_ExBoardSortList.gameObject.SetActive(false);
        });
	}
	
	#endregion

    /// <summary>
    /// Finds which slot's board covers nSlotIndex (0 to 3) by walking back 1 to 3 ring steps. A
    /// board whose Size is larger than the steps taken reaches the slot. Example: for slot index 0,
    /// one step back is slot index 2, and a Size 2 board there returns 2. With no covering board,
    /// the slot itself is returned.
    /// </summary>
    public static int GetSetSlotIndex(UnitExBoardModel exBoard, int nSlotIndex)
	{
		int ori = -1;
		
		for (int i = 0; ori == -1 && i < roundindex.Length; i++)
		{
			if (roundindex[i] == nSlotIndex)
			{
				ori = i;
			}
		}
		
		for (int i = 1; i < 4; i++)
		{
			int idx = (ori - i + roundindex.Length) % roundindex.Length;
			var ex = exBoard.GetExBoard(roundindex[idx]);
			if (null != ex && ex.Size > i)
			{
				return roundindex[idx];
			}
		}

		return nSlotIndex;
	}

	/// <summary>
	/// Steps prevCount positions back along the ring. Example: prevCount 1 from slot index 0 gives
	/// position 3, which is slot index 2. Adding the ring length once keeps the index valid while
	/// prevCount is at most 4.
	/// </summary>
	public static int GetPrevSlotIndex(int prevCount, int nSlotIndex)
	{
		int index = -1;
		for (int i = 0; index == -1 && i < roundindex.Length; i++)
		{
			if (roundindex[i] == nSlotIndex)
			{
				index = i;
			}
		}

		int wkidx = (index - prevCount + roundindex.Length) % roundindex.Length;
		return roundindex[wkidx];
	}

    public void LevelUpExBoard(ExBoardModel.Param exboard)
    {
        // Fetches the board's skill tree from the server before the detail view opens; input stays
        // blocked until the reply arrives.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        var sendParam = new ExBoardInfoModel.SendParam { ufId = exboard.ufId };
        Singleton<NetworkManager>.I.Request<ExBoardInfoModel.SendParam, ExBoardInfoModel>("ajax/fragment/info", sendParam, ret =>
            {
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                switch (ret.Error)
                {
                    case global::App.Network.Error.None:
                        {
                            LevelUpExBoardImpl(exboard, ret.result, () =>
                                {
                                    // Runs only after the learn request succeeds.
                                    m_CloseType = CloseType.Modify;
                                    Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Levelup);
									this.UpdateExBoardList();
									if (UI_UnitEnhanceTree.m_instance != null)
									{
										UI_UnitEnhanceTree.m_instance.ReloadExBoard();
									}
									// Reads the board again from the refreshed stock, because the
									// passed object may hold its values from before the level up;
									// a board with a skill shows the skill message instead of the
									// level one.
									var _exboard = Singleton<GlobalDataManager>.I.m_Player.stockFragments.Find(fragment => fragment.ufId == exboard.ufId);
									var msg = _exboard.HasSkill == false
                                        ? Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EX_BOARD_LEVEL_UP, _exboard.name, _exboard.lv)
                                        : Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXBOARD_SKILL_OPEN_DIALOG, _exboard.fs1Name);
                                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, null, false);
                                });
                            break;
                        }
                    default:
                        {
                            // As with equipping, Yes retries the fetch and No goes to the fatal
                            // scene.
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
                                delegate(Dialog.Result s)
                                {
                                    if (s == Dialog.Result.Yes)
                                    {
                                        LevelUpExBoard(exboard);
                                    }
                                    else
                                    {
                                        SceneManager.ChangeOutGame(global::OutGameManager.Scene.Fatal);
                                    }
                                });
                            break;
                        }
                }
            });
    }

    private static void LevelUpExBoardImpl(ExBoardModel.Param exboard, ExBoardInfoModel.Param info, System.Action onComplete)
    {
        // Prefers the set the player can afford now. If none is affordable, every Learnable skill
        // is offered instead, so the view still lists what comes next.
        var skills = GetLearnableSkills(info.skillTree);
        
        if (skills.Empty())
        {
            skills = info.skillTree;
            skills = skills.FindAll(skill => skill.learnStatus == (int)SkillTreeListModel.Skill.LearnStatusIndex.Learnable);
        }
        
        var unitEnhanceDetail = UI_Util.CreateUI<UI_UnitEnhanceDetail>(Singleton<OutGameManager>.I.Menu.transform, "SoulBoard/UI_UnitEnhanceDetail");
        unitEnhanceDetail.transform.SetLayerInChildren("SystemGUI");

        int totalCostCrystal;
        string totalEffectNames;
        // The totals come back through out parameters and are captured by the click handler below
        // for its confirmation text.
        unitEnhanceDetail.Setup(null, null, null, skills, null, out totalCostCrystal, out totalEffectNames);
        unitEnhanceDetail.BgCollider.gameObject.SetActive(true);
        unitEnhanceDetail.Bg.transform.SetLocalPositionY(unitEnhanceDetail.Bg.height / 2f);

        unitEnhanceDetail.m_Close = () =>
            {
                Singleton<SoundManager>.I.Play(SoundManager.SE.cancel);
                Object.Destroy(unitEnhanceDetail.gameObject);
                unitEnhanceDetail = null;
            };

        unitEnhanceDetail.m_OnClick = (type, d) =>
            {
                // Only Normal and Crystal lead to a request; Crystal also shows the crystal cost
                // and the current balance.
                if (type.In(UI_UnitEnhanceDetail.ResultType.Normal, UI_UnitEnhanceDetail.ResultType.Crystal))
                {
                    var message = type != UI_UnitEnhanceDetail.ResultType.Crystal
                        ? string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_GET_PARAM_QUESTION), totalEffectNames)
                        : string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SOULBOARD_OPEN_JEWEL_USE_QUESTION), totalEffectNames, totalCostCrystal, Singleton<GlobalDataManager>.I.m_Player.status.crystal);
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, sel =>
                        {
                            if (sel == Dialog.Result.No)
                            {
                                return;
                            }

                            // The learn request is sent inside this call's callback, so it runs
                            // after the favourite update.
                            Singleton<OutGameManager>.I.RequestCardUpdateFavorite(() =>
                                {
                                    var form = new ExBoardLearnSkillsSendParam();
                                    form.nos = new int[skills.Count];
                                    for (int i = 0; i < skills.Count; i++)
                                    {
                                        form.nos[i] = skills[i].no;
                                    }
                                    form.ufId = exboard.ufId;
                                    // The crystal flag and the current balance are sent together
                                    // with the skill numbers.
                                    form.useCrystalFlag = type != UI_UnitEnhanceDetail.ResultType.Crystal ? 0 : 1;
                                    form.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;

                                    UI_UnitEnhanceTree.RequestLearnExBoardSkill(form, null, 0, ret =>
                                        {
                                            // The detail view stays open when learning fails, and
                                            // onComplete runs only on success.
                                            if (ret) 
                                            {
                                                Object.Destroy(unitEnhanceDetail.gameObject);
                                                unitEnhanceDetail = null;
                                                Util.SafeInvoke(onComplete);
                                            }
                                        });
                                });
                        }, false);
                }
            };
    }

    /// <summary>
    /// Greedily picks Learnable skills, in ascending prevNo order, that the player can pay for all
    /// together. Soul and items are reserved as each skill is chosen. A skill counts only if it has
    /// no prerequisite (prevNo 0), or its prerequisite is learned or already chosen in this pass.
    /// Example: 100 soul with costs of 60 then 50: the first is taken, CR becomes 60, and the
    /// second needs 110, so it is skipped.
    /// </summary>
    private static List<SkillTreeListModel.Skill> GetLearnableSkills(List<SkillTreeListModel.Skill> skills)
    {
        List<SkillTreeListModel.Skill> result = new List<SkillTreeListModel.Skill>();
        List<ItemModel.Param> items = new List<ItemModel.Param>();

        // Starts the prerequisite pool from learned skills; chosen skills are added to it, so a
        // later skill can depend on them.
        var backup = skills.FindAll(c => c.learnStatus == (int)SkillTreeListModel.Skill.LearnStatusIndex.Learned);
        skills = skills.FindAll(c => c.learnStatus == (int)SkillTreeListModel.Skill.LearnStatusIndex.Learnable);
        skills.Sort((x, y) => x.prevNo - y.prevNo);

        var CC = 0;
        var CR = 0;
        var currentSoulNum = Singleton<GlobalDataManager>.I.m_Player.status.soul;
        for (int i = 0; i < skills.Count; i++)
        {
            var skill = skills[i];
            var cost = skill.learnCost;
            var learnable = currentSoulNum >= CR + cost.soul;
            for (int j = 0; learnable && j < cost.items.Count; j++)
            {
                var current = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(x => x.iId == cost.items[j].iId);
                var current1 = current == null ? 0 : current.num;
                var current2 = items.Find(x => x.iId == cost.items[j].iId);
                var current3 = current2 == null ? 0 : current2.num;
                // Held stock must cover this skill's need plus what earlier chosen skills have
                // already reserved.
                learnable = current1 >= cost.items[j].num + current3;
            }
            if (learnable)
            {
                var learnable1 = skill.prevNo == 0 || backup.Exists(x => x.no == skill.prevNo);
                if (learnable1)
                {
                    backup.Add(skill);
                    result.Add(skill);
                    // CC sums crystal costs and CR sums the soul already reserved.
                    CC += cost.crystalNum;
                    CR += cost.soul;
                    for (int j = 0; learnable && j < cost.items.Count; j++)
                    {
                        var current = items.Find(x => x.iId == cost.items[j].iId);
                        if (current != null)
                        {
                            current.num += cost.items[j].num;
                        }
                        else
                        {
                            // The first reservation of an item is stored as a clone, so later
                            // additions change only the tally and not the skill's cost data.
                            var newitem = new ItemModel.Param();
                            newitem.clone(cost.items[j]);
                            items.Add(newitem);
                        }
                    }
                }
            }
        }
        return result;
    }
}
