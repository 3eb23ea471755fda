/*
 * A subpanel that lists every quest of one location with toggles and edits its own copy of the
 * selected ids. Toggle changes reach OnChangeToggle, which adds or removes the row's id.
 * Select-all and clear-all use SetValid, so they go through the same path. Close returns the ids
 * as an array, but only when at least one is selected.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Linq;
using System;

namespace CoopPortal
{
    public class RoomFilterQuestSelector : MonoBehaviour
    {
        [SerializeField]
        UIPanel m_ScrollPanel = null;

        [SerializeField]
        UIGrid m_Grid = null;

        [SerializeField]
        UILabel m_Title = null;

        Action<int[]> m_OnClose;

        List<RoomFilterQuestListItem> m_ItemList = new List<RoomFilterQuestListItem>();

        List<int> m_QuestIdList = new List<int>();

        /// <summary>
        /// The ids are copied, so edits here do not touch the caller's list until onClose hands
        /// back an array.
        /// </summary>
        public void Open(LocationModel location, List<int> questIdList, Action<int[]> onClose)
        {
            m_OnClose = onClose;
            m_Title.text = location.Name;
            m_QuestIdList.Clear();
            m_QuestIdList.AddRange( questIdList );
            ClearQuestList();
            CreateQuestItemFromLocationId(location);
        }

        void CreateQuestItemFromLocationId(LocationModel location)
        {
            // Every quest of the location gets a row; rows start on if their id is in the copied
            // list.
            foreach (var quest in location.GetQuestList( true))
            {
                var listItem = CreateQuestItem(quest);
                m_ItemList.Add(listItem);
            }

            ResetScrollView();
            
            m_Grid.Reposition();
        }

        RoomFilterQuestListItem CreateQuestItem(QuestModel quest)
        {
            var loader = Resources.Load(RoomFilterQuestListItem.AssetPath);
            var o = (GameObject)Instantiate(loader);
            o.transform.SetParent(m_Grid.transform, false);
            var item = o.GetComponent<RoomFilterQuestListItem>();
            item.Setup(IsSelectQuest(quest.QuestId), quest, this.OnChangeToggle);

            return item;
        }

        void ClearQuestList()
        {
            for (int i = 0; i < m_ItemList.Count; ++i) {
                DestroyImmediate(m_ItemList[i].gameObject);
            }

            m_ItemList.Clear();
        }

        bool IsSelectQuest(int questId)
        {
            return m_QuestIdList.Contains( questId );
        }

        /// <summary>
        /// The Contains checks keep the list free of duplicates. An item turned on twice is added
        /// once, and removing an absent id does nothing.
        /// </summary>
        void OnChangeToggle(RoomFilterQuestListItem item)
        {
            if (item.IsOn) {
                if (m_QuestIdList.Contains(item.QuestId) == false)
                {
                    m_QuestIdList.Add(item.QuestId);
                }
            } else {
                if (m_QuestIdList.Contains(item.QuestId))
                {
                    m_QuestIdList.Remove(item.QuestId);
                }
            }
        }

        void ResetScrollView()
        {
            Util.ClearPanelScroll(m_ScrollPanel);

            var scrollView = m_ScrollPanel.GetComponent<UIScrollView>();
            scrollView.RestrictWithinBounds(true);
            scrollView.ResetPosition();
        }

        //------------------------------------------------------

        void OnClickClose( GameObject obj )
        {
            if (m_QuestIdList.Count <= 0) {
                var message = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.COOPPORTAL_QUEST_MIN_SELECT);
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message);
            } else {
                Util.SafeInvoke(m_OnClose, m_QuestIdList.ToArray()  );
            }
        }

        /// <summary>
        /// Each SetValid reports through OnChangeToggle, which reads IsOn to update the id list.
        /// </summary>
        void OnClickValidAll( GameObject obj )
        {
            for (int i = 0; i < m_ItemList.Count; ++i) {
                m_ItemList[i].SetValid(true);
            }
        }

        void OnClickInvalidAll(GameObject obj)
        {
            for (int i = 0; i < m_ItemList.Count; ++i) {
                m_ItemList[i].SetValid(false);
            }
        }
    }
}
