/*
 * Shows one card in the album grid. SetInfo releases any previous image, loads the locked or
 * unlocked card image, lights one rarity badge and shows the rental badge only for unlocked cards.
 * Taps go to the handler set by the album, and images held by this icon are released on reuse and
 * on destroy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_TradingCardAlbumIcon : MonoBehaviour {
	[SerializeField] UITexture m_TextureIcon;
	[SerializeField] UIButton m_Button;
	[SerializeField] BoxCollider m_ButtonCollider;

	[SerializeField] UI_NewIconController m_newIcon;
	private Action<UI_TradingCardAlbumIcon> m_TapHandler;
	[SerializeField] List<GameObject> m_rarityIcons;
	[SerializeField] GameObject m_rentalCardIcon;

	private string			m_pathAsset;
	private TradingCardListModel.TradingCardInfo info;

	// ============================================
	// Default

	private void Awake() {
		// Until the album configures it, the icon shows no new mark and ignores taps.
		SetNewIcon(false);
		SetTapEnable(false);
	}

	public void SetInfo(TradingCardListModel.TradingCardInfo param) {
		info = param;
		CleanAsset();

		LoadTexture(AssetModel.TradingCard.GetImagePath(param.id, param.IsLock()));

		//レアリティ表示更新
		for (int i = 0; i < m_rarityIcons.Count; i++) {
			m_rarityIcons[i].SetActive(false);
		}
		// Rarity is used one-based, so rarity 3 lights the badge at index 2.
		m_rarityIcons[param.rarity - 1].SetActive(true);

		//レンタルカードを持つか
		if (!param.IsLock()) {
			m_rentalCardIcon.SetActive(param.HasRentalCard());
		}
		else {
			m_rentalCardIcon.SetActive(false);
		}
	}

	private void LoadTexture(string path) {
		// The texture is hidden until the load finishes, so the previous card's image is not shown
		// meanwhile.
		m_TextureIcon.gameObject.SetActive(false);

		m_pathAsset = path;
		Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (AssetModel asset) => {
				// The icon may be destroyed before the load completes, so it is checked first. A
				// failed load leaves the texture hidden.
				if (m_TextureIcon != null && asset != null && asset.asset != null) {
					m_TextureIcon.gameObject.SetActive(true);
					m_TextureIcon.mainTexture = asset.asset as Texture2D;
				}
			});
	}

	// ============================================
	// public

	public TradingCardListModel.TradingCardInfo GetInfo() {
		return info;
	}

	public UI_TradingCardAlbumIcon SetNewIcon(bool newIcon) {
		m_newIcon.Show(newIcon);
		return this;
	}

	public UI_TradingCardAlbumIcon SetTapEnable(bool tapEnable) {
		m_Button.enabled = tapEnable;
		m_ButtonCollider.enabled = tapEnable;
		return this;
	}

	public UI_TradingCardAlbumIcon SetTapHandler(Action<UI_TradingCardAlbumIcon> tapHandler) {
		m_TapHandler = tapHandler;
		return this;
	}

	// ============================================
	// System

	public void OnDestroy() {
		CleanAsset();
	}

	private void CleanAsset() {
		// Releases this path first, then everything else held under this owner. Both steps are
		// skipped when the ResourceManager singleton is not valid.
		if (!string.IsNullOrEmpty(m_pathAsset) && Singleton<ResourceManager>.IsValid()) {
			Singleton<ResourceManager>.I.Unload(m_pathAsset, this);
		}
		m_pathAsset = string.Empty;

		if (Singleton<ResourceManager>.IsValid()) {
			Singleton<ResourceManager>.I.Unload(this);
		}
	}

	// ============================================
	// Callback

	private void OnButton() {
		m_TapHandler.SafeInvoke(this);
	}
}
