/*
 * Heart gauge for the current location's event character. Setup subscribes OnUpdate to the
 * share-house status-change event, and each update sets the fill to heart / heartMax and shows the
 * max label once heart reaches heartMax. OnDestroy unsubscribes while the manager still exists.
 */
using UnityEngine;
using Message;



public class UI_ShareHouseLocationFriendPoint : MonoBehaviour
{

	[SerializeField]
	private UIProgressBar		m_PointProgress;

	[SerializeField]
	private GameObject	m_MaxLabel;

	public void Setup( int locationId)
	{
		Singleton<GlobalDataManager>.I.OnChangeSharehouseStatus += OnUpdate;
	}

	public void OnUpdate()
	{
		ShareHouseStatusModel.EventCharactorModel data = Singleton<GlobalDataManager>.I.ShareHouseStatus.GetCharacterData(Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId);
		
		m_PointProgress.value = (float) data.heart / data.heartMax;

		if( data.heart >= data.heartMax)
		{
			m_MaxLabel.SetActive(true);
		}
		else
		{
			m_MaxLabel.SetActive(false);
		}
	}

	void OnDestroy()
	{
		if( Singleton<GlobalDataManager>.IsValid())
		{
			Singleton<GlobalDataManager>.I.OnChangeSharehouseStatus -= OnUpdate;
		}
	}
}
