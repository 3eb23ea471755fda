/*
 * Shows one selected weapon as a list item under a root transform, replacing any earlier item, and
 * raises OnSelectWeapon when that item is clicked.
 */
using System;
using UnityEngine;

public class UI_SelectWeapon : MonoBehaviour
{
	// - serialize -
	[SerializeField] private GameObject m_emptyDisp;
	[SerializeField] private Transform m_weaponItemRoot;

	// - member -
	UI_WeaponEditListItem m_item;

	// - delegate -
	public Action OnSelectWeapon;


	void OnButton()
	{
		Util.SafeInvoke(OnSelectWeapon);
	}

	public void SelectWeapon(WeaponModel.Param weapon)
	{
		m_emptyDisp.SetActive(false);
	
		// The earlier item's weapon object is unloaded before the item is destroyed, and OnDestroy
		// does the same for the last item.
		if(m_item != null)
		{
			m_item.UnloadWeaponObject();
			GameObject.Destroy(m_item.gameObject);
		}
		
		// 選択したアイテムを生成
		var item = UI_WeaponEditListItem.Create(m_weaponItemRoot);
		item.Open(weapon, true);
		item.LoadWeaponObject(Singleton<OutGameManager>.I);
		item.ShouldStopLoadingAtDisable = false;
		item.m_OnClick = (UI_WeaponEditListItem p) => 
		{ 
			OnButton();
		};
		
		m_item = item;
	}

	void OnDestroy()
	{
		if(m_item != null)
		{
			m_item.UnloadWeaponObject();
		}
	}
}
