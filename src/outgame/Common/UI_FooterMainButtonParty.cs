/*
 * Party variant of the footer main button: it is gated by the inn tutorial, and all three
 * sub-buttons lead to the Inn scene. UNITEDIT and WEAPON first raise a GlobalDataManager flag, and
 * TOP raises none.
 */
using UnityEngine;

public class UI_FooterMainButtonParty : UI_FooterMainButton
{
	public enum SubCategory
	{
		TOP,		//宿屋TOP
		UNITEDIT,	//編成
		WEAPON,		//武器強化
		MAX,
	}

	protected override UI_FooterMenu.FooterMainCategory GetMainCategory()
	{
		return UI_FooterMenu.FooterMainCategory.PARTY;
	}

	protected override string GetButtonSpriteName()
	{
		return "btn_bottom_deck";
	}

	protected override string GetTitleSpriteName()
	{
		return "txt_deck";
	}

	protected override bool IsButtonEnable()
	{
		return Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInn();
	}

	public override bool IsNeedTutorialFinger()
	{
		// The finger shows during the inn tutorial only while the player is outside the Inn scene.
		return Singleton<GlobalDataManager>.I.m_Tutorial.IsInnTutorial() && Singleton<OutGameManager>.I.GetCurrentScene() != OutGameManager.Scene.Inn;
	}

	protected override void OnMainButtonInTutorial()
	{
		base.OnMainButtonInTutorial();
		SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
	}

	public override void OnSubButton(int subCategoryIndex)
	{
		base.OnSubButton(subCategoryIndex);

		SubCategory subCategory = (SubCategory)subCategoryIndex;

		switch (subCategory)
		{
		case SubCategory.TOP:
			//宿屋TOP
			SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
			break;

		case SubCategory.UNITEDIT:
			//編成
			Singleton<GlobalDataManager>.I.isInnOpenEdit = true;
			SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
			break;

		case SubCategory.WEAPON:
			//武器強化
			Singleton<GlobalDataManager>.I.isInnWeapon = true;
			SceneManager.ChangeOutGame(OutGameManager.Scene.Inn);
			break;
		}
	}
}
