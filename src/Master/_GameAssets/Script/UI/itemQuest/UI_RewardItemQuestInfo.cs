/*
 * Builds one reward-item row from a prefab loaded through Resources and fills it with an item's
 * texture, its reward count and the player's current stock of that item. The reward count goes
 * through a localized message format, and the stock count uses a grouped number format. A stock of
 * zero turns the stock label red.
 */
using UnityEngine;

public class UI_RewardItemQuestInfo : MonoBehaviour {

	[SerializeField]
	private UITexture				m_ItemTexture;
	[SerializeField]
	private Transform				m_IconRoot;
	
	[SerializeField]
	protected UILabel				m_LabelNum;
	[SerializeField]
	protected UILabel				m_LabelHasNum;

	private static readonly string	PREFAB_PATH = "UI/Prefabs/UI_RewardItemInfoList";
	
	/// <summary>
	/// Grouped integer format with no decimals: a stock of 12345 shows as "12,345" under a culture
	/// that uses commas.
	/// </summary>
	private static readonly string	HAS_NUM_FORMAT_BASE = "{0:#,0}";
	
	// 生成
	public static UI_RewardItemQuestInfo Create(Transform parent)
	{
		var obj = Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
		obj.transform.SetParentAndReset(parent);
		
		return obj.GetComponent<UI_RewardItemQuestInfo>();
	}
	
	
	public virtual void SetItem( ItemModel.Param item, Texture2D texture )
	{
		m_ItemTexture.mainTexture = texture;
		m_LabelNum.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_NUM_X), item.num);
		// The stock is looked up by the item's iId in the player data, independent of the reward
		// amount shown above.
		var hasNum = Singleton<GlobalDataManager>.I.m_Player.GetStockItemNum(item.iId);
		m_LabelHasNum.text = string.Format(HAS_NUM_FORMAT_BASE, hasNum);

		if (hasNum == 0) {
			m_LabelHasNum.color = Color.red;
		}
	}
}
