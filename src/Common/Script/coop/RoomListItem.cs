/*
 * Fills one room row from a PublicRoomModel: quest, difficulty, tags, host details and unit icon,
 * and guest icons, with empty-seat markers left showing for open seats. The location banner and
 * the optional campaign stamp load asynchronously with this component as owner, and OnDestroy
 * releases them. A click hands the stored invite code to the callback passed to Setup.
 */
using UnityEngine;


namespace CoopPortal
{
public class RoomListItem : MonoBehaviour
{
	public delegate void OnSelect( string inviteCode );
	public const string AssetPath = "UI/Prefabs/Coop/RoomListItem";
	private const string FaceIconPath = "UI/Prefabs/UI_UnitListItem";
	
	//================================================
	// Inspector
	//================================================
	[SerializeField] UITexture          		m_Banner;
	[SerializeField] UILabel            		m_Difficulty;
	[SerializeField] UILabel            		m_QuestName;
	[SerializeField] RoomQuestInfo.Tag[]		m_TagList = new RoomQuestInfo.Tag[0];
	[SerializeField] Transform          		m_HostUnitRoot;
	[SerializeField] UILabel            		m_HostName;
	[SerializeField] UILabel            		m_HostRank;
	[SerializeField] UILabel            		m_Class;
	[SerializeField] UILabel            		m_Comment;
    [SerializeField] Transform[]        		m_GuestUnitRootList = new Transform[0];
    [SerializeField] GameObject[]         		m_EmptyList = new GameObject[0];
		
	//================================================
	// Member
	//================================================
	string      m_InviteCode;
	OnSelect	m_OnSelect;
	
	GameObject	m_CampaignStamp;		

	//================================================
	// Setup
	//================================================
	public void Setup( PublicRoomModel room, OnSelect onSelect )
	{
		m_InviteCode = room.InviteCode;
		m_OnSelect = onSelect;

		LoadLocationBanner( room.BannerImgPath );
		LoadCampaignStamp( room.CampaignStampPath );
		
		// For example, a difficulty of 3 shows as "★3".
		m_Difficulty.text = "★" + room.Difficulty;
		m_QuestName.text = room.QuestName;
		SetupTag( room.RoomTagList );

		m_HostName.text = room.GetHostName();
		m_HostRank.text = "Rank " + room.GetHostRank();
		m_Class.text = room.GetHostBPName();
		m_Comment.text = room.GetHostComment();
		GenerateIcon( room.GetHostUnit(), m_HostUnitRoot );

		//３人部屋情報クリア
		if ((room.IsCoop4 == false) && (m_EmptyList.Length > 2))
		{
			// Example: with four markers and one guest in a room that is not four-player, markers
			// 3 and 2 are hidden here and marker 0 by the loop below. Marker 1 stays visible as
			// the one open seat.
			m_EmptyList[m_EmptyList.Length-1].SetActive( false );
			m_EmptyList[m_EmptyList.Length-2].SetActive( false );
		}
		var guestUnitList = room.GetMemberUnitList();
		for( int i = 0; i < guestUnitList.Length; ++i )
		{
			var unit = guestUnitList[i];
			// Guest i fills root i and hides empty marker i, so any marker still active marks a
			// free seat.
			GenerateIcon( unit, m_GuestUnitRootList[i] );
			m_EmptyList[i].SetActive( false );
		}
	}

	private void LoadLocationBanner( string path )
	{
		Singleton<ResourceManager>.I.LoadAsyncRequest( path, this, asset =>
		{
			// A destroyed Unity object compares equal to null, so a load that finishes after this
			// row is gone is dropped. A failed load leaves the banner as it is.
			if( this == null ) { return; }
			if( asset.Error != App.Network.Error.OK ) { return; }
			m_Banner.mainTexture = asset.asset as Texture;
		}, true, false, true );
	}

	private void LoadCampaignStamp( string path )
	{
		// Rooms without a stamp path send no request and get no stamp.
		if( string.IsNullOrEmpty( path ) ) { return ; }

		Singleton<ResourceManager>.I.LoadAsyncRequest( path, this, asset =>
		{
			if( this == null ) { return; }
			if( asset.Error != App.Network.Error.OK ) { return; }
			m_CampaignStamp = Instantiate( asset.asset ) as GameObject;
			// Passing false keeps the prefab's local layout relative to the row. OnDestroy
			// destroys the stamp explicitly.
			m_CampaignStamp.transform.SetParent( this.transform, false );
		}, true, false, true );
	}

	private void SetupTag( RoomTag[] tags )
	{
		//クリア
		for( int i = 0; i < m_TagList.Length; ++i )
		{
			// Every tag slot is cleared first, so slots past the room's tag count stay blank. Tag
			// i then fills slot i.
			m_TagList[i].Clear();
		}
			
		for( int i = 0; i < tags.Length; ++i )
		{
			m_TagList[i].Set( tags[i] );
		}
	}


    
    private UI_UnitListItem GenerateIcon( global::UnitModel.Param unit, Transform parent )
    {
        // The face icon prefab is loaded and instantiated on each call. SetParent with false keeps
        // its local layout under the given root.
        var face = Instantiate( Resources.Load( FaceIconPath ) ) as GameObject;
        face.transform.SetParent( parent, false );
        var item = face.GetComponent<UI_UnitListItem>();

        item.Open( unit, UI_UnitListItem.ParamShowType.None, false, false, false, false, false, false, null, global::QuestModel.Param.TrialNpcIconType.NORMAL, false, 0 );
        return item;
    }

	//================================================
	// UI Event
	//================================================
	public void OnClick()
	{
		if( m_OnSelect != null )
		{
			m_OnSelect( m_InviteCode );
		}
	}

	void OnDestroy()
	{
		if( m_CampaignStamp != null )
		{
			Destroy( m_CampaignStamp );
			m_CampaignStamp = null;
		}

		if( m_Banner != null )
		{
			m_Banner.mainTexture = null;
		}

		if( Singleton<ResourceManager>.IsValid() )
		{
			// Releases the resources requested with this component as owner, the banner and stamp
			// loads, but only while the manager still exists.
			Singleton<ResourceManager>.I.Unload( this );
		}
	}
}
}
