/*
 * Fills a fixed set of slot items from an array of group params, one param per slot, and hides the
 * slots left over.
 */
using System;
using UnityEngine;

public class UI_WeaponEnhanceGroup : MonoBehaviour
{
	//- serialize ---------------------------
	[SerializeField] private UI_WeaponEnhanceGroupItem[] m_item;

	
	//- function ---------------------------

	public void Setup(LocationModel.WeaponEnhanceGroupParam[] param, Action<LocationModel.WeaponEnhanceGroupParam> onSelect)
	{
		int i = 0;
		for(i = 0; i < param.Length; i++)
		{
			// Params beyond the slot count are ignored; by then every slot is filled, so there is
			// nothing left to hide.
			if(m_item.Length <= i) return;
			
			LocationModel.WeaponEnhanceGroupParam p = param[i];
			m_item[i].Setup(p, onSelect);

			m_item[i].gameObject.SetActive(true);
		}
		for(;i < m_item.Length; i++)
		{
			m_item[i].gameObject.SetActive(false);
		}
	}
}
