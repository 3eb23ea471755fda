/*
 * Drives the area-walk camera on FieldCamera's polar orbit (distance, vertical and horizontal
 * angle) around a look position. Touch handlers registered in OnEnable switch moveMode between
 * Idle, a one-finger horizontal move and a two-finger zoom. SetupWalkMode loads camera tuning into
 * shared static fields and passes it to base.Init. Horizontal rotation is clamped to the walk
 * range both after the base rotation and in SetRotateH. LateUpdate either holds still, places the
 * camera directly from the polar, or defers to the base update, while Update mirrors the transform
 * onto an optional render-texture camera object.
 */
using UnityEngine;

public class AreaWalkCamera : FieldCamera
{
	public enum ControlMode
	{
		Walk,				// 歩行
		BuildingLook,		// 施設をみている

		Max
	}

	public enum MoveMode
	{
		Idle,				// 操作なし
		MoveHorizontal,		// 水平移動
		ZoomInOut,			// ズーム操作

		Walking,			// 歩行中

		Max
	}

	//	-----------------------------------------
	//	public properties
	//	-----------------------------------------
	public ControlMode controlMode;
	public MoveMode moveMode;
	
	/// <summary>
	/// Holds the screen point of the previous swipe step. OnSwiping passes it to MoveAtDrag
	/// together with the new end point, then replaces it.
	/// </summary>
	public Vector2 keepPosition = Vector2.zero;
	/// <summary>
	/// Index of the swipe being tracked, where -1 means none. The first event of a new swipe
	/// therefore only records its index and moves nothing.
	/// </summary>
	public int swipeIndex = -1;

	//	-----------------------------------------
	//	private
	//	-----------------------------------------
	private GameObject targetObj;
	private GameObject objCameraRT;

	//	-----------------------------------------
	//	static
	//	-----------------------------------------
	// カメラFoV
	public static float startFoV = 90f;
	/// <summary>
	/// These are static, so values written by SetupWalkMode are shared by every instance and
	/// persist into later setups. startFoV is applied at once, and defaultFoV becomes the easing
	/// target.
	/// </summary>
	public static float defaultFoV = 70;

	// 距離
	public static float defaultDistance = 5f;
	// 距離処理
	public static float s_minDistance = 3.0f;
	/// <summary>
	/// Bounds used by SetDistance and passed to base.Init. With the defaults, a requested distance
	/// of 12 becomes 10 and a distance of 2 becomes 3.
	/// </summary>
	public static float s_maxDistance = 10.0f;

	// 回転角度
	public static float defaultRotationV = 90f;
	public static float defaultRotationH = -90f;

	// 歩行用回転角度の相対値
	public static float minWalkRotationH = -95;
	/// <summary>
	/// Clamp range for the horizontal angle in walk mode. By default this is a band 5 degrees
	/// either side of defaultRotationH (-90).
	/// </summary>
	public static float maxWalkRotationH = -85;

	// オフセット高
	public static Vector3 defaultOffset = new Vector3(0f, 1.1f, 0f);

	//	-----------------------------------------
	//	protected
	//	-----------------------------------------
	Polar editPolar = new Polar();
	Vector2 keepSwipeVec = new Vector2();
	/// <summary>
	/// Look-at point that Apply copies into lookPositionEnd. It is refreshed from targetObj in
	/// Update and from the target character in GetPolarCenterPos.
	/// </summary>
	Vector3 dragEndPos = Vector3.zero;
	
	//	-----------------------------------------
	//	public functions
	//	-----------------------------------------
	public Polar EditPolar
	{
		get { return editPolar; }
		set { editPolar = value; }
	}

	public bool IsEnableWalk { get; set; }
	public bool IsEnableMove { get; set; }
	public bool IsEnableZoom { get; set; }
	public bool IsEnableComplete { get; set; }
	public bool IsWaitCamera { get; set; }

	public Vector3 DragEndPos
	{
		get { return dragEndPos; }
		set { dragEndPos = value; }
	}

	public bool IsPolarDirect { get; set; }

	//	-----------------------------------------
	//	unity functions
	//	-----------------------------------------
	public void Awake()
	{
		this.IsPolarDirect		= false;

		this.IsEnableMove		= true;
		this.IsEnableZoom		= true;
		this.IsEnableWalk		= false;
		this.IsWaitCamera		= false;
	}
	void Start()
	{
		this.SetDefault();
	}
	void Update()
	{
		if (null != this.targetObj)
		{
			this.dragEndPos = this.targetObj.transform.position;
		}
		if (null != this.objCameraRT)
		{
			// Copies local values, so the render-texture camera only matches this camera in world
			// space when both share the same parent.
			this.objCameraRT.transform.localPosition = this.transform.localPosition;
			this.objCameraRT.transform.localRotation = this.transform.localRotation;
			this.objCameraRT.transform.localScale = this.transform.localScale;
		}
	}
	
