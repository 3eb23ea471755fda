/*
 * Gacha variant of the footer main button: it fixes category, sprites and tutorial gate, hides the
 * ticket, revival and present sub-buttons according to footer data, and maps each sub-button index
 * to a gacha destination. The present entry opens a notification page and, once it calls back,
 * refetches footer data and refreshes the bottom menu.
 */
using UnityEngine;

public class UI_FooterMainButtonGacha : UI_FooterMainButton
{
	/// <summary>
	/// Order must match each sub-button's Subcategory value, since both SetupSubButton and
	/// OnSubButton cast that int to this enum.
	/// </summary>
	public enum SubCategory
	{
		CHARA,		//キャラ召喚
		WEAPON,		//武器召喚
		TICKET,		//チケット
		REVIVAL,	//復刻召喚
		PRESENT,	//お祝いガチャ
		JEWEL,		//宝玉購入
		MAX
	}

	protected override UI_FooterMenu.FooterMainCategory GetMainCategory()
	{
		return UI_FooterMenu.FooterMainCategory.GACHA;
	}

	protected override string GetButtonSpriteName()
	{
		return "btn_bottom_gacha";
	}

	protected override string GetTitleSpriteName()
	{
		return "txt_gacha";
	}

	protected override bool IsButtonEnable()
	{
		return Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableGacha();
	}

	/// <summary>
	/// CHARA, WEAPON and JEWEL have no case here, so they stay active as SetupSubButtonList left
	/// them.
	/// </summary>
	protected override void SetupSubButton(UI_FooterSubButton button, BaseModel.FooterData footerData)
	{
		switch ((UI_FooterMainButtonGacha.SubCategory)button.Subcategory)
		{
		case UI_FooterMainButtonGacha.SubCategory.TICKET:
			button.gameObject.SetActive(footerData.IsEnableTicketGachaButton);
			break;

		case UI_FooterMainButtonGacha.SubCategory.REVIVAL:
			button.gameObject.SetActive(footerData.IsEnableRevivalGachaButton);
			// The revival button also swaps its image according to the promotion flag.
			button.SetRevivalButtonImage(footerData.isEnablePromotionRevival);
			break;

		case UI_FooterMainButtonGacha.SubCategory.PRESENT:
			// Shown only when a present URL is set.
			button.gameObject.SetActive(!string.IsNullOrEmpty(footerData.presentUrl));
			break;
		}
	}

	public override bool IsNeedTutorialFinger()
	{
		// The finger shows during the gacha tutorial only while the player is not already in the
		// Gacha scene.
		return Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaTutorial() && Singleton<OutGameManager>.I.GetCurrentScene() != OutGameManager.Scene.Gacha;
	}

	protected override void OnMainButtonInTutorial()
	{
		base.OnMainButtonInTutorial();
		SceneManager.ChangeOutGame(OutGameManager.Scene.Gacha);
	}

	public override void OnSubButton(int subCategoryIndex)
	{
		base.OnSubButton(subCategoryIndex);

		SubCategory subCategory = (SubCategory)subCategoryIndex;

		switch (subCategory)
		{
		case SubCategory.CHARA:
			//ガチャにすぐ戻れるように
			SceneManager.ChangeOutGame(OutGameManager.Scene.Gacha);
			break;

		case SubCategory.WEAPON:
			//武器ガチャ
			SceneUtil.GotoWeaponGacha();
			break;

		case SubCategory.TICKET:
			//ガチャチケット一覧
			SceneUtil.GotoTicketList();
			break;

		case SubCategory.REVIVAL:
			//復刻召喚
			SceneUtil.GotoRevivalList();
			break;

		case SubCategory.PRESENT:
			//お祝いガチャ
			if (Singleton<NotificationManager>.IsValid())
			{
				// The page URL is APP_HOST followed by presentUrl. When the page closes, footer
				// data is refetched; an error or a null result leaves the stored data as it was,
				// and the menu is refreshed only if OutGameManager is valid.
				Singleton<NotificationManager>.I.Open(NetworkManager.APP_HOST + Singleton<GlobalDataManager>.I.m_FooterData.presentUrl, (string v) => {
					Singleton<NetworkManager>.I.Request<MenuFooterDataModel>(MenuFooterDataModel.URL, (MenuFooterDataModel ret) => {
						if (ret.Error != App.Network.Error.Success) {
							return;
						}

						if (ret.result != null)
						{
							Singleton<GlobalDataManager>.I.m_FooterData = ret.result;
							if(Singleton<OutGameManager>.IsValid()) {
								Singleton<OutGameManager>.I.Menu.RefreshBottomMenu();
							}
						}
					});
				});
			}
			break;

		case SubCategory.JEWEL:
			//-----------------------
			//宝玉購入
			SceneUtil.GotoGachaAndOpenPurchase();
			break;
		}
	}
}
