/*
 * A floating-ring ride built on MountableCar. Each frame, while the player is in the
 * OnMountableCar state, it damps last frame's forward and side speeds, adds acceleration from
 * touch, then adds gravity and a constant push along forceMoveDirection, and writes the result to
 * the player's move direction and speed. Steering blends stick x input with a pull toward last
 * frame's velocity, and it can be cut to zero once the ring faces too far from the push direction.
 * Settings arrive as key/number pairs, each divided by 100. Start records the initial facing and
 * starts the looping SE and the touch subscription, and OnDestroy stops both.
 */
using UnityEngine;
using System.Collections.Generic;
using Message;

/// <summary>
/// The floating ring.
/// </summary>
public class MountableFloatRing : MountableCar 
{
//for SE
	private const string SE_SET_NAME = "floating";
	protected const string SE_NAME_ACC_ON = "dl_car_acc_on_";
	protected const string SE_NAME_ACC_HI = "dl_car_acc_hi_";
	protected const string SE_NAME_SLIDE  = "dl_car_slide_on_";
	protected const string SE_NAME_JUMP   = "dl_car_jump_";

//
	private const float FORCE_MOVE_MAGNITUDE_DEFAULT = 1.2f;
	/// <summary>
	/// Set once in Start to the base forward, with y kept; when camera course following is on,
	/// updateCamera measures the push direction's angle against it.
	/// </summary>
	private Vector3 defaultDir = new Vector3();	//カメラから見てどっち方向にフワフワに乗ったのか.
	/// <summary>
	/// Push added to the velocity every frame, scaled by forceMoveMagnitude and DeltaTime3D; Start
	/// sets it to base forward with y cleared, and UpdateForceMoveDirection replaces it.
	/// </summary>
	private Vector3 forceMoveDirection = new Vector3();	//現実に存在するフワフワ移動.
	private float forceMoveMagnitude = FORCE_MOVE_MAGNITUDE_DEFAULT;
	/// <summary>
	/// -1 means no cap; updateMountedPlayerBehindView applies the cap only when it is above 1.0, so
	/// an mV value of 100 or less has no effect.
	/// </summary>
	private float maxV = -1f;	//この速度は超えない.

	/// <summary>
	/// Degrees; CalcRotateSteering applies this limit only when it is above 1.0.
	/// </summary>
	private float maxAngle = -1.0f;	//変な方向へ曲がりすぎない.
	private bool cameraFollowCource = false;
	/// <summary>
	/// Velocity parts stored by CalcVelocity and fed back, damped, on the next frame; the sV key
	/// can seed the forward part.
	/// </summary>
	private Vector3 lastSpeedForward;
	private Vector3 lastSpeedSide;
	/// <summary>
	/// Passed to the camera only when positive.
	/// </summary>
	private float camRotateTime = -1f;
	protected float CamEndFovY = 60f;

	//-------------------------------------------------------------------
	/// <summary>type:dl_car の SEパスを取得する.</summary>
	public static List<string> GetPreLoadSEPaths()
	{
		// Names are built as prefix + SE_SET_NAME, the same combinations the instance plays once
		// Awake has copied these constants into the car SE fields.
		List<string> list = new List<string>();
		list.Add( AssetModel.Sound.GetAssetPath(SE_NAME_ACC_ON + SE_SET_NAME));
		list.Add( AssetModel.Sound.GetAssetPath(SE_NAME_ACC_HI + SE_SET_NAME));
		list.Add( AssetModel.Sound.GetAssetPath(SE_NAME_SLIDE+ SE_SET_NAME));
		list.Add( AssetModel.Sound.GetAssetPath(SE_NAME_JUMP + SE_SET_NAME));

		return list;
	}

