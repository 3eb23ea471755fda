/*
 * Panel showing one equipment set's name and four content pages: total, weapon, accessory and
 * ex-board. Only one page is visible at a time. Create instantiates the prefab, and Initialize
 * must run next, because it builds the page array that the refresh, switch and texture calls use.
 * Setters toggle the name row, the status badge and the edit button. The edit button opens an
 * EditStringView, whose entered text is raised as a SetContentsViewEvent; the owner later closes
 * the editor through CloseEditNameView.
 */
using UnityEngine;

using Message;

namespace EquipmentSet
{
	public class SetContentsView : ViewBase, IModelObserver<SetDataModel>
	{
		[SerializeField]
		GameObject m_contentsRoot = null;

		[SerializeField]
		UISprite m_spriteInputNameBase = null;

		[SerializeField]
		UISprite m_spriteBG = null;

		[SerializeField]
		UISprite m_spriteEquipmentStatus = null;

		[SerializeField]
		UILabel m_labelEquipmentStatus = null;

		[SerializeField]
		GameObject m_editNameButtonObj = null;

		[SerializeField]
		UILabel m_labelName = null;

		/// <summary>
		/// Index of the visible page in m_concreteContentViews; it starts at 0, the total page.
		/// </summary>
		int m_currentViewIndex;

		ContentViewBase[] m_concreteContentViews;

		EditStringView m_editView;

		public enum EquipmentStatus { NONE, CURRENT, AFTER }

		#region IModelObserver<SetDataModel>の実装
		void IModelObserver<SetDataModel>.OnChange(SetDataModel target)
		{
			RefreshViews(target);
		}
		#endregion

		/// <summary>
		/// 生成する
		/// </summary>
		/// <param name="parent">親Transform</param>
		public static SetContentsView Create(Transform parent)
		{
			return UI_Util.CreateUI<SetContentsView>(parent, Defines.GetUIPrefabPath("SetContentsView"));
		}

		/// <summary>
		/// 初期化処理
		/// </summary>
		public void Initialize(SetDataModel setData, bool isIgnoreOpenStatus)
		{
			var totalContentView = TotalContentView.Create(m_contentsRoot.transform);
			// isIgnoreOpenStatus reaches only the total and accessory pages; the weapon and
			// ex-board pages get no such setting.
			totalContentView.SetExBoardForceOpen(isIgnoreOpenStatus);
			totalContentView.SetIgnoreAccessoryOpenStatus(isIgnoreOpenStatus);

			var accessoryContentView = AccessoryContentView.Create(m_contentsRoot.transform);
			accessoryContentView.SetIgnoreOpenStatus(isIgnoreOpenStatus);

			// This order is the sequence ChangeView cycles through.
			m_concreteContentViews = new ContentViewBase[]
			{
				totalContentView,
				WeaponContentView.Create(m_contentsRoot.transform),
				accessoryContentView,
				ExBoardContentView.Create(m_contentsRoot.transform),
			};

			for (int i = 0, imax = Util.Size(m_concreteContentViews); i < imax; i++)
			{
				m_concreteContentViews[i].Initialize(setData);
			}

			// Visibility is set before the first refresh, so only the page at the current index is
			// active.
			UpdateViewsVisible(m_currentViewIndex);

			RefreshViews(setData);
		}

		/// <summary>
		/// 表示するコンテンツビューを切り替える
		/// </summary>
		public void ChangeView()
		{
			// Wraps around: with four pages, index 3 goes back to 0.
			m_currentViewIndex = (m_currentViewIndex + 1) % Util.Size(m_concreteContentViews);
			UpdateViewsVisible(m_currentViewIndex);
		}

		/// <summary>
		/// 名称入力ビューの表示状態を変更する
		/// </summary>
		public void SetNameVisible(bool isVisible)
		{
			// Returns early when nothing changes, so the background height is adjusted only on a
			// real toggle. For example, showing a 40-high name row on a 200-high background makes
			// it 240.
			if (m_spriteInputNameBase.gameObject.activeSelf == isVisible) { return; }
			m_spriteInputNameBase.gameObject.SetActive(isVisible);
			m_spriteBG.height += m_spriteInputNameBase.height * (isVisible ? 1 : -1);
		}

		/// <summary>
		/// 装備品状態を変更する
		/// </summary>
		public void SetEquipmentStatus(EquipmentStatus status)
		{
			switch (status)
			{
				case EquipmentStatus.NONE:
					m_spriteEquipmentStatus.gameObject.SetActive(false);
					break;
				case EquipmentStatus.CURRENT:
					m_spriteEquipmentStatus.gameObject.SetActive(true);
					m_labelEquipmentStatus.text = Singleton<MessageManager>.I.GetMessage(Common_msg.EQUIPMENT_SET_CURRENT_EQUIPMENTS);
					break;
				case EquipmentStatus.AFTER:
					m_spriteEquipmentStatus.gameObject.SetActive(true);
					m_labelEquipmentStatus.text = Singleton<MessageManager>.I.GetMessage(Common_msg.EQUIPMENT_SET_AFTER);
					break;
			}
		}

		/// <summary>
		/// セット名の変更ボタンを変更の状態を変更する。
		/// </summary>
		/// <param name="isEnabled"></param>
		public void SetNameEditEnabled(bool isEnabled)
		{
			m_editNameButtonObj.SetActive(isEnabled);
		}

		/// <summary>
		/// 貼付テクスチャの更新
		/// </summary>
		public void RefreshTextures()
		{
			for (int i = 0, imax = Util.Size(m_concreteContentViews); i < imax;i++)
			{
				// Inactive pages are skipped, so only the visible page loads its textures here.
				if (!m_concreteContentViews[i].gameObject.activeSelf) { continue; }
				m_concreteContentViews[i].RefreshTextures();
			}
		}

		/// <summary>
		/// 表示データの更新
		/// </summary>
		/// <param name="setData">データ</param>
		public void RefreshViews(SetDataModel setData)
		{
			m_labelName.text = setData.Name;
			// Every page is refreshed, visible or not, so switching pages shows data from the
			// latest refresh.
			for (int i = 0, imax = Util.Size(m_concreteContentViews); i < imax; i++)
			{
				m_concreteContentViews[i].Refresh(setData);
			}
		}

		/// <summary>
		/// 名称変更入力画面を閉じる
		/// </summary>
		public void CloseEditNameView()
		{
			// Does nothing when no editor is open; clearing the reference makes a second call do
			// nothing as well.
			if (m_editView == null) { return; }
			m_editView.Close();
			m_editView = null;
		}

		protected override ButtonEvent[] GetButtonEvents()
		{
			var events = new ButtonEvent[]
			{
				new ButtonEvent{ name = "ButtonEditName", action = ShowEditNameView },
			};

			return events;
		}

		void UpdateViewsVisible(int viewIndex)
		{
			for (int i = 0, imax = Util.Size(m_concreteContentViews); i < imax; i++)
			{
				m_concreteContentViews[i].gameObject.SetActive(i == viewIndex);
			}
		}

		void ShowEditNameView()
		{
			m_editView = UI_Util.CreateUI<EditStringView>(Coordinator.GetUIParent(), Defines.GetUIPrefabPath("EditStringView"));
			// The editor starts with the label's current text. The callback only raises the event
			// and leaves closing the editor to CloseEditNameView.
			m_editView.Open(m_labelName.text, nextName =>
			{
				// eventType is not set, so it stays at EDIT_NAME, the enum's default.
				var ev = new SetContentsViewEvent();
				ev.text = nextName;
				Raise(ev);
			});
		}
	}
}
