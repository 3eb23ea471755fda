/*
 * Provides the base for a character in flight through a MoveWarp. OnEnter sends the character idle
 * if there is no warp and otherwise marks it as acting, and Start turns gravity off. Once OnGround
 * runs, Update counts DeltaTime3D and sends the character idle after GroundStiffTime. OnExit
 * restores targeting, gravity and player input unconditionally. The guard overrides block control,
 * skills, bullets, damage, death and pushing in flight.
 */
using UnityEngine;

/// <summary>
/// ワープ中ステート
/// </summary>
public abstract class CharacterStateWarp : CharacterState
{
    /// <summary>
    /// The landing stiffness in seconds; subclasses can change it through GroundStiffTime.
    /// </summary>
    protected const float GROUND_STIFF_TIME = 0.2f;

    protected bool m_isGrounded;

    protected string m_endAnimationName;

    /// <summary>地上からの経過時間</summary>
    protected float m_groundTimer;

    public CharacterStateWarp(Character p,MoveWarp w) : base(p)
    {
        MoveWarp = w;
    }

    /// <summary>ムーブワープ</summary>
    public MoveWarp MoveWarp { get; private set; }

    virtual protected float GroundStiffTime { get { return GROUND_STIFF_TIME; } }

    public override void Start()
    {
        base.Start();

        owner.IsGravity = false;
    }

    public override void OnEnter(IState prev_state)
    {
        // Returns early with no warp, leaving ActingAction unchanged.
        if (MoveWarp == null)
        {
            owner.Idle(false);
            return;
        }

        // 行動タイプを戻しておく
        owner.ActingAction = Character.ActingActionMode.Normal;
    }

    public override void OnExit(IState next_state)
    {
        owner.ActingAction = Character.ActingActionMode.None;
        owner.IsTargetable = true;
        owner.IsGravity = true;

        
        UserController user_controller = owner.controller as UserController;
        if (user_controller != null)
        {
            user_controller.enabled = true;
            InGameManager.I.IsValidOperation = true;
        }
        owner.OnCompleteMoveWarp();
    }

    /// <summary>
    /// 更新
    /// </summary>
    public override IState Update()
    {
        // Until OnGround sets m_isGrounded, the state never ends by itself. At 0.06 s per frame
        // the timer reads 0.06, 0.12, 0.18 and then 0.24, which first exceeds 0.2 on the fourth
        // update.
        if (m_isGrounded)
        {
            m_groundTimer += TimeManager.I.DeltaTime3D;
            if (m_groundTimer > GroundStiffTime)
            {
                owner.Idle(false);
            }
        }

        return this;
    }

    /// <summary>
    /// An empty hook that subclasses may override.
    /// </summary>
    public virtual void PrepareGround()
    {
    }

    /// <summary>
    /// Restarts the stiffness timer, turns gravity on again and reactivates the summoned monster
    /// that the standby state deactivated, moving it to the character.
    /// </summary>
    public virtual void OnGround()
    {
        m_isGrounded = true;

        owner.IsGravity = true;
        m_groundTimer = 0;

        CharacterStatusSummonsMonster stauts = owner.GetStatus(Refer.Status.SummonsMonster) as CharacterStatusSummonsMonster;
        if (stauts != null)
        {
            stauts.SetMonsterActiveForce(true);
            stauts.SetupTransform(owner.myTransform);
        }
    }

    #region プレイヤ操作系のガード

    public override bool IsThinkingValid()
    {
        return false;
    }
    public override bool IsEnableControl()
    {
        return false;
    }
    public override bool IsEnablePlaySkill()
    {
        return false;
    }
    public override bool IsEnablePlayAdventureSkill()
    {
        return false;
    }
    // 他のキャラと違って、当たり判定が無いのにダメージ受けたらおかしい
    public override bool IsEnableShootBullet()
    {
        return false;
    }
    public override bool IsEnableDamage()
    {
        return false;
    }
    /// <summary>
    /// Death is blocked in flight along with damage.
    /// </summary>
    public override bool IsEnableDie()
    {
        return false;
    }
    public override bool IsEnablePush()
    {
        return false;
    }
    #endregion
}
