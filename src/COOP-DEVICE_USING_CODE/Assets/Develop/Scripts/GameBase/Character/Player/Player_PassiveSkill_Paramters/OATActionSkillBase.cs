/*
 * Generic base for action skills built as a state machine, where T is the concrete skill so that
 * states can reach its members through Parent. UpdateState runs the current state's Loop.
 * ChangeState exits the old state, stores the new one and enters it, and a null state ends the
 * machine.
 */
using System;

public abstract class OATActionSkillBase<T> where T : OATActionSkillBase<T>
{
    public abstract void StartAction(object[] args);

    public abstract void Attack(object[] args);

    public abstract void CheckEndAction();

    protected OATActionSkillBase<T>.StateBase currentState;
    protected Character owner;
    protected System.Action endSkillAction;

    public void UpdateState()
    {
        if (this.currentState == null)
        {
            return;
        }
        this.currentState.Loop();
    }

    protected abstract class StateBase
    {
        protected readonly T Parent;

        public abstract void Enter();

        public abstract void Loop();

        public abstract void Exit();

        protected StateBase(T parent)
        {
            this.Parent = parent;
        }

        /// <summary>
        /// Lets a state switch the parent's state from inside its own Loop; the new state's Enter
        /// runs before that Loop returns.
        /// </summary>
        protected void ChangeState(OATActionSkillBase<T>.StateBase nextState)
        {
            this.Parent.ChangeState(nextState);
        }
    }

    protected void ChangeState(OATActionSkillBase<T>.StateBase nextState)
    {
        if (this.currentState != null)
        {
            this.currentState.Exit();
        }

        this.currentState = nextState;

        if (nextState != null)
        {
            nextState.Enter();
        }
    }

    /// <summary>
    /// A negative index means no change, and nothing happens unless the owner is currently in an
    /// action state.
    /// </summary>
    protected void ChangeActionObject(int index)
    {
        if (index < 0)
        {
            return;
        }

        CharacterStateAction characterStateAction = this.owner.StateContext.CurrentState as CharacterStateAction;
        if (characterStateAction == null)
        {
            return;
        }
        this.owner.SkipCurrentActionTuck(characterStateAction, index);
    }

    public OATActionSkillBase(Character owner, System.Action endSkillAction)
    {
        this.owner = owner;
        this.endSkillAction = endSkillAction;
    }
}
