/*
 * Renders one gacha button from an IGachaButtonModel: the cost count with an item icon or the
 * jewel sprite, an optional image overlay, a campaign banner, and the free-gacha top image and end
 * description. Setup must run before OnButton, because it stores the model that the link button
 * reads. Every image path it uses is looked up by key in the AssetsModel results it receives, so
 * those assets must already be loaded.
 */
using UnityEngine;

public class UI_GachaButton : MonoBehaviour
{
	public interface IGachaButtonModel
	{
		int CrystalNum { get; }

		string PathButtonImg { get; }

		FreeGachaInfo FreeGachaInfo { get; }

		CampaignGachaInfo CampaignGachaInfo { get; }

		GachaCostItem CostItem { get; }
	}

	[SerializeField]
	protected UI_GachaWeaponResultMulti.NumSprite m_NumJewel;

	[SerializeField]
	protected UITexture m_TextureButtonOverlay;

	[SerializeField]
	private bool m_TexturePixelPerfect;

	[SerializeField]
	private GameObject m_SpriteButtonRoot;

	[SerializeField]
	private GameObject m_TextureButtonRoot;

	[SerializeField]
	protected UITexture m_TextureButtonTop;

	[SerializeField]
	protected UILabel m_TextEndDescription;

	[SerializeField]
	protected GameObject m_ButtonEndDescription;

	[SerializeField]
	private Transform m_campaignBannerLocator;

	/// <summary>
	/// Created on the first Setup that has a campaign image, then reused and only toggled on later
	/// calls.
	/// </summary>
	private UI_GachaButtonBanner m_campaignBanner;

	[SerializeField]
	protected UISprite m_ButtonExecBaseSprite;

	[SerializeField]
	protected UISprite m_ButtonExecIconSprite;

	[SerializeField]
	protected UISprite m_ButtonExecTextSprite;

	[SerializeField]
	private GameObject m_JewelSprite;

	[SerializeField]
	private UITexture m_ItemTexture;

	private IGachaButtonModel m_master;

	public IGachaButtonModel Master => m_master;

	public void Setup(IGachaButtonModel master, AssetsModel assets)
	{
		m_master = master;
		// A non-null CostItem switches the price to that item's icon and count; otherwise the
		// jewel sprite with CrystalNum is shown.
		if (master.CostItem != null)
		{
			if (m_JewelSprite != null)
			{
				m_JewelSprite.gameObject.SetActive(false);
			}
			if (m_ItemTexture != null)
			{
				m_ItemTexture.gameObject.SetActive(true);
				m_ItemTexture.mainTexture = assets.results[master.CostItem.GetImagePath()].asset as Texture;
			}
			m_NumJewel.Num = master.CostItem.num;
		}
		else
		{
			if (m_JewelSprite != null)
			{
				m_JewelSprite.gameObject.SetActive(true);
			}
			if (m_ItemTexture != null)
			{
				m_ItemTexture.gameObject.SetActive(false);
			}
			m_NumJewel.Num = master.CrystalNum;
		}
		// Any non-empty button image path selects the texture root over the sprite root. The
		// overlay changes only when the asset loads as a Texture2D.
		bool flag = !string.IsNullOrEmpty(master.PathButtonImg);
		if (flag)
		{
			Texture2D texture2D = assets.results[master.PathButtonImg].asset as Texture2D;
			if (texture2D != null)
			{
				m_TextureButtonOverlay.mainTexture = texture2D;
				if (m_TexturePixelPerfect)
				{
					m_TextureButtonOverlay.MakePixelPerfect();
				}
			}
		}
		m_SpriteButtonRoot.gameObject.SetActive(!flag);
		m_TextureButtonRoot.gameObject.SetActive(flag);
		// Both end-description parts are hidden on every Setup, so a reused button drops the
		// previous model's text; below, they are shown again only if the new model has them.
		if ((bool)m_TextEndDescription)
		{
			m_TextEndDescription.gameObject.SetActive(false);
		}
		if ((bool)m_ButtonEndDescription)
		{
			m_ButtonEndDescription.gameObject.SetActive(false);
		}
		if (master.CampaignGachaInfo == null || string.IsNullOrEmpty(master.CampaignGachaInfo.buttonTopImgPath))
		{
			if (m_campaignBanner != null)
			{
				m_campaignBanner.gameObject.SetActive(false);
			}
		}
		else
		{
			if (m_campaignBanner == null)
			{
				GameObject gameObject = Object.Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaButtonBanner")) as GameObject;
				gameObject.transform.SetParent(m_campaignBannerLocator, false);
				m_campaignBanner = gameObject.GetComponent<UI_GachaButtonBanner>();
			}
			m_campaignBanner.gameObject.SetActive(true);
			m_campaignBanner.Setup(master.CampaignGachaInfo.buttonTopImgPath);
		}
		// Without free-gacha info Setup ends here, and the top texture keeps whatever state it
		// already had.
		if (master.FreeGachaInfo == null)
		{
			return;
		}
		if (!string.IsNullOrEmpty(master.FreeGachaInfo.PathButtonTopImg) && (bool)m_TextureButtonTop)
		{
			Texture2D texture2D2 = assets.results[master.FreeGachaInfo.PathButtonTopImg].asset as Texture2D;
			if (texture2D2 != null)
			{
				m_TextureButtonTop.mainTexture = texture2D2;
				m_TextureButtonTop.gameObject.SetActive(true);
			}
		}
		if (!string.IsNullOrEmpty(master.FreeGachaInfo.endDesc) && (bool)m_TextEndDescription)
		{
			m_TextEndDescription.gameObject.SetActive(true);
			m_TextEndDescription.text = master.FreeGachaInfo.endDesc;
			// The link button appears only together with the description text, and only when a
			// link URL is also present.
			if (!string.IsNullOrEmpty(master.FreeGachaInfo.linkUrl) && (bool)m_ButtonEndDescription)
			{
				m_ButtonEndDescription.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Dispatches on the clicked object's name; "Button End Desk" opens APP_HOST followed by the
	/// stored model's FreeGachaInfo.linkUrl.
	/// </summary>
	public void OnButton(GameObject buttonObj)
	{
		string name = buttonObj.name;
		if (name != null)
		{
			switch (name)
			{
			case "Button End Desk":
				Singleton<NotificationManager>.I.Open(NetworkManager.APP_HOST + Master.FreeGachaInfo.linkUrl);
				break;
			}
		}
	}
}
