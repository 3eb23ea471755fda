/*
 * Fills one section of a building-upgrade confirmation panel by comparing a building level's entry
 * with the entry one level below it. Setup first asks IsValid whether the entry has any bonus to
 * show. It then hides every sub-panel and shows one of them: the fade panel when IsManyParams
 * finds several bonus kinds, otherwise a single MaxStatus row or the WeaponStatus character-stat
 * block. Setup places this object at the caller's running posY and lowers posY by GetHeight, so
 * sections called in order stack downward. Label grids picked during setup are kept so
 * LabelReposition can lay them out again later.
 */
using System;
using System.Collections.Generic;
using static Refer;
using UnityEngine;

public class UI_BuildingConfirmParam : MonoBehaviour
{
	/// <summary>
	/// Holds the single-value row groups; SetupMaxStatus hides them all and then shows the one
	/// picked for the entry.
	/// </summary>
	[SerializeField]
	private MaxStatus maxStatusObject;

	[SerializeField]
	private WeaponStatus weaponStatusObject;

	/// <summary>
	/// Used in place of the single rows when IsManyParams reports several kinds of bonus on one
	/// entry.
	/// </summary>
	[SerializeField]
	private UI_BuildingConfirmParamFadePanel paramFadePanel;

	/// <summary>
	/// Label grids of the WeaponStatus slots chosen by the last Setup; emptied at each Setup and
	/// read by LabelReposition.
	/// </summary>
	private List<UIGridCustom> m_GridList = new List<UIGridCustom>();

