/*
 * Runs a character riding a car, float ring or boat through idle, run, jump and stop sub-states.
 * Update checks the mount binding like the ballista does. For FloatRing and Boat a mismatch leaves
 * the player mounted in Stop instead of unmounting. Each frame updatePosition passes this state to
 * the mount together with the latest swipe, which OnSwipe records and updatePosition then clears.
 * The public request methods move between idle and run, StartJump starts a jump timed by the jump
 * clip's length, and UpdateForceMoveDirection passes a steering direction to the mount. OnEnter
 * hooks gestures and disables the rune drive menu. OnExit unhooks them, restores the controller
 * and can launch a rolling move during stage clear.
 */
using UnityEngine;

/// <summary>
/// 乗りもの状態
/// </summary>
public class CharacterStateMountableCar : CharacterState
{

	#region 定数

	//! サブステート
	public enum SubStateID
	{
		/// <summary>
		/// NormalStart and RunStart play the motion for the vehicle type once and then move to
		/// their wait values.
		/// </summary>
		NormalStart,
		NormalWait,
		RunStart,
		RunWait,
		/// <summary>
		/// Jump is timed against JumpTime. Stop makes updatePosition zero the speed instead of
		/// updating the mount, and both request methods leave Stop and Jump unchanged.
		/// </summary>
		Jump,
		Stop,

		Max,
	}

	/// <summary>
	/// 走る状態に遷移するためのスワイプの閾値
	/// </summary>
	const float ShootMagnitude = 50.0F * 50.0F;

	/// <summary>
	/// 射出可能になるまでの時間
	/// </summary>
	const float EnableShootTime = 0.2F;

	#endregion

	#region メンバ変数

	/// <summary>
	/// サブステートの割り当て
	/// </summary>
	private SubStateID sub_state = SubStateID.NormalStart;

	/// <summary>
	/// 乗り物の種類
	/// </summary>
	private MountableCar.MountableObjectType MountedObjectType = MountableCar.MountableObjectType.Car;

	/// <summary>
	/// プレイヤーキャラクター判別用フラグ
	/// </summary>
	private bool isPlayerCharacter = false;

    /// <summary>
    /// Holds only a swipe made since the last updatePosition, because that method resets it to zero
    /// each call.
    /// </summary>
    public Vector2 SwipDirection;

	/// <summary>
	/// Jump状態を気にするのをこのタイマーで行います
	/// </summary>
	private float AnimationTimer;

	/// <summary>
	/// Jumpアニメーションの時間を取得するためのものを保持
	/// </summary>
	private AnimationClip JumpAnimationClip;

	/// <summary>
	/// Jump状態の時間
	/// アニメーションの時間から代入して使います
	/// </summary>
	private float JumpTime = 1.0f;

	#endregion

	#region プロパティ

	/// <summary>
	/// サブステートの割り当て
	/// </summary>
	public SubStateID SubState
	{
		get
		{
			return this.sub_state;
		}
	}

	/// <summary>
	/// マウント物
	/// </summary>
	public MountableCar MountedObject { private set; get; }

	/// <summary>
	/// 引数のタイプと一致しているか返す
	/// </summary>
	/// <param name="checkType">チェックするタイプ</param>
	/// <returns>一致していたらtrue</returns>
	public bool IsMountedObjectType(MountableCar.MountableObjectType checkType)
	{
		return this.MountedObjectType == checkType;
	}

    /// <summary>
    /// ローリング中かどうか
    /// </summary>
    public bool IsCanRolling { get; set; } 

	#endregion

	#region コンストラクタ

