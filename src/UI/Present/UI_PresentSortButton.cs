using UnityEngine;

/// <summary>
/// The selected state lives only in the marker's activeSelf. Anything that toggles the marker also
/// changes IsSelect.
/// </summary>
public class UI_PresentSortButton : MonoBehaviour {

	/// <summary>
	/// ソート選択時のモード.
	/// </summary>
	[SerializeField]
	private PresentModel.Param.SortOrder m_SortOrder;
	/// <summary>
	/// 選択マーカー.
	/// </summary>
	[SerializeField]
	private GameObject m_SelectMarker;

	/// <summary>
	/// 選択かどうか.
	/// </summary>
	public bool IsSelect {
		get { return m_SelectMarker.activeSelf; }
	}
	/// <summary>
	/// 選択している時のソート時.
	/// </summary>
	public PresentModel.Param.SortOrder SortOrder {
		get { return m_SortOrder; }
	}

	/// <summary>
	/// 選択かどうかのセット.
	/// </summary>
	/// <param name="isSelect"></param>
	public void SetSelect(bool isSelect)
	{
		m_SelectMarker.SetActive(isSelect);
	}

}