	//-------------------------------------------------------------------
	protected override void ParseKeyNumValPair(string key, int num)
	{
		// Each key here stores num / 100; for example, fV 150 gives a push magnitude of 1.5.
		// Unknown keys go to the base parser.
		switch(key)
		{
		case "fV":
			forceMoveMagnitude = num * 0.01f;
			break;
		case "mV":
			maxV = num * 0.01f;	//制限あり.
			break;
		case "folcam":
			// Only the value 1 turns following on; any other number turns it off.
			cameraFollowCource = (num==1)?true:false;
			break;
		case "mAgl":
			maxAngle = num * 0.01f;	//制限あり.
			break;
		case "cRT":
			camRotateTime = num * 0.01f;	//制限あり.
			break;
		case "sV":
			// Uses the transform's forward at parse time, so the starting speed points wherever
			// the object faces when the data is read.
			lastSpeedForward = myTransform.forward * num * 0.01f;
			break;
		case "cFY":
			CamEndFovY= num * 0.01f;
			break;
		case "cD":
			CamD = num * 0.01f;
			break;
		case "cV":
			CamV = num * 0.01f;
			break;
		case "cPY":
			CamPosOfsY = num * 0.01f;
			break;
		default:
			base.ParseKeyNumValPair(key, num);
			break;
		}
	}

	//----------------------------------------------------
    // -> Outside:ObjDataLoader.SetupMountableData()
	// -> Outside:GimmickParam.InitData()

	//----------------------------------------------------
	override protected void Awake()
	{
		base.Awake();

		this.carType = MountableObjectType.FloatRing;

		//SE関係.
		carSeSetName = SE_SET_NAME;
		carSeNameAccOn = SE_NAME_ACC_ON;
		carSeNameAccHi = SE_NAME_ACC_HI;
		carSeNameSlide = SE_NAME_SLIDE;
		carSeNameJump = SE_NAME_JUMP;
	}

	//----------------------------------------------------
	protected override void Start () 
	{
		base.Start();
		
		// Vector3 is a struct, so clearing y below changes only forceMoveDirection; defaultDir
		// keeps the full forward.
		forceMoveDirection = defaultDir = this.baseTransform.forward;
		forceMoveDirection.y = 0.0f;

		// Subscribes the touch handler and starts the loop SE; OnDestroy undoes both through
		// StopSE.
		StartSE();
	}

    //=========================================================
	protected override void UpdateTimer()
	{
		// Replaces the base timer update; only the accelerating-SE delay counts down, and it stops
		// once it drops below zero.
		if(this.timerAcceleratingSeInterval>=0.0f){
			//加速音が鳴る間隔のディレイタイマー.
			this.timerAcceleratingSeInterval -= Singleton<TimeManager>.I.DeltaTime3D;
		}
	}

