/*
 * Shows one accessory per layout slot, each with an accessory icon and three skill detail rows.
 * Initialize builds those components once per slot from m_layouts. Refresh then binds slot i to
 * setData.AccessorySet.accessories[i] and fills its skill rows, and RefreshTextures reloads only
 * the icon textures. Initialize must run before Refresh or RefreshTextures, since both walk the
 * array it creates. The open-status flag set by SetIgnoreOpenStatus is read on each Refresh, so it
 * must be set before that call.
 */
using System.Collections.Generic;

namespace EquipmentSet
{
	/// <summary>
	/// EquipmentSetの装飾品表示用
	/// </summary>
	public class AccessoryContentView : ContentViewBase
	{
		/// <summary>
		/// レイアウト関連の情報
		/// </summary>
		[System.Serializable]
		public class LayoutInfo
		{
			/// <summary>
			/// 調整対象のGrid
			/// </summary>
			public UIGrid grid;

			/// <summary>
			/// 装飾品アイコン
			/// </summary>
			public UnityEngine.Transform accessoryRoot;
		}


		/// <summary>
		/// 装飾品のコンポーネント群
		/// </summary>
		private class AccessoryComponentsInfo
		{
			/// <summary>
			/// Icon view created under the slot's accessoryRoot.
			/// </summary>
			public AccessoryViewComponent	accessoryViewComponent;
			/// <summary>
			/// Always three rows, parented to the slot's grid.
			/// </summary>
			public UI_WeaponSkillDetailItem[]	skillDetailItems;
		}

		/// <summary>
		/// 各種レイアウト情報
		/// </summary>
		[UnityEngine.SerializeField] private LayoutInfo[] m_layouts;

		/// <summary>
		/// 装飾品表示のコンポーネント
		/// </summary>
		private AccessoryComponentsInfo[] m_componentsInfos;

		/// <summary>
		/// 開放Flagを無視する
		/// </summary>
		private bool	m_isIgnoreOpenStatus;

		//===================================================================================================
		// 生成
		//===================================================================================================
		/// <summary>
		/// 装飾品表示の生成
		/// </summary>
		public static AccessoryContentView Create(UnityEngine.Transform parent)
		{
			return UI_Util.CreateUI<AccessoryContentView>(parent, Defines.GetUIPrefabPath("AccessoryContentView"));
		}

		public void SetIgnoreOpenStatus(bool isEnabled)
		{
			m_isIgnoreOpenStatus = isEnabled;
		}

		//===================================================================================================
		// ContentViewBase
		//===================================================================================================
		/// <summary>
		/// 初期化
		/// </summary>
		public override void Initialize(SetDataModel setData)
		{
			int arraySize = Util.Size(m_layouts);
			m_componentsInfos = new AccessoryComponentsInfo[arraySize];

			for (int i = 0; i < arraySize; i++)
			{
				LayoutInfo layoutInfo = m_layouts[i];
				AccessoryComponentsInfo componentsInfo = new AccessoryComponentsInfo();

				// 装飾品の生成
				componentsInfo.accessoryViewComponent = AccessoryViewComponent.Create(layoutInfo.accessoryRoot);
				// Starts with no data and its button disabled; Refresh supplies the accessory
				// later.
				componentsInfo.accessoryViewComponent.Initialize(null);
				componentsInfo.accessoryViewComponent.SetButtonEnabled(false, true);

				// スキルの生成
				UI_WeaponSkillDetailItem[] skillDetailItems = new UI_WeaponSkillDetailItem[3];
				int skillDetailItemArraySize = Util.Size(skillDetailItems);
				for (int n = 0; n < skillDetailItemArraySize; n++)
				{
					skillDetailItems[n] = WeaponContentView.CreateSkillDetailItem(layoutInfo.grid.transform, false);
				}
				// Gridを調整
				layoutInfo.grid.Reposition();
				componentsInfo.skillDetailItems = skillDetailItems;

				m_componentsInfos[i] = componentsInfo;
			}
		}

		/// <summary>
		/// 更新
		/// </summary>
		public override void Refresh(SetDataModel setData)
		{
			// One list is reused for every slot and cleared before each fill.
			List<UI_WeaponSkillDetail.Skill> skills = new List<UI_WeaponSkillDetail.Skill>(3);

			int componentsInfoSize = Util.Size(m_componentsInfos);
			for (int i = 0; i < componentsInfoSize; i++)
			{
				var componentsInfo = m_componentsInfos[i];
				// Needs at least as many accessories as there are layout slots.
				var accessoryData = setData.AccessorySet.accessories[i];
				componentsInfo.accessoryViewComponent.Refresh(accessoryData, m_isIgnoreOpenStatus);

				skills.Clear();
				UI_WeaponSkillDetail.SetupAccessorySkill(skills, accessoryData.accessory, null);

				var skillDetailItems = componentsInfo.skillDetailItems;
				for (int n = 0, size = Util.Size(skillDetailItems); n < size; n++)
				{
					// Row n shows skill n, so SetupAccessorySkill must produce at least three
					// entries.
					skillDetailItems[n].Setup(skills[n], false);
				}
			}
		}

		/// <summary>
		/// テクスチャを再表示
		/// </summary>
		public override void RefreshTextures()
		{
			int componentsInfoSize = Util.Size(m_componentsInfos);
			for (int i = 0; i < componentsInfoSize; i++)
			{
				m_componentsInfos[i].accessoryViewComponent.RefreshTexture();
			}
		}
	}
}
