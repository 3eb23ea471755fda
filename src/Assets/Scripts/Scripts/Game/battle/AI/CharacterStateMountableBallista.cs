/*
 * Runs a character mounted on a ballista through idle, pull and shoot sub-states. Update first
 * checks that the ballista is still bound to this player; if not, it unmounts and knocks the
 * player back. Otherwise it moves the player with the ballista and plays one motion per sub-state.
 * Touch handlers, registered in OnEnter only for a UserController, change the sub-state between
 * idle and pull based on how far the virtual stick is pushed. Releasing the touch in PullWait sets
 * a new instance of this state that starts in ShootStart. OnExit removes the handlers, and it
 * restores control and unmounts only when the next state is not another ballista state.
 */
using System;

public class CharacterStateMountableBallista : CharacterState
{
    private const int AnimationIndex_Normal = 0;
    private const int AnimationIndex_Pull = 1;
    private const int AnimationIndex_Shoot = 2;

    //! サブステート
    public enum SubStateID
    {
        /// <summary>
        /// Each *Start value plays its motion once in Update and then moves to its wait value. A
        /// wait value holds until a touch handler, the pull timer or the end of the shoot animation
        /// changes it.
        /// </summary>
        NormalStart,
        NormalWait,
        PullStart,
        /// <summary>
        /// PullStartWait adds frame time to currentEnableShootTime. PullWait is the only sub-state
        /// in which releasing the touch fires.
        /// </summary>
        PullStartWait,
        PullWait,
        ShootStart,
        ShootWait,

        Max,
    };

    //! 射出可能になるマグニチュードの２乗
    private const float ShootMagnitude = 50.0F * 50.0F;

    //! 射出可能になるまでの時間
    private const float EnableShootTime = 0.2F;
    
    //! サブステート
    private SubStateID sub_state = SubStateID.NormalStart;

    //! MountableObjectのCharacterStateに入っていれば選択中のプレイヤか
    private bool isPlayerCharacter = false;

    //! 射出不能タイマー
    private float currentEnableShootTime = 0.0F;

    //! サブステートの割り当て
    public SubStateID SubState
    {
        get { return this.sub_state; }
    }

    //! マウント物
    public MountableBallista MountedObject { private set; get; }

    //! コンストラクタ
    public CharacterStateMountableBallista(Character p, MountableBallista in_mountTarget, UnityEngine.Quaternion in_rotation, SubStateID in_subState = SubStateID.NormalStart)
        : base(p)
    {
        // The sub-state argument lets a new instance begin in ShootStart, which is how OnTouchUp
        // fires a shot. The ballista is mounted again here for that instance.
        this.MountedObject = in_mountTarget;
        this.sub_state = in_subState;

        Player player = this.owner as Player;
        if (null != player)
        {
            // Both the current rotation and TargetRotate are set, so the player starts facing
            // in_rotation.
            player.transform.rotation = in_rotation;
            player.TargetRotate = in_rotation;

            //! マウントオブジェクトの初期化
            MountedObject.mountPlayer(player, false);
        }
    }


    public override int GetID()
    {
        return (int)ID.MountableBallista;
    }


    public override bool IsThinkingValid()
    {
        return false;
    }


    public override void Start()
    {
        // Gravity is off and speed is zero, so only updatePosition, through the ballista, places
        // the character.
        this.owner.IsGravity = false;

        this.owner.MoveSpeed = 0.0F;

        updatePosition();
    }


