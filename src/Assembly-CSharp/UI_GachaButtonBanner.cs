/*
 * Shows a campaign banner from a path: .prefab paths go to the object loader and all other paths
 * to the texture loader, with only the chosen loader active. A null or empty path hides both.
 */
using System.IO;
using UnityEngine;

public class UI_GachaButtonBanner : MonoBehaviour
{
	[SerializeField]
	private UI_ShareHouseTextureLoader m_imgBanner;

	[SerializeField]
	private GameObjectLoader m_objBanner;

	public void Setup(string path)
	{
		if (string.IsNullOrEmpty(path))
		{
			Clear();
			return;
		}
		// The comparison is case-sensitive, so ".PREFAB" goes to the texture loader.
		string extension = Path.GetExtension(path);
		if (extension == ".prefab")
		{
			m_imgBanner.gameObject.SetActive(value: false);
			m_objBanner.gameObject.SetActive(value: true);
			m_objBanner.Setup(path, false);
		}
		else
		{
			m_objBanner.gameObject.SetActive(value: false);
			m_imgBanner.gameObject.SetActive(value: true);
			m_imgBanner.Setup(path, false);
		}
	}

	private void Clear()
	{
		m_imgBanner.gameObject.SetActive(value: false);
		m_objBanner.gameObject.SetActive(value: false);
	}
}
