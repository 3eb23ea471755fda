/*
 * Displays one premium box offer: Open fills the price and period labels and starts four
 * asynchronous image loads, each of which increments a shared counter in its callback. IsLoading
 * reports true until that counter reaches LOADED_COUNT, and GetHeight reads the main image's size,
 * so it is meaningful only after loading. Taps are routed by object name to the purchase callback
 * or a notification page.
 */
using UnityEngine;

public class UI_PurchasePremiumBoxListItem : UI_PurchaseListItemBase
{
	private const int LOADED_COUNT = 4;
	private const int HEIGHT_OFFSET = 250;

	[SerializeField] private UITexture	m_Image;
	[SerializeField] private UITexture	m_Button;
	[SerializeField] private UITexture	m_Title;
	[SerializeField] private UILabel 	m_Price;
	[SerializeField] private UILabel	m_Period;
	[SerializeField] private UITexture	m_Count;
	[SerializeField] private UIWidget	m_Window;

	// ボタンが押せるようになるまでの最低限ロード待ち
	private int m_LoadedCount;

	public override void Open (UserPurchaseItemListModel.Param.Info info)
	{
		m_Info = info;
		// Reset on every Open so a reused item waits for the new set of four loads.
		m_LoadedCount = 0;

		m_Price.text = string.Format("¥{0}", info.priceIncludeTax);
		m_Period.text = info.bottomText;

		ImageRequest(m_Image, UserPurchaseItemListModel.GetMainImagePath(info.mainImage));
		ImageRequest(m_Title, UserPurchaseItemListModel.GetTitleImagePath(info.titleImage));
		ImageRequest(m_Button, UserPurchaseItemListModel.GetButtonImagePath(info.buttonImg));
		ImageRequest(m_Count, UserPurchaseItemListModel.GetCountImagePath(info.remainNum));
	}

	public override bool IsLoading ()
	{
		if (m_LoadedCount < LOADED_COUNT) return true;
		return false;
	}

	public override int GetHeight ()
	{
		// Resizes the widget to its texture, so the returned height follows the loaded image plus
		// HEIGHT_OFFSET.
		m_Image.MakePixelPerfect();

		return m_Image.height + HEIGHT_OFFSET;
	}

	protected override void OnButton(GameObject buttonObj)
	{
		switch(buttonObj.name)
		{
			// 購入ボタン
			case "Button":
				Util.SafeInvoke(m_OnButton, m_Info);
				break;

			// 販売中アイテムバナー
			case "Base":
				if(!string.IsNullOrEmpty(m_Info.url))
				{
					Singleton<NotificationManager>.I.Open(GlobalDataManager.GetNotificationUrl(m_Info.url), null);
				}
				break;
		}
	}

	private void ImageRequest(UITexture target, string path)
	{
		// Each image stays hidden and textureless until its own load callback supplies the new
		// texture.
		target.mainTexture = null;
		target.gameObject.SetActive(false);

		Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (asset) =>
		{
			// Counted before the target check, so a destroyed widget still advances the count and
			// IsLoading can finish.
			++m_LoadedCount;
			if(target)
			{
				Texture2D image = asset.asset as Texture2D;
				target.mainTexture = image;
				target.gameObject.SetActive(true);
			}
		}, true, false, true);
	}
}
