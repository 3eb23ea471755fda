using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// Inn screen: opened the way the game opens it (up to its deck info request), its top menu's buttons and banner by tutorial progress and deck info, when its weapon storage may be opened.
public class InnScreenTests : System.IDisposable
{
	readonly GameObject m_System = new GameObject("System");
	readonly GlobalDataManager m_Global;

	public InnScreenTests()
	{
		// Screens look up NetworkManager and GlobalDataManager through the scene, so both sit on
		// one "System" object.
		m_System.AddComponent<NetworkManager>();
		m_Global = m_System.AddComponent<GlobalDataManager>();
		m_Global.m_CurrentArea = new AreaModel.Param { areaId = 1 };	// the tutorial area
	}

	public void Dispose()
	{
		// Destroy takes effect at the end of the frame, hence the frame run after it.
		Object.Destroy(m_System);
		EngineLoop.RunFrame();
	}

	[Fact]
	public void TopMenuShowsTheButtonsTheTutorialHasReachedAndTheWeaponBanner()
	{
		UI_InnTopMenu menu = new GameObject("UI_InnTopMenu").AddComponent<UI_InnTopMenu>();
		// Without a prefab, every serialized component field is given a child object of its own.
		FillFromPrefab(menu);
		m_Global.m_Tutorial.step = (int)Tutorual.Step.WeaponEnhance;
		Texture2D banner = new Texture2D(4, 4);
		AssetsModel assets = new AssetsModel();
		// The banner is looked up under the path built from the deck info's topWeaponBanner.
		assets.results[DeckInfoModel.GetButtonBannerPath("w01")] = new AssetModel { asset = banner };
		menu.Setup(new DeckInfoModel.Param { topWeaponBanner = "w01" }, assets);

		UIButton oldWeapon = menu.ButtonWeapon;
		Assert.True(oldWeapon.gameObject.activeSelf);
		Assert.False(menu.ButtonDeckEdit.gameObject.activeSelf);	// deck editing comes later in the tutorial
		Assert.Null(menu.ButtonAgency);
		UITexture shown = (UITexture)typeof(UI_InnTopMenu).GetField("m_BannerWeapon", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(menu);
		Assert.Same(banner, shown.mainTexture);

		m_Global.m_Tutorial.step = (int)Tutorual.Step.Complete;
		m_Global.m_Player.IsEnableCardTrade = true;
		// With the tutorial complete and card trade on, Setup changes to the layout that has the
		// agency button.
		menu.Setup(new DeckInfoModel.Param(), assets);
		Assert.NotSame(oldWeapon, menu.ButtonWeapon);		// the layout with the agency
		Assert.False(oldWeapon.gameObject.activeSelf);
		Assert.True(menu.ButtonDeckEdit.gameObject.activeSelf && menu.ButtonAgency.gameObject.activeSelf);
		Assert.False(shown.gameObject.activeSelf);			// no banner in the deck info
		Object.Destroy(menu.gameObject);
	}

	[Fact]
	public void InnOpensThroughTheOutGameManagerAndAsksToRetryItsDeckInfo()
	{
		// This test's own managers are removed, so that the start can build its own without
		// duplicates.
		Dispose();	// the start builds its own managers
		UI_Common common = TitleScreenTests.OpenOutGame(OutGameManager.Scene.Inn, () => UIManager.I.CommonUI.IsOpenDialog());
		try
		{
			UI_Inn inn = OutGameManager.I.Inn;
			Assert.NotNull(inn);
			Assert.Same(inn, OutGameManager.I.CurrentGroup);
			Assert.Equal(OutGameManager.Scene.Inn, OutGameManager.I.GetCurrentScene());
			Assert.True(common.IsOpenDialog());		// no server: the deck info request fails and the game asks to retry
			Assert.True(common.CurrentDialog.transform.Find("m_ButtonYes").gameObject.activeSelf);
			Assert.False(inn.gameObject.activeSelf);	// not shown without its deck info
		}
		finally { TitleScreenTests.CloseOutGame(); }
	}

	[Fact]
	public void StorageOpensAfterTheTutorialOnceTheWarehouseHasRoom()
	{
		m_Global.m_Tutorial.step = (int)Tutorual.Step.WeaponEnhance;
		// maxWeaponWarehouse is a list. The storage opens only when its first entry is above 0.
		m_Global.m_Player.status = JSONSerializer.Deserialize<UserStatusModel.Param>(@"{""maxWeaponWarehouse"":[100]}");
		Assert.False(UI_Inn.IsEnableStorage());		// still in the tutorial

		m_Global.m_Tutorial.step = (int)Tutorual.Step.Complete;
		Assert.True(UI_Inn.IsEnableStorage());
		m_Global.m_Player.status.maxWeaponWarehouse = new List<int> { 0 };
		Assert.False(UI_Inn.IsEnableStorage());		// not unlocked yet
		// An empty list keeps the storage closed as well.
		m_Global.m_Player.status.maxWeaponWarehouse.Clear();
		Assert.False(UI_Inn.IsEnableStorage());
	}

	// the buttons and textures the prefab holds, each on a child object
	static void FillFromPrefab(Component owner)
	{
		foreach (FieldInfo f in owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
		{
			// Only [SerializeField] fields of a Component type are filled; other private fields
			// are left as they are.
			if (f.IsDefined(typeof(SerializeField)) && typeof(Component).IsAssignableFrom(f.FieldType))
			{
				GameObject child = new GameObject(f.Name);
				child.transform.parent = owner.transform;
				f.SetValue(owner, child.AddComponent(f.FieldType));
			}
		}
	}
}
