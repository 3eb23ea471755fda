/*
 * Drives a weapon selection screen. Open (or OpenCombineView for the combine grid) stores the
 * weapon list, the starting weapon and the unit in shared fields, then builds the list, the sort
 * options and the page-jump dialog. It loads the character model asynchronously and only then runs
 * a completion step that attaches the weapon and eases the UI in. Swipes go to
 * UpdateListPageRoutine, which moves m_CurrentListPageNum and runs PrevPage or NextPage; these
 * slide the list out, rebuild it from the stored fields and slide it back, while isMovingPage
 * blocks overlapping swipes. Resume refreshes mode-specific state when the screen comes back, and
 * OnDestroy releases the weapon objects and the combine effect.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System;

public partial class UI_WeaponEditList : MonoBehaviour
{
	/// <summary>
	/// Runs when Unity destroys the component; DestroyCombineBaseEffect both destroys the effect
	/// instance and unloads the asset this object requested.
	/// </summary>
	public void OnDestroy ()
	{
		if (m_WeaponObject != null) {
			UnityEngine.Object.Destroy(m_WeaponObject);
			m_WeaponObject = null;
		}
		if (m_WeaponObjectSub != null) {
			UnityEngine.Object.Destroy(m_WeaponObjectSub);
			m_WeaponObjectSub = null;
		}
		m_LastPathMain = string.Empty;
		m_LastPathSub = string.Empty;
		DestroyCombineBaseEffect();
	}

	/// <summary>
	/// mMode must already be set, since the accessory button, the OK buttons, the starting preview
	/// and the gauge all branch on it. When unit is null the completion step runs at once;
	/// otherwise it runs only after PopCharacter has loaded and placed the model.
	/// </summary>
	public void Open(List<WeaponModel.Param> weapons, Vector3 modelPosition, List<UnitModel.Param> equipments = null, UnitModel.Param unit = null, bool isDirectAccessory = false)
	{
		m_isInOpenProcessing = true;
		if(weapons != null && unit != null){

			// Points unit.Weapon at the entry of weapons with the same uwId, so both refer to the
			// same instance afterwards.
			WeaponModel.Param noAccessoryWeapon = weapons.Find(w=>unit.uwId == w.uwId);

			if(noAccessoryWeapon != null) {
				unit.Weapon = noAccessoryWeapon;
			}
		}

		bool isAccessory = true;

		// The button is looked up by hierarchy path on every open; if the child is missing, the
		// reference from an earlier call is kept.
		UnityEngine.Transform transButtonAccessory = gameObject.transform.FindChild ("Anchor WeaponName/Button Accessory");
		if (transButtonAccessory != null) {
			m_ButtonAccessory = transButtonAccessory.GetComponent<UIButton> ();
		}
		if (m_ButtonAccessory != null) {
			if (isAccessory) {
				// The accessory button shows only in sell, equipment, custom material and storage
				// modes, and never during the tutorial.
				if (mMode == MODE.SELL || mMode == MODE.EQUIPMENT || mMode == MODE.CUSTOM_MATERIAL || mMode == MODE.STORAGE) {
					if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial ()) {
						m_ButtonAccessory.gameObject.SetActive (true);
					}
					else {
						m_ButtonAccessory.gameObject.SetActive (false);
					}
				}
				else {
					m_ButtonAccessory.gameObject.SetActive (false);
				}
			}
			else {
				m_ButtonAccessory.gameObject.SetActive (false);
			}
		}
		m_StorageButtons.ResetStorageButton(IsStorage());
		ReadyToEaseInUI ();

		// In quest-enhance mode the globally selected enhance weapon replaces the unit's weapon as
		// the starting weapon.
		var equipedWeapon = (unit != null) ? unit.Weapon : null;
		if(mMode == MODE.QUEST_ENHANCE){
			equipedWeapon = Singleton<GlobalDataManager>.I.SelectedEnhanceWeapon;
			PutDefaultMessage();
		}

		// Both start at the starting weapon; the modes checked below then clear m_TempWeapon, so
		// OnAttachWeapon later receives null for them.
		m_TempWeapon = m_EquipedWeapon = equipedWeapon;
		// The selection list is reused and emptied rather than replaced when it already exists.
		if(m_SelectWeapons != null){
			m_SelectWeapons.Clear();
		}
		else {
			m_SelectWeapons = new List<WeaponModel.Param>();
		}

		m_ScrollView = m_WeaponList.gameObject.GetComponent<UIScrollView>();
		m_ScrollView.enabled = false;

		isMovingPage = false;

		m_EquipWeapon = equipedWeapon;
		m_Weapons = weapons;
		m_Equipments = equipments;
		// Every open starts on page 0.
		m_CurrentListPageNum = 0;

		if (mMode == MODE.SELL || mMode == MODE.TRADE_PRIZE || mMode == MODE.TRADE_MATERIAL || mMode == MODE.STORAGE || mMode == MODE.TRADE_TICKET) {
			m_TempWeapon = null;
		}
		if (mMode != MODE.CUSTOM_MATERIAL) {
			m_TempCustomWeapon = null;
		}

		// This overload only stores the unit and updates the present icon; the model is loaded
		// later by the three-argument overload.
		SetUnit(unit);
		// The last argument is true only when a starting weapon exists.
		SetupWeapoList(weapons, equipedWeapon, equipments, unit, equipedWeapon != null);
		SetupSortList(weapons, equipedWeapon, equipments, unit);
		SetupPageJumpDialog();
		// Deferred so that the list refresh, weapon attach and ease-in wait for the model;
		// m_isInOpenProcessing stays true until this runs. With isDirectAccessory the eased
		// positions are reset and the accessory callback fires right after easing in.
		Action onComplete = delegate() {
			OnUpdateWeaponList(equipedWeapon);
			OnAttachWeapon(m_TempWeapon, false);
			UpdateTutorialFinger();
			m_isInOpenProcessing = false;

			EaseInUI ();

			if (isDirectAccessory) {
				ResetEaseObjectPosition();
				m_OnSwitchAccessory();
			} 
		};
			
		// The default projection is restored before the oblique values -0.6 and -0.4 are applied
		// to the model camera.
		if(cameraPlayer != null) {
			cameraPlayer.ResetProjectionMatrix();
			FieldCamera.SetObliqueness(cameraPlayer , -0.6f , -0.4f);
		}
		if (unit == null) {
			onComplete();
		}
		else {
			SetUnit(unit, modelPosition, onComplete);
			UpdateUnitEquipIcons();
			// unit.Card must be non-null here.
			SetupAttributeIcon (unit.Card.elementType);
		}

		if (mMode == MODE.STORAGE) {
			if(m_ButtonOK != null){
				m_ButtonOK.gameObject.SetActive(false);
			}
			if(m_ButtonStorageOK != null){
				m_ButtonStorageOK.gameObject.SetActive(true);
			}
		}
		else {
			if (m_ButtonOK != null) {
				m_ButtonOK.gameObject.SetActive (true);
			}
			if (m_ButtonStorageOK != null) {
				m_ButtonStorageOK.gameObject.SetActive (false);
			}
		}

		if(m_ButtonCustom != null) {
			m_ButtonCustom.gameObject.SetActive(false);
		}

		// The gauge is initialised only in custom material mode and hidden in every other mode.
		if(m_ObjGauge != null) {
			if(mMode == MODE.CUSTOM_MATERIAL) {
				InitGaugeUI();
				UpdateCustomPoint(false);
			}
			else
				m_ObjGauge.SetActive(false);
		}

		ClearLimitLabel ();
	}

	/// <summary>
	/// Rebuilds the list for another storage set without touching the unit, model or camera; the
	/// equipped and previewed weapons are cleared and the refresh and attach run straight away
	/// instead of waiting for a model load.
	/// </summary>
	public void SwitchStorageWeaponList(List<WeaponModel.Param> weapons, List<UnitModel.Param> equipments = null)
	{
		m_StorageButtons.ResetStorageButton(IsStorage());
		m_TempWeapon = m_EquipedWeapon = null;

		isMovingPage = false;

		m_EquipWeapon = null;
		m_Weapons = weapons;
		m_Equipments = equipments;
		if (mMode != MODE.CUSTOM_MATERIAL) {
			m_TempCustomWeapon = null;
		}

		SetupWeapoList(weapons, null, equipments, null, false);
		SetupSortList(weapons, null, equipments, null);
		SetupPageJumpDialog();

		OnUpdateWeaponList(null);
		OnAttachWeapon(m_TempWeapon, false);

		if (m_ObjGauge != null && mMode == MODE.CUSTOM_MATERIAL)
			UpdateCustomPoint (false);

		ClearLimitLabel ();

		UpdateSelectIcons();
	}

	/// <summary>
	/// Does nothing when baseWeapon is null. The base weapon becomes both the previewed and the
	/// custom target. m_SelectWeapons takes the caller's list itself, so a later Clear on it also
	/// empties that list.
	/// </summary>
	public void OpenCombineView(List<WeaponModel.Param> weapons, List<AccessoryModel.Param> accessorys, WeaponModel.Param baseWeapon, Vector3 modelPosition)
	{
		if (baseWeapon == null)
		{
			return;
		}

		UnityEngine.Transform transButtonAccessory = gameObject.transform.FindChild ("Anchor WeaponName/Button Accessory");
		if (transButtonAccessory != null) {
			m_ButtonAccessory = transButtonAccessory.GetComponent<UIButton> ();
		}

		if (m_ButtonAccessory != null)
			m_ButtonAccessory.gameObject.SetActive(false);

		ReadyToEaseInUI ();

		m_TempWeapon = baseWeapon;
		m_TempCustomWeapon = baseWeapon;

		m_SelectWeapons = weapons;
		m_SelectAccessoriesList = accessorys;

		m_ScrollView = m_WeaponList.gameObject.GetComponent<UIScrollView>();
		m_ScrollView.enabled = false;

		isMovingPage = false;

		// The combine layout keeps no weapon source for paging; it shows a single grid built from
		// the two lists passed in.
		m_EquipWeapon = null;
		m_Weapons = null;
		m_Equipments = null;

		SetupWeapoCombineList(weapons, accessorys);

		if(cameraPlayer != null) {
			cameraPlayer.ResetProjectionMatrix();
			FieldCamera.SetObliqueness(cameraPlayer , -0.6f , -0.4f);
		}

		OnUpdateWeaponList(null);
		OnAttachWeapon(m_TempWeapon, false);

		EaseInUI ();

		if (m_ButtonOK != null)
		{
			m_ButtonOK.gameObject.SetActive(false);
		}

		if (m_ButtonCustom != null)
		{
			m_ButtonCustom.gameObject.SetActive(true);
			SetButtonCustomEnable(true);
		}

		if (m_ObjGauge != null)
		{
			m_ObjGauge.SetActive(true);
			InitGaugeUI();
			UpadateGaugeView(false);
		}

		// The effect loads asynchronously and may appear after this method has returned.
		CreateCombineBaseEffect();
	}

	/// <summary>
	/// Destroying first keeps at most one combine effect alive. The effect is created only when the
	/// asset arrives without error, and it is parented under m_EffectObjectParent at its origin
	/// with unit scale.
	/// </summary>
	private void CreateCombineBaseEffect()
	{
		DestroyCombineBaseEffect();

		if (m_EffectObjectParent != null)
		{
			// The path is stored before the request so DestroyCombineBaseEffect can unload it even
			// while loading.
			m_EffPath = AssetModel.Effect.GetAssetPath(m_EffectCombineBaseId);
			Singleton<ResourceManager>.I.LoadAsyncRequest(m_EffPath, this, (asset) =>
					{
						if (asset != null && asset.Error == App.Network.Error.NoError)
						{
							m_EffectCombineBase = Singleton<EffectManager>.I.Create(m_EffectCombineBaseId, m_EffectObjectParent.transform);
							if (m_EffectCombineBase != null)
							{
								// Moves the effect and all its children onto the SystemGUI layer
								// before placing it.
								Util.SetLayerInChildren(m_EffectCombineBase.transform, "SystemGUI");
								m_EffectCombineBase.Parent = m_EffectObjectParent.transform;
								m_EffectCombineBase.isDependScale = false;
								m_EffectCombineBase.LocalPosition = Vector3.zero;
								m_EffectCombineBase.LocalScale = Vector3.one;
								m_EffectCombineBase.PlayDefault();
							}
						}
					}, true, false, true);
		}
	}

	private void DestroyCombineBaseEffect()
	{
		// Each release runs only when its manager's IsValid check passes. m_EffPath must not be
		// null because its Length is read.
		if (m_EffectCombineBase != null && Singleton<EffectManager>.IsValid())
		{
			Singleton<EffectManager>.I.Destroy(m_EffectCombineBase, true);
			m_EffectCombineBase = null;
		}

		if (m_EffPath.Length > 0 && Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(m_EffPath, this);
			m_EffPath = string.Empty;
		}
	}

	/// <summary>
	/// A distance below -100 goes back one page and one above LIST_CHANGE_SWIPE_DISTANCE goes
	/// forward; any other value, a swipe past page 0 or past m_MaxListPageNum, or a swipe during a
	/// move does nothing. Pages run from 0 to m_MaxListPageNum inclusive, and the number changes
	/// before the animation. Example: on page 0 a -150 swipe stops because 0 - 1 &lt; 0.
	/// </summary>
	private IEnumerator UpdateListPageRoutine(float distance)
	{
		if (isMovingPage == true)
		{
			yield break;
		}

		if (distance < -100)
		{
			if (m_CurrentListPageNum - 1 < 0)
			{
				yield break;
			}
			else
			{
				m_CurrentListPageNum--;
			}

			yield return StartCoroutine(PrevPage());
		} 
		else if (distance > LIST_CHANGE_SWIPE_DISTANCE)
		{
			if (m_CurrentListPageNum + 1 > m_MaxListPageNum)
			{
				yield break;
			}
			else
			{
				m_CurrentListPageNum++;
			}
			
			yield return StartCoroutine(NextPage());		
		}
		else
		{
			yield break;
		}
	}

	/// <summary>
	/// The list slides out by +2200 and back in from -2200; spos is the scroll offset applied after
	/// rebuilding. 9/ROW_MAX is integer division: for ROW_MAX 3 it gives -(236 * 1) + 236 = 0.
	/// </summary>
	private IEnumerator PrevPage()
	{
		float to = -2200;

		Vector3 spos = new Vector3 (-(236 * (9/ROW_MAX - 2)) + 236, 0, 0);

		// The flag covers the whole slide, so UpdateListPageRoutine ignores swipes until page info
		// has been refreshed.
		isMovingPage = true;
		yield return StartCoroutine(SwitchListPageRoutine(spos, to));
		isMovingPage = false;
		OnUpdatePageInfo ();
	}

	/// <summary>
	/// Mirror of PrevPage: slides out by -2200, in from +2200, with no scroll offset.
	/// </summary>
	private IEnumerator NextPage()
	{
		float to = 2200;
		Vector3 spos = Vector3.zero;

		isMovingPage = true;
		yield return StartCoroutine(SwitchListPageRoutine(spos, to));
		isMovingPage = false;
		OnUpdatePageInfo ();
	}

	/// <summary>
	/// Sell and storage modes have nothing mode-specific to refresh. Every mode then resets eased
	/// positions and clears isMovingPage, which would otherwise block all later swipes if a slide
	/// was cut off.
	/// </summary>
	public void Resume()
	{
		// 画面が戻ってきたとき
		if (mMode == MODE.EQUIPMENT)
		{
			ResumeEquip();
		}
		else if (mMode == MODE.SELL)
		{
			ResumeSell();
		}
		else if (mMode == MODE.CUSTOM_MATERIAL)
		{
			ResumeCustomMaterial();
		}
		else if (mMode == MODE.STORAGE)
		{
			ResumeStorage();
		}
			
		ResetEaseObjectPosition();
		isMovingPage = false;
		UpdateUnitEquipIcons();
	}
		
	private void ResetEaseObjectPosition()
	{
		if (m_EaseUnitName != null) {
			m_EaseUnitName.ResetPosition ();
		}
		if (m_EaseGold != null) {
			m_EaseGold.ResetPosition ();
		}
		if (m_EaseModel != null) {
			m_EaseModel.ResetPosition ();
		}
		if (m_EaseList != null) {
			m_EaseList.ResetPosition ();
		}
		if (m_EaseWeaponName != null) {
			m_EaseWeaponName.ResetPosition ();
		}
		if (m_EaseWeaponObject != null) {
			m_EaseWeaponObject.ResetPosition ();
		}
		if (m_EaseBottom != null) {
			m_EaseBottom.ResetPosition ();
		}
		if (m_EaseCustom != null) {
			m_EaseCustom.ResetPosition ();
		}
		if (m_EaseParam != null) {
			m_EaseParam.ResetPosition ();
		}
	}

	/// <summary>
	/// Rereads the unit's weapon, then rebuilds the equipped and power-up markers on each list item
	/// from the units in all player decks whose uwId is not "0".
	/// </summary>
	private void ResumeEquip()
	{
		if (m_Unit != null)
		{
			m_EquipedWeapon = m_TempWeapon = m_Unit.Weapon;

			List<UnitModel.Param> unitlist = new List<UnitModel.Param>();
			Singleton<GlobalDataManager>.I.m_Player.decks.ForEach(
				deck =>{
					var units = deck.units.Where( u =>{ return u.uwId != "0";});
					unitlist.AddRange(units);
				}
			);

			// Each item is matched to the first collected unit with its uwId; items without a
			// match are marked unequipped.
			for (int i = 0 ; i < m_WeaponListItems.Count ; i ++)
			{
				var weapon = m_WeaponListItems[i].m_Weapon;
				var unit = GetEquipedUnit(weapon, unitlist);
				m_WeaponListItems[i].SetEquiped(unit != null, unit);
				m_WeaponListItems[i].SetPowerUp(unit != null, unit);
			}
		}
	}

	private void ResumeSell()
	{
	}

	/// <summary>
	/// Drops the whole material selection, including accessories, and recomputes points with
	/// nothing selected.
	/// </summary>
	private void ResumeCustomMaterial()
	{
		m_SelectWeapons.Clear();
		m_SelectAccessoriesList = null;
		UpdateSelectIcons();
		UpdateCustomPoint(false);
		PutDefaultMessage();
	}

	private void ResumeStorage()
	{
	}

	/// <summary>
	/// Returns the first unit whose uwId equals the weapon's, or null when units is null or nothing
	/// matches; weapon must not be null. Example: if units A and B both match, A is returned.
	/// </summary>
	private UnitModel.Param GetEquipedUnit(WeaponModel.Param weapon, List<UnitModel.Param> units)
	{
		UnitModel.Param unit = null;
		if (units != null)
		{
			IEnumerable<UnitModel.Param> list = units.Where( u => u.uwId == weapon.uwId);
			if(list.Count() > 0){
				unit = list.First();
			}
		}
		return unit;
	}

	/// <summary>
	/// The cursors and the old items' colliders are turned off before the slide so nothing can be
	/// tapped while the list moves and is rebuilt.
	/// </summary>
	private IEnumerator SwitchListPageRoutine( Vector3 startPos , float toX )
	{
		m_SpriteCursorRight.gameObject.SetActive (false);
		m_SpriteCursorLeft.gameObject.SetActive (false);

		foreach (var item in m_WeaponListItems)
		{
			var coll = item.GetComponentInChildren<BoxCollider>();
			if (coll != null)
				coll.enabled = false;
		}
		
		// ページ送り
		m_SpriteCursor.gameObject.SetActive(false);
		m_ScrollView.enabled = false;
		// A leftover SpringPanel would keep driving the panel's position, so it is removed before
		// the ease starts.
		var springpanel = m_WeaponList.gameObject.GetComponent<SpringPanel>();
		if (springpanel != null){
			Destroy(springpanel);
		}

		// EaseOut moves the list by -toX; the loop then polls once a frame until the target has no
		// iTween component, meaning the tween has ended.
		m_EaseList.EaseOut (delegate() { 
		},new Vector3(-toX,0,0) );
		while (true) {
			var tween = m_EaseList.target.GetComponent<iTween>();
			if(tween == null){
				break;
			}
			yield return 0;
		}

		// The list is rebuilt from the weapons, equipped weapon, equipments and unit stored by
		// Open.
		SetupWeapoList(m_Weapons, m_EquipWeapon, m_Equipments,m_Unit, false);
		UpdateSelectIcons();
		// Garbage collection runs in its own coroutine and is not awaited.
		StartCoroutine(Util.GCCollectAsync());
		yield return new WaitForEndOfFrame();

		// 表示位置を変更
		m_ScrollView.Press(true);
		// Press(true) comes before MoveRelative, which shifts the panel by startPos.
		m_ScrollView.MoveRelative( startPos );

		// 武器強化の場合は強化する武器に合わせる
		if (m_TempCustomWeapon != null && mMode == MODE.CUSTOM_MATERIAL) {
			UI_WeaponEditListItem item = m_WeaponListItems.Find (i => i.m_Weapon.uwId == m_TempCustomWeapon.uwId);
			if (item != null) {
				m_SpriteCursor.transform.localPosition = item.transform.localPosition;
			}
		}

		// EaseIn brings the list back by toX and is waited on the same way.
		m_EaseList.EaseIn (delegate() { 
		},new Vector3(toX,0,0) );
		while (true) {
			var tween = m_EaseList.target.GetComponent<iTween>();
			if(tween == null){
				break;
			}
			yield return 0;
		}

		yield return new WaitForEndOfFrame();
	}

	/// <summary>
	/// With a null unit nothing happens and onComplete never runs; otherwise player info is shown
	/// and PopCharacter calls onComplete after the load.
	/// </summary>
	public void SetUnit( UnitModel.Param unit  , Vector3 position , Action onComplete )
	{
		if (unit == null)
		{
			return;
		}
		m_Unit = unit;
		PutPlayerInfo(m_Unit.Weapon);
		StartCoroutine(PopCharacter(m_Unit, position , onComplete ));
		UpdatePresentIcon ();
	}

	public void SetUnit( UnitModel.Param unit )
	{
		if (unit == null) {
			return;
		}
		m_Unit = unit;
		UpdatePresentIcon ();
	}

	/// <summary>
	/// The present sprite is shown only for present units, sized from the card, and its sprite name
	/// depends on whether the card is an advanced job.
	/// </summary>
	private void UpdatePresentIcon()
	{
		bool isPresent = false;
		bool isAdvancedIcon = false;

		if (m_Unit != null) {
			isPresent = m_Unit.isPresentUnit (); 
		}

		if (m_SpritePresent != null) {
			m_SpritePresent.gameObject.SetActive (isPresent);

			if (m_Unit.Card != null) {
				isAdvancedIcon = m_Unit.Card.IsAdvancedJob;
				m_SpritePresent.width = m_WeaponIconAdjuster.GetWidth (m_Unit.Card, m_InnWeaponSpritePlayerElm);
				m_SpritePresent.height = m_WeaponIconAdjuster.GetHeight (m_Unit.Card, m_InnWeaponSpritePlayerElm);
			}

			m_SpritePresent.spriteName = UI_UnitListItem.GetPresentIconSpriteName (isAdvancedIcon);
		}
	}

	/// <summary>
	/// Needs m_Unit first. m_UnitListIndex stays -1 when the current unit is not in the list, which
	/// makes GetNextUnit return null.
	/// </summary>
	public void SetUnitList( List<UnitModel.Param> units )
	{
		if (m_Unit == null)
		{
			return;
		}
		if (units == null)
		{
			return;
		}
		m_UnitListIndex = -1;
		m_UnitList = units;
		if (m_UnitList.Contains(m_Unit))
		{
			m_UnitListIndex = m_UnitList.IndexOf(m_Unit);
		}
	}

	/// <summary>
	/// Adding Count before the modulo keeps the index non-negative for negative dir. Example: 4
	/// units, index 0, dir -1 gives (0 + 4 - 1) % 4 = 3; index 3, dir 1 gives 8 % 4 = 0.
	/// m_UnitListIndex itself is not changed here.
	/// </summary>
	private UnitModel.Param GetNextUnit(int dir)
	{
		if (m_Unit == null)
		{
			return null;
		}
		if (m_UnitList == null)
		{
			return null;
		}
		if (m_UnitListIndex < 0)
		{
			return null;
		}
		if (dir == 0 || m_UnitList.Count < 2)
		{
			return m_Unit;
		}
		int index = (m_UnitListIndex + m_UnitList.Count + dir) % m_UnitList.Count;
		return m_UnitList[index];
	}

	/// <summary>
	/// Loads weapon data and the unit for m_Weapons, waits for frame end, replaces any existing
	/// model and places the new one under m_ModelRoot turned 180 degrees about y. onComplete runs
	/// even when no player was popped.
	/// </summary>
	private IEnumerator PopCharacter( UnitModel.Param unit , Vector3 position , Action onComplete)
	{
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadWeaponExtendDatas(m_Weapons));
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnitForEquip(unit, m_Weapons));

		yield return new WaitForEndOfFrame() ;

		if(m_Player != null)
		{
			Destroy(m_Player.gameObject);
			m_Player = null;
		}

		m_Player = Singleton<CharacterManager>.I.PopWeaponEquipPlayer(unit.Card, unit.Weapon, m_Weapons);
		if (m_Player != null)
		{
			m_Player.gameObject.transform.parent = m_ModelRoot.transform;
			m_Player.gameObject.transform.localScale = Vector3.one;
			m_Player.gameObject.transform.localPosition = position;
			m_Player.gameObject.transform.eulerAngles = new Vector3(0, 180, 0);

			m_Player.dispCamera = cameraPlayer;
		}

		onComplete();
	}

	/// <summary>
	/// Adopts a model created elsewhere without loading anything; only parent and local position
	/// change.
	/// </summary>
	public void SetModelParent(Player player, Vector3 pos)
	{
		m_Player = player;
		if (m_Player != null)
		{
			m_Player.gameObject.transform.parent = m_ModelRoot.transform;
			m_Player.gameObject.transform.localPosition = pos;
		}	
	}
		
	/// <summary>
	/// Places weapons, then accessories, then empty slots until SEQ_CUSTOM_MATERIAL_MAX items
	/// exist, in a grid filled row by row: for n items so far, x = -226 + 226 * (n % ROW_MAX), y =
	/// 100 - 116 * (n / ROW_MAX). With ROW_MAX 3, item 4 lands at (0, -16). Null entries take no
	/// slot; both lists must be non-null.
	/// </summary>
	protected void SetupWeapoCombineList(List<WeaponModel.Param> weapons, List<AccessoryModel.Param> accessorys)
	{
		ClearList();
		
		m_LabelNoItem.gameObject.SetActive(false);

		m_CurrentListPageNum = 0;
		m_MaxListPageNum = 1;

		m_SpriteCursorLeft.gameObject.SetActive(false);
		m_SpriteCursorRight.gameObject.SetActive(false);

		// 武器リスト
		for (int index = 0; index < weapons.Count; index++)
		{
			var weapon = weapons[index];

			if (weapon == null)
			{
				continue;
			}

			GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_WeaponCombineListItem")) as GameObject;

			obj.transform.parent = m_WeaponList.transform;
			obj.transform.localScale = Vector3.one;

			int itemcount = m_WeaponCombineItems.Count;
			int x = -226 + 226 * (itemcount % ROW_MAX);
			int y = 100 - 116 * (itemcount / ROW_MAX);

			obj.transform.localPosition = new Vector3(x, y, 0);
			
			var item = obj.GetComponent<UI_WeaponCombineListItem>();
			item.OpenWeapon (weapon);

			m_WeaponCombineItems.Add(item);
		}

		// アクセサリリスト
		for (int index = 0; index < accessorys.Count; index++)
		{
			var accessory = accessorys[index];

			if (accessory == null)
			{
				continue;
			}

			GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_WeaponCombineListItem")) as GameObject;
			
			obj.transform.parent = m_WeaponList.transform;
			obj.transform.localScale = Vector3.one;
			
			int itemcount = m_WeaponCombineItems.Count;
			int x = -226 + 226 * (itemcount % ROW_MAX);
			int y = 100 - 116 * (itemcount / ROW_MAX);
			
			obj.transform.localPosition = new Vector3(x, y, 0);
			
			var item = obj.GetComponent<UI_WeaponCombineListItem>();
			item.OpenAccessory (accessory);
			
			m_WeaponCombineItems.Add(item);
		}

		// 空きリスト
		while (m_WeaponCombineItems.Count < SEQ_CUSTOM_MATERIAL_MAX)
		{
			GameObject obj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_WeaponCombineListItem")) as GameObject;
			
			obj.transform.parent = m_WeaponList.transform;
			obj.transform.localScale = Vector3.one;
			
			int itemcount = m_WeaponCombineItems.Count;
			int x = -226 + 226 * (itemcount % ROW_MAX);
			int y = 100 - 116 * (itemcount / ROW_MAX);
			
			obj.transform.localPosition = new Vector3(x, y, 0);
			
			var item = obj.GetComponent<UI_WeaponCombineListItem>();
			item.Open();
			
			m_WeaponCombineItems.Add(item);
		}
	}

	/// <summary>
	/// The mode sets the default: price when selling, added exp in custom material, gained exp in
	/// combine base, level otherwise. Level, ATK, DEF, HIT, Sell and Exp sorts override it, while
	/// Rare, Evol, Style and unlisted types keep the default.
	/// </summary>
	protected UI_WeaponEditListItem.InfoType GetItemInfoType(){
		var s = SortType;
		UI_WeaponEditListItem.InfoType type = mMode == MODE.SELL ? UI_WeaponEditListItem.InfoType.Price : UI_WeaponEditListItem.InfoType.Lv;
		if (mMode == MODE.CUSTOM_MATERIAL) {
			type = UI_WeaponEditListItem.InfoType.AddExp;
		}
		if (mMode == MODE.COMBINE_BASE) {
			type = UI_WeaponEditListItem.InfoType.GetExp;
		}
		
		switch(s){
			case ConfigModel.Param.SortTypeWeapon.Rare:
				break;

			case ConfigModel.Param.SortTypeWeapon.Level:
				return UI_WeaponEditListItem.InfoType.Lv;
				
			case ConfigModel.Param.SortTypeWeapon.Evol:
				break;

			case ConfigModel.Param.SortTypeWeapon.ATK:
				return UI_WeaponEditListItem.InfoType.AtkParam;

			case ConfigModel.Param.SortTypeWeapon.DEF:
				return UI_WeaponEditListItem.InfoType.DefParam;

			case ConfigModel.Param.SortTypeWeapon.HIT:
				return UI_WeaponEditListItem.InfoType.HitParam;

			case ConfigModel.Param.SortTypeWeapon.Sell:
				return UI_WeaponEditListItem.InfoType.Price;

			case ConfigModel.Param.SortTypeWeapon.Style:
				break;

			case ConfigModel.Param.SortTypeWeapon.Exp:
				return UI_WeaponEditListItem.InfoType.GetExp;

		}
		return type;

	}

	/// <summary>
	/// Gives an integer key selector for each sort type; Date and any type not listed use UwId cast
	/// to int.
	/// </summary>
	protected System.Func<WeaponModel.Param, int> SortTypeToSortFunc(ConfigModel.Param.SortTypeWeapon s)
	{
		switch (s)
		{
		case ConfigModel.Param.SortTypeWeapon.Date:
			return (w) => (int)w.UwId;
			
		case ConfigModel.Param.SortTypeWeapon.Level:
			return (w) => w.level;

		case ConfigModel.Param.SortTypeWeapon.ATK:
			return (w) => w.atk;
			
		case ConfigModel.Param.SortTypeWeapon.DEF:
			return (w) => w.def;
			
		case ConfigModel.Param.SortTypeWeapon.HIT:
			return (w) => w.hit;
			
		case ConfigModel.Param.SortTypeWeapon.Rare:
			return (w) => w.rarity;
			
		case ConfigModel.Param.SortTypeWeapon.Evol:
			return (w) => w.evolStep;
			
		case ConfigModel.Param.SortTypeWeapon.Sell:
			return (w) => w.sMoney;

		case ConfigModel.Param.SortTypeWeapon.Style:
			return (w) => (int)w.WeaponType;

		case ConfigModel.Param.SortTypeWeapon.Exp:
			return (w) => w.Combine.exp;
			
		}
		return (w) => (int)w.UwId;
	}	
}
