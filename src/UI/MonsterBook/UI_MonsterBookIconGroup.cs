/*
 * Builds the icon row for a monster's weak points or its resistances. Setup fetches weapon
 * attributes and element types for the given condition, and absorbed elements as well when the
 * condition is not WeakPoint. SetupByBlockData destroys the old icons, creates new ones in the
 * order weapons, elements, absorbs, puts them on this object's layer and reverses their order.
 * Reposition then lays out the grid in that reversed order.
 */
using System.Collections.Generic;
using UnityEngine;
using static MonsterBook;
using static Refer;
using MonsterBookExtension;

public class UI_MonsterBookIconGroup : MonoBehaviour
{
	[SerializeField] private UIGrid m_Grid = null;

	private List<UI_MonsterInfoListItemIcon> m_Icon = new List<UI_MonsterInfoListItemIcon>();

	public void Setup(MonsterInfo monsterInfo, MonsterBookHelper.MonsterData.BlockData.ConditionType conditionType)
	{
		// どこに設定されているのか取得
		List<WeaponAttribute> weaponAttributes = null;
		List<ElementType> elementTypes = null;
		List<ElementType> absorpts = null;

		if(conditionType == MonsterBookHelper.MonsterData.BlockData.ConditionType.WeakPoint)
		{
			elementTypes = MonsterBookHelper.MonsterData.BlockData.GetElementTypes(monsterInfo, conditionType);
			weaponAttributes = MonsterBookHelper.MonsterData.BlockData.GetWeaponAttributes(monsterInfo, conditionType);
		}
		else
		{
			elementTypes = MonsterBookHelper.MonsterData.BlockData.GetElementTypes(monsterInfo, conditionType);
			weaponAttributes = MonsterBookHelper.MonsterData.BlockData.GetWeaponAttributes(monsterInfo, conditionType);
			// Absorbed elements are fetched only outside WeakPoint, so only the resistance group
			// shows suction icons.
			absorpts = MonsterBookHelper.MonsterData.BlockData.GetElementTypes(monsterInfo, MonsterBookHelper.MonsterData.BlockData.ConditionType.Absorpt);
		}
		SetupByBlockData(weaponAttributes, elementTypes, absorpts);
		m_Grid.Reposition();
	}

	private void SetupByBlockData(List<WeaponAttribute> weaponAttributes, List<ElementType> elementTypes, List<ElementType> absorpts)
	{
		// The previous icons are destroyed first, so calling Setup again replaces the row instead
		// of adding to it.
		m_Icon.DestroyImmediateAndClear();

		// 武器属性アイコン生成
		int index = 0, max = weaponAttributes.Size();
		while(index < max)
		{
			UI_MonsterInfoListItemIcon icon = MonsterBookHelper.UI.Create<UI_MonsterInfoListItemIcon>(m_Grid.transform);
			icon.SetWeaponAttributeIcon(weaponAttributes[index]);

			m_Icon.Add(icon);
			++index;
		}

		// 属性値アイコン生成
		index = 0; max = elementTypes.Size();
		while(index < max)
		{
			UI_MonsterInfoListItemIcon icon = MonsterBookHelper.UI.Create<UI_MonsterInfoListItemIcon>(m_Grid.transform);
			icon.SetElementIcon(elementTypes[index]);

			m_Icon.Add(icon);

			++index;
		}

		// 吸収アイコン生成
		index = 0; max = absorpts.Size();
		while(index < max)
		{
			UI_MonsterInfoListItemIcon icon = MonsterBookHelper.UI.Create<UI_MonsterInfoListItemIcon>(m_Grid.transform);
			icon.SetElementIcon(absorpts[index]);
			icon.SetSuctionIcon(true);

			m_Icon.Add(icon);

			++index;
		}

		// レイヤーを変更しておく
		index = 0; max = m_Icon.Size();
		while(index < max)
		{
			m_Icon[index].transform.SetLayerInChildren(gameObject.layer);
			// The icons take this object's layer, and their widget depths are raised by 20.
			NGUITools.AdjustDepth(m_Icon[index].gameObject, 20);
			++index;
		}

		// 逆にしてソート
		index = 0; int last = max - 1; int half = max >> 1;
		while(index < half)
		{
			// 逆にする
			UI_MonsterInfoListItemIcon tmp1 = m_Icon[index];
			UI_MonsterInfoListItemIcon tmp2 = m_Icon[last];

			int sibling1 = tmp1.transform.GetSiblingIndex();
			int sibling2 = tmp2.transform.GetSiblingIndex();

			tmp1.transform.SetSiblingIndex(sibling2);
			tmp2.transform.SetSiblingIndex(sibling1);

			m_Icon[index] = tmp2;
			m_Icon[last] = tmp1;

			++index;
			--last;
		}
	}
}
