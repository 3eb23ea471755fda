/*
 * Dialog that lists revival gachas in a character tab and a weapon tab. Open plays the open tween,
 * stores the data and close callback, shows only tabs that have at least one gacha of that type,
 * and builds the chosen tab. Each tab switch destroys every entry tracked in m_objects, stacks new
 * banners downward from zero, adds the description below them, and resets the scroll position.
 * Picking a banner or pressing close plays the close tween. After the tween's duration the dialog
 * reports the current tab and the picked gacha (null when closed) and destroys itself.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 復刻Gacha一覧ダイアログ
/// </summary>
public class UI_GachaRevivalListDialog : MonoBehaviour
{
    protected UITweener m_tweenOpen;
    protected UITweener m_tweenClose;

    protected AssetsModel m_assets;

    [SerializeField]
    UIScrollView m_scrollView;

    [SerializeField]
    Transform m_itemRoot;

    // 個別ガチャのボタンを並べる
    readonly List<GameObject> m_objects = new List<GameObject>();

    // ガチャタブ
    [SerializeField]
    protected UI_GachaTab m_gachaTab;

    // チケット一覧ボタン
    [SerializeField]
    GameObject m_ticketListButton;

    // 通常バナー(大)
    protected static readonly float GACHA_BANNER_OFFSET_Y = 12.0f;

    GachaRevivalModel m_info;

    System.Action<UI_GachaTab.TabState, GachaRevivalGachaModel> m_onClose;

    private GachaRevivalGachaModel m_selectedItem;

    UI_GachaTab.TabState m_tabState;

    protected void Awake()
    {
        // Relies on child order: the first tweener found is the open tween and the second is the
        // close tween; fewer than two throws.
        var obj = gameObject.GetComponentsInChildren<UITweener>();
        m_tweenOpen = obj[0];
        m_tweenClose = obj[1];
    }

    /// <summary>
    /// 復刻ガチャの情報を与え、タブを表示する
    /// </summary>
    public void Open(GachaRevivalModel info, UI_GachaTab.TabState initialTab, AssetsModel asset, System.Action<UI_GachaTab.TabState, GachaRevivalGachaModel> onClose)
    {
        m_tweenOpen.enabled = true;
        m_tweenOpen.ResetToBeginning();
        m_tweenOpen.PlayForward();

        m_assets = asset;
        m_info = info;
        m_onClose = onClose;

        UI_GachaTab.TabFlag flags = 0;
        if (m_info.gachaList.Exists(m => m.Type == GachaRevivalGachaModel.GachaType.Chara))
        {
            flags |= UI_GachaTab.TabFlag.Chara;
        }
        if (m_info.gachaList.Exists(m => m.Type == GachaRevivalGachaModel.GachaType.Weapon))
        {
            flags |= UI_GachaTab.TabFlag.Weapon;
        }

        m_gachaTab.SetVisibleTab(flags);

        m_tabState = initialTab;
        // A requested tab with no gachas falls back to the tab's default.
        if (!m_gachaTab.IsVisible(m_tabState))
        {
            m_tabState = m_gachaTab.GetDefaultTab();
        }

        // Every state other than Chara builds the weapon list.
        if (m_tabState == UI_GachaTab.TabState.Chara)
        {
            ShowCharaGacha();
        }
        else
        {
            ShowWeaponGacha();
        }

        // The ticket list button is shown when any gacha of either type has tickets.
        var hasTicket = info.gachaList.Any(gacha => gacha.ticketIds.Length > 0);
        this.EnableTicketListButton(hasTicket);
    }

    /// <summary>
    /// ガチャチケット一覧ボタン(?)の表示/非表示を切り替える
    /// </summary>
    void EnableTicketListButton(bool enable)
    {
        m_ticketListButton.SetActive(enable);
    }

    /// <summary>
    /// ガチャバナー単体を生成する
    /// </summary>
    public float CreateBanner(GachaRevivalGachaModel model, float posY)
	{
		// If the banner image is missing from the assets, Setup is skipped and only the 12-unit
		// gap is returned, but the entry is still created and tracked.
		float offsetHeight = 0.0f;
		GameObject itemObj = (GameObject)Instantiate( Resources.Load("UI/Prefabs/Gacha/UI_GachaRevivalItem") );
		itemObj.transform.parent = m_itemRoot;
		itemObj.transform.localPosition = new Vector3(0, posY, 0);
		itemObj.transform.localScale = Vector3.one;

		UI_GachaRevivalItem banner = itemObj.GetComponent<UI_GachaRevivalItem>();
		// Formatted to the same fixed-width digits that UI_GachaRevivalItem compares against the
		// open time.
		var currentTime = Singleton<GlobalDataManager>.I.GetServerTime().ToString("yyyyMMddHHmm");
		if( m_assets != null && m_assets.results.ContainsKey(model.PathRevivalImg) )
		{
			offsetHeight = banner.Setup( model, m_assets, currentTime, (m) =>
			{
				m_selectedItem = m;
				m_tweenClose.enabled = true;
				m_tweenClose.ResetToBeginning();
				m_tweenClose.PlayForward();
				// The pick is stored first, and OnSelect runs only after the close tween's
				// duration has passed.
				Util.InvokeAfterSeconds(this, m_tweenClose.duration, OnSelect);
			} );
		}

		m_objects.Add(itemObj);

		// For example, a banner 200 high returns 212, so the caller places the next banner 212
		// lower.
		return offsetHeight + GACHA_BANNER_OFFSET_Y;
	}

    /// <summary>
    /// description欄にテキストを記入する
    /// </summary>
    public void CreateDescriptionItem(string desc, float posY)
    {
        var itemObj = (GameObject)Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaRevivalDescriptionItem"));
        itemObj.transform.parent = m_itemRoot;
        itemObj.transform.localPosition = new Vector3(0, posY, 0);
        itemObj.transform.localScale = Vector3.one;

        var label = itemObj.GetComponentInChildren<UILabel>();
        label.text = desc;

        m_objects.Add(itemObj);
    }

    public void OnButton(GameObject buttonObj)
	{
		// Dispatches by the button GameObject's name; any other name is ignored.
		switch (buttonObj.name)
		{
			case "Button Close":
			{
				m_tweenClose.enabled = true;
				m_tweenClose.ResetToBeginning();
				m_tweenClose.PlayForward();
				Util.InvokeAfterSeconds(this, m_tweenClose.duration, OnClose);
				break;
			}
			case "Button Switch Weapon Gacha":
			{
				ShowWeaponGacha();
				break;
			}
			case "Button Switch Chara Gacha":
			{
				ShowCharaGacha();
				break;
			}
			case "Button TicketList":
			{
                this.OpenTicketList();
				break;
			}
		}
	}

    /// <summary>
    /// キャラのガチャチケを絞り込んで表示する
    /// </summary>
    public void ShowCharaGacha()
    {
        m_tabState = UI_GachaTab.TabState.Chara;

        foreach (var obj in m_objects)
        {
            Destroy(obj);
        }
        m_objects.Clear();

        float offset = 0.0f;

        // ガチャのエントリーで、キャラであるものを表示する
        var charGachas = m_info.gachaList.Where(i => i.Type == GachaRevivalGachaModel.GachaType.Chara);
        foreach (var gacha in charGachas)
        {
            // The offset only moves downward: the first banner sits at 0 and the second at -(h1 +
            // 12).
            offset -= CreateBanner(gacha, offset);
        }

        // descriptionの記述がある場合は、最後の方に挿入する
        if (!string.IsNullOrEmpty(m_info.description))
        {
            // The description is placed at the accumulated offset, directly under the last banner.
            this.CreateDescriptionItem(m_info.description, offset);
        }

        m_scrollView.ResetPosition();

        m_gachaTab.SetTab(UI_GachaTab.TabState.Chara);
        // While the Chara tab is shown, this refreshes the Weapon tab's alert with the
        // deduplicated ticket ids of Weapon-type gachas.
        var charaTicketIds = m_info.gachaList.Where(i => i.Type == GachaRevivalGachaModel.GachaType.Weapon)
            .Select(gacha => gacha.ticketIds)
            .SelectMany(tId => tId)
            .Distinct();

        m_gachaTab.RefreshTicketLimitAlert(UI_GachaTab.TabState.Weapon, charaTicketIds);
    }

    /// <summary>
    /// 武器のガチャチケを絞り込んで表示する
    /// </summary>
    public void ShowWeaponGacha()
    {
        m_tabState = UI_GachaTab.TabState.Weapon;

        foreach (var obj in m_objects)
        {
            Destroy(obj);
        }
        m_objects.Clear();

        float offset = 0.0f;

        // ガチャのエントリーで、武器であるものを表示する
        var weaponGachas = m_info.gachaList.Where(i => i.Type == GachaRevivalGachaModel.GachaType.Weapon);
        foreach (var gacha in weaponGachas)
        {
            offset -= CreateBanner(gacha, offset);
        }

        // descriptionの記述がある場合は、最後の方に挿入する
        if (!string.IsNullOrEmpty(m_info.description))
        {
            this.CreateDescriptionItem(m_info.description, offset);
        }

        m_scrollView.ResetPosition();

        m_gachaTab.SetTab(UI_GachaTab.TabState.Weapon);
        // While the Weapon tab is shown, this refreshes the Chara tab's alert with the
        // deduplicated ticket ids of Chara-type gachas.
        var weaponTicketIds = m_info.gachaList.Where(i => i.Type == GachaRevivalGachaModel.GachaType.Chara)
            .Select(gacha => gacha.ticketIds)
            .SelectMany(tId => tId)
            .Distinct();

        m_gachaTab.RefreshTicketLimitAlert(UI_GachaTab.TabState.Chara, weaponTicketIds);
    }

    private void OpenTicketList()
    {
        // Covers every gacha-ticket item in the player's stock, not only the tickets of the gachas
        // listed here.
        var visibleTickets = (Singleton<GlobalDataManager>.I.m_Player.stockItems.Where(item => item.ItemType_ == ItemModel.Param.ItemType.GACHA_TICKET));

        var ticketList = UI_Util.CreateUI<UI_GachaTicketList>(Singleton<UIManager>.I.SystemGUICamera.transform, "Gacha/UI_GachaTicketList");
        ticketList.Open(UI_Gacha.GetVisibleTickets(visibleTickets), () => Destroy(ticketList.gameObject));
    }

    /// <summary>
    /// ダイアログを閉じる
    /// </summary>
    public void OnClose()
	{
		// Closing passes null as the selection, while OnSelect passes the stored pick; both then
		// destroy the dialog.
		Util.SafeInvoke( m_onClose, m_tabState, null );
		Destroy(this.gameObject);
	}

	public void OnSelect()
	{
		Util.SafeInvoke( m_onClose, m_tabState, m_selectedItem );
		Destroy(this.gameObject);
	}
}