	/// <summary>
	/// OnMountableCarState から呼ばれる.
	/// </summary>
	protected override void updateMountedPlayerBehindView(Player player, CharacterStateMountableCar chrState)
	{
		if(player == null || chrState == null){
			return;
		}
		if(player.StateContext == null || player.StateContext.CurrentState == null)
		{
			return;
		}
		
		// カーステート中のみ、処理し続ける.
		Character.StateID chrStateID = (Character.StateID)player.StateContext.CurrentState.GetID();
		if( chrStateID != Character.StateID.OnMountableCar )
		{
			return;
		}

		// Last frame's combined velocity, read before the speeds are recomputed;
		// CalcRotateSteering turns the ring toward it.
		Vector3 vBase = this.lastSpeedSide + this.lastSpeedForward;
		// 前進速度 左右移動速度.
		{
			float accBuf = 0.0f;
			float breakBuf = 0.0f;

			// タッチパッドが押されているか
			if( Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateStageClear)
			{
				breakBuf = carBrkStageClear;
				
				// ステージ終了直後のカーSE切替
				isAccelerating = false;
			}
			else
			{
				// Touch plus a valid accel gives full acceleration and no brake; otherwise
				// carBrkOFF brakes. On stage clear, carBrkStageClear brakes and there is no
				// acceleration.
				if( Singleton<InGameManager>.I.virtualStick.IsDuringTouch && IsValidAccel())
				{
					accBuf = 1.0f;
					isAccelerating = true;
				}
				else
				{
					breakBuf = carBrkOFF;
					isAccelerating = false;
				}
				if(Singleton<InGameManager>.I.virtualStick.IsDuringTouch
				&& Singleton<InGameManager>.I.IsRacing
					&& Singleton<InGameManager>.I.RacingStartSignalWait
				){
					// Touching while racing and waiting for the start signal sets isWheelspin,
					// which feeds the animator's isAction flag below.
					isWheelspin = true;
				}
			}
			
			// 抵抗計算
			float forwardSpeedBuf = 0; 
			float sideSpeedBuf = 0;
			
			// The brake removes a fraction of the speed: with breakBuf 0.1, a forward speed of 10
			// becomes 9. Side speed loses carDynamicFriction each frame.
			forwardSpeedBuf = this.lastSpeedForward.magnitude * (1.0f - breakBuf);
			sideSpeedBuf = this.lastSpeedSide.magnitude * (1.0f - carDynamicFriction);
			
			// ある程度低速になったら、静止摩擦を再現
			if(Mathf.Abs(sideSpeedBuf) < carStaticFrictionMaxSpd)
			{
				// Below carStaticFrictionMaxSpd, side speed is damped a second time, so slow
				// sideways drift dies out quickly.
				sideSpeedBuf *= (1.0f - carStaticFriction);
			}
           	
			// プレイヤーの速度に代入
			this.speed = CalcVelocity( CalcForwardSpeed(player, forwardSpeedBuf, accBuf), CalcSideSpeed(sideSpeedBuf), accBuf );
			
            // Speed includes Physics.gravity from CalcVelocity, so the maxV cap applies to the
            // whole vector, downward part included, before getSpeedRate scales it.
            player.MoveDirection = speed.normalized;
            player.MoveSpeed = speed.magnitude;
			if(maxV>1.0f){
				if(player.MoveSpeed>maxV){
					player.MoveSpeed = maxV;
				}
			}
            player.MoveSpeed *= this.getSpeedRate(player);

			// Passes 0 as the rate; the result is added to the base's yaw as Euler degrees.
			float rotateSteering = CalcRotateSteering( vBase, 0.0f );
			// 角度を読み込み、移動させる(Y軸だけ回転して、X軸は傾けない)
			player.TargetRotate= Quaternion.Euler( player.TargetRotate.eulerAngles.x, this.baseTransform.eulerAngles.y + rotateSteering, player.TargetRotate.eulerAngles.z );
			// Sets the transform directly as well as TargetRotate, and the base copies it, so next
			// frame's forward already includes this turn.
			player.transform.rotation = Quaternion.Euler(player.transform.eulerAngles.x, this.baseTransform.eulerAngles.y + rotateSteering, player.transform.eulerAngles.z);//即時性が欲しい時.
			this.baseTransform.rotation = player.transform.rotation;

			lastUpdatePlayer = player;
			
			if( null != animator)
			{
				animator.SetBool("isAction", this.isAccelerating || this.isWheelspin );			
			}

			// プレイヤーのエフェクト更新.
			this.UpdateEffectDrive();
			this.updateEffectDrift();
			this.updateBonusAction();
			
		}
	}

	//指定の速度を作成して返す.
	override protected Vector3 CalcForwardSpeed(Player player, float v0f, float acc)
	{
		// With no valid accel or input, speed stays at the damped value; otherwise it moves a
		// carAcc fraction toward carSpd*acc. For example, v0 4, carSpd 10 and carAcc 0.1 give 4.6.
		this.spdForward = v0f;
		if( IsValidAccel() && acc > 0 )
		{
			this.spdForward = v0f + (this.carSpd * acc - v0f) * this.carAcc;
		}
		
		return this.baseTransform.transform.forward * this.spdForward;
	}

