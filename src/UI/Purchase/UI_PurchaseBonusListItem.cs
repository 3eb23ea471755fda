/*
 * Shows one bonus product in the purchase list: its name, store price, bottom and warning texts,
 * and three images loaded asynchronously, in a row of fixed height 300.
 */
using UnityEngine;
using System.Text.RegularExpressions;

/// <summary>
/// ボーナス付き購入アイテム
/// </summary>
public class UI_PurchaseBonusListItem : UI_PurchaseListItemBase
{
	private const int			HEIGHT = 300;

	[SerializeField]
	private UITexture			m_TitleImage;
	[SerializeField]
	private UISprite			m_TitleBG;
	[SerializeField]
	private UILabel				m_ItemNameLabel;
	[SerializeField]
	private UILabel				m_WarningLabel;
	[SerializeField]
	private UILabel				m_PriceLabel;
	[SerializeField]
	private UITexture			m_ItemImage;
	[SerializeField]
	private UITexture			m_OfferImage;
	[SerializeField]
	private UILabel				m_BottomLabel;

	public int height { get; private set; } //高さ情報を返します.
	
	public override void Open(UserPurchaseItemListModel.Param.Info info)
	{
		m_Info								= info;
		m_ItemNameLabel.text				= info.name;

		m_PriceLabel.text = Native.GetProductPrice(info.productId);
		m_BottomLabel.text					= info.bottomText;
		// Regex.Unescape turns escape sequences in the received text into real characters, so a
		// backslash followed by n becomes a line break.
		m_WarningLabel.text = Regex.Unescape(info.warningText);

		ImageRequest(m_ItemImage, info.iconImg);
		ImageRequest(m_OfferImage, UserPurchaseItemListModel.GetOfferImagePath(info.offerImage));
		ImageRequest(m_TitleImage, UserPurchaseItemListModel.GetTitleImagePath(info.titleImage));
	}

	public override int GetHeight()
	{
		return HEIGHT;
	}

	private void ImageRequest(UITexture target, string path)
	{
		// Each image is cleared and hidden until its asset arrives, and is shown only if the
		// texture component still exists when loading finishes.
		target.mainTexture	= null;
		target.gameObject.SetActive(false);
		Singleton<ResourceManager>.I.LoadAsyncRequest
		(
			path,
			this,
			(AssetModel asset) =>
			{
				if (target) {
					Texture2D texture = asset.asset as Texture2D;
					target.mainTexture = texture;
					target.gameObject.SetActive(true);
				}
			},
			true,false,true
		);
	}
}
