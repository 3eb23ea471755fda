/*
 * Idle state for FriendAIController that does nothing on Start and returns itself every Update, so
 * it never changes state.
 */
using UnityEngine;

public class FriendAIStateIdle : StateBase<FriendAIController> {
    enum Step {
        Idle = 0,
        ChangeMove,
        Max,
    }

    public FriendAIStateIdle(FriendAIController faic) : base(faic) {
    }

    public override void Start() {
    }

    public override IState Update() {
        return this;
    }
}
