/*
 * Builds a scrolling list of public rooms. Open first clears earlier items. With no rooms it shows
 * a message and stops there. Otherwise it resets the scroll view, creates one RoomListItem per
 * room under the list root, lays them out with the grid and slides them in. A click on an item
 * goes through SelectRoom, which passes the invite code on to the callback given to the latest
 * Open.
 */
using System.Collections.Generic;
using UnityEngine;

using Message;

namespace CoopPortal
{
public class RoomList : MonoBehaviour
{
	public delegate void OnSelectRoom(string inviteCode);
	
	[SerializeField] private GameObject m_EmptyRoot;
	[SerializeField] private UILabel m_EmptyLabel;
	[SerializeField] private UIGrid  m_Grid;
	[SerializeField] private GameObject m_ListRoot;
	[SerializeField] private UIPanel m_ScrollPanel;

	private OnSelectRoom	m_OnSelectRoom;
	private List<GameObject> m_ItemList = new List<GameObject>();
		
	public void Open( PublicRoomModel[] roomList, OnSelectRoom onSelect )
	{
		// This runs before the empty check, so a second Open never stacks new items on top of
		// those from the first.
		ClearItemList();
		if( roomList.Length <= 0 )
		{
			SetEmpty();
			return;
		}
		m_EmptyRoot.SetActive( false );

		m_OnSelectRoom = onSelect;
		ResetScrollView();
		CreateItemList( roomList );
		PlayOpenAnimation();
	}

	private void SetEmpty()
	{
		m_EmptyRoot.SetActive( true );
		m_EmptyLabel.text = Singleton<MessageManager>.I.GetMessage( Common_msg.COOPPORTAL_NO_ROOM );
	}

	private void ResetScrollView()
	{
		Util.ClearPanelScroll( m_ScrollPanel, Vector3.zero );

		var scrollView = m_ScrollPanel.GetComponent<UIScrollView>();
		scrollView.RestrictWithinBounds( true );
		scrollView.ResetPosition();
		m_ScrollPanel.transform.localPosition = Vector3.zero;
	}

	private void CreateItemList( PublicRoomModel[] roomList )
	{
		for( int i = 0; i < roomList.Length; ++i )
		{
			var item = GenerateRoomItem( roomList[i] );
			m_ItemList.Add( item );
		}
		m_Grid.Reposition();
	}

	public void ClearItemList()
	{
		for( int i = 0; i < m_ItemList.Count; ++i )
		{
			// DestroyImmediate removes the old items at once instead of at frame end. They are
			// gone before new items are built and repositioned in the same Open.
			DestroyImmediate( m_ItemList[i] );
		}
		m_ItemList.Clear();
	}

	private GameObject GenerateRoomItem( PublicRoomModel room )
	{
		var prefab = Resources.Load( "UI/Prefabs/Coop/RoomListItem" );
		var obj = Instantiate( prefab ) as GameObject;
		obj.transform.SetParent( m_ListRoot.transform, false );
		var item = obj.GetComponent<RoomListItem>();
		item.Setup( room, SelectRoom );
		return obj;
	}

	private void SelectRoom( string inviteCode )
	{
		if( m_OnSelectRoom != null )
		{
			m_OnSelectRoom( inviteCode );
		}
	}

	//================================================
	// Animation
	//================================================
	private void PlayOpenAnimation()
	{
		// This runs after the grid has placed the items, so the 900 x offset is added on top of
		// their laid-out positions. ListAnimtion then gets the same 900 distance.
		var addPos = new Vector3( 900.0f, 0f, 0f );
		for( int i = 0; i < m_ItemList.Count; ++i )
		{
			m_ItemList[i].transform.localPosition += addPos;		
		}
		UI_Util.ListAnimtion( m_ItemList, 900.0f, 0.2f, 0.1f, 0.15f, null );
	}
}


}