	public void SetObjCameraRT(GameObject in_objCameraRT)
	{
		this.objCameraRT = in_objCameraRT;
	}

	//----------------------------------------------------
	/// <summary>
	/// 典型パラメータをセットする.
	/// </summary>
	//----------------------------------------------------
	public void SetDefault()
	{
		// Jumps straight to the start FoV. It then builds endPolar from the static defaults and
		// gives editPolar a Clone of it instead of the same reference.
		this.endFovY	= startFoV;
		ApplyFovY();

		this.endPolar	= new Polar(defaultDistance, defaultRotationV, defaultRotationH);
		this.editPolar	= (Polar)this.endPolar.Clone();
	}
	
	protected override void LateUpdate()
	{
		// While waiting, the camera holds its pose completely and even the base update is skipped.
		if (this.IsWaitCamera)
		{
			return;
		}
		
		if(this.IsPolarDirect==true)
		{
			// Direct mode publishes the current distance to CameraManager. It then places the
			// camera at the polar offset from lookPosition without easing and aims it at
			// lookPosition, skipping the look rotation when the offset is zero.
			Singleton<CameraManager>.I.CameraDist = this.GetCurrentModePolar().d;
			transform.position = lookPosition + GetPolarPos();
			Vector3 dv = this.lookPosition - this.transform.position;
			if (dv.sqrMagnitude > 0)
			{
				transform.rotation = Util.LookRotation(dv);
			}
			
			// Only the field of view still eases toward endFovY. The projection is reset before
			// obliqueness is applied again, so obliqueness is always applied to a fresh
			// projection.
			camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, this.endFovY, this.fovYLerpTime);
			camera.ResetProjectionMatrix();
			SetObliqueness(camera, obliqueness.x, obliqueness.y);
		}
		else
		{
			base.LateUpdate();
		}
	}
	//----------------------------------------------------
	/// <summary>
	/// イベント登録.
	/// </summary>
	//----------------------------------------------------
	protected override void OnEnable()
	{
		base.OnEnable();
		// Both the swiping and the swipe-end events go to OnSwiping, so the final swipe point is
		// applied too. OnDisable must remove exactly these handlers.
		Gesture.onTouchE		+= this.OnTouch;
		Gesture.onTouchDownE	+= this.OnTouchDown;
		Gesture.onTouchUpE		+= this.OnTouchUp;
		Gesture.onSwipingE		+= this.OnSwiping;
		Gesture.onSwipeEndE		+= this.OnSwiping;
	}
	//----------------------------------------------------
	/// <summary>
	/// イベント削除.
	/// </summary>
	//----------------------------------------------------
	protected override void OnDisable()
	{
		base.OnDisable();

		Gesture.onTouchE		-= this.OnTouch;
		Gesture.onTouchDownE	-= this.OnTouchDown;
		Gesture.onTouchUpE		-= this.OnTouchUp;
		Gesture.onSwipingE		-= this.OnSwiping;
		Gesture.onSwipeEndE		-= this.OnSwiping;
	}
	//----------------------------------------------------
	/// <summary>
	/// タッチダウン
	/// </summary>
	//----------------------------------------------------
	private void OnTouch(Vector2 pos)
	{
		// Handles a change in finger count during a gesture. Dropping from zoom to one finger
		// restarts the horizontal move from the current point, and adding a second finger turns a
		// move into a zoom.
		if(this.moveMode==MoveMode.ZoomInOut)
		{
			if(Input.touchCount==1)
			{
				this.keepPosition	= pos;
				this.moveMode		= MoveMode.MoveHorizontal;
				this.swipeIndex		= -1;
			}
		}
		else if(this.moveMode==MoveMode.MoveHorizontal)
		{
			if(Input.touchCount==2)
			{
				this.moveMode		= MoveMode.ZoomInOut;
			}
		}
	}

	//----------------------------------------------------
	/// <summary>
	/// タッチ終了
	/// </summary>
	//----------------------------------------------------
	private void OnTouchUp(Vector2 pos)
	{
		// すべての指が離れたらMoveMode.Idle
		if(Input.touchCount==0)
		{
			this.moveMode		= MoveMode.Idle;
		}
	}

	//----------------------------------------------------
	/// <summary>
	/// タッチ開始
	/// </summary>
	//----------------------------------------------------
	private void OnTouchDown(Vector2 pos)
	{
		// The first finger starts a horizontal move from its point, and any further finger
		// switches to zoom.
		if(Input.touchCount==1)
		{
			this.keepPosition	= pos;
			this.moveMode		= MoveMode.MoveHorizontal;
			this.swipeIndex		= -1;
		}
		else if(Input.touchCount>1)
		{
			this.moveMode		= MoveMode.ZoomInOut;
			this.keepSwipeVec	= pos;
		}
	}
	//----------------------------------------------------
	/// <summary>
	/// スワイプイベント
	/// </summary>
	//----------------------------------------------------
	public void OnSwiping(SwipeInfo sw)
	{
		// 上下左右の移動は無効
		if(this.moveMode!=MoveMode.MoveHorizontal)
		{
			return;
		}

		// The first event with a new index only records that index. For example, three events with
		// the same new index move the camera twice, starting from the touch-down point.
		if(this.swipeIndex!=sw.index)
		{
			this.swipeIndex		= sw.index;
			return;
		}

		this.MoveAtDrag(this.keepPosition, sw.endPoint);
		this.keepPosition	= sw.endPoint;
	}
	//----------------------------------------------------
	/// <summary>
	/// ドラッグイベント（使用していない）
	/// </summary>
	//----------------------------------------------------
	public void OnDragging(DragInfo dg)
	{
		if(dg.index==0)
		{
			this.MoveAtDrag(dg.pos, dg.pos + dg.delta);
		}
	}
	//----------------------------------------------------
	/// <summary>
	/// ピンチイベント
	/// </summary>
	//----------------------------------------------------
	protected override void OnPinch(PinchInfo pi)
	{
		// In walk mode the pinch uses the base handling. Otherwise it goes to this class's zoom,
		// which returns at once while IsEnableZoom is false.
		if (this.IsEnableWalk)
		{
			base.OnPinch(pi);
		}
		else
		{
			this.ZoomInOut(pi.magnitude);
		}
	}
	//----------------------------------------------------
	/// <summary>
	/// 回転タイプを取得
	/// </summary>
	//----------------------------------------------------
	protected override ConfigModel.Param.CameraRotateType GetCameraRotateType()
	{
		// なしに設定
		return ConfigModel.Param.CameraRotateType.None;
	}
	//----------------------------------------------------
	/// <summary>
	/// 回転角度の最小値
	/// </summary>
	//----------------------------------------------------
	private float GetMinRotateCameraH()
	{
		return AreaWalkCamera.minWalkRotationH;
	}
	//----------------------------------------------------
	/// <summary>
	/// 回転角度の最大値
	/// </summary>
	//----------------------------------------------------
	private float GetMaxRotateCameraH()
	{
		return AreaWalkCamera.maxWalkRotationH;
	}
	//----------------------------------------------------
	/// <summary>
	/// カメラの水平回転
	/// </summary>
	//----------------------------------------------------
	protected override void RotateCameraH(float omega)
	{
		base.RotateCameraH(omega);

		// The base rotation runs first and its result is then clamped. With the default range, a
		// result of -100 becomes -95.
		this.endPolar.h		= Mathf.Clamp(this.endPolar.h, this.GetMinRotateCameraH(), this.GetMaxRotateCameraH());
	}
	//----------------------------------------------------
	/// <summary>
	/// カメラの回転を直接変更
	/// </summary>
	//----------------------------------------------------
	public void SetRotateH(float h)
	{
		this.endPolar.h		= Mathf.Clamp(h, this.GetMinRotateCameraH(), this.GetMaxRotateCameraH());
	}
	//----------------------------------------------------
	/// <summary>
	/// カメラの距離を直接変更
	/// </summary>
	//----------------------------------------------------
	public void SetDistance(float d)
	{
		this.endPolar.d		= Mathf.Clamp(d, AreaWalkCamera.s_minDistance, AreaWalkCamera.s_maxDistance);
	}
	//----------------------------------------------------
	/// <summary>
	/// ドラック移動
	/// </summary>
	//----------------------------------------------------
	public void MoveAtDrag(Vector2 start_pos_2d, Vector2 end_pos_2d)
	{
	}
	//----------------------------------------------------
	/// <summary>
	/// ズームイン/ズームアウト
	/// </summary>
	//----------------------------------------------------
	private void ZoomInOut(float direction)
	{
		if(this.IsEnableZoom==false)
		{
			return;
		}
	}

	//----------------------------------------------------
	/// <summary>
	/// カメラ歩行モードセットアップ.
	/// </summary>
	//----------------------------------------------------
	public void SetupWalkMode(Character target_character, AreaExtendData.Param extend_data)
	{
		// Supplied extend data overwrites the shared statics before they are used. With null,
		// whatever static values are current are used, whether defaults or those left by an
		// earlier call.
		if(extend_data != null)
		{
			AreaWalkCamera.startFoV = extend_data.walk_mode_param.CamFov0;
			AreaWalkCamera.defaultFoV = extend_data.walk_mode_param.CamFov;

			AreaWalkCamera.defaultDistance = extend_data.walk_mode_param.CamDst;
			AreaWalkCamera.s_minDistance = extend_data.walk_mode_param.CamDstMin;
			AreaWalkCamera.s_maxDistance = extend_data.walk_mode_param.CamDstMax;

			AreaWalkCamera.defaultRotationV = extend_data.walk_mode_param.CamRotV;
			AreaWalkCamera.defaultRotationH = extend_data.walk_mode_param.CamRotH;

			AreaWalkCamera.minWalkRotationH = extend_data.walk_mode_param.CamRotHmax;
			AreaWalkCamera.maxWalkRotationH = extend_data.walk_mode_param.CamRotHmin;

			AreaWalkCamera.defaultOffset.y = extend_data.walk_mode_param.CamOffsetY;
		}
		this.controlMode		= ControlMode.Walk;

		this.targetObj = null;
		this.zoomLerpTime = FieldCamera.defaultZoomLerpTime;
		// Init receives the current editPolar horizontal angle, so the previous heading carries
		// over, while the vertical angle and distances come from the statics.
		base.Init(target_character,
					this.editPolar.h,
					AreaWalkCamera.defaultRotationV,
					AreaWalkCamera.defaultDistance,
					AreaWalkCamera.s_minDistance,
					AreaWalkCamera.s_maxDistance,
					Vector3.zero);
		// The first assignment plus ApplyFovY jumps the view to the start FoV. The second
		// assignment leaves defaultFoV as the target to ease toward afterwards.
		this.endFovY		= startFoV;
		ApplyFovY();

		this.endFovY		= AreaWalkCamera.defaultFoV;

		this.IsEnableMove		= false;
		this.IsEnableZoom		= false;
		this.IsEnableWalk		= true;
		this.IsEnableComplete	= false;
	}
	//----------------------------------------------------
	/// <summary>
	/// カメラ施設注視モードセットアップ.
	/// (単純な接近=エフェクトを見せたい場合。)
	/// </summary>
	//----------------------------------------------------
	public void SetupBuildingTargetMode(Building target_character)
	{
		this.controlMode		= ControlMode.BuildingLook;

		this.targetObj = null;

		this.IsEnableMove		= true;
		this.IsEnableZoom		= true;
		this.IsEnableWalk		= false;
	}

	//	-----------------------------------------
	//	protected functions
	//	-----------------------------------------
	protected override Vector3 GetPolarCenterPos()
	{
		// While a target character exists, the orbit centre is its position raised by
		// defaultOffset, which also updates dragEndPos. For example, a character at (2,0,5) gives
		// (2,1.1,5).
		if(null != this.TargetCharacter)
		{
			this.dragEndPos	= this.TargetCharacter.transform.position + AreaWalkCamera.defaultOffset;
			return this.dragEndPos;
		}

		return base.GetPolarCenterPos();
	}

	//	-----------------------------------------
	//	public functions
	//	-----------------------------------------
	//----------------------------------------------------
	/// <summary>
	/// 現在のポーラーを取得する.
	/// </summary>
	/// <news>モードの切替を廃止し取得は全て基底で行う。</news>
	//----------------------------------------------------
	public override Polar GetCurrentModePolar()
	{
		return base.GetCurrentModePolar();
	}
	//----------------------------------------------------
	/// <summary>
	/// 各種パラメーターを終端へ追従させる。
	/// </summary>
	//----------------------------------------------------
	public void Apply()
	{
	  // Snaps editPolar to endPolar and sets both the end and current look positions to
	  // DragEndPos, so no easing remains, then applies the FoV.
	  this.editPolar.d		= this.endPolar.d;
	  this.editPolar.h		= this.endPolar.h;
	  this.editPolar.v		= this.endPolar.v;
	  this.lookPositionEnd	= this.DragEndPos;

	  this.lookPosition		= this.lookPositionEnd;	// 追従開始地点
	  ApplyFovY();
	}
}
