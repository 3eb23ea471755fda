/*
 * Shows one trading card in the result list. It loads the card image asynchronously, picks the
 * background and rarity marks, and stores the detail data for tap handling. A tap reaches the
 * caller's handler only after SetTapEnable(true). The loaded image is released when the card is
 * re-set or the icon is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_TradingCardIcon : MonoBehaviour {
	[SerializeField]
	UITexture m_TextureIcon;
	
	[SerializeField]
	UIButton m_Button;
	[SerializeField]
	BoxCollider m_ButtonCollider;

	[SerializeField]
	GameObject m_normalBG;
	[SerializeField]
	GameObject m_rareBG;
	[SerializeField]
	GameObject m_rareEffect;
	[SerializeField]
	GameObject m_rarityRoot;
	[SerializeField]
	List<GameObject> m_rarityIcons;
	[SerializeField]
	GameObject m_rentalCardIcon;

	System.Action<UI_TradingCardIcon> m_TapHandler;
	string m_pathAsset = System.String.Empty;
	TradingCardDetailModel.Param m_DetailParam;

	public void SetParam(SpecialTreasurePresentInfo info)
	{
		// Releases any earlier image first, so reuse does not keep the old load.
		CleanAsset();

		m_DetailParam = info.tradingCardData;
		LoadTexture(AssetModel.TradingCard.GetImagePath(m_DetailParam.tradingCardId));

		// The Visible view type gets the rare background and effect; any other value gets the
		// normal background.
		if (info.viewFrameType == (int)TradingCardDictionaryModel.ViewType.Visible)
		{
			m_normalBG.SetActive (false);
			m_rareBG.SetActive (true);
			m_rareEffect.SetActive (true);
		}
		else
		{
			m_normalBG.SetActive (true);
			m_rareBG.SetActive (false);
			m_rareEffect.SetActive (false);
		}

		for (int i = 0; i < m_rarityIcons.Count; i++)
		{
			m_rarityIcons[i].SetActive (false);
		}
		// Rarity is 1-based: rarity 1 selects m_rarityIcons[0], and a rarity outside 1 to Count
		// throws.
		m_rarityIcons[info.present.Rarity-1].SetActive (true);
		m_rentalCardIcon.SetActive (m_DetailParam.HasRentalCard ());
	}

	public TradingCardDetailModel.Param GetDetailParam()
	{
		return m_DetailParam;
	}

	void LoadTexture(string path)
	{
		// Hidden until the texture arrives, so no empty frame is shown.
		m_TextureIcon.gameObject.SetActive(false);

		m_pathAsset = path;
		Singleton<ResourceManager>.I.LoadAsyncRequest (path, this, (asset) => {

			// The callback can run after the icon is gone or with a failed load; in those cases,
			// the texture stays hidden.
			if(null == m_TextureIcon || null == asset || null == asset.asset) 
			{
				return;
			}
			
			m_TextureIcon.gameObject.SetActive(true);

			m_TextureIcon.mainTexture = asset.asset as Texture2D;

		}, true, false, true);
	}

	public void SetTapEnable(bool tapEnable)
	{
		// Toggles both the button and its collider, so a disabled icon neither reacts visually nor
		// receives hits.
		m_Button.enabled = tapEnable;
		m_ButtonCollider.enabled = tapEnable;
	}

	public void SetTapHandler(System.Action<UI_TradingCardIcon> tapHandler)
	{
		m_TapHandler = tapHandler;
	}

	void OnButton () {
		Util.SafeInvoke (m_TapHandler, this);
	}

	public void OnDestroy()
	{
		CleanAsset();
	}

	void CleanAsset()
	{
		// Unloads the tracked path, then everything else requested by this owner; the IsValid
		// checks skip this when the manager no longer exists.
		if (false == string.IsNullOrEmpty (m_pathAsset) && Singleton<ResourceManager>.IsValid()) {
			Singleton<ResourceManager>.I.Unload(m_pathAsset, this);
		}
		
		m_pathAsset = System.String.Empty;
		if (Singleton<ResourceManager>.IsValid()) {
			Singleton<ResourceManager>.I.Unload(this);
		}
	}
}
