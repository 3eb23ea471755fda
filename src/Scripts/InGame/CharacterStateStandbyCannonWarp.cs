/*
 * Holds a character inside a cannon warp until the local player fires it with a short tap. OnEnter
 * locks the player's input, subscribes to the Gesture touch events and points the camera at the
 * cannon. Start parents the character to the cannon's axisX and stores a local position that
 * Update applies again every frame. The touch handlers share tapStartTime and
 * virtualStickDirection, and OnTouchUp decides whether to fire. OnExit undoes all of this, and it
 * restores control only when the next state is not the firing state.
 */
using UnityEngine;

public class CharacterStateStandbyCannonWarp : CharacterStateStandbyWarp
{
    /// <summary>
    /// Compared with the squared stick direction, so a tap fires only while the stick magnitude
    /// stays under 20; for example, (12, 9) gives 225 &lt; 400 and fires, while (15, 15) gives 450
    /// and does not.
    /// </summary>
    private const float RoundingOffSqrMagnitude = 20 * 20;
    /// <summary>
    /// Longest press that still counts as a tap, in real-time seconds: a 0.25 s press fires, a 0.4
    /// s press does not.
    /// </summary>
    private const float ShortTapTime = 0.3f;

    public CannonWarp CannonWarp { get; private set; }

    private Vector3 innerPosition;
    private float tapStartTime;
    private Vector2 virtualStickDirection;
    /// <summary>
    /// Set only for a UserController owner, so OnExit unsubscribes the touch handlers and returns
    /// the camera only when they were set up.
    /// </summary>
    private bool isPlayerCharacter;

    public CharacterStateStandbyCannonWarp(Character p, CannonWarp warp) : base(p)
    {
        CannonWarp = warp;
    }

    public override int GetID()
    {
        return 24;
    }

    /// <summary>初期化</summary>
    /// <param name="prev_state"></param>
    public override void OnEnter(IState prev_state)
    {
        // With no warp, the base setup is skipped and the character is sent idle.
        if (CannonWarp == null)
        {
            owner.Idle(false);
            return;
        }

        base.OnEnter(prev_state);
        
        // プライヤーキャラクターの場合
        UserController user_controller = owner.controller as UserController;
        // Only the locally controlled character is handled here: its controller is disabled and
        // reset, global operation is switched off, and the touch handlers become its only input.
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

            // タッチイベント登録
            Gesture.onTouchDownE += OnTouchDown;
            Gesture.onTouchE += OnTouch;
            Gesture.onTouchUpE += OnTouchUp;

            // カメラをワープに持ってく
            isPlayerCharacter = true;
            StageManager.I.mainCamera.TargetCharacter = CannonWarp;
            StageManager.I.mainCamera.lookTarget = null;
        }

        if (CoopManager.I.IsCoop)
        {
            // MyCharacter、Another campanionは引っ張っていく必要がないので
            if (owner.IsOriginal || owner.IsPuppet)
            {
                CannonWarp.AddStandbyCharacter(owner);
            }
        }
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
        if (CannonWarp != null && CannonWarp.axisY != null)
        {
            // The character follows the barrel's Y rotation while it aims, and the next statement
            // pins it back to innerPosition every frame.
            owner.TargetRotate = CannonWarp.axisY.rotation;
        }

        // 発射準備位置に固定
        owner.myTransform.localPosition = innerPosition;

        // In coop, a standalone character cannot stay in the cannon and is sent idle.
        if (CoopManager.I.IsCoop && owner.IsStandalone)
        {
            owner.Idle(false);
        }

