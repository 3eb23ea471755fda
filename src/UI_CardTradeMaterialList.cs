/*
 * Lets the player pick trade materials by dragging them from a paged stock grid into four material
 * slots. The grid lists the material items first and then the owned units. Open stores the data
 * and callback, UpdateStockItems fills the grid for the current page, and UpdateSelectItems
 * mirrors m_SelectMaterials into the slot widgets and enables OK only when the filled count equals
 * MaterialCount. SetSelectUnit, RemoveSelectUnit and ExchangeSelectUnit each edit
 * m_SelectMaterials and compact it with SortSelectUnit, and SetSelectUnit and ExchangeSelectUnit
 * then refresh the stock before the slots. Close passes the four-entry selection, or null on
 * cancel, to the Open callback and then clears the slots.
 */
using UnityEngine;
using Message;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UI_CardTradeMaterialList : UI_UnitSelectList
{
	/// <summary>
	/// Number of filled material slots required before OK is enabled; compared for exact equality
	/// in IsValidSelectUnits and shown by UpdateHeadLine.
	/// </summary>
	public int MaterialCount { get; set; }

	/// <summary>
	/// Callback given to Open; Close invokes it with the selection list on decide or with null on
	/// cancel.
	/// </summary>
	private Action<List<CardTradeMaterial>> m_OnSelected = null;

	/// <summary>
	/// Material items passed to Open; every page shows them in the first grid cells, and their
	/// count also shrinks UnitsPerPage.
	/// </summary>
	private List<ItemModel.Param> m_StockItems = null;

	private ItemModel.Param[] m_SelectItems = new ItemModel.Param[4];

	/// <summary>
	/// The four material slots, one per slot widget and drop target Empty0 to Empty3.
	/// SortSelectUnit keeps filled entries packed at the front, so nulls only trail.
	/// </summary>
	private CardTradeMaterial[] m_SelectMaterials = new CardTradeMaterial[4];

	// ラベル
	[SerializeField]
	UILabel m_LabelHeadLine;		            // 見出し
	[SerializeField]
	UILabel m_LabelHeadLineNum;	                // 使用素材数
	[SerializeField]
	UILabel m_LabelHeadLineMax;	                // 必要素材数

	/// <summary>
	/// 生成
	/// </summary>
	override protected void Awake()
	{
		// Builds a 5 by 3 stock grid. For i = 7, x = (7 % 5 - 2) * 135 = 0 and y = (7 / 5 - 1) *
		// -140 = 0, so the middle cell sits at the origin and columns run from -270 to 270.
		for (var i = 0; i < 15; i++)
		{
			var obj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_TradeListItem")) as GameObject;
			obj.transform.parent = m_StockUnitParent.transform;
			var x = (i % 5 - 2) * 135;
			var y = (i / 5 - 1) * -140;
			obj.transform.localPosition = new Vector3(x, y, -1);
			obj.transform.localScale = Vector3.one;
			var info = obj.GetComponent<UI_UnitListItem>();
			m_StockUnitListItems.Add(info);
		}

		// The sort list is created once here and kept hidden until it is opened.
		var sortListObj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_UnitSortList")) as GameObject;
		sortListObj.transform.parent = this.transform;
		sortListObj.transform.localScale = Vector3.one;
		sortListObj.transform.localPosition = Vector3.zero;
		m_UnitSortList = sortListObj.GetComponent<UI_UnitSortList>();
		m_UnitSortList.gameObject.SetActive(false);

		m_LabelSort.text = UI_UnitSelectList.SortTypeToMessage(SortType);

		// Gives each slot its own widget, placed at z = -1 under the slot, and records it at the
		// same index in m_SelectUnitListItems so that index i always pairs slot i with material i.
		foreach (var item in m_SlotUnits.Select((v, i) => new { v, i }))
		{

			string path = "UI/Prefabs/UI_UnitListItemMaterial";
			var obj = UnityEngine.Object.Instantiate(Resources.Load(path)) as GameObject;
			obj.transform.parent = m_SlotUnits[item.i].transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.back;
			var info = obj.GetComponent<UI_UnitListItem>();
			m_SelectUnitListItems[item.i] = info;
		}
	}

	/// <summary>
	/// ヘッドラインの更新
	/// </summary>
	private void UpdateHeadLine()
	{
		// Each label is optional and is only written when assigned; the count label reflects
		// filled slots, not the array length.
		if (m_LabelHeadLine != null)
		{
			m_LabelHeadLine.text = Singleton<MessageManager>.I.GetMessage(Common_msg.AGENCY_HUD_MAT);
		}
		if (m_LabelHeadLineNum != null)									// ラベルへの参照があるなら
		{
			m_LabelHeadLineNum.text = this.CountMaterials().ToString();                                // 使用素材数
		}
		if (m_LabelHeadLineMax != null)                                   // ラベルへの参照があるなら
		{
			this.m_LabelHeadLineMax.text = this.MaterialCount.ToString();	            // 必要素材数をセットする
		}
	}

	/// <summary>
	/// デッキ№をセット
	/// </summary>
	override protected void SetDeckNo(int deckNo)
	{
	}

	/// <summary>
	/// デッキを変更
	/// </summary>
	override protected void ChangeDeck(int deckNo)
	{
	}

	/// <summary>
	/// デッキ変更できるかどうか
	/// </summary>
	override protected bool CanChangeDeck(int deckNo)
	{
		return false;
	}

	/// <summary>
	/// 選択アイテムを更新
	/// </summary>
	override protected void UpdateSelectItems()
	{
		// Each slot gets one of three states. A card material shows the unit, an item material
		// shows the item, and an empty slot hides both the slot and its widget and shows the
		// matching placeholder. The placeholder index is bounds-checked because m_SelectEmptyItems
		// may hold fewer entries than there are slots.
		foreach (var item in m_SlotUnits.Select((v, i) => new { v, i }))
		{
			if (m_SelectMaterials[item.i] != null && m_SelectMaterials[item.i].type == CardTradeMaterial.TypeIndex.Card)
			{
				item.v.gameObject.SetActive(true);
				if (item.i < m_SelectEmptyItems.Count)
				{
					m_SelectEmptyItems[item.i].gameObject.SetActive(false);
				}
				var unit = m_SelectMaterials[item.i].Unit;
				var info = m_SelectUnitListItems[item.i];
				if (unit != null && m_SelectItems != null)
				{
					info.gameObject.SetActive(true);
					// The card branch re-binds the press, drag-out and release handlers on every
					// refresh, so a slot always acts on the material it currently shows.
					info.Open(unit, this.SelectItemShowType, false, false, false, false, false, false, null,QuestModel.Param.TrialNpcIconType.NORMAL,false,0);
					info.m_OnRelease = this.OnRelease;
					info.m_OnDragOut = this.OnDragOut;
					info.m_OnPress = this.OnPress;
				}
			}
			else if (m_SelectMaterials[item.i] != null && m_SelectMaterials[item.i].type == CardTradeMaterial.TypeIndex.Item)
			{
				item.v.gameObject.SetActive(true);
				if (item.i < m_SelectEmptyItems.Count)
				{
					m_SelectEmptyItems[item.i].gameObject.SetActive(false);
				}
				var unit = m_SelectMaterials[item.i].Item;
				var info = m_SelectUnitListItems[item.i];
				if (unit != null && m_SelectItems != null)
				{
					info.gameObject.SetActive(true);
					info.Open(unit, this.SelectItemShowType);
					info.m_OnRelease = this.OnRelease;
					info.m_OnDragOut = this.OnDragOut;
					info.m_OnPress = this.OnPress;
				}
			}
			else
			{
				item.v.gameObject.SetActive(false);

				if (item.i < m_SelectEmptyItems.Count)
				{
					m_SelectEmptyItems[item.i].gameObject.SetActive(true);
				}
				var info = m_SelectUnitListItems[item.i];
				if (null != info)
				{
					info.gameObject.SetActive(false);
				}
			}

		}

		this.UpdateHeadLine();       // ヘッドラインを更新する

		// OK is enabled only when the number of filled slots equals MaterialCount exactly. Too few
		// or too many both disable it.
		m_ButtonOK.collider.enabled = m_ButtonOK.isEnabled = this.IsValidSelectUnits();
	}

	/// <summary>
	/// ドラッグアンドドロップ後の処理
	/// </summary>
	override protected void OnDropItem(UI_UnitListItem item, GameObject target, RaycastHit hit)
	{
		// Drags that start from an object whose name contains UI_UnitListItem are ignored. The
		// slot widgets built in Awake come from a prefab whose name begins that way, so dragging
		// out of a slot never re-places it.
		if (null != m_StartDraggingObject && m_StartDraggingObject.name.Contains("UI_UnitListItem"))
		{
			return;
		}

		// Dropping on an empty placeholder targets that slot index. SetSelectUnit compacts the
		// array afterwards, so a drop on Empty3 while only slots 0 and 1 are filled ends up in
		// slot 2.
		if (target.name == "Empty0")
		{
			Error ret = SetSelectUnit(0, item);
			ShowErrorDialog(ret);
		}
		else if (target.name == "Empty1")
		{
			Error ret = SetSelectUnit(1, item);
			ShowErrorDialog(ret);
		}
		else if (target.name == "Empty2")
		{
			Error ret = SetSelectUnit(2, item);
			ShowErrorDialog(ret);
		}
		else if (target.name == "Empty3")
		{
			Error ret = SetSelectUnit(3, item);
			ShowErrorDialog(ret);
		}
		else if (target.name == "StockUnitWindow")
		{
		}
		else if (null != m_StartDraggingObject)
		{
			var select_item = from i in m_SelectUnitListItems where i.gameObject == target select i;

			var target_item = select_item.FirstOrDefault();

			if (target_item != null)
			{
				Error ret = this.ExchangeSelectUnit(item, target_item);
				this.ShowErrorDialog(ret);
			}
		}
	}

	/// <summary>
	/// 選択ユニットをソートする
	/// </summary>
	override protected void SortSelectUnit()
	{
		// Compacts the slots while keeping their order: [A, null, B, null] becomes [A, B, null,
		// null]. Removal relies on this so that the filled slots stay contiguous.
		var unit_saved = new List<CardTradeMaterial>();

		for (int i = 0; i < m_SelectMaterials.Length; i++)
		{
			if (m_SelectMaterials[i] != null)
			{
				unit_saved.Add(m_SelectMaterials[i]);
			}
			m_SelectMaterials[i] = null;
		}
		foreach (var item in unit_saved.Select((v, i) => new { v, i }))
		{
			m_SelectMaterials[item.i] = item.v;
			m_SelectMaterials[item.i].type = item.v.type;
		}


	}

	/// <summary>
	/// 選択ユニットをセットする
	/// </summary>
	override protected Error SetSelectUnit(int index, UI_UnitListItem item)
	{
		// 素材としてセットできなければ失敗
		Error ret = IsSelectableItem(item);
		// Validation runs before anything is written. On any error the slots, stock and sounds are
		// left unchanged and the error is returned for ShowErrorDialog.
		if (Error.None != ret)
		{
			return ret;
		}
		// すでにセット済みなら失敗
		if (IsSelectedUnitItem(item))
		{
			return Error.AlreadySelected;
		}

		// 選択アイテム
		if (item.Type == UI_UnitListItem.UnitType.Unit)
		{
			// The material stores the unit reference itself. Whatever was at index is overwritten,
			// and the unit's return voice plays only after its asynchronous load finishes.
			var data = new CardTradeMaterial();
			data.type = CardTradeMaterial.TypeIndex.Card;
			data.Item = null;
			data.Unit = item.m_Unit;

			m_SelectMaterials[index] = data;
			StartCoroutine(Singleton<SoundManager>.I.LoadAsyncVoice(item.m_Unit.Card.cardId, SoundManager.VoiceType.Return,
				(a) =>
				{
					Singleton<SoundManager>.I.PlayVoice(item.m_Unit.Card.cardId, SoundManager.VoiceType.Return);
				}));
		}
		else if (item.Type == UI_UnitListItem.UnitType.ItemAsUnit)
		{
			var data = new CardTradeMaterial();
			data.type = CardTradeMaterial.TypeIndex.Item;
			data.Item = item.m_Item;
			data.Unit = null;

			m_SelectMaterials[index] = data;
		}
		// The order matters: compact first, then redraw the stock (whose enable colours and item
		// counts read m_SelectMaterials), then redraw the slots from the compacted array.
		this.SortSelectUnit();         // 選択ユニットをソートする
		
		UpdateStockItems(false, 0, false);

		UpdateSelectItems();           // 選択アイテムを更新する


		Singleton<SoundManager>.I.Play(SoundManager.SE.set);


		if (m_OnSetSelectUnit != null)
			m_OnSetSelectUnit(item);


		return Error.None;
	}

	/// <summary>
	/// アイテムのストックの所持数を更新
	/// </summary>
	private void UpdateItemStockNum()
	{
		// For each item cell in the stock, counts the slots that hold that item id and stores the
		// count as the cell's deduction. If two slots hold the same item, its label is updated
		// with a deduction of 2.
		var list = m_StockUnitListItems.Where(x => x.Type == UI_UnitListItem.UnitType.ItemAsUnit);

		foreach (var item in list)
		{
			var itemId = item.m_Item.iId;
			int num = m_SelectMaterials.Count(mat => mat != null && mat.type == CardTradeMaterial.TypeIndex.Item && mat.Item.iId == itemId);

			item.ItemStockMinusNum = num;
			item.UpdateItemNumLabel();
		}

	}


	/// <summary>
	/// 選択ユニットをクリアする
	/// </summary>
	override protected void RemoveSelectUnit(UI_UnitListItem item, Action<bool> onComplete)
	{
		// 無効なアイテムならば失敗
		if (null == item)
		{
			if (onComplete != null)
			{
				onComplete(false);
			}
			return;
		}

		// Units are located by UeId and items by iId. FindIndex returns the first match, so when
		// an item fills several slots only one of them is freed.
		int index = -1;


		if (item.Type == UI_UnitListItem.UnitType.Unit)
		{
			index = Array.FindIndex(m_SelectMaterials, (mat) => mat != null && mat.type == CardTradeMaterial.TypeIndex.Card && mat.Unit.UeId == item.m_Unit.UeId);

		}
		else if (item.Type == UI_UnitListItem.UnitType.ItemAsUnit)
		{
			index = Array.FindIndex(m_SelectMaterials, (mat) => mat != null && mat.type == CardTradeMaterial.TypeIndex.Item && mat.Item.iId == item.m_Item.iId);
		}


		// When no slot matches, the callback receives false and no state changes.
		if (index < 0)
		{
			if (onComplete != null)
			{
				onComplete(false);
			}
			return;
		}

		// The slot is cleared, compacted and its item count refreshed immediately. The stock and
		// slot redraw waits for the removal animation in RemoveSelectUnitAction.
		m_SelectMaterials[index].type = CardTradeMaterial.TypeIndex.None;
		m_SelectMaterials[index] = null;

		this.SortSelectUnit();
		UpdateItemStockNum();

		StartCoroutine(RemoveSelectUnitAction(item, onComplete));
	}

	override protected IEnumerator RemoveSelectUnitAction(UI_UnitListItem item, Action<bool> onComplete)
	{
		// Waits 0.2 s only if the item actually started its change animation, then redraws and
		// reports success through onComplete.
		if (item.PlayChangUnitActing(0.2f))
		{
			yield return new WaitForSeconds(0.2f);
		}

		UpdateStockItems(false, 0, false);

		UpdateSelectItems();

		Singleton<SoundManager>.I.Play(SoundManager.SE.off);
		if (onComplete != null)
		{
			onComplete(true);
		}
	}

	/// <summary>
	/// Intentionally empty.
	/// </summary>
	protected void SortSelectItem()
	{
	}

	/// <summary>
	/// 選択ユニットを交換する
	/// </summary>
	override protected Error ExchangeSelectUnit(UI_UnitListItem src, UI_UnitListItem dst)
	{
		// 無効なアイテムならば失敗
		if (null == src || null == dst)
		{
			return Error.Unknown;
		}

		// 交換元が素材としてセットできなければ失敗
		Error ret = this.IsSelectableItem(src);
		if (Error.None != ret)
		{
			return ret;
		}
		// すでにセット済みなら失敗
		if (this.IsSelectedUnitItem(src))
		{
			return Error.AlreadySelected;
		}

		//交換
		int originalIndex = -1;

		if (src.Type == UI_UnitListItem.UnitType.Unit)
		{
			originalIndex = Array.FindIndex(m_SelectMaterials, (mat) => mat != null && mat.type == CardTradeMaterial.TypeIndex.Card && mat.Unit.UeId == src.m_Unit.UeId);
		}
		else if (src.Type == UI_UnitListItem.UnitType.ItemAsUnit)
		{
			originalIndex = Array.FindIndex(m_SelectMaterials, (mat) => mat != null && mat.type == CardTradeMaterial.TypeIndex.Item && mat.Item.iId == src.m_Item.iId);
		}


		int index = -1;
		if (dst.Type == UI_UnitListItem.UnitType.Unit)
		{
			index = Array.FindIndex(m_SelectMaterials, (mat) => mat != null && mat.type == CardTradeMaterial.TypeIndex.Card && mat.Unit.UeId == dst.m_Unit.UeId);
		}
		else if (dst.Type == UI_UnitListItem.UnitType.ItemAsUnit)
		{
			index = Array.FindIndex(m_SelectMaterials, (mat) => mat != null && mat.type == CardTradeMaterial.TypeIndex.Item && mat.Item.iId == dst.m_Item.iId);
		}


		if (index < 0)
		{
			return Error.Unknown;
		}

		// dst's old payload is saved before its slot is overwritten with src's payload. If src was
		// also in a slot, that slot receives the saved payload, which swaps the two.
		var tempType = m_SelectMaterials[index].type;
		var tempUnit = m_SelectMaterials[index].Unit;
		var tempItem = m_SelectMaterials[index].Item;

		var targetType = CardTradeMaterial.TypeIndex.None;

		if (src.Type == UI_UnitListItem.UnitType.Unit)
		{
			targetType = CardTradeMaterial.TypeIndex.Card;
		}
		if (src.Type == UI_UnitListItem.UnitType.ItemAsUnit)
		{
			targetType = CardTradeMaterial.TypeIndex.Item;
		}

		m_SelectMaterials[index].type = targetType;
		m_SelectMaterials[index].Unit = src.m_Unit;
		m_SelectMaterials[index].Item = src.m_Item;

		if (originalIndex >= 0)
		{
			// 元がセット済みならば元を差し替えする
			m_SelectMaterials[originalIndex].type = tempType;
			m_SelectMaterials[originalIndex].Unit = tempUnit;
			m_SelectMaterials[originalIndex].Item = tempItem;
		}

		// Redraws the stock and then the slots, the same order SetSelectUnit uses. The return
		// voice played below belongs to dst's unit.
		UpdateStockItems(false);
		UpdateSelectItems();


		if (dst.Type == UI_UnitListItem.UnitType.Unit && dst.m_Unit != null)
		{
			StartCoroutine(Singleton<SoundManager>.I.LoadAsyncVoice(dst.m_Unit.Card.cardId, SoundManager.VoiceType.Return,
				(a) =>
				{
					Singleton<SoundManager>.I.PlayVoice(dst.m_Unit.Card.cardId, SoundManager.VoiceType.Return);
				}));
		}


		Singleton<SoundManager>.I.Play(SoundManager.SE.set);

		return Error.None;
	}

	/// <summary>
	/// Cost is not checked in this list; the method always reports a valid cost.
	/// </summary>
	protected bool IsValidCost()
	{
		return true;
	}

	/// <summary>
	/// 選択済みのユニットかどうか
	/// </summary>
	override protected bool IsSelectedUnitItem(UI_UnitListItem item)
	{
		if (null == item)
		{
			return false;
		}

		for (int i = 0; i < m_SelectMaterials.Length; i++)
		{
			CardTradeMaterial info = m_SelectMaterials[i];
			if (info == null)
			{
				continue;
			}

			if (item.Type == UI_UnitListItem.UnitType.Unit &&
				info.type == CardTradeMaterial.TypeIndex.Card &&
				item.m_Unit.Card.cId == info.Unit.Card.cId)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// ユニットが素材として選択可能か
	/// </summary>
	override protected Error IsSelectableItem(UI_UnitListItem item)
	{
		// Units are checked in a fixed order: already selected, deck member, exploring, then trade
		// state. The first failing check decides the error shown.
		if (item.Type == UI_UnitListItem.UnitType.Unit)
		{
			// 選択済みのユニットならば不可
			if (IsSelectedUnitItem(item))
			{
				return Error.AlreadySelected;
			}
			// デッキメンバーならば不可
			if (item.m_Unit.Card.IsInDeckMember)
			{
				return Error.IsInDeckMember;
			}
			// 探索に出しているならば不可
			if (item.m_Unit.Card.IsInExplore)
			{
				return Error.IsInExplore;
			}

			// Deny maps to IsExclusive and Exchanged to IsExchanged. Allow and any other state are
			// selectable.
			switch (item.m_Unit.Card.GetTradeState())
			{
				case CardModel.Param.TradeState.Deny:
					// 使用禁止 or 使用済み
					return Error.IsExclusive;
				case CardModel.Param.TradeState.Exchanged:
					// クエスト進行中の専用カード
					return Error.IsExchanged;
				case CardModel.Param.TradeState.Allow:
				default:
					break;
			}
			return Error.None;


		}
		else if (item.Type == UI_UnitListItem.UnitType.ItemAsUnit)
		{
			//ストックが0の時に素材として選択不可

			if (item.ItemStockNum == 0)
			{
				return Error.StockShortage;
			}

			return Error.None;
		}

		// Types other than Unit and ItemAsUnit are never selectable.
		return Error.Unknown;
	}

	/// <summary>
	/// デッキが編集がされているかどうか
	/// </summary>
	private bool IsDeckChanged()
	{
		return false;
	}

	/// <summary>
	/// 開く
	/// </summary>
	public void Open(List<UnitModel.Param> units, List<ItemModel.Param> items, Action<List<CardTradeMaterial>> onClose)
	{
		// Clear runs first so the slots from a previous session never carry over into this one.
		Clear();

		// One CharacterInfo is created per material slot, each with its own empty parent object
		// under OutGameManager, named with the slot index.
		foreach (var item in m_SlotItems.Select((v, i) => new { v, i }))
		{
			var charInfo = new UI_UnitSelectList.CharacterInfo();

			//キャラクター親
			var parent = new GameObject();
			parent.transform.parent = Singleton<OutGameManager>.I.transform;
			parent.transform.localScale = Vector3.one;
			parent.transform.localPosition = Vector3.zero;
			parent.name = "CharacterParent" + item.i;
			charInfo.m_CharacterParent = parent;
			//リストに追加
			m_CharacterInfos.Add(charInfo);
		}


		// EnableOverAll(true) here is paired with EnableOverAll(false) at the end of OpenImp,
		// after the 0.5 s slide-in.
		this.EnableOverAll(true);

		Gesture.onDraggingE += OnDragging;
		Gesture.onTouchDownE += OnTouchDown;
		Gesture.onTouchUpE += OnTouchUp;

		m_OnSelected = onClose;
		m_StockItems = items;
		m_StockUnits = units;

		// Passive skills are set up with the extra skill check off before the first
		// UpdateStockItems draws the units.
		foreach (var unit in m_StockUnits)
		{
			unit.SetupPassiveSkill(isExSkillActiveCheck: false);
		}
		

		// Both page fields are reset so the first draw slides in from the right.
		m_Page = 0;
		m_PrevPage = 0;


		foreach (var item in m_StockUnitListItems)
		{
			item.gameObject.SetActive(false);
		}

		// Draws the grid with a 0.5 s delay on top of each cell's stagger, then fills the slots,
		// then starts the slide-in coroutine.
		UpdateStockItems(true, 0.5f);

		UpdateSelectItems();

		StartCoroutine(OpenImp());
	}


	// 素材アイテムが先頭の枠を使うので、1ページのユニット数はその分減る
	private int UnitsPerPage { get { return Math.Max(1, UnitNumParPage - m_StockItems.Count); } }

	// 次のページを開く
	protected override void Open(int page)
	{
		// Rejects pages outside range. With 23 units and 10 per page, (23 - 1) / 10 = 2, so pages
		// 0 to 2 are allowed. With 0 units, (-1) / 10 truncates to 0, so page 0 still opens.
		if (page < 0 || ((CountDisplayUnits() - 1) / UnitsPerPage) < page)
		{
			return;
		}

		Singleton<SoundManager>.I.Play(SoundManager.SE.off);
		// m_PrevPage holds the old page while UpdateStockItems chooses the slide direction, and is
		// then set equal to m_Page.
		m_PrevPage = m_Page;
		m_Page = page;

		foreach (var item in m_StockUnitListItems)
		{
			item.gameObject.SetActive(false);
		}
		UpdateStockItems(true);
		UpdateSelectItems();

		m_PrevPage = m_Page;

		if (m_OnOpenPage != null)
		{
			m_OnOpenPage();
		}
	}

	/// <summary>
	/// 開く
	/// </summary>
	protected override IEnumerator OpenImp()
	{
		// ストックをスライドさせる
		m_UnitsStock.transform.localPosition = new Vector3(0f, -1280f);
		iTween.MoveTo(m_UnitsStock, iTween.Hash("y", 0f, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart));

		// 素材をスライドさせる
		for (int i = 0; i < m_SlotItems.Count; i++)
		{
			m_SlotItems[i].transform.localPosition = new Vector3(0f, 1280f);
			iTween.MoveTo(m_SlotItems[i], iTween.Hash("y", 0f, "islocal", true, "time", 0.5f, "delay", i * 0.1f, "easetype", iTween.EaseType.easeInOutQuart));
		}

		// 時間待ち
		yield return new WaitForSeconds(0.5f);

		// もう一度ボタンを有効にする
		this.EnableOverAll(false);

	}

	/// <summary>
	/// ストックを更新する
	/// </summary>
	/// <param name="bChange">ストックの表示を変更する（変更が発生する可能性があるときは強制）</param>
	override protected void UpdateStockItems(bool bChange, float delay = 0.0f, bool isShowMainDeckIcn = false)
	{
		// Maps the saved sort type to a key function. Any type not listed falls back to UcId, the
		// same key as Date.
		Func<ConfigModel.Param.SortTypeCharacter, Func<UnitModel.Param, int>> f = (s) =>
		{
			switch (s)
			{
				case ConfigModel.Param.SortTypeCharacter.Date:
					// IDで降順にソートすると、カード作成された日時でソート出来るので（サーバサイドでIDを付与している）、
					// このまま続けます
					return (u) => (int)u.UcId;
				case ConfigModel.Param.SortTypeCharacter.Level:
					return (u) => u.Level;
				case ConfigModel.Param.SortTypeCharacter.HP:
					return (u) => u.SkilledHP;
				case ConfigModel.Param.SortTypeCharacter.SP:
					return (u) => u.SkilledSP;
				case ConfigModel.Param.SortTypeCharacter.ATK:
					return (u) => u.SkilledAtk;
				case ConfigModel.Param.SortTypeCharacter.DEF:
					return (u) => u.SkilledDef;
				case ConfigModel.Param.SortTypeCharacter.HIT:
					return (u) => u.SkilledHit;
				case ConfigModel.Param.SortTypeCharacter.Cost:
					return (u) => u.Card.cost;
				case ConfigModel.Param.SortTypeCharacter.Total:
					return (u) => u.SkilledTotalParam;
				case ConfigModel.Param.SortTypeCharacter.Rare:
					return (u) => u.Card.rar;
				case ConfigModel.Param.SortTypeCharacter.Exceed:
					return (u) => (int)u.Card.exceedCnt;
				case ConfigModel.Param.SortTypeCharacter.Love:
					return (u) => (int)u.Card.love;
				case ConfigModel.Param.SortTypeCharacter.Style:
					return (u) => (int)u.Card.WeaponType;
				case ConfigModel.Param.SortTypeCharacter.Tribe:
					return (u) => u.Card.tribeType1;
			}

			return (u) => ((int)u.UcId);
		};

		var sortFunc = f(this.SortType);
		// Units are filtered first and then ordered, ascending or descending by the saved order.
		var order = this.SortOrder == ConfigModel.Param.SortOrder.Asc
			? (IOrderedEnumerable<UnitModel.Param>)(m_StockUnits.Where(u => this.FilterUnit(u)).OrderBy(u => sortFunc(u)))
			: (IOrderedEnumerable<UnitModel.Param>)(m_StockUnits.Where(u => this.FilterUnit(u)).OrderByDescending(u => sortFunc(u)));

		var perPage = UnitsPerPage;
		// Takes one page of sorted units. With 12 per page, page 1 takes units 12 to 23 of the
		// sorted list.
		var unit_params = order.Skip(this.m_Page * perPage).Take(perPage).ToList();

		var item_params = new List<ItemModel.Param>();
		item_params.AddRange(m_StockItems);

		// Cells fill in order: the material items take the first cells on every page and this
		// page's units follow. Any cells left over are hidden.
		foreach (var item in this.m_StockUnitListItems.Select((v, i) => new { v, i }))
		{
			var total = item_params.Count + unit_params.Count;
			if (item.i < total)
			{
				if (item.i < item_params.Count)
				{
					var pm = item_params[item.i];
					item.v.gameObject.SetActive(true);
					item.v.Open(pm, StockItemShowType);
					item.v.m_OnRelease = this.OnRelease;
					item.v.m_OnDragOut = this.OnDragOut;
					item.v.m_OnPress = this.OnPress;
					item.v.m_OnLongPress = this.OnLongPress;
					// Unselectable entries remain visible but are recoloured according to
					// IsSelectableItem.
					item.v.SetColorEnable(IsSelectableItem(item.v) == Error.None);
				}
				else
				{
					var index = item.i - item_params.Count;

					var pm = unit_params[index];
					item.v.gameObject.SetActive(true);
					item.v.Open(pm, this.StockItemShowType, doExSkillActiveCheck: true, activeUnitDic: this.m_SelectUnits);
					item.v.m_OnRelease = this.OnRelease;
					item.v.m_OnDragOut = this.OnDragOut;
					item.v.m_OnPress = this.OnPress;
					item.v.m_OnLongPress = this.OnLongPress;
					item.v.SetColorEnable(IsSelectableItem(item.v) == Error.None);
				}

				// Only redraws that change content animate. Moving forward or staying on the page
				// slides cells in from x = 960 with a delay that grows by 0.1 s per column; moving
				// back comes from -960 with the stagger reversed, so column 4 waits only 0.1 s
				// extra.
				if (bChange)
				{
					// Named tweens are stopped first so that a fast page turn does not leave two
					// slides running on the same cell.
					iTween.StopByName(item.v.m_Root, "UnitItem");
					var x = item.i % 5;
					if (m_PrevPage <= m_Page)
					{
						item.v.m_Root.transform.localPosition = new Vector3(960.0f, 0.0f);
						iTween.MoveTo(item.v.m_Root, iTween.Hash("name", "UnitItem", "x", 0.0f, "islocal", true, "time", 0.5f, "delay", 0.01f + delay + x * 0.1f));
					}
					else
					{
						item.v.m_Root.transform.localPosition = new Vector3(-960.0f, 0.0f);
						iTween.MoveTo(item.v.m_Root, iTween.Hash("name", "UnitItem", "x", 0.0f, "islocal", true, "time", 0.5f, "delay", 0.01f + delay + (5 - x) * 0.1f));
					}
				}
			}
			else
			{
				item.v.gameObject.SetActive(false);
			}
		}

		// The page label is the one-based page out of the total. With 23 units and 10 per page on
		// page 0 it reads 1/3; with 0 units it reads 1/1.
		m_LabelPage.text = string.Format("{0}/{1}", (m_Page + 1), ((this.CountDisplayUnits() - 1) / perPage + 1));
		m_LabelUnitNum.text = string.Format("{0}", m_StockUnits.Count);

		this.UpdateHeadLine();

		m_ButtonOK.collider.enabled = m_ButtonOK.isEnabled = IsValidSelectUnits();

		// The arrows appear only when a neighbouring page exists. The right arrow shows while more
		// units remain beyond this page, and each arrow loops a 10-unit nudge every 2 s.
		if (m_Page > 0)
		{
			m_ButtonArrowL.gameObject.SetActive(true);
			Vector3[] path = new Vector3[2];
			path[0] = new Vector3(10.0f, 0.0f);
			path[1] = new Vector3(0.0f, 0.0f);
			iTween.MoveTo(m_ButtonArrowL.gameObject, iTween.Hash("path", path, "islocal", true, "time", 2.0f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
		}
		else
		{
			m_ButtonArrowL.gameObject.SetActive(false);
		}

		if (this.CountDisplayUnits() > (m_Page + 1) * perPage)
		{
			m_ButtonArrowR.gameObject.SetActive(true);
			Vector3[] path = new Vector3[2];
			path[0] = new Vector3(-10.0f, 0.0f);
			path[1] = new Vector3(0.0f, 0.0f);
			iTween.MoveTo(m_ButtonArrowR.gameObject, iTween.Hash("path", path, "islocal", true, "time", 2.0f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
		}
		else
		{
			m_ButtonArrowR.gameObject.SetActive(false);
		}

		if (m_LabelNoUnits != null)
		{
			m_LabelNoUnits.gameObject.SetActive(CountDisplayUnits() == 0);
		}


		// Runs after the cells are reopened so their item labels show the deductions for the
		// current selection.
		this.UpdateItemStockNum();
	}

	/// <summary>
	/// 選択素材数を取得
	/// </summary>
	private int CountMaterials()
	{
		// Counts only slots whose payload matches their type: a card slot with a null unit or an
		// item slot with a null item is not counted.
		int num = m_SelectMaterials.Count(mat => mat != null && ((mat.type == CardTradeMaterial.TypeIndex.Card && mat.Unit != null) || (mat.type == CardTradeMaterial.TypeIndex.Item && mat.Item != null)));


		return num;
	}


	/// <summary>
	/// 選択ユニットが有効かどうか.
	/// </summary>
	override protected bool IsValidSelectUnits()
	{
		int num = this.CountMaterials();
		// Requires an exact match, so selecting fewer or more than MaterialCount keeps OK
		// disabled.
		return num == this.MaterialCount;
	}

	/// <summary>
	/// 選択ユニットが空かどうか.
	/// </summary>
	override protected bool IsEmptySelectUnits()
	{
		return this.CountMaterials() == 0;
	}

	/// <summary>
	/// キャンセル
	/// </summary>
	public void OnCancelEvent()
	{
		Close(false);

	}

	/// <summary>
	/// クリア
	/// </summary>
	public override void Clear()
	{
		// Calls the base Clear first, then empties all four material slots.
		base.Clear();

		for (int i = 0; i < m_SelectMaterials.Length; i++)
		{
			m_SelectMaterials[i] = null;
		}
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	override public void Close(bool isDecide)
	{
		// The sort list is force-closed before the callback so that it never stays open past this
		// list.
		this.CloseSortListForce();

		if (isDecide)
		{
			if (m_OnSelected != null)
			{
				// The list passed on decide always has four entries, with the filled materials
				// first and any nulls trailing after compaction.
				var selected = m_SelectMaterials.ToList();
				m_OnSelected(selected);
			}
		}
		else
		{
			if (m_OnSelected != null)
			{
				m_OnSelected(null);
			}
		}

		// Hides every stock cell and then clears the selection, so the next Open starts from empty
		// slots.
		foreach (var item in m_StockUnitListItems)
		{
			item.gameObject.SetActive(false);
		}

		Clear();
	}

	public override void OnButtonEvent(string message)
	{
		// Only the cancel button is handled here; every other message goes to the base class.
		switch (message)
		{
			// キャンセル
			case "Button Cancel":
				OnCancelEvent();
				break;
			default:
				base.OnButtonEvent(message);
				break;
		}
	}

	// 画面内にある各ユニットのアイテムをタップした時呼ばれます
	protected override void OnClickItem(UI_UnitListItem item)
	{
	}

	/// <summary>
	/// The sort type, order and filters are read from and written to the common save data fields
	/// named unitEdit, so a change made here stays there after this list closes.
	/// </summary>
	protected override ConfigModel.Param.SortTypeCharacter SortType
	{
		get
		{
			return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditType;
		}
		set
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditType = value;
		}
	}

	protected override ConfigModel.Param.SortOrder SortOrder
	{
		get
		{
			return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditOrder;
		}
		set
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditOrder = value;
		}
	}

	protected override List<ConfigModel.Param.FilterTypeCharacter> FilterTypes
	{
		get
		{
			return Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.unitEditFilterTypes;
		}
		set
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.unitEditFilterTypes = value;
		}
	}

	/// <summary>
	/// Slot widgets always show every parameter.
	/// </summary>
	protected override UI_UnitListItem.ParamShowType SelectItemShowType
	{
		get
		{
			return UI_UnitListItem.ParamShowType.ALL;
		}
	}

}