    public override IState Update()
    {
        Player player = this.owner as Player;
        

        // Without a ballista there is nothing to drive, so the owner is sent to idle.
        if (null == this.MountedObject)
		{
			this.owner.Idle();
			return this;
		}

        //! ネットワークコネクト中、自分以外のバリスタステートになっていたら待機
        if(Singleton<CoopManager>.I.IsCoop && this.owner.IsStandalone)
        {
            // In a coop session a standalone owner is unmounted, if it is a Player, and told to
            // idle.
            if (null != player)
            {
                MountedObject.unmountPlayer(player);
            }

            this.owner.Idle();
            return this;
        }

        if (null == player)
        {
            this.owner.Idle();
            return this;
        }

        //! 自分が主体で処理している場合のみ、これらのエラー処理を呼ぶ
        if (player.IsStandalone || player.IsOriginal)
        {
            //! Stateが異なる場合
            if (this.MountedObject.LastUpdatePlayer != player)
            {
                // The ballista was last updated by another player, so this one is dropped off and
                // knocked back along -2 times its forward vector. The return skips updatePosition
                // and the sub-state switch for this frame.
                MountedObject.unmountPlayer(player);
                player.DamageKnockBack(-2.0F * player.transform.forward);

                return this;
            }

            //! 操作しているプレイヤと、バリスタのひもづけしているプレイヤが合っているか
            if (this.MountedObject.MountedPlayerId != Singleton<StageManager>.I.GetStageObjectId(player))
            {
                // The ballista's stored player id does not match this player's stage object id, so
                // the player is unmounted and knocked back as above.
                MountedObject.unmountPlayer(player);
                player.DamageKnockBack(-2.0F * player.transform.forward);
                return this;
            }
        }

        // The player is moved to the ballista every frame before the sub-state logic runs.
        updatePosition();

        switch (this.sub_state)
		{
			case SubStateID.NormalStart:
                {
                    //! アニメーションの指定
                    player.PlayMotionMountableBallistaIdle();

                    this.sub_state = SubStateID.NormalWait;
                    // The timer is reset on every return to idle, so each new pull waits the full
                    // delay again.
                    this.currentEnableShootTime = 0.0F;
                }
				break;

            case SubStateID.NormalWait:
                break;


            case SubStateID.PullStart:
                {
                    //! アニメーションの指定
                    player.PlayMotionMountableBallistaPull();

                    this.sub_state = SubStateID.PullStartWait;
                }
                break;

            case SubStateID.PullStartWait:
                // With 0.03 s frames, six frames give 0.18 s and the seventh gives 0.21 s. That
                // passes 0.2, so the state switches to PullWait.
                currentEnableShootTime += Singleton<TimeManager>.I.DeltaTime3D;
                if (currentEnableShootTime > EnableShootTime)
                {
                    sub_state = SubStateID.PullWait;
                }
                break;

            case SubStateID.PullWait:
                break;

            case SubStateID.ShootStart:
                {
                    // Cost validity and cost are read before the action starts.
                    // StartOperationAction receives the validity flag. If it returns false, the
                    // state goes back to idle without playing the shoot motion.
                    bool isValidCost = this.MountedObject.IsVallidOperationActionWithCost(player);
                    Int32 actionCost = this.MountedObject.GetActionCost((int)player.MaxSp);

                    //! アニメーションの指定
                    if (this.MountedObject.StartOperationAction(player, isValidCost))
                    {
                        player.PlayMotionMountableBallistaShoot();

                        if (isValidCost)
                        {
                            if (player.IsStandalone || player.IsOriginal)
                            {
                                // Only the standalone or original instance of the player spends
                                // the SP. When synchronizing, the same negative amount is
                                // broadcast, addressed by the player's stage object id.
                                player.AddSp(-actionCost);
                                if (CoopManager.IsSynchronize)
                                {
                                    Coop_Model_Sp model = new Coop_Model_Sp(-actionCost);
                                    model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(player);
                                    Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(model);
                                }                              
                            }
                        }

                        this.sub_state = SubStateID.ShootWait;
                    }
                    else
                    {
                        this.sub_state = SubStateID.NormalStart;
                    }
                }
                break;

            case SubStateID.ShootWait:
                {
                    // The shot ends when the player's current animation stops playing, and then
                    // idle is replayed.
                    if (!Motion.IsPlaying(player.animation, player.currentAnimationName))
                    {
                        this.sub_state = SubStateID.NormalStart;
                    }
                }
                break;

            default:
                break;
		}

		return this;
    }

    private void updatePosition()
    {
        // Does nothing without a ballista or when the owner is not a Player.
        if (null != this.MountedObject)
        {
            Player player = this.owner as Player;
            if (null != player)
            {
                this.MountedObject.UpdateMountedPlayer(player);
            }
        }
    }

    public override void OnEnter(IState prev_state)
    {
        if (null == this.MountedObject)
        {
            this.owner.Idle();
            return;
        }

        //! ActingActionModeを初期化
        this.owner.ActingAction = Character.ActingActionMode.Normal;

        this.owner.IsGravity = false;
        // Only a UserController-driven character gets control setup and touch handlers.
        // isPlayerCharacter records this so that OnExit removes only handlers that were added.
        UserController controller = this.owner.controller as UserController;
        if (null != controller)
        {
            controller.NormalAttackIndex = 0;
            controller.IsInvokeNextRolling = false;
            controller.ResetCharge(false);
            controller.CanControll = true;
            controller.FixedPosition = true;
            controller.IsMoveVectorReverce = true;
            // Removal in OnExit uses new delegates for the same methods. C# delegate removal
            // matches equal target and method, so these subscriptions are undone.
            Gesture.onTouchDownE += new Gesture.TouchDownHandler(this.OnTouchDown);
            Gesture.onTouchE += new Gesture.TouchHandler(this.OnTouch);
            Gesture.onTouchUpE += new Gesture.TouchUpHandler(this.OnTouchUp);
            this.isPlayerCharacter = true;
        }
    }