	//----------------------------------------------------
	override protected float CalcRotateSteering( Vector3 v0, float v0sRate )
	{
		float ilpX = 0.0f; // 移動量
		// Without touch the whole steering result is scaled to a tenth, so only the pull toward
		// the previous velocity acts, weakly.
		float ilpZ = 0.1f; // (前に何かベクトルがあれば)STICKと同じ入力状態になる.
		
		// タッチパッドが押されていれば移動量計算
		if( Singleton<InGameManager>.I.virtualStick.IsDuringTouch )
		{
			// Stick x is normalised, clamped to ±1, then eased by 1-cos(x*π/2) with its sign: an
			// input of 0.5 gives about 0.29 before carRot.
			ilpX = Singleton<InGameManager>.I.virtualStick.StickDirection.x * stickMaxRadiusInv;	//スティック半径88px.
			ilpZ = 1.0f;	//スティック入力あり.
		}
		
		// カーブ中は、左右移動入力が最大値に張り付くため、この辺で押さえる。
		ilpX = Mathf.Clamp(ilpX, -1.0f, 1.0f);

		// x軸の入力をsin波へ.
		float valForX = (1.0f - Mathf.Cos(ilpX * 3.14159265f * 0.5f)) * ((ilpX > 0)?1:-1);
		// X方向への数値にする.
		valForX *= this.carRot;

		// 強制方向入力.
		if (v0.sqrMagnitude > 1e-5f) // ターゲットベクトルがゼロになるとLookRotation実行時に警告が出るパターンがあるらしいので
		{
			// 角度差を求める.
			float angle = 0.0174532924f * Vector3.Angle(this.baseTransform.transform.forward, v0.normalized);
			// The angle is in radians and the sign of cross.y picks the side, so a previous
			// velocity 30° off adds about ±0.52*carRotForward.
			Vector3 cross = Vector3.Cross(this.baseTransform.transform.forward, v0.normalized);

            float valForV0 = angle * ((cross.y > 0) ? 1 : -1);

            valForX += valForV0 * carRotForward;
        }

		//ティックタイムを考慮.
		valForX *= Singleton<TimeManager>.I.DeltaTime3D * ilpZ;

		// Signed flat angle from facing to push direction; if it is beyond maxAngle and this steer
		// would widen it, there is no turn. For example, maxAngle 45 with agl 50 and valForX
		// negative returns 0.
		if(maxAngle>1.0f){
			//角度制限をつける場合.

			Vector3 fromTargetDir = this.baseTransform.forward;
			Vector3 toTargetDir = forceMoveDirection.normalized;
			fromTargetDir.y = 0.0f;
			toTargetDir.y = 0.0f;
			float agl = Vector3.Angle(fromTargetDir, toTargetDir );
			if(Vector3.Cross(fromTargetDir, toTargetDir).y<0.0f){
				agl = -agl;
			}
			if( (agl > maxAngle && valForX < 0)
			||	(agl < -maxAngle && valForX > 0)
			){
				//曲がらなくする.
				return 0.0f;
			}
		}

		return valForX;
	}

	//
	override protected Vector3 CalcVelocity( Vector3 vForward, Vector3 vSide, float acc )
	{
		// ステージスタート中
		if(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateStageIn)
		{
			// Returns before storing, so lastSpeedForward and lastSpeedSide keep their earlier
			// values during stage start.
			return Vector3.zero;
		}
		
        // 速度ベクトルの計算.
        lastSpeedForward = vForward;
		lastSpeedSide = vSide;
		
		// Only the push term is scaled by DeltaTime3D; forward, side and gravity are added
		// unscaled.
		Vector3 vel = vForward + vSide + Physics.gravity + forceMoveDirection * forceMoveMagnitude * Singleton<TimeManager>.I.DeltaTime3D;
		
		return vel;
	}

	//----------------------------------------------------
	// プレイヤーのエフェクト更新（ドライブ）.
	override protected void UpdateEffectDrive()
	{
		// Both the driving and idle effect updates run on every call.
		UpdateEffectDriveOnDrive();
		UpdateEffectDriveOnIdle();
	}


	//----------------------------------------------------
	// プレイヤーのエフェクト更新（ドリフト/アイテム消滅タイマー）.
	override protected void updateEffectDrift()
	{
		//bonus用に置いておく.
		return;
	}

	//----------------------------------------------------
	// エフェクト更新（ドライブ）.
	override protected void updateBonusAction()
	{
		//bonus用に置いておく.
		return;
	}

	//SE再生.
	override protected void PlayAccOnSE()
	{
	}

	//SE再生.
	override protected void PlaySE(string seName)
	{
		// Plays a one-shot split SE rather than the base playback.
		Singleton<SoundManager>.I.PlaySplitSE( seName );
	}
	
	/// <summary>
	/// 移動力へ　追加　効力を与える.
	/// </summary>
	public override void UpdateForceMoveDirection(Vector3 dir, float magnitude)
	{
		forceMoveDirection = dir;
		// A magnitude of zero or less falls back to the 1.2 default, not to the fV value.
		forceMoveMagnitude = (magnitude>0.0f)?magnitude:FORCE_MOVE_MAGNITUDE_DEFAULT;
	}


