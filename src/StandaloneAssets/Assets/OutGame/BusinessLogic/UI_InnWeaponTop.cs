/*
 * Weapon menu at the inn: Setup shows each weapon action button according to tutorial progress.
 * Outside the tutorial it also reveals the custom button group, positions both groups and sets the
 * lock state of the combine and storage buttons. A combine banner is shown when the deck info
 * names one, and button presses go to m_OnButton.
 */
using System;
using UnityEngine;

public class UI_InnWeaponTop : MonoBehaviour
{
	public UIButton ButtonEnhance;
	public UIButton ButtonEvolve;
	public UIButton ButtonSell;
	public UIButton ButtonTrade;

	public UIButton ButtonCustom;

	[SerializeField]
	private UIButton m_buttonTicketTrade = null;

	public UIButton ButtonCombine;
	[SerializeField] private UITexture m_BannerCombine = null;
	public UIButton ButtonStorage;

	[SerializeField] private GameObject OriginalPos;
	[SerializeField] private GameObject CustomPos;

	[SerializeField] private UI_LockButton[] m_LockButtonList = new UI_LockButton[0];
	[SerializeField] private UI_LockButton m_StorageLockButton;

	public Action<GameObject> m_OnButton;

	public GameObject GetButtonTicketTradeObject()
	{
		return m_buttonTicketTrade.gameObject;
	}

	public void Setup( DeckInfoModel.Param deckInfoModel, AssetsModel assets )
	{
		ButtonEnhance.gameObject.SetActive( Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnWeaponEnhance());
		ButtonEvolve.gameObject.SetActive( Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnWeaponEvolve() );
		ButtonSell.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnWeaponSell() );
		ButtonTrade.gameObject.SetActive( Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnWeaponTrade() );
		m_buttonTicketTrade.gameObject.SetActive(Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() == false);

		if(Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() == false )
		{
			CustomPos.SetActive(true);
			// Outside the tutorial the two groups are stacked, with the original buttons at y 230
			// and the custom group 130 lower at y 100.
			OriginalPos.transform.localPosition = new Vector3(0.0f, 230.0f, 0.0f );
			CustomPos.transform.localPosition = new Vector3(0.0f, 100.0f, 0.0f );
			
			for (int i = 0; i < m_LockButtonList.Length; i++ )
			{
				// Every listed lock button stays locked while weapon combine is not open.
				m_LockButtonList[i].SetLock(!Singleton<GlobalDataManager>.I.isWeaponCombineOpen);
			}

			// Storage is locked when the player's weapon warehouse capacity is zero.
			m_StorageLockButton.SetLock(Singleton<GlobalDataManager>.I.m_Player.status.GetMaxWeaponWarehouse() == 0);
		}
		else
		{
			CustomPos.SetActive(false);
		}
		

		if(string.IsNullOrEmpty(deckInfoModel.weaponCombineBanner) == false)
		{
			m_BannerCombine.gameObject.TrySetActive(true);
			// The banner texture must already be in assets under its banner path.
			m_BannerCombine.mainTexture = assets.results[DeckInfoModel.GetButtonBannerPath(deckInfoModel.weaponCombineBanner)].asset as Texture;
			m_BannerCombine.MakePixelPerfect();
		}
		else
		{
			m_BannerCombine.gameObject.TrySetActive(false);
		}
	}

	void OnButton( GameObject buttonObj )
	{
		if(m_OnButton != null)
		{
			m_OnButton( buttonObj );
		}
	}

}
