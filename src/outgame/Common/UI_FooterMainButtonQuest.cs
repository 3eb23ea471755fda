/*
 * Quest variant of the footer main button: it routes sub-buttons to the Area scene, the RuneDriver
 * scene or jet travel. It remembers the WORLD sub-button's transform on the owner as a tutorial
 * finger target. During the go-to-world tutorial only the WORLD sub-button stays visible, and a
 * main-button press points the finger at it and opens the list.
 */
using UnityEngine;

public class UI_FooterMainButtonQuest : UI_FooterMainButton
{
	public enum SubCategory
	{
		TOP,	//自宅
		EVENT,	//ポータル（イベント）
		WORLD,	//ルーンドライバー
		MEMORY,	//ジェットトラベル
		MAX,
	}

	[SerializeField] private UISprite m_RequestMutualFollowBadge;

	protected override UI_FooterMenu.FooterMainCategory GetMainCategory()
	{
		return UI_FooterMenu.FooterMainCategory.QUEST;
	}

	protected override string GetButtonSpriteName()
	{
		return "btn_bottom_quest";
	}

	protected override string GetTitleSpriteName()
	{
		return "txt_quest";
	}

	public override void SetupNotificationIcon()
	{
		// クエストを開くがアクティブ状態
		// そして、これを開く事でアクティブ状態ではなくなる(疑似的にNewバッジ実現)
		m_RequestMutualFollowBadge.gameObject.SetActive(Singleton<GlobalDataManager>.I.IsValidMutualFollow());
	}

	protected override bool IsButtonEnable()
	{
		return Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableQuest();
	}

	protected override void SetupSubButton(UI_FooterSubButton button, BaseModel.FooterData footerData)
	{
		SubCategory subCategory = (SubCategory)button.Subcategory;

		switch (subCategory)
		{
		case UI_FooterMainButtonQuest.SubCategory.WORLD:
			// Saved on each Open, so OnMainButtonInTutorial can later point the finger at this
			// button.
			m_ownerMenu.SubButtonRuneDriverFingerPos = button.transform;
			break;
		}

		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGoToWorldTutorial())
		{
			// All other sub-buttons are hidden, so WORLD is counted alone and takes the first
			// stacked slot.
			button.gameObject.SetActive(button.Subcategory == (int)UI_FooterMainButtonQuest.SubCategory.WORLD);
		}
	}

	public override bool IsNeedTutorialFinger()
	{
		// && binds tighter than ||, so this is (quest tutorial and not in Area) or the go-to-world
		// tutorial.
		return Singleton<GlobalDataManager>.I.m_Tutorial.IsQuestTutorial() && Singleton<OutGameManager>.I.GetCurrentScene() != OutGameManager.Scene.Area || Singleton<GlobalDataManager>.I.m_Tutorial.IsGoToWorldTutorial();
	}

	public override bool IsNeedNewIcon()
	{
		return Singleton<GlobalDataManager>.I.IsDispNewOnQuestButton;
	}

	protected override void OnMainButtonInTutorial()
	{
		//エリアに到達する前はしない。
		if(Singleton<GlobalDataManager>.I.m_Tutorial.CurrentStep != Tutorual.Step.NotTutorial && Singleton<GlobalDataManager>.I.m_Tutorial.CurrentStep < Tutorual.Step.World)
		{
			base.OnMainButtonInTutorial();
			SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
		}
		else
		{
			//メニュー展開上の位置を合わせる
			m_ownerMenu.CreateFinger(m_ownerMenu.SubButtonRuneDriverFingerPos);
			//展開
			OnMainButtonDefault();
		}
	}

	public override void OnSubButton(int subCategoryIndex)
	{
		base.OnSubButton(subCategoryIndex);

		SubCategory subCategory = (SubCategory)subCategoryIndex;
		// Reset to 0 on each press; EVENT then overrides it with 1.
		Singleton<GlobalDataManager>.I.LocationListCategory = 0;
		switch (subCategory)
		{
		case SubCategory.TOP:
			//通常ロケーション
			Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area, true);
			break;
		case SubCategory.EVENT:
			//ポータル（イベント）
			//-----------------------------------
			//クエストボタンからイベントクエストに行くのは、再度開いているようにする
			Singleton<GlobalDataManager>.I.m_IsReopenLocation = true;
			// Marks the last quest as an event and zeroes both saved location IDs before reopening
			// the Area.
			Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastQuestEvent = true;
			Singleton<GlobalDataManager>.I.m_CommonSaveData.lastLocationId = 0;
			Singleton<GlobalDataManager>.I.m_CommonSaveData.lastEventListLocationId = 0;
			//初期値に設定しておく
			Singleton<GlobalDataManager>.I.LocationListCategory = 1;

			Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area, true);
			break;
		case SubCategory.WORLD:
			//-----------------------------------
			// チュートリアルだと、ワールドマップは飛べない
			if( Singleton<GlobalDataManager>.I.m_Tutorial.IsGoToWorldTutorial() )
			{
				// 本来は１火山なので、他エリアの場合はセグメントでちゃんと判別する
				Singleton<GlobalDataManager>.I.nextNormalAreaId = 2;
			}
			//ルーンドライバー
			Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.RuneDriver, true);
			break;
		case SubCategory.MEMORY:
			//ジェットトラベル
			Singleton<OutGameManager>.I.ChangeSceneToJetTravel();
			break;
		}
	}
}
