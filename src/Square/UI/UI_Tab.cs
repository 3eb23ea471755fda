using UnityEngine;
using System;

/// <summary>
/// Base location tab that stores the current location id and the change callback for subclasses.
/// </summary>
public class UI_LocationTab : MonoBehaviour
{
	protected int m_CurrentLocationId;
	protected Action<int> m_OnChange;
	
    public virtual void Setup(int currentLocationId, QuestListModel.LocationGroupInfo groupInfo, Action<int> onChange)
	{
		m_OnChange = onChange;
		m_CurrentLocationId = currentLocationId;
	}
}
