/*
 * Initial state of the coop portal machine; it does no work and moves on to data loading at the
 * first transition check.
 */
using UnityEngine;

namespace CoopPortal
{
    public class StateStart : StateBase
    {
        public StateStart(ModelManager owner) : base(owner) { }
        public override int GetID()
        {
            return (int)CoopStateId.Start;
        }

        protected override IState GetNextState()
        {
            return new StateLoadData(m_Owner);
        }
    }
}
