/*
 * Steps a character in a straight line onto or off a moving floor at 8 units per second. OnEnter
 * disables user control and the collider, records a slightly raised start position, and derives
 * the travel time from the distance. It also moves the character's registration from its current
 * floor to the target floor. Update interpolates linearly until that time is used up, or stops
 * early when riding and the floor starts moving. At the end it snaps to the target and idles.
 * OnExit restores control, the collider and targetability, and in coop it snaps puppets to the
 * target.
 */
using UnityEngine;

public class CharacterStateMoveFloorStep : CharacterState
{
    const float speed = 8;   //! ステップ移動の時の加速
    public MoveFloor moveFloor;
    public bool isRide;
    public bool isNoChangeHeight;
    public Vector3 targetPosition;

    private Vector3 startPosition;
    private float moveTime = 0.0f;
    private float spentTime;


    public CharacterStateMoveFloorStep(Character p, Vector3 pos, MoveFloor mf, bool isRd, bool isNoChangeHeight) : base(p) 
    {
        this.targetPosition = pos;
        this.moveFloor = mf;
        this.isRide = isRd;
        this.isNoChangeHeight = isNoChangeHeight;
    }

    public override int GetID()
    {
        return (int)ID.MoveFloorStep;
    }

    public override void OnEnter(IState prev_state)
    {
        UserController controller = this.owner.controller as UserController;
        if (null != controller)
        {
            controller.enabled = false;
            controller.NormalAttackIndex = 0;
            controller.IsInvokeNextRolling = false;
            controller.ResetCharge(false);
            controller.ResetPlayingSkillNormalMove();
            Singleton<InGameManager>.I.IsValidOperation = false;
            Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(false);
        }

        this.owner.ActingAction = Character.ActingActionMode.Normal;
        this.owner.collider.enabled = false;

        this.startPosition = this.owner.myTransform.position;
        // The start is raised by 0.05, and the interpolation begins from this raised point.
        this.startPosition.y += 0.05f;
        if (this.isNoChangeHeight)
        {
            // With isNoChangeHeight the target keeps the raised start height, so the step is
            // horizontal.
            this.targetPosition.y = this.startPosition.y;
        }
        // A distance of 4 gives 0.5 s. A distance of 0 gives 0, and the first Update ends the step
        // before the division is reached.
        this.moveTime = Vector3.Distance(startPosition, targetPosition) / speed;

        //! 違う移動床に乗っていたら登録解除
        if (this.owner.CurrentMoveFloor != null)
        {
            // Any current floor is left first, then the target floor is registered or
            // unregistered.
            owner.CurrentMoveFloor.UnregistPlayer(owner, this.targetPosition);
        }

        if (this.moveFloor != null)
        {
            //! 乗る
            if (isRide)
            {
                this.moveFloor.RegistPlayer(owner);
            }
            //! 降りる
            else
            {
                this.moveFloor.UnregistPlayer(owner, this.targetPosition);
            }
        }
    }

    public override void Start()
    {
        this.owner.IsTargetable = false;
        Player player = this.owner as Player;
        
        if (null != player)
        {
            player.PlayMotionRun();
        }
    }

    public override IState Update()
    {
        //! 乗る場合
        if (this.isRide)
        {
            //! 移動床が移動開始したためステップ移動を終了
            if (this.moveFloor != null && this.moveFloor.moveFloorState == MoveFloor.MoveFloorState.Move)
            {
                // When riding, the step ends as soon as the floor begins moving, placing the
                // character at the target immediately.
                this.owner.myTransform.position = this.targetPosition;
                this.owner.Idle();
                return this;
            }
        }

        this.spentTime += Singleton<TimeManager>.I.DeltaTime3D;
        if (spentTime >= this.moveTime)
        {
            //! 終了
            this.owner.myTransform.position = this.targetPosition;
            this.owner.Idle();
            return this;
        }
        else
        {
            //! Lerp
            float rt = this.spentTime / this.moveTime;
            // With moveTime 0.5 and spentTime 0.2, rt is 0.4, so the character is 40% of the way
            // along.
            this.owner.myTransform.position = Vector3.Lerp(this.startPosition, this.targetPosition, rt);
        }
        return this;
    }

    public override void OnExit(IState next_state)
    {
        // ActingAction is left at None, not at the Normal value set in OnEnter.
        this.owner.ActingAction = Character.ActingActionMode.None;
        this.owner.IsTargetable = true;
        this.owner.collider.enabled = true;

        UserController controller = this.owner.controller as UserController;
        if (null != controller)
        {
            controller.enabled = true;
            Singleton<InGameManager>.I.IsValidOperation = true;
        }

        //! 通信時の補正
        bool isNetworkOn = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
        // On a networked puppet the position is forced to the target, whichever way the step
        // ended.
        if (isNetworkOn && this.owner.IsPuppet)
        {
            this.owner.transform.position = this.targetPosition;
        }
    }

    public override bool IsThinkingValid() {
        return false;
    }
}
