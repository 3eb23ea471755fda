/*
 * Represents one visitor row. Setup fills the favorite labels, hiding slots whose favorite is
 * empty, writes the name to every name label and shows the rarity frame. It also picks locked or
 * unlocked graphics by ownership. Only owned visitors load an icon, asynchronously and tied to
 * this component, and OnDestroy releases those loads. The invite button passes the stored model to
 * the list's handler.
 */
using System;
using UnityEngine;


public class UI_ShareHouseVisitorItem : MonoBehaviour
{
#region Inspector Field
	[SerializeField]
	protected UILabel[] m_favoliteText = null;
	[SerializeField]
	protected GameObject[] m_favoliteBase = null;
	[SerializeField]
	protected UILabel[] m_unitName = null;
	[SerializeField]
	protected GameObject[] m_unitBase = null;
	[SerializeField]
	protected UITexture m_unitTexture = null;
	[SerializeField]
	protected GameObject m_lockedBase = null;
	[SerializeField]
	protected GameObject m_unlockedBase = null;
#endregion
#region Public Method
	public void Setup(PeopleItemModel model, Action<PeopleItemModel> onInvite)
	{
		m_model = model;
		m_onInvite = onInvite;

		// Iterates over the label count, so favorites needs at least as many entries as
		// m_favoliteText.
		for (int i = 0; i < m_favoliteText.Length; i++)
		{
			m_favoliteText[i].text = model.favorites[i];
			m_favoliteBase[i].SetActive(!string.IsNullOrEmpty(model.favorites[i]));
		}

		foreach (var text in m_unitName)
		{
			text.text = model.card.name;
		}

		for (int i = 0; i < m_unitBase.Length; i++)
		{
			// Base i is shown for rarity i + 1, so rarity 3 shows index 2, and a rarity outside
			// the range shows none.
			m_unitBase[i].SetActive(model.rarity == (i + 1));
		}

		m_lockedBase.SetActive(model.have == false);
		m_unlockedBase.SetActive(model.have);

		m_unitTexture.gameObject.SetActive(false);

		if (model.have == false)
		{
			return;
		}

		var path = model.card.GetImagePath(CardModel.Param.ImageKind.Icon);
		ResourceManager.I.LoadAsyncRequest(path, this, (asset) =>
		{
			// A failed load leaves the icon hidden.
			if (asset.Error != App.Network.Error.NONE)
			{
				return;
			}

			if (this == null)
			{
				return;
			}

			var texture = asset.asset as Texture2D;
			m_unitTexture.mainTexture = texture;
			m_unitTexture.gameObject.SetActive(true);
		});
	}

	protected void OnDestroy()
	{
		if (ResourceManager.IsValid())
		{
			ResourceManager.I.Unload(this);
		}
	}


	public void OnShowDetail()
	{
	}

	public void OnButtonInvite()
	{
		Util.SafeInvoke(m_onInvite, m_model);
	}
#endregion
	Action<PeopleItemModel> m_onInvite;
	PeopleItemModel m_model;
}
