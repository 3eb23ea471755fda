/*
 * Shows one weapon item and its name label: Initialize creates the item under m_itemRoot and hooks
 * the optional click callback, Refresh fills item and label from WeaponData, and the weapon object
 * reloads each time the view becomes enabled.
 */
using UnityEngine;

namespace EquipmentSet
{
	public class WeaponViewComponent : ViewBase
	{
		// スキルUI格納場所
		[SerializeField] private UnityEngine.Transform	m_itemRoot	= null;	//!< 武器情報
		[SerializeField] private UILabel	m_labelName	= null;					//!< 武器名

		// UI
		private UI_WeaponEditListItem m_weaponItem;
		
		public static WeaponViewComponent Create(Transform parent)
		{
			return UI_Util.CreateUI<WeaponViewComponent>(parent, Defines.GetUIPrefabPath("WeaponViewComponent"));
		}

		public void Initialize(System.Action<UI_WeaponEditListItem> onClickWeapon = null)
		{
			// 準備
			m_weaponItem = UI_WeaponEditListItem.Create(m_itemRoot);
			m_weaponItem.m_OnClick = onClickWeapon;
		}

		// 表示の更新
		public void Refresh(WeaponData data)
		{
			m_weaponItem.Open(data.weapon, true);
			m_labelName.text = data.weapon.name;
		}

		// テクスチャの再ダウンロード
		public void RefreshTexture()
		{
			// An inactive view skips the reload; OnEnable calls this again once the view is shown.
			if( !gameObject.activeInHierarchy )
			{
				return ;
			}

			// OnEnable can run before Initialize has created the item, hence the null check.
			if( m_weaponItem != null )
			{
				m_weaponItem.LoadWeaponObject(null);
			}
		}

		// ボタン有効化 非表示のときは画面の最前面に黒い膜が掛かる
		public void SetButtonEnabled(bool isEnabled, bool isMaskActive)
		{
			m_weaponItem.SetButtonEnabled(isEnabled);
			m_weaponItem.SetMask(isMaskActive);
		}

		private void OnEnable()
		{
			RefreshTexture();
		}

    }
}
