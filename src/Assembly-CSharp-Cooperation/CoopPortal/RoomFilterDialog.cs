/*
 * Builds and runs a dialog that filters co-op rooms by room tags, by one location and by quests of
 * that location. CreateAndOpen loads the prefab and wraps the caller's callback so the dialog
 * object is destroyed right after the callback runs. Open seeds the shared state from a
 * RoomFilter: the tag buttons, m_CurrentLocationId and m_CurrentQuestIdList. It then rebuilds the
 * location and quest list items. Location clicks and the quest selector subpanel change those two
 * fields and rebuild the quest list. OK reports the current tags, location and quests; Close
 * reports isUpdate false with zeros and a null list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CoopPortal
{
    public class RoomFilterDialog : MonoBehaviour
    {
        /// <summary>
        /// isUpdate is true only from OK; Close passes false, 0, 0 and null, so a listener should
        /// check isUpdate before reading the rest.
        /// </summary>
        public delegate void OnClose(bool isUpdate, int filterTags, int locationId, int[] questIdList);

        [SerializeField]
        SelectableButtonGroup m_RoomTagGroup = null;

        [SerializeField]
        UIGrid m_LocationGrid = null;

        [SerializeField]
        UIGrid m_QuestListGrid = null;

        [SerializeField]
        RoomFilterQuestSelector m_QuestSelector = null;

        [SerializeField]
        UIButton m_BtnQuestSelect = null;

        [SerializeField]
        UISprite m_BtnQuestSelectSprite = null;

        [SerializeField]
        GameObject m_MainDialog = null;

        [SerializeField]
        UIWidget m_QuestListBG = null;

        [SerializeField] UIPanel m_QuestListPanel = null;

        [SerializeField] TweenerGroup m_TweenerGroup = null;

        public const string AssetPath = "UI/Prefabs/Coop/RoomFilterDialog";

        /// <summary>
        /// The full list given to Open; GetLocationModel searches it, so it also finds locations
        /// that SetupLocationList kept out of the grid.
        /// </summary>
        LocationModel[] m_LocationList;

        /// <summary>
        /// Chosen quest ids. SelectQuest appends without a duplicate check, and ids are only drawn
        /// when they belong to the current location.
        /// </summary>
        List<int> m_CurrentQuestIdList = new List<int>();

        /// <summary>
        /// 0 or less means no location is chosen. RefreshQuestList, IsSelectQuest and
        /// ResetQuestIdList all test for a value above 0.
        /// </summary>
        int m_CurrentLocationId;

        OnClose m_OnClose;

        List<RoomFilterLocationItem> m_LocationItemList = new List<RoomFilterLocationItem>();
 
        List<RoomFilterQuestListItem> m_QuestItemList = new List<RoomFilterQuestListItem>();

        public static void CreateAndOpen(Transform parent, RoomFilter filter, LocationModel[] locationList, OnClose onClose)
        {
            var loader = Resources.Load(AssetPath);
            var o = (GameObject)Instantiate(loader);
            o.transform.SetParent(parent, false);
            var modeSelectDialog = o.GetComponent<RoomFilterDialog>();

            // The callback runs before Destroy, so both OK and Close remove the whole dialog after
            // the listener has seen the result.
            modeSelectDialog.Open(filter, locationList, (isUpdate, tags, locationId, questIdList) => {
                if (onClose != null)
                {
                    onClose(isUpdate, tags, locationId, questIdList);
                }

                Destroy(o);
            });
        }

        /// <summary>
        /// Order matters here. The quest-select button state is first set from the filter, and
        /// SetupLocationList may set it again for a selected grid item. The quest ids are filled
        /// before RefreshQuestList draws them. The tweener cache is updated last, after the layout
        /// is built.
        /// </summary>
        public void Open(RoomFilter filter, LocationModel[] locationList, OnClose onClose)
        {
            m_OnClose = onClose;
            m_LocationList = locationList;
            m_CurrentLocationId = filter.locationId;

            bool canQuestSelect = filter.HasSelectLocation();

            if (canQuestSelect)
            {
                var locationModel = locationList.Where(loc => loc.LocationData.locationId == m_CurrentLocationId ).FirstOrDefault();

                // An unknown location id or one with no quests leaves the quest-select button
                // disabled.
                canQuestSelect = locationModel != null && locationModel.GetQuestList( true ).Length > 0;
            }
            

            SetQuestSelectEnable(canQuestSelect);

            SetupRoomTag(filter);

            SetupLocationList(filter, locationList);

            if (filter.HasSelectQuest()) {
                // The ids are appended without a clear; this works only because a fresh instance
                // starts with an empty list.
                SelectQuestList(filter.questList.ToArray());
            } else {

                // With no quests in the filter, every quest of the current location counts as
                // selected, or none if no location is set.
                ResetQuestIdList(m_CurrentLocationId);
            }

            RefreshQuestList();

            m_TweenerGroup.UpdateTweenerCache();
        }

        private void SelectQuestList(int[] questIdList)
        {
            for ( int i = 0; i < questIdList.Length; i++)
            {
                SelectQuest( questIdList[i] );
            }
        }

        private void SelectQuest( int questId )
        {
            m_CurrentQuestIdList.Add( questId );
        }


        /// <summary>
        /// Each button in the group is cast to SelectableRoomTagButton, and the group must have at
        /// least one button. If the filter turns on no tag, the first button is selected, so at
        /// least one tag is always on. Setup then limits the selection to 1 to 3 tags and gives the
        /// group the messages for each limit.
        /// </summary>
        void SetupRoomTag(RoomFilter filter)
        {
            var tags = m_RoomTagGroup.ButtonList.Select(b => (SelectableRoomTagButton)b).ToArray();

            bool anyOn = false;
            for (int i = 0; i < tags.Length; ++i)
            {
                var isOn = filter.IsOn(tags[i].RoomTag);
                tags[i].SetSelect(isOn);

                anyOn |= isOn;
            }

            //タグのデフォルト値を1に
            if (!anyOn)
            {
                tags.First().SetSelect( true );
            }


            var minMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOPPORTAL_ROOMTAG_MIN_SELECT);
            var maxMessage = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOPPORTAL_ROOMTAG_MAX_SELECT);
            m_RoomTagGroup.Setup(1, 3
                , minMessage
                , maxMessage
                );
        }

        /// <summary>
        /// Only locations with no monthly boss data, no children and no lock get an item. A
        /// selected item is white and the others are gray; with no selection all are white. If the
        /// filter's location is not shown, m_CurrentLocationId keeps the value Open gave it.
        /// </summary>
        void SetupLocationList(RoomFilter filter, LocationModel[] locationList)
        {
            ClearLocationList();

            bool hasCurrentLocation = false;
            for ( int i = 0; i < locationList.Length; i++)
            {
                var location = locationList[i];
                if (location.GetMonthlyBossData() != null)
                {
                    continue;
                }

                if (location.Children.Count > 0)
                {
                    continue;
                }

                if (location.IsLocked)
                {
                    continue;
                }

                var locationItem = CreateLocationItem(location);
                var selected = filter.IsSelectLocation(location.LocationData.locationId);

                locationItem.SetSelect(selected);
                if (selected == true)
                {
                    // 選択指定
                    this.m_CurrentLocationId = locationItem.LocationId;

                    SetQuestSelectEnable((location.GetQuestList(true).Length > 0));

                    hasCurrentLocation = true;
                    locationItem.SetColor(Color.white);
                }
                else
                {
                    locationItem.SetColor(Color.gray);
                }
                

                m_LocationItemList.Add(locationItem);
            }
            
            //選択ロケーションがなければ、すべて白くする
            if (hasCurrentLocation == false)
            {
                for (int i = 0; i < m_LocationItemList.Count; i++)
                {
                    m_LocationItemList[i].SetColor(Color.white);
                }
            }
            
            m_LocationGrid.Reposition();
        }

        /// <summary>
        /// Every item reports clicks to OnSelectLocation.
        /// </summary>
        RoomFilterLocationItem CreateLocationItem(LocationModel location)
        {
            var loader = Resources.Load(RoomFilterLocationItem.AssetPath);
            var o = (GameObject)Instantiate(loader);
            o.transform.SetParent(m_LocationGrid.transform, false);
            
            var item = o.GetComponent<RoomFilterLocationItem>();
            item.Setup(location);
            item.AddListener(OnSelectLocation);

            return item;
        }

        /// <summary>
        /// DestroyImmediate removes the old items at once, so the Reposition that follows in the
        /// same frame does not lay them out.
        /// </summary>
        void ClearLocationList()
        {
            for (int i = 0; i < m_LocationItemList.Count; ++i)
            {
                DestroyImmediate(m_LocationItemList[i].gameObject);
            }

            m_LocationItemList.Clear();
        }

        /// <summary>
        /// Rebuilds the read-only quest rows for the current location; with no location the grid
        /// ends up empty.
        /// </summary>
        void RefreshQuestList()
        {

            ClearQuestList();

            ResetQuestScrollView();

            if (m_CurrentLocationId > 0)
            {
                CreateQuestItemFromLocationId(m_CurrentLocationId);
            }

            m_QuestListGrid.Reposition();
        }

        void ResetQuestScrollView()
        {
            Util.ClearPanelScroll(m_QuestListPanel);

            var scrollView = m_QuestListPanel.GetComponent<UIScrollView>();
            scrollView.RestrictWithinBounds(true);
            scrollView.ResetPosition();

            m_QuestListPanel.transform.localPosition = Vector3.zero;
        }

        /// <summary>
        /// Rows follow the order of the location's own quest list, not the order of selection.
        /// Selected ids that are not in this location are skipped.
        /// </summary>
        void CreateQuestItemFromLocationId( int locationId )
        {
            var locationModel = GetLocationModel(locationId);
            if (locationModel == null) return;

            foreach ( var quest in locationModel.GetQuestList(true))
            {
                    if (IsSelectQuest(quest.QuestId) == false)
                    {
                        continue;
                    }

                    var listItem = CreateQuestItem(quest);
                    m_QuestItemList.Add(listItem);
            }
        }

        /// <summary>
        /// Setup gets false and no callback, and the toggle is hidden, so these rows are for
        /// display only.
        /// </summary>
        RoomFilterQuestListItem CreateQuestItem(QuestModel quest)
        {
            var loader = Resources.Load(RoomFilterQuestListItem.AssetPath);
            var o = (GameObject)Instantiate(loader);
            o.transform.SetParent(m_QuestListGrid.transform, false);
            var item = o.GetComponent<RoomFilterQuestListItem>();
            item.Setup( false, quest );
            item.SetToggleActive(false);
            
            return item;
        }

        /// <summary>
        /// Replaces the selection with every quest id of the current location. Example: location 5
        /// with quests 1, 2 and 3 gives [1, 2, 3]. If the id is not in m_LocationList, the list is
        /// left as it was. With no location it is cleared.
        /// </summary>
        void ResetQuestIdList(int locationId)
        {
            if (m_CurrentLocationId > 0)
            {
                var location = GetLocationModel(m_CurrentLocationId);
                if (location == null) return;
                m_CurrentQuestIdList.Clear();
                SelectQuestList(location.GetQuestIdList());
            }
            else
            {
                m_CurrentQuestIdList.Clear();

            }
        }

        bool IsSelectQuest(int questId)
        {
            if (m_CurrentLocationId <= 0)
            {
                return false;
            }

            return  m_CurrentQuestIdList.Contains(questId);
        }

        void ClearQuestList()
        {
            for (int i = 0; i < m_QuestItemList.Count; ++i) {
                DestroyImmediate(m_QuestItemList[i].gameObject);
            }

            m_QuestItemList.Clear();
        }

        /// <summary>
        /// Returns the first location whose id matches, or null.
        /// </summary>
        LocationModel GetLocationModel(int locationId)
        {
            var find = m_LocationList.Where(l => l.LocationData.locationId == locationId);
            if (!find.Any()) return null;

            return find.First();
        }

        /// <summary>
        /// Selecting an item makes it the only selected one, tinted white while the others turn
        /// gray. Deselecting sets the id to 0, disables quest selection and turns all items white.
        /// Either way the quest selection is reset to all quests of the new location, or cleared,
        /// so earlier quest picks are lost.
        /// </summary>
        void OnSelectLocation( SelectableButton button )
        {
            var locationButton = (RoomFilterLocationItem)button;

            if (button.IsSelect == true)
            {
                m_CurrentLocationId = locationButton.LocationId;

                var itemIndex = -1;

                for (int i = 0; i < m_LocationItemList.Count; ++i) {
                    var item = m_LocationItemList[i];

                    var isSelect = item.LocationId == m_CurrentLocationId;
                    item.SetSelect(isSelect);

                    if (isSelect) {
                        itemIndex = i;
                        m_LocationItemList[i].SetColor(Color.white);
                    } else {
                        m_LocationItemList[i].SetColor(Color.gray);
                    }
                }

                if( itemIndex >= 0 )
                {
                    // Uses the QuestCount cached when the item was set up.
                    SetQuestSelectEnable((m_LocationItemList[itemIndex].QuestCount > 0));
                }
            }
            else
            {
                m_CurrentLocationId = 0;

                SetQuestSelectEnable(false);

                for (int i = 0; i < m_LocationItemList.Count; ++i) {
                    m_LocationItemList[i].SetColor(Color.white);
                }
            }

            ResetQuestIdList(m_CurrentLocationId);

            RefreshQuestList();
        }

        void SetQuestSelectEnable( bool isEnable )
        {
            m_BtnQuestSelect.isEnabled = isEnable;
            m_QuestListBG.color = ( isEnable == true ) ? Color.white : Color.gray;
        }

        //-----------------------------------
        void OnClickClose(GameObject obj)
        {
            if (m_OnClose != null) {
                m_OnClose( false, 0, 0, null );
            }
        }

        /// <summary>
        /// The selected tags are packed into one int by RoomFilterModel.ArrayToInt, and the quest
        /// list is copied to an array.
        /// </summary>
        void OnClickOK(GameObject obj)
        {
            if (m_OnClose != null) {
                m_OnClose(true, GetCurrentTagList(), m_CurrentLocationId, m_CurrentQuestIdList.ToArray());
            }
        }

        /// <summary>
        /// Passes the live id list; the selector keeps its own copy. When the selector closes, the
        /// main panel comes back and its returned ids replace the selection before the rows are
        /// redrawn.
        /// </summary>
        void OnClickQuestSelect( GameObject obj )
        {
            var location = GetLocationModel(m_CurrentLocationId);
            if (location == null) return;

            m_MainDialog.SetActive(false);
            m_QuestSelector.gameObject.SetActive(true);

            m_QuestSelector.Open(location, m_CurrentQuestIdList, (int[] ids) =>
            {
                m_MainDialog.SetActive(true);
                m_QuestSelector.gameObject.SetActive(false);

                m_CurrentQuestIdList.Clear();
                SelectQuestList(ids);
                RefreshQuestList();


            });
        }

        /// <summary>
        /// The tags of the selected buttons, in button order.
        /// </summary>
        int GetCurrentTagList()
        {
            var tags = m_RoomTagGroup.ButtonList.Where(b => b.IsSelect).Select(b => ((SelectableRoomTagButton)b).RoomTag).ToArray();
            return RoomFilterModel.ArrayToInt(tags);
        }
    }
}
