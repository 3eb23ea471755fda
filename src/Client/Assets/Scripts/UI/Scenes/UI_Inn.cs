/*
 * Drives the inn screen, a UI controller that builds its menu, unit, weapon and accessory panels
 * from prefabs loaded through Resources and parents each one under a serialized placeholder
 * object. Open starts OpenProc, which polls each frame until the background, the weapon shop, the
 * assets and the deck info are all ready. It then rebuilds every panel, points the shared 3D
 * camera at the inn background, loads the hand units' characters and enters the InnEnter state
 * once loading calls back. Close reverses this: it hides the scene, destroys the characters and
 * the enhance tree, and tears down every panel so the next Open rebuilds them fresh. All screen
 * transitions go through m_StateContext, whose owner is set in Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class UI_Inn : UIController
{
	/// <summary>
	/// State machine for the screen. It is created in the constructor and wired to this controller
	/// in Awake. OpenProc resets its State to null before waiting, and Close moves it to
	/// State.None.
	/// </summary>
	private UI_Inn.StateContext m_StateContext;

	/// <summary>
	/// The serialized placeholders below are the parents that the Create* methods attach their
	/// instantiated panels to. InitWeaponUI toggles m_PlaceInn and m_PlaceWeapon as a side effect.
	/// </summary>
	[SerializeField]
	private GameObject m_PlaceInn;

	[SerializeField]
	private GameObject m_PlaceInnTop;

	[SerializeField]
	private GameObject m_PlaceInnTopUserInfo;

	[SerializeField]
	private GameObject m_PlaceInnCardEdit;

	[SerializeField]
	private GameObject m_PlaceInnWeaponEdit;

	[SerializeField]
	private GameObject m_PlaceWeapon;

	[SerializeField]
	private GameObject m_PlaceWeaponTop;

	[SerializeField]
	private GameObject m_PlaceWeaponCreate;

	[SerializeField]
	private GameObject m_PlaceWeaponSell;

	[SerializeField]
	private GameObject m_PlaceWeaponCustom;

	[SerializeField]
	private GameObject m_PlaceWeaponCombine;

	[SerializeField]
	private GameObject m_PlaceWeaponStorage;

	[SerializeField]
	private GameObject m_OverAll;

	[SerializeField]
	private GameObject m_PlaceWeaponTrade;

	[SerializeField]
	private GameObject m_PlaceCardTrade;

	[SerializeField]
	private GameObject m_PlaceCardTradeExec;

	private const string WEAPON_NORMAL_COLOR = "[78523A]";

	private const string WEAPON_RARE_COLOR = "[ff0000]";

	/// <summary>
	/// Defaults to InnEnter in the constructor. OpenProc passes State.InnEnter to ChangeState
	/// directly rather than reading this field.
	/// </summary>
	public UI_Inn.State initialState;

	/// <summary>
	/// OpenProc moves each entry's m_CharacterParent to PosTopCharaIn. Close destroys each entry's
	/// m_Character but keeps the entries in the list.
	/// </summary>
	[SerializeField]
	private List<UI_Inn.CharacterInfo> m_InnCharacterInfos;

	private GameObject m_InnBG;

	private Camera m_InnBGCamera;

	[SerializeField]
	public UISprite m_InnSpriteBG;

	public float m_InnSpriteBGAlpha;

	private Camera m_InnPlayerCamera;

	private Animation m_InnBGAnimation;

	/// <summary>
	/// Key that m_InnCurrentUnit matches against ueId among the current deck's hand units.
	/// </summary>
	private string m_InnCurrentUnitUeId;

	[SerializeField]
	private GameObject m_InnUnitBarParent;

	[SerializeField]
	private List<UIButton> m_InnButtonChangeDecks;

	private UI_UnitBar m_InnUnitBar;

	private UI_UnitEditList m_InnUnitEditList;

	private UI_WeaponEditList m_InnWeaponEditList;

	private UI_UnitEnhanceTree m_UnitEnhanceTree;

	private UI_WeaponShop m_WeaponShop;

	private UI_WeaponEditList m_WeaponEnhanceList;

	/// <summary>
	/// Lookup keyed by string. CreateWeaponUI creates it the first time and clears it on every
	/// later rebuild, so rebuilding the weapon panels discards all cached entries. DestroyWeaponUI
	/// leaves it untouched.
	/// </summary>
	private Dictionary<string, DeckGetCompoWeaponDataListModel.Param> m_CacheLeveledUpData;

	private UI_WeaponEditList m_WeaponEvolutionList;

	private UI_WeaponEditList m_WeaponSellList;

	private UI_WeaponEditList m_WeaponTradeList;

	private UI_WeaponEditList m_weaponTicketTradeList;

	private UI_WeaponEditList m_WeaponCustomList;

	private UI_WeaponEditList m_WeaponCustomMaterialList;

	private UI_WeaponEditList m_WeaponCombineList;

	private Action m_WeaponCreateExecAction;

	private UI_WeaponEditList m_WeaponStorageList;

	private UI_AccessoryEditList m_AccessoryEditList;

	private UI_AccessoryEquipList m_AccessoryEquipList;

	private UI_AccessoryCustomList m_AccessoryCustomList;

	private UI_AccessoryEditList m_AccessoryStorageList;

	[SerializeField]
	private UILabel m_InnLabelLeaderSkillName;

	[SerializeField]
	private UILabel m_InnLabelLeaderSkillDescription;

	public UI_InnTopMenu MenuInnTop;

	public UI_InnWeaponTop MenuWeaponTop;

	public float m_TestCharacterWalkSpeed;

	public bool DidCalledChangeScene;

	private Renderer[] m_InnBGRenderers;

	private bool m_isCashedStorage;

	private DeckInfoModel.Param m_DeckInfoModel;

	private AssetsModel m_Assets;

	/// <summary>
	/// One of the three readiness gates that OpenProc polls before it builds anything, together
	/// with m_BGLoaded and m_DeckInfoModel.
	/// </summary>
	private bool m_AssetsPrepared;

	private UI_UnitMenu m_unitMenu;

	private List<string> m_LastHandUnitUeIds;

	/// <summary>
	/// Searches the whole CurrentDeck.units list by ucId, not just the hand. List.Find returns the
	/// first match, or the element type's default when nothing matches.
	/// </summary>
	private UnitModel.Param FindUnitFromGlobal(string ucId)
	{
		return Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units.Find((UnitModel.Param u) => u.ucId == ucId);
	}

	public GameObject InnBG
	{
		get
		{
			return this.m_InnBG;
		}
	}

	public Camera InnPlayerCamera
	{
		get
		{
			return this.m_InnPlayerCamera;
		}
	}

	/// <summary>
	/// Re-queried on every read, so it always reflects the current HandUnits rather than a cached
	/// unit. It matches on ueId, unlike FindUnitFromGlobal, which matches on ucId. FirstOrDefault
	/// yields the default value when the id is not in the hand, for example when no unit has been
	/// chosen yet.
	/// </summary>
	private UnitModel.Param m_InnCurrentUnit
	{
		get
		{
			IEnumerable<UnitModel.Param> source = from u in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits
				where u.ueId == this.m_InnCurrentUnitUeId
				select u;
			return source.FirstOrDefault<UnitModel.Param>();
		}
	}

	/// <summary>
	/// True only when both the weapon shop and the background object exist. Unity's overloaded null
	/// comparison also treats destroyed objects as missing here.
	/// </summary>
	private bool m_BGLoaded
	{
		get
		{
			return null != this.m_WeaponShop && null != this.m_InnBG;
		}
	}

	public bool IsCashedStorage
	{
		get
		{
			return this.m_isCashedStorage;
		}
		set
		{
			this.m_isCashedStorage = value;
		}
	}

	/// <summary>
	/// Sets field defaults before Unity deserializes the component. Serialized fields, such as the
	/// public m_InnSpriteBGAlpha and m_TestCharacterWalkSpeed, can then be overwritten by inspector
	/// values.
	/// </summary>
	public UI_Inn()
	{
		this.initialState = UI_Inn.State.InnEnter;
		this.m_InnCharacterInfos = new List<UI_Inn.CharacterInfo>();
		this.m_InnSpriteBGAlpha = 0.5f;
		this.m_TestCharacterWalkSpeed = 20f;
		this.m_LastHandUnitUeIds = new List<string>();
		this.m_StateContext = new UI_Inn.StateContext();
	}

	/// <summary>
	/// Storage is disabled during the tutorial, and whenever the maximum warehouse value is exactly
	/// 0. Any other value enables it.
	/// </summary>
	public static bool IsEnableStorage()
	{
		return !Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial() && Singleton<GlobalDataManager>.I.m_Player.status.GetMaxWeaponWarehouse() != 0;
	}

	/// <summary>
	/// When WeaponWarehouseOpenLevel is above 0, that level is formatted into the "after open"
	/// message, so a level of 20 fills its {0} slot with 20. Otherwise the "before open" message is
	/// shown unformatted. Either text goes into a single-button OK dialog.
	/// </summary>
	public static void OpenLockStorageDialog()
	{
		string content = (Singleton<GlobalDataManager>.I.m_Player.WeaponWarehouseOpenLevel > 0) ? string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WAREHOUSE_AFTER_OPEN_LOCK_DIALOG), Singleton<GlobalDataManager>.I.m_Player.WeaponWarehouseOpenLevel) : Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WAREHOUSE_BEFORE_OPEN_LOCK_DIALOG);
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, content, null, true);
	}

	/// <summary>
	/// Must run before any ChangeState call, so that the state context can reach this controller
	/// through owner.
	/// </summary>
	private void Awake()
	{
		this.m_StateContext.owner = this;
	}

	/// <summary>
	/// Background material cleanup runs first. The resource unload is guarded by IsValid, so
	/// teardown never touches a ResourceManager that is not available.
	/// </summary>
	private void OnDestroy()
	{
		this.CleanUpBGMaterial();
		if (Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(this);
		}
	}

	/// <summary>
	/// Each Init* method destroys its existing panels before it creates new ones. Calling
	/// InitUIPrefab twice therefore replaces the panels instead of duplicating them.
	/// DestroyUIPrefab is the same sequence with the create step removed.
	/// </summary>
	public void InitUIPrefab()
	{
		this.InitMenuUI();
		this.InitUnitUI();
		this.InitWeaponUI();
		this.InitAccessoryUI();
	}

	public void DestroyUIPrefab()
	{
		this.DestroyMenuUI();
		this.DestroyUnitUI();
		this.DestroyWeaponUI();
		this.DestroyAccessoryUI();
	}

	public void InitMenuUI()
	{
		this.DestroyMenuUI();
		this.CreateMenuUI();
	}

	/// <summary>
	/// Instantiates both top menus. Assigning transform.parent keeps the world transform, so scale
	/// and local position are reset afterwards to seat each menu at its placeholder's origin.
	/// Button presses from both menus are routed into this controller's OnButton.
	/// </summary>
	private void CreateMenuUI()
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_InnTopMenu")) as GameObject;
		if (gameObject != null)
		{
			gameObject.transform.parent = this.m_PlaceInnTop.transform;
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.localPosition = Vector3.zero;
			this.MenuInnTop = gameObject.GetComponent<UI_InnTopMenu>();
			this.MenuInnTop.m_OnButton = delegate(GameObject obj)
			{
				this.OnButton(obj);
			};
		}
		GameObject weaponTopObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_InnWeaponTopMenu")) as GameObject;
		if (weaponTopObject != null)
		{
			weaponTopObject.transform.parent = this.m_PlaceWeaponTop.transform;
			weaponTopObject.transform.localScale = Vector3.one;
			weaponTopObject.transform.localPosition = Vector3.zero;
			this.MenuWeaponTop = weaponTopObject.GetComponent<UI_InnWeaponTop>();
			this.MenuWeaponTop.m_OnButton = delegate(GameObject obj)
			{
				this.OnButton(obj);
			};
		}
	}

	/// <summary>
	/// Unity's Destroy only takes effect at the end of the frame. The fields are therefore nulled
	/// at once, so later code in the same frame cannot reach the dying menus.
	/// </summary>
	private void DestroyMenuUI()
	{
		if (this.MenuInnTop != null)
		{
			UnityEngine.Object.Destroy(this.MenuInnTop.gameObject);
			this.MenuInnTop = null;
		}
		if (this.MenuWeaponTop != null)
		{
			UnityEngine.Object.Destroy(this.MenuWeaponTop.gameObject);
			this.MenuWeaponTop = null;
		}
	}

	public void InitUnitUI()
	{
		this.DestroyUnitUI();
		this.CreateUnitUI();
	}

	/// <summary>
	/// The edit list and the unit menu both start hidden. The menu is created under this
	/// controller's own transform and handed to the edit list through SetUnitMenu. Finally, any
	/// iTween running on the user info panel is stopped and the panel's local x is set back to 0.
	/// </summary>
	private void CreateUnitUI()
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_UnitEditList")) as GameObject;
		gameObject.transform.parent = this.m_PlaceInnCardEdit.transform;
		gameObject.transform.localScale = Vector3.one;
		gameObject.transform.localPosition = Vector3.zero;
		this.m_InnUnitEditList = gameObject.GetComponent<UI_UnitEditList>();
		this.m_InnUnitEditList.gameObject.SetActive(false);
		GameObject unitBarObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_UnitBar")) as GameObject;
		unitBarObject.transform.parent = this.m_InnUnitBarParent.transform;
		unitBarObject.transform.localScale = Vector3.one;
		unitBarObject.transform.localPosition = Vector3.zero;
		this.m_InnUnitBar = unitBarObject.GetComponent<UI_UnitBar>();
		this.m_unitMenu = UI_Util.CreateUI<UI_UnitMenu>(base.transform);
		this.m_unitMenu.gameObject.SetActive(false);
		this.m_InnUnitEditList.SetUnitMenu(this.m_unitMenu);
		iTween.Stop(this.m_PlaceInnTopUserInfo);
		this.m_PlaceInnTopUserInfo.transform.SetLocalPositionX(0f);
	}

	/// <summary>
	/// Each reference is cleared after its destroy call, so a later CreateUnitUI starts from empty
	/// fields and the null checks here skip panels that were never built.
	/// </summary>
	private void DestroyUnitUI()
	{
		if (this.m_InnUnitEditList != null)
		{
			UnityEngine.Object.Destroy(this.m_InnUnitEditList.gameObject);
			this.m_InnUnitEditList = null;
		}
		if (this.m_InnUnitBar != null)
		{
			UnityEngine.Object.Destroy(this.m_InnUnitBar.gameObject);
			this.m_InnUnitBar = null;
		}
		if (this.m_unitMenu != null)
		{
			Util.SafeDestroy(this.m_unitMenu.gameObject);
			this.m_unitMenu = null;
		}
	}

	/// <summary>
	/// Both places are switched on while the lists are built, so the new children are instantiated
	/// under active parents. Afterwards the places are hidden again and the background sprite's
	/// alpha is set to 0.
	/// </summary>
	public void InitWeaponUI()
	{
		this.m_PlaceInn.SetActive(true);
		this.m_PlaceWeapon.SetActive(true);
		this.DestroyWeaponUI();
		this.CreateWeaponUI();
		this.m_InnSpriteBG.alpha = 0f;
		this.m_PlaceInn.SetActive(false);
		this.m_PlaceWeapon.SetActive(false);
	}

	/// <summary>
	/// Uses the v4 list prefab when weapon combine is open and v3 otherwise. That one prefab backs
	/// the enhance, evolution, trade and custom-select lists. The storage prefab backs the sell,
	/// custom-material and storage lists, and the combine list has its own prefab. Each list
	/// differs only in its mMode and its parent, and every list starts hidden.
	/// </summary>
	private void CreateWeaponUI()
	{
		string name = "UI/Prefabs/UI_WeaponEditList_v3";
		string storageListPath = "UI/Prefabs/UI_WeaponEditListStorage";
		if (Singleton<GlobalDataManager>.I.isWeaponCombineOpen)
		{
			name = "UI/Prefabs/UI_WeaponEditList_v4";
		}
		this.m_InnWeaponEditList = UI_WeaponEditList.Create(this.m_PlaceInnWeaponEdit.transform, this.InnPlayerCamera);
		this.m_InnWeaponEditList.gameObject.SetActive(false);
		// Changing a weapon's appearance in the inn edit list reloads the displayed character's
		// weapon straight away, with no completion callback.
		this.m_InnWeaponEditList.m_OnWeaponAppearanceChange = delegate(WeaponModel.Param weapon)
		{
			this.LoadCharacterWeapon(weapon, null);
		};
		GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load(name)) as GameObject;
		gameObject.transform.parent = this.m_PlaceWeaponCreate.transform;
		gameObject.transform.localScale = Vector3.one;
		gameObject.transform.localPosition = Vector3.zero;
		this.m_WeaponEnhanceList = gameObject.GetComponent<UI_WeaponEditList>();
		this.m_WeaponEnhanceList.mMode = UI_WeaponEditList.MODE.ENHANCE;
		this.m_WeaponEnhanceList.gameObject.SetActive(false);
		// The leveled-up cache survives DestroyWeaponUI, so it is reset here instead. This keeps
		// entries from one build of the lists from leaking into the next.
		if (this.m_CacheLeveledUpData == null)
		{
			this.m_CacheLeveledUpData = new Dictionary<string, DeckGetCompoWeaponDataListModel.Param>();
		}
		else
		{
			this.m_CacheLeveledUpData.Clear();
		}
		GameObject evolutionListObject = UnityEngine.Object.Instantiate(Resources.Load(name)) as GameObject;
		evolutionListObject.transform.parent = this.m_PlaceWeaponCreate.transform;
		evolutionListObject.transform.localScale = Vector3.one;
		evolutionListObject.transform.localPosition = Vector3.zero;
		this.m_WeaponEvolutionList = evolutionListObject.GetComponent<UI_WeaponEditList>();
		this.m_WeaponEvolutionList.mMode = UI_WeaponEditList.MODE.EVOL;
		this.m_WeaponEvolutionList.gameObject.SetActive(false);
		GameObject sellListObject = UnityEngine.Object.Instantiate(Resources.Load(storageListPath)) as GameObject;
		sellListObject.transform.parent = this.m_PlaceWeaponSell.transform;
		sellListObject.transform.localScale = Vector3.one;
		sellListObject.transform.localPosition = Vector3.zero;
		this.m_WeaponSellList = sellListObject.GetComponent<UI_WeaponEditList>();
		this.m_WeaponSellList.mMode = UI_WeaponEditList.MODE.SELL;
		this.m_WeaponSellList.gameObject.SetActive(false);
		GameObject tradeListObject = UnityEngine.Object.Instantiate(Resources.Load(name)) as GameObject;
		// Enhance, evolution, trade and ticket trade all share m_PlaceWeaponCreate. They are told
		// apart only by which one is active.
		tradeListObject.transform.parent = this.m_PlaceWeaponCreate.transform;
		tradeListObject.transform.localScale = Vector3.one;
		tradeListObject.transform.localPosition = Vector3.zero;
		this.m_WeaponTradeList = tradeListObject.GetComponent<UI_WeaponEditList>();
		this.m_WeaponTradeList.mMode = UI_WeaponEditList.MODE.TRADE_PRIZE;
		this.m_WeaponTradeList.gameObject.SetActive(false);
		this.m_weaponTicketTradeList = UI_WeaponEditList.CreateTicketTradeUI(this.m_PlaceWeaponCreate.transform);
		this.m_weaponTicketTradeList.gameObject.SetActive(false);
		GameObject customListObject = UnityEngine.Object.Instantiate(Resources.Load(name)) as GameObject;
		customListObject.transform.parent = this.m_PlaceWeaponCustom.transform;
		customListObject.transform.localScale = Vector3.one;
		customListObject.transform.localPosition = Vector3.zero;
		this.m_WeaponCustomList = customListObject.GetComponent<UI_WeaponEditList>();
		this.m_WeaponCustomList.mMode = UI_WeaponEditList.MODE.CUSTOM_SELECT;
		this.m_WeaponCustomList.gameObject.SetActive(false);
		GameObject customMaterialListObject = UnityEngine.Object.Instantiate(Resources.Load(storageListPath)) as GameObject;
		customMaterialListObject.transform.parent = this.m_PlaceWeaponCustom.transform;
		customMaterialListObject.transform.localScale = Vector3.one;
		customMaterialListObject.transform.localPosition = Vector3.zero;
		this.m_WeaponCustomMaterialList = customMaterialListObject.GetComponent<UI_WeaponEditList>();
		this.m_WeaponCustomMaterialList.mMode = UI_WeaponEditList.MODE.CUSTOM_MATERIAL;
		this.m_WeaponCustomMaterialList.gameObject.SetActive(false);
		GameObject combineListObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_WeaponCombineList")) as GameObject;
		combineListObject.transform.parent = this.m_PlaceWeaponCombine.transform;
		combineListObject.transform.localScale = Vector3.one;
		combineListObject.transform.localPosition = Vector3.zero;
		this.m_WeaponCombineList = combineListObject.GetComponent<UI_WeaponEditList>();
		this.m_WeaponCombineList.mMode = UI_WeaponEditList.MODE.COMBINE_DETAIL;
		this.m_WeaponCombineList.gameObject.SetActive(false);
		GameObject storageListObject = UnityEngine.Object.Instantiate(Resources.Load(storageListPath)) as GameObject;
		storageListObject.transform.parent = this.m_PlaceWeaponStorage.transform;
		storageListObject.transform.localScale = Vector3.one;
		storageListObject.transform.localPosition = Vector3.zero;
		this.m_WeaponStorageList = storageListObject.GetComponent<UI_WeaponEditList>();
		this.m_WeaponStorageList.mMode = UI_WeaponEditList.MODE.STORAGE;
		this.m_WeaponStorageList.gameObject.SetActive(false);
	}

	/// <summary>
	/// Tears down all ten weapon lists, including the inn edit list created by its factory method.
	/// A missing list is skipped by its null check.
	/// </summary>
	private void DestroyWeaponUI()
	{
		if (this.m_InnWeaponEditList != null)
		{
			UnityEngine.Object.Destroy(this.m_InnWeaponEditList.gameObject);
			this.m_InnWeaponEditList = null;
		}
		if (this.m_WeaponEnhanceList != null)
		{
			UnityEngine.Object.Destroy(this.m_WeaponEnhanceList.gameObject);
			this.m_WeaponEnhanceList = null;
		}
		if (this.m_WeaponEvolutionList != null)
		{
			UnityEngine.Object.Destroy(this.m_WeaponEvolutionList.gameObject);
			this.m_WeaponEvolutionList = null;
		}
		if (this.m_WeaponSellList != null)
		{
			UnityEngine.Object.Destroy(this.m_WeaponSellList.gameObject);
			this.m_WeaponSellList = null;
		}
		if (this.m_WeaponTradeList != null)
		{
			UnityEngine.Object.Destroy(this.m_WeaponTradeList.gameObject);
			this.m_WeaponTradeList = null;
		}
		if (this.m_weaponTicketTradeList != null)
		{
			UnityEngine.Object.Destroy(this.m_weaponTicketTradeList.gameObject);
			this.m_weaponTicketTradeList = null;
		}
		if (this.m_WeaponCustomList != null)
		{
			UnityEngine.Object.Destroy(this.m_WeaponCustomList.gameObject);
			this.m_WeaponCustomList = null;
		}
		if (this.m_WeaponCustomMaterialList != null)
		{
			UnityEngine.Object.Destroy(this.m_WeaponCustomMaterialList.gameObject);
			this.m_WeaponCustomMaterialList = null;
		}
		if (this.m_WeaponCombineList != null)
		{
			UnityEngine.Object.Destroy(this.m_WeaponCombineList.gameObject);
			this.m_WeaponCombineList = null;
		}
		if (this.m_WeaponStorageList != null)
		{
			UnityEngine.Object.Destroy(this.m_WeaponStorageList.gameObject);
			this.m_WeaponStorageList = null;
		}
	}

	public void InitAccessoryUI()
	{
		this.DestroyAccessoryUI();
		this.CreateAccessoryUI();
	}

	/// <summary>
	/// The equip list shares m_PlaceInnWeaponEdit with the inn weapon edit list and uses the same
	/// player camera. The sell and storage lists come from one prefab and differ in Mode. Only the
	/// storage list gets ChangeOKButtonToStorage.
	/// </summary>
	private void CreateAccessoryUI()
	{
		this.m_AccessoryEquipList = UI_AccessoryEquipList.Create(this.m_PlaceInnWeaponEdit.transform, this.InnPlayerCamera);
		this.m_AccessoryEquipList.gameObject.SetActive(false);
		string name = "UI/Prefabs/UI_AccessoryEditListStorage";
		GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load(name)) as GameObject;
		gameObject.transform.parent = this.m_PlaceWeaponSell.transform;
		gameObject.transform.localScale = Vector3.one;
		gameObject.transform.localPosition = Vector3.zero;
		this.m_AccessoryEditList = gameObject.GetComponent<UI_AccessoryEditList>();
		this.m_AccessoryEditList.Mode = UI_AccessoryEditList.MODE.SELL;
		this.m_AccessoryEditList.gameObject.SetActive(false);
		GameObject storageListObject = UnityEngine.Object.Instantiate(Resources.Load(name)) as GameObject;
		storageListObject.transform.parent = this.m_PlaceWeaponStorage.transform;
		storageListObject.transform.localScale = Vector3.one;
		storageListObject.transform.localPosition = Vector3.zero;
		this.m_AccessoryStorageList = storageListObject.GetComponent<UI_AccessoryEditList>();
		this.m_AccessoryStorageList.Mode = UI_AccessoryEditList.MODE.STORAGE;
		this.m_AccessoryStorageList.ChangeOKButtonToStorage();
		this.m_AccessoryStorageList.gameObject.SetActive(false);
		string customListPath = "UI/Prefabs/UI_AccessoryCustomListStorage";
		GameObject customListObject = UnityEngine.Object.Instantiate(Resources.Load(customListPath)) as GameObject;
		customListObject.transform.parent = this.m_PlaceWeaponCustom.transform;
		customListObject.transform.localScale = Vector3.one;
		customListObject.transform.localPosition = Vector3.zero;
		this.m_AccessoryCustomList = customListObject.GetComponent<UI_AccessoryCustomList>();
		this.m_AccessoryCustomList.gameObject.SetActive(false);
	}

	/// <summary>
	/// Mirrors CreateAccessoryUI across its four lists, nulling each one right after its destroy
	/// call.
	/// </summary>
	private void DestroyAccessoryUI()
	{
		if (this.m_AccessoryEquipList != null)
		{
			UnityEngine.Object.Destroy(this.m_AccessoryEquipList.gameObject);
			this.m_AccessoryEquipList = null;
		}
		if (this.m_AccessoryEditList != null)
		{
			UnityEngine.Object.Destroy(this.m_AccessoryEditList.gameObject);
			this.m_AccessoryEditList = null;
		}
		if (this.m_AccessoryStorageList != null)
		{
			UnityEngine.Object.Destroy(this.m_AccessoryStorageList.gameObject);
			this.m_AccessoryStorageList = null;
		}
		if (this.m_AccessoryCustomList != null)
		{
			UnityEngine.Object.Destroy(this.m_AccessoryCustomList.gameObject);
			this.m_AccessoryCustomList = null;
		}
	}

	/// <summary>
	/// The coroutine runs on OutGameManager instead of on this component. Unity cannot start a
	/// coroutine on an inactive GameObject, and OpenProc only activates this object after its wait
	/// loop finishes.
	/// </summary>
	public override void Open(Action<bool> onComplete)
	{
		Singleton<OutGameManager>.I.StartCoroutine(this.OpenProc(onComplete));
	}

	/// <summary>
	/// onComplete is only ever invoked with true, from inside the character-load callback. The
	/// state becomes InnEnter at that same point, not when the wait loop ends.
	/// </summary>
	private IEnumerator OpenProc(Action<bool> onComplete)
	{
		// Cleared before the wait, so nothing reads a stale state while the panels are being
		// rebuilt.
		this.m_StateContext.State = null;
		// Polls once per frame with no timeout. If any of the three conditions never becomes true,
		// the screen never opens and onComplete is never called.
		while (!this.m_BGLoaded || !this.m_AssetsPrepared || this.m_DeckInfoModel == null)
		{
			yield return null;
		}
		this.InitUIPrefab();
		base.gameObject.SetActive(true);
		this.m_PlaceInn.SetActive(true);
		this.m_InnBG.gameObject.SetActive(true);
		this.m_WeaponShop.gameObject.SetActive(true);
		if (this.MenuInnTop != null)
		{
			this.MenuInnTop.Setup(this.m_DeckInfoModel, this.m_Assets);
		}
		// Hands the 3D root camera to the inn background. The outline settings give size 0.003 at
		// distance 0 and size 0.001 at distance 1. The load callback later sets CameraDist to
		// outlineMaxDistance, which is 1 here.
		Singleton<CameraManager>.I.root3D = this.m_InnBGCamera;
		Singleton<CameraManager>.I.outlineMinDistanceSize = 0.003f;
		Singleton<CameraManager>.I.outlineMaxDistanceSize = 0.001f;
		Singleton<CameraManager>.I.outlineMinDistance = 0f;
		Singleton<CameraManager>.I.outlineMaxDistance = 1f;
		foreach (UI_Inn.CharacterInfo info in this.m_InnCharacterInfos)
		{
			info.m_CharacterParent.transform.localPosition = UI_Inn.CharacterInfo.PosTopCharaIn;
		}
		// Takes the HandUnits list as it stands at this moment, and its characters are what gets
		// loaded.
		List<UnitModel.Param> tempHandUnits = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;
		this.LoadAsyncCharacter(tempHandUnits, delegate
		{
			Singleton<CameraManager>.I.CameraDist = Singleton<CameraManager>.I.outlineMaxDistance;
			Singleton<OutGameManager>.I.Menu.OpenTopMenu();
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
			Singleton<SoundManager>.I.Play(SoundManager.BGM.Menu, true, null, false, -1f);
			this.m_StateContext.ChangeState(UI_Inn.State.InnEnter);
			if (onComplete != null)
			{
				onComplete(true);
			}
		});
		// Runs once LoadAsyncCharacter returns, which is not necessarily after its callback has
		// fired.
		this.SetupLight();
		yield break;
	}

	private void SetupLight()
	{
		// Overwrites the global light direction each time the inn opens.
		Singleton<GraphicsManager>.I.lightDirection = new Vector4(-0.4f, 0f, 1f, 0f);
	}

	/// <summary>
	/// Snaps the top and bottom menus in with zero duration and moves the state machine to None
	/// before any object is hidden.
	/// </summary>
	public override void Close()
	{
		Singleton<OutGameManager>.I.Menu.ScreenInTopMenu(0f);
		Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu(0f);
		this.m_StateContext.ChangeState(UI_Inn.State.None);
		base.gameObject.SetActive(false);
		this.m_PlaceInn.SetActive(false);
		// The background and the weapon shop are null-checked because Close may run before
		// m_BGLoaded was ever true.
		if (null != this.m_InnBG)
		{
			this.m_InnBG.gameObject.SetActive(false);
		}
		if (null != this.m_WeaponShop)
		{
			this.m_WeaponShop.gameObject.SetActive(false);
		}
		// The enhance tree is destroyed outright rather than hidden, so nothing of it carries over
		// into the next Open.
		if (this.m_UnitEnhanceTree != null)
		{
			UnityEngine.Object.Destroy(this.m_UnitEnhanceTree.gameObject);
			this.m_UnitEnhanceTree = null;
		}
		// Only the character objects are destroyed, and the CharacterInfo entries stay in the
		// list. Unity's null check on m_Character then reports the destroyed characters as
		// missing.
		foreach (UI_Inn.CharacterInfo characterInfo in this.m_InnCharacterInfos)
		{
			if (characterInfo.m_Character != null)
			{
				UnityEngine.Object.Destroy(characterInfo.m_Character.gameObject);
			}
		}
		// Destroys every panel. The next Open recreates them through InitUIPrefab once OpenProc's
		// wait loop ends.
		this.DestroyUIPrefab();
	}
}
