/*
 * Shows one seat of a coop room: player name, rank, class, a grade-based frame and highlight, the
 * ready or editing marker, unit validity coloring, a follow icon, the emblem and the player's unit
 * icons. Setup rebuilds all of it from a RoomSlotModel, and the model events in RecvModelEvent
 * call it again for this seat's index. In four-player mode the player's own seat shows deck units
 * that, when tapped, send a fast character change request through the ViewManager. Emblem loads
 * that have been superseded are released instead of shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CoopPortal
{
public class RoomPlayerInfoView : MonoBehaviour, IView
{
    private const string FaceIconPath = "UI/Prefabs/UI_UnitListItem";

	//================================================
	// Inspector
	//================================================
    [SerializeField] UnityEngine.Object m_HightLightPrefab;
    [SerializeField] UILabel m_PlayerName;
    [SerializeField] UILabel m_Rank;
    [SerializeField] UILabel m_Class;
    [SerializeField] Transform[] m_FaceIconRootList   = new Transform[0];
    [SerializeField] GameObject m_ReadyMarker;
    [SerializeField] GameObject m_EditMarker;
	[SerializeField] UISprite m_Background;
	[SerializeField] UISprite m_Frame;
	[SerializeField] GameObject m_EmptyMarker;
	[SerializeField] TweenerGroup m_InfoFlashGroup;
	[SerializeField] UISprite m_UnitUnvalidSprite;
	[SerializeField] UITexture m_InfoRootTexture;
	[SerializeField] UITexture m_EmblemTexture;
	[SerializeField] UISprite m_SpriteBlank;
	[SerializeField] Transform[] m_FollowIcons;
    //================================================
	// Member
	//================================================
    private ViewManager m_Manager;
	private int        m_SlotIndex;
    /// <summary>
    /// Awake hands this same list instance to the fast-edit view, so the list is only cleared and
    /// refilled, never replaced.
    /// </summary>
    private List<UI_UnitListItem> m_FaceIconList;
    private GameObject m_HightLight;
    /// <summary>
    /// Path of the emblem whose load has completed and is held. UnloadEmblem releases only this
    /// one.
    /// </summary>
    private string		m_emblemPath = string.Empty;
	/// <summary>
	/// Path most recently requested. Completed loads are compared against it so stale ones can be
	/// discarded.
	/// </summary>
	private string m_lastEmblemPath = string.Empty;

    public FastEditCharaView m_fastEditCharaView;
    /// <summary>
    /// True only for the player's own seat in four-player mode when it is ready and not the leader.
    /// Update passes it to the fast-edit view each frame while that view is disabled.
    /// </summary>
    private bool m_IsReady;

	private readonly static Color NormalBGColor = new Color(0.27f,0.42f,0.54f,0.5f);
	private readonly static Color EmptyBGColor = new Color(0.0f,0.0f,0.0f,0.5f);
	private readonly static Color UnvalidColor = new Color(1.0f,0.0f,0.0f,0.5f);

	/// <summary>
	/// Indexed by the int value of the grade from BpLevelToUserGrade, so grades must map to 0
	/// through 4. Empty seats use the first entry.
	/// </summary>
	private static readonly string[] ClassGradeFrameName = new string[]
	{
		"mulch_rank_base_01",
		"mulch_rank_base_02",
		"mulch_rank_base_03",
		"mulch_rank_base_04",
		"mulch_rank_base_05",
	};

    private void Awake()
    {
        m_FaceIconList = new List<UI_UnitListItem>(); 
		// The mode is read once, at creation. Views created outside four-player mode never get a
		// fast-edit view, so FastEditChara returns at once for them.
		if( Singleton<CoopManager>.I.IsCoop4 )
		{
        	m_fastEditCharaView = new FastEditCharaView();
        	FastEditCharaSetUp(m_FaceIconList);
		}
    }
    public void SetViewManager( ViewManager viewManager )
	{
		m_Manager = viewManager;
	}

	public void RecvModelEvent( ModelEventBase evBase )
	{
		var eventId = evBase.GetEventId();
		switch( eventId )
		{
		case ModelEventId.ChangeRoomSlotClient:
		{
			// Both client change events go through OnChangeRoomClient, which ignores slots whose
			// index is not this view's.
			var ev = (ChangeRoomSlotClient)evBase;
			OnChangeRoomClient( ev.Slot );
		}break;
        case ModelEventId.ChangeRoomSlotClientStatus:
        {
            var ev = (ChangeRoomSlotClientStatus)evBase;
            OnChangeRoomClient( ev.Slot );
        }break;
        case ModelEventId.RefreshRoomInfo:
        {
            var ev = (RefreshRoomInfoEvent)evBase;
            var slot = ev.Room.SlotList[m_SlotIndex];
            OnChangeRoomClient( slot );
        }break;
        case ModelEventId.ChangeSlotUnitValidateStatus:
        {
            var ev = (ChangeSlotUnitValidateStatus)evBase;
            if( ev.Slot.SlotIndex == m_SlotIndex )
            {
                // A validity change only recolors the seat; the rest of the display is not
                // rebuilt.
                OnChangeUnitValidStatus( ev.Status, ev.Slot.IsEmpty );
            }
        }break;
        
		default:
		break;
		}
	}
	
	public void Setup( int index, RoomSlotModel slot )
	{
		m_SlotIndex = index;
		if( slot.IsEmpty )
		{
			SetupEmpty();
			return;
		}
		m_EmptyMarker.SetActive( false );
		OnChangeUnitValidStatus( slot.UnitValidStatus, false );
		m_PlayerName.text = slot.Client.userName;
		m_Rank.text = "Rank " + slot.Client.level;
		m_Class.text = slot.Client.bpName;
		m_Frame.SetSprite( GetFrameSpriteName( slot ), false );
		
		UpdateMarker( slot );
		// In two-player mode every seat shows its client's units. In four-player mode only the
		// local player's seat rebuilds its icons here, with tap-to-swap handlers.
		if( Singleton<CoopManager>.I.IsCoop2p )
		{
			SetupFaceIconList( slot.Client );
		}
		else if( Singleton<CoopManager>.I.IsCoop4 && slot.IsMe )
		{
            m_IsReady = ( slot.IsLeader == false ) && slot.IsReady;
            SetupFastCharaChangeIconList( slot );
        }
		CreateHightLightIfNeed( slot.Client.bpLevel );
		
		SetEmblem( slot.Client.emblem );

        // All follow icons are hidden first, then at most one is shown. Mutual follow takes
        // precedence over follower, and follower over following, each only if the inspector array
        // has that slot.
        for( int i = 0; i < m_FollowIcons.Length; ++i )
        {
            m_FollowIcons[ i ].gameObject.SetActive( false );
        }
        if( slot.Client.isMutualFollow && m_FollowIcons.Length > 0 )
        {
            m_FollowIcons[ 0 ].gameObject.SetActive( true );
        }
        else if( slot.Client.isFollower && m_FollowIcons.Length > 1 )
        {
            m_FollowIcons[ 1 ].gameObject.SetActive( true );
        }
        else if( slot.Client.isFollowing && m_FollowIcons.Length > 2 )
        {
            m_FollowIcons[ 2 ].gameObject.SetActive( true );
        }
	}
	
	private void SetupEmpty()
	{
		m_PlayerName.text = string.Empty;
		m_Rank.text = string.Empty;
		m_Class.text = string.Empty;
		m_EmptyMarker.SetActive( true );
		OnChangeUnitValidStatus( ChangeSlotUnitValidateStatus.ValidStatus.None, true );
		m_Frame.SetSprite( GetFrameSpriteName( null ), false );
		
		UpdateMarker( null );
        DestroyFaceIconList();
        DestroyHightLight();
		// The empty marker was switched on above, so UnloadEmblem hides the blank sprite for this
		// seat.
		UnloadEmblem();
        for( int i = 0; i < m_FollowIcons.Length; ++i )
        {
            m_FollowIcons[ i ].gameObject.SetActive( false );
        }
	}

	private void UpdateMarker( RoomSlotModel slot )
	{
		m_ReadyMarker.SetActive( false );
		m_EditMarker.SetActive( false );

		if( slot == null ) { return; }

		// Editing wins over ready when both flags are set. With a null slot both markers stay
		// hidden.
		if( slot.IsEditing )
		{
			m_EditMarker.SetActive( true );
		}
		else if( slot.IsReady )
		{
			m_ReadyMarker.SetActive( true );
		}
	}
    
    private void Update()
    {
        // While the fast-edit view is disabled, it gets the ready state every frame. Nothing runs
        // here once it is enabled.
        if( ( m_fastEditCharaView != null ) && ( m_fastEditCharaView.isEnable == false ) )
        {
            m_fastEditCharaView.ChangeEnableForInterval(m_IsReady);        
        }
    }

	private string GetFrameSpriteName( RoomSlotModel slot )
	{
		if( slot == null )
		{
			return ClassGradeFrameName[0];
		}
		
		var grade = RoomSlotModel.BpLevelToUserGrade( slot.Client.bpLevel );
		var frameName = ClassGradeFrameName[(int)grade];
		return frameName;
	}

	private void OnChangeRoomClient( RoomSlotModel slot )
	{
		if( slot.SlotIndex != m_SlotIndex ) { return; }
		Setup( m_SlotIndex, slot );
	}
    
    private void SetupFaceIconList( CoopManager.ClientInfo info )
    {
		if( m_FaceIconRootList.Length <= 0 ) { return; }

        if( info.UnitParams == null )
        {
            DestroyFaceIconList();
            return;
        }
        // The first unit is skipped. For example, with four units and three roots, the icons show
        // units 2 to 4.
        var paramList = info.UnitParams.Skip( 1 ).ToArray();

        // Icons are rebuilt only when the unit ids differ from those already shown.
        if( IsNeedFaceIconUpdate( paramList ) == false ) { return; }

        DestroyFaceIconList();

        var iconCount = Mathf.Min( paramList.Length, m_FaceIconRootList.Length );
        for( int i = 0; i < iconCount; ++i )
        {
            var unit = paramList[ i ];
            var item = GenerateIcon( unit, m_FaceIconRootList[i] );
            item.Open( unit, UI_UnitListItem.ParamShowType.None, false, false, false, false, false, false, null, global::QuestModel.Param.TrialNpcIconType.NORMAL, false, 0 );
            m_FaceIconList.Add( item );
        }
    }

    private void SetupFastCharaChangeIconList( RoomSlotModel _roomSlotModel )
    {
        if( Util.Empty( m_FaceIconRootList ) )
        {
            return;
        }

        var paramList = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;
        // The first hand unit is removed before comparing, like the Skip(1) in the two-player
        // path.
        paramList.RemoveAt(0);

        if (IsNeedFaceIconUpdate(paramList.ToArray()))
        {
            DestroyFaceIconList();

            var iconCount = Mathf.Min( paramList.Count, m_FaceIconRootList.Length );
            for( int i = 0; i < iconCount; ++i )
            {
                var unit = paramList[ i ];

                var item = GenerateIcon( unit, m_FaceIconRootList[i] );
                item.Open( unit, UI_UnitListItem.ParamShowType.None, false, false, false, false, false, false, null, global::QuestModel.Param.TrialNpcIconType.NORMAL, false, 0 );
				// unit is declared inside the loop body, so each handler captures its own unit,
				// not the last one.
				item.m_OnClick = ( UI_UnitListItem _item ) => {
                    FastEditChara( unit.UcId, _roomSlotModel );
                };
                m_FaceIconList.Add( item );
            }
        }
        else
        {
			//自分がリーダーの時
			if( _roomSlotModel.IsLeader )
			{
			}
			//レディの人は除く
			else
			{
				// When the icons are unchanged, a non-leader seat that is ready turns fast edit
				// off. A seat that is not ready keeps its current state.
				m_fastEditCharaView.ChangeEnable(m_fastEditCharaView.isEnable && !_roomSlotModel.IsReady);
			}
        }
    }

    private bool IsNeedFaceIconUpdate( global::UnitModel.Param[] units )
    {
        // Example: shown icons A, B against units A, C returns true at index 1. A different count,
        // or an icon without a unit, also returns true.
        if( units.Length != m_FaceIconList.Count )
        {
            return true;
        }

        for( int i = 0; i < units.Length; ++i )
        {
            var unit = units[i];
            var item = m_FaceIconList[i];
            if( item.m_Unit == null )
            {
                return true;
            }
            if( item.m_Unit.UcId != unit.UcId )
            {
                return true;
            }
        }
        return false;
    }

    private void DestroyFaceIconList()
    {
        for( int i = 0; i < m_FaceIconList.Count; ++i )
        {
            // Unload is called on each icon before its object is destroyed. Clear keeps the list
            // instance that the fast-edit view shares.
            m_FaceIconList[i].Unload();
            DestroyImmediate( m_FaceIconList[i].gameObject );
        }
        m_FaceIconList.Clear();
    }
    
    private UI_UnitListItem GenerateIcon( global::UnitModel.Param unit, Transform parent )
    {
        var face = Instantiate( Resources.Load( FaceIconPath ) ) as GameObject;
        face.transform.SetParent( parent, false );
        var item = face.GetComponent<UI_UnitListItem>();
        return item;
    }

    private void CreateHightLightIfNeed( int bpLevel )
    {
        // Any previous highlight is removed first, so Grade2 to Grade4 end with exactly one
        // highlight and every other grade with none.
        DestroyHightLight();

        var grade = RoomSlotModel.BpLevelToUserGrade( bpLevel );
        switch( grade )
        {
        case UserGrade.Grade2:
        case UserGrade.Grade3:
        case UserGrade.Grade4:
            m_HightLight = Instantiate( m_HightLightPrefab ) as GameObject;
            m_HightLight.transform.SetParent( this.transform, false );
            break;
        }
    }
    
    private void DestroyHightLight()
    {
        if( m_HightLight != null )
        {
            UnityEngine.Object.Destroy( m_HightLight );
            m_HightLight = null;
        }
    }

	private void OnChangeUnitValidStatus( ChangeSlotUnitValidateStatus.ValidStatus status, bool IsEmpty )
	{
		// None restores normal visuals, with the background chosen by whether the seat is empty.
		// Restricted turns on the flash group, shows the invalid sprite starting fully transparent
		// and uses the invalid background. Any other status changes nothing.
		switch( status )
		{
		case ChangeSlotUnitValidateStatus.ValidStatus.None:
			m_InfoFlashGroup.enabled = false;
			var tempIcon = Color.white;
			tempIcon.a = 0.0f;
			m_UnitUnvalidSprite.color = tempIcon;
			m_UnitUnvalidSprite.gameObject.SetActive(false);
			m_InfoRootTexture.color = Color.white;
			m_Background.color = IsEmpty ? EmptyBGColor : NormalBGColor;
			break;
		case ChangeSlotUnitValidateStatus.ValidStatus.Restricted:
			m_InfoFlashGroup.enabled = true;
			var tempIconUn = Color.white;
			tempIconUn.a = 0.0f;
			m_UnitUnvalidSprite.color = tempIconUn;
			m_UnitUnvalidSprite.gameObject.SetActive(true);
			m_InfoRootTexture.color = Color.white;
			m_Background.color = UnvalidColor;
			break;
		}
	}

    #region 差し替え操作
    public void FastEditCharaSetUp(List<UI_UnitListItem> _itemList)
    {
        m_fastEditCharaView.itemList = _itemList;
    }

    public void FastEditChara(ulong _ucId, RoomSlotModel _roomSlotModel)
    {
        // Does nothing outside four-player mode or while fast edit is disabled. Otherwise it
        // builds deck data from the tapped unit's id and sends it to all controllers. This needs
        // SetViewManager to have run.
        if (m_fastEditCharaView == null || !m_fastEditCharaView.isEnable ){ return;}

        DeckUpdateDeckSendParam deckData = m_fastEditCharaView.MakeDeckDataToChangeChara(_ucId);
        m_Manager.SendViewEvent(new RequestFastEditCharaViewEvent(deckData), ControllerFilter.All);
    }
    #endregion

    private void OnDestroy()
    {
        DestroyHightLight();
    }
	
	private void UnloadEmblem()
	{
		// The resource is released only if a load actually completed, because m_emblemPath is set
		// only then.
		if (m_EmblemTexture != null	&& !string.IsNullOrEmpty(m_emblemPath))
		{
			m_EmblemTexture.mainTexture = null;
			m_EmblemTexture.gameObject.TrySetActive( false );
			if( Singleton<ResourceManager>.IsValid() )
			{
				Singleton<ResourceManager>.I.Unload( m_emblemPath, this );
			}
			m_emblemPath = string.Empty;
		}
		
		// The blank sprite is shown when the empty marker is inactive and hidden when it is
		// active, so callers set the empty marker first.
		if( m_SpriteBlank != null )
		{
			// 空いているスロットだったら表示、空いてなければ非表示
			m_SpriteBlank.gameObject.TrySetActive( !m_EmptyMarker.activeSelf );
		}
		// Clearing the requested path makes the next SetEmblem load again, and makes any load
		// still in flight count as stale.
		m_lastEmblemPath = string.Empty;
	}
	
	void SetEmblem(EmblemModel.Info info)
	{
		if (info == null || !info.HasEmblemAsset || m_EmblemTexture == null)
		{
			UnloadEmblem();
			return;
		}
		
		// The same path as last time skips reloading, so repeated Setup calls from events keep the
		// current emblem.
		if (m_lastEmblemPath != info.SmallImagePath)
		{
			UnloadEmblem();
			m_lastEmblemPath = info.SmallImagePath; 
			LoadEmblem(m_lastEmblemPath);
		}
	}
	
	void LoadEmblem(string path)
	{
		Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, asset =>
		{
			if (this == null || asset.asset == null)
			{
				return;
			}
			
			// Example: if A was requested and then B, a late finish of A is released here, and
			// only B is shown.
			if (path != m_lastEmblemPath)
			{
				if( Singleton<ResourceManager>.IsValid() )
				{
					Singleton<ResourceManager>.I.Unload( path, this );
				}
				return;
			}
			
			// Recorded only now, so UnloadEmblem releases a path that is actually held.
			m_emblemPath = path;
			var tex = asset.asset as Texture2D;
			if( tex != null )
			{
				m_EmblemTexture.mainTexture = tex;
				m_EmblemTexture.gameObject.TrySetActive( true );
				if (m_SpriteBlank != null)
				{
					m_SpriteBlank.gameObject.TrySetActive( false );
				}
			}
		}, true, false, true);
	}
}
}
