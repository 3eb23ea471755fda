/*
 * Inn top menu with two layouts of the same buttons: once inn card trade is unlocked, the main set
 * plus an agency button is used, and before that the _v1 set, which has no agency button. Setup
 * shows the set that applies, shows or hides deck edit and weapon shop by tutorial progress, and
 * shows a weapon banner when one is named. The public button properties choose the set by the same
 * test, so callers always get the visible button.
 */
using System;
using UnityEngine;

public class UI_InnTopMenu : MonoBehaviour
{
	public GameObject PivotButtonWeapon;
	public GameObject PivotButtonDeckEdit;
	
	// Button
	[SerializeField] private UIButton m_InnButtonWeapon = null;
	[SerializeField] private UIButton m_InnButtonDeckEdit = null;
	[SerializeField] private UIButton m_InnButtonAgency = null;
	[SerializeField] private UIButton m_InnButtonWeapon_v1 = null;
	[SerializeField] private UIButton m_InnButtonDeckEdit_v1 = null;

	public UIButton ButtonWeapon { get { return HasUnlockedAgency() ? m_InnButtonWeapon : m_InnButtonWeapon_v1; } }
	public UIButton ButtonDeckEdit { get { return HasUnlockedAgency() ? m_InnButtonDeckEdit : m_InnButtonDeckEdit_v1; } }
	/// <summary>
	/// Null while card trade is locked, because the _v1 layout has no agency button.
	/// </summary>
	public UIButton ButtonAgency { get { return HasUnlockedAgency() ? m_InnButtonAgency : null; } }

	// Banner
	[SerializeField] private UITexture m_BannerWeapon = null;

	public Action<GameObject> m_OnButton;

	private bool HasUnlockedAgency()
	{
		return Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnCardTrade();
	}

	public void Setup( DeckInfoModel.Param deckInfoModel, AssetsModel assets )
	{
		if (HasUnlockedAgency())
		{
			m_InnButtonDeckEdit.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnDeckEdit());
			m_InnButtonWeapon.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnWeaponShop());
			m_InnButtonAgency.gameObject.SetActive(true);

			m_InnButtonWeapon_v1.gameObject.SetActive(false);
			m_InnButtonDeckEdit_v1.gameObject.SetActive(false);

		}
		else
		{
			m_InnButtonDeckEdit.gameObject.SetActive(false);
			m_InnButtonWeapon.gameObject.SetActive(false);
			m_InnButtonAgency.gameObject.SetActive(false);

			m_InnButtonWeapon_v1.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnWeaponShop());
			m_InnButtonDeckEdit_v1.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnDeckEdit());

		}
		
		// 武器

		if(string.IsNullOrEmpty(deckInfoModel.topWeaponBanner) == false)
		{
			m_BannerWeapon.gameObject.TrySetActive(true);
			// The texture comes from assets the caller has already loaded, looked up by banner
			// path, so assets must hold an entry for that path.
			m_BannerWeapon.mainTexture = assets.results[DeckInfoModel.GetButtonBannerPath(deckInfoModel.topWeaponBanner)].asset as Texture;
			m_BannerWeapon.MakePixelPerfect();
		}
		else
		{
			m_BannerWeapon.gameObject.TrySetActive(false);
		}
	}

	/// <summary>
	/// Passes any button press, with its GameObject, to m_OnButton, and does nothing when no
	/// handler is set.
	/// </summary>
	void OnButton( GameObject buttonObj )
	{
		if(m_OnButton != null)
		{
			m_OnButton( buttonObj );
		}
	}


}
