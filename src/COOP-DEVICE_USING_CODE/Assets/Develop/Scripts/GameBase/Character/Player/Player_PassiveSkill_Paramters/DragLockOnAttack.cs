/*
 * Runs a lock-on attack skill as a three-state machine over a DragLockOnCtrl. The lock-on state
 * searches for targets until the controller's callback switches to the shoot state. Attack calls
 * fire while in the shoot state, and CheckEndAction then returns to lock-on or moves to the finish
 * state, depending on shot count and elapsed time. The finish state waits for the controller's
 * attack flow to end and then calls the end-skill callback. StartAction must run before any other
 * method, since it creates the controller.
 */
using System.Collections;


public class DragLockOnAttack : OATActionSkillBase<DragLockOnAttack>
{
    /// <summary>
    /// Vertex names passed to the controller to describe the lock-on area.
    /// </summary>
    private readonly string[] LockOnAreaVertexNames = new string[]
    {
        "Rect_L_B", "Rect_L_F", "Rect_R_F", "Rect_R_B",
    };
    

    public DragLockOnAttack(Character owner, System.Action endSkillAction) : base(owner, endSkillAction)
    {
    }

    private int maxShootCount;
    private float maxLoopTime;
    protected int currentShootCount;
    /// <summary>
    /// Elapsed time, accumulated in the lock-on and shoot states but not in the finish state.
    /// </summary>
    protected float currentLoopTime;

    protected int lockOnSearchActionObjectId;
    protected int lockOnShootActionObjectId;
    protected int lockOnFinishActionObjectId;
    /// <summary>
    /// Argument positions: the first two index StartAction arguments, the last two index Attack
    /// arguments.
    /// </summary>
    public static readonly int LockOnSearchEffectArgsIndex = 3;
    public static readonly int LockOnEffectArgsIndex = 4;
    public static readonly int LockOnShootEffectArgsIndex = 0;
    public static readonly int LockOnShootSeIndex = 5;

    protected DragLockOnCtrl lockOnCtrl { get; private set; }

    /// <summary>
    /// Expects twelve arguments, each with the exact boxed type cast here: three action object ids,
    /// the area and lock-on effect ids, area scale, maximum distance, maximum lock-on count,
    /// maximum shots, maximum loop time and two sub-loop hit ids. The first state is installed
    /// directly and gets FirstEnter instead of Enter, so no action object change happens at the
    /// start.
    /// </summary>
    public override void StartAction(object[] args)
    {
        DragLockOnCtrl.DragLockOnCtrlData dragLockOnCtrlData = new DragLockOnCtrl.DragLockOnCtrlData();
        dragLockOnCtrlData.owner = this.owner as Player;
        this.lockOnSearchActionObjectId = (int)args[0];
        this.lockOnShootActionObjectId = (int)args[1];
        this.lockOnFinishActionObjectId = (int)args[2];
        dragLockOnCtrlData.lockOnAreaEffectId = (int)args[LockOnSearchEffectArgsIndex];
        dragLockOnCtrlData.lockOnEffectId = (int)args[LockOnEffectArgsIndex];
        dragLockOnCtrlData.lockOnAreaScale = (float)args[5];
        dragLockOnCtrlData.lockOnMaxDistance = (float)args[6];
        dragLockOnCtrlData.maxLockOnCount = (int)args[7];
        this.maxShootCount = (int)args[8];
        this.maxLoopTime = (float)args[9];
        dragLockOnCtrlData.beginSubLoopHitId = (int)args[10];
        dragLockOnCtrlData.endSubLoopHitId = (int)args[11];
        this.currentShootCount = 0;
        this.currentLoopTime = 0f;
        dragLockOnCtrlData.lockOnAreaVertexNames = this.LockOnAreaVertexNames;
        this.lockOnCtrl = new DragLockOnCtrl(dragLockOnCtrlData, delegate
        {
            this.ChangeState(new DragLockOnAttack.ShootState(this));
        });

        DragLockOnAttack.LockOnState lockOnState = new DragLockOnAttack.LockOnState(this);
        lockOnState.FirstEnter();
        this.currentState = lockOnState;
    }

    /// <summary>
    /// Expects six arguments: effect id, effect life time, hit id, interval, maximum delay and
    /// sound name. They are ignored unless the current state is ShootState.
    /// </summary>
    public override void Attack(object[] args)
    {
        LockOnCtrl.LockOnAttackData lockOnAttackData = default(LockOnCtrl.LockOnAttackData);
        lockOnAttackData.attackEffectId = (int)args[LockOnShootEffectArgsIndex];
        lockOnAttackData.attackEffectLifeTime = (float)args[1];
        lockOnAttackData.hitId = (int)args[2];
        lockOnAttackData.attackInterval = (float)args[3];
        lockOnAttackData.attackMaxDelay = (float)args[4];
        lockOnAttackData.AttackSeName = (string)args[LockOnShootSeIndex];

        DragLockOnAttack.ShootState shootState = this.currentState as DragLockOnAttack.ShootState;
        if (shootState == null)
        {
            return;
        }
        shootState.Shoot(lockOnAttackData);
    }

