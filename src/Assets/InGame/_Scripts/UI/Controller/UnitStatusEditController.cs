/*
 * Manages the unit-edit screens built under this object: the unit selection list, the weapon and
 * accessory equipment editors that share one preview camera and model, and the enhancement tree.
 * SetDeckData must run first, because the list setup, the editors and the weapon close path read
 * the stored decks. Each open screen sets OutGameManager.I.m_OnChangeScene so that a scene change
 * closes that screen before the scene continues. The scene's continuation is parked in
 * m_OnForceAction and run once the unit list closes, or run directly when there is no list. A
 * weapon change is saved through RequestWeaponUpdate, which refreshes the global player data, and
 * then LoadCharacterWeapon reloads the visible weapon models.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using App.Network;
using static Refer;


public class UnitStatusEditController : MonoBehaviour
{
	public UI_UnitSelectList UnitEditList { get { return m_UnitEditList; } }
	/// <summary>
	/// Set by CreateUnitEditList and cleared by DestroyUnitEditList; other methods test it for null
	/// to know whether the list screen exists.
	/// </summary>
	UI_UnitSelectList m_UnitEditList;
	/// <summary>
	/// Holds the continuation handed over by the scene-change hook. It is run after the open UI has
	/// been cancelled, either by the unit list's close callback or directly. Opening a new screen
	/// resets it to null so a stale continuation cannot run.
	/// </summary>
	Action m_OnForceAction;
	/// <summary>
	/// Close callback of the current equipment session, stored by ShowEquipmentEdit and run by the
	/// weapon and accessory close paths.
	/// </summary>
	Action m_OnCloseAction;

	/// <summary>
	/// When set, RequestWeaponUpdate passes the success continuation to this delegate instead of
	/// calling it, so the subscriber decides when to continue.
	/// </summary>
	public Action<Action> OnCompleteWeaponUpdateRequest;
	/// <summary>
	/// When set, receives m_OnCloseAction after a completed accessory save instead of
	/// m_OnCloseAction being run directly.
	/// </summary>
	public Action<Action> OnCompleteAccessoryUpdateRequest;

	/// <summary>
	/// State of one equipment session; LoadCharacterWeapon reads only UnitParam and WeaponParam, so
	/// it is also built on the fly for other hand units.
	/// </summary>
	private class EquipmentEditInfo
	{
		public UnitModel.Param UnitParam;
		public WeaponModel.Param WeaponParam;
		public AccessoryModel.Param AccessoryParam;
		public UI_WeaponEditList WeaponEditList;
		public UI_AccessoryEquipList AccessoryEquipList;
	}
	EquipmentEditInfo m_EquipmentInfo = new EquipmentEditInfo();

	private class SoulTreeEditInfo
	{
		public Player Player;
		public UnitModel.Param UnitParam;
		public UI_UnitEnhanceTree UnitEnchanceTree;
	}
	SoulTreeEditInfo m_SoulTreeInfo = new SoulTreeEditInfo();

	[SerializeField] Camera m_EditPlayerCamera;
	[SerializeField] Vector3 m_CameraLocalPosition;
	[SerializeField] float m_CameraDepth;
	/// <summary>
	/// Position handed to both editors for the shared preview model, so switching tabs keeps the
	/// model in the same place.
	/// </summary>
	readonly Vector3 ModelPosition = new Vector3(-0.1f, 0.0f, 9.0f);
	
	public void Awake()
	{
		// Applies the serialized camera placement and draw order once, before any editor uses the
		// camera.
		m_EditPlayerCamera.gameObject.transform.localPosition = m_CameraLocalPosition;
		m_EditPlayerCamera.depth = m_CameraDepth;
	}
	
	public void OnDestroy()
	{
		Clean();
	}
	
	/// <summary>
	/// Destroys whichever child screens currently exist and then unloads unused assets; the null
	/// checks let it run with any subset open.
	/// </summary>
	public void Clean()
	{
		if (m_EquipmentInfo.WeaponEditList != null)
		{
			Destroy(m_EquipmentInfo.WeaponEditList.gameObject);
		}

		if (m_EquipmentInfo.AccessoryEquipList != null)
		{
			Destroy(m_EquipmentInfo.AccessoryEquipList.gameObject);
		}

		if (m_SoulTreeInfo.UnitEnchanceTree != null)
		{
			Destroy(m_SoulTreeInfo.UnitEnchanceTree.gameObject);
		}

		if (m_UnitEditList != null)
		{
			Destroy(m_UnitEditList.gameObject);
		}

		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Toggles both the camera component and its GameObject so the preview is fully hidden while
	/// the list or tree is shown.
	/// </summary>
	public void SetEditPlayerCameraEnable(bool enable)
	{
		m_EditPlayerCamera.enabled = enable;
		m_EditPlayerCamera.gameObject.SetActive(enable);
	}

	/// <summary>
	/// Instantiates the list from a Resources path and wires its callbacks. With
	/// disableSoulAndWeapon set, the tree, weapon and accessory openers stay unassigned. Setup
	/// reads m_CurrentDeck.units, so SetDeckData has to run before this.
	/// </summary>
	public void SetupUnitEditList(string path,bool disableSoulAndWeapon, Action onCloseUnitEditList)
	{
		CreateUnitEditList(path);

		Action<UnitModel.Param, Action> openSoulTree = (unit, onclose) =>
		{
			Action onc = () =>
			{
				onclose();
			};
			ShowEnhanceTree(unit,onc);
		};

		if (!disableSoulAndWeapon)
		{
			m_UnitEditList.m_OpenSoulTree = openSoulTree;
			m_UnitEditList.m_OpenWeaponEdit = OpenWeaponEdit;
			m_UnitEditList.m_OpenAccessoryEdit = OpenAccessoryEdit;
		}

		m_UnitEditList.gameObject.SetActive(true);
		// Close order: the caller's callback, then list destruction, then any pending scene
		// continuation (run once and cleared), and finally removal of the hook.
		m_UnitEditList.Setup(m_CurrentDeck.units, disableSoulAndWeapon, (basedUnit, deckCharacters) =>
		{
			onCloseUnitEditList();
			DestroyUnitEditList();
			if (m_OnForceAction != null)
			{
				m_OnForceAction();
				m_OnForceAction = null;
			}

            OutGameManager.I.m_OnChangeScene = null;
		});

		
        // On a scene change, parks the continuation and cancels the list; the close callback above
        // then runs it.
        OutGameManager.I.m_OnChangeScene = (oncomplete) =>
        {
            m_OnForceAction = oncomplete;
            m_UnitEditList.OnCancelEvent(false);
        };
	}


	/// <summary>
	/// Turns the preview camera on and opens the editor with a default config. On close, the camera
	/// and input blocker are reset before the caller's callback runs.
	/// </summary>
	void OpenWeaponEdit(UnitModel.Param unit, Action onClose)
	{
		SetEditPlayerCameraEnable(true);
		
		ShowEquipmentEdit(unit, new ShowEquipmentEditConfig(), () =>
		{
			OnCloseEquipmentEdit(onClose);
		});
	}

	/// <summary>
	/// Clears the input blocker that RequestWeaponUpdate raises and hides the camera. It then puts
	/// back the unit-list scene-change hook, because the equipment editor replaced it or cleared
	/// it.
	/// </summary>
	void OnCloseEquipmentEdit(Action onClose)
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		SetEditPlayerCameraEnable(false);
		Util.SafeInvoke(onClose);
		
        OutGameManager.I.m_OnChangeScene = (oncomplete) =>
        {
            m_OnForceAction = oncomplete;
            m_UnitEditList.OnCancelEvent(false);
        };
	}

	/// <summary>
	/// Same as OpenWeaponEdit but starts on the accessory editor at the given slot index.
	/// </summary>
	void OpenAccessoryEdit(UnitModel.Param unit, Action onClose, int index)
	{
		SetEditPlayerCameraEnable(true);
		ShowEquipmentEdit(unit, new ShowEquipmentEditConfig() { equipmentType = ShowEquipmentEditConfig.EquipmentType.ACCESSORY, accessoryIndex = index }, () =>
        {
            OnCloseEquipmentEdit(onClose);
        });
	}
	
	List<DeckModel.Param> m_Decks;
	/// <summary>
	/// Stores the data read by SetupUnitEditList (current deck), ShowEquipmentEdit (all decks) and
	/// OnCloseWeaponEdit (current deck's hand units).
	/// </summary>
	public void SetDeckData(List<DeckModel.Param> decks, DeckModel.Param currentDeck)
	{
		m_Decks = decks;
		m_CurrentDeck = currentDeck;
	}
	DeckModel.Param m_CurrentDeck;

	/// <summary>
	/// Reopens an existing list and hides the preview camera; does nothing but clear the pending
	/// continuation when no list exists.
	/// </summary>
	public void OpenUnitEditList()
	{
		m_OnForceAction = null;

		if (m_UnitEditList != null)
		{
			m_UnitEditList.PreSetupOpen();
			SetEditPlayerCameraEnable(false);
		}

	}

	/// <summary>
	/// Loads the prefab by path, parents it under this object, and resets its scale and position so
	/// it aligns with the parent.
	/// </summary>
	void CreateUnitEditList(string path)
	{
		GameObject UnitEditList = Instantiate(Resources.Load(path)) as GameObject;
		UnitEditList.transform.parent = this.transform;
		UnitEditList.transform.localScale = Vector3.one;
		UnitEditList.transform.localPosition = Vector3.zero;
		m_UnitEditList = UnitEditList.GetComponent<UI_UnitSelectList>();
	}
	void DestroyUnitEditList()
	{
		Destroy(m_UnitEditList.gameObject);
		m_UnitEditList = null;
	}

	/// <summary>
	/// Replaces any previous editors with a new weapon and accessory pair sharing the preview
	/// camera. The weapon editor starts active and the accessory editor hidden; OnSwitchAccessory
	/// and OnSwitchWeapon move the shared model between them.
	/// </summary>
	public void ShowEquipmentEdit(UnitModel.Param unit, ShowEquipmentEditConfig config, Action onClose = null)
	{
		if (m_EquipmentInfo.WeaponEditList != null)
		{
			Destroy(m_EquipmentInfo.WeaponEditList.gameObject);
		}
		if (m_EquipmentInfo.AccessoryEquipList != null)
		{
			Destroy(m_EquipmentInfo.AccessoryEquipList.gameObject);
		}

		m_OnForceAction = null;

		m_EquipmentInfo.UnitParam = unit;
		m_OnCloseAction = onClose;

        UI_WeaponEditList weaponEditList = UI_WeaponEditList.Create(this.transform, m_EditPlayerCamera);
		UI_AccessoryEquipList accessoryEditList = UI_AccessoryEquipList.Create(this.transform, m_EditPlayerCamera);

        m_EquipmentInfo.WeaponEditList    = weaponEditList;
        m_EquipmentInfo.AccessoryEquipList = accessoryEditList;

		UnitModel.Param editUnit = unit;
		
		weaponEditList.gameObject.SetActive(true);

		// Candidates are stock weapons matching the card's weapon type, with the first default
		// weapon of that type put at index 0. Example: stock [A, B] plus default D gives [D, A,
		// B]; with no default the list stays [A, B].
		IEnumerable<WeaponModel.Param> ownedWeapons = GlobalDataManager.I.m_Player.stockWeapons.Where(w => w.WeaponType == editUnit.Card.WeaponType);
		List<WeaponModel.Param> ownWeaponsAndDefault = ownedWeapons.ToList();

		IEnumerable<WeaponModel.Param> defaultWeapons = GlobalDataManager.I.m_Environment.defaultWeapons.weapons.Where(w => w.WeaponType == editUnit.Card.WeaponType);
		WeaponModel.Param weapon = defaultWeapons.FirstOrDefault();
        if (weapon != null)
        {
            ownWeaponsAndDefault.Insert(0, weapon);
        }
		// Gathers every unit across all decks whose uwId is not "0"; a unit that appears in
		// several decks is added once per deck.
		List<UnitModel.Param> equipmentsWeapon = new List<UnitModel.Param>();
		m_Decks.ForEach(deck =>
		{
			IEnumerable<UnitModel.Param> units = deck.units.Where(u => u.uwId != "0");
			equipmentsWeapon.AddRange(units);
		});
		
		// The last argument is true only when the session was opened for an accessory slot.
		weaponEditList.Open(ownWeaponsAndDefault, ModelPosition, equipmentsWeapon, editUnit, config.equipmentType == ShowEquipmentEditConfig.EquipmentType.ACCESSORY);

		// Scene change during editing. If the weapon editor is showing, its close handler is
		// swapped for one that first saves a changed weapon and then cancels. Otherwise the
		// accessory editor handles the change. Both branches end by parking the continuation and
		// cancelling the unit list, or by running the continuation directly when there is no list.
		OutGameManager.I.m_OnChangeScene = (oncomplete) =>
		{
			SetEditPlayerCameraEnable(false);
			if (weaponEditList.gameObject.activeSelf)
			{
				weaponEditList.m_OnClose = selectedWeapon =>
				{
                    // A save is needed when a weapon was picked and either its uwId differs from
                    // the unit's or its appearance changed; a null pick never saves.
                    bool isNeedServerConnection = selectedWeapon != null && (selectedWeapon.uwId != editUnit.Weapon.uwId || weaponEditList.m_IsWeaponAppearanceChanged);
					if (isNeedServerConnection)
					{
						OutGameManager.I.RequestCardUpdateFavorite(() =>
						{
                            var sendParam = new DeckUpdateEquipmentSendParam();
                            sendParam.ueid = editUnit.ueId;
                            sendParam.uwid = selectedWeapon.uwId;
                            // Success and failure continue the same way, so a failed save never
                            // blocks leaving the scene.
                            RequestWeaponUpdate(sendParam, () =>
                            {
                                m_OnForceAction = oncomplete;
                                if (m_UnitEditList != null)
                                {
                                    m_UnitEditList.OnCancelEvent(false);
                                }
                                else
                                {
                                    m_OnForceAction();
                                }
                            },
                            () =>
                            {
                                m_OnForceAction = oncomplete;
                                if (m_UnitEditList != null)
                                {
                                    m_UnitEditList.OnCancelEvent(false);
                                }
                                else
                                {
                                    m_OnForceAction();
                                }
                            });
						});
					}
					else
					{
						m_OnForceAction = oncomplete;
						if (m_UnitEditList != null)
						{
							m_UnitEditList.OnCancelEvent(false);
						}
						else
						{
							m_OnForceAction();
						}
					}
				};

				weaponEditList.OnCancelEvent(false);
			}
			else
			{
				Action onForceAction = () =>
				{
					m_OnForceAction = oncomplete;
					if (m_UnitEditList != null)
					{
						m_UnitEditList.OnCancelEvent(false);
					}
					else
					{
						m_OnForceAction();
					}
				};

				accessoryEditList.OnChangeScene(onForceAction);
			}
		};

		// Normal handlers; the scene-change hook overrides m_OnClose only at the moment it fires.
		weaponEditList.m_OnClose = OnCloseWeaponEdit;
        weaponEditList.m_OnSwitchAccessory = OnSwitchAccessory;
        weaponEditList.m_OnUpdateWeapon = OnUpdateWeapon;

        accessoryEditList.gameObject.SetActive(false);
        accessoryEditList.Setup(editUnit, config.accessoryIndex);

        // Must run after m_OnCloseAction is stored, because the helper argument captures its
        // current value.
        SetupOnCloseAccessoryEdit(accessoryEditList, editUnit);
		accessoryEditList.m_OnSwitchWeapon = this.OnSwitchWeapon;
		
		// Must follow the m_OnSwitchWeapon assignment above, because that delegate's value is
		// captured here.
		SetupOnUpdateAccessory(accessoryEditList, editUnit);
	}

	/// <summary>
	/// Reads the snatch state before the editors are destroyed, since both values live on the
	/// weapon editor.
	/// </summary>
	void OnCloseWeaponEdit(WeaponModel.Param weapon)
	{
		OutGameManager.I.m_OnChangeScene = null;

		// ひき抜かれ状態だったか
		bool isSnatch = m_EquipmentInfo.WeaponEditList.m_IsWeaponAppearanceChanged;
		UnitModel.Param snatchedUnit = m_EquipmentInfo.WeaponEditList.GetSnatchedUnit();

		Destroy(m_EquipmentInfo.WeaponEditList.gameObject);
		m_EquipmentInfo.WeaponEditList = null;

		Destroy(m_EquipmentInfo.AccessoryEquipList.gameObject);
		m_EquipmentInfo.AccessoryEquipList = null;

		// 更新必要かどうか
		bool isChanged = false;
		// 違う場合は更新してあげる
		if (weapon != null)
        {
			// Example: the picked uwId differs from the unit's current weapon, so a save is
			// needed; with the same uwId, a save is needed only when snatched.
			isChanged = weapon.uwId != m_EquipmentInfo.UnitParam.Weapon.uwId || isSnatch;
        }

		bool isChangedSub = isSnatch;
		// もしひき抜き状態なら必ずサブも更新する
		isSnatch = false;

		// Also reloads the other hand units when any of them currently holds the picked weapon.
		if(isChanged)
		{
			foreach(UnitModel.Param unit in m_CurrentDeck.HandUnits)
			{
				if(unit.Weapon.uwId == weapon.uwId)
				{
					isChangedSub = true;
					break;
				}
			}
		}
	 
		if (isChanged)
		{
			OutGameManager.I.RequestCardUpdateFavorite(() =>
			{
                var sendParam = new DeckUpdateEquipmentSendParam();
                sendParam.ueid = m_EquipmentInfo.UnitParam.ueId;
                sendParam.uwid = weapon.uwId;
                RequestWeaponUpdate(sendParam, () =>
                {
					// After a successful save, reloads every other hand unit's current weapon,
					// skipping the edited card by cId.
					if (isChangedSub)
					{
						foreach (UnitModel.Param unit in m_CurrentDeck.HandUnits)
						{
							if (unit.Card.cId != m_EquipmentInfo.UnitParam.Card.cId)
							{
								LoadCharacterWeapon(new EquipmentEditInfo { UnitParam = unit, WeaponParam = unit.Weapon });
							}
						}
					}

                    // Loads the picked weapon on the edited unit; if a unit was snatched, it is
                    // reloaded again with its type's default weapon before closing.
                    m_EquipmentInfo.WeaponParam = weapon;
                    LoadCharacterWeapon(m_EquipmentInfo, () =>
                    {
                        // ひき抜かれている状態でなければ最後まで更新
                        if (snatchedUnit == null)
                        {
                            if (m_OnCloseAction != null)
                            {
                                m_OnCloseAction();
                            }
                        }
                        else
                        {
                            // 抜かれているキャラは死んでいるので死にモデルに戻す
                            WeaponModel.Param defaultWeapon = WeaponModel.GetDefaultWeapon(weapon.WeaponType);
                            m_EquipmentInfo.WeaponParam = defaultWeapon;
                            LoadCharacterWeapon(m_EquipmentInfo, m_OnCloseAction);
                        }
                    });
                },
                m_OnCloseAction);
			});
		}
		else
		{
			if (m_OnCloseAction != null)
			{
				m_OnCloseAction();
			}
		}
	}

	/// <summary>
	/// Activates the weapon editor, moves the shared preview Player from the accessory editor to it
	/// at ModelPosition, resumes it, and then hides the accessory editor.
	/// </summary>
	void OnSwitchWeapon()
	{
		m_EquipmentInfo.WeaponEditList.gameObject.SetActive(true);
		
		m_EquipmentInfo.WeaponEditList.SetModelParent(m_EquipmentInfo.AccessoryEquipList.Player, ModelPosition);
		m_EquipmentInfo.WeaponEditList.Resume();
		m_EquipmentInfo.AccessoryEquipList.gameObject.SetActive(false);
	}

	/// <summary>
	/// Saves a new weapon before switching to the accessory tab. Only the uwId is compared here,
	/// and on success the local UnitParam.Weapon is updated so later comparisons see the new
	/// weapon. Every path, including failure, ends on the accessory tab.
	/// </summary>
	void OnUpdateWeapon(WeaponModel.Param weapon)
	{
		bool isChange = weapon != null && weapon.uwId != m_EquipmentInfo.UnitParam.Weapon.uwId;
		if (isChange)
		{
			OutGameManager.I.RequestCardUpdateFavorite(() =>
            {
                var sendParam = new DeckUpdateEquipmentSendParam();
                sendParam.ueid = m_EquipmentInfo.UnitParam.ueId;
                sendParam.uwid = weapon.uwId;

                RequestWeaponUpdate(sendParam, () =>
                {
                    m_EquipmentInfo.UnitParam.Weapon = weapon;

                    UnitModel.Param snatchedUnit = m_EquipmentInfo.WeaponEditList.GetSnatchedUnit();

                    m_EquipmentInfo.WeaponParam = weapon;
                    LoadCharacterWeapon(m_EquipmentInfo, () => 
                    {
                        if (snatchedUnit == null)
                        {
                            m_EquipmentInfo.WeaponEditList.m_OnSwitchAccessory();
                        }
                        else
                        {
                            // 抜かれているキャラは死んでいるので死にモデルに戻す
                            WeaponModel.Param defaultWeapon = WeaponModel.GetDefaultWeapon(weapon.WeaponType);
                            m_EquipmentInfo.WeaponParam = defaultWeapon;
                            LoadCharacterWeapon(m_EquipmentInfo);
                            m_EquipmentInfo.WeaponEditList.m_OnSwitchAccessory();
                        }
                        // Clears the blocker raised by RequestWeaponUpdate once the models have
                        // loaded.
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    });
                },
                () =>
                {
                    m_EquipmentInfo.WeaponEditList.m_OnSwitchAccessory();
                });
			});
		}
		else
		{
			m_EquipmentInfo.WeaponEditList.m_OnSwitchAccessory();
		}
	}
	
	/// <summary>
	/// atFirst tears down both editors and removes the hook before the helper proceeds. Completion
	/// goes through OnCompleteAccessoryUpdateRequest when it is set, and failure or keep run the
	/// stored close callback.
	/// </summary>
	void SetupOnCloseAccessoryEdit(UI_AccessoryListBase accessoryEditList, UnitModel.Param editUnit)
	{
		var arg = new AccessoryEditHelper.Argument();
		arg.ui = accessoryEditList;
		arg.editUnit = editUnit;
		arg.atFirst = () =>
		{
			OutGameManager.I.m_OnChangeScene = null;

			Destroy(m_EquipmentInfo.WeaponEditList.gameObject);
			m_EquipmentInfo.WeaponEditList = null;

			Destroy(m_EquipmentInfo.AccessoryEquipList.gameObject);
			m_EquipmentInfo.AccessoryEquipList = null;		
		};
		arg.onComplete = () =>
		{
			if (OnCompleteAccessoryUpdateRequest != null)
			{
				Util.SafeInvoke(OnCompleteAccessoryUpdateRequest, m_OnCloseAction);
			}
			else
			{
				Util.SafeInvoke(m_OnCloseAction);
			}
		};
		arg.onFailed = m_OnCloseAction;
		arg.onKeep = m_OnCloseAction;
		AccessoryEditHelper.SetOnClose(arg);
	}

	/// <summary>
	/// Mirror of OnSwitchWeapon: the shared model moves into the accessory editor, which is
	/// activated before the weapon editor is hidden.
	/// </summary>
	void OnSwitchAccessory()
	{
		m_EquipmentInfo.AccessoryEquipList.gameObject.SetActive(true);
		m_EquipmentInfo.AccessoryEquipList.SetModelParent(m_EquipmentInfo.WeaponEditList.Player, ModelPosition);
		m_EquipmentInfo.AccessoryEquipList.Resume();
		m_EquipmentInfo.WeaponEditList.gameObject.SetActive(false);
	}

	/// <summary>
	/// On success, copies the accessory ids of the unit with the same ucId in the player's first
	/// deck into editUnit. It then refreshes the accessory cache and returns to the weapon tab;
	/// failure or keep just return to the weapon tab.
	/// </summary>
	void SetupOnUpdateAccessory(UI_AccessoryListBase ui, UnitModel.Param editUnit)
	{
		var arg = new AccessoryEditHelper.Argument();
		arg.ui = ui;
		arg.editUnit = editUnit;
		arg.onComplete = () =>
		{
			editUnit.SetUaIds( GlobalDataManager.I.m_Player.decks[0].units.FirstOrDefault(u => u.ucId == editUnit.ucId).CreateUaidArray() );
			m_EquipmentInfo.UnitParam.RefreshAccessoriesCache(GlobalDataManager.I.m_Player.stockAccessories);
            m_EquipmentInfo.AccessoryEquipList.m_OnSwitchWeapon();
        };
		arg.onFailed = m_EquipmentInfo.AccessoryEquipList.m_OnSwitchWeapon;
		arg.onKeep = m_EquipmentInfo.AccessoryEquipList.m_OnSwitchWeapon;
		AccessoryEditHelper.SetOnUpdate(arg);		
	}

	/// <summary>
	/// Collects model refreshes for the matching selected unit in the list and for the area's field
	/// character. If neither matches, onClose runs without loading anything. Otherwise the weapon
	/// assets are unloaded and reloaded asynchronously before the refreshes and onClose run.
	/// </summary>
	void LoadCharacterWeapon(EquipmentEditInfo editInfo, Action onClose = null)
	{
		Action onLoaded = null;

		if (m_UnitEditList != null)
		{
			for (int i = 0, max = m_UnitEditList.SelectUnits.Length; i < max; ++i)
			{
				UnitModel.Param unit = m_UnitEditList.SelectUnits[i];
				if (unit == null)
				{
					continue;
				}

				if (unit.UcId == editInfo.UnitParam.UcId)
				{
					// Only the first selected unit with a matching UcId is refreshed, because of
					// the break.
					onLoaded += () => m_UnitEditList.SetupWeapon(editInfo.UnitParam, editInfo.WeaponParam);
					break;
				}
			}
		}

        if (OutGameManager.I.GetCurrentScene() == OutGameManager.Scene.Area)
        {
            UI_Area area = (UI_Area)OutGameManager.I.CurrentGroup;
            if (area != null && area.m_MapInfo.m_Character.unit.UcId == editInfo.UnitParam.UcId)
            {
                onLoaded += () =>
                { 
                    area.m_MapInfo.m_Character.SetupWeapon(editInfo.WeaponParam);
                };
            }
        }

		if (onLoaded == null)
		{
			if (onClose != null)
			{
				onClose();
			}

			return;
		}

		List<string> weaponPaths = new List<string>();
		weaponPaths.Add(WeaponModel.GetModelPath(editInfo.WeaponParam.appearanceId));
		// DoubleSword needs a second model path, requested with the extra true flag.
		if (editInfo.WeaponParam.WeaponType == Refer.WeaponType.DoubleSword)
		{
			weaponPaths.Add(WeaponModel.GetModelPath(editInfo.WeaponParam.appearanceId, true));
		}


		Singleton<ResourceManager>.I.Unload(weaponPaths, this);
		StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(weaponPaths, this, assets =>
		{
			if (assets.Error != App.Network.Error.NONE)
			{
				// On a load error, Yes retries the whole method with the same arguments and No
				// goes to the Fatal scene; onClose runs only after a later success.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, (sel) =>
				{
					if (sel == Dialog.Result.Yes)
					{
						LoadCharacterWeapon(editInfo, onClose);
					}
					else 
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}

			onLoaded();
			if (onClose != null)
			{
				onClose();
			}
		}));
	}

	/// <summary>
	/// Raises the input blocker and sends the update; success paths leave the blocker raised for
	/// the caller to clear.
	/// </summary>
	void RequestWeaponUpdate(DeckUpdateEquipmentSendParam sendParam, Action onComplete, Action onFailed)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		NetworkManager.I.Request<DeckUpdateEquipmentSendParam, DeckUpdateEquipmentModel>(DeckUpdateEquipmentModel.URL, sendParam, ret =>
        {
            // These two deck errors show an OK dialog, clear the blocker, and call onFailed.
            if (ret.Error == App.Network.Error.ERR_DECK_NO_SET_CARD 
				|| ret.Error == App.Network.Error.ERR_DECK_NO_SET_WEAPON)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (s) =>
                {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    onFailed();
                });
            }
            else if (ret.Error != App.Network.Error.NONE)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (s) =>
                {
                    if (s == Dialog.Result.Yes)
                    {
                        // Yes resends the same parameters recursively with the blocker still
                        // raised; No clears it and goes to the Fatal scene.
                        RequestWeaponUpdate(sendParam, onComplete, onFailed);
                    }
                    else
                    {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            }
            else
            {
                // Replaces the stock cards and decks with the server result and refreshes the
                // decks before any continuation runs.
                Singleton<GlobalDataManager>.I.m_Player.SetStockCards(ret.result.cards);
				Singleton<GlobalDataManager>.I.m_Player.SetDecks(ret.result.decks);
				Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

				if (OnCompleteWeaponUpdateRequest != null)
				{
					OnCompleteWeaponUpdateRequest(onComplete);
				}
				else
				{
					if (onComplete != null)
					{
						onComplete();
					}
				}
            }
        });
    }

	public void ShowEnhanceTree(UnitModel.Param unit, Action onClose = null)
	{
		// Runs as a coroutine because the model for the enhancement board has to load first.
		StartCoroutine(ShowEnhanceTree_Impl(unit, onClose));
	}

	IEnumerator ShowEnhanceTree_Impl(UnitModel.Param unit, Action onClose = null)
	{
		yield return StartCoroutine(CharacterManager.I.LoadUnitForSoulBoard(unit));
		// Spawns the model at the origin on the Player layer and parents it under this object; the
		// close action destroys it before the caller's callback.
		Player chara = CharacterManager.I.PopSoulBoardPlayer(unit, Vector3.zero, Quaternion.identity, LayerMask.NameToLayer("Player"));
		chara.gameObject.transform.parent = transform;
		chara.gameObject.transform.localScale = Vector3.one;
		chara.gameObject.transform.localPosition = Vector3.zero;
		chara.gameObject.transform.localRotation = Quaternion.identity;
		Action close = () => 
		{
			Destroy(chara.gameObject);
			if (onClose != null)
			{
				onClose();
			}
		};
		ShowEnhanceTree(chara, unit, close);
	}

	/// <summary>
	/// Replaces any open tree, hides the unit list and both menus, and opens the tree for the
	/// spawned model. The tree's close handler reverses each of these steps before running onClose.
	/// </summary>
	void ShowEnhanceTree(Player chara, UnitModel.Param unit, Action onClose = null)
	{
		m_OnForceAction = null;

		m_SoulTreeInfo.Player = chara;
		m_SoulTreeInfo.UnitParam = unit;

		if (m_SoulTreeInfo.UnitEnchanceTree != null)
		{
			Destroy(m_SoulTreeInfo.UnitEnchanceTree.gameObject);
			m_SoulTreeInfo.UnitEnchanceTree = null;

		}

		if (m_UnitEditList != null)
		{
			m_UnitEditList.gameObject.SetActive(false);
		}

		m_SoulTreeInfo.UnitEnchanceTree = UI_UnitEnhanceTree.Create(this.transform);

		OutGameManager.I.Menu.CloseTopMenu();
		OutGameManager.I.Menu.CloseBottomMenu();

		m_SoulTreeInfo.UnitEnchanceTree.m_OnClose = () =>
		{
			if (OutGameManager.I.GetCurrentScene() == OutGameManager.Scene.Area)
			{
				UI_Area area = (UI_Area)OutGameManager.I.CurrentGroup;
				if (area != null)
				{
					Player player = area.m_MapInfo.m_Character;
					if (player != null)
					{
						// Dress-upは踊ってるかもしれないので初期モーションに戻す
                        if( player.IsAdvancedJob() && GlobalDataManager.I.IsDeckEditFormChanged )
						{
							player.currentAnimationName = player.unit.GetIdleMotion(0, player.jobStyleScene);
                        }
						// Restarts the area character's animation from its current animation name,
						// which may just have been reset to the idle motion.
						Motion.ResetAnimation(player.animation, player.currentAnimationName);
					}
				}
			}

			OutGameManager.I.Menu.OpenTopMenu();
			OutGameManager.I.Menu.OpenBottomMenu();

			if (m_UnitEditList != null)
			{
				m_UnitEditList.gameObject.SetActive(true);
			}

			Destroy(m_SoulTreeInfo.UnitEnchanceTree.gameObject);
			m_SoulTreeInfo.UnitEnchanceTree = null;

			if (onClose != null)
			{
				onClose();
			}
		};

		m_SoulTreeInfo.UnitEnchanceTree.Open(chara, unit);
	}
}
