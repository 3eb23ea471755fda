/*
 * Keeps the armory and storage toggle buttons mutually exclusive. InitStorageButton must run first
 * to find both buttons under a parent; ResetStorageButton then disables whichever side is on
 * screen.
 */
using UnityEngine;

public partial class UI_Inn : UIController
{
	/// <summary>
	/// 武器庫/倉庫 切り替えボタン. 表示中の側のボタンを押せなくする
	/// </summary>
	public class StorageButtons
	{
		private UIButton m_ButtonArmory;
		private UIButton m_ButtonStorage;

		/// <summary>
		/// parent の下のボタンを取得
		/// </summary>
		public void InitStorageButton(Transform parent)
		{
			Transform armory = parent.Find("Button Armory");
			Transform storage = parent.Find("Button Storage");
			m_ButtonArmory = (armory != null) ? armory.GetComponent<UIButton>() : null;
			m_ButtonStorage = (storage != null) ? storage.GetComponent<UIButton>() : null;
		}

		/// <summary>
		/// 倉庫表示中かどうかでボタンを切り替え
		/// </summary>
		public void ResetStorageButton(bool isStorage)
		{
			if (m_ButtonArmory != null)
			{
				// With isStorage true only the armory button can be pressed, and the reverse when
				// false. A button that was not found is skipped.
				m_ButtonArmory.isEnabled = isStorage;
			}
			if (m_ButtonStorage != null)
			{
				m_ButtonStorage.isEnabled = !isStorage;
			}
		}
	}
}