	/// <summary>
	/// in_mountTarget must not be null: its carType is read before any check. The sub-state
	/// argument allows starting in any sub-state.
	/// </summary>
	public CharacterStateMountableCar(Character p, MountableCar in_mountTarget, UnityEngine.Quaternion in_rotation, SubStateID in_subState = SubStateID.NormalStart)
        : base(p)
    {
        this.MountedObject = in_mountTarget;
        this.sub_state = in_subState;

        this.MountedObjectType = in_mountTarget.carType;

        Player player = this.owner as Player;
        if (null != player)
        {
            player.transform.rotation = in_rotation;
            player.TargetRotate = in_rotation;

            //! マウントオブジェクトの初期化
            MountedObject.mountPlayer(player, false);
        }
    }

	#endregion

	#region CharacterState Members

	//! ステートIDの割り当て
	public override int GetID()
	{
		return (int)ID.MountedObject;
	}


	public override bool IsThinkingValid()
	{
		return false;
	}


	/// <summary>
	/// No setup is done here; OnEnter zeroes the move speed instead.
	/// </summary>
	public override void Start()
	{
	}


	public override IState Update()
	{
		Player player = this.owner as Player;

		if (null == this.MountedObject)
		{
			this.owner.Idle(false);
			return this;
		}

		//! ネットワークコネクト中、自分以外のmountedObjectステートになっていたら待機
		if (Singleton<CoopManager>.I.IsCoop && this.owner.IsStandalone)
		{
			// In a coop session a standalone owner is unmounted and idles without the ballista's
			// knockback.
			if (null != player)
			{
				this.MountedObject.unmountPlayer(player);
			}

			this.owner.Idle(false);
			return this;
		}

		if (null == player)
		{
			this.owner.Idle(false);
			return this;
		}

		//! 自分が主体で処理している場合のみ、これらのエラー処理を呼ぶ
		if (player.IsStandalone || player.IsOriginal)
		{
			//! Stateが異なる場合
			if (this.MountedObject.LastUpdatePlayer != player)
			{
				//! キノコ・水中・アイスコースタックの場合は、ひっくり返らずに地面にゆっくり落下させる
				if (MountedObjectType == MountableCar.MountableObjectType.FloatRing ||
				    MountedObjectType == MountableCar.MountableObjectType.Boat )
				{
					//! ねじれてもここで横方向の速度を０にしないので、行きたい方向にキノコが行こうとする
					player.MoveSpeed = 0.0F;
					// The player stays mounted: speed is zeroed and the sub-state becomes Stop.
					// Processing continues, so the id check, updatePosition and the switch still
					// run this frame.
					this.sub_state = SubStateID.Stop;
				}
				else
				{
					// Other vehicle types unmount the player and knock it back along -2 times its
					// forward vector, ending this frame's update.
					this.MountedObject.unmountPlayer(player);
					player.DamageKnockBack(-2.0F * player.transform.forward);

					return this;
				}
			}

			//! 操作しているプレイヤと、mountedObjectのひもづけしているプレイヤが合っているか
			if (this.MountedObject.MountedPlayerId != Singleton<StageManager>.I.GetStageObjectId(player))
			{
				//! キノコ・水中・アイスコースタックの場合は、ひっくり返らずに地面にゆっくり落下させる
				if (MountedObjectType == MountableCar.MountableObjectType.FloatRing ||
				    MountedObjectType == MountableCar.MountableObjectType.Boat )
				{
					//! ねじれてもここで横方向の速度を０にしないので、行きたい方向にキノコが行こうとする
					player.MoveSpeed = 0.0F;
					this.sub_state = SubStateID.Stop;
				}
				else
				{
					this.MountedObject.unmountPlayer(player);
					player.DamageKnockBack(-2.0F * player.transform.forward);
					return this;
				}
			}
		}

		// Runs after the checks, so Stop set above already takes effect this frame.
		this.updatePosition();

		switch (this.sub_state)
		{
			case SubStateID.NormalStart:
				// The wait value is set before the motion. A type other than these three plays no
				// motion.
				this.sub_state = SubStateID.NormalWait;

				//! アニメーションの指定
				switch (MountedObject.carType)
				{
					case MountableCar.MountableObjectType.Car:
						player.PlayMotionMountableCarIdle();
						break;
					case MountableCar.MountableObjectType.FloatRing:
						player.PlayMotionMountableFloatRingIdle();
						break;
					case MountableCar.MountableObjectType.Boat:
						player.PlayMotionMountableBoatIdle();
						break;
				}
				break;

			case SubStateID.NormalWait:
				break;


			case SubStateID.RunStart:
				this.sub_state = SubStateID.RunWait;

				//! アニメーションの指定
				switch (MountedObject.carType)
				{
					case MountableCar.MountableObjectType.Car:
						player.PlayMotionMountableCarRun();
						break;
					case MountableCar.MountableObjectType.FloatRing:
						player.PlayMotionMountableFloatRingRun();
						break;
					case MountableCar.MountableObjectType.Boat:
						player.PlayMotionMountableBoatRun();
						break;
				}
				break;

			case SubStateID.RunWait:
				break;

			case SubStateID.Jump:
				{
					// JumpTime is the clip length from StartJump. With a 0.8 s clip, the jump ends
					// on the first frame where the summed frame time exceeds 0.8. Until then the
					// jump motion is requested every frame.
					AnimationTimer += Singleton<TimeManager>.I.DeltaTime3D;
					if (AnimationTimer > JumpTime)
					{
						//! ジャンプ限界時間を超えたらジャンプ終了する
						EndJump();
					}
					else
					{
						switch (MountedObject.carType)
						{
							case MountableCar.MountableObjectType.Boat:
								//! Boatは独自のモーション（ハンドル持ってないので）
								player.PlayMotionMountableBoatJump();
								break;
							default:
								player.PlayMotionMountableObjectJump();
								break;
						}
					}
				}
				break;

			case SubStateID.Stop:
				break;
		}

		return this;
	}