	/// <summary>
	/// Returns true when the entry carries any bonus this panel can show. The checks match the
	/// branch chain in Setup, so a true result means Setup takes one of its branches. Money and
	/// soul count only when both the rate and its max are positive.
	/// </summary>
	public bool IsValid(BuildingModel.BuildingInfo info)
	{
		if (0 < info.costUp)
		{
			return true;
		}
		if (0 < info.followUp)
		{
			return true;
		}
		if (0 < info.weaponUp)
		{
			return true;
		}
		if ((0f < info.addMoney && 0 < info.addMoneyMax) || (0f < info.addSoul && 0 < info.addSoulMax))
		{
			return true;
		}
		if (UITownUtility.HasBuildCharacterStatusUp(info))
		{
			return true;
		}
		if (0 < info.roomUp)
		{
			return true;
		}
		if (0 < info.durationRate || 0 < info.exploreDeckUp)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// posY is the top position for this section, and on return it has been lowered by this
	/// section's height so the caller can place the next section below. An invalid entry hides the
	/// object and leaves posY unchanged.
	/// </summary>
	public void Setup(ref float posY, BuildingModel.Param data, BuildingModel.BuildingInfo info)
	{
		if (!IsValid(info))
		{
			gameObject.SetActive(false);
			return;
		}
		gameObject.SetActive(true);
		BuildingResourceType buildingResourceType = (BuildingResourceType)data.resourceType;
		// The previous level's entry is looked up by bLevel minus one; the setup methods treat a
		// null result as there being no previous level and compare against zero or a base value.
		int prevLevel = info.bLevel - 1;
		BuildingModel.BuildingInfo o = data.cityBuildlingLevelMasterArr.Find((BuildingModel.BuildingInfo o) => o.bLevel == prevLevel);
		// Every sub-panel is hidden and the grid list emptied first, so a reused instance keeps
		// nothing from an earlier Setup.
		maxStatusObject.BaseObject.SetActive(false);
		weaponStatusObject.BaseObject.SetActive(false);
		paramFadePanel.gameObject.SetActive(false);
		m_GridList.Clear();
		// Branch order sets priority. For example, an entry with only costUp 5 reaches the Deck
		// row, while costUp 5 with weaponUp 2 counts two kinds and goes to the fade panel.
		if (IsManyParams(info))
		{
			paramFadePanel.Setup(o, info);
		}
		else if (0 < info.costUp)
		{
			SetupMaxStatus(MaxStatusType.Deck, o, info);
		}
		else if (0 < info.followUp)
		{
			if (0 < info.loveUp)
			{
				SetupMaxStatus(MaxStatusType.FollowAndLove, o, info);
			}
			else
			{
				SetupMaxStatus(MaxStatusType.Follow, o, info);
			}
		}
		else if (0 < info.weaponUp)
		{
			if (0 < info.warehouseIdForWeaponUp)
			{
				SetupMaxStatus(MaxStatusType.WeaponWarehouse, o, info);
			}
			else
			{
				SetupMaxStatus(MaxStatusType.Weapon, o, info);
			}
		}
		else if ((0f < info.addMoney && 0 < info.addMoneyMax) || (0f < info.addSoul && 0 < info.addSoulMax))
		{
			SetupMaxStatus(MaxStatusType.Production, o, info, buildingResourceType);
		}
		else if (UITownUtility.HasBuildCharacterStatusUp(info))
		{
			SetupWeaponStatus(o, info);
		}
		else if (0 < info.roomUp)
		{
			SetupMaxStatus(MaxStatusType.Gallery, o, info);
		}
		else if (0 < info.durationRate || 0 < info.exploreDeckUp)
		{
			SetupMaxStatus(MaxStatusType.Explore, o, info);
		}
		// The object is moved to posY before posY is lowered; for example, posY 0 with a 45-high
		// row leaves this object at 0 and posY at -45.
		Vector3 localPosition = base.transform.localPosition;
		localPosition.y = posY;
		base.transform.localPosition = localPosition;
		posY -= (float)GetHeight(data, info);
	}

	/// <summary>
	/// Shows one row group comparing prevInfo with nextInfo. With no prevInfo, the previous column
	/// shows the base with "(+0)" and the next value gets the increase colour. resourceType matters
	/// only for Production.
	/// </summary>
	private void SetupMaxStatus(MaxStatusType status, BuildingModel.BuildingInfo prevInfo, BuildingModel.BuildingInfo nextInfo, BuildingResourceType resourceType = BuildingResourceType.None)
	{
		// All groups are hidden first. The warehouse, gallery and explore groups are null-checked
		// because they are optional references, while the others are used directly.
		maxStatusObject.BaseObject.SetActive(true);
		maxStatusObject.DeckObject.SetActive(false);
		maxStatusObject.FollowObject.SetActive(false);
		maxStatusObject.LoveObject.SetActive(false);
		maxStatusObject.WeaponObject.SetActive(false);
		if (maxStatusObject.WeaponWarehouseObject != null)
		{
			maxStatusObject.WeaponWarehouseObject.SetActive(false);
		}
		maxStatusObject.ProductionObject.SetActive(false);
		if (maxStatusObject.GalleryObject != null)
		{
			maxStatusObject.GalleryObject.SetActive(false);
		}
		if (maxStatusObject.ExploreObject != null)
		{
			maxStatusObject.ExploreObject.SetActive(false);
		}
		switch (status)
		{
		case MaxStatusType.Deck:
		{
			maxStatusObject.DeckObject.SetActive(true);
			// The Deck labels use the player's current max cost as the base, with the level's
			// bonus in brackets.
			int maxCost = Singleton<GlobalDataManager>.I.m_Player.status.maxCost;
			if (prevInfo == null)
			{
				maxStatusObject.DeckNextValueLabel.color = new Color(0.001f, 0.69f, 0.98f);
				maxStatusObject.DeckNowObject.SetActive(false);
				maxStatusObject.DeckkUpObject.SetActive(true);
				maxStatusObject.DeckNowValueLabel.text = nextInfo.defUp.ToString();
				maxStatusObject.DeckPrevValueLabel.text = maxCost + "(+0)";
				maxStatusObject.DeckNextValueLabel.text = maxCost + nextInfo.costUp + "(+" + nextInfo.costUp + ")";
			}
			else
			{
				maxStatusObject.DeckNowObject.SetActive(false);
				maxStatusObject.DeckkUpObject.SetActive(true);
				// Next shows the base plus the difference between levels. For example, maxCost
				// 100, prev costUp 10 and next costUp 15 give "100(+10)" and "105(+15)"; the
				// integers are added before string concatenation starts.
				maxStatusObject.DeckPrevValueLabel.text = maxCost + "(+" + prevInfo.costUp + ")";
				maxStatusObject.DeckNextValueLabel.text = maxCost + (nextInfo.costUp - prevInfo.costUp) + "(+" + nextInfo.costUp + ")";
				// The increase colour is used only when the bonus grows; an equal or smaller bonus
				// gets the other colour.
				if (prevInfo.costUp < nextInfo.costUp)
				{
					maxStatusObject.DeckNextValueLabel.color = new Color(0.001f, 0.69f, 0.98f);
				}
				else
				{
					maxStatusObject.DeckNextValueLabel.color = new Color(0.26f, 0.18f, 0.01f);
				}
			}
			break;
		}
		case MaxStatusType.Follow:
		case MaxStatusType.FollowAndLove:
		{
			maxStatusObject.FollowObject.SetActive(true);
			int maxFollow = Singleton<GlobalDataManager>.I.m_Player.status.maxFollow;
			if (prevInfo == null)
			{
				maxStatusObject.FollowNextValueLabel.color = new Color(0.001f, 0.69f, 0.98f);
				maxStatusObject.FollowNowObject.SetActive(false);
				maxStatusObject.FollowUpObject.SetActive(true);
				maxStatusObject.FollowPrevValueLabel.text = maxFollow + "(+0)";
				maxStatusObject.FollowNextValueLabel.text = maxFollow + nextInfo.followUp + "(+" + nextInfo.followUp + ")";
			}
			else
			{
				maxStatusObject.FollowNowObject.SetActive(false);
				maxStatusObject.FollowUpObject.SetActive(true);
				maxStatusObject.FollowPrevValueLabel.text = maxFollow + "(+" + prevInfo.followUp + ")";
				maxStatusObject.FollowNextValueLabel.text = maxFollow + (nextInfo.followUp - prevInfo.followUp) + "(+" + nextInfo.followUp + ")";
				if (prevInfo.followUp < nextInfo.followUp)
				{
					maxStatusObject.FollowNextValueLabel.color = new Color(0.001f, 0.69f, 0.98f);
				}
				else
				{
					maxStatusObject.FollowNextValueLabel.color = new Color(0.26f, 0.18f, 0.01f);
				}
			}
			// Follow and love are moved to fixed y offsets so that both rows fit inside the group.
			if (status == MaxStatusType.FollowAndLove)
			{
				maxStatusObject.LoveObject.SetActive(true);
				Vector3 localPosition = maxStatusObject.FollowObject.transform.localPosition;
				localPosition.y = -5f;
				maxStatusObject.FollowObject.transform.localPosition = localPosition;
				localPosition = maxStatusObject.LoveObject.transform.localPosition;
				localPosition.y = -55f;
				maxStatusObject.LoveObject.transform.localPosition = localPosition;
				int loveUp = nextInfo.loveUp;
				// A missing previous level counts as love 0. Equal values show a single now value,
				// while differing values show prev and next.
				int prevLoveUp = ((prevInfo == null) ? 0 : prevInfo.loveUp);
				if (loveUp == prevLoveUp)
				{
					maxStatusObject.LoveNowObject.SetActive(true);
					maxStatusObject.LoveUpObject.SetActive(false);
					maxStatusObject.LoveNowValueLabel.text = loveUp.ToString();
				}
				else
				{
					maxStatusObject.LoveNowObject.SetActive(false);
					maxStatusObject.LoveUpObject.SetActive(true);
					maxStatusObject.LovePrevValueLabel.text = prevLoveUp.ToString();
					maxStatusObject.LoveNextValueLabel.text = loveUp.ToString();
					if (prevLoveUp < loveUp)
					{
						maxStatusObject.LoveNextValueLabel.color = new Color(0.001f, 0.69f, 0.98f);
					}
					else
					{
						maxStatusObject.LoveNextValueLabel.color = new Color(0.26f, 0.18f, 0.01f);
					}
				}
			}
			break;
		}
		case MaxStatusType.Weapon:
		{
			maxStatusObject.WeaponObject.SetActive(true);
			int maxWeapon = Singleton<GlobalDataManager>.I.m_Player.status.maxWeapon;
			if (prevInfo == null)
			{
				maxStatusObject.WeaponNextValueLabel.color = new Color(0.001f, 0.69f, 0.98f);
				maxStatusObject.WeaponNowObject.SetActive(false);
				maxStatusObject.WeaponUpObject.SetActive(true);
				maxStatusObject.WeaponPrevValueLabel.text = maxWeapon + "(+0)";
				maxStatusObject.WeaponNextValueLabel.text = maxWeapon + nextInfo.weaponUp + "(+" + nextInfo.weaponUp + ")";
			}
			else
			{
				maxStatusObject.WeaponNowObject.SetActive(false);
				maxStatusObject.WeaponUpObject.SetActive(true);
				maxStatusObject.WeaponPrevValueLabel.text = maxWeapon + "(+" + prevInfo.weaponUp + ")";
				maxStatusObject.WeaponNextValueLabel.text = maxWeapon + (nextInfo.weaponUp - prevInfo.weaponUp) + "(+" + nextInfo.weaponUp + ")";
				if (prevInfo.weaponUp < nextInfo.weaponUp)
				{
					maxStatusObject.WeaponNextValueLabel.color = new Color(0.001f, 0.69f, 0.98f);
				}
				else
				{
					maxStatusObject.WeaponNextValueLabel.color = new Color(0.26f, 0.18f, 0.01f);
				}
			}
			break;
		}
		case MaxStatusType.WeaponWarehouse:
			// The warehouse group needs all six references; if any one is missing, the group stays
			// hidden and this row shows nothing.
			if (!(maxStatusObject.WeaponWarehouseObject == null) && !(maxStatusObject.WeaponWarehouseNowObject == null) && !(maxStatusObject.WeaponWarehouseUpObject == null) && !(maxStatusObject.WeaponWarehousePrevValueLabel == null) && !(maxStatusObject.WeaponWarehouseNextValueLabel == null) && !(maxStatusObject.WeaponWarehouseNowValueLabel == null))
			{
				maxStatusObject.WeaponWarehouseObject.SetActive(true);
				// Unlike the other rows, the warehouse labels show plain totals without a
				// bracketed bonus. The next total adds the weaponUp difference to
				// GetMaxWeaponWarehouse.
				int maxWeaponWarehouse = Singleton<GlobalDataManager>.I.m_Player.status.GetMaxWeaponWarehouse();
				if (prevInfo == null)
				{
					maxStatusObject.WeaponWarehouseNextValueLabel.color = new Color(0.001f, 0.69f, 0.98f);
					maxStatusObject.WeaponWarehouseNowObject.SetActive(false);
					maxStatusObject.WeaponWarehouseUpObject.SetActive(true);
					maxStatusObject.WeaponWarehousePrevValueLabel.text = maxWeaponWarehouse.ToString();
					maxStatusObject.WeaponWarehouseNextValueLabel.text = (maxWeaponWarehouse + nextInfo.weaponUp).ToString();
				}
				else
				{
					maxStatusObject.WeaponWarehouseNowObject.SetActive(false);
					maxStatusObject.WeaponWarehouseUpObject.SetActive(true);
					maxStatusObject.WeaponWarehousePrevValueLabel.text = maxWeaponWarehouse.ToString();
					maxStatusObject.WeaponWarehouseNextValueLabel.text = (maxWeaponWarehouse + (nextInfo.weaponUp - prevInfo.weaponUp)).ToString();
					if (prevInfo.weaponUp < nextInfo.weaponUp)
					{
						maxStatusObject.WeaponWarehouseNextValueLabel.color = new Color(0.001f, 0.69f, 0.98f);
					}
					else
					{
						maxStatusObject.WeaponWarehouseNextValueLabel.color = new Color(0.26f, 0.18f, 0.01f);
					}
				}
			}
			break;
		case MaxStatusType.Production:
		{
			maxStatusObject.ProductionObject.SetActive(true);
			// Production shows the rate itself, not a base plus bonus. With no previous level,
			// only the now value is shown, and the break leaves the switch early.
			if (prevInfo == null)
			{
				maxStatusObject.ProductionNextValueLabel.color = new Color(0.001f, 0.69f, 0.98f);
				maxStatusObject.ProductionNowObject.SetActive(true);
				maxStatusObject.ProductionUpObject.SetActive(false);
				if (resourceType == BuildingResourceType.Soul)
				{
					// Soul rates are shown with three decimal places and money with two; for
					// example, a rate of 0.5 becomes "0.500" or "0.50".
					maxStatusObject.ProductionNowValueLabel.text = nextInfo.addSoul.ToString("F3");
				}
				else
				{
					maxStatusObject.ProductionNowValueLabel.text = nextInfo.addMoney.ToString("F2");
				}
				break;
			}
			maxStatusObject.ProductionNowObject.SetActive(false);
			maxStatusObject.ProductionUpObject.SetActive(true);
			bool isIncreased = true;
			if (resourceType == BuildingResourceType.Soul)
			{
				maxStatusObject.ProductionPrevValueLabel.text = prevInfo.addSoul.ToString("F3");
				maxStatusObject.ProductionNextValueLabel.text = nextInfo.addSoul.ToString("F3");
				isIncreased = prevInfo.addSoul < nextInfo.addSoul;
			}
			else
			{
				maxStatusObject.ProductionPrevValueLabel.text = prevInfo.addMoney.ToString("F2");
				maxStatusObject.ProductionNextValueLabel.text = nextInfo.addMoney.ToString("F2");
				isIncreased = prevInfo.addMoney < nextInfo.addMoney;
			}
			// Prev and next rates are compared in the selected resource only, so a change in the
			// other resource does not affect the colour.
			maxStatusObject.ProductionNextValueLabel.color = ((!isIncreased) ? new Color(0.26f, 0.18f, 0.01f) : new Color(0.001f, 0.69f, 0.98f));
			break;
		}
		case MaxStatusType.Gallery:
			if (!(maxStatusObject.GalleryObject == null))
			{
				maxStatusObject.GalleryObject.SetActive(true);
				// The gallery total is a fixed 5 plus roomUp; for example, roomUp 2 shows "7(+2)".
				int baseRoomCount = 5;
				if (prevInfo == null)
				{
					maxStatusObject.GalleryNextValueLabel.color = new Color(0.001f, 0.69f, 0.98f);
					maxStatusObject.GalleryNowObject.SetActive(false);
					maxStatusObject.GalleryUpObject.SetActive(true);
					maxStatusObject.GalleryPrevValueLabel.text = baseRoomCount + "(+0)";
					maxStatusObject.GalleryNextValueLabel.text = baseRoomCount + nextInfo.roomUp + "(+" + nextInfo.roomUp + ")";
					break;
				}
				maxStatusObject.GalleryNowObject.SetActive(false);
				maxStatusObject.GalleryUpObject.SetActive(true);
				maxStatusObject.GalleryPrevValueLabel.text = baseRoomCount + prevInfo.roomUp + "(+" + prevInfo.roomUp + ")";
				maxStatusObject.GalleryNextValueLabel.text = baseRoomCount + nextInfo.roomUp + "(+" + nextInfo.roomUp + ")";
				if (prevInfo.roomUp < nextInfo.roomUp)
				{
					maxStatusObject.GalleryNextValueLabel.color = new Color(0.001f, 0.69f, 0.98f);
				}
				else
				{
					maxStatusObject.GalleryNextValueLabel.color = new Color(0.26f, 0.18f, 0.01f);
				}
			}
			break;
		case MaxStatusType.Explore:
			if (!(maxStatusObject.ExploreObject == null))
			{
				maxStatusObject.ExploreObject.SetActive(true);
				// The explore deck count starts from a fixed 3, and the duration rate is shown as
				// a bare percentage with no base; for example, durationRate 10 shows "10%".
				int baseDeckCount = 3;
				if (prevInfo == null)
				{
					// The chained assignment gives both next labels the increase colour.
					maxStatusObject.ExploreTimeNextValueLabel.color = (maxStatusObject.ExploreDeckNextValueLabel.color = new Color(0.001f, 0.69f, 0.98f));
					maxStatusObject.ExploreNowObject.SetActive(false);
					maxStatusObject.ExploreUpObject.SetActive(true);
					maxStatusObject.ExploreDeckPrevValueLabel.text = $"{baseDeckCount}(+0)";
					maxStatusObject.ExploreTimePrevValueLabel.text = "0%";
					maxStatusObject.ExploreDeckNextValueLabel.text = baseDeckCount + nextInfo.exploreDeckUp + "(+" + nextInfo.exploreDeckUp + ")";
					maxStatusObject.ExploreTimeNextValueLabel.text = nextInfo.durationRate + "%";
					break;
				}
				maxStatusObject.ExploreNowObject.SetActive(false);
				maxStatusObject.ExploreUpObject.SetActive(true);
				maxStatusObject.ExploreDeckPrevValueLabel.text = baseDeckCount + prevInfo.exploreDeckUp + "(+" + prevInfo.exploreDeckUp + ")";
				maxStatusObject.ExploreTimePrevValueLabel.text = prevInfo.durationRate + "%";
				maxStatusObject.ExploreDeckNextValueLabel.text = baseDeckCount + nextInfo.exploreDeckUp + "(+" + nextInfo.exploreDeckUp + ")";
				maxStatusObject.ExploreTimeNextValueLabel.text = nextInfo.durationRate + "%";
				// Deck and time colours are chosen separately, so one can show an increase while
				// the other does not.
				if (prevInfo.exploreDeckUp < nextInfo.exploreDeckUp)
				{
					maxStatusObject.ExploreDeckNextValueLabel.color = new Color(0.001f, 0.69f, 0.98f);
				}
				else
				{
					maxStatusObject.ExploreDeckNextValueLabel.color = new Color(0.26f, 0.18f, 0.01f);
				}
				if (prevInfo.durationRate < nextInfo.durationRate)
				{
					maxStatusObject.ExploreTimeNextValueLabel.color = new Color(0.001f, 0.69f, 0.98f);
				}
				else
				{
					maxStatusObject.ExploreTimeNextValueLabel.color = new Color(0.26f, 0.18f, 0.01f);
				}
			}
			break;
		}
	}

	/// <summary>
	/// Shows up to three character-stat changes and picks the 1-, 2- or 3-slot layout from the
	/// number of stat ups on nextInfo. A count of 3 or more uses three slots, and 0 or 1 uses one
	/// slot. Entries in paramObjects beyond the chosen layout stay null and are skipped.
	/// </summary>
	private void SetupWeaponStatus(BuildingModel.BuildingInfo prevInfo, BuildingModel.BuildingInfo nextInfo)
	{
		weaponStatusObject.BaseObject.SetActive(true);
		int characterStatusUpCount = UITownUtility.GetCharacterStatusUpCount(nextInfo);
		WeaponStatus.ParamObject[] paramObjects = new WeaponStatus.ParamObject[3];
		if (3 <= characterStatusUpCount)
		{
			weaponStatusObject.Param1.SetActive(false);
			weaponStatusObject.Param2.SetActive(false);
			weaponStatusObject.Param3.SetActive(true);
			paramObjects[0] = weaponStatusObject.Param3_1;
			paramObjects[1] = weaponStatusObject.Param3_2;
			paramObjects[2] = weaponStatusObject.Param3_3;
		}
		else if (characterStatusUpCount == 2)
		{
			weaponStatusObject.Param1.SetActive(false);
			weaponStatusObject.Param2.SetActive(true);
			weaponStatusObject.Param3.SetActive(false);
			paramObjects[0] = weaponStatusObject.Param2_1;
			paramObjects[1] = weaponStatusObject.Param2_2;
			paramObjects[2] = null;
		}
		else
		{
			weaponStatusObject.Param1.SetActive(true);
			weaponStatusObject.Param2.SetActive(false);
			weaponStatusObject.Param3.SetActive(false);
			paramObjects[0] = weaponStatusObject.Param1_1;
			paramObjects[1] = null;
			paramObjects[2] = null;
		}
		// The chosen slots' grids are recorded so LabelReposition can lay them out after their
		// text is set.
		for (int i = 0; i < paramObjects.Length; i++)
		{
			WeaponStatus.ParamObject paramObject = paramObjects[i];
			if (paramObject != null && !(paramObject.LabelGrid == null))
			{
				m_GridList.Add(paramObject.LabelGrid);
			}
		}
		UITownUtility.BuildCharaParamUpWork[] paramUpWorks = UITownUtility.CreateBuildCharaParamUpWorkList(null, prevInfo, nextInfo);
		// Only as many entries as there are slots get filled; for example, four param-up entries
		// with the 3-slot layout fill three slots and leave the fourth unshown.
		int count = Mathf.Min(paramObjects.Length, paramUpWorks.Length);
		for (int j = 0; j < count; j++)
		{
			UITownUtility.BuildCharaParamUpWork buildCharaParamUpWork = paramUpWorks[j];
			if (paramObjects[j] == null)
			{
				continue;
			}
			// A stat is unchanged only when a previous level exists and prev equals next. In that
			// case, or with no previous level, only the next value is shown as the current value.
			bool isUnchanged = prevInfo != null && buildCharaParamUpWork.nextValue == buildCharaParamUpWork.prevValue;
			UISpriteExtension.SetSprite(paramObjects[j].ParamNameSprite, buildCharaParamUpWork.spriteName, true);
			// The icon root is shown only when the entry names a title icon.
			if (!string.IsNullOrEmpty(buildCharaParamUpWork.titleIconName))
			{
				paramObjects[j].LabelIconRoot.SetActive(true);
				paramObjects[j].LabelIcon.spriteName = buildCharaParamUpWork.titleIconName;
			}
			else
			{
				paramObjects[j].LabelIconRoot.SetActive(false);
			}
			if (prevInfo == null || isUnchanged)
			{
				paramObjects[j].ParamNowObject.SetActive(true);
				paramObjects[j].ParamUpObject.SetActive(false);
				paramObjects[j].ParamNowValueLabel.text = UITownUtility.BuildCharaParamUpWork.GetParamString(buildCharaParamUpWork.statusUpType, buildCharaParamUpWork.nextValue);
			}
			else
			{
				paramObjects[j].ParamNowObject.SetActive(false);
				paramObjects[j].ParamUpObject.SetActive(true);
				paramObjects[j].ParamPrevValueLabel.text = UITownUtility.BuildCharaParamUpWork.GetParamString(buildCharaParamUpWork.statusUpType, buildCharaParamUpWork.prevValue);
				SetAddValue(paramObjects[j].ParamNextValueLabel, buildCharaParamUpWork);
			}
		}
	}

	/// <summary>
	/// Colours the label by the sign and direction of the next value. A negative next value is red,
	/// a positive next value above prev gets the increase colour, and anything else gets the other
	/// colour. For example, prev 5 and next 8 give the increase colour, and prev 8 and next 5 give
	/// the other colour. A null label is ignored.
	/// </summary>
	public void SetAddValue(UILabel label, UITownUtility.BuildCharaParamUpWork data)
	{
		if (null == label)
		{
			return;
		}
		label.text = string.Empty;
		if (0f > data.nextValue)
		{
			label.color = Color.red;
		}
		else if (0f < data.nextValue && data.nextValue > data.prevValue)
		{
			label.color = new Color(0.001f, 0.69f, 0.98f);
		}
		else
		{
			label.color = new Color(0.26f, 0.18f, 0.01f);
		}
		label.text += UITownUtility.BuildCharaParamUpWork.GetParamString(data.statusUpType, data.nextValue);
	}

	/// <summary>
	/// Returns the vertical space this section takes, checking cases in the same order as Setup so
	/// the height matches the layout Setup picked. When the confirm menu's carpenter section is
	/// valid for the same entry, each non-zero height shrinks by 10; for example, a single row
	/// takes 35 instead of 45. An entry with nothing to show returns 0.
	/// </summary>
	public int GetHeight(BuildingModel.Param data, BuildingModel.BuildingInfo info)
	{
		int heightOffset = 0;
		if (Singleton<TownManager>.I.BuildingConfirmMenu.confirmCarpenter.IsValid(info))
		{
			heightOffset = -10;
		}
		if (IsManyParams(info))
		{
			return 85 + heightOffset;
		}
		if (0 < info.followUp && 0 < info.loveUp)
		{
			return 100 + heightOffset;
		}
		if (0 < info.costUp || 0 < info.followUp || 0 < info.weaponUp || (0f < info.addMoney && 0 < info.addMoneyMax) || (0f < info.addSoul && 0 < info.addSoulMax) || 0 < info.roomUp)
		{
			return 45 + heightOffset;
		}
		if (UITownUtility.HasBuildCharacterStatusUp(info))
		{
			return 85 + heightOffset;
		}
		if (0 < info.durationRate || 0 < info.exploreDeckUp)
		{
			return 85 + heightOffset;
		}
		return 0;
	}

	/// <summary>
	/// Counts bonus kinds: character stat ups through GetCharacterStatusUpCount, plus one each for
	/// positive cost, follow, love, weapon, room, money and soul, while explore bonuses are not
	/// counted. The result is true when stat ups exceed 3, when two or more other kinds are
	/// present, or when stat ups appear together with another kind. For example, three stat ups
	/// alone give false and use the 3-slot layout, while five give true.
	/// </summary>
	private bool IsManyParams(BuildingModel.BuildingInfo info)
	{
		float statusUpCount = 0f;
		float paramCount = 0f;
		statusUpCount = UITownUtility.GetCharacterStatusUpCount(info);
		if (0 < info.costUp)
		{
			paramCount += 1f;
		}
		if (0 < info.followUp)
		{
			paramCount += 1f;
		}
		if (0 < info.loveUp)
		{
			paramCount += 1f;
		}
		if (0 < info.weaponUp)
		{
			paramCount += 1f;
		}
		if (0 < info.roomUp)
		{
			paramCount += 1f;
		}
		if (0f < info.addMoney)
		{
			paramCount += 1f;
		}
		if (0f < info.addSoul)
		{
			paramCount += 1f;
		}
		if (3f < statusUpCount)
		{
			return true;
		}
		if (1f < paramCount)
		{
			return true;
		}
		if (0f < statusUpCount && 0f < paramCount)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Lays out again the fade panel's labels and each grid recorded by the last Setup; before any
	/// Setup, only the fade panel is touched.
	/// </summary>
	public void LabelReposition()
	{
		if (paramFadePanel != null)
		{
			paramFadePanel.LabelReposition();
		}
		for (int i = 0; i < m_GridList.Count; i++)
		{
			m_GridList[i].Reposition();
		}
	}

	/// <summary>
	/// Inspector references for each row group. Each group has a Now part for a single value and an
	/// Up part for a prev/next pair.
	/// </summary>
	[Serializable]
	public class MaxStatus
	{
		public GameObject BaseObject;

		public GameObject DeckObject;

		public GameObject DeckNowObject;

		public GameObject DeckkUpObject;

		public UILabel DeckPrevValueLabel;

		public UILabel DeckNextValueLabel;

		public UILabel DeckNowValueLabel;

		public GameObject FollowObject;

		public GameObject FollowNowObject;

		public GameObject FollowUpObject;

		public UILabel FollowPrevValueLabel;

		public UILabel FollowNextValueLabel;

		public UILabel FollowNowValueLabel;

		public GameObject LoveObject;

		public GameObject LoveNowObject;

		public GameObject LoveUpObject;

		public UILabel LovePrevValueLabel;

		public UILabel LoveNextValueLabel;

		public UILabel LoveNowValueLabel;

		public GameObject WeaponObject;

		public GameObject WeaponNowObject;

		public GameObject WeaponUpObject;

		public UILabel WeaponPrevValueLabel;

		public UILabel WeaponNextValueLabel;

		public UILabel WeaponNowValueLabel;

		public GameObject WeaponWarehouseObject;

		public GameObject WeaponWarehouseNowObject;

		public GameObject WeaponWarehouseUpObject;

		public UILabel WeaponWarehousePrevValueLabel;

		public UILabel WeaponWarehouseNextValueLabel;

		public UILabel WeaponWarehouseNowValueLabel;

		public GameObject ProductionObject;

		public GameObject ProductionNowObject;

		public GameObject ProductionUpObject;

		public UILabel ProductionPrevValueLabel;

		public UILabel ProductionNextValueLabel;

		public UILabel ProductionNowValueLabel;

		public GameObject GalleryObject;

		public GameObject GalleryNowObject;

		public GameObject GalleryUpObject;

		public UILabel GalleryPrevValueLabel;

		public UILabel GalleryNextValueLabel;

		public UILabel GalleryNowValueLabel;

		public GameObject ExploreObject;

		public GameObject ExploreNowObject;

		public GameObject ExploreUpObject;

		public UILabel ExploreDeckPrevValueLabel;

		public UILabel ExploreDeckNextValueLabel;

		public UILabel ExploreDeckNowValueLabel;

		public UILabel ExploreTimePrevValueLabel;

		public UILabel ExploreTimeNextValueLabel;

		public UILabel ExploreTimeNowValueLabel;
	}

	/// <summary>
	/// Three alternative layouts with one, two or three stat slots; ParamN is the root of the
	/// N-slot layout and ParamN_k is its k-th slot.
	/// </summary>
	[Serializable]
	public class WeaponStatus
	{
		/// <summary>
		/// One stat slot: a name sprite, an optional title icon, and either a now value or a
		/// prev/next pair of values.
		/// </summary>
		[Serializable]
		public class ParamObject
		{
			public UISprite ParamNameSprite;

			public GameObject ParamNowObject;

			public GameObject ParamUpObject;

			public UILabel ParamPrevValueLabel;

			public UILabel ParamNextValueLabel;

			public UILabel ParamNowValueLabel;

			public UIGridCustom LabelGrid;

			public UISprite LabelIcon;

			public GameObject LabelIconRoot;
		}

		public GameObject BaseObject;

		public GameObject Param1;

		public ParamObject Param1_1;

		public GameObject Param2;

		public ParamObject Param2_1;

		public ParamObject Param2_2;

		public GameObject Param3;

		public ParamObject Param3_1;

		public ParamObject Param3_2;

		public ParamObject Param3_3;
	}

	/// <summary>
	/// Selects the row group SetupMaxStatus shows. None has no case there, so it leaves every group
	/// hidden.
	/// </summary>
	private enum MaxStatusType
	{
		None,
		Deck,
		Follow,
		FollowAndLove,
		Weapon,
		WeaponWarehouse,
		Production,
		Gallery,
		Explore
	}
}
