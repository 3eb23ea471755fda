/*
 * Heart gauge for the current location's event character that also shows its heart level and icon
 * sprite. Setup subscribes OnUpdate to the share-house status-change event, and OnDestroy
 * unsubscribes while the manager still exists.
 */
using UnityEngine;
using Message;

public class UI_ShareHouseLocationFriendPoint2 : MonoBehaviour
{
	[SerializeField]
	private UIProgressBar		m_PointProgress;

	[SerializeField]
	private GameObject	m_MaxLabel;
	
	
	[SerializeField]
	private UILabel		m_Level;
	
	[SerializeField]
	private UISprite 	m_Icon;

	public void Setup( int locationId)
	{
		Singleton<GlobalDataManager>.I.OnChangeSharehouseStatus += OnUpdate;
	}

	public void OnUpdate()
	{
		ShareHouseStatusModel.EventCharactorModel data = Singleton<GlobalDataManager>.I.ShareHouseStatus.GetCharacterData(Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId);
		
		// The float cast avoids integer division, so heart 30 of heartMax 120 gives 0.25 rather
		// than 0.
		m_PointProgress.value = (float) data.heart / data.heartMax;
		
		m_Level.text = data.heartLevel.ToString();
		m_MaxLabel.SetActive( ( data.heart >= data.heartMax));

		UISpriteExtension.SetSprite(m_Icon, data.iconName, false);
	}

	protected void OnDestroy()
	{
		if( Singleton<GlobalDataManager>.IsValid())
		{
			Singleton<GlobalDataManager>.I.OnChangeSharehouseStatus -= OnUpdate;
		}
	}
}