	private void updatePosition()
	{
		if (null != this.MountedObject)
		{
			Player player = this.owner as Player;
			if (null != player)
			{
				// In Stop the mount is not updated, and the speed is held at zero every frame.
				if (this.sub_state == SubStateID.Stop)
				{
					player.MoveSpeed = 0.0F;
				}
				else
				{
					// The mount receives this state, including SwipDirection, before that
					// direction is cleared.
					this.MountedObject.UpdateMountedPlayer(player, this);
				}

                this.SwipDirection = Vector2.zero;
			}

            // Rolling is allowed exactly when the mount is not force-mounted. The value is
            // recomputed on every call that has a mount, even without a Player.
            this.IsCanRolling = !MountedObject.IsForceMount;
		}
	}

	/// <summary>
	/// 待機状態に遷移しようとする（子ステート（走る・ジャンプ）中は遷移しない）
	/// </summary>
	public void requestStartIdle()
	{
		// Only the run sub-states (and Max) fall back to NormalStart; idle, jump and stop are left
		// as they are.
		switch (this.sub_state)
		{
			case SubStateID.NormalStart:
			case SubStateID.NormalWait:
			case SubStateID.Jump:
			case SubStateID.Stop:
				break;
			default:
				this.sub_state = SubStateID.NormalStart;
				break;
		}
	}

	/// <summary>
	/// 走る状態に遷移しようとする
	/// </summary>
	public void requestStartRun()
	{
		// Idle (and Max) move to RunStart; run, jump and stop are left as they are.
		switch (this.sub_state)
		{
			case SubStateID.RunStart:
			case SubStateID.RunWait:
			case SubStateID.Jump:
			case SubStateID.Stop:
				break;

			default:
				this.sub_state = SubStateID.RunStart;
				break;
		}
	}

