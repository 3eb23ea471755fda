/*
 * Shows the quest list for one chosen difficulty in the co-op portal and turns button presses and
 * quest picks into view events for the manager. Show, Hide, Suspend and Resume each set
 * m_IsRecvEvent and call SetActiveUI, so model events are handled only while the view is shown.
 * Which of the two QuestList instances is used depends on CoopManager.isAutoMatchingOpen. That
 * flag is read again on every call to GetCurrentQuestList, so it decides both the visible list and
 * whether the random-match button appears. A failed room creation is reported through an OK dialog
 * whose message depends on the error code.
 */
using System.Collections;
using UnityEngine;
using Message;
using App.Network;

namespace CoopPortal
{
    public class QuestSelectorView : StackableViewBase
    {
        public const string AssetPath = "UI/Prefabs/Coop/QuestSelectorView";

        #region アタッチメント用変数

        [SerializeField]
        private UIButton m_BtnRandomMatch = null;

        [SerializeField]
        private UIButton m_BtnBack = null;

        [SerializeField]
        private UIButton m_BtnViewModeChange = null;

        [SerializeField]
        private GameObject m_TitleRoot = null;

        [SerializeField]
        private UILabel m_TitleLabel = null;

        [SerializeField]
        private QuestList m_QuestList = null;

        [SerializeField]
        private QuestList m_QuestListDisableRandomMatch = null;
        #endregion

        /// <summary>
        /// EventNotifyTiming切り替え時のイベント受け取りを制限するフラグ
        /// Suspendになったらイベントを受けないようにする
        /// </summary>
        private bool m_IsRecvEvent = true;

        // モデルイベント受取
        public override void RecvModelEvent(ModelEventBase evBase)
        {
            // Events that arrive while the view is hidden or suspended are dropped entirely,
            // including room-creation failures.
            if (m_IsRecvEvent == false)
                return;

            switch (evBase.GetEventId())
            {
            case ModelEventId.RefreshQuestListView:
                RefreshQuestListViewEvent refreshEv = (RefreshQuestListViewEvent)evBase;
                if (refreshEv != null)
                    RefreshView(refreshEv.Difficult);
                break;
            // No action is taken for this event in this view.
            case ModelEventId.CommonUIActivate:
                break;
            case ModelEventId.ChangeQuestViewMode:
                ChangeQuestViewModeEvent changeEvent = (ChangeQuestViewModeEvent)evBase;
                ChangeQuestViewMode(changeEvent.QuestViewMode);
                break;
            case ModelEventId.CreateRoomStatus:
                OnCreateRoomEvent(evBase);
                break;
            }
        }

        public override IEnumerator Show(object param)
        {
            // A param that is not a DifficultModel ends Show at once and leaves the event flag and
            // widget states as they were.
            var difficult = param as DifficultModel;
            if (difficult == null)
                yield break;

            m_IsRecvEvent = true;
            SetActiveUI(true);

            RefreshView(difficult);

            yield break;
        }

        public override IEnumerator Hide()
        {
            m_IsRecvEvent = false;
            SetActiveUI(false);

            yield break;
        }

        public override IEnumerator Suspend()
        {
            m_IsRecvEvent = false;
            SetActiveUI(false);

            yield break;
        }

        public override IEnumerator Resume()
        {
            m_IsRecvEvent = true;
            SetActiveUI(true);

            yield break;
        }

        #region Local Function

        private void RefreshView(DifficultModel difficult)
        {
            if (null == difficult)
                return;

            // The title is set before the list is built, so both reflect the same difficulty.
            m_TitleLabel.text = difficult.GetLocationName();

            CreateQuestList(difficult);
        }

