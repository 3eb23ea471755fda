/*
 * Shows one renovation choice in the grid. Setup stores the model and callback, refreshes the
 * labels and frames, marks the item selected when it is in use, and loads its icon. Pressing the
 * button hands this item to the callback, and the owner toggles selection through SetSelect.
 */
using System;
using UnityEngine;

public class UI_ShareHouse2RenovationItem : MonoBehaviour
{
	[SerializeField]
	protected UITexture m_renovationItem;
	[SerializeField]
	protected GameObject m_selectFrame;
	[SerializeField]
	protected GameObject m_usingFramge;

	[SerializeField]
	protected GameObject m_costFrame;
	[SerializeField]
	protected UILabel m_costText;

	[SerializeField]
	protected UILabel m_nameText;

	[SerializeField]
	protected GameObject m_lockedObject;
	[SerializeField]
	protected GameObject m_unlcokedObject;

	private RenobationItemModel m_model;
	private bool m_isSelected;
	private Action<UI_ShareHouse2RenovationItem> m_onSelect;

	public RenobationItemModel Model
	{
		get { return m_model; }
	}

	public bool IsSelected
	{
		get { return m_isSelected; }
	}

	public void OnButtonSelect()
	{
		Util.SafeInvoke(m_onSelect, this);
	}

	public string GetItemImagePath()
	{
		return m_model.icon;
	}

	public void Setup(RenobationItemModel model, Action<UI_ShareHouse2RenovationItem> onSelect)
	{
		m_model = model;
		m_onSelect = onSelect;

		UpdateModel();
		SetSelect(model.show);

		// 画像
		Singleton<ResourceManager>.I.LoadAsyncRequest(GetItemImagePath(), this, delegate(AssetModel asset)
		{
			// `!this` is true once the component is destroyed, so an icon that arrives late is
			// ignored.
			if (!this)
			{
				return;
			}

			// A nonzero error leaves the previous texture in place.
			if (asset.Error != 0)
			{
				return;
			}

			m_renovationItem.mainTexture = asset.asset as Texture2D;
		});
	}

	// 破棄時の開放
	protected void OnDestroy()
	{
		Singleton<ResourceManager>.I.Unload(this);
	}

	/// <summary>
	/// The cost frame shows only while the item is not owned, the locked and unlocked objects are
	/// exclusive, and the using frame follows show.
	/// </summary>
	public void UpdateModel()
	{
		m_costText.text    = string.Format("{0:#,0}", m_model.money);
		m_nameText.text    = m_model.name;
		m_costFrame.SetActive(!m_model.have);

		m_lockedObject.SetActive(m_model.isLock);
		m_unlcokedObject.SetActive(!m_model.isLock);

		m_usingFramge.SetActive(m_model.show);
		m_selectFrame.SetActive(m_isSelected);
	}

	/// <summary>
	/// Only the selection frame changes here; the using frame waits for UpdateModel.
	/// </summary>
	public void SetSelect(bool select)
	{
		m_isSelected = select;
		m_selectFrame.SetActive(select);
	}
}
