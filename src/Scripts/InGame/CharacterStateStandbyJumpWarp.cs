/*
 * Holds a character on a jump warp until the warp's wait time has passed, then triggers the jump.
 * OnEnter locks the player's input, aims the camera at the warp and records the real-time start.
 * Start parents the character to the warp root at local zero. Update calls CheckJump, which waits
 * for IsValidJump and JumpWaitTime and then calls JumpWarp.Jump. OnExit restores the camera,
 * parent and scale, and it restores control unless the next state is CharacterStateJumpWarp.
 */
using UnityEngine;

/// <summary>
/// ジャンプワープの準備中ステート
/// </summary>
public class CharacterStateStandbyJumpWarp : CharacterStateStandbyWarp
{
    /// <summary>ジャンプワープ</summary>
    public JumpWarp JumpWarp { get; private set; }

    /// <summary>準備開始時間/// </summary>
    private float startTime;

    /// <summary>プレイヤー自身か </summary>
    private bool isPlayerCharacter;

    /// <summary>コンストラクタ </summary>
    public CharacterStateStandbyJumpWarp(Character p, JumpWarp warp) : base(p)
    {
        JumpWarp = warp;
    }

    public override int GetID()
    {
        return 41;
    }

    /// <summary>初期化 </summary>
    /// <param name="prev_state"> </param>
    public override void OnEnter(IState prev_state)
    {
        // With no warp, the base setup is skipped and the character is sent idle.
        if (JumpWarp == null)
        {
            owner.Idle(false);
            return;
        }

        base.OnEnter(prev_state);

        // プライヤーキャラクターの場合
        UserController user_controller = owner.controller as UserController;
        // Only the locally controlled character has its controller disabled, operation switched
        // off and the camera moved to the warp.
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
            isPlayerCharacter = true;
            StageManager.I.mainCamera.TargetCharacter = JumpWarp;
            StageManager.I.mainCamera.lookTarget = null;
        }

        // In coop, only original and puppet characters register with the warp.
        if (CoopManager.I.IsCoop)
        {
            // MyCharacter、Another campanionは引っ張っていく必要がないので
            if (owner.IsOriginal || owner.IsPuppet)
            {
                JumpWarp.AddStandbyCharacter(owner);
            }
        }

        startTime = Time.realtimeSinceStartup;
    }

    /// <summary>初期化 </summary>
    public override void Start()
    {
        base.Start();

        Player player = owner as Player;
        if (player != null)
        {
            player.animation.cullingType = AnimationCullingType.AlwaysAnimate;
            // Plays the jump start motion instead of the cannon motion the other standby states
            // use.
            player.PlayMotionJumpStart();
        }

        SetUpPosition();
    }

    /// <summary>更新 </summary>
    public override IState Update()
    {
       

        // In coop, a standalone character cannot wait on the warp and is sent idle.
        if (CoopManager.I.IsCoop && owner.IsStandalone)
        {
            owner.Idle(false);
        }

        // Checked every Update, so once the wait has passed, Jump is called on each frame this
        // state stays active.
        CheckJump();

        return this;
    }

    /// <summary>アクション終了 </summary>
    /// <param name="next_state"> </param>
    public override void OnExit(IState next_state)
    {
        base.OnExit(next_state);

        if (isPlayerCharacter)
        {
            if (StageManager.I.mainCamera != null)
            {
                StageManager.I.mainCamera.TargetCharacter = owner;
            }
        }

        // Without a transform or a friend root, everything after this point is skipped, including
        // the control restore.
        if (owner.myTransform == null || CharacterManager.I.FriendRoot == null)
        {
            return;
        }

        // 親を戻す
        owner.myTransform.parent = CharacterManager.I.FriendRootTransform;

        if (JumpWarp != null)
        {
            ResetScale();
        }

        if (CoopManager.I.IsCoop && JumpWarp != null)
        {
            JumpWarp.RemoveStandbyCharacter(owner);
        }

        // nextState
        if (!(next_state is CharacterStateJumpWarp))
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
        if (next_state is CharacterStateDead && JumpWarp != null)
        {
            JumpWarp.VomitCharacter(owner);
        }
    }

    /// <summary>位置の縦置き</summary>
    private void SetUpPosition()
    {
        // Unlike the cannons, the character sits at the warp's own origin, and it is not pinned
        // again each frame.
        owner.myTransform.parent = JumpWarp.myTransform;
        owner.myTransform.rotation = JumpWarp.axisY.rotation;
        owner.myTransform.localPosition = UnityEngine.Vector3.zero;
    }

    /// <summary>ジャンプをチェックする </summary>
    public void CheckJump()
    {
        if (!IsValidJump())
        {
            return;
        }

        if (JumpWarp == null)
        {
            return;
        }

        // Real elapsed time is compared, so a pause does not delay it. With JumpWaitTime 1.0 and a
        // 3 s pause outside coop, the jump fires on the first unpaused update.
        if ((Time.realtimeSinceStartup - startTime) >= JumpWarp.JumpWaitTime)
        {
            // スティックを初期化でタップを離せるようにする
            InGameManager.I.virtualStick.powerController.EndController(true);
            JumpWarp.Jump();
        }
    }

    /// <summary>ジャンプが有効か </summary>
    private bool IsValidJump()
    {
       
            // The pause and manager check applies only outside coop; in coop a pause does not
            // block the jump.
            if (!CoopManager.I.IsCoop)
            {
                if (!InGameManager.IsValid() || InGameManager.I.IsDuringPause)
                {
                    return false;
                }
            }
       

        // The jump also requires a stage context whose current state is the playing state.
        if (StageManager.I.StateContext == null)
        {
            return false;
        }

        if (!(StageManager.I.StateContext.CurrentState is StageManagerStatePlaying))
        {
            return false;
        }

        return true;
    }

    private void CorrectPosition()
    {
        if (JumpWarp == null)
        {
            return;
        }

        // 角度
        owner.myTransform.rotation = JumpWarp.axisY.rotation;
        // Faces the warp's Y rotation at the warp's x and z, with the height fixed at 0.3.
        owner.myTransform.position = new UnityEngine.Vector3(JumpWarp.myTransform.position.x, 0.3f, JumpWarp.myTransform.position.z);
    }
}
