/*
 * Lists guild members as vertically stacked items created from a prefab, each wired to report its
 * data through m_OnUserListItem when pressed. Open stores the list and the event status, then
 * rebuilds the items. A toggle button switches every item between two display types, and the back
 * button calls m_OnBack.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_EditGuildMember : MonoBehaviour
{
	[SerializeField]
	private UIPanel			m_GuildMemberList;

	private List<UI_UserGuildListItem>	m_UserGuildListItems = new List<UI_UserGuildListItem>();
	
	private UI_UserGuildListItem.DisplayType	m_CurrentDisplayType;

	private List<UserGuildInfoModel.Param>			m_UserGuildList = new List<UserGuildInfoModel.Param>();
	
	private GuildInfoHelper.GuildEventStatus	m_EventStatus;
	
	public System.Action				m_OnBack;
	public System.Action<UserGuildInfoModel.Param>	m_OnUserListItem;

	void Awake()
	{	
	}

	private void OnDestroy()
	{
		DestroyUserGuildListItem();
	}

	public void Open(List<UserGuildInfoModel.Param> userGuildList, GuildInfoHelper.GuildEventStatus eventStatus)
	{
		m_UserGuildList	= userGuildList;
		m_EventStatus	= eventStatus;

		CreateUserGuildList(userGuildList);
	}
	
	public void Close()
	{
	}

	public void DestroyUserGuildListItem()
	{
		// Detaches each item's callback before destroying it, then empties the list.
		m_UserGuildListItems.ForEach(x =>
		{
			if (x != null) {
				x.m_OnButton	= null;
				GameObject.Destroy(x.gameObject);
			}
		});
		
		m_UserGuildListItems.Clear();
		System.GC.Collect();
	}

	private void CreateUserGuildList(List<UserGuildInfoModel.Param> userGuildInfoList)
	{
		DestroyUserGuildListItem();

		// Each item is told only whether the event status is Open.
		bool	isEventOpen	= (m_EventStatus == GuildInfoHelper.GuildEventStatus.Open);

		int		count		= 0;

		foreach( UserGuildInfoModel.Param userGuildParam in userGuildInfoList ) {
			GameObject						userGuildItemPref = (GameObject)Resources.Load("UI/Prefabs/UI_UserGuildListItem");
			GameObject						userGuildItemObj = (GameObject)GameObject.Instantiate(userGuildItemPref);
			userGuildItemObj.transform.parent		= m_GuildMemberList.transform;
			userGuildItemObj.transform.localScale	= Vector3.one;
			// Items step down 140 units from y = 290, so the third item (count 2) sits at y = 10.
			userGuildItemObj.transform.localPosition = Vector3.up * 290f + Vector3.down * 140f * count;
			UI_UserGuildListItem	userGuildListItem = userGuildItemObj.GetComponent<UI_UserGuildListItem>();
			userGuildListItem.Open(userGuildParam, isEventOpen);
			userGuildListItem.m_OnButton			= OnSelectUserGuildListItem;
	
			m_UserGuildListItems.Add(userGuildListItem);

			count++;
		}
	}

	private void OnSelectUserGuildListItem(UI_UserGuildListItem item)
	{
		if( m_OnUserListItem != null ) {
			m_OnUserListItem( item.m_userGuildInfo );
		}
	}
	
	private void OnClickChangeInfoButton(GameObject buttonObj)
	{
		// GUILD flips to PROFILE, and any other value, PROFILE included, becomes GUILD; every item
		// is then switched to match.
		if (m_CurrentDisplayType == UI_UserGuildListItem.DisplayType.GUILD) {
			m_CurrentDisplayType	= UI_UserGuildListItem.DisplayType.PROFILE;
		} else {
			m_CurrentDisplayType	= UI_UserGuildListItem.DisplayType.GUILD;
		}

		foreach (UI_UserGuildListItem item in m_UserGuildListItems) {
			item.SwitchDisplayedInfo(m_CurrentDisplayType);
		}
	}
	
	private void OnBackButton( GameObject buttonObj )
	{
		m_OnBack();
	}
}
