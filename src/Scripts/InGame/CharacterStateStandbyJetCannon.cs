/*
 * Holds a character in a jet cannon and fires it automatically after a short wait. OnEnter locks
 * the player's input, points the camera at the cannon and resets the wait timer. Start parents the
 * character to axisX, and Update pins it there while it adds up DeltaTime3D. OnExit returns the
 * camera, parent and scale, and it restores control unless the next state is
 * CharacterStateJetCannon. No touch input is involved.
 */
using UnityEngine;

public class CharacterStateStandbyJetCannon : CharacterStateStandbyWarp
{
    /// <summary>待機する時間</summary>
    private const float StandbyTime = 0.1f;

    /// <summary>発射するキャノン</summary>
    public JetCannon JetCannon { get; private set; }

    /// <summary>発射位置</summary>
    private Vector3 m_InnerPosition;

    /// <summary>開始時間</summary>
    private float m_EnterStartTime;

    /// <summary>プレイヤー自身か</summary>
    private bool m_IsPlayerCharacter;

    /// <summary>コンストラクタ</summary>
    /// <param name="cannon"></param>
    public CharacterStateStandbyJetCannon(Character p, JetCannon cannon) : base(p)
    {
        JetCannon = cannon;
    }

    public override int GetID()
    {
        return 43;
    }

    /// <summary>初期化</summary>
    /// <param name="prev_state"></param>
    public override void OnEnter(IState prev_state)
    {
        // With no cannon, the base setup is skipped and the character is sent idle.
        if (JetCannon == null)
        {
            owner.Idle(false);
            return;
        }

        base.OnEnter(prev_state);

        // プライヤーキャラクターの場合
        UserController user_controller = owner.controller as UserController;
        // Only the locally controlled character has its controller disabled and reset, global
        // operation cleared and the camera moved to the cannon.
        if (null != user_controller)
        {
            user_controller.enabled = false;
            user_controller.NormalAttackIndex = 0;
            user_controller.IsInvokeNextRolling = false;
            user_controller.ResetCharge(false);

            // コントローラー無効
            InGameManager.I.IsValidOperation = false;

            // バーチャルスティック無効
            InGameManager.I.virtualStick.SetVirtualStickDisp(false);

            // カメラをワープに持ってく
            m_IsPlayerCharacter = true;
            StageManager.I.mainCamera.TargetCharacter = JetCannon;
            StageManager.I.mainCamera.lookTarget = null;
        }

        // In coop, only original and puppet characters register as standby on the cannon.
        if (CoopManager.I.IsCoop)
        {
            // MyCharacter、Another campanionは引っ張っていく必要がないので
            if (owner.IsOriginal || owner.IsPuppet)
            {
                JetCannon.AddStandbyCharacter(owner);
            }
        }

        // The timer is reset on every entry, so each stay in the cannon waits the full
        // StandbyTime.
        m_EnterStartTime = 0.0f;

        // SE
        SoundManager.I.Play(SoundManager.SE.fire_cannon_warp, false);
    }

    /// <summary>初期化</summary>
    public override void Start()
    {
        base.Start();

        Player player = owner as Player;
        if (null != player)
        {
            player.animation.cullingType = AnimationCullingType.AlwaysAnimate;
            player.PlayMotionCanonnStart();
        }

        SetUpInnerPosition();
    }

    /// <summary>更新</summary>
    public override IState Update()
    {
        // 入る前は回転させる
        if (JetCannon != null && JetCannon.axisY != null)
        {
            // The character turns with the cannon's Y axis every frame, and the following
            // statement keeps it pinned at the firing position.
            owner.TargetRotate = JetCannon.axisY.rotation;
        }

        // 発射準備位置に固定
        owner.myTransform.localPosition = m_InnerPosition;

        if (CoopManager.I.IsCoop && owner.IsStandalone)
        {
            owner.Idle(false);
        }

        // 時間経過で発射する
        m_EnterStartTime += TimeManager.I.DeltaTime3D;
        // Once the timer passes StandbyTime, Fire is called on each Update for as long as this
        // state remains active.
        if (StandbyTime < m_EnterStartTime)
        {
            JetCannon.Fire();
        }

        return this;
    }

    /// <summary>アクション終了</summary>
    /// <param name="next_state"></param>
    public override void OnExit(IState next_state)
    {
        base.OnExit(next_state);

        // Only the camera is handed back here; no touch handlers were subscribed.
        if (m_IsPlayerCharacter)
        {
            if (StageManager.I.mainCamera != null)
            {
                StageManager.I.mainCamera.TargetCharacter = owner;
            }
        }

        // Without a transform or a friend root, the method returns before reparenting, scale
        // reset, standby removal and the control restore.
        if (owner.myTransform == null || CharacterManager.I.FriendRoot == null)
        {
            return;
        }

        // 親を戻す
        owner.myTransform.parent = CharacterManager.I.FriendRootTransform;

        ResetScale();

        if (CoopManager.I.IsCoop && JetCannon != null)
        {
            JetCannon.RemoveStandbyCharacter(owner);
        }

        // nextState
        if (!(next_state is CharacterStateJetCannon))
        {
            owner.ActingAction = Character.ActingActionMode.None;
            owner.IsTargetable = true;
            owner.IsGravity = true;

            // プライヤーキャラクターだったら、コントロールできるようにする
            UserController user_controller = owner.controller as UserController;
            if (user_controller != null)
            {
                user_controller.enabled = true;
                InGameManager.I.IsValidOperation = true;
            }
            owner.OnCompleteMoveWarp();
            CorrectPosition();
        }

        // 死亡の時はもう入らない
        if (next_state is CharacterStateDead && JetCannon != null)
        {
            // A dying character is passed to the cannon's VomitCharacter.
            JetCannon.VomitCharacter(owner);
        }
    }

    /// <summary>発射準備位置取得</summary>
    private void SetUpInnerPosition()
    {
        // Parenting to axisX lets the character follow the barrel; helpers sit at the axis origin,
        // and others at the negated axisX offset.
        owner.myTransform.parent = JetCannon.axisX;
        owner.myTransform.rotation = JetCannon.axisX.rotation;

        // noneはずっとこのポジションにいる
        if (CharacterManager.I.IsHelper(owner))
        {
            m_InnerPosition = Vector3.zero;
        }
        else
        {
            // キャノンの中
            m_InnerPosition = -JetCannon.axisX.localPosition;
        }

        owner.myTransform.localPosition = m_InnerPosition;
    }

    /// <summary>位置補正</summary>
    private void CorrectPosition()
    {
        // Also checks axisY, because the rotation below reads it directly.
        if (null == JetCannon || null == JetCannon.axisY)
        {
            return;
        }

        // 角度
        owner.myTransform.rotation = JetCannon.axisY.rotation;
        // Height is fixed at 0.3; only the cannon's x and z are used.
        owner.myTransform.position = new Vector3(JetCannon.myTransform.position.x, 0.3f, JetCannon.myTransform.position.z);
    }
}
