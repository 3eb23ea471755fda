/*
 * Runs a single-slot unit picker for a card trade prize on top of the generic unit selection list.
 * Open fills the headline, builds a character parent per slot item, subscribes gesture handlers,
 * loads the candidate units into the stock and starts the opening coroutine. Tapping or dropping a
 * stock item places it in slot 0 through SetSelectUnit, which refreshes the stock, the slot and
 * the standing character. Close hands slot 0 to the callback given to Open, or null on cancel, and
 * then clears the selection. Deck switching is disabled by empty overrides, and sort and filter
 * settings are read from and written to common save data.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UI_CardTradePrizeList : UI_UnitSelectList
{
    /// <summary>
    /// Set by Open; Close calls it with the chosen unit or with null.
    /// </summary>
    private System.Action<UnitModel.Param> m_OnSelected = null;

    /// <summary>交換賞ラベル</summary>
    [SerializeField]
    private UILabel m_LabelHeadLine;

    /// <summary>
    /// Substituted as {0} into TradeDescription when Open builds the headline.
    /// </summary>
    public int TradeMaterialCount { get; set; }

    /// <summary>交換賞説明分</summary>
    public string TradeDescription{ get; set; }

    /// <summary>
    /// Invoked by the description button; if it is left unset, that button does nothing.
    /// </summary>
    public System.Action m_OnClickDescription;

    /// <summary>
    /// 初期化
    /// </summary>
    protected override void Awake()
    {
        //ロード
        base.Awake();
       
        //編成スロットにキャラボタンをセットする
        foreach (var t in m_SlotUnits.Select((v, i) => new { v, i }))
        {
            string PrefabPass = "UI/Prefabs/UI_UnitListItemTradePrize";

            // Each slot gets its own prize item instance, parented under the slot at unit scale
            // and moved one unit back on z. It is stored at the same index in
            // m_SelectUnitListItems so UpdateSelectItems can find it.
            var o = Instantiate(Resources.Load(PrefabPass)) as GameObject;
            o.transform.parent = m_SlotUnits[t.i].transform;
            o.transform.localScale = Vector3.one;
            o.transform.localPosition = Vector3.back;
            var item = o.GetComponent<UI_UnitListItem>();

            // 編成キャラセット
            m_SelectUnitListItems[t.i] = item;
        }
        // The sort button is hidden here when it exists.
        if(m_ButtonSort != null){
            m_ButtonSort.gameObject.SetActive (false);
        }
    }

    /// <summary>
    /// This screen has no decks, so deck number and deck change requests are ignored.
    /// </summary>
    protected override void SetDeckNo(int deckNo)
    {
    }

    protected override void ChangeDeck(int deckNo)
    {
    }

    /// <summary>
    /// リストにある選択したキャラアイテムをセットする
    /// </summary>
    protected override void UpdateSelectItems()
    {
        // An empty slot hides its slot object and list item and shows the matching empty
        // placeholder when one exists. A filled slot opens its list item with the unit and rewires
        // the release, drag-out and press handlers on every refresh.
        foreach (var t in m_SlotUnits.Select((v, i) => new { v, i }))
        {
            if (m_SelectUnits[t.i] == null)
            {
                t.v.gameObject.SetActive(false);
                if (t.i < m_SelectEmptyItems.Count)
                {
                    m_SelectEmptyItems[t.i].gameObject.SetActive(true);
                }
                UI_UnitListItem item = m_SelectUnitListItems[t.i];
                if (null != item)
                {
                    item.gameObject.SetActive(false);
                }
            }
            else
            {
                t.v.gameObject.SetActive(true);
                if (t.i < m_SelectEmptyItems.Count)
                {
                    m_SelectEmptyItems[t.i].gameObject.SetActive(false);
                }
                //パーティ下のボタンの表示を更新
                UnitModel.Param unit               = m_SelectUnits[t.i];
                UI_UnitListItem         item       = m_SelectUnitListItems[t.i];
                item.gameObject.SetActive(true);
                item.Open(unit, this.SelectItemShowType);
                item.m_OnRelease = OnRelease;
                item.m_OnDragOut = OnDragOut;
                item.m_OnPress   = OnPress;
            }
        }

        //ボタンの有効無効を制御
        var button = m_ButtonOK;
        {
            // Only slot 0 matters here: OK becomes usable, through both its collider and its
            // button state, only once a unit is chosen.
            var enabled       = m_SelectUnits[0] != null;
            m_ButtonOK.collider.enabled = enabled;
            button.isEnabled  = enabled;
        }
    }

    /// <summary>
    /// アイテムをドロップしたイベント
    /// </summary>
    protected override void OnDropItem(UI_UnitListItem item, GameObject target, RaycastHit hit)
    {
        // ストック内のアイテムをドロップした場合は無視する
        if (null != m_StartDraggingObject && m_StartDraggingObject.name.Contains("UI_UnitListItem"))
        {
            // The check is a substring match, so an object whose name comes from the prize prefab
            // also matches and ends the drop here.
            return;
        }

        // Dropping on the empty placeholder or on the filled prize item both put the unit in slot
        // 0; drops on any other target are ignored.
        if (target.name == "Empty0")
        {
            var error = this.SetSelectUnit(0, item);
            this.ShowErrorDialog(error);
        }

        else if(target.name.Contains("UI_UnitListItemTradePrize"))
        {
            var error = this.SetSelectUnit(0, item);
            this.ShowErrorDialog(error);
        }
    }

    /// <summary>
    /// 選択ユニットを設定する
    /// </summary>
    protected override UI_UnitSelectList.Error SetSelectUnit(int index, UI_UnitListItem item)
    {
        // 設定可能なアイテムかチェック
        var error = this.IsSelectableItem(item);
        // Validation runs before any state changes, so a rejected item leaves the slot, the stock
        // and the model untouched.
        if (error != UI_UnitSelectList.Error.None)
        {
            return error;
        }

        if (IsSelectedUnitItem(item))
        {
            return UI_UnitSelectList.Error.AlreadySelected;
        }

        // The new unit replaces whatever slot 0 held. The stock is then refreshed without
        // animation, then the slot view.
        m_SelectUnits[index] = item.m_Unit;
        this.SortSelectUnit();
        this.UpdateStockItems(false, 0, false);
        this.UpdateSelectItems();

        // The appear voice is loaded and played inside the callback handed to UpdateCharacter,
        // with playback starting once the load finishes. The set sound is started right after that
        // call.
        this.UpdateCharacter(() =>
        {
            StartCoroutine(
                Singleton<SoundManager>.I.LoadAsyncVoice(
                    item.m_Unit.Card.cardId,
                    SoundManager.VoiceType.Appear,
                    a => Singleton<SoundManager>.I.PlayVoice(
                        item.m_Unit.Card.cardId, SoundManager.VoiceType.Appear)));
        });

        Singleton<SoundManager>.I.Play(SoundManager.SE.set);

        // コールバック設定
        if (this.m_OnSetSelectUnit != null)
        {
            this.m_OnSetSelectUnit(item);
        }

        return UI_UnitSelectList.Error.None;
    }

    /// <summary>
    /// コストがオーバーしていないかチェックする
    /// </summary>
    protected bool IsValidCost()
    {
        return true;
    }

    /// <summary>
    /// キャラクターモデルを立たせる座標を取得する
    /// </summary>
    public override Vector3 GetDeckCharaPos(int index)
    {
        // Every index gets the same fixed position.
        return new Vector3(-3.5f, 3.5f, -18f);
    }

    /// <summary>
    /// 指定アイテムがユニットスロットに設定してあるかどうか
    /// </summary>
    protected override bool IsSelectedUnitItem(UI_UnitListItem item)
    {
        // A null item and an empty slot 0 both count as not selected; otherwise items whose cards
        // share a cId with slot 0 count as already selected.
        if (null == item)
        {
            return false;
        }

        // 汎用パーティ
        if (m_SelectUnits[0] == null)
        {
            return false;
        }
        return m_SelectUnits[0].Card.cId == item.m_Unit.Card.cId;
    }

    /// <summary>
    /// 選択可能かチェックする
    /// </summary>
    protected override UI_UnitSelectList.Error IsSelectableItem(UI_UnitListItem item)
    {
        UnitModel.Param unit = item.m_Unit;

        // AlreadyJoined is checked first, so a card that is both joined and selected reports
        // AlreadyJoined.
        if (unit.Card.HasAlreadyJoined)
        {
            return UI_UnitSelectList.Error.AlreadyJoined;
        }

        if (IsSelectedUnitItem(item))
        {
            return UI_UnitSelectList.Error.AlreadySelected;
        }

        return UI_UnitSelectList.Error.None;
    }

    /// <summary>
    /// 出撃時のデッキから変更があるかチェックする
    /// </summary>
    private bool IsDeckChanged()
    {
        return false;
    }

    /// <summary>
    /// 編成UIを開く
    /// </summary>
    /// <param name="units">候補のユニット</param>
    /// <param name="onClose">編成UIが閉じたときに実行するコールバック</param>
    public void Open(List<UnitModel.Param> units, Action<UnitModel.Param> onClose)
    {
        this.m_OnSelected = onClose;
        if (m_LabelHeadLine != null)
        {
            // TradeDescription is a format string that takes TradeMaterialCount as {0}: "Use {0}
            // cards" with a count of 3 shows "Use 3 cards". Null or empty text clears the label.
            var text = !string.IsNullOrEmpty(this.TradeDescription) ? 
                string.Format(this.TradeDescription,this.TradeMaterialCount)  :
                string.Empty;
            m_LabelHeadLine.text = text;
        }

        // Clear runs first, so the slot starts empty even when the list is reopened.
        this.Clear();

        // キャラクタオブジェクト生成
        foreach (var item in m_SlotItems.Select((v, i) => new { v, i }))
        {
            // Each slot item gets one parent object, placed under OutGameManager and named
            // CharacterParent plus its index, to hold that slot's standing model.
            var info = new CharacterInfo();
            var parent = new GameObject();
            parent.transform.parent        = Singleton<OutGameManager>.I.transform;
            parent.transform.localScale    = Vector3.one;
            parent.transform.localPosition = Vector3.zero;
            parent.name                    = "CharacterParent" + item.i;
            info.m_CharacterParent         = parent;
            m_CharacterInfos.Add(info);
        }

        this.EnableOverAll(true);

        // ジェスチャー登録
        Gesture.onDraggingE += OnDragging;
        Gesture.onTouchDownE += OnTouchDown;
        Gesture.onTouchUpE += OnTouchUp;

        // The given list becomes the stock directly, and each unit's passive skills are set up
        // with false before display.
        m_StockUnits = units;
        // スキル有効無効の設定
        foreach (var unit in m_StockUnits)
        {
            unit.SetupPassiveSkill(false);
        }

        // ページリセット
        m_Page = 0;
        m_PrevPage = 0;
        // Paging restarts at page 0, and every stock item is hidden before UpdateStockItems
        // rebuilds the stock.
        foreach (var item in m_StockUnitListItems)
        {
            item.gameObject.SetActive(false);
        }

        // ストックを設定
        this.UpdateStockItems(true, 0.5f);

        // 編成キャラ更新
        this.UpdateSelectItems();

        // 立ちモデルの座標を初期化
        foreach (var info in m_CharacterInfos)
        {
            // Every character parent is reset to CharacterInfo.PosDeckIn before OpenImp starts.
            info.m_CharacterParent.transform.localPosition = CharacterInfo.PosDeckIn;
        }

        StartCoroutine(OpenImp());
    }

    /// <summary>
    /// キャンセルイベント
    /// </summary>
    public void OnCancelEvent()
    {
        this.Close(false);
    }

    /// <summary>
    /// 編成状態を破棄する
    /// </summary>
    public override void Clear()
    {
        base.Clear();
        for (int i = 0; i < m_SelectUnits.Length; ++i)
        {
            this.m_SelectUnits[i] = null;
        }
    }

    /// <summary>
    /// 編成UIを閉じる
    /// </summary>
    /// <param name="isDecide">True: 決定で閉じる / False: キャンセルで閉じる</param>
    public override void Close(bool isDecide)
    {
        // The sort list is force-closed before the callback runs.
        this.CloseSortListForce();

        if (isDecide)
        {
            // Deciding reports slot 0, which may still be null; cancelling always reports null.
            if (this.m_OnSelected != null)
            {
                this.m_OnSelected(this.m_SelectUnits[0]);
            }
        }
        else
        {
            if (this.m_OnSelected != null)
            {
                this.m_OnSelected(null);
            }
        }

        this.m_SelectUnits.ToList().Clear();
        // Stock items are hidden and Clear empties the slots, which leaves the list ready for the
        // next Open.
        foreach (var item in m_StockUnitListItems)
        {
            item.gameObject.SetActive(false);
        }
        this.Clear();
    }

    private void OpenDescription()
    {
        if (this.m_OnClickDescription != null)
        {
            this.m_OnClickDescription();
        }
    }

    /// <summary>
    /// ボタンイベントを発生させる
    /// </summary>
    public override void OnButtonEvent(string message)
    {
        // Only cancel and description are handled here; every other message goes to the base list.
        switch (message)
        {
            case "Button Cancel":
                this.OnCancelEvent();
                break;
            case "Button Description":
                OpenDescription();
                break;
            default:
                base.OnButtonEvent(message);
                break;
        }
    }

    /// <summary>
    /// アイテム決定イベント
    /// </summary>
    protected override void OnClickItem(UI_UnitListItem item)
    {
        // 編成キャラに追加
        var error = this.SetSelectUnit(0, item);
        // A tap always targets slot 0 and replaces any other unit already there. The resulting
        // error, None included, is passed to ShowErrorDialog.
        this.ShowErrorDialog(error);
    }

    /// <summary>
    /// ストックのアイテム表示設定
    /// </summary>
    protected override UI_UnitListItem.ParamShowType StockItemShowType
    {
        get { return UI_UnitListItem.ParamShowType.None; }
    }

    /// <summary>
    /// キャラソートタイプ
    /// </summary>
    protected override ConfigModel.Param.SortTypeCharacter SortType
    {
        // Sort type, sort order and filters are stored in common save data under the unitEdit
        // fields, so changes made here are kept there.
        get { return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditType; }
        set { Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditType = value; }
    }

    /// <summary>
    /// キャラソートオーダー
    /// </summary>
    protected override ConfigModel.Param.SortOrder SortOrder
    {
        get { return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditOrder; }
        set { Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditOrder = value; }
    }

    /// <summary>
    /// キャラフィルタータイプ
    /// </summary>
    protected override List<ConfigModel.Param.FilterTypeCharacter> FilterTypes
    {
        get { return Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.unitEditFilterTypes; }
        set { Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.unitEditFilterTypes = value; }
    }

    /// <summary>
    /// 選択済みアイテムの表示設定
    /// </summary>
    protected override UI_UnitListItem.ParamShowType SelectItemShowType
    {
        // Selected items show every parameter, while stock items, per StockItemShowType, show
        // none.
        get { return UI_UnitListItem.ParamShowType.ALL; }
    }
}
