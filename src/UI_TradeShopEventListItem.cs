/*
 * Shows one limited trade shop row, with its image, rare item text and time text, and passes a tap
 * to the callback given to Open.
 */
using UnityEngine;

/// <summary>
/// 交易所のアイテム
/// </summary>
public class UI_TradeShopEventListItem : MonoBehaviour {

	[SerializeField] private UITexture m_Texture;
	
	[SerializeField] private UILabel m_LabelRestRareCount;
	[SerializeField] private UILabel m_LabelTimeInfo;

	// コールバック一時保持
	private System.Action m_OnButton;

	public void Open(TradeShopEventListModel.TradeShopInfo info, System.Action onButton){

		ResourceManager rmInstance = Singleton<ResourceManager>.I;

		// TextureLoad
		string cachePath = info.GetImgPath();
		// Load here is synchronous and relies on the list screen having preloaded this path; a
		// null result leaves the texture unchanged.
		Texture2D tex = rmInstance.Load(cachePath) as Texture2D;
		if (tex != null) {
			m_Texture.mainTexture = tex;
		}

		m_Texture.gameObject.SetActive (true);

		// 情報テキスト
		m_LabelRestRareCount.text = info.rareItemInfo;
		m_LabelTimeInfo.text = info.timeInfo;
		
		m_OnButton = onButton;
	}

	#region button_callback
	public void OnButton() {
		if(m_OnButton != null)
			m_OnButton();
	}
	#endregion 

}