        return this;
    }

    /// <summary>アクション終了</summary>
    /// <param name="next_state"></param>
    public override void OnExit(IState next_state)
    {
        base.OnExit(next_state);

        // タッチイベント解除
        if (isPlayerCharacter)
        {
            Gesture.onTouchDownE -= OnTouchDown;
            Gesture.onTouchE -= OnTouch;
            Gesture.onTouchUpE -= OnTouchUp;

            if (StageManager.I.mainCamera != null)
            {
                StageManager.I.mainCamera.TargetCharacter = owner;
            }
        }

        // Without a transform or a friend root, the method returns here and skips reparenting,
        // scale reset, standby removal and the control restore.
        if (owner.myTransform == null || CharacterManager.I.FriendRoot == null)
        {
            return;
        }

        // 親を戻す
        owner.myTransform.parent = CharacterManager.I.FriendRootTransform;

        if (CannonWarp != null)
        {
            ResetScale();
        }

        if (CoopManager.I.IsCoop && CannonWarp != null)
        {
            CannonWarp.RemoveStandbyCharacter(owner);
        }

        // nextState
        if (!(next_state is CharacterStateCannonWarp))
        {
            // This path runs when the character leaves by any route other than firing
            // (CharacterStateCannonWarp). Targeting, gravity and input come back, and the
            // character is placed beside the cannon.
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
        if (next_state is CharacterStateDead && CannonWarp != null)
        {
            CannonWarp.VomitCharacter(owner);
        }
    }

    /// <summary>ワープ準備位置取得</summary>
    private void SetUpInnerPosition()
    {
        owner.myTransform.parent = CannonWarp.axisX;
        owner.myTransform.rotation = CannonWarp.axisX.rotation;

        // noneはずっとこのポジションにいる
        if (CharacterManager.I.IsHelper(owner))
        {
            innerPosition = Vector3.zero;
        }
        else
        {
            // キャノンの中
            innerPosition = -CannonWarp.axisX.localPosition;
        }

        // The position is applied at once so the character is already in place before the first
        // Update. Non-helpers use the negated axisX offset, so axisX at (0, 1.5, 0) gives (0,
        // -1.5, 0).
        owner.myTransform.localPosition = innerPosition;
    }

    /// <summary> タッチダウン </summary>
    public void OnTouchDown(Vector2 pos)
    {
        tapStartTime = Time.realtimeSinceStartup;
    }

    /// <summary> タッチ </summary>
    public void OnTouch(Vector2 pos)
    {
        // Sampled on every held frame, so OnTouchUp tests the last direction seen before the
        // finger lifts.
        virtualStickDirection = InGameManager.I.virtualStick.StickDirection;
    }

    /// <summary> タッチアップ </summary>
    public void OnTouchUp(Vector2 pos)
    {
        if (!isValidTap())
        {
            // アロー状態が切れてしまうのでOnTocuhUpをコールします
            InGameManager.I.virtualStick.OnTouchUpArrowAction();
            return;
        }

        if (CannonWarp == null)
        {
            InGameManager.I.virtualStick.SetVirtualStickDisp(false);
            return;
        }

        // 短タップで発射
        if (Time.realtimeSinceStartup - tapStartTime <= ShortTapTime &&
            virtualStickDirection.sqrMagnitude < RoundingOffSqrMagnitude)
        {
            // Both conditions must hold: the finger lifted within ShortTapTime of touch-down, and
            // the stick barely moved. The power controller is ended before firing.
            InGameManager.I.virtualStick.powerController.EndController(true);
            CannonWarp.Fire();
        }

        InGameManager.I.virtualStick.OnTouchUpArrowAction();
    }

    /// <summary>タップが有効かどうか</summary>
    private bool isValidTap()
    {
        // Any of these blocks the tap: a pause, a missing stage context, a stage not in its
        // playing state, more than one finger, or a touch that hit a UI collider.
        if (InGameManager.I == null || InGameManager.I.IsDuringPause)
        {
            return false;
        }

        if (StageManager.I.StateContext == null)
        {
            return false;
        }

        if (!(StageManager.I.StateContext.CurrentState is StageManagerStatePlaying))
        {
            return false;
        }

        if (UnityEngine.Input.touchCount > 1)
        {
            return false;
        }

        // UIボタンを押した時は発動しない
        if (UICamera.lastHit.collider != null)
        {
            return false;
        }

        return true;
    }

    /// <summary>位置補正</summary>
    private void CorrectPosition()
    {
        if (CannonWarp == null)
        {
            return;
        }

        // 角度
        owner.myTransform.rotation = CannonWarp.axisY.rotation;
        // Faces the cannon's Y rotation at the cannon's x and z, with the height fixed at 0.3
        // whatever the cannon's own height.
        owner.myTransform.position = new Vector3(CannonWarp.myTransform.position.x, 0.3f, CannonWarp.myTransform.position.z);
    }
}
