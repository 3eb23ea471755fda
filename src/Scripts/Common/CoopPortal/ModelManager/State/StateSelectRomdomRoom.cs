/*
 * Joins a random waiting room, either for the selected quest or, when no quest is selected, for
 * the current location and difficulty. Each request tells the view it has begun and turns the
 * owner's frontal collider on. The completion callback turns the collider off and reports End or
 * Failed to the view. It then stores the state to move to in m_NextState. GetNextState keeps
 * returning this state until that callback has run, but a pending deck-edit request takes priority
 * at any time.
 */
using App.Network;

namespace CoopPortal
{
    public class StateSelectRomdomRoom : StateBase
    {
        /// <summary>
        /// Null until a join callback has run; once set, GetNextState hands it back as the next
        /// state.
        /// </summary>
        private StateBase m_NextState;

        public StateSelectRomdomRoom(ModelManager owner)
            : base(owner)
        {
        }

        public override int GetID()
        {
            return (int)CoopStateId.SelectRondomRoom;
        }

        public override void OnEnter(IState prev_state)
        {
            RequestRandomRoom();
        }

        /// <summary>
        /// The deck-edit check comes first, so it overrides a join result that has already been
        /// stored.
        /// </summary>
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
            return this;
        }

        /// <summary>
        /// Quest matching is used whenever HasSelectQuest is true; otherwise the location and
        /// difficulty pair drives the search.
        /// </summary>
        void RequestRandomRoom()
        {
            if (m_Owner.HasSelectQuest)
            {
                RequestRoomRandomQuest();
            }
            else
            {
                RequestRoomRandomDifficulty();
            }
        }

        void RequestRoomRandomQuest()
        {
            m_Owner.SendEventToView(new CreateRoomStatusEvent(CreateRoomStatusEvent.StatusType.Begin, m_Owner.Portal.CurrentJoinMode));
            // The collider is enabled before the request and disabled first thing in the callback,
            // so it stays up for the whole round trip.
            m_Owner.SetFrontalCollider(true);
            // Asks only for rooms whose slot status is WAITING; the answer arrives in
            // OnCompleteJoinRoomRandomQuest.
            Singleton<CoopManager>.I.JoinRoomRandomQuest(0, m_Owner.CurrentQuest.QuestId, false, global::RoomModel.SlotInfo.Status.WAITING, OnCompleteJoinRoomRandomQuest);

        }

        void OnCompleteJoinRoomRandomQuest(Error result)
        {
            m_Owner.SetFrontalCollider(false);

            var status = CreateRoomStatusEvent.StatusType.End;

            switch (result)
            {
                case Error.None: //ランダム成功時
                    m_NextState = new StateJoinRoom(m_Owner);
                    m_Owner.SendEventToView(new CreateRoomStatusEvent(status, m_Owner.Portal.CurrentJoinMode, result));
                    break;
                // No room was found but this player may host one, so move on to creating a
                // published room; no End or Failed event is sent to the view in this case.
                case Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY_TRY_CREATE: //ロビーが見つからない && ランダム主催可能
                    m_NextState = new StateCreatePublishedRoom(m_Owner);
                    break;
                // Any other error reports Failed, clears the join mode to None and returns to
                // join-mode selection.
                default:
                    status = CreateRoomStatusEvent.StatusType.Failed;
                    m_Owner.SendEventToView(new CreateRoomStatusEvent(status, m_Owner.Portal.CurrentJoinMode, result));
                    m_Owner.Portal.SelectJoinMode(PortalModel.JoinMode.None);
                    m_NextState = new StateSelectJoinMode(m_Owner);
                    break;
            }
        }

        void RequestRoomRandomDifficulty()
        {
            m_Owner.SendEventToView(new CreateRoomStatusEvent(CreateRoomStatusEvent.StatusType.Begin, m_Owner.Portal.CurrentJoinMode));

            var location_id = m_Owner.CurrentLocation.LocationData.locationId;
            var difficulty = m_Owner.CurrentDifficult.Difficulty;

            m_Owner.SetFrontalCollider(true);
            Singleton<CoopManager>.I.JoinRoomRandomDifficulty(location_id, difficulty, global::RoomModel.SlotInfo.Status.WAITING, OnCompleteJoinRoomRandomDifficulty);
        }

        void OnCompleteJoinRoomRandomDifficulty(Error result)
        {
            m_Owner.SetFrontalCollider(false);

            var status = CreateRoomStatusEvent.StatusType.End;
            switch (result)
            {
                case Error.None:
                    // On success the current quest held by GlobalDataManager is recorded as the
                    // selected quest before the view is told and the room is joined.
                    m_Owner.SetSelectQuest(Singleton<GlobalDataManager>.I.m_CurrentQuest.questId, false);
                    m_Owner.SendEventToView(new CreateRoomStatusEvent(status, m_Owner.Portal.CurrentJoinMode, result));
                    m_NextState = new StateJoinRoom(m_Owner);
                    break;

                // Unlike the quest path there is no hosting fallback here, and a failure returns
                // to quest selection rather than join-mode selection.
                default:
                    status = CreateRoomStatusEvent.StatusType.Failed;
                    m_Owner.SendEventToView(new CreateRoomStatusEvent(status, m_Owner.Portal.CurrentJoinMode, result));
                    m_Owner.Portal.SelectJoinMode(PortalModel.JoinMode.None);
                    m_NextState = new StateSelectQuest(m_Owner);
                    break;
            }
        }
    }
}
