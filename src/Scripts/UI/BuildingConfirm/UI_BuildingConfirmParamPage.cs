/*
 * Lays out one page of building parameter changes using prebuilt label slots, chosen by the first
 * row's type. Deck, follower, love and weapon limits use a wide slot; money and soul rates use a
 * production slot; character stats use one, two or three slots, depending on the row count. Setup
 * first resets every slot to hidden with type None, and each Set method records the chosen layout
 * in pageParamType. FadeParam, StopFade and SetPageVisible then act on the slots collected in
 * paramObjList, and FadeParam touches only the slots of the current layout.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_BuildingConfirmParamPage : MonoBehaviour {
	[SerializeField]
	UI_BuildingConfirmParamObject weaponLabelObj1 = null;

	[SerializeField]
	UI_BuildingConfirmParamObject wideLabelObj = null;

	[SerializeField]
	UI_BuildingConfirmParamObject productionLabelObj = null;

	[SerializeField]
	UISprite productionIcon = null;

	[SerializeField]
	UI_BuildingConfirmParamObject[] weaponLabelObj2 = new UI_BuildingConfirmParamObject[2];

	[SerializeField]
	UI_BuildingConfirmParamObject[] weaponLabelObj3 = new UI_BuildingConfirmParamObject[3];

	/// <summary>
	/// m_brown colours a next value that did not rise; m_blue colours one that rose.
	/// </summary>
	[SerializeField]
	Color m_brown = new Color(0.26f, 0.18f, 0.01f);
	[SerializeField]
	Color m_blue = new Color(0.001f, 0.69f, 0.98f);

	/// <summary>
	/// Filled by Setup and empty until then, so fade and visibility calls made before Setup reach
	/// no slot.
	/// </summary>
	List<UI_BuildingConfirmParamObject> paramObjList = new List<UI_BuildingConfirmParamObject>();

	UI_BuildingConfirmParamObject.ParamViewType pageParamType = UI_BuildingConfirmParamObject.ParamViewType.Default;

	public void Setup(List<UI_BuildingConfirmParamFadePanel.ParamInfo> paramList) {
		gameObject.SetActive(true);

		// Rebuilt on every Setup in a fixed order that covers all eight slots.
		paramObjList.Clear();
		paramObjList.Add(weaponLabelObj1);
		paramObjList.Add(weaponLabelObj2[0]);
		paramObjList.Add(weaponLabelObj2[1]);
		paramObjList.Add(weaponLabelObj3[0]);
		paramObjList.Add(weaponLabelObj3[1]);
		paramObjList.Add(weaponLabelObj3[2]);
		paramObjList.Add(wideLabelObj);
		paramObjList.Add(productionLabelObj);

		// Resetting ParamType to None stops slots filled for an earlier layout from matching
		// pageParamType in FadeParam.
		for (int i = 0; i < paramObjList.Count; i++) {
			paramObjList[i].ParamType = UI_BuildingConfirmParamObject.ParamViewType.None;
			paramObjList[i].gameObject.SetActive(false);
		}

		// Only the first row decides the layout. The fade panel puts fixed stats, production and
		// character stats on separate pages, so every row on a page is of the same kind.
		if (paramList[0].paramType == UI_BuildingConfirmParamFadePanel.StatusType.Deck ||
			paramList[0].paramType == UI_BuildingConfirmParamFadePanel.StatusType.Follow ||
			paramList[0].paramType == UI_BuildingConfirmParamFadePanel.StatusType.Love ||
			paramList[0].paramType == UI_BuildingConfirmParamFadePanel.StatusType.Weapon ||
			paramList[0].paramType == UI_BuildingConfirmParamFadePanel.StatusType.WeaponWarehouse ||
			paramList[0].paramType == UI_BuildingConfirmParamFadePanel.StatusType.Deck) {
			wideLabelObj.gameObject.SetActive(true);
			SetWideLabel(paramList[0]);
		} else if (paramList[0].paramType == UI_BuildingConfirmParamFadePanel.StatusType.Money ||
			paramList[0].paramType == UI_BuildingConfirmParamFadePanel.StatusType.Soul) {
			productionLabelObj.gameObject.SetActive(true);
			SetProductionLabel(paramList[0]);
		} else if (paramList[0].paramType == UI_BuildingConfirmParamFadePanel.StatusType.CharacterStatus) {
			// The row count picks the slot set: 2 rows fill weaponLabelObj2[0] and [1]. A count
			// above 3 fills nothing, but the fade panel sends at most 3.
			int num = paramList.Count;
			for (int i = 0; i < num; i++) {
				if (num == 1) {
					weaponLabelObj1.gameObject.SetActive(true);
					SetCharacterStatusUpLabel(paramList[i], weaponLabelObj1);
				} else if (num == 2) {
					weaponLabelObj2[i].gameObject.SetActive(true);
					SetCharacterStatusUpLabel(paramList[i], weaponLabelObj2[i]);
				} else if (num == 3) {
					weaponLabelObj3[i].gameObject.SetActive(true);
					SetCharacterStatusUpLabel(paramList[i], weaponLabelObj3[i]);
				}
			}
		}
	}

	/// <summary>
	/// Equal values show a single "now" label. Otherwise the previous and next labels are shown,
	/// with the next value blue when it rose and brown when it fell. The text is formatted by
	/// GetParamString for the row's statusUpType.
	/// </summary>
	public void SetCharacterStatusUpLabel(UI_BuildingConfirmParamFadePanel.ParamInfo param, UI_BuildingConfirmParamObject weapon) {
		weapon.NameSprite.SetSprite(param.imgName, true);
		if (!string.IsNullOrEmpty(param.titleIconName)) {
			weapon.LabelIconRoot.SetActive(true);
			weapon.LabelIcon.spriteName = param.titleIconName;
		} else {
			weapon.LabelIconRoot.SetActive(false);
		}
		if (param.nextValue == param.prevValue) {
			weapon.NowObject.SetActive(true);
			weapon.UpObject.SetActive(false);
			weapon.NowLabel.text = UITownUtility.BuildCharaParamUpWork.GetParamString(param.statusUpType, param.nextValue);
		} else {
			weapon.NowObject.SetActive(false);
			weapon.UpObject.SetActive(true);
			weapon.PrevLabel.text = UITownUtility.BuildCharaParamUpWork.GetParamString(param.statusUpType, param.prevValue);
			weapon.NextLabel.text = UITownUtility.BuildCharaParamUpWork.GetParamString(param.statusUpType, param.nextValue);
			if (param.prevValue < param.nextValue) {
				weapon.NextLabel.color = m_blue;
			} else {
				weapon.NextLabel.color = m_brown;
			}
		}
		pageParamType = UI_BuildingConfirmParamObject.ParamViewType.Default;
		weapon.ParamType = UI_BuildingConfirmParamObject.ParamViewType.Default;
	}
	/// <summary>
	/// Shows the player's current limit with the building bonus in brackets. Example: with maxCost
	/// 50, prev 10 and next 15, the labels read "50(+10)" and "55(+15)", since the next total adds
	/// only the 5-point difference. Love has no player total and shows the raw values.
	/// </summary>
	public void SetWideLabel(UI_BuildingConfirmParamFadePanel.ParamInfo param) {
		int userParam = 0;
		if (param.paramType == UI_BuildingConfirmParamFadePanel.StatusType.Deck) {
			userParam = Singleton<GlobalDataManager>.I.m_Player.status.maxCost;

		} else if (param.paramType == UI_BuildingConfirmParamFadePanel.StatusType.Follow) {
			userParam = Singleton<GlobalDataManager>.I.m_Player.status.maxFollow;

		} else if (param.paramType == UI_BuildingConfirmParamFadePanel.StatusType.Love) {
			// ただの引き算出ないと行けないのでめんどう極まりない。
			userParam = 0;
		} else if (param.paramType == UI_BuildingConfirmParamFadePanel.StatusType.Weapon) {
			userParam = Singleton<GlobalDataManager>.I.m_Player.status.maxWeapon;

		} else if (param.paramType == UI_BuildingConfirmParamFadePanel.StatusType.WeaponWarehouse) {
			userParam = Singleton<GlobalDataManager>.I.m_Player.status.GetMaxWeaponWarehouse();
		}

		wideLabelObj.NameSprite.spriteName = param.imgName;
		wideLabelObj.NowObject.SetActive(false);
		wideLabelObj.UpObject.SetActive(true);
		if( param.paramType == UI_BuildingConfirmParamFadePanel.StatusType.Love ) {
			wideLabelObj.PrevLabel.text = param.prevValue.ToString();
			wideLabelObj.NextLabel.text = param.nextValue.ToString();
		} else {
			wideLabelObj.PrevLabel.text = userParam + "(+" + param.prevValue + ")";
			wideLabelObj.NextLabel.text = (userParam + (param.nextValue - param.prevValue)) + "(+" + param.nextValue + ")";
		}
		if (param.prevValue < param.nextValue) {
			wideLabelObj.NextLabel.color = m_blue;
		} else {
			wideLabelObj.NextLabel.color = m_brown;
		}
		pageParamType = UI_BuildingConfirmParamObject.ParamViewType.Wide;
		wideLabelObj.ParamType = UI_BuildingConfirmParamObject.ParamViewType.Wide;
	}

	public void SetProductionLabel(UI_BuildingConfirmParamFadePanel.ParamInfo param) {
		productionLabelObj.NameSprite.spriteName = param.imgName;
		productionLabelObj.NowObject.SetActive(false);
		productionLabelObj.UpObject.SetActive(true);
		// flag is true when the rate rises, and it selects blue for the next value.
		bool flag = param.prevValue < param.nextValue;
		// Soul rates print with three decimals and money rates with two: 1.5 gives "1.500" or
		// "1.50".
		if (param.paramType == UI_BuildingConfirmParamFadePanel.StatusType.Soul) {
			productionLabelObj.PrevLabel.text = param.prevValue.ToString("F3");
			productionLabelObj.NextLabel.text = param.nextValue.ToString("F3");
			productionIcon.spriteName = "icn_soul";
		} else {
			productionLabelObj.PrevLabel.text = param.prevValue.ToString("F2");
			productionLabelObj.NextLabel.text = param.nextValue.ToString("F2");
			productionIcon.spriteName = "icn_money";
		}
		productionLabelObj.NextLabel.color = !flag ? m_brown : m_blue;
		pageParamType = UI_BuildingConfirmParamObject.ParamViewType.Production;
		productionLabelObj.ParamType = UI_BuildingConfirmParamObject.ParamViewType.Production;
	}

	public void SetLocalPositionX(float x) {
		Vector3 localPos = transform.localPosition;
		localPos.x = x;
		transform.localPosition = localPos;
	}

	/// <summary>
	/// Only slots whose ParamType equals the page's layout are tweened, so slots left at None are
	/// never faded.
	/// </summary>
	public void FadeParam(float fromAlpha, float toAlpha, float duration) {
		for (int i = 0; i < paramObjList.Count; ++i) {
			if (pageParamType == paramObjList[i].ParamType) {
				paramObjList[i].ParamTweenAlpha(fromAlpha, toAlpha, duration);
			}
		}
	}

	public void StopFade() {
		for (int i = 0; i < paramObjList.Count; ++i) {
			paramObjList[i].StopTween();
		}
	}

	public void SetPageVisible(bool flag) {
		for (int i = 0; i < paramObjList.Count; i++) {
			paramObjList[i].SetVisible(flag);
		}
	}

	/// <summary>
	/// Repositions the label grid of each slot that has one.
	/// </summary>
	public void LabelReposition() {
		if (null == paramObjList) return;

		for (int i = 0; i < paramObjList.Count; i++) {
			if (null != paramObjList[i].LabelGrid) {
				paramObjList[i].LabelGrid.Reposition();
			}
		}
	}
}
