/*
 * Adds the inn screen's behaviour to UI_Inn. It keeps one CharacterInfo per stand position, loads
 * or reuses each position's character model for the deck units, swaps a character's weapon after
 * loading its models, and makes characters walk or emote. It also drives equipment editing with
 * weapon and accessory lists that hand control to each other, sends weapon equip and trade
 * requests whose error dialogs either retry or go to the fatal scene, animates the background
 * blur, and sets up the state handlers' screens. LoadAsync prepares the background, the weapon
 * shop, the deck info and the banner assets, and Cleanup releases all of them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 宿屋（ピースが使うが、どのピースにも無かったメンバー）
/// </summary>
public partial class UI_Inn : UIController
{
	/// <summary> 立ち位置番号のキャラクター情報 </summary>
	public CharacterInfo GetCharacterInfoByPlacementIndex(int placementIndex)
	{
		// Returns the first info whose placement index matches, or null. LoadAsyncCharacter
		// assigns indices in order from 0, so index i is also list position i.
		return m_InnCharacterInfos.Find(o => o.m_PlacementIndex == placementIndex);
	}

	/// <summary> キャラクターを指定位置まで歩かせる（speedRate: 歩く速さの倍率）。移動中は iTween "walk" が動いている </summary>
	public void WalkCharacter(CharacterInfo info, Vector3 position, float speedRate = 1f)
	{
		if (info == null || info.m_CharacterParent == null)
		{
			return;
		}
		GameObject parent = info.m_CharacterParent;
		// Any running walk tween is stopped first, so two MoveTo calls never move the parent at
		// once; this happens even when the distance check below returns early.
		iTween.StopByName(parent, "walk");

		// The direction is measured in the parent's local space with the height removed, so the
		// character only turns around the vertical axis.
		Vector3 dir = position - parent.transform.localPosition;
		dir.y = 0f;
		// Targets closer than 0.01 units (squared length below 0.0001) are ignored, which also
		// keeps a zero vector away from LookRotation.
		if (dir.sqrMagnitude < 0.0001f)
		{
			return;
		}
		// The character object only turns and plays its walk motion; the tween below moves the
		// parent, and the character moves with it.
		if (info.m_Character != null)
		{
			info.m_Character.transform.rotation = Quaternion.LookRotation(dir);
			info.m_Character.PlayMotionWalk();
		}
		// On arrival the character turns to face Vector3.back and goes back to its idle motion.
		System.Action onArrive = () =>
		{
			if (info.m_Character != null)
			{
				info.m_Character.transform.rotation = Quaternion.LookRotation(Vector3.back);
				info.m_Character.PlayMotionIdle();
			}
		};
		// Speed is the class walk speed times speedRate; for example, a walk speed of 2 at rate
		// 1.5 gives 3 units per second. Linear easing keeps the pace steady, and the "walk" name
		// lets the next call stop this tween.
		iTween.MoveTo(parent, iTween.Hash(
			"name", "walk",
			"position", position,
			"islocal", true,
			"speed", m_TestCharacterWalkSpeed * speedRate,
			"easetype", iTween.EaseType.linear,
			"oncomplete", onArrive));
	}

	/// <summary>
	/// 編成ユニットのキャラクターを読み込んで立ち位置ごとに用意する（変わっていないキャラクターはそのまま）
	/// </summary>
	public void LoadAsyncCharacter(List<UnitModel.Param> units, System.Action onComplete)
	{
		// 立ち位置の数だけキャラクター情報を用意
		while (m_InnCharacterInfos.Count < CharacterInfo.CharaStandPosTable.Length)
		{
			// Each new info takes the next index and gets an empty parent object under the inn
			// place, starting at PosTopCharaIn. Existing infos and their parents are kept and
			// reused.
			CharacterInfo newInfo = new CharacterInfo();
			newInfo.m_PlacementIndex = m_InnCharacterInfos.Count;
			newInfo.m_CharacterParent = new GameObject("InnCharacter" + newInfo.m_PlacementIndex);
			newInfo.m_CharacterParent.transform.parent = m_PlaceInn.transform;
			newInfo.m_CharacterParent.transform.localPosition = CharacterInfo.PosTopCharaIn;
			m_InnCharacterInfos.Add(newInfo);
		}

		for (int i = 0; i < m_InnCharacterInfos.Count; i++)
		{
			CharacterInfo info = m_InnCharacterInfos[i];
			// Units map to positions by list index. Positions past the end of units, or every
			// position when units is null, get no unit.
			UnitModel.Param unit = (units != null && i < units.Count) ? units[i] : null;
			// A missing unit has an empty model path, so a unit that appears or disappears also
			// counts as a model change in the check below.
			string model = (unit != null) ? CardModel.Param.GetModelPath(unit.Card.GetModelId(), CardModel.Param.JobStyleScene.Inn) : string.Empty;

			// ユニット・モデルが変わった、あるいはモーションの作り直しが必要ならキャラクターを破棄
			if (unit == null || info.m_Unit == null || info.m_Unit.ueId != unit.ueId || info.m_ModelPath != model || info.isMotionChanged)
			{
				// Only the model instance is destroyed; the parent stays for reuse. Clearing
				// isMotionChanged here means one weapon change forces exactly one rebuild.
				if (info.m_Character != null)
				{
					Destroy(info.m_Character.gameObject);
					info.m_Character = null;
				}
				info.isMotionChanged = false;
			}
			// Unit and path are stored even when unchanged, so the coroutine later loads only the
			// positions that have a unit but no character.
			info.m_Unit = unit;
			info.m_ModelPath = model;
		}

		// Records the hand's ueIds in order, with an empty string for each null entry, replacing
		// the previous record.
		m_LastHandUnitUeIds.Clear();
		if (units != null)
		{
			for (int i = 0; i < units.Count; i++)
			{
				m_LastHandUnitUeIds.Add(units[i] != null ? units[i].ueId : string.Empty);
			}
		}
		// The loading continues as a coroutine on this component, which calls onComplete after it
		// has filled the positions.
		StartCoroutine(LoadAsyncCharacterImpl(onComplete));
	}

	private IEnumerator LoadAsyncCharacterImpl(System.Action onComplete)
	{
		// Collects only units whose character was destroyed or never made, so unchanged positions
		// cost no loading.
		List<UnitModel.Param> loadUnits = new List<UnitModel.Param>();
		foreach (CharacterInfo info in m_InnCharacterInfos)
		{
			if (info.m_Unit != null && info.m_Character == null)
			{
				loadUnits.Add(info.m_Unit);
			}
		}
		// Waits until the character manager has loaded all the needed units before any of them are
		// popped.
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnitsForInn(loadUnits));

		foreach (CharacterInfo info in m_InnCharacterInfos)
		{
			if (info.m_Unit == null || info.m_Character != null)
			{
				continue;
			}
			// A null pop leaves that position empty but does not stop the other positions.
			Player chara = Singleton<CharacterManager>.I.PopInnCharacter(info.m_Unit, Vector3.zero, Quaternion.identity, LayerMask.NameToLayer("Player"));
			if (chara == null)
			{
				continue;
			}
			// The character is placed under its position's parent with an identity local
			// transform, so the parent alone decides where it stands.
			chara.transform.parent = info.m_CharacterParent.transform;
			chara.transform.localPosition = Vector3.zero;
			chara.transform.localRotation = Quaternion.identity;
			chara.transform.localScale = Vector3.one;
			info.m_Character = chara;
		}

		if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary> 先頭（立ち位置0）のキャラクターの武器を差し替える </summary>
	public void LoadCharacterWeapon(WeaponModel.Param weapon, System.Action onComplete = null)
	{
		// Uses the unit at placement 0; if there is none, the overload below only calls
		// onComplete.
		CharacterInfo info = GetCharacterInfoByPlacementIndex(0);
		LoadCharacterWeapon(info != null ? info.m_Unit : null, weapon, onComplete);
	}

	/// <summary> ユニットのキャラクターの武器を、モデルを読み込んでから差し替える </summary>
	public void LoadCharacterWeapon(UnitModel.Param unit, WeaponModel.Param weapon, System.Action onComplete)
	{
		// Matches the position by ueId, not by reference, so a different Param object for the same
		// unit still finds its character.
		CharacterInfo info = (unit == null) ? null : m_InnCharacterInfos.Find(o => o.m_Unit != null && o.m_Unit.ueId == unit.ueId);
		// With no matching loaded character or no weapon, onComplete still runs at once, so a
		// caller's continuation is not lost.
		if (info == null || info.m_Character == null || weapon == null)
		{
			if (onComplete != null)
			{
				onComplete();
			}
			return;
		}
		StartCoroutine(LoadCharacterWeaponImpl(info, weapon, onComplete));
	}

	private IEnumerator LoadCharacterWeaponImpl(CharacterInfo info, WeaponModel.Param weapon, System.Action onComplete)
	{
		// Extended weapon data is loaded only for weapons with a positive styleId.
		if (0 < weapon.styleId)
		{
			yield return StartCoroutine(Singleton<CharacterManager>.I.LoadWeaponExtendData(weapon));
		}
		List<string> paths = new List<string>();
		// The model path for appearanceId is always requested; a DoubleSword also requests the
		// path from the overload called with true.
		paths.Add(WeaponModel.GetModelPath(weapon.appearanceId));
		if (weapon.WeaponType == Refer.WeaponType.DoubleSword)
		{
			paths.Add(WeaponModel.GetModelPath(weapon.appearanceId, true));
		}
		// Waits for the models, requested with this component as owner, before SetupWeapon runs;
		// Cleanup later unloads that owner's resources.
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));

		// The character may have been destroyed during the wait, so it is checked again;
		// onComplete runs in either case.
		if (info.m_Character != null)
		{
			info.m_Character.SetupWeapon(weapon);
			// 武器が変わったので次の読み込みでモーションを作り直す
			info.isMotionChanged = true;
		}
		if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary> 武器を外したユニットのキャラクターにデフォルト武器を持たせる </summary>
	public void SetDefaultWeaponInnCharacter(WeaponModel.Param weapon, UnitModel.Param unit)
	{
		if (unit == null || unit.Card == null)
		{
			return;
		}
		// The replacement is the default weapon for the card's weapon type, loaded with no
		// completion callback.
		LoadCharacterWeapon(unit, WeaponModel.GetDefaultWeapon(unit.Card.WeaponType), null);
	}

	/// <summary> 立ち位置のキャラクターにエモーションをさせる（種類はランダム） </summary>
	public void CharacterEmotion(int placementIndex)
	{
		CharacterInfo info = GetCharacterInfoByPlacementIndex(placementIndex);
		if (info == null || info.m_Character == null)
		{
			return;
		}
		// Picks evenly among all EmotionType values; the int overload of Random.Range excludes its
		// upper bound, so the index stays within 0 to Length - 1.
		System.Array types = System.Enum.GetValues(typeof(Refer.EmotionType));
		info.m_Character.PlayEmotion((Refer.EmotionType)types.GetValue(Random.Range(0, types.Length)));
	}

	/// <summary> メニューのボタンを現在のステートに伝える </summary>
	public void OnButton(GameObject buttonObj)
	{
		// The button is ignored when there is no state context or no current state.
		if (m_StateContext != null && m_StateContext.State != null)
		{
			m_StateContext.State.OnButton(buttonObj);
		}
	}

	/// <summary> 全体の入力ブロック（OverAll）の有効・無効 </summary>
	public void SetOverAll(bool bEnable)
	{
		m_OverAll.SetActive(bEnable);
	}

	/// <summary> 背景ブラー・背景アルファの変化設定 </summary>
	public class BlurConfig
	{
		public float time;
		public float valueFrom;
		public float valueTo;
		/// <summary>
		/// Multiplies the interpolated value; the default of 1 makes blurSpread equal that value.
		/// </summary>
		public float blurSpread = 1.0f;
		/// <summary>
		/// When true, the background sprite's alpha is scaled by the same interpolated value.
		/// </summary>
		public bool doChangeAlpha;
	}

	/// <summary> ブラーの強さ（と背景スプライトのアルファ）を valueFrom から valueTo へ time 秒で変える。0 で終わればブラーを外す </summary>
	public IEnumerator ExecuteBlurAndAlpha(BlurEffect blur, BlurConfig config)
	{
		// Each frame applies the value interpolated by elapsed time; for example, from 0 to 1 over
		// 0.5 s, the frame at 0.25 s applies 0.5. The loop is skipped entirely when time is zero
		// or less.
		float elapsed = 0f;
		while (elapsed < config.time)
		{
			ApplyBlurAndAlpha(blur, config, Mathf.Lerp(config.valueFrom, config.valueTo, elapsed / config.time));
			elapsed += Time.deltaTime;
			yield return null;
		}
		// The end value is applied after the loop because the last frame's interpolation usually
		// stops short of valueTo.
		ApplyBlurAndAlpha(blur, config, config.valueTo);
		// Ending at 0 or below destroys the BlurEffect component itself.
		if (blur != null && config.valueTo <= 0f)
		{
			Destroy(blur);
		}
	}

	private void ApplyBlurAndAlpha(BlurEffect blur, BlurConfig config, float value)
	{
		if (blur != null)
		{
			// The spread is blurSpread times value; for example, 2 × 0.5 gives 1.
			blur.blurSpread = config.blurSpread * value;
		}
		if (config.doChangeAlpha && m_InnSpriteBG != null)
		{
			// Alpha is scaled from the stored base alpha rather than the current one, so repeated
			// runs do not compound it.
			m_InnSpriteBG.alpha = m_InnSpriteBGAlpha * value;
		}
	}

	/// <summary> 育成ツリーを開く（キャラクター指定） </summary>
	public void ShowEnhanceTree(Player chara, UnitModel.Param unit, System.Action onClose)
	{
		// Any tree that is already open is destroyed first, so only one exists at a time.
		if (m_UnitEnhanceTree != null)
		{
			Destroy(m_UnitEnhanceTree.gameObject);
			m_UnitEnhanceTree = null;
		}
		m_UnitEnhanceTree = UI_UnitEnhanceTree.Create(transform.parent);
		// The bottom menu stays hidden while the tree is open; the close callback reopens it
		// before calling onClose.
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
		m_UnitEnhanceTree.m_OnClose = () =>
		{
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
			// On close the tree is destroyed and the field cleared, so the next open starts from a
			// new instance.
			if (m_UnitEnhanceTree != null)
			{
				Destroy(m_UnitEnhanceTree.gameObject);
				m_UnitEnhanceTree = null;
			}
			if (onClose != null)
			{
				onClose();
			}
		};
		m_UnitEnhanceTree.Open(chara, unit);
	}

	/// <summary> 育成ツリーを開く（ソウルボード用キャラクターを読み込んで作る） </summary>
	public void ShowEnhanceTree(UnitModel.Param unit, System.Action onClose)
	{
		StartCoroutine(ShowEnhanceTreeImpl(unit, onClose));
	}

	private IEnumerator ShowEnhanceTreeImpl(UnitModel.Param unit, System.Action onClose)
	{
		// Loads the unit's soul board data, then pops a player for it under this UI with an
		// identity local transform.
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnitForSoulBoard(unit));

		Player chara = Singleton<CharacterManager>.I.PopSoulBoardPlayer(unit, Vector3.zero, Quaternion.identity, LayerMask.NameToLayer("Player"));
		chara.transform.parent = transform;
		chara.transform.localScale = Vector3.one;
		chara.transform.localPosition = Vector3.zero;
		chara.transform.localRotation = Quaternion.identity;

		// This call owns the popped character: the close callback destroys it before passing on to
		// onClose.
		ShowEnhanceTree(chara, unit, () =>
		{
			Destroy(chara.gameObject);
			if (onClose != null)
			{
				onClose();
			}
		});
	}

	/// <summary> 装備編集でのキャラクターモデルの位置 </summary>
	private static readonly Vector3 EquipmentEditModelPosition = new Vector3(-0.1f, 0.0f, 9.0f);

	/// <summary>
	/// 装備編集（武器／アクセサリー）を開く。武器とアクセサリーの画面は行き来でき、閉じたら onClose
	/// （リストの片付けは呼び出し側のステートが行う）
	/// </summary>
	public void ShowEquipmentEdit(UnitModel.Param unit, ShowEquipmentEditConfig config, System.Action onClose = null)
	{
		// Both lists are reused fields, and each call overwrites their callbacks, so only the
		// latest caller's onClose and unit are used.
		UI_WeaponEditList weaponEditList = m_InnWeaponEditList;
		UI_AccessoryEquipList accessoryEditList = m_AccessoryEquipList;

		// Switching to weapons moves the shared player model from the accessory list into the
		// weapon list at the fixed edit position, resumes that list, then hides the accessory
		// list.
		System.Action switchToWeapon = () =>
		{
			weaponEditList.gameObject.SetActive(true);
			weaponEditList.SetModelParent(accessoryEditList.Player, EquipmentEditModelPosition);
			weaponEditList.Resume();
			accessoryEditList.gameObject.SetActive(false);
		};

		// アクセサリー
		accessoryEditList.m_OnSwitchWeapon = () => switchToWeapon();
		// The accessory list is prepared for the requested slot but stays hidden until the weapon
		// list switches to it.
		accessoryEditList.Setup(unit, config.accessoryIndex);
		accessoryEditList.gameObject.SetActive(false);

		// Closing from accessory editing calls onClose whether the user kept the changes or
		// completed them.
		AccessoryEditHelper.Argument closeArgument = new AccessoryEditHelper.Argument();
		closeArgument.ui = accessoryEditList;
		closeArgument.editUnit = unit;
		closeArgument.onKeep = onClose;
		closeArgument.onComplete = onClose;
		AccessoryEditHelper.SetOnClose(closeArgument);

		// An accessory update that completes, fails or is kept goes back to weapon editing instead
		// of closing.
		AccessoryEditHelper.Argument updateArgument = new AccessoryEditHelper.Argument();
		updateArgument.ui = accessoryEditList;
		updateArgument.editUnit = unit;
		updateArgument.onComplete = () =>
		{
			// 更新されたデッキからアクセサリー情報を反映
			UnitModel.Param updated = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units.Find(u => u.ucId == unit.ucId);
			// The accessory IDs and cache are copied onto the edited unit only when the current
			// deck still holds a unit with the same ucId.
			if (updated != null)
			{
				unit.SetUaIds(updated.CreateUaidArray());
				unit.RefreshAccessoriesCache(Singleton<GlobalDataManager>.I.m_Player.stockAccessories);
			}
			switchToWeapon();
		};
		updateArgument.onFailed = () => switchToWeapon();
		updateArgument.onKeep = () => switchToWeapon();
		AccessoryEditHelper.SetOnUpdate(updateArgument);

		// 武器
		weaponEditList.m_OnSwitchAccessory = () =>
		{
			// This mirrors switchToWeapon: the model moves to the accessory list, which is shown
			// and resumed.
			accessoryEditList.gameObject.SetActive(true);
			accessoryEditList.SetModelParent(weaponEditList.Player, EquipmentEditModelPosition);
			accessoryEditList.Resume();
			weaponEditList.gameObject.SetActive(false);
		};
		weaponEditList.m_OnUpdateWeapon = (weapon) =>
		{
			// Choosing nothing, or the weapon already equipped (same uwId), just switches lists
			// without sending a request.
			if (weapon == null || weapon.uwId == unit.Weapon.uwId)
			{
				weaponEditList.m_OnSwitchAccessory();
				return;
			}
			// Only after the server accepts the change does the local unit take the weapon and the
			// character load it.
			RequestEquipmentWeaponUpdate(unit, weapon, () =>
			{
				unit.Weapon = weapon;
				LoadCharacterWeapon(unit, weapon, null);
				weaponEditList.m_OnSwitchAccessory();
			});
		};
		weaponEditList.m_OnClose = (weapon) =>
		{
			// Closing without a change calls onClose straight away; otherwise onClose waits for
			// the request and then for the weapon model load.
			if (weapon == null || weapon.uwId == unit.Weapon.uwId)
			{
				Util.SafeInvoke(onClose);
				return;
			}
			RequestEquipmentWeaponUpdate(unit, weapon, () =>
			{
				unit.Weapon = weapon;
				LoadCharacterWeapon(unit, weapon, onClose);
			});
		};
		weaponEditList.gameObject.SetActive(true);
		// The list shows the weapons available to this unit and opens on the accessory side when
		// the config asks for ACCESSORY.
		weaponEditList.Open(UI_WeaponEditList.CreateUnitWeapons(Singleton<GlobalDataManager>.I.m_Player.stockWeapons, unit), EquipmentEditModelPosition,
			UI_WeaponEditList.CreateEquipmentUnits(), unit, config.equipmentType == ShowEquipmentEditConfig.EquipmentType.ACCESSORY);
	}

	/// <summary> 装備武器の変更を送る（エラー時は再送か致命的エラー） </summary>
	private void RequestEquipmentWeaponUpdate(UnitModel.Param unit, WeaponModel.Param weapon, System.Action onComplete)
	{
		DeckUpdateEquipmentSendParam sendParam = new DeckUpdateEquipmentSendParam();
		sendParam.ueid = unit.ueId;
		sendParam.uwid = weapon.uwId;

		// The frontal collider blocks input while the request is in flight. It stays up through
		// retries and is lowered on success or before the fatal scene change.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<DeckUpdateEquipmentSendParam, DeckUpdateEquipmentModel>(DeckUpdateEquipmentModel.URL, sendParam, (DeckUpdateEquipmentModel ret) =>
		{
			if (ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
				{
					if (sel == Dialog.Result.Yes)
					{
						// Yes resends the same request with the same callback.
						RequestEquipmentWeaponUpdate(unit, weapon, onComplete);
					}
					else
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			// The server's cards and decks replace the local copies, and the decks are refreshed
			// before onComplete, so callbacks see the new equipment.
			Singleton<GlobalDataManager>.I.m_Player.SetStockCards(ret.result.cards);
			Singleton<GlobalDataManager>.I.m_Player.SetDecks(ret.result.decks);
			Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
			Util.SafeInvoke(onComplete);
		});
	}

	/// <summary> 宿屋のキャラ編成から武器編集を開く（閉じたら編成に戻る） </summary>
	public void OpenWeaponEditInnCardEdit(UnitModel.Param unit, System.Action onClose)
	{
		m_PlaceInnWeaponEdit.SetActive(true);
		// The default config opens on weapons; closing tears down both lists and the edit place
		// before the caller's onClose.
		ShowEquipmentEdit(unit, new ShowEquipmentEditConfig(), () => CloseEquipmentEditInnCardEdit(onClose));
	}

	/// <summary> 宿屋のキャラ編成からアクセサリー編集を開く（index: アクセサリー枠） </summary>
	public void OpenAccessoryEditInnCardEdit(UnitModel.Param unit, System.Action onClose, int index)
	{
		m_PlaceInnWeaponEdit.SetActive(true);
		ShowEquipmentEditConfig config = new ShowEquipmentEditConfig();
		config.equipmentType = ShowEquipmentEditConfig.EquipmentType.ACCESSORY;
		config.accessoryIndex = index;
		// Uses the same close path as weapon editing, so both entries clean up the same way.
		ShowEquipmentEdit(unit, config, () => CloseEquipmentEditInnCardEdit(onClose));
	}

	private void CloseEquipmentEditInnCardEdit(System.Action onClose)
	{
		// Does the list cleanup that ShowEquipmentEdit leaves to its caller: clears and hides both
		// lists, hides the place, then calls onClose.
		m_InnWeaponEditList.ClearList();
		m_InnWeaponEditList.gameObject.SetActive(false);
		m_AccessoryEquipList.ClearList();
		m_AccessoryEquipList.gameObject.SetActive(false);
		m_PlaceInnWeaponEdit.SetActive(false);
		Util.SafeInvoke(onClose);
	}

	/// <summary> 背景のレンダラーが持つマテリアル（インスタンス）を破棄する </summary>
	private void CleanUpBGMaterial()
	{
		if (m_InnBGRenderers == null)
		{
			return;
		}
		// Reading renderer.materials yields per-renderer material instances, which are destroyed
		// here. The array is cleared afterwards, so a second call does nothing until the
		// background is loaded again.
		foreach (Renderer renderer in m_InnBGRenderers)
		{
			if (renderer == null)
			{
				continue;
			}
			foreach (Material material in renderer.materials)
			{
				Destroy(material);
			}
		}
		m_InnBGRenderers = null;
	}

	/// <summary> 宿屋の背景（3D、カメラ入り）と武器屋のプレハブ </summary>
	private const string InnBGPrefabPath = "UI/Prefabs/Inn/InnBG";
	private const string WeaponShopPrefabPath = "UI/Prefabs/Inn/WeaponShop";

	/// <summary>
	/// 開く前の読み込み：背景と武器屋を作り、デッキ情報（バナー）を取得してバナー画像を読み込む。
	/// OpenProc はこれらが揃うまで待つ
	/// </summary>
	public void LoadAsync()
	{
		// The background is created once and kept inactive. BGCamera is found by name, with any
		// child camera as fallback, while PlayerCamera stays null if it is absent.
		if (m_InnBG == null)
		{
			m_InnBG = Instantiate(Resources.Load(InnBGPrefabPath)) as GameObject;
			m_InnBG.SetActive(false);
			Transform bgCamera = m_InnBG.transform.Find("BGCamera");
			m_InnBGCamera = (bgCamera != null) ? bgCamera.GetComponent<Camera>() : m_InnBG.GetComponentInChildren<Camera>(true);
			Transform playerCamera = m_InnBG.transform.Find("PlayerCamera");
			m_InnPlayerCamera = (playerCamera != null) ? playerCamera.GetComponent<Camera>() : null;
			m_InnBGAnimation = m_InnBG.GetComponentInChildren<Animation>(true);
			// The renderers are kept so that CleanUpBGMaterial can later destroy their material
			// instances.
			m_InnBGRenderers = m_InnBG.GetComponentsInChildren<Renderer>(true);
		}
		if (m_WeaponShop == null)
		{
			// The weapon shop is created once and kept hidden.
			GameObject shop = Instantiate(Resources.Load(WeaponShopPrefabPath)) as GameObject;
			m_WeaponShop = shop.GetComponent<UI_WeaponShop>();
			shop.SetActive(false);
		}

		// Resetting deck info and the prepared flag on every call makes anything waiting on them
		// block until this request and its banner load finish.
		m_DeckInfoModel = null;
		m_AssetsPrepared = false;
		RequestDeckInfo();
	}

	private void RequestDeckInfo()
	{
		Singleton<NetworkManager>.I.Request<DeckInfoModel>(DeckInfoModel.URL, (DeckInfoModel ret) =>
		{
			// On error, Yes retries the whole request and No goes to the fatal scene.
			if (ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
				{
					if (sel == Dialog.Result.Yes)
					{
						RequestDeckInfo();
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			List<string> paths = new List<string>();
			// Only non-empty banner names become paths, so the list holds zero, one or two
			// entries.
			if (!string.IsNullOrEmpty(ret.result.topWeaponBanner))
			{
				paths.Add(DeckInfoModel.GetButtonBannerPath(ret.result.topWeaponBanner));
			}
			if (!string.IsNullOrEmpty(ret.result.weaponCombineBanner))
			{
				paths.Add(DeckInfoModel.GetButtonBannerPath(ret.result.weaponCombineBanner));
			}
			// Deck info is stored before the banners load; m_AssetsPrepared turns true only in the
			// load callback.
			m_DeckInfoModel = ret.result;
			Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, (AssetsModel assets) =>
			{
				m_Assets = assets;
				m_AssetsPrepared = true;
			});
		});
	}

	/// <summary> インゲームへ行く前に、宿屋で読み込んだもの（キャラクター・背景・武器屋・アセット）を破棄する </summary>
	public void Cleanup()
	{
		// Destroys every loaded character and unlinks its unit but keeps the infos and their
		// parents, so the next LoadAsyncCharacter reloads every position.
		foreach (CharacterInfo info in m_InnCharacterInfos)
		{
			if (info.m_Character != null)
			{
				Destroy(info.m_Character.gameObject);
				info.m_Character = null;
			}
			info.m_Unit = null;
		}
		m_LastHandUnitUeIds.Clear();
		// Materials are destroyed before the background itself, while m_InnBGRenderers still lists
		// them.
		CleanUpBGMaterial();
		if (m_InnBG != null)
		{
			Destroy(m_InnBG);
			m_InnBG = null;
		}
		m_InnBGCamera = null;
		m_InnPlayerCamera = null;
		m_InnBGAnimation = null;
		if (m_WeaponShop != null)
		{
			Destroy(m_WeaponShop.gameObject);
			m_WeaponShop = null;
		}
		m_DeckInfoModel = null;
		m_Assets = null;
		m_AssetsPrepared = false;
		// Unloads the resources requested with this component as owner, such as the banners and
		// weapon models.
		Singleton<ResourceManager>.I.Unload(this);
	}

	public partial class State_WeaponTrade : State_Base
	{
		/// <summary> 武器交換の実行リクエスト（選んだ交換先と素材武器）。成功したら進化の台で演出して交換画面に戻る </summary>
		void RequestWeaponTrade()
		{
			// The prize's wId is sent as a string, together with the selected cost weapons as
			// materials.
			DeckTradeWeaponSendParam sendParam = new DeckTradeWeaponSendParam();
			sendParam.wId = m_SelectedPrize.wId.ToString();
			sendParam.SetMaterialUwIds(m_SelectedCosts);

			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			Singleton<NetworkManager>.I.Request<DeckTradeWeaponSendParam, DeckTradeWeaponModel>(DeckTradeWeaponModel.URL, sendParam, (DeckTradeWeaponModel ret) =>
			{
				switch (ret.Error)
				{
					case App.Network.Error.None:
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						// On success, stock weapons and decks are refreshed. The first selected
						// cost (or null) and the traded weapon are captured in an action that the
						// evolution state runs; that action returns to WeaponTrade when the effect
						// ends.
						Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
						Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

						WeaponModel.Param material = m_SelectedCosts.Count > 0 ? m_SelectedCosts[0] : null;
						WeaponModel.Param tradeWeapon = ret.result.tradeWeapon;
						owner.m_WeaponCreateExecAction = () =>
						{
							owner.m_WeaponShop.PlayEvolution(material, tradeWeapon, () =>
							{
								owner.m_StateContext.ChangeState(State.WeaponTrade);
							});
						};
						owner.m_StateContext.ChangeState(State.WeaponEvolutionExec);
						break;
					// A not-tradeable error shows an OK dialog, then unblocks input, reopens the
					// bottom menu and returns to prize selection.
					case App.Network.Error.ERR_DECK_NOT_TRADE_WEAPON:
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_WEAPON_TRADE_COMMON), (Dialog.Result sel) =>
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
							ProcSelectPrize();
						}, false);
						break;
					default:
						// Any other error offers to retry the same trade, or goes to the fatal
						// scene.
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
						{
							if (sel == Dialog.Result.Yes)
							{
								RequestWeaponTrade();
							}
							else
							{
								Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						});
						break;
				}
			}, string.Empty);
		}
	}

	public partial class State_WeaponCombine : State_Base
	{
		/// <summary>
		/// [武器合成]素材（武器／アクセサリー）選択オープン。選んだ素材は両方のリストで数え、
		/// 決定したら合成の前確認へ、何も選ばずに閉じたらベース武器選択に戻る
		/// </summary>
		private void OpenSelectCustomMaterial()
		{
			// Without a base weapon there is nothing to combine, so control goes back to the
			// weapon top.
			if (m_CustomWeapon == null)
			{
				owner.m_StateContext.ChangeState(State.WeaponTop);
				return;
			}
			// The selection lists are created once and kept, so IDs from the previous visit are
			// still there when returning from the pre-confirmation.
			if (null == m_SelectMaterialIds)
			{
				m_SelectMaterialIds = new List<string>();
			}
			if (null == m_SelectedAccessoryIds)
			{
				m_SelectedAccessoryIds = new List<string>();
			}

			List<UnitModel.Param> equipments = new List<UnitModel.Param>();
			// Every unit in any deck whose uwId is not "0" is passed to the list as an equipment.
			Singleton<GlobalDataManager>.I.m_Player.decks.ForEach(deck =>
			{
				foreach (UnitModel.Param u in deck.units)
				{
					if (u.uwId != "0")
					{
						equipments.Add(u);
					}
				}
			});
			InitMaterialWeaponCandidate();
			GenerateMaterialCandidate();

			UI_WeaponEditList weaponList = owner.m_WeaponCustomMaterialList;
			UI_AccessoryCustomList accessoryList = owner.m_AccessoryCustomList;

			// 武器素材
			weaponList.mMode = UI_WeaponEditList.MODE.CUSTOM_MATERIAL;
			// The weapon list opens in custom material mode with zero money shown, while the
			// accessory and combine lists are hidden.
			weaponList.TempCustomWeapon = m_CustomWeapon;
			weaponList.gameObject.SetActive(true);
			accessoryList.gameObject.SetActive(false);
			owner.m_WeaponCombineList.gameObject.SetActive(false);
			weaponList.UpdateMoney(0);
			weaponList.Open(m_WeaponMaterialCandidates, Vector3.zero, equipments);

			// アクセサリー素材
			accessoryList.CustomWeaponModel = m_CustomWeapon;
			accessoryList.Setup();

			// 前確認から戻ったときは前回選んだ素材を選び直す
			weaponList.SetSelectMaterialWeapons(m_SelectMaterialIds);
			accessoryList.SetSelectMaterialAccessories(m_SelectedAccessoryIds);
			// The kept IDs are cleared right after being restored into the lists, so the lists now
			// own the selection.
			m_SelectMaterialIds.Clear();
			m_SelectedAccessoryIds.Clear();
			// Cross-linking the two selection lists is what lets each gauge count the other list's
			// picks.
			weaponList.SelectAccessoriesList = accessoryList.SelectAccessoriesList;
			accessoryList.SelectWeaponList = weaponList.m_SelectWeapons;
			weaponList.UpadateGaugeView(true);

			weaponList.m_OnClickDescription = () =>
			{
				OpenDescription();
			};
			// Removing a unit's weapon as a material gives that unit's inn character its default
			// weapon.
			weaponList.m_OnWeaponUnEquip = (weapon, unit) =>
			{
				owner.SetDefaultWeaponInnCharacter(weapon, unit);
			};
			// Before opening the accessory list, the switch copies the latest weapon selection to
			// it; the reverse switch does the same for accessories.
			weaponList.m_OnSwitchAccessory = () =>
			{
				accessoryList.SelectWeaponList = weaponList.m_SelectWeapons;
				accessoryList.gameObject.SetActive(true);
				accessoryList.UpadateGaugeView(true);
				accessoryList.ReOpen();
				weaponList.gameObject.SetActive(false);
			};
			// A storage change refreshes both lists, whichever one is visible.
			weaponList.m_OnSwitchStorage = () =>
			{
				SwitchStorage();
				weaponList.SwitchStorageWeaponList(m_WeaponMaterialCandidates, equipments);
				accessoryList.SwitchStorageAccessoryList();
			};
			accessoryList.m_OnSwitchWeapon = () =>
			{
				weaponList.SelectAccessoriesList = accessoryList.SelectAccessoriesList;
				weaponList.gameObject.SetActive(true);
				weaponList.SwitchStorageWeaponList(m_WeaponMaterialCandidates, equipments);
				weaponList.UpadateGaugeView(true);
				accessoryList.gameObject.SetActive(false);
			};
			accessoryList.m_OnSwitchStorage = () =>
			{
				SwitchStorage();
				accessoryList.SwitchStorageAccessoryList();
				weaponList.SwitchStorageWeaponList(m_WeaponMaterialCandidates, equipments);
			};

			// どちらのリストを閉じても、両方の選択で決める
			System.Action onDecide = () =>
			{
				// The selections are copied into new lists, so later edits in the UI lists do not
				// change them.
				m_SelectedMaterials = new List<WeaponModel.Param>();
				if (weaponList.m_SelectWeapons != null)
				{
					m_SelectedMaterials.AddRange(weaponList.m_SelectWeapons);
				}
				m_SelectedAccessories = new List<AccessoryModel.Param>(accessoryList.SelectAccessoriesList);
				// With no weapon and no accessory chosen, it returns to base weapon selection;
				// otherwise it opens the combine detail.
				if (m_SelectedMaterials.Count == 0 && m_SelectedAccessories.Count == 0)
				{
					// 素材選択無し
					OpenSelectCombineBaseWeapon(false);
					return;
				}
				OpenCombineDetail();
			};
			weaponList.m_OnClose = (weapon) => onDecide();
			accessoryList.m_OnClose = (accessories) => onDecide();
		}
	}

	public partial class State_InnTop : State_Base
	{
		/// <summary> 簡易会話 </summary>
		private UI_SimpleTalk m_SimpleTalk;

		/// <summary> チュートリアルの指（1つ／複数） </summary>
		private GameObject m_TutorialFinger;
		private List<GameObject> m_TutorialFingers = new List<GameObject>();

		/// <summary> 宿屋トップ: 閉じるとき（CloseImp）に外へ出したメニューとユーザー情報を戻し、編成中のキャラを立たせる </summary>
		public override void Open()
		{
			// Shows the top and bottom menus and the inn top place, and hides the weapon place.
			Singleton<OutGameManager>.I.Menu.ScreenInTopMenu();
			Singleton<OutGameManager>.I.Menu.OpenTopMenu();
			Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
			owner.m_PlaceInn.SetActive(true);
			owner.m_PlaceInnTop.SetActive(true);
			owner.m_PlaceWeapon.SetActive(false);
			foreach (GameObject moved in new[] { owner.MenuInnTop.PivotButtonDeckEdit, owner.MenuInnTop.PivotButtonWeapon, owner.m_PlaceInnTopUserInfo })
			{
				if (moved != null)
				{
					// Slides each button and the user info back to local x 0 over one second;
					// missing objects are skipped.
					iTween.MoveTo(moved, iTween.Hash("x", 0, "islocal", true, "time", 1.0f, "easetype", iTween.EaseType.easeOutQuad));
				}
			}
			// The view update and the tutorial talk and finger start only after the layout has
			// been restored.
			UpdateInnTopView();
			TutorialSimpleTalk();
			TutorialFinger();
		}
	}

	/// <summary> 宿屋-入場: 宿屋トップへ </summary>
	public class State_InnEnter : State_Base
	{
		public override void Open()
		{
			// Entering the inn forwards straight to InnTop without any setup of its own.
			owner.m_StateContext.ChangeState(State.InnTop);
		}
	}
}