        private void CreateQuestList(DifficultModel difficult)
        {
            // Only the list that matches the current auto-matching flag stays active; the other is
            // deactivated before Open, so exactly one list is visible.
            var viewMode = GetCurrentQuestList();
            m_QuestList.gameObject.SetActive(viewMode == m_QuestList);
            m_QuestListDisableRandomMatch.gameObject.SetActive(viewMode == m_QuestListDisableRandomMatch);

            // OnSelectQuest is passed as the pick callback, so choosing a quest in the list sends
            // SelectQuestViewEvent with that quest's id.
            viewMode.Open(difficult, OnSelectQuest);
        }

        private QuestList GetCurrentQuestList()
        {
            var questList = m_QuestList;
            // When auto-matching is closed, the list variant without random match is used instead.
            if (false == Singleton<CoopManager>.I.isAutoMatchingOpen)
            {
                questList = m_QuestListDisableRandomMatch;
            }
            return questList;
        }

        private void SetActiveUI(bool isActive)
        {
            // The random-match button needs both an active view and open auto-matching; with
            // isActive false, every widget is hidden whatever the flag says.
            m_BtnRandomMatch.gameObject.TrySetActive(isActive && Singleton<CoopManager>.I.isAutoMatchingOpen);
            m_BtnViewModeChange.gameObject.TrySetActive(isActive);
            m_BtnBack.gameObject.TrySetActive(isActive);
            m_TitleRoot.TrySetActive(isActive);

            var viewMode = GetCurrentQuestList();
            // The list choice is recomputed here, so a change of the auto-matching flag between
            // calls switches which list is shown.
            m_QuestList.gameObject.TrySetActive(isActive && m_QuestList == viewMode);
            m_QuestListDisableRandomMatch.gameObject.TrySetActive(isActive && m_QuestListDisableRandomMatch == viewMode);
        }
        #endregion

        #region UI Event

        // UI選択
        private void OnSelectQuest(int questId)
        {
            m_Manager.SendViewEvent(
                new SelectQuestViewEvent(questId),
                ControllerFilter.All
            );
        }

        private void OnButtonCancel(GameObject btn)
        {
            m_Manager.SendViewEvent(new SelectDifficultViewEvent(-1), ControllerFilter.All);
        }

        private void OnButtonRandomMatch(GameObject btn)
        {
            // Requests the RandomRoomNoQuest join mode; no quest id goes with it.
            m_Manager.SendViewEvent(new SelectJoinModeViewEvent(PortalModel.JoinMode.RandomRoomNoQuest), ControllerFilter.All);
        }

        private void OnButtonViewModeChange(GameObject btn)
        {
            // The event carries no mode; this view only changes its lists when a
            // ChangeQuestViewMode model event arrives.
            m_Manager.SendViewEvent(new ChangeQuestViewModeViewEvent(), ControllerFilter.All);
        }

        #endregion


        private void OnCreateRoomEvent(ModelEventBase evBase)
        {
            CreateRoomStatusEvent createRoomEvent = (CreateRoomStatusEvent)evBase;
            // Only failed room creation opens a dialog; every other status is ignored.
            if (createRoomEvent.Status != CreateRoomStatusEvent.StatusType.Failed)
                return;
            switch (createRoomEvent.Error)
            {
            case Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY:
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.PORTAL_FAILED_SEARCH), null);
                break;
            case Error.ERR_COOP_APPLY_ERR_ALREADY_NO_SLOT:
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.PORTAL_FAILED_NO_SLOT), null);
                break;
            // Quest restriction violations and any error not listed above share the generic
            // join-failure message.
            case Error.ERR_QUEST_RESTRICT_VIOLATE:
            default:
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.PORTAL_FAILED_JOIN), null);
                break;
            }
        }

        /// <summary>
        /// Both lists receive the mode, so the hidden one already matches if the auto-matching flag
        /// changes and it becomes visible.
        /// </summary>
        private void ChangeQuestViewMode(UI_QuestListItem.ViewMode viewMode)
        {
            m_QuestList.ChangeQuestViewMode(viewMode);
            m_QuestListDisableRandomMatch.ChangeQuestViewMode(viewMode);
        }
    }
}