    /// <summary>
    /// Leaving the current state runs its Exit first; leaving ShootState clears every lock-on.
    /// </summary>
    public override void CheckEndAction()
    {
        if (this.CanNextAttack())
        {
            this.ChangeState(new DragLockOnAttack.LockOnState(this));
            return;
        }
        
        this.ChangeState(new DragLockOnAttack.FinishState(this));
        return;
    }

    public void Finish()
    {
        this.ChangeState(new DragLockOnAttack.FinishState(this));
    }

    /// <summary>
    /// Example: with maxShootCount 2, the count reaches 2 when the second lock-on phase exits, and
    /// further attacks are refused even if time remains.
    /// </summary>
    private bool CanNextAttack()
    {
        if (this.currentShootCount >= this.maxShootCount)
        {
            return false;
        }
        return this.currentLoopTime < this.maxLoopTime;
    }

    private class LockOnState : OATActionSkillBase<DragLockOnAttack>.StateBase
    {
        public LockOnState(DragLockOnAttack parent) : base(parent)
        {
        }

        public void FirstEnter()
        {
            base.Parent.lockOnCtrl.FirstStartLockOnSearch();
        }

        public override void Enter()
        {
            base.Parent.ChangeActionObject(base.Parent.lockOnSearchActionObjectId);
            base.Parent.lockOnCtrl.StartLockOnSearch();
        }

        /// <summary>
        /// When the time limit is reached during a search, the state jumps straight to finish
        /// without shooting.
        /// </summary>
        public override void Loop()
        {
            base.Parent.lockOnCtrl.UpdateLockContinue();
            base.Parent.lockOnCtrl.UpdateAttackFlow();
            base.Parent.currentLoopTime += Singleton<TimeManager>.I.DeltaTime3D;

            if (base.Parent.currentLoopTime >= base.Parent.maxLoopTime)
            {
                this.ChangeState(new DragLockOnAttack.FinishState(base.Parent));
            }
        }

        /// <summary>
        /// The shot count rises on every exit from lock-on, including the exit into finish.
        /// </summary>
        public override void Exit()
        {
            base.Parent.currentShootCount++;
            base.Parent.lockOnCtrl.EndLockOnSearch();

            // 次の攻撃がなければロックオンジェスチャーを無効にする
            if (!base.Parent.CanNextAttack())
            {
                base.Parent.lockOnCtrl.canGesture = false;
            }
        }

    }

    private class ShootState : OATActionSkillBase<DragLockOnAttack>.StateBase
    {
        public ShootState(DragLockOnAttack parent) : base(parent)
        {
        }

        public override void Enter()
        {
            base.Parent.ChangeActionObject(base.Parent.lockOnShootActionObjectId);
        }

        public override void Loop()
        {
            base.Parent.lockOnCtrl.UpdateLockContinue();
            base.Parent.lockOnCtrl.UpdateAttackFlow();
            base.Parent.currentLoopTime += Singleton<TimeManager>.I.DeltaTime3D;
        }

        public override void Exit()
        {
            base.Parent.lockOnCtrl.ClearAllLockOn();
        }

        public void Shoot(LockOnCtrl.LockOnAttackData lockOnAttackData)
        {
            base.Parent.lockOnCtrl.Attack(lockOnAttackData);
        }

        private IEnumerator[] shootFlows;
    }

    private class FinishState : OATActionSkillBase<DragLockOnAttack>.StateBase
    {
        public FinishState(DragLockOnAttack parent) : base(parent)
        {
        }

        public override void Enter()
        {
            base.Parent.ChangeActionObject(base.Parent.lockOnFinishActionObjectId);
            base.Parent.lockOnCtrl.FinishLockOn();
        }

        public override void Loop()
        {
            // ChangeState(null) runs this state's Exit, which calls endSkillAction, and leaves no
            // current state, so UpdateState stops.
            if(!base.Parent.lockOnCtrl.UpdateAttackFlow())
            {
                ChangeState(null);
            }
        }

        public override void Exit()
        {
            base.Parent.endSkillAction();
        }
    }

    /// <summary>
    /// Forwards the event to the controller, which StartAction must already have created.
    /// </summary>
    public void HandlePlayEffectEvent(Coop_Model_LockOnAttack param)
    {
        lockOnCtrl.HandlePlayEffectEvent(param);
    }
}
