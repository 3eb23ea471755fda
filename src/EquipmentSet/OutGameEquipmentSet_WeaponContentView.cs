/*
 * Shows the weapon side of one equipment set. Initialize builds a weapon view with its buttons off
 * and no mask, one action-skill item, three auto-skill items and three slot-skill items, and lays
 * out both grids. Refresh fills those same items from a SetDataModel without creating new ones,
 * and RefreshTextures forwards to the weapon view. Initialize must run before Refresh or
 * RefreshTextures, which use the items it creates.
 */
using UnityEngine;
using System.Collections.Generic;

namespace EquipmentSet
{
	public class WeaponContentView : ContentViewBase
	{
		// 武器情報OBJ
		[SerializeField] private Transform	m_weaponViewComponentRoot	= null;	//!< 武器

		// 武器流派OBJ
		[SerializeField] private Transform	m_actionSkillRoot	= null;	//!< 武器流派(源流派)
		[SerializeField] private UIGrid		m_autoSkillGrid		= null;	//!< 武器流派(自動発動戦技)
		[SerializeField] private UIGrid		m_slotSkillGrid		= null;	//!< 武器流派(スロット戦技)
		
		// UI
		private WeaponViewComponent			m_weapon;
		private UI_WeaponSkillDetailItem	m_actionSkill;
		private UI_WeaponSkillDetailItem[]	m_autoSkills;
		private UI_WeaponCustomDetailItem[]	m_slotSkills;

		// Use this for initialization
		public static WeaponContentView Create(Transform parent)
		{
			return UI_Util.CreateUI<WeaponContentView>(parent, Defines.GetUIPrefabPath("WeaponContentView"));
		}


		// スキルDetail作成
		public static UI_WeaponSkillDetailItem CreateSkillDetailItem(Transform parent, bool isWeapon)
		{
			// isWeapon chooses between two prefab names; every call in this class passes true.
			var path = isWeapon ? "WeaponSkillViewComponent" : "SkillViewComponent";
			return UI_Util.CreateUI<UI_WeaponSkillDetailItem>(parent, Defines.GetUIPrefabPath(path));
		}

		// 武器のスロット戦技作成
		UI_WeaponCustomDetailItem CreateWeaponCustomDetailItem(Transform parent)
		{
			return UI_Util.CreateUI<UI_WeaponCustomDetailItem>(parent, Defines.GetUIPrefabPath("WeaponCustomSkillViewComponent"));;
		}

		// 武器のアクション戦技のスキル詳細
		private void ShowWeaponSkillDetail(UI_WeaponSkillDetail.Skill skill)
		{
			// Converts the tapped skill into the action-skill detail type and opens it through the
			// out-game menu; registered as the action skill's callback in Initialize.
			Singleton<OutGameManager>.I.Menu.OpenActionSkillDetail(
				new UI_ActionSkillDetail.Skill(skill.Name, skill.Sp, skill.Sp, skill.Desc));
		}
		
		// データから初期化
		public override void Initialize(SetDataModel data)
		{
			m_weapon = WeaponViewComponent.Create(m_weaponViewComponentRoot);
			m_weapon.Initialize();
			m_weapon.SetButtonEnabled(false, false);

			// スキル一覧取得
			List<UI_WeaponSkillDetail.Skill> skills = UI_WeaponSkillDetail.CreateWeaponSkills(data.Weapon.weapon);

			// 武器流派を作成
			m_actionSkill = CreateSkillDetailItem(m_actionSkillRoot, isWeapon: true);
			// skills[0] is the action skill; Refresh writes the entries after it into the
			// auto-skill items.
			m_actionSkill.Setup(skills[0]);
			m_actionSkill.SetCallback(ShowWeaponSkillDetail);

			// 武器流派(自発)を作成
			m_autoSkills = new UI_WeaponSkillDetailItem[ 3 ];
			m_autoSkills[ 0 ] = CreateSkillDetailItem(m_autoSkillGrid.transform, isWeapon: true);
			m_autoSkills[ 1 ] = CreateSkillDetailItem(m_autoSkillGrid.transform, isWeapon: true);
			m_autoSkills[ 2 ] = CreateSkillDetailItem(m_autoSkillGrid.transform, isWeapon: true);
			// Reposition lays out the grid once all children are added.
			m_autoSkillGrid.Reposition();
			
			// 自発戦技
			m_slotSkills = new UI_WeaponCustomDetailItem[ 3 ];
			m_slotSkills[ 0 ] = CreateWeaponCustomDetailItem(m_slotSkillGrid.transform);
			m_slotSkills[ 1 ] = CreateWeaponCustomDetailItem(m_slotSkillGrid.transform);
			m_slotSkills[ 2 ] = CreateWeaponCustomDetailItem(m_slotSkillGrid.transform);
			m_slotSkillGrid.Reposition();
		}
		
		// 再構築
		public override void Refresh(SetDataModel setData)
		{
			WeaponData data = setData.Weapon;

			m_weapon.Refresh(data);

			// スキル一覧取得
			List<UI_WeaponSkillDetail.Skill> skills = UI_WeaponSkillDetail.CreateWeaponSkills(data.weapon);

			// 武器流派
			m_actionSkill.Setup(skills[0]);

			// 武器流派
			for( int i=0, count=Util.Size(m_autoSkills); i<count; ++i )
			{
				// Auto skills start at index 1 because index 0 is the action skill, so with three
				// items skills needs at least four entries (0 to 3), or the indexing throws.
				m_autoSkills[ i ].Setup(skills[ i + 1 ]);
			}
			
			var weaponSkillList = new List<UI_WeaponSkillDetail.Skill>(UI_WeaponSkillDetail.Skill.CreateCustomSkills(data.weapon));

			// 自発戦技
			for( int i=0, count=Util.Size(m_slotSkills); i<count; ++i )
			{
				// Each slot item gets its slot index i and the i-th custom skill, so
				// CreateCustomSkills must yield at least three entries.
				m_slotSkills[ i ].Setup(i, weaponSkillList[ i ], UI_WeaponCustomDetailItem.DisplayType.None);
			}
		}
		
		// テクスチャの再ダウンロード
		public override void RefreshTextures()
		{
			m_weapon.RefreshTexture();
		}
	}
}
