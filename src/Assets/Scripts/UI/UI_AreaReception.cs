/*
 * Gathers every UI_AreaReceptionActor under this object, including inactive ones, and passes
 * setup, asset-path requests, location selection and area-open events to each of them. Setup must
 * run first: until then m_Actors is null, the event methods do nothing and GetAssetPaths returns
 * an empty list.
 */
using System.Collections.Generic;

public class UI_AreaReception : UnityEngine.MonoBehaviour
{
	// [UPD] Actorsで登録できるようになったのでもう不要.
	[UnityEngine.HideInInspector]
	[UnityEngine.SerializeField]
	[System.Obsolete(null, true)]
	private List<UI_AreaReceptionCharacter> actors;

	private UI_AreaReceptionActor[] m_Actors = null;

	public void Setup()
	{
		// Passing true includes inactive children, so disabled actors also receive every call.
		m_Actors = gameObject.GetComponentsInChildren<UI_AreaReceptionActor>(true);
		if (m_Actors != null)
		{
			for (int i = 0; i < m_Actors.Length;i++)
			{
				if (m_Actors[i] != null)
				{
					m_Actors[i].Setup();
				}
			}
		}
	}

	public List<string> GetAssetPaths()
	{
		var assetPaths = new List<string>();
		if (m_Actors != null)
		{
			for (int i = 0; i < m_Actors.Length;i++)
			{
				if (m_Actors[i] != null)
				{
					// Actors returning null add nothing; paths are appended in child order and
					// duplicates are kept.
					var paths = m_Actors[i].GetAssetPaths();
					if (paths != null)
					{
						assetPaths.AddRange(paths);
					}
				}
			}
		}
		return assetPaths;
	}

	/// <summary>
	/// ロケーション選択したことを告げる.
	/// </summary>
	public void OnSelectLocation(LocationModel.Param loc)
	{
		if (m_Actors != null)
		{
			for (int i = 0; i < m_Actors.Length;i++)
			{
				if (m_Actors[i] != null)
				{
					m_Actors[i].OnSelectLocation(loc);
				}
			}
		}
	}

	/// <summary>
	/// エリアを開いたことを告げる.
	/// </summary>
	public void OnCompleteOpenArea( UI_Area.Place place )
	{
		if (m_Actors != null)
	{
			for (int i = 0; i < m_Actors.Length;i++)
			{
				if (m_Actors[i] != null)
				{
					m_Actors[i].OnCompleteOpenArea(place);
				}
			}
		}
	}
}