	public override void OnEnter(IState prev_state)
	{
		// Without a mount nothing is set up and no handlers are added, so OnExit has nothing to
		// remove.
		if (null == this.MountedObject)
		{
			this.owner.Idle(false);
			return;
		}

		//! ActingActionModeを初期化
		this.owner.ActingAction = Character.ActingActionMode.Normal;
		//! 移動速度は全ステートで方向キーを押していなければ値が残ったまま
		this.owner.MoveSpeed = 0.0f;

		UserController controller = this.owner.controller as UserController;
		if (null != controller)
		{
			controller.NormalAttackIndex = 0;
			controller.IsInvokeNextRolling = false;
			controller.ResetCharge(false);
			controller.CanControll = true;
			controller.FixedPosition = true;

			Gesture.onTouchDownE += new Gesture.TouchDownHandler(this.OnTouchDown);
			Gesture.onTouchE += new Gesture.TouchHandler(this.OnTouch);
			Gesture.onTouchUpE += new Gesture.TouchUpHandler(this.OnTouchUp);
            // The swipe handler is added as a method group and removed the same way in OnExit.
            Gesture.onSwipeE += this.OnSwipe;
			this.isPlayerCharacter = true;

			// When the rune drive menu exists, the previous character is returned and the menu is
			// disabled. OnExit calls the matching completion methods when leaving the vehicle.
			if (Singleton<InGameManager>.IsValid())
			{
				var player = this.owner as Player;
				if (player && Singleton<InGameManager>.I.InGameUI != null && Singleton<InGameManager>.I.InGameUI.RuneDriveMenu != null)
				{
					//! 前のキャラクターを戻す処理
					if (player.RuneDriveController != null)
					{
						player.RuneDriveController.OnBeforeCharaChangeReturn();
					}

					Singleton<InGameManager>.I.InGameUI.RuneDriveMenu.SetEnable(false);
				}
			}
		
		}
	}


	public override void OnExit(IState next_state)
	{
		if (this.isPlayerCharacter)
		{
			Gesture.onTouchDownE -= new Gesture.TouchDownHandler(this.OnTouchDown);
			Gesture.onTouchE -= new Gesture.TouchHandler(this.OnTouch);
			Gesture.onTouchUpE -= new Gesture.TouchUpHandler(this.OnTouchUp);
            Gesture.onSwipeE -= this.OnSwipe;
			if (Singleton<StageManager>.I.mainCamera != null)
			{
				Singleton<StageManager>.I.mainCamera.TargetCharacter = this.owner;
			}
		}

		if (this.owner.myTransform == null ||
			!Singleton<CharacterManager>.IsValid() ||
			Singleton<CharacterManager>.I.FriendRoot == null)
		{
			return;
		}

		{
			// These settings are restored only when the next state is not another vehicle state.
			if ((next_state is CharacterStateMountableCar) == false)
			{
				this.owner.IsTargetable = true;
				UserController controller = this.owner.controller as UserController;
				if (controller != null)
				{
					controller.enabled = true;
					controller.CanControll = false;
					controller.FixedPosition = false;

					//! ステージクリア中は、少し時間発動時間が伸びます（スワイプ時間に）で、加速させておきます
					if (Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateStageClear)
					{
						// During stage clear the character leaves rolling. Its move coefficient is
						// halved, the stick direction is turned 45 degrees about the vertical axis
						// from its facing, and it moves uniformly at 8.
						this.IsCanRolling = true;
						this.owner.MoveSpeedCoefficient = 0.5f;
						controller.SetStickDirectionOnSwiping(Quaternion.Euler(0, 45, 0) * this.owner.transform.forward);
						controller.TryToRolling();
						this.owner.SetMoveUniformlyByDirectCall(8.0f);
					}
				}

				if (Singleton<InGameManager>.IsValid())
				{
					var player = this.owner as Player;
					if (player != null && Singleton<InGameManager>.I.InGameUI != null && Singleton<InGameManager>.I.InGameUI.RuneDriveMenu != null)
					{
						if (player.RuneDriveController != null)
						{
							player.RuneDriveController.OnCompleteCharaChangeApper();
						}
						Singleton<InGameManager>.I.InGameUI.RuneDriveMenu.OnChangeCharcter(player.RuneDriveController);
					}
				}
			}

		}

		// The player is unmounted only when not chaining into another vehicle state.
		if ((next_state is CharacterStateMountableCar) == false && this.MountedObject != null)
		{
			Player player = this.owner as Player;
			if (null != player)
			{
				this.MountedObject.unmountPlayer(player);
			}
		}

		//! ジャンプ中だったら元の状態に戻す
		this.EndJump();

		// EndJump above and StopSE both need the mount, so they come before the reference is
		// cleared. EndJump calls the mount's EndJump even when no jump was active.
		if (this.MountedObject != null)
		{
			this.MountedObject.StopSE();
		}

		this.MountedObject = null;
	}

