/*
 * Shows how many of a set of gacha ticket items the player holds, using the first id's image as
 * the icon and, when a locator is assigned, a limit alert beside it. Setup stores the ids and
 * draws the count once. While the component is enabled it listens to the player's stock-update
 * event, so the count redraws whenever stock changes. Tapping opens a ticket list for the same ids
 * under the system GUI camera, and that list is destroyed when it closes.
 */
using UnityEngine;

/// <summary>
/// ガチャアイテムの所持数表示部分を取り出して共通化したスクリプト
/// </summary>
public class UI_GachaItemPossession : MonoBehaviour
{
	[SerializeField]
	UITexture m_itemTexture;

	[SerializeField]
	UILabel m_itemCount;

	[SerializeField]
	private Transform m_ticketLimitAlertLocator;
	private UI_GachaTicketLimitAlert m_ticketLimitAlert;

	int[] m_iIds;

	void OnEnable()
	{
		// Subscribing here and unsubscribing in OnDisable keeps one handler per enable; both hooks
		// do nothing when the manager or player is missing.
		if (Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.m_Player != null)
		{
			Singleton<GlobalDataManager>.I.m_Player.OnStockItemUpdated += OnStockItemUpdated;
		}
	}

	void OnDisable()
	{
		if (Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.m_Player != null)
		{
			Singleton<GlobalDataManager>.I.m_Player.OnStockItemUpdated -= OnStockItemUpdated;
		}
	}

	public void Setup(GachaCostItem costItem)
	{
		Setup(costItem.iIds);
	}

	public void Setup(int[] iIds)
	{
		m_iIds = iIds;

		// Only iIds[0] picks the icon, so an empty array throws here.
		m_itemTexture.mainTexture = Singleton<ResourceManager>.I.Load<Texture>( ItemModel.GetImagePath(iIds[0]));

		RefreshCount();
	}


	/// <summary>
	/// アイテム数を表示形式に応じて更新する
	/// </summary>
	void RefreshCount()
	{
		// Guards calls that arrive before Setup, such as a stock update.
		if (m_iIds == null)
		{
			return;
		}

		var visibleTickets = UI_Gacha.GetVisibleTickets(m_iIds);

		int totalCount = visibleTickets.GetTotalCount();

		// The "#,0" format groups thousands, so 12345 is shown as "12,345".
		m_itemCount.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VOTE_TICKET_NUM), totalCount.ToString("#,0"));

		if (m_ticketLimitAlertLocator != null)
		{
			// The alert is created on the first refresh, then reused and set up again on each
			// later refresh.
			if (m_ticketLimitAlert == null)
			{
				m_ticketLimitAlert = UI_Util.CreateUI<UI_GachaTicketLimitAlert>(m_ticketLimitAlertLocator, "Gacha/UI_GachaTicketLimitAlert");
			}
			m_ticketLimitAlert.Setup(m_iIds);
		}
	}


	void OnStockItemUpdated(PlayerModel.Param sender)
	{
		RefreshCount();
	}

	void OnButton(GameObject buttonObj)
	{
		if (m_iIds == null)
		{
			return;
		}

		var ticketListObj = Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaTicketList")) as GameObject;
		// 「試験所」や「倉庫所持アイテム」で共通して使えるように親Transformを動的に取る
		ticketListObj.transform.SetParent(Singleton<UIManager>.I.SystemGUICamera.transform, false);
		var spot = ticketListObj.GetComponent<UI_GachaTicketList>();
		spot.Open(UI_Gacha.GetVisibleTickets(m_iIds), () => Destroy(ticketListObj));
	}
}
