/*
 * Runs the gacha header. It picks one of three tab sets from the flags and forwards tab calls to
 * it, loads the item shop banner asynchronously, and shows the purchase banner either as an
 * instantiated prefab or as a texture. SetVisibleTab must be called before SetTab,
 * RefreshTicketLimitAlert and ChangeRevivalButtonImage, which all use m_activeTab.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class UI_GachaHeader : MonoBehaviour
{
	// 購入リンク先画像
	[SerializeField] private UITexture m_itemShopBanner;
	[SerializeField] private UITexture m_purchaseBanner;
	[SerializeField] private Transform m_purchaseBannerObjLocator;
	private GameObject m_purchaseBannerObj;
	/// <summary>
	/// The image name of the last item banner request; load callbacks compare against it to drop
	/// results that are no longer wanted.
	/// </summary>
	private string m_loadItemBannerName;
	private string m_loadPurchaseBannerName;

	// タブ
	[SerializeField] private UI_GachaTab m_4Tab;
	[SerializeField] private UI_GachaTab m_3Tab;
	[SerializeField] private UI_GachaTab m_2Tab;
	private UI_GachaTab m_activeTab;

	public void SetVisibleTab(UI_GachaTab.TabFlag flags)
	{
		// index starts at 2 and grows by one for each of the Revival and Ticket flags: no flags
		// pick m_2Tab, one flag picks m_3Tab, both pick m_4Tab, and slots 0 and 1 are never
		// chosen.
		UI_GachaTab[] array = new UI_GachaTab[] { null, null, m_2Tab, m_3Tab, m_4Tab };
		int index = 2;	// 表示タブインデックス
		if ((flags & UI_GachaTab.TabFlag.Revival) != 0)
		{
			++index;
		}
		if ((flags & UI_GachaTab.TabFlag.Ticket) != 0)
		{
			++index;
		}

		// 表示
		this.m_activeTab = array[index];
		this.m_activeTab.SetVisibleTab(flags);
		// Only the chosen tab set is left active; the null placeholders are skipped.
		for (int i = 0, cnt = array.Length; i < cnt; ++i)
		{
			if (array[i] != null)
			{
				array[i].gameObject.SetActive(i == index);
			}
		}
	}

	public void SetTab(UI_GachaTab.TabState state)
	{
		this.m_activeTab.SetTab(state);
	}

	public void RefreshTicketLimitAlert( IEnumerable<int> iIds )
	{
		this.m_activeTab.RefreshTicketLimitAlert(UI_GachaTab.TabState.Ticket, iIds);
	}

	//ガチャ復刻ボタンの画像を変更する
	public void ChangeRevivalButtonImage( bool isPromotion )
	{
		this.m_activeTab.ChangeRevivalButtonImage( UI_GachaTab.TabState.Revival, isPromotion );
	}

	public void LoadItemShopBanner()
	{
		BaseModel.ItemShopBanner model = Singleton<GlobalDataManager>.I.GetItemShopBannerData();
		if (model != null)
		{
			string imageName = model.image;
			// A request for the same image name as before is skipped, so the texture is not loaded
			// again.
			if (m_loadItemBannerName != imageName)
			{
				m_loadItemBannerName = imageName;

				// The old image is cleared so it does not show while the new one loads.
				m_itemShopBanner.mainTexture = null;   // 表示テクスチャ一旦クリア

				string url = BaseModel.ItemShopBanner.GetImagePath(model.image);
				Singleton<ResourceManager>.I.LoadAsyncRequest(url, this, (asset) =>
				{
					// ロード中にバナーが無効化されているかもしれないので
					if (m_loadItemBannerName == imageName)
					{
						m_itemShopBanner.mainTexture = asset.asset as Texture2D;
					}
				});
			}
		}
		else
		{
			// With no banner data the texture is cleared and no load starts.
			m_itemShopBanner.mainTexture = null;
		}
	}

	public void LoadPurchaseBanner(string path, string newsUrl, AssetsModel assets)
	{
		this.ClearPurchaseBanner();

		if (string.IsNullOrEmpty(path))
		{
			return;
		}

		// A ".prefab" path is instantiated under the locator; any other path is shown as a
		// texture, and in both cases the asset must already be in assets.results.
		var ex = Path.GetExtension(path);
		if (ex == ".prefab")
		{
			this.m_purchaseBannerObj = Instantiate(assets.results[path].asset) as GameObject;
			this.m_purchaseBannerObj.transform.SetParent(this.m_purchaseBannerObjLocator, false);
			// Only a non-empty newsUrl that has not been recorded counts as first; it plays
			// "First" once and is then saved so later loads skip the animation.
			var isFirst = !string.IsNullOrEmpty(newsUrl) && !Singleton<GlobalDataManager>.I.m_CommonSaveData.HasShownPurchaseBanner(newsUrl);
			if (isFirst)
			{
				// アニメ表示
				var animator = this.m_purchaseBannerObj.GetComponentInChildren<Animator>();
				if (animator != null)
				{
					animator.Play("First");
				}

				Singleton<GlobalDataManager>.I.m_CommonSaveData.AddShownPurchaseBanner(newsUrl);
			}
		}
		else
		{
			this.m_purchaseBanner.mainTexture = assets.results[path].asset as Texture;
		}
	}

	/// <summary>
	/// Destroys any instantiated banner object and clears the texture, so an empty path in
	/// LoadPurchaseBanner leaves no banner shown.
	/// </summary>
	private void ClearPurchaseBanner()
	{
		if (this.m_purchaseBannerObj != null)
		{
			Destroy(this.m_purchaseBannerObj);
			this.m_purchaseBannerObj = null;
		}

		this.m_purchaseBanner.mainTexture = null;
	}
}
