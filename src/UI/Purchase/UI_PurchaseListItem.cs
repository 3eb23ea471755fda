/*
 * Shows one plain product in the purchase list with its name, store price and icon, in a row of
 * fixed height 180.
 */
using UnityEngine;

/// <summary>
/// 購入アイテム
/// </summary>
public class UI_PurchaseListItem : UI_PurchaseListItemBase
{
	private const int HEIGHT						= 180;
	
	[SerializeField]
	private UILabel								m_LabelName;	//! < 名前.
	[SerializeField]
	private UILabel								m_LabelPrice;	//! < 値段.
	[SerializeField]
	private UITexture							m_TextureImage;	//! < 画像.

	public override void Open(UserPurchaseItemListModel.Param.Info info)
	{
		m_Info										= info;
		
		m_LabelName.text							= info.name;

		m_LabelPrice.text = Native.GetProductPrice(info.productId);
		
		
		// The old texture is cleared first so nothing stale shows while loading; the loaded
		// texture is applied only if the component still exists.
		m_TextureImage.mainTexture					= null;
		Singleton<ResourceManager>.I.LoadAsyncRequest
		(
			info.iconImg,
			this,
			(AssetModel asset) =>
			{
				if (m_TextureImage != null) {
					m_TextureImage.mainTexture = asset.asset as Texture2D;
				}
			},
			true,false,true
		);
	}
	
	public override int GetHeight()
	{
		return HEIGHT;
	}
}
