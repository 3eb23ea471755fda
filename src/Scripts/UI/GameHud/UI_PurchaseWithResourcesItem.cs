/*
 * Fills one cost row of the purchase dialog with the item image, the required count and the held
 * count, both counts formatted with the CMN_NUM_X message. The texture comes from a synchronous
 * Load of the path that UI_PurchaseWithResources loads before building rows.
 */
using UnityEngine;

/// <summary>
/// <see cref="UI_PurchaseWithResourcesItem">資材を消費して購入/資材アイテムパーツ制御のスクリプトです。</see>
/// </summary>
public class UI_PurchaseWithResourcesItem : MonoBehaviour {
	/// <summary>画像を指定します。</summary>
	[SerializeField] private UITexture m_Texture;
	/// <summary>必要な数を指定します。「×3」</summary>
	[SerializeField] private UILabel m_NeedItemNum;
	/// <summary>所持している数を指定します。「×9」</summary>
	[SerializeField] private UILabel m_HasItemNum;

	/// <summary>
	/// パーツを更新します。
	/// </summary> 
	/// <param name="itemInfo">購入に必要なアイテム情報.</param>
	/// <param name="hasItemNum">所持しているアイテムの数.</param>
	public void Setup (JukeBoxMusicListModel.Music.Cost.CostItem itemInfo, int hasItemNum) {
		// 画像の変更
		m_Texture.mainTexture = Singleton<ResourceManager>.I.Load( ItemModel.GetImagePath(itemInfo.iId) ) as Texture2D;

		// 必要な数に更新
		m_NeedItemNum.text = string.Format (Singleton<MessageManager>.I.GetMessage (Message.Common_msg.CMN_NUM_X), itemInfo.num);

		// 所持している数に更新
		m_HasItemNum.text = string.Format (Singleton<MessageManager>.I.GetMessage (Message.Common_msg.CMN_NUM_X), hasItemNum);
		// Red marks a shortfall, the same test that makes the dialog show the disabled purchase
		// button.
		if (itemInfo.num > hasItemNum) {
			// 資材数が足りない場合、色赤
			m_HasItemNum.color = Color.red;
		}
	}
}
