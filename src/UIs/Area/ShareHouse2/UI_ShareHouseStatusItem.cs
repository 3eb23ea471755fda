/*
 * Represents one character tile in the status row. Setup stores the model and selection callback,
 * then shows the heart level, a max marker when the level equals its maximum, and a bar filled to
 * heart / heartMax. It also applies the given image and starts unselected. A press passes the
 * model back, and the owning view calls SetSelect.
 */
using System;
using UnityEngine;

public class UI_ShareHouseStatusItem : MonoBehaviour
{
#region Inspector Field
	[SerializeField]
	protected UILabel m_heartLevel = null;

	[SerializeField]
	protected GameObject m_heartMax = null;

	[SerializeField]
	protected UIProgressBar m_heartbar = null;

	[SerializeField]
	protected UITexture m_characterImage = null;

	[SerializeField]
	protected GameObject m_selectedFrame = null;
#endregion
#region Public Property
	public ShareHouseStatusModel.EventCharactorModel Model
	{
		get
		{
			return m_model;
		}
	}
#endregion
#region Public Method
	public void Setup(ShareHouseStatusModel.EventCharactorModel model, Action<ShareHouseStatusModel.EventCharactorModel> onSelect, Texture2D image)
	{
		m_model = model;
		m_onSelect = onSelect;

		m_heartLevel.text = model.heartLevel.ToString();
		m_heartMax.SetActive(model.heartLevel == model.heartLevelMax);
		// The float cast makes 30 of 120 fill 0.25 rather than 0 from integer division.
		m_heartbar.value = (float)model.heart / model.heartMax;
		m_characterImage.mainTexture = image;

		m_selectedFrame.SetActive(false);
	}

	public void OnButtonSelect()
	{
		m_onSelect(m_model);
	}

	public void SetSelect(bool select)
	{
		m_selectedFrame.SetActive(select);
	}
#endregion
	Action<ShareHouseStatusModel.EventCharactorModel> m_onSelect;
	ShareHouseStatusModel.EventCharactorModel m_model;
}