	public void OnTouchDown(UnityEngine.Vector2 pos)
	{
	}


	public void OnTouch(UnityEngine.Vector2 pos)
	{
	}


	public void OnTouchUp( UnityEngine.Vector2 pos )
	{
		// Touch release only notifies the virtual stick; movement comes from the mount update and
		// the request methods.
		Singleton<InGameManager>.I.virtualStick.OnTouchUpArrowAction();
	}

    private void OnSwipe(SwipeInfo si)
    {
        // Stored until the next updatePosition reads and clears it.
        this.SwipDirection = si.direction;
    }

    //! 有効な入力ならtrue
    bool isValidInput()
    {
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

	/// <summary>
	/// ジャンプを開始する
	/// ジャンプ中と乗り物がなかったら処理しません
	/// </summary>
	public void StartJump()
	{
		//! ジャンプ中だったためここで処理終了
		if (this.sub_state == SubStateID.Jump)
		{
			// A running jump is not restarted, so its timer keeps counting.
			return;
		}

		//! 乗り物の設定を行います
		if (this.MountedObject == null)
		{
			return;
		}

		//! アニメーションの時間を取ることができない
		Player player = this.owner as Player;
		if (player == null)
		{
			return;
		}
		//! アニメーションのクリップからアニメーションの時間を取得するだけですが
		//! キャラのモデル情報が保存されないと取ることができないため
		//! 処理中の情報から取得されて保持します
		if (this.JumpAnimationClip == null)
		{
			// The clip is loaded once per state instance. JumpTime is read from its length on
			// every jump.
			this.JumpAnimationClip = MountedObject.LoadJumpMotion(player);
		}

		//! 全てが満たされていたら、ジャンプ時間を設定してジャンプ開始
		JumpTime = this.JumpAnimationClip.length;

		//! ジャンプを開始する前に初期化する
		AnimationTimer = 0.0f;
		// The timer and the sub-state are set before the mount is told to jump.
		this.sub_state = SubStateID.Jump;
		this.MountedObject.StartJump();
	}

	/// <summary>
	/// ジャンプを終了させます
	/// 乗り物が無かったら処理しません
	/// </summary>
	private void EndJump()
	{
		//! 基本的になかったら処理を飛ばす
		if (this.MountedObject == null)
		{
			return;
		}

		//! ジャンプ状態を戻す処理
		this.sub_state = SubStateID.NormalStart;
		// Always returns to NormalStart, which replays the idle motion for the vehicle type on the
		// next Update.
		this.MountedObject.EndJump();
	}

	/// <summary>
	/// 引数に渡したい方向で、乗り物をコントロールしたい時に使用します
	/// </summary>
	/// <param name="dir">向かせたい方向</param>
	/// <param name="magnitude">移動させる位置</param>
	public void UpdateForceMoveDirection(Vector3 dir, float magnitude)
	{
		if (this.MountedObject == null)
		{
			return;
		}

		// Does nothing without a mount; otherwise the direction and magnitude go straight to the
		// mount.
		this.MountedObject.UpdateForceMoveDirection(dir, magnitude);
	}

	#endregion
}
