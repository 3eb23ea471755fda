/*
 * Walks a character through a list of waypoints in order. A waypoint counts as reached once the
 * horizontal distance to it is 0.3 or less. Each Update skips every waypoint already reached in
 * the same frame and steers toward the first one that isn't. When none remain it stops the
 * character and calls the overridable OnArrive, which fires onComplete once or otherwise idles.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 渡された地点を順にたどって移動するステート. 最後の地点に着いたら onComplete（無ければ待機）.
/// </summary>
public partial class CharacterStateMoveToTargetPaths : CharacterState
{
    private const float ARRIVE_DISTANCE = 0.3f;

    public List<Vector3> paths = new List<Vector3>();
    public System.Action onComplete;

    protected int pathIndex;

    public CharacterStateMoveToTargetPaths(Character p) : base(p)
    {
    }

    /// <summary>歩く速さの倍率</summary>
    public float SpeedRate { get; set; } = 1f;

    public override int GetID()
    {
        return (int)ID.MoveToPaths;
    }

    public override void Start()
    {
        this.pathIndex = 0;
        owner.MoveState = Character.MoveStateType.Walk;
        owner.PlayMotionWalk();
        owner.IsMoveEnd = false;
    }

    public override IState Update()
    {
        // The loop lets several close waypoints be passed in a single frame; an empty list falls
        // straight through to arrival.
        while (this.pathIndex < this.paths.Count) {
            Vector3 diff = this.paths[this.pathIndex] - owner.myTransform.position;
            diff.y = 0f;
            if (diff.magnitude > ARRIVE_DISTANCE) {
                // With LookTarget on and a target present, the character faces the target while it
                // moves toward the waypoint.
                Vector3 look = (LookTarget && owner.TargetObject != null) ? owner.TargetObject.myTransform.position - owner.myTransform.position : diff;
                look.y = 0f;
                owner.TargetRotate = Util.LookRotation(look);
                owner.MoveDirection = diff.normalized;
                owner.MoveSpeed = owner.GetWalkSpeed() * SpeedRate;
                return this;
            }
            this.pathIndex++;
        }
        owner.MoveSpeed = 0f;
        owner.IsMoveEnd = true;
        OnArrive();
        return this;
    }

    /// <summary>最後の地点に着いた時</summary>
    protected virtual void OnArrive()
    {
        if (this.onComplete != null) {
            // The callback is cleared before it runs, so it fires only once. A later Update that
            // arrives again falls back to Idle.
            var complete = this.onComplete;
            this.onComplete = null;
            complete();
        } else {
            owner.Idle(false);
        }
    }

    public override void OnExit(IState next_state)
    {
        owner.MoveSpeed = 0f;
        owner.IsMoveEnd = true;
    }
}
