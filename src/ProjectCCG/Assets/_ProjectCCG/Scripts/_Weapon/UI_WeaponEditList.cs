/*
 * Refreshes the weapon edit list's detail panel when a weapon is attached or cleared. It fills the
 * name, level, stat, element, bad-status, rarity and evolution widgets, moves the cursor onto the
 * matching list item, and loads the weapon model onto the preview player. OnAttachWeapon drives
 * the flow. It calls SetWeaponInfoLabel, which relies on ReviseMessageToLeft and ClearLimitLabel,
 * for the name area, then OnAttachWeaponList. That method refreshes highlights through
 * UpdateSelectIcons and dispatches by mMode, for example to OnAttachWeaponSellList.
 * PutDefaultMessage fills the name, count and header labels and the description buttons from
 * mMode. These methods share mMode, m_SelectWeapons, m_TempWeapon, m_TempCustomWeapon and the
 * label fields, while m_TempWeaponPathMain/Sub remember the last loaded model paths so they can be
 * unloaded later.
 */
using System.Collections.Generic;

public partial class UI_WeaponEditList : UnityEngine.MonoBehaviour {
	/// <summary>
	/// A null weapon means nothing is selected, so every detail widget is blanked. isDraw only
	/// matters in that case: it keeps the OK button and the list's mode handler tied to the
	/// selections that remain.
	/// </summary>
	void OnAttachWeapon(WeaponModel.Param weapon, bool isDraw = false)
	{
		// The cursor appears only when a weapon is given, and it is hidden again further down if
		// no list item matches.
		this.m_SpriteCursor.gameObject.SetActive(weapon != null);
		this.UpdateButtonFavorite();
		this.SetWeaponStatusChangeButton();
		this.SetWeaponSkillButton();
		// The enhance breakdown is shown only when all four enhance labels exist; the matching
		// enhance sprites are then used without their own null checks.
		bool isEnhanceEnable = this.m_labelEnhanceAtk != null && this.m_labelEnhanceDef != null && this.m_labelEnhanceHit != null && this.m_labelEnhanceElem != null;
		this.UpdateWeaponCustomSkill();
		if (weapon == null)
		{
			if (isDraw)
			{
				// With isDraw, OK stays enabled while any weapons are still selected. For example,
				// in sell mode with two weapons selected and no current weapon, OK remains active.
				this.SetButtonOKEnable(this.m_SelectWeapons.Count > 0);
				this.OnAttachWeaponList(weapon);
			}
			else
			{
				this.SetButtonOKEnable(false);
			}
			this.PutDefaultMessage();
			if (this.m_Unit != null)
			{
				// PutPlayerInfo receives null here and runs only when a unit is set.
				this.PutPlayerInfo(weapon);
			}
			this.m_LabelLevel.text = string.Empty;
			this.m_LabelAtk.text = string.Empty;
			this.m_LabelDef.text = string.Empty;
			this.m_LabelHit.text = string.Empty;
			this.m_LabelElm.text = string.Empty;
			this.m_LabelBad.text = string.Empty;
			if (isEnhanceEnable)
			{
				this.m_labelEnhanceAtk.text = string.Empty;
				this.m_labelEnhanceDef.text = string.Empty;
				this.m_labelEnhanceHit.text = string.Empty;
				this.m_labelEnhanceElem.text = string.Empty;
				this.m_SpriteEnhanceAtk.spriteName = "-";
				this.m_SpriteEnhanceDef.spriteName = "-";
				this.m_SpriteEnhanceHit.spriteName = "-";
				this.m_SpriteEnhanceElem.spriteName = "-";
			}
			if (this.m_LabelWeaponSkill1 != null)
			{
				this.m_LabelWeaponSkill1.text = string.Empty;
			}
			// Even without a weapon, a unit whose card has an element shows the card's own element
			// attack and element sprites.
			if (this.m_Unit != null && this.m_Unit.Card.HasElement)
			{
				this.m_LabelElm.text = this.m_Unit.Card.elementAtk.ToString("#,0");
				this.m_SpriteElmName.gameObject.SetActive(true);
				this.m_SpriteElmName.spriteName = WeaponModel.Param.GetSpriteElementName(this.m_Unit.Card.elementType);
				this.m_SpriteElm.gameObject.SetActive(true);
			}
			else
			{
				this.m_SpriteElmName.gameObject.SetActive(false);
				this.m_SpriteElm.gameObject.SetActive(false);
			}
			this.m_SpriteBadName.gameObject.SetActive(false);
			this.m_SpriteBad.gameObject.SetActive(false);
			if (this.m_WeaponObjectParent != null)
			{
				this.m_WeaponObjectParent.gameObject.SetActive(false);
			}
			this.m_SpriteRare.ForEach(delegate(UISprite i)
			{
				i.gameObject.SetActive(false);
			}
			);
			this.m_SpriteEvolFrame.ForEach(delegate(UISprite i)
			{
				i.gameObject.SetActive(false);
			}
			);
			this.m_SpriteEvolIcon.ForEach(delegate(UISprite i)
			{
				i.gameObject.SetActive(false);
			}
			);
			this.ClearLimitLabel();
			// The early return means the steps below never see a null weapon.
			return;
		}
		if (weapon != null)
		{
			this.PutPlayerInfo(weapon);
		}
		// Stats are split into base plus enhancement bonus only when there is no unit, the weapon
		// is enhanced, and the mode is one of the listed management modes.
		bool isEnhanceUp = isEnhanceEnable && this.m_Unit == null && weapon.IsEnhanced && (this.mMode == UI_WeaponEditList.MODE.ENHANCE || this.mMode == UI_WeaponEditList.MODE.QUEST_ENHANCE || this.mMode == UI_WeaponEditList.MODE.EVOL || this.mMode == UI_WeaponEditList.MODE.SELL || this.mMode == UI_WeaponEditList.MODE.TRADE_MATERIAL || this.mMode == UI_WeaponEditList.MODE.CUSTOM_MATERIAL || this.mMode == UI_WeaponEditList.MODE.STORAGE);
		this.InitWeaponStatusLabelPos(isEnhanceEnable, isEnhanceUp);
		this.SetButtonOKEnable(true);
		// A UwId of 0 marks the default weapon. SetWeaponInfoLabel then takes its name from
		// WeaponModel.GetDefaultWeapon and hides the level.
		bool isDefaultWeapon = weapon.UwId == 0uL;
		// In EQUIPMENT mode the values get a "+" prefix; every other mode shows plain numbers.
		string signPlus = (this.mMode != UI_WeaponEditList.MODE.EQUIPMENT) ? string.Empty : "+";
		string messageWeaponSkillNone = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.HUD_NOSKILL_L);
		this.SetWeaponInfoLabel(weapon, isDefaultWeapon);
		if (!isEnhanceUp)
		{
			this.m_LabelAtk.text = signPlus + weapon.atk.ToString("#,0");
			this.m_LabelDef.text = signPlus + weapon.def.ToString("#,0");
			this.m_LabelHit.text = signPlus + weapon.hit.ToString("#,0");
		}
		else
		{
			// Base values are the total minus the bonus. For example, atk 120 with EnhanceAtk 20
			// shows "100" next to "+20". These use plain ToString, without the "#,0" grouping used
			// above.
			this.m_LabelAtk.text = (weapon.atk - weapon.EnhanceAtk).ToString();
			this.m_LabelDef.text = (weapon.def - weapon.EnhanceDef).ToString();
			this.m_LabelHit.text = (weapon.hit - weapon.EnhanceHit).ToString();
			this.m_labelEnhanceAtk.text = "+" + weapon.EnhanceAtk;
			this.m_labelEnhanceDef.text = "+" + weapon.EnhanceDef;
			this.m_labelEnhanceHit.text = "+" + weapon.EnhanceHit;
			this.m_SpriteEnhanceAtk.spriteName = WeaponModel.GetSpriteEvaluationName(weapon.weaponEnhanceParams.atk.rank);
			this.m_SpriteEnhanceDef.spriteName = WeaponModel.GetSpriteEvaluationName(weapon.weaponEnhanceParams.def.rank);
			this.m_SpriteEnhanceHit.spriteName = WeaponModel.GetSpriteEvaluationName(weapon.weaponEnhanceParams.hit.rank);
		}
		if (this.m_LabelWeaponSkill1 != null)
		{
			this.m_LabelWeaponSkill1.text = (!string.IsNullOrEmpty(weapon.wsName1)) ? weapon.wsName1 : messageWeaponSkillNone;
		}
		if (weapon.HasElementDamage())
		{
			int elemAtk = weapon.elemAtk;
			// When the weapon's element matches the unit card's element, the card's element attack
			// is added: a weapon at 50 with a card at 30 shows 80. Because isEnhanceUp requires no
			// unit, that branch and the enhance split never both apply.
			if (this.m_Unit != null && weapon.elem == this.m_Unit.Card.elementType)
			{
				elemAtk += this.m_Unit.Card.elementAtk;
			}
			else if (isEnhanceUp)
			{
				elemAtk -= weapon.EnhanceElemAtk;
				this.m_labelEnhanceElem.text = "+" + weapon.EnhanceElemAtk;
				this.m_SpriteEnhanceElem.spriteName = WeaponModel.GetSpriteEvaluationName(weapon.weaponEnhanceParams.elemAtk.rank);
			}
			this.m_LabelElm.text = signPlus + elemAtk.ToString("#,0");
			this.m_SpriteElmName.gameObject.SetActive(true);
			this.m_SpriteElmName.spriteName = weapon.GetSpriteElementName();
			this.m_SpriteElm.gameObject.SetActive(true);
		}
		else if (this.m_Unit != null && this.m_Unit.Card.HasElement)
		{
			this.m_LabelElm.text = signPlus + this.m_Unit.Card.elementAtk.ToString("#,0");
			this.m_SpriteElmName.gameObject.SetActive(true);
			this.m_SpriteElmName.spriteName = WeaponModel.Param.GetSpriteElementName(this.m_Unit.Card.elementType);
			this.m_SpriteElm.gameObject.SetActive(true);
		}
		else
		{
			// With no element from either the weapon or the unit, the label shows the "no effect"
			// message. The enhance element label is hidden and the element label is shifted to
			// STATUS_LABEL_MOVE_VOL.
			this.m_LabelElm.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_ATTRIBUTE_EFFECT_NONE);
			this.m_SpriteElmName.gameObject.SetActive(false);
			this.m_SpriteElm.gameObject.SetActive(false);
			if (this.m_labelEnhanceElem != null)
			{
				this.m_labelEnhanceElem.gameObject.SetActive(false);
				TransformExtension.SetLocalPositionX(this.m_LabelElm.transform, UI_WeaponEditList.STATUS_LABEL_MOVE_VOL);
			}
		}
		if (weapon.HasBadStatus())
		{
			// The bad-status text is the level prefix message followed by statLv.
			this.m_LabelBad.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + weapon.statLv;
			this.m_SpriteBadName.gameObject.SetActive(true);
			this.m_SpriteBadName.spriteName = weapon.GetSpriteBadStatusName();
			this.m_SpriteBad.gameObject.SetActive(true);
		}
		else
		{
			this.m_LabelBad.text = weapon.GetBadStatusName();
			this.m_SpriteBadName.gameObject.SetActive(false);
			this.m_SpriteBad.gameObject.SetActive(false);
		}
		// Stars are indexed from 0, so rarity 3 shows stars 0, 1 and 2 and hides the rest.
		foreach (var x in System.Linq.Enumerable.Select(this.m_SpriteRare, (UISprite v, int i) => new { v, i }))
		{
			x.v.spriteName = weapon.GetRarityStarSpriteName(false);
			x.v.gameObject.SetActive(x.i < weapon.rarity);
		}
		foreach (var x in System.Linq.Enumerable.Select(this.m_SpriteEvolFrame, (UISprite v, int i) => new { v, i }))
		{
			// Frames use i < evolMax, but icons below use i <= evolStep. With evolStep 1, icons 0
			// and 1 are shown.
			x.v.gameObject.SetActive(x.i < weapon.evolMax);
		}
		foreach (var x in System.Linq.Enumerable.Select(this.m_SpriteEvolIcon, (UISprite v, int i) => new { v, i }))
		{
			x.v.spriteName = weapon.GetSpriteElmName();
			x.v.gameObject.SetActive(x.i <= weapon.evolStep);
		}
		// In CUSTOM_MATERIAL with a custom weapon held, the cursor stays on that custom weapon's
		// item rather than on the attached weapon.
		if (this.m_TempCustomWeapon != null && this.mMode == UI_WeaponEditList.MODE.CUSTOM_MATERIAL)
		{
			UI_WeaponEditListItem select = this.m_WeaponListItems.Find((UI_WeaponEditListItem i) => i.m_Weapon.uwId == this.m_TempCustomWeapon.uwId);
			if (select != null)
			{
				this.m_SpriteCursor.transform.localPosition = select.transform.localPosition;
			}
			else
			{
				this.m_SpriteCursor.gameObject.SetActive(false);
			}
		}
		else
		{
			// Items are matched by uwId. If the weapon is not in the current list, the cursor is
			// hidden.
			UI_WeaponEditListItem select2 = this.m_WeaponListItems.Find((UI_WeaponEditListItem i) => i.m_Weapon.uwId == weapon.uwId);
			if (select2 != null)
			{
				this.m_SpriteCursor.transform.localPosition = select2.transform.localPosition;
			}
			else
			{
				this.m_SpriteCursor.gameObject.SetActive(false);
			}
		}
		// The main model path is always requested. DoubleSword also needs a sub path, and when
		// that path is null the method returns here, so LoadWeaponObject, OnAttachWeaponList and
		// UpdateTutorialFinger do not run.
		if (this.m_Player != null)
		{
			List<string> request = new List<string>();
			string pathMain = WeaponModel.GetModelPath(weapon.appearanceId, false);
			request.Add(pathMain);
			string pathSub = null;
			if (weapon.WeaponType == Refer.WeaponType.DoubleSword)
			{
				pathSub = WeaponModel.GetModelPath(weapon.appearanceId, true);
				if (pathSub == null)
				{
					return;
				}
				request.Add(pathSub);
			}
			// Once loading finishes, the weapon is mounted, the paths from the previous load are
			// unloaded, and the new paths are recorded so the next load can release them.
			Singleton<ResourceManager>.I.LoadAsyncRequest(request, this, delegate(AssetsModel assets)
				{
					// Unity's overloaded != treats a destroyed component as null, so a callback
					// that arrives after this screen is destroyed, or after a load error, does
					// nothing.
					if (!(this != null) || assets.Error != App.Network.Error.NONE)
					{
						return;
					}
					if (this.m_Player != null)
					{
						this.m_Player.SetupWeapon(weapon, weapon.weaponId, weapon.appearanceId);
						if (this.m_TempWeaponPathMain != null)
						{
							Singleton<ResourceManager>.I.Unload(this.m_TempWeaponPathMain, this);
						}
						if (this.m_TempWeaponPathSub != null)
						{
							Singleton<ResourceManager>.I.Unload(this.m_TempWeaponPathSub, this);
						}
						this.m_TempWeaponPathMain = pathMain;
						this.m_TempWeaponPathSub = pathSub;
						this.m_Player.PlayMotionWeaponIdle(weapon);
					}
				}, true, false, true);
		}
		// Every mode except EQUIPMENT also loads a standalone weapon object.
		if (this.mMode != UI_WeaponEditList.MODE.EQUIPMENT)
		{
			this.LoadWeaponObject(weapon);
		}
		this.OnAttachWeaponList(weapon);
		this.UpdateTutorialFinger();
	}

	/// <summary>
	/// When all three name labels exist, this moves m_LabelName's text into either the short name
	/// label (isWeaponName) or the short description label, empties m_LabelName and returns true.
	/// Otherwise nothing changes and it returns false.
	/// </summary>
	bool ReviseMessageToLeft(bool isWeaponName = true)
	{
		if (this.m_LabelName != null && this.m_LabelDescShort != null && this.m_LabelNameShort != null)
		{
			if (isWeaponName)
			{
				this.m_LabelNameShort.text = this.m_LabelName.text;
				this.m_LabelDescShort.text = string.Empty;
			}
			else
			{
				this.m_LabelNameShort.text = string.Empty;
				this.m_LabelDescShort.text = this.m_LabelName.text;
			}
			this.m_LabelName.text = string.Empty;
			return true;
		}
		return false;
	}

	void SetWeaponInfoLabel(WeaponModel.Param weapon, bool isDefaultWeapon = false)
	{
		if (isDefaultWeapon)
		{
			this.m_LabelLevel.text = string.Empty;
			this.m_LabelLevel.gameObject.SetActive(false);
			this.m_LabelName.text = WeaponModel.GetDefaultWeapon(weapon.WeaponType).name;
		}
		else
		{
			this.m_LabelLevel.gameObject.SetActive(true);
			// The level is shown as current over max, for example "12/40".
			this.m_LabelLevel.text = string.Format("{0}/{1}", weapon.level, weapon.levelMax);
			this.m_LabelName.text = weapon.name;
		}
		// The result decides below whether the limit label uses the short or the full date text.
		bool messageViseResult = this.ReviseMessageToLeft(true);
		if (this.m_LabelLimit == null)
		{
			return;
		}
		// CUSTOM_MATERIAL and weapons without a trade limit date both restore the default name
		// position and empty the limit label.
		if (this.mMode == UI_WeaponEditList.MODE.CUSTOM_MATERIAL)
		{
			this.ClearLimitLabel();
		}
		else if (string.IsNullOrEmpty(weapon.tradeLimitDate))
		{
			this.ClearLimitLabel();
		}
		else
		{
			// A fixed position for the name makes room for the limit date. ClearLimitLabel
			// restores m_DefaultLabelNamePos.
			this.m_LabelName.transform.localPosition = new UnityEngine.Vector2(-300f, 15f);
			this.m_LabelLimit.text = ((!messageViseResult) ? weapon.GetLimitDateTextFull() : weapon.GetLimitDateTextShort());
			if (this.m_LabelNameShort != null)
			{
				this.m_LabelNameShort.transform.localPosition = new UnityEngine.Vector2(-300f, 15f);
			}
		}
	}

	/// <summary>
	/// This only acts when the limit label exists. It then assumes m_LabelName is set and resets
	/// both name labels to m_DefaultLabelNamePos.
	/// </summary>
	void ClearLimitLabel()
	{
		if (this.m_LabelLimit != null)
		{
			this.m_LabelName.transform.localPosition = this.m_DefaultLabelNamePos;
			this.m_LabelLimit.text = string.Empty;
			if (this.m_LabelNameShort != null)
			{
				this.m_LabelNameShort.transform.localPosition = this.m_DefaultLabelNamePos;
			}
		}
	}

	/// <summary>
	/// Sets the per-mode prompt in the name label, the selection count, the header and the
	/// description buttons. It is called for an empty selection and after each sell-list toggle.
	/// </summary>
	void PutDefaultMessage()
	{
		if (this.m_LabelCount != null)
		{
			this.m_LabelCount.text = string.Empty;
		}
		bool isSetLimitLabel = false;
		if (this.m_LabelName != null)
		{
			// A null selection list counts as 0 selected.
			int selected = (this.m_SelectWeapons != null) ? this.m_SelectWeapons.Count : 0;
			switch (this.mMode)
			{
			case UI_WeaponEditList.MODE.EQUIPMENT:
				this.m_LabelName.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_DEFAULTMSG_EQUIP);
				break;
			case UI_WeaponEditList.MODE.SHOP:
			default:
				this.m_LabelName.text = string.Empty;
				break;
			case UI_WeaponEditList.MODE.ENHANCE:
				this.m_LabelName.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_DEFAULTMSG_ENHANCE);
				break;
			case UI_WeaponEditList.MODE.SELL:
				// SELL shows the held weapon's name if there is one, otherwise a prompt; the SELL2
				// variant is used when a short description label exists. The count reads as
				// selected out of SEQ_SELL_MAX.
				this.m_LabelName.text = ((this.m_TempWeapon != null) ? this.m_TempWeapon.name : Singleton<MessageManager>.I.GetMessage((!(this.m_LabelDescShort != null)) ? Message.Common_msg.WEAPON_DEFAULTMSG_SELL : Message.Common_msg.WEAPON_DEFAULTMSG_SELL2));
				this.m_LabelCount.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_COUNT_SELECT), selected, this.SEQ_SELL_MAX);
				// When a weapon name is shown, ReviseMessageToLeft routes it into the short name
				// label instead of the description label.
				isSetLimitLabel = (this.m_TempWeapon != null);
				break;
			case UI_WeaponEditList.MODE.EVOL:
				this.m_LabelName.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_DEFAULTMSG_EVOLVE);
				break;
			case UI_WeaponEditList.MODE.TRADE_PRIZE:
				this.m_LabelName.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_TRADE_SELECT_RECEIVE), new object[0]);
				break;
			case UI_WeaponEditList.MODE.TRADE_MATERIAL:
				this.m_LabelName.text = ((this.m_TempWeapon != null) ? this.m_TempWeapon.name : Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_TRADE_SELECT_PAY));
				this.m_LabelCount.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_COUNT_SELECT), selected, this.TRADE_SELECT_MAX);
				isSetLimitLabel = (this.m_TempWeapon != null);
				break;
			case UI_WeaponEditList.MODE.TRADE_TICKET:
				this.m_LabelName.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_TRADE_SELECT_RECEIVE), new object[0]);
				break;
			case UI_WeaponEditList.MODE.CUSTOM_SELECT:
				this.m_LabelName.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_SKILL_CHANGE_MSG), new object[0]);
				break;
			case UI_WeaponEditList.MODE.CUSTOM_MATERIAL:
				this.m_LabelName.text = string.Empty;
				// The material prompt appears only while GetCombinePoint() returns 0; otherwise
				// the name label stays empty.
				if (this.GetCombinePoint() == 0)
				{
					this.m_LabelName.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_COMBINE_MATERIAL_MSG), new object[0]);
				}
				break;
			case UI_WeaponEditList.MODE.COMBINE_BASE:
				this.m_LabelName.text = string.Format(Singleton<MessageManager>.I.GetMessage((!(this.m_LabelDescShort != null)) ? Message.Common_msg.WEAPON_COMBINE_BASE_MSG : Message.Common_msg.WEAPON_SKILL_CHANGE_BASE_MSG), new object[0]);
				break;
			case UI_WeaponEditList.MODE.COMBINE_DETAIL:
				this.m_LabelName.text = string.Empty;
				break;
			case UI_WeaponEditList.MODE.STORAGE:
				// IsStorage picks between the input and output prompts. Any "<BR>" tokens in the
				// chosen text become line breaks.
				this.m_LabelName.text = ((this.m_TempWeapon != null) ? this.m_TempWeapon.name : Singleton<MessageManager>.I.GetMessage((!this.IsStorage()) ? Message.Common_msg.WEAPON_OUTPUT : Message.Common_msg.WEAPON_INPUT));
				this.m_LabelName.text = this.m_LabelName.text.Replace("<BR>", System.Environment.NewLine);
				this.m_LabelCount.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_COUNT_SELECT), selected, this.SEQ_STORAGE_MAX);
				isSetLimitLabel = (this.m_TempWeapon != null);
				break;
			case UI_WeaponEditList.MODE.QUEST_ENHANCE:
				this.m_LabelName.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_DEFAULTMSG_ENHANCE);
				break;
			}
		}
		// This runs even when m_LabelName is null, because ReviseMessageToLeft checks its labels
		// itself.
		this.ReviseMessageToLeft(isSetLimitLabel);
		if (this.m_LabelHeader != null)
		{
			// The header is cleared first, so modes not listed below end up with an empty header.
			this.m_LabelHeader.text = string.Empty;
			switch (this.mMode)
			{
			case UI_WeaponEditList.MODE.TRADE_PRIZE:
			case UI_WeaponEditList.MODE.TRADE_MATERIAL:
				this.m_LabelHeader.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_TRADE_HEAD), this.TRADE_SELECT_MAX);
				break;
			case UI_WeaponEditList.MODE.TRADE_TICKET:
				this.m_LabelHeader.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TRADE_WEAPON_TICKET_DESCRIPTION);
				break;
			case UI_WeaponEditList.MODE.CUSTOM_MATERIAL:
				this.m_LabelHeader.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_COMBINE_MATERIAL_HEAD), new object[0]);
				break;
			case UI_WeaponEditList.MODE.COMBINE_BASE:
				this.m_LabelHeader.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_COMBINE_BASE_HEAD), new object[0]);
				break;
			case UI_WeaponEditList.MODE.COMBINE_DETAIL:
				if (this.m_TempCustomWeapon != null)
				{
					this.m_LabelHeader.text = this.m_TempCustomWeapon.name;
				}
				break;
			}
		}
		// The trade description button shows only in the three trade modes; the custom and combine
		// buttons below follow CUSTOM_SELECT and COMBINE_BASE.
		if (this.m_ButtonDescription != null)
		{
			switch (this.mMode)
			{
			case UI_WeaponEditList.MODE.TRADE_PRIZE:
			case UI_WeaponEditList.MODE.TRADE_MATERIAL:
			case UI_WeaponEditList.MODE.TRADE_TICKET:
				this.SetActiveButtonDescription(true);
				break;
			default:
				this.SetActiveButtonDescription(false);
				break;
			}
		}
		if (this.m_ButtonCustomDescription != null)
		{
			if (this.mMode == UI_WeaponEditList.MODE.CUSTOM_SELECT)
			{
				this.SetActiveButtonCustomDescription(true);
			}
			else
			{
				this.SetActiveButtonCustomDescription(false);
			}
		}
		if (this.m_ButtonCombineDescription != null)
		{
			if (this.mMode == UI_WeaponEditList.MODE.COMBINE_BASE)
			{
				this.SetActiveButtonCombineDescription(true);
			}
			else
			{
				this.SetActiveButtonCombineDescription(false);
			}
		}
	}

	private void SetActiveButtonDescription(bool bActive)
	{
		if (this.m_ButtonDescription != null)
		{
			this.m_ButtonDescription.gameObject.SetActive(bActive);
		}
	}

	private void SetActiveButtonCustomDescription(bool bActive)
	{
		if (this.m_ButtonCustomDescription != null)
		{
			this.m_ButtonCustomDescription.gameObject.SetActive(bActive);
		}
	}

	private void SetActiveButtonCombineDescription(bool bActive)
	{
		if (this.m_ButtonCombineDescription != null)
		{
			this.m_ButtonCombineDescription.gameObject.SetActive(bActive);
		}
	}

	/// <summary>
	/// Highlights are always refreshed first. Only SELL, TRADE_MATERIAL, CUSTOM_MATERIAL and
	/// STORAGE then run a mode-specific toggle, and COMBINE_DETAIL explicitly does nothing.
	/// </summary>
	void OnAttachWeaponList(WeaponModel.Param weapon)
	{
		this.UpdateSelectIcons();
		switch (this.mMode)
		{
		case UI_WeaponEditList.MODE.SELL:
			this.OnAttachWeaponSellList(weapon);
			break;
		case UI_WeaponEditList.MODE.TRADE_MATERIAL:
			this.OnAttachWeaponTradeList(weapon);
			break;
		case UI_WeaponEditList.MODE.CUSTOM_MATERIAL:
			this.OnAttachWeaponCustomList(weapon);
			break;
		case UI_WeaponEditList.MODE.STORAGE:
			this.OnAttachWeaponStorageList(weapon);
			break;
		case UI_WeaponEditList.MODE.COMBINE_DETAIL:
			break;
		}
	}

	/// <summary>
	/// Each item is cleared and then re-selected if its weapon equals (==) any entry in
	/// m_SelectWeapons. The loop assumes m_SelectWeapons is non-null whenever items exist, and the
	/// work grows with items times selections.
	/// </summary>
	void UpdateSelectIcons()
	{
		if (this.m_WeaponListItems != null)
		{
			foreach (UI_WeaponEditListItem item in this.m_WeaponListItems)
			{
				item.OnSelect(false);
				foreach (WeaponModel.Param weapon in this.m_SelectWeapons)
				{
					if (weapon == item.m_Weapon)
					{
						item.OnSelect(true);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Toggles a weapon in the sell selection, with warning dialogs. Nothing happens while
	/// m_SelectWeapons is null.
	/// </summary>
	void OnAttachWeaponSellList(WeaponModel.Param weapon)
	{
		if (this.m_SelectWeapons == null)
		{
			return;
		}
		// The message and OK state refresh before the null-weapon check, so clearing the current
		// weapon still updates them.
		this.PutDefaultMessage();
		this.SetButtonOKEnable(this.m_SelectWeapons.Count > 0);
		if (weapon == null)
		{
			return;
		}
		List<UI_WeaponEditListItem> items = System.Linq.Enumerable.ToList<UI_WeaponEditListItem>(System.Linq.Enumerable.Where<UI_WeaponEditListItem>(this.m_WeaponListItems, (UI_WeaponEditListItem x) => x.m_Weapon.uwId == weapon.uwId));
		if (items != null && items.Count > 0)
		{
			// An equipped weapon is not toggled. Instead, a Yes/No dialog offers to unequip it
			// from the named unit, and the method returns.
			UnitModel.Param user = items[0].m_EquipedUnit;
			if (user != null)
			{
				string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_SELL_WARN_EQUIP), user.Name);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, delegate(Dialog.Result ans)
				{
					if (ans == Dialog.Result.Yes)
					{
						this.UnEquipWeapon(user, weapon, items[0]);
					}
				}
				, false);
				return;
			}
		}
		// Selecting a weapon that is already selected removes it and clears its items' highlight.
		if (this.m_SelectWeapons.Contains(weapon))
		{
			if (items != null && items.Count > 0)
			{
				items.ForEach(delegate(UI_WeaponEditListItem x)
				{
					x.OnSelect(false);
				}
				);
			}
			this.m_SelectWeapons.Remove(weapon);
		}
		else
		{
			// Favorites cannot be added; only a notice is shown.
			if (weapon.favorite)
			{
				string message2 = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_SELL_WARN_FAVARITE), new object[0]);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message2, null, false);
				return;
			}
			// Adding stops once the count reaches SEQ_SELL_MAX. For example, with a max of 10 and
			// 10 already selected, the 11th is refused.
			if (this.m_SelectWeapons.Count >= this.SEQ_SELL_MAX)
			{
				string message3 = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_SELL_WARN_MULTI_LIMIT), this.SEQ_SELL_MAX);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message3, null, false);
				return;
			}
			// For exchanged weapons (with a separate message for presents), or rarity above
			// RARITY_SELL_WARN, only an OK notice appears, and the weapon is still added below.
			if (weapon.mTradeType == WeaponModel.Param.TradeType.IsExchanged)
			{
				string message4 = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_SELL_WARN_EXCHANGED), new object[0]);
				if (weapon.IsPresent)
				{
					message4 = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_SELL_WARN_PRESENT), new object[0]);
				}
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message4, null, false);
			}
			else if (weapon.rar > this.RARITY_SELL_WARN)
			{
				string message5 = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WEAPON_SELL_WARN_HIRARE), new object[0]);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message5, null, false);
			}
			if (items != null && items.Count > 0)
			{
				items.ForEach(delegate(UI_WeaponEditListItem x)
				{
					x.OnSelect(true);
				}
				);
			}
			this.m_SelectWeapons.Add(weapon);
		}
		// OK and the count text are refreshed again to reflect the added or removed weapon.
		this.SetButtonOKEnable(this.m_SelectWeapons.Count > 0);
		this.PutDefaultMessage();
	}
}