	//----------------------------------------------------
	override public void StartJump()
	{
		// The jump SE plays after the base jump starts.
		base.StartJump();

		// SE再生.
		this.PlaySE( carSeNameJump + carSeSetName );
	}

//----------------------------------------------------
//SE
	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Removes the touch subscription so the handler is not called on a destroyed object.
		StopSE();
	}

	//**********MountableFloatingObjectScript.
	//SE開始状態にする.
	public override void StartSE()
	{
		// Each call adds one subscription, and one StopSE call removes it.
		Gesture.onTouchDownE += this.OnTouchDown;

		// ループで再生.
		if( Singleton<SoundManager>.IsValid() ) {
			// The looping SE is skipped when no SoundManager exists.
			Singleton<SoundManager>.I.PlayLoopSplitSE( carSeNameAccOn + carSeSetName );
		}
	}

	//**********MountableFloatingObjectScript.
	//SE終了状態にする.
	public override void StopSE()
	{
		Gesture.onTouchDownE -= this.OnTouchDown;

		// ループで停止.
		if( Singleton<SoundManager>.IsValid() ) {
			Singleton<SoundManager>.I.StopLoopSplitSE( carSeNameAccOn + carSeSetName );
		}
	}
	

	//*************SE
	private void OnTouchDown(Vector2 pos)
	{
		// The high-acceleration SE plays on a touch only when the managers exist, the game is not
		// paused and the stage is playing.
		if(Singleton<InGameManager>.IsValid() == true
		  && Singleton<InGameManager>.I.IsDuringPause == false
		  && Singleton<StageManager>.IsValid() == true
		  && Singleton<StageManager>.I.StateContext != null)
		{
			if(isStagePlaying){
				PlaySE( carSeNameAccHi + carSeSetName );
			}
		}
	}
	//***********Camera
	protected override void updateCamera()
	{
		if(this.fieldCamera != null && isStagePlaying){
			// Above carSpd*carParamHiSpdRate, FOV eases toward 1.5×CamEndFovY (60 becomes 90);
			// below it, FOV eases back, at a rate of 4×DeltaTime3D.
			if(spdForward>carSpd*carParamHiSpdRate){
				this.fieldCamera.endFovY = Mathf.Lerp(this.fieldCamera.endFovY, CamEndFovY * 1.5f,4 * Singleton<TimeManager>.I.DeltaTime3D);
			}else{
				this.fieldCamera.endFovY = Mathf.Lerp(this.fieldCamera.endFovY, CamEndFovY,4 * Singleton<TimeManager>.I.DeltaTime3D);
			}
			this.fieldCamera.fovYLerpTime = 1f * Singleton<TimeManager>.I.DeltaTime3D;
			
			// One value sets both the target distance and the minimum distance.
			this.fieldCamera.endPolar.d = this.fieldCamera.minDistance = CamD;
			this.fieldCamera.endPolar.v = CamV;
			
			if(camRotateTime>0.0f){
				this.fieldCamera.rotateHLeapTime = camRotateTime;
			}
            if (cameraFollowCource)
            {
                // A signed angle of the push relative to the starting facing: if the push turns
                // 30° from it, h becomes -120.
                float  _angle = Vector3.Angle(defaultDir, forceMoveDirection);
                Vector3 cross = Vector3.Cross(defaultDir, forceMoveDirection);
                if(cross.y<0){
                	_angle = -_angle;
                } 
                this.fieldCamera.endPolar.h = -(_angle + 90f);
            }else{
                //立ち位置の更新.
                this.fieldCamera.endPolar.h = -(this.baseTransform.eulerAngles.y + 90.0f);
			}
			this.fieldCamera.lookOffset = new Vector3(0, CamPosOfsY, 0);
		}
	}

	/// <summary>
	/// Runs while forward speed is above 1% of carSpd and the stage is playing; otherwise idles.
	/// </summary>
	protected override void UpdatePlayerStatus(CharacterStateMountableCar chrState)
	{
		// 車の移動力で切り替える
		if(spdForward > this.carSpd * 0.01f && isStagePlaying) {
			chrState.requestStartRun();
		} else {
			chrState.requestStartIdle();
		}
	}
}
