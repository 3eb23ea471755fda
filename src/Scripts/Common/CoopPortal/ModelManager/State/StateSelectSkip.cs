/*
 * Sets up the portal's selections when entry comes straight from outside, then skips the steps
 * already filled in. OnEnter tries pending sources in a fixed priority: invite, rematch, retry
 * quest, direct location, start quest, start difficulty. It stops at the first that succeeds and
 * clears sources of lower priority where it needs to. GetNextState then routes to invite or
 * rematch handling when an invite code is present. Otherwise it goes to the first selection screen
 * that still lacks a value.
 */
using UnityEngine;
using System.Linq;

namespace CoopPortal
{
    //直接外から遷移する時を考慮したステップ
    public class StateSelectSkip : StateBase
    {
        public StateSelectSkip(ModelManager owner) : base(owner) { }

        public override int GetID()
        {
            return (int)CoopStateId.SelectSkip;
        }

        public override void OnEnter(IState prev_state)
        {
            base.OnEnter(prev_state);

            if (m_Owner.TryInitializeInvite())
            {
                m_Owner.ClearRematchInviteCode();
                m_Owner.ClearStartQuest();
                m_Owner.ClearStartDifficult();
                m_Owner.ClearRetryQuest();
                m_Owner.ClearDirectLocation();
            }
            else
            if (m_Owner.TryInitializeRematch())
            {
                m_Owner.ClearStartQuest();
                m_Owner.ClearStartDifficult();
                m_Owner.ClearRetryQuest();
                m_Owner.ClearDirectLocation();
            }
            else
            {
                // Reached only when neither invite nor rematch applies; the last online mode is
                // reset before the remaining sources are tried.
                Singleton<CoopManager>.I.LastOnlineMode = OnlineMode.None;
                if (m_Owner.TryInitializeRetryQuest())
                {
                    // A retry quest wins over a direct location, so only the direct location is
                    // cleared before returning.
                    m_Owner.ClearDirectLocation();
                    return;
                }
                if (m_Owner.TryInitializeDirectLocation()) { return; }
                if (m_Owner.TryInitializeStartQuest()) { return; }
                if (m_Owner.TryInitializeStartDifficult()) { return; }
            }
        }

        protected override IState GetNextState()
        {
            // An invite code serves both invited joins and rematches; a RematchHost join mode
            // sends it to StateRematchApplyRoom instead.
            if (m_Owner.Portal.HasInviteCode && !IsRematchOwner())
            {
                return new StateSelectInviteRoom(m_Owner);
            }
            else if (m_Owner.Portal.HasInviteCode && IsRematchOwner())
            {
                return new StateRematchApplyRoom(m_Owner);
            }

            // Example: with a location and a difficulty set but no quest, a location with children
            // leads to child-location selection, and one without children leads to difficulty
            // selection.
            if (m_Owner.HasSelectLocation && m_Owner.HasSelectDifficult && m_Owner.HasSelectQuest)
            {
                return new StateSelectJoinMode(m_Owner);
            }
            else if (m_Owner.HasSelectLocation && m_Owner.CurrentLocation.Children.Any())
            {
                return new StateSelectChildLocation(m_Owner);
            }
            else if (m_Owner.HasSelectLocation)
            {
                return new StateSelectDifficulty(m_Owner);
            }

            return new StateSelectLocation(m_Owner);
        }

        bool IsRematchOwner()
        {
            return m_Owner.Portal.CurrentJoinMode == PortalModel.JoinMode.RematchHost;
        }
    }
}
