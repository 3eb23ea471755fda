/*
 * Joins a room by its room number. Each update checks the portal for a stored room number. When
 * one is found, it is consumed and the coop manager is asked to join that room directly. On
 * success the callback loads quest data from the joined room's info and sets m_NextState to join
 * it. On failure it cancels the room, reports the failure and stays here. GetNextState also leaves
 * when the join mode is reset to None, and the destination depends on the mode seen on entry.
 */
using App.Network;

namespace CoopPortal
{
    public class StateSelectSpecificRoom : StateBase
    {
        private StateBase m_NextState;
        private string m_PrevRoomNo;
        /// <summary>
        /// Join mode captured in OnEnter; it decides whether a later reset to None returns to
        /// join-mode selection or to location selection.
        /// </summary>
        private PortalModel.JoinMode m_StartJoinMode;

        public StateSelectSpecificRoom(ModelManager owner)
            : base(owner)
        {
        }

        public override int GetID()
        {
            return (int)CoopStateId.SelectSpecificRoom;
        }

        protected override void OnUpdate()
        {
            // RequestSearchRoom empties the room number, so one entered number triggers a single
            // request rather than one per frame.
            if (m_Owner.Portal.HasRoomNo)
            {
                RequestSearchRoom();
            }
        }

        public override void OnEnter(IState prev_state)
        {
            m_StartJoinMode = m_Owner.Portal.CurrentJoinMode;
        }

        protected override IState GetNextState()
        {
            if (m_Owner.Portal.IsRequestDeckEdit)
            {
                return new StateDeckEditRestrict(m_Owner);
            }
            if (m_NextState != null)
            {
                return m_NextState;
            }
            if (m_Owner.Portal.CurrentJoinMode == PortalModel.JoinMode.None)
            {
                if (m_StartJoinMode == PortalModel.JoinMode.SpecificRoom)
                {
                    return new StateSelectJoinMode(m_Owner);
                }
                else
                {
                    return new StateSelectLocation(m_Owner);
                }
            }
            return this;
        }

        void RequestSearchRoom()
        {
            m_Owner.SendEventToView(new CreateRoomStatusEvent(CreateRoomStatusEvent.StatusType.Begin, m_Owner.Portal.CurrentJoinMode));

            string roomNo = m_Owner.Portal.RoomNo;
            // Clearing the number before the request stops OnUpdate from sending the same join
            // again on the next frame.
            m_Owner.Portal.SetRoomNo(string.Empty);

            m_Owner.SetFrontalCollider(true);
            Singleton<CoopManager>.I.JoinRoomDirect(roomNo, global::RoomModel.SlotInfo.Status.WAITING, OnCompleteJoinSpecificRoom);
        }

        void OnCompleteJoinSpecificRoom(Error result)
        {
            m_Owner.SetFrontalCollider(false);

            switch (result)
            {
                case Error.None:
                    CoopQuestModel.Mission missionList;
                    // Without coop quest info, the room's location and quest are copied into
                    // GlobalDataManager. A quest is then built from them and the coop game type.
                    if (Singleton<CoopManager>.I.RoomInfo.coopQuestInfo == null)
                    {
                        Singleton<GlobalDataManager>.I.m_CurrentLocation = Singleton<CoopManager>.I.RoomInfo.locationInfo;
                        Singleton<GlobalDataManager>.I.m_CurrentQuest = Singleton<CoopManager>.I.RoomInfo.questInfo;
                        Singleton<GlobalDataManager>.I.SetQuestSpTipsGroups();
                        m_Owner.CreateAndSetQuestIfNeed(Singleton<GlobalDataManager>.I.m_CurrentLocation, Singleton<GlobalDataManager>.I.m_CurrentQuest, Singleton<CoopManager>.I.gameType);
                    }
                    else
                    {
                        // Otherwise the mission list is coopList when it is present, falling back
                        // to coopEventList.
                        missionList = (Singleton<CoopManager>.I.RoomInfo.coopQuestInfo.coopList != null) ? Singleton<CoopManager>.I.RoomInfo.coopQuestInfo.coopList : Singleton<CoopManager>.I.RoomInfo.coopQuestInfo.coopEventList;
                        m_Owner.CreateAndSetQuestIfNeed(missionList, Singleton<CoopManager>.I.RoomInfo.coopQuestInfo.coopQuest);
                    }

                    m_NextState = new StateJoinRoom(m_Owner);
                    m_Owner.SendEventToView(new CreateRoomStatusEvent(CreateRoomStatusEvent.StatusType.End, m_Owner.Portal.CurrentJoinMode, result));
                    break;

                default:
                    // A failure cancels the room first and reports Failed only when the cancel
                    // completes. m_NextState stays null, so the state waits for another room
                    // number or a join-mode reset.
                    Singleton<CoopManager>.I.CancelRoom((ret) =>
                    {
                        m_Owner.SendEventToView(new CreateRoomStatusEvent(CreateRoomStatusEvent.StatusType.Failed, m_Owner.Portal.CurrentJoinMode, result));
                    });
                    break;
            }
        }

    }
}
