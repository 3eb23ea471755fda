/*
 * Builds a reward banner from a prefab loaded through Resources and fills it with an item's
 * texture, its reward count and the player's stock of that item. Both counts use the same
 * localized number format. The icon is grayed out when the banner is not active, and SetLabelColor
 * recolors only the stock label.
 */
using UnityEngine;

public class UI_RewardItemQuestBanner : MonoBehaviour
{
	#region SerializeField
	[SerializeField]
	protected UILabel				m_LabelNum;
	[SerializeField]
	protected UILabel				m_LabelHasNum;
	
	[SerializeField]
	private UITexture				m_ItemTexture;
	[SerializeField]
	private Transform				m_IconRoot;

	[SerializeField]
	private GameObject				m_IconGrayOut;
	#endregion

	#region private field
	private static readonly string	PREFAB_PATH = "UI/Prefabs/UI_RewardItemQuestBanner";
	#endregion
	
	#region static function
	// 生成
	public static UI_RewardItemQuestBanner Create(Transform parent)
	{
		var obj = Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
		obj.transform.SetParentAndReset(parent);
		
		return obj.GetComponent<UI_RewardItemQuestBanner>();
	}
	#endregion
	
	public void SetItem( ItemModel.Param item, Texture2D texture, bool isActive )
	{
		m_ItemTexture.mainTexture = texture;

		m_LabelNum.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_NUM_X), item.num);
		// The stock is looked up by the item's iId, so it shows the player's holdings rather than
		// the reward amount.
		var hasNum = Singleton<GlobalDataManager>.I.m_Player.GetStockItemNum(item.iId);
		m_LabelHasNum.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_NUM_X), hasNum);

		// The gray-out object is shown exactly when isActive is false.
		m_IconGrayOut.SetActive(!isActive);
	}
	public void SetLabelColor(Color color)
	{
		m_LabelHasNum.color = color;
	}
}
