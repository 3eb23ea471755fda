/*
 * Defines the room search filter (a tag bit mask, a location ID and a list of quest IDs) and a
 * model that chooses between two instances of it. The user filter lives in the common save data,
 * while the volatile filter is rebuilt in memory from the portal's current location and quest
 * selection. GetFilter uses the volatile filter only when both a location and a quest are
 * selected. StartEdit and EndEdit toggle IsLock and notify the view, passing the owner's location
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CoopPortal
{
  public class RoomFilter
  {
    public int locationId = 0;
    /// <summary>
    /// Starts with only the lowest bit set, the same tag value that ResetVolatileFilter uses.
    /// </summary>
    public int filterTag = 1;
    public List<int> questList = new List<int>();

    public bool IsOn( RoomTag tag )
    {
      // A tag is on when any of its bits is set in the mask.
      return ( filterTag & (int)tag ) != 0;
    }

    public bool HasSelectLocation()
    {
      return locationId != 0;
    }

    public bool HasSelectQuest()
    {
      return questList.Count != 0;
    }

    public bool IsSelectLocation( int locationId )
    {
      return this.locationId == locationId;
    }

    public bool IsFilterd()
    {
      return IsValidateFilterd( locationId, questList.ToArray() );
    }

    public static bool IsValidateFilterd( int locationId, int[] questIdList )
    {
      // A filter counts as filtered when it has a positive location ID or at least one quest; the
      // tag mask is not considered, so tags alone never count.
      if( locationId > 0 ) { return true; }
      if( questIdList.Length > 0 ) { return true; }
      return false;
    }

    public void ResetQuestList()
    {
      this.questList = new List<int>();
    }
  }

  public class RoomFilterModel : ModelBase
  {
    RoomFilter m_VolatileFilter;

    public RoomFilter VolatileFilter{ get { return m_VolatileFilter; } }
    public RoomFilter UserFilter { get{ return Singleton<GlobalDataManager>.I.m_CommonSaveData.m_CoopPortalRoomFilter; } }
    public bool IsLock { get; private set; }

    public RoomFilterModel( ModelManager owner ) : base( owner )
    {
      // The filter starts locked and stays so until StartEdit is called.
      IsLock = true;
    }

    public static RoomTag[] IntToArray( int tag )
    {
      List<RoomTag> list = new List<RoomTag>();
      var array = Enum.GetValues( typeof(RoomTag) );
      var tagArray = array.Cast<RoomTag>();

      foreach( var item in tagArray )
      {
        // Every enum value that shares a bit with the mask is included, so a mask of 5 picks the
        // values 1 and 4 if they are defined. A member whose value is 0 is never included.
        if( ( tag & (int)item ) != 0 )
        {
          list.Add( item );
        }
      }

      return list.ToArray();
    }

    public static int ArrayToInt( RoomTag[] roomTagList )
    {
      int tag = 0;
      for( int i = 0 ; i < roomTagList.Length ; i++ )
      {
        // Tags are OR-combined, so duplicates collapse: {1, 1, 4} gives 5.
        tag |= (int)roomTagList[i];
      }
      return tag;
    }

    public void CheckAndResetChacedFilter()
    {
      // If the owner returns null for the saved location ID, including 0, the location is reset
      // and the quest list is cleared as well.
      var location = m_Owner.GetLocation( UserFilter.locationId );

      if( location == null )
      {
        UserFilter.locationId = 0;
        UserFilter.ResetQuestList();
      }

      for( int i = 0 ; i < UserFilter.questList.Count ; i++ )
      {
        // Each entry is a quest ID. A single unknown quest clears the whole list, not just that
        // entry.
        var locationId = UserFilter.questList[i];
        var quest = m_Owner.GetQuest( locationId );
        if( quest == null )
        {
          UserFilter.ResetQuestList();
          break;
        }
      }
    }

    public RoomFilter GetFilter()
    {
      RoomFilter filter = null;

      // Both selections are needed; a location without a quest falls back to the saved user
      // filter.
      if( m_Owner.HasSelectLocation && m_Owner.HasSelectQuest )
      {
        // m_VolatileFilter stays null until UpdateVolatileFilter or ResetVolatileFilter has run.
        filter = VolatileFilter;
      }
      else
      {
        filter = UserFilter;
      }

      return filter;
    }

    public void StartEdit()
    {
      IsLock = false;
      m_Owner.SendEventToView( new ChangeRoomFilterLockEvent( IsLock, this, m_Owner.LocationList ) );
    }

    public void EndEdit()
    {
      IsLock = true;
      m_Owner.SendEventToView( new ChangeRoomFilterLockEvent( IsLock, this, m_Owner.LocationList ) );
    }

    public void UpdateUserFilter( int filterTags, int filterLocationId, int[] questIdList )
    {
      var filter = new RoomFilter()
      {
        filterTag   = filterTags,
        locationId  = filterLocationId,
        questList   = new List<int>( questIdList )
      };

      // Replaces the saved filter object, so a RoomFilter fetched earlier through UserFilter no
      // longer reflects the saved one. The quest ID array is copied into a new list.
      Singleton<GlobalDataManager>.I.m_CommonSaveData.m_CoopPortalRoomFilter = filter;
    }

    public void ResetVolatileFilter()
    {
      var tag         = 1;
      // The tag is reset to 1, while the location and quest follow the current selection. With
      // nothing selected this gives location 0 and an empty quest list.
      var locationId  = ( m_Owner.HasSelectLocation ) ? m_Owner.CurrentLocation.LocationData.locationId : 0;
      var questList   = ( m_Owner.HasSelectQuest ) ? new[]{ m_Owner.CurrentQuest.QuestId } : new int[0];
      UpdateVolatileFilter( tag, locationId, questList );
    }

    public void UpdateVolatileFilter( int filterTags, int locationId, int[] questIdList )
    {
      // A fresh object is made on every call, so references to the previous volatile filter keep
      // its old values.
      m_VolatileFilter = new RoomFilter();
      m_VolatileFilter.filterTag = filterTags;
      m_VolatileFilter.locationId = locationId;
      m_VolatileFilter.questList.AddRange( questIdList );
    }
  }
}
