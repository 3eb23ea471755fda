/*
 * Base behaviour for the jet travel views. Open stores the owning UI_JetTravel and the top data
 * for subclasses to read, and Close runs its completion callback straight away. OnDestroy asks a
 * still-valid ResourceManager to Unload what was requested with this component as owner, then
 * calls iTween.ClearInvalidTweeens. The static HasNewItemLocation scans every group's event
 * entries for one whose "travel_new_" save flag is still unset.
 */
using UnityEngine;
using System;

/// <summary>
/// UI jet travel view base.
/// </summary>
public class UI_JetTravelViewBase : MonoBehaviour
{
	// Ownerポインタ
	protected UI_JetTravel m_Owner;
	protected JetTravelTopModel.Param m_TopData = null;

	public virtual void Open(UI_JetTravel owner, JetTravelTopModel.Param data)
	{
		m_Owner = owner;
		m_TopData = data;
	}

	/// <summary>
	/// ここまで来ると消滅
	/// </summary>
	/// <param name="oncomplete">Oncomplete.</param>
	public virtual void Close(Action oncomplete)
	{
		if (oncomplete != null)
		{
			oncomplete();
		}
	}

	public virtual void OnDestroy()
	{
		if (Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(this);
		}

		iTween.ClearInvalidTweeens();
	}

	/// <summary>
	/// 引数のデータに新規データが含まれるか
	/// </summary>
	/// <returns><c>true</c>, if new item location was hased, <c>false</c> otherwise.</returns>
	/// <param name="param">Parameter.</param>
	public static bool HasNewItemLocation(JetTravelTopModel.Param param)
	{
		bool result = false;
		
		for (int i = 0; i < param.groupData.Count; i++)
		{
			JetTravelTopModel.JetTravelEventInfo info = param.groupData[i];
			for (int j = 0; j < info.eventData.Count; j++)
			{
				string key = "travel_new_" + info.eventData[j].id.ToString();
				// The loops stop at the first id whose flag is unset. Empty groupData or eventData
				// lists give false.
				if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(key) == false)
				{                                      
					result = true;
					break;
				}
			}
			
			if (result == true)
			{
				break;
			}
		}
		return result;
	}


}
