/*
 * Portal variant of the footer main button: it adds a badge driven by pending multiplayer invites
 * and a NEW icon driven by a GlobalDataManager flag. Both sub-buttons open the Portal scene with a
 * different LocationListCategory value.
 */
using UnityEngine;

public class UI_FooterMainButtonPortal : UI_FooterMainButton
{
	public enum SubCategory
	{
		EVENT,	//ポータル（イベント）
		NORMAL,	//ポータル（ノーマル）
		MAX,
	}

	/// <summary>
	/// Badge whose visibility SetupNotificationIcon recomputes on each Open.
	/// </summary>
	[SerializeField] private UISprite m_RequestInviteMultiplayBadge;

	protected override UI_FooterMenu.FooterMainCategory GetMainCategory()
	{
		return UI_FooterMenu.FooterMainCategory.PORTAL;
	}

	protected override string GetButtonSpriteName()
	{
		return "btn_bottom_portal";
	}

	protected override string GetTitleSpriteName()
	{
		return "txt_portal";
	}

	public override void SetupNotificationIcon()
	{
		// クエストを開くがアクティブ状態
		// そして、これを開く事でアクティブ状態ではなくなる(疑似的にNewバッジ実現)
		m_RequestInviteMultiplayBadge.gameObject.SetActive(Singleton<GlobalDataManager>.I.IsValidInviteToMulti());
	}

	protected override bool IsButtonEnable()
	{
		return Singleton<GlobalDataManager>.I.m_Tutorial.IsEnablePortal();
	}

	public override bool IsNeedTutorialFinger()
	{
		// The finger shows during the portal tutorial only while the player is outside the Portal
		// scene.
		return Singleton<GlobalDataManager>.I.m_Tutorial.IsPortalTutorial() && Singleton<OutGameManager>.I.GetCurrentScene() != OutGameManager.Scene.Portal;
	}

	public override bool IsNeedNewIcon()
	{
		return Singleton<GlobalDataManager>.I.IsDispNewOnPortalButton;
	}

	protected override void OnMainButtonInTutorial()
	{
		base.OnMainButtonInTutorial();
		SceneManager.ChangeOutGame(OutGameManager.Scene.Portal);
	}

	public override void OnSubButton(int subCategoryIndex)
	{
		base.OnSubButton(subCategoryIndex);

		SubCategory subCategory = (SubCategory)subCategoryIndex;

		switch (subCategory)
		{
		case SubCategory.EVENT:
			//ポータル（イベント）
			Singleton<GlobalDataManager>.I.LocationListCategory = 1;
			SceneManager.ChangeOutGame(OutGameManager.Scene.Portal);
			break;
		case SubCategory.NORMAL:
			//ポータル（ノーマル）
			Singleton<GlobalDataManager>.I.LocationListCategory = 2;
			SceneManager.ChangeOutGame(OutGameManager.Scene.Portal);
			break;
		}
	}
}