    public override void OnExit(IState next_state)
    {
        if (this.isPlayerCharacter)
        {
            Gesture.onTouchDownE -= new Gesture.TouchDownHandler(this.OnTouchDown);
            Gesture.onTouchE -= new Gesture.TouchHandler(this.OnTouch);
            Gesture.onTouchUpE -= new Gesture.TouchUpHandler(this.OnTouchUp);
            if (Singleton<StageManager>.I.mainCamera != null)
            {
                // The camera is pointed back at the owner.
                Singleton<StageManager>.I.mainCamera.TargetCharacter = this.owner;
            }
        }

        // When the transform or the character manager is missing, OnExit returns here, before
        // restoring the controller and before unmounting.
        if (this.owner.myTransform == null ||
           ! Singleton<CharacterManager>.IsValid() || 
            Singleton<CharacterManager>.I.FriendRoot == null)
        {
            return;
        }

        {
            // When the next state is another ballista state, such as the ShootStart instance from
            // OnTouchUp, the mount and the fixed-position control are kept.
            if ((next_state is CharacterStateMountableBallista) == false)
            {
                this.owner.IsTargetable = true;
                this.owner.IsGravity = true;
                UserController controller = this.owner.controller as UserController;
                if (controller != null)
                {
                    controller.enabled = true;
                    controller.CanControll = false;
                    controller.FixedPosition = false;
                    controller.IsMoveVectorReverce = false;
                }
            }
        }

        // Unmounting is skipped when chaining into another ballista state. In every case this
        // instance then drops its reference.
        if ((next_state is CharacterStateMountableBallista) == false && this.MountedObject != null)
        {
            Player player = this.owner as Player;
            if (null != player)
            {
                this.MountedObject.unmountPlayer(player);
            }
        }
        this.MountedObject = null;
    }

    public void OnTouchDown(UnityEngine.Vector2 pos)
    {
    }

    public void OnTouch(UnityEngine.Vector2 pos)
    {
        if (null == this.MountedObject)
        {
            return;
        }

        // The stick length is compared squared against 50 squared, 2500. A stick of (30, 40) gives
        // exactly 2500 and cancels a pull; (40, 40) gives 3200 and starts one.
        if (Singleton<InGameManager>.I.virtualStick.StickDirection.sqrMagnitude <= ShootMagnitude)
        {
            switch (sub_state)
            {
                case SubStateID.PullStart:
                case SubStateID.PullStartWait:
                case SubStateID.PullWait:
                    sub_state = SubStateID.NormalStart;
                    break;

            }
            // At or below the threshold only the pull sub-states fall back to idle; shooting
            // continues.
            return;
        }
        else
        {
            //! 射撃状態に遷移する
            switch (sub_state)
            {
                case SubStateID.NormalStart:
                case SubStateID.NormalWait:
                    // Only idle becomes a pull, so a shot in progress is not interrupted.
                    sub_state = SubStateID.PullStart;
                    break;

            }
        }


    }

    public void OnTouchUp(UnityEngine.Vector2 pos)
    {
        // A release before the pull delay has passed cancels the pull. A release in PullWait
        // replaces this state with a new one in ShootStart, using the owner's current rotation.
        if (isValidInput() && null != this.MountedObject)
        {
            switch (sub_state)
            {
                case SubStateID.PullStart:
                case SubStateID.PullStartWait:
                    sub_state = SubStateID.NormalStart;
                    break;

                case SubStateID.PullWait:
                    {
                        //! 射撃状態に遷移する
                        CharacterStateMountableBallista state = new CharacterStateMountableBallista(this.owner, this.MountedObject, this.owner.transform.rotation, SubStateID.ShootStart);

                        this.owner.StateContext.SetState(state);
                    }
                    break;
            }
        }

        // The virtual stick is notified even when the input was rejected or no pull was active.
        Singleton<InGameManager>.I.virtualStick.OnTouchUpArrowAction();
    }

    //! 有効な入力ならtrue
    bool isValidInput()
    {
        // Input is rejected while paused, outside the playing stage state, with more than one
        // touch, or when the last UI raycast hit a collider.
        if (Singleton<InGameManager>.I == null ||
            Singleton<InGameManager>.I.IsDuringPause ||
            Singleton<StageManager>.I.StateContext == null || 
            (Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying) == false ||
            UnityEngine.Input.touchCount > 1 ||
            null != UICamera.lastHit.collider
            )
        {
            //! ゲーム中ステージステートでなければ入力拒否
            return false;
        }

        return true;
    }
}
